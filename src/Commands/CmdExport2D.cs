/*
 * Exports a fixed set of generated 2D layers to a separate .3dm file whose path is kept in the
 * document settings. In scripted mode the user may first choose Clear, which erases the stored
 * path and ends the command without exporting. If no path is stored, a save dialog asks for one
 * and stores it for later runs, and an existing file is overwritten only after the user confirms.
 * The seven layer paths and a lookup from them to export layer names are then passed to the
 * headless exporter, which receives the lookup as a translator callback.
 */
using System.Collections.Generic;
using System;
using TELSAZO.Grade.Extensions;
using TELSAZO.Grade.Language;
using Rhino;
using Rhino.Commands;
using Rhino.Input.Custom;
using Rhino.UI;
using Error = TELSAZO.Logging.Logger;
using TELSAZO.Grade.Utilities;
using System.IO;

namespace TELSAZO.Grade.Commands;

public class CmdExport2D : Command
{
    public CmdExport2D()
    {
        // Instance points at the most recently constructed object and stays null until one is
        // constructed.
        Instance = this;
    }

    public static CmdExport2D Instance { get; private set; }

    public override string EnglishName => "DLGRExport2D";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        try
        {
            return CommandLogic(doc, mode);
        }
        catch (Exception ex)
        {
            // Any exception is handed to the logger and reported as Failure, so errors do not
            // escape the command.
            Error.ManageErrorWithUserFeedbackOpportunity(ex, doc);
            return Result.Failure;
        }
    }

    private Result CommandLogic(RhinoDoc doc, RunMode mode)
    {
        // Read before the scripted prompt; null means no export path has been stored for this
        // document.
        var exportPath = CalviViaPlugIn.Instance.DocumentSettings.GetExport2dFilePath();

        if (mode == RunMode.Scripted)
        {
            // The loop repeats only when an option other than Clear is picked; pressing Enter
            // gives Nothing, which leaves the loop and continues to the export, and Escape
            // cancels.
            while (true)
            {
                var go = new GetOption();
                go.ClearCommandOptions();
                go.SetCommandPrompt(Strings.Export2dPrompt ?? "");
                go.AcceptNothing(true);
                var clearIndex = go.AddOption("Clear");
                var getResult = go.Get();
                if (getResult == Rhino.Input.GetResult.Cancel) return Result.Cancel;
                if (getResult != Rhino.Input.GetResult.Option) break;
                var clearOption = go.Option();
                if (clearOption != null && clearOption.Index == clearIndex)
                {
                    // Clearing stores null, so the next run without a stored path falls into the
                    // save dialog branch below.
                    CalviViaPlugIn.Instance.DocumentSettings.SetExport2dFilePath(null);
                    return Result.Success;
                }
            }
        }


        // if not set, show a save dialog and store the location
        if (exportPath == null)
        {
            Dialogs.ShowMessage("No export 2d path set. Please specify an export file.", "No Export Path Set",
                ShowMessageButton.OK, ShowMessageIcon.Warning);
            // The dialog starts in the folder of the saved document, or in My Documents when the
            // document has never been saved.
            var documentDirectory = doc.Path == null
                ? Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)
                : Path.GetDirectoryName(doc.Path);
            var fileDialog = new SaveFileDialog
            {
                Title = "Select Export File",
                InitialDirectory = documentDirectory,
                Filter = "Rhino 3D Model (*.3dm)|*.3dm"
            };
            // Dismissing the dialog cancels the command and stores nothing.
            if (fileDialog.ShowSaveDialog())
            {
                exportPath = fileDialog.FileName;
                // Storing the chosen path means later runs export straight to it without asking
                // again.
                CalviViaPlugIn.Instance.DocumentSettings.SetExport2dFilePath(exportPath);
            }
            else
            {
                return Result.Cancel;
            }
        }

        // No is the default button, so pressing Enter leaves an existing file alone; any answer
        // other than Yes cancels.
        if (File.Exists(exportPath) && Eto.Forms.MessageBox.Show(
                "The file already exists. Do you want to overwrite it?", "File Exists", Eto.Forms.MessageBoxButtons.YesNo,
                Eto.Forms.MessageBoxType.Question, Eto.Forms.MessageBoxDefaultButton.No) != Eto.Forms.DialogResult.Yes)
        {
            return Result.Cancel;
        }

        // Specify the layers for export 2D
        var exportLayerPaths = new[]
        {
            doc.Layers.GetGeneratedBatterTop2dLayer().FullPath,
            doc.Layers.GetGeneratedBatterToe2dLayer().FullPath,
            doc.Layers.GetGeneratedContourMajor2dLabelLayer().FullPath,
            doc.Layers.GetGeneratedContourMajor2dLayer().FullPath,
            doc.Layers.GetGeneratedContourMinor2dLabelLayer().FullPath,
            doc.Layers.GetGeneratedContourMinor2dLayer().FullPath,
            doc.Layers.GetGradeAnnotationLayer().FullPath
        };

        // Specify the mapping of layer names
        var exportLayerMapping = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase)
        {
            [doc.Layers.GetGeneratedContourMajor2dLayer().FullPath] = "L_DTM-PROPOSED CONTOUR MAJOR_LW",
            [doc.Layers.GetGeneratedContourMajor2dLabelLayer().FullPath] = "L_ANO-PROPOSED CONTOUR MAJOR",
            [doc.Layers.GetGeneratedContourMinor2dLayer().FullPath] = "L_DTM-PROPOSED CONTOUR MINOR_LW",
            [doc.Layers.GetGeneratedContourMinor2dLabelLayer().FullPath] = "L_ANO-PROPOSED CONTOUR MINOR",
            [doc.Layers.GetGeneratedBatterTop2dLayer().FullPath] = "L_DTM-PROPOSED BATTER TOP_LW",
            [doc.Layers.GetGeneratedBatterToe2dLayer().FullPath] = "L_DTM-PROPOSED BATTER TOE_LW",
            [doc.Layers.GetGradeAnnotationLayer().FullPath] = "L_ANO-GRADING",
        };

        // Call the helper method to get the mapped layer name
        string GetMappedLayerName(string fullPath) =>
            exportLayerMapping.TryGetValue(fullPath, out var mappedName) ? mappedName : fullPath;

        // The export's own result becomes the command's result; the translator renames each mapped
        // layer on the way out.
        return HeadlessExportService.ExportLayersTo3dm_Headless(doc, exportPath, exportLayerPaths,
            layerPathTranslator: GetMappedLayerName
        );
    }
}
