// Part of the stand-in for the Rhino host.
using Rhino.Geometry;

namespace Rhino.Display
{
    /// <summary>The first pass of a frame: conduits add what they draw to the scene's box.</summary>
    public class CalculateBoundingBoxEventArgs : DrawEventArgs
    {
        BoundingBox _box = BoundingBox.Empty;

        internal CalculateBoundingBoxEventArgs(RhinoView view, RhinoDoc doc) : base(view, doc) { }

        public BoundingBox BoundingBox => _box;
        public void IncludeBoundingBox(BoundingBox box) => _box.Union(box);
    }
}
