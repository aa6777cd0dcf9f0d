// Part of the stand-in for the Rhino host: Rhino's save-file dialog, answered with a path on the command line.
using System.IO;
using Rhino.Host.EtoPlatform;

namespace Rhino.UI
{
    public class SaveFileDialog
    {
        public string FileName { get; set; }
        public string Filter { get; set; }
        public string InitialDirectory { get; set; }
        public string Title { get; set; }

        /// <summary>Prints the title and takes a path token (relative to InitialDirectory); <c>Cancel</c> or no input cancels.</summary>
        public bool ShowSaveDialog()
        {
            var path = ModalDriver.AskPath(Title, "Save file");
            if (path == null) return false;
            FileName = Path.GetFullPath(Path.Combine(string.IsNullOrEmpty(InitialDirectory) ? Directory.GetCurrentDirectory() : InitialDirectory, path));
            return true;
        }
    }
}
