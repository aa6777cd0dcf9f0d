// Part of the stand-in for the Rhino host: a linear dimension object.
using Rhino.Geometry;

namespace Rhino.DocObjects
{
    public class LinearDimensionObject : DimensionObject
    {
        internal LinearDimensionObject() { }
        public LinearDimension LinearDimensionGeometry => (LinearDimension)Geometry;
    }
}
