// Part of the stand-in for the Rhino host: what a document event is about.
namespace Rhino
{
    public class DocumentEventArgs : System.EventArgs
    {
        /// <summary>The document the event is about.</summary>
        internal RhinoDoc Doc { get; set; }
    }
}
