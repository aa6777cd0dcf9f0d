// Part of the stand-in for the Rhino host: what a docked panel hears from the host.
namespace Rhino.UI
{
    public interface IPanel
    {
        void PanelShown(uint documentSerialNumber, ShowPanelReason reason);
        void PanelHidden(uint documentSerialNumber, ShowPanelReason reason);
        void PanelClosing(uint documentSerialNumber, bool onCloseDocument);
    }
}
