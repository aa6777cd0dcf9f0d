// Part of the stand-in for the Rhino host: the tables of a document file (the stand-in's own format), read without opening it.
using System.IO;

namespace Rhino.FileIO
{
    public class File3dm : System.IDisposable
    {
        File3dm() { }

        /// <summary>Nothing native is held here.</summary>
        public void Dispose() { }

        public File3dmDimStyleTable AllDimStyles { get; } = new File3dmDimStyleTable();
        public File3dmHatchPatternTable AllHatchPatterns { get; } = new File3dmHatchPatternTable();
        public File3dmLayerTable AllLayers { get; } = new File3dmLayerTable();
        public File3dmLinetypeTable AllLinetypes { get; } = new File3dmLinetypeTable();

        /// <summary>Reads a file written by RhinoDoc.Write3dmFile; throws when it cannot be read.</summary>
        public static File3dm Read(string path)
        {
            var doc = new RhinoDoc();
            using (var stream = File.OpenRead(path)) DocumentArchive.Read(doc, stream);
            var file = new File3dm();
            foreach (var l in doc.Linetypes) file.AllLinetypes.Add(l);
            foreach (var h in doc.HatchPatterns) file.AllHatchPatterns.Add(h);
            foreach (var l in doc.Layers) file.AllLayers.Add(l);
            foreach (var s in doc.DimStyles) file.AllDimStyles.Add(s);
            return file;
        }
    }
}
