// Part of the stand-in for the Rhino host.
namespace Rhino.Display
{
    public enum PointStyle
    {
        X,
        Triangle
    }
}
