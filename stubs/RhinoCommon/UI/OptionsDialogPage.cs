// Part of the stand-in for the Rhino host: a page of the options or document properties dialog.
namespace Rhino.UI
{
    public abstract class OptionsDialogPage : StackedDialogPage
    {
        protected OptionsDialogPage(string englishPageTitle) : base(englishPageTitle) { }
    }
}
