// Part of the stand-in for the Rhino host.
namespace Rhino.Display
{
    /// <summary>What a conduit or a dynamic draw draws into: the view's pipeline and viewport.</summary>
    public class DrawEventArgs : System.EventArgs
    {
        internal DrawEventArgs(RhinoView view, RhinoDoc doc)
        {
            Display = view.DisplayPipeline;
            Viewport = view.ActiveViewport;
            RhinoDoc = doc;
        }

        public DisplayPipeline Display { get; }
        public RhinoDoc RhinoDoc { get; }
        public RhinoViewport Viewport { get; }
    }
}
