// Part of the stand-in for the Rhino host: how a document file is being read (here always opened, never imported).
namespace Rhino.FileIO
{
    public class FileReadOptions
    {
        public bool ImportMode { get; set; }
        public bool ImportReferenceMode { get; set; }
    }
}
