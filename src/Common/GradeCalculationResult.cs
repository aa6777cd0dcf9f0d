/*
 * Carries the outcome of one grade calculation (its kind, the 1:n ratio and its text, run and
 * rise, reference-level labels, the surface normal and the points used) and turns it into Rhino
 * leaders and aligned dimensions. GradeCalculator fills it with object initializers. The Normal
 * setter also derives the plan direction, so an initializer that sets both must list Normal first.
 * The spot and point-to-point builders create their annotation at Z 0 and then replace its text
 * with a GenerateGradeDisplayString result chosen by GradeCalculationType, so that type must be
 * set before annotating. A failed projection or an infinite grade is shown as placeholder or word
 * text instead of a number.
 */
using TELSAZO.Grade.Extensions;
using TELSAZO.Grade.Language;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;


namespace TELSAZO.Grade.Common
{
    public partial struct GradeCalculationResult
    {
        #region fields

        /// <summary>
        /// Selects which GenerateGradeDisplayString branch applies; the normal-only CalculateGrade
        /// leaves it at the enum's default.
        /// </summary>
        private GradeCalculationType _GradeCalculationType;

        /// <summary>
        /// Horizontal run per unit of rise. Point-pair results are negative when the start is
        /// higher; they use positive infinity for a level pair with run and negative infinity for a
        /// level pair without. The display methods print the absolute value.
        /// </summary>
        private double _Grade;

        /// <summary>
        /// A rounded copy of Grade; results from normals round to two places, point-pair results to
        /// one.
        /// </summary>
        private double _GradeRounded;

        /// <summary>
        /// With Run this describes the slope. Normal-based results use Run 1 and Rise the tangent
        /// of the tilt, point-pair results the plan length and absolute height difference, and a
        /// spot level keeps the point's raw Z here.
        /// </summary>
        private double _Rise;

        private double _Run;

        /// <summary>
        /// Ready-made ratio text such as 1:10, or a word such as Flat or Horizontal;
        /// CreateVerticalLeader shows it unchanged.
        /// </summary>
        private string _GradeString;

        private string _Hint;

        /// <summary>
        /// Reference-level labels. For a spot level RLStartString is the whole displayed text; for
        /// point pairs each holds a rounded height with a +, - or Horizontal marker.
        /// </summary>
        private string _RLStartString;

        private string _RLEndString;

        /// <summary>
        /// Surface normal; assigning it through Normal also rewrites _NormalDirectionFlat.
        /// </summary>
        private Vector3d _Normal;

        /// <summary>
        /// Plan direction of the normal, which for a tilted surface points downhill; spot levels
        /// set it to minus world X.
        /// </summary>
        private Vector3d _NormalDirectionFlat;

        private Point3d _PointFrom;

        private Point3d _PointTo;

        private Plane _SlopePlane;

        /// <summary>
        /// Set by CalculatePositionNormal; CreateSpotGradeLeader drops the arrowhead when it is
        /// false.
        /// </summary>
        private bool _IsValid;

        /// <summary>
        /// True when an input point was Unset or invalid; the SurfaceNormal leader text and all
        /// dimension text check it and show ?:?? instead of a number.
        /// </summary>
        private bool _ProjectionFailed;

        #endregion fields


        #region properties

        public GradeCalculationType GradeCalculationType
        {
            get
            {
                return this._GradeCalculationType;
            }

            set
            {
                this._GradeCalculationType = value;
            }
        }

        public double Grade
        {
            get
            {
                return this._Grade;
            }

            set
            {
                this._Grade = value;
            }
        }

        public double GradeRounded
        {
            get
            {
                return this._GradeRounded;
            }

            set
            {
                this._GradeRounded = value;
            }
        }

        public string GradeString
        {
            get
            {
                return this._GradeString;
            }

            set
            {
                this._GradeString = value;
            }
        }

        public double Run
        {
            get
            {
                return this._Run;
            }

            set
            {
                this._Run = value;
            }
        }

        public double Rise
        {
            get
            {
                return this._Rise;
            }

            set
            {
                this._Rise = value;
            }
        }

        public string Hint
        {
            get
            {
                return this._Hint;
            }

            set
            {
                this._Hint = value;
            }
        }

        /// <summary>
        /// Run rounded to two places through decimal; decimal.Round sends exact midpoints to the
        /// even digit, so 2.125 gives 2.12 while 2.126 gives 2.13.
        /// </summary>
        public double LengthRounded
        {
            get
            {
                return (double)Decimal.Round((decimal)this._Run, 2);
            }
        }

        /// <summary>
        /// Same rounding as LengthRounded, applied to Rise.
        /// </summary>
        public double RiseRounded
        {
            get
            {
                return (double)Decimal.Round((decimal)this._Rise, 2);
            }
        }

        public string RLStartString
        {
            get
            {
                return this._RLStartString;
            }

            set
            {
                this._RLStartString = value;
            }
        }

        public string RLEndString
        {
            get
            {
                return this._RLEndString;
            }

            set
            {
                this._RLEndString = value;
            }
        }

        public Plane SlopePlane
        {
            get
            {
                return this._SlopePlane;
            }

            set
            {
                this._SlopePlane = value;
            }
        }

        public Point3d PointFrom
        {
            get
            {
                return this._PointFrom;
            }

            set
            {
                this._PointFrom = value;
            }
        }

        public Point3d PointTo
        {
            get
            {
                return this._PointTo;
            }

            set
            {
                this._PointTo = value;
            }
        }

        /// <summary>
        /// An Unset point stays Unset, because flattening it would give a point with Z 0 that no
        /// longer compares equal to Point3d.Unset.
        /// </summary>
        public Point3d PointFromFlat
        {
            get
            {
                if (this._PointFrom == Point3d.Unset)
                {
                    return Point3d.Unset;
                }
                else
                {
                    return new Point3d(this._PointFrom.X, this._PointFrom.Y, 0);
                }
            }
        }

        public Point3d PointToFlat
        {
            get
            {
                if (this._PointTo == Point3d.Unset)
                {
                    return Point3d.Unset;
                }
                else
                {
                    return new Point3d(this._PointTo.X, this._PointTo.Y, 0);
                }
            }
        }

        /// <summary>
        /// Horizontal plane at the world origin turned so its X axis runs along
        /// NormalDirectionFlat, with Y equal to X crossed with world Z. For X (1, 0, 0), Y is (0,
        /// -1, 0) and the plane's normal points down -Z. CreateSpotGradeLeader checks its IsValid
        /// before using it.
        /// </summary>
        public Plane SlopePlaneFlat
        {
            get
            {
                return new Plane(Plane.WorldXY.Origin, this._NormalDirectionFlat, Vector3d.CrossProduct(this._NormalDirectionFlat, Plane.WorldXY.ZAxis));
            }
        }

        public Vector3d Normal
        {
            get
            {
                return this._Normal;
            }

            set
            {
                // Setting Normal recomputes _NormalDirectionFlat, so an object initializer that
                // also sets NormalDirectionFlat must list it after Normal; CalculateGradePoint
                // relies on this to end with minus world X.
                this._Normal = value;
                if (this._Normal == Vector3d.Unset)
                {
                    this._NormalDirectionFlat = Vector3d.Unset;
                }
                else
                {
                    // Drops Z and unitizes; for example, normal (0.6, 0, 0.8) gives (1, 0, 0).
                    var temp = new Vector3d(this._Normal.X, this._Normal.Y, 0);
                    temp.Unitize();
                    this._NormalDirectionFlat = temp;
                }
            }
        }

        public Vector3d NormalDirectionFlat
        {
            get
            {
                return this._NormalDirectionFlat;
            }

            set
            {
                this._NormalDirectionFlat = value;
            }
        }

        /// <summary>
        /// Unit downhill direction along the fall line, found by turning the normal 90 degrees
        /// about the horizontal axis normal × plan direction. For a normal (s, 0, c) tilted toward
        /// +X, the axis is (0, c, 0) and the result is (c, 0, -s), pointing along +X and down.
        /// </summary>
        public Vector3d SlopeVector
        {
            get
            {
                Vector3d cross = Vector3d.CrossProduct(this._Normal, this.NormalDirectionFlat);
                Vector3d normal = new Vector3d(this._Normal);
                normal.Rotate(RhinoMath.ToRadians(90), cross);
                normal.Unitize();
                return normal;
            }
        }

        public bool IsValid 
        { 
            get
            {
                return this._IsValid;
            }
            set
            {
                this._IsValid = value;
            }
        }

        /// <summary>
        /// Exact comparison with (0, 0, 1), so a normal that is off by rounding error, or one
        /// pointing straight down, is not flat.
        /// </summary>
        public bool IsFlat
        {
            get
            {
                return this.Normal == Plane.WorldXY.ZAxis;
            }
        }

        public bool ProjectionFailed
        {
            get
            {
                return this._ProjectionFailed;
            }

            set
            {
                this._ProjectionFailed = value;
            }
        }

        #endregion properties

        #region methods

        /// <summary>
        /// Text for a leader. A null leader gives null, and types other than SurfaceNormal and
        /// SpotLevel also give null.
        /// </summary>
        public string GenerateGradeDisplayString(Leader leader)
        {
            if (leader == null)
            {
                return null;
            }
            switch (this.GradeCalculationType)
            {
                case GradeCalculationType.SurfaceNormal:

                    if (this._ProjectionFailed)
                    {
                        return "?:??";
                    }
                    if (double.IsInfinity(this._Grade))
                    {
                        return "?:??";
                    }
                    // Rounded to the leader style's LengthResolution places and printed without
                    // sign; for example, Grade -12.346 at resolution 2 gives 1:12.35.
                    double gradeRounded = (double)decimal.Round((decimal)this._Grade, leader.DimensionStyle.LengthResolution);
                    return $"1:{Math.Abs(gradeRounded)}";

                case GradeCalculationType.SpotLevel:
                    // A spot level shows its reference-level string, with an empty string in place
                    // of null.
                    return this.RLStartString ?? "";
            }
            return null;
        }

        /// <summary>
        /// Text for an aligned dimension. Only PointToPoint produces a ratio, but a failed
        /// projection gives ?:?? for any type.
        /// </summary>
        public string GenerateGradeDisplayString(LinearDimension linear_dimension)
        {
            if (linear_dimension == null)
            {
                return null;
            }
            if (this._ProjectionFailed)
            {
                return "?:??";
            }
            switch (this.GradeCalculationType)
            {
                case GradeCalculationType.SurfaceNormal:
                    return null;
                case GradeCalculationType.PointToPoint:
                    // Equal heights are tested before infinity, so a level pair reads Horizontal
                    // even when zero run made Grade negative infinity; Invalid is reached only for
                    // an infinite Grade with differing heights.
                    if (this._PointFrom.Z == this._PointTo.Z)
                    {
                        return Strings.Horizontal;
                    }
                    if (double.IsInfinity(this._Grade))
                    {
                        return Strings.Invalid;
                    }
                    double gradeRounded = (double)decimal.Round((decimal)this._Grade, linear_dimension.LengthResolution);
                    return $"1:{Math.Abs(gradeRounded)}";
                case GradeCalculationType.SpotLevel:
                    return null;
            }
            return null;
        }

        public Leader CreateSpotLevelLeader(DimensionStyle style, Point3d position)
        {
            // Both leader points are flattened to Z 0, with the tail 5 units along +X. The text
            // starts empty and is replaced by the display string, which for a SpotLevel result is
            // RLStartString.
            Point3d position_temp = new Point3d(position.X, position.Y, 0);
            Point3d temp_position = new Point3d(position_temp.X + 5, position_temp.Y, 0);
            Plane temp_plane = Plane.WorldXY.Clone();
            temp_plane.Origin = position_temp;
            string temp_text = string.Empty;
            var leader = Leader.Create(temp_text, temp_plane, style, new[]
            {
                position_temp,
                temp_position
            });
            string temp_grade = GenerateGradeDisplayString(leader);
            // If Leader.Create gives null, the display string is also null and the null leader is
            // returned.
            if (leader != null)
            {
                leader.PlainText = temp_grade;
            }
            return leader;
        }

        public Leader CreateSpotGradeLeader(DimensionStyle style, Point3d position)
        {
            Point3d position_temp = new Point3d(position.X, position.Y, 0);
            // The tail runs 2 units against NormalDirectionFlat, that is uphill in plan; for
            // example, position (10, 5, 3) with direction (1, 0, 0) gives (8, 5, 0).
            Point3d temp_position = new Point3d(position.X - (this._NormalDirectionFlat.X * 2), position.Y - (this._NormalDirectionFlat.Y * 2), 0);
            Point3d[] temps = new[]
            {
                position_temp,
                temp_position
            };
            Plane temp_plane = Plane.Unset;
            // A flat result, or one without a valid SlopePlaneFlat, puts the text on world XY at
            // the point. Otherwise the text lies on SlopePlaneFlat, whose origin stays at the
            // world origin.
            if (this.SlopePlaneFlat.IsValid)
            {
                if (this.IsFlat)
                {
                    temp_plane = Plane.WorldXY.Clone();
                    temp_plane.Origin = new Point3d(position.X, position.Y, 0);
                }
                else
                {
                    temp_plane = this.SlopePlaneFlat;
                }
            }
            else
            {
                temp_plane = Plane.WorldXY.Clone();
                temp_plane.Origin = new Point3d(position.X, position.Y, 0);
            }
            var leader = Leader.Create(this.GradeString, temp_plane, style, temps);
            string temp_grade = GenerateGradeDisplayString(leader);
            leader.PlainText = temp_grade;
            // Only a valid, non-flat result keeps the style's arrowhead.
            if (this.IsValid)
            {
                if (this.IsFlat)
                {
                    leader.LeaderArrowType = DimensionStyle.ArrowType.None;
                }
            }
            else
            {
                leader.LeaderArrowType = DimensionStyle.ArrowType.None;
            }
            return leader;
        }

        /// <summary>
        /// Builds an aligned dimension between the two plan points, labelled with the ratio, with
        /// an arrowhead marking the higher end.
        /// </summary>
        public LinearDimension CreatePointToPointGradeDimension(DimensionStyle style)
        {
            Plane plane = Plane.Unset;

            // Axes run from PointToFlat toward PointFromFlat, with Y turned 1.571 radians about Z
            // (just over a right angle). If the points coincide in plan, Unitize fails and the
            // plane stays Plane.Unset.
            Vector3d x_axis = new Vector3d(this.PointFromFlat - this.PointToFlat);
            Vector3d y_axis = new Vector3d(this.PointFromFlat - this.PointToFlat);
            y_axis.Rotate(1.571d, Vector3d.ZAxis);
            if (x_axis.Unitize() && y_axis.Unitize())
            {
                if (Vector3d.CrossProduct(x_axis, y_axis).Unitize())
                {
                    plane = new Plane(this.PointToFlat, x_axis, y_axis);
                }
            }
            LinearDimension linear_dimension = LinearDimension.Create(AnnotationType.Aligned, style, plane, plane.XAxis, plane.Origin, this.PointFromFlat, this.PointToFlat, 0);
            string temp_grade = this.GenerateGradeDisplayString(linear_dimension);
            if (linear_dimension != null)
            {
                linear_dimension.SuppressExtension1 = true;
                linear_dimension.SuppressExtension2 = true;
                linear_dimension.FixedExtensionLength = 0;
                linear_dimension.ArrowFit = DimensionStyle.ArrowFit.ArrowsInside;
                // The text is stored on the annotation under the user string key grade_string as
                // well as shown.
                linear_dimension.SetUserString("grade_string", temp_grade);
                linear_dimension.PlainText = temp_grade;

                // ArrowheadType1 gets the open arrow when PointFrom is higher and ArrowheadType2
                // when PointTo is higher; a level pair gets none.
                if (this._PointFrom.Z > this._PointTo.Z)
                {
                    linear_dimension.ArrowheadType1 = DimensionStyle.ArrowType.OpenArrow;
                    linear_dimension.ArrowheadType2 = DimensionStyle.ArrowType.None;
                }
                else if (this._PointFrom.Z < this._PointTo.Z)
                {

                    linear_dimension.ArrowheadType1 = DimensionStyle.ArrowType.None;
                    linear_dimension.ArrowheadType2 = DimensionStyle.ArrowType.OpenArrow;
                }
                else
                {
                    linear_dimension.ArrowheadType1 = DimensionStyle.ArrowType.None;
                    linear_dimension.ArrowheadType2 = DimensionStyle.ArrowType.None;
                }
            }

            return linear_dimension;
        }

        /// <summary>
        /// Leader in SlopePlane from position back 3 units against SlopeVector, that is up the fall
        /// line; its text is GradeString as is, not a display string.
        /// </summary>
        public Leader CreateVerticalLeader(DimensionStyle style, Point3d position)
        {
            return Leader.Create(this.GradeString,
                this.SlopePlane, style, new[]
                {
                    position,
                    new Point3d(position.X - (this.SlopeVector.X * 3), position.Y - (this.SlopeVector.Y * 3), position.Z - (this.SlopeVector.Z * 3)),
                });
        }

        /// <summary>
        /// Single-point form of IntersectObjects: it calls the array overload with one test point
        /// and takes the first returned point and normal.
        /// </summary>
        public static bool IntersectObjects(Rhino.DocObjects.RhinoObject[] robjs, Rhino.Geometry.Point3d test_point, out Point3d intersection_point, out Vector3d intersection_normal, double tolerance)
        {
            intersection_point = Point3d.Unset;
            intersection_normal = Vector3d.Unset;
            Point3d[] points;
            Vector3d[] normals;
            if (IntersectObjects(robjs, new[] { test_point }, out points, out normals, tolerance))
            {
                intersection_point = points[0];
                intersection_normal = normals[0];
                // Success of the overload is not enough, because the first point must also be
                // valid; both outputs stay Unset when the overload returns false.
                return intersection_point.IsValid;
            }
            return false;
        }

        #endregion methods
    }
}
