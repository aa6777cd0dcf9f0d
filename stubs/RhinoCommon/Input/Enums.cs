// Part of the stand-in for the Rhino host.
namespace Rhino.Input
{
    public enum GetResult
    {
        NoResult,
        Cancel,
        Nothing,
        Option,
        Number,
        Color,
        Undo,
        Miss,
        Point,
        Point2d,
        Line2d,
        Rectangle2d,
        Object,
        String,
        CustomMessage,
        Timeout,
        Circle,
        Plane,
        Cylinder,
        Sphere,
        Angle,
        Distance,
        Direction,
        Frame,
        User1,
        User2,
        User3,
        User4,
        User5,
        ExitRhino
    }
}
