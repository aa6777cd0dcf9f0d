// Part of the stand-in for the Rhino host: prompts for a point, typed as x,y,z (or x,y).
using System;
using System.Drawing;
using Rhino.Geometry;

namespace Rhino.Input.Custom
{
    public class GetPoint : GetBaseClass
    {
        Curve _constraint;
        double _curveParameter = RhinoMath.UnsetValue;

        public GetPoint() { }

        public Color DynamicDrawColor { get; set; }
        public event EventHandler<GetPointDrawEventArgs> DynamicDraw;

        public void SetBasePoint(Point3d basePoint, bool showDistanceInStatusBar) { }
        public bool ConstrainToConstructionPlane(bool throughBasePoint) => true;

        /// <summary>Typed points are moved to the closest point on the curve.</summary>
        public bool Constrain(Curve curve, bool allowPickingPointOffObject)
        {
            _constraint = curve;
            return curve != null;
        }

        public Curve PointOnCurve(out double t)
        {
            t = _curveParameter;
            return _result == GetResult.Point ? _constraint : null;
        }

        public GetResult Get() => Read(token =>
        {
            if (TryParsePoint(token, out var p))
            {
                if (_constraint != null && _constraint.ClosestPoint(p, out var t))
                {
                    _curveParameter = t;
                    p = _constraint.PointAt(t);
                }
                _point = p;
                _result = GetResult.Point;
                // the mouse was at the answered point when the user clicked: draw once there
                var doc = RhinoDoc.ActiveDoc;
                if (DynamicDraw != null && doc != null)
                    DynamicDraw(this, new GetPointDrawEventArgs(doc.Views.ActiveView, doc, p));
                return true;
            }
            if (_acceptNumber && TryParseNumber(token, out var n))
            {
                _number = n;
                _result = GetResult.Number;
                return true;
            }
            return false;
        });
    }
}
