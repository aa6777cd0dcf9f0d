// Part of the stand-in for the Rhino host: a reference to a picked object and where it was picked; geometry comes back as copies.
using System;
using Rhino.Geometry;

namespace Rhino.DocObjects
{
    public class ObjRef
    {
        readonly RhinoObject _object;
        readonly Point3d _selectionPoint;

        internal ObjRef(RhinoObject rhinoObject, Point3d selectionPoint)
        {
            _object = rhinoObject;
            _selectionPoint = selectionPoint;
        }

        public Guid ObjectId => _object.Id;
        public RhinoObject Object() => _object;
        public Point3d SelectionPoint() => _selectionPoint;
        public GeometryBase Geometry() => _object.Geometry?.Duplicate();
        public Curve Curve() => Geometry() as Curve;
        public Mesh Mesh() => Geometry() as Mesh;
        public Brep Brep() => Geometry() switch { Brep b => b, Surface s => s.ToBrep(), _ => null };
        public Surface Surface() => Geometry() as Surface;

        /// <summary>The curve and the parameter of the pick point on it (its closest point).</summary>
        public Curve CurveParameter(out double parameter)
        {
            parameter = RhinoMath.UnsetValue;
            var curve = Curve();
            if (curve == null) return null;
            if (!_selectionPoint.IsValid || !curve.ClosestPoint(_selectionPoint, out parameter)) parameter = curve.Domain.T0;
            return curve;
        }
    }
}
