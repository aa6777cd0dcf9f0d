// Part of the stand-in for the Rhino host: a page of the options or document properties dialog.
namespace Rhino.UI
{
    public abstract class StackedDialogPage
    {
        protected StackedDialogPage(string englishPageTitle) { EnglishPageTitle = englishPageTitle; }
        public string EnglishPageTitle { get; }
        public virtual object PageControl => null;
        public virtual System.Drawing.Image PageImage => null;
        public virtual bool OnActivate(bool active) => true;
        public virtual bool OnApply() => true;
        public virtual void OnCancel() { }
    }
}
