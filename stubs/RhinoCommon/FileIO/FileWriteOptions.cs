// Part of the stand-in for the Rhino host: how a document is written.
namespace Rhino.FileIO
{
    public class FileWriteOptions
    {
        public FileWriteOptions() { }
        public bool IncludeHistory { get; set; } = true;
        public bool SuppressDialogBoxes { get; set; }
        /// <summary>Told to the plug-ins, which then leave out their document data.</summary>
        public bool WriteGeometryOnly { get; set; }
        /// <summary>Only the selected objects are written (with all the tables).</summary>
        public bool WriteSelectedObjectsOnly { get; set; }
        /// <summary>When false, objects, layers, styles and definitions are written without their user dictionaries and strings.</summary>
        public bool WriteUserData { get; set; } = true;
    }
}
