// Part of the stand-in for the Rhino host: what a GetPoint's DynamicDraw handler draws with.
using Rhino.Display;
using Rhino.Geometry;

namespace Rhino.Input.Custom
{
    public class GetPointDrawEventArgs : DrawEventArgs
    {
        internal GetPointDrawEventArgs(RhinoView view, RhinoDoc doc, Point3d currentPoint) : base(view, doc)
        {
            CurrentPoint = currentPoint;
        }

        public Point3d CurrentPoint { get; }
    }
}
