// Part of the stand-in for the Rhino host.
using Rhino.Geometry;

namespace Rhino.Render
{
    /// <summary>A planar texture mapping: the plane and the U, V and W extents along its axes.</summary>
    public class TextureMapping
    {
        internal Plane Plane;
        internal Interval U, V, W;

        public static TextureMapping CreatePlaneMapping(Plane plane, Interval dx, Interval dy, Interval dz) =>
            new TextureMapping { Plane = plane, U = dx, V = dy, W = dz };
    }
}
