// Part of the stand-in for the Rhino host.
namespace Rhino.Geometry.Intersect
{
    /// <summary>One meeting point: where it is on A and on B, and the parameters there.</summary>
    public class IntersectionEvent
    {
        public Point3d PointA { get; internal set; }
        public Point3d PointB { get; internal set; }
        public bool IsPoint { get; internal set; }
        public double ParameterA { get; internal set; }
        public double ParameterB { get; internal set; }
    }
}
