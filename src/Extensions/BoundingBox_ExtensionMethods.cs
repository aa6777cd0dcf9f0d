using Rhino.Geometry;

namespace TELSAZO.Grade.Extensions
{
    public static class BoundingBox_ExtensionMethods
    {
        /// <summary>
        /// Returns true if this bounding box overlaps with the other bounding box in XY Plane 3d
        /// </summary>
        /// <param name="current"></param>
        /// <param name="other"></param>
        /// <returns></returns>
        public static bool OverlapsInXYPlane(this BoundingBox current, BoundingBox other)
        {
            // Strict comparisons, so boxes that only touch along an edge do not count as
            // overlapping. Z is ignored entirely.
            return (
                current.Min.X < other.Max.X &&
                current.Max.X > other.Min.X &&
                current.Min.Y < other.Max.Y &&
                current.Max.Y > other.Min.Y
                );
        }
    }
}
