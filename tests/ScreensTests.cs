/*
 * Checks the plug-in's option screens, About dialog and main panel by driving them as command-line
 * text through the shared host, then reading back what the host shows and what the settings hold.
 * The options page edits settings kept across sessions in the settings file, and the document
 * properties page edits settings of the open document. Both refuse a minor contour increment that
 * is not below the major one.
 */
using Rhino;
using Rhino.Host;
using Rhino.Host.EtoPlatform;
using Rhino.UI;
using TELSAZO.Grade;
using TELSAZO.Grade.Extensions;
using TELSAZO.Grade.Views;
using Xunit;

[Collection("host")]
public class ScreensTests
{
    [Fact]
    public void TheOptionsPageListsTheDocumentsLayersAndStoresWhatOkAppliesAcrossARestart()
    {
        Host.NewDoc();
        // The finally block restores the default settings, so later tests in the shared host start
        // from them.
        try
        {
            Host.Run("Layer Terrain::Cut");
            // The layer is typed in lower case and stored as the document's Terrain::Cut.
            var shown = Host.Run("Options \"Cut (Footprint)=terrain::cut\" \"Increment - Major=500\" \"Increment - Minor=50\" "
                + "\"Label Unit=Feet\" \"Template File Path=/tmp/site.3dm\" OK");
            Assert.Contains("items: Default | Terrain | Terrain::Cut", shown);
            Assert.Contains("Options: Success", shown);
            // The settings file already holds the new units before the restart.
            Assert.Contains("\"TargetUnits\": \"9\"", File.ReadAllText(Host.SettingsFile));

            // Restarting reloads the plug-in, so the values below come from the file.
            Host.Restart();
            var ps = CalviViaPlugIn.Instance.Settings;
            Assert.Equal(UnitSystem.Feet, ps.GetTargetUnits());
            Assert.Equal(500, ps.GetContourIncrementMajor());
            Assert.Equal(50, ps.GetContourIncrementMinor());
            Assert.Equal("Terrain::Cut", ps.GetGeneratedCutVolumeLayerName());
            Assert.Equal("/tmp/site.3dm", ps.GetTemplateFilePath());
            Assert.Contains("drop-down: Feet", Host.Run("Options Cancel"));

            // the increments are whole numbers: the values checked are the values stored
            Host.Run("Options \"Increment - Major=1.5\" \"Increment - Minor=1.2\" OK");
            // 1.5 and 1.2 round to 2 and 1, which still keeps the minor below the major.
            Assert.Equal((2, 1), (ps.GetContourIncrementMajor(), ps.GetContourIncrementMinor()));
        }
        finally { Host.Run("DLGRApplyDefaultSettings"); }
    }

    [Fact]
    public void TheOptionsPageRefusesAMinorIncrementNotBelowTheMajorAndCancelWritesNothing()
    {
        Host.NewDoc();
        var before = File.ReadAllText(Host.SettingsFile);

        // The default major increment is 1000, so a minor of 1000 is refused; Cancel then closes
        // the page without applying Paint.
        var refused = Host.Run("Options \"Increment - Minor=1000\" \"Paint=Elsewhere\" OK Cancel");
        Assert.Contains("CalviVia: not applied, check the values", refused);
        Assert.Contains("Options: Cancel", refused);

        // Cancel drops the major of 700 and the Paint value alike.
        var cancelled = Host.Run("Options \"Increment - Major=700\" \"Paint=Elsewhere\" Cancel");
        Assert.Contains("Options: Cancel", cancelled);

        // the settings are saved after each command: the file holds what the plug-in holds
        Assert.Equal(before, File.ReadAllText(Host.SettingsFile));
    }

    [Fact]
    public void TheDocumentPropertiesPageStoresTheDocumentsSettingsAndRefusesABadIncrement()
    {
        Host.NewDoc();
        Host.Run("Layer Site::Edge");
        // Site::Edge, taken from the document's layer list, becomes the boundary layer.
        var shown = Host.Run("DocumentProperties \"Boundary=Site::Edge\" \"Increment - Major=250\" \"Increment - Minor=25\" \"Label Unit=Centimeters\" OK");
        Assert.Contains("items: Default | Site | Site::Edge", shown);
        Assert.Contains("DocumentProperties: Success", shown);

        // A minor equal to the stored major of 250 is refused.
        var refused = Host.Run("DocumentProperties \"Increment - Minor=250\" OK Cancel");
        Assert.Contains("CalviVia: not applied, check the values", refused);

        var doc = CalviViaPlugIn.Instance.DocumentSettings;
        Assert.Equal("Site::Edge", doc.GetBoundaryLayerName());
        Assert.Equal(250, doc.GetContourIncrementMajor());
        Assert.Equal(25, doc.GetContourIncrementMinor());
        Assert.Equal(UnitSystem.Centimeters, doc.GetTargetUnits());
        // The plug-in's own major stays at its default of 1000, because the page changed only the
        // document.
        Assert.Equal(1000, CalviViaPlugIn.Instance.Settings.GetContourIncrementMajor());
        Assert.Contains("drop-down: Centimeters", Host.Run("DocumentProperties Cancel"));

        // the increments are whole numbers: the values checked are the values stored
        Host.Run("DocumentProperties \"Increment - Major=1.5\" \"Increment - Minor=1.2\" OK");
        Assert.Equal((2, 1), (doc.GetContourIncrementMajor(), doc.GetContourIncrementMinor()));
    }

    [Fact]
    public void AboutShowsTheNameVersionCopyrightWebsiteAndDescription()
    {
        Host.NewDoc();
        var about = Host.Run("DLGRAbout Enter");
        var version = CalviViaPlugIn.Instance.AssemblyInformationalVersion;
        // The version text is read from the assembly rather than written into the test.
        Assert.Contains($"Dialog: {version} About", about);
        Assert.Contains("label: TELSAZO Grade", about);
        Assert.Contains($"label: {version} rh8_0", about);
        Assert.Contains("Copyright", about);
        Assert.Contains("link: plugin-vendor.example", about);
        Assert.Contains("Landscape grading tools for Rhino.", about);
        Assert.Contains("DLGRAbout: Success", about);
    }

    [Fact]
    public void TheTogglePanelCommandShowsHidesAndTogglesTheMainPanel()
    {
        Host.NewDoc();
        // Show draws the panel's links and export button; Hide and Toggle then close and reopen
        // it, and each step is checked against the panel registry.
        var shown = Host.Run("DLGRTogglePanel Show");
        Assert.Contains("Panel: EtoMainPanel", shown);
        Assert.Contains("link: Docs", shown);
        Assert.Contains("link: " + CalviViaPlugIn.Instance.AssemblyInformationalVersion, shown);
        Assert.Contains("link: Click export button to select export file", shown);
        Assert.Contains("button: ➜ Export 2D", shown);
        Assert.True(Panels.IsPanelVisible(EtoMainPanel.PanelId));

        Assert.Contains("Panel closed: EtoMainPanel", Host.Run("DLGRTogglePanel Hide"));
        Assert.False(Panels.IsPanelVisible(EtoMainPanel.PanelId));
        Assert.Contains("Panel: EtoMainPanel", Host.Run("DLGRTogglePanel Toggle"));
        Assert.True(Panels.IsPanelVisible(EtoMainPanel.PanelId));
        Assert.Contains("Panel closed", Host.Run("DLGRTogglePanel Toggle"));
        Assert.False(Panels.IsPanelVisible(EtoMainPanel.PanelId));
    }
}
