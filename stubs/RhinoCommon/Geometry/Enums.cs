// Part of the stand-in for the Rhino host.
namespace Rhino.Geometry
{
    public enum AnnotationType
    {
        Aligned
    }

    public enum Continuity
    {
        /// <summary>
        /// The only member, so its value is 0; RhinoCommon's Continuity has many more members, so
        /// numeric values differ.
        /// </summary>
        Gsmooth_continuous
    }

    public enum MeshingParameterStyle
    {
        Fast,
        Quality,
    }

    public enum MeshType
    {
        Default,
        Render,
        Analysis,
    }

    public enum PointContainment
    {
        Unset,
        Inside,
        Outside,
        Coincident
    }

    public enum RegionContainment
    {
        Disjoint,
        MutualIntersection,
        AInsideB,
        BInsideA
    }

    public enum SmoothingCoordinateSystem
    {
        World,
    }
}
