// Part of the stand-in for the Rhino host.
namespace Rhino.DocObjects
{
    public enum CoordinateSystem
    {
        World,
        Screen
    }

    public enum ObjectMaterialSource
    {
        MaterialFromLayer,
        MaterialFromObject,
    }

    [System.Flags]
    public enum ObjectType : uint
    {
        /// <summary>
        /// From Light onward, these flag numbers differ from RhinoCommon's, where Extrusion is
        /// 0x40000000; only the names match.
        /// </summary>
        None = 0, Point = 1, PointSet = 2, Curve = 4, Surface = 8, Brep = 0x10, Mesh = 0x20, Light = 0x40,
        Annotation = 0x80, InstanceReference = 0x100, TextDot = 0x200, Hatch = 0x400, SubD = 0x800, BrepLoop = 0x1000,
        BrepVertex = 0x2000, PolysrfFilter = 0x4000, EdgeFilter = 0x8000, MeshEdge = 0x10000, Extrusion = 0x20000,
        AnyObject = 0xFFFFFFFF
    }

    public enum TextHorizontalAlignment
    {
        Left,
        Center,
        Right,
    }

    public enum TextVerticalAlignment
    {
        Top,
        MiddleOfTop,
        BottomOfTop,
        Middle,
    }
}
