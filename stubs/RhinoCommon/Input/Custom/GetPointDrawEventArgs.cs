// Part of the stand-in for the Rhino host.
using Rhino.Display;
using Rhino.Geometry;

namespace Rhino.Input.Custom
{
    /// <summary>A dynamic draw of a point pick: the view it draws in and the point under the mouse.</summary>
    public class GetPointDrawEventArgs : DrawEventArgs
    {
        internal GetPointDrawEventArgs(RhinoView view, RhinoDoc doc, Point3d currentPoint) : base(view, doc) { CurrentPoint = currentPoint; }

        public Point3d CurrentPoint { get; }
    }
}
