/*
 * Turns surface normals, single points and point pairs into GradeCalculationResult values, and
 * offers small helpers for elevations, slope angles and ratios. Grades are written 1:n, where n is
 * horizontal run per unit of rise: from a normal it is the cotangent of the tilt from world Z, and
 * from two points it is plan distance divided by height difference. Edge cases are encoded in the
 * result: positive infinity marks a level pair with run, negative infinity a level pair without,
 * and the point-taking methods set ProjectionFailed for Unset or invalid input.
 * CalculatePoint2Point runs the height-based CalculateGrade first and then adds the type, points
 * and plan direction.
 */
using TELSAZO.Grade.Extensions;
using TELSAZO.Grade.Language;
using Rhino;
using Rhino.Geometry;
using System;
using System.Linq;

namespace TELSAZO.Grade.Common
{
    internal class GradeCalculator
    {
        #region methods

        /// <summary>
        /// Rise over a horizontal length at grade 1:grade; for example, length 10 at grade 20 gives
        /// 0.5. A zero grade returns 0.00 (scale 2) instead of dividing.
        /// </summary>
        internal static decimal CalculateElevation(decimal length, decimal grade)
        {
            if (grade != decimal.Zero)
            {
                return (length / grade);
            }
            else
            {
                return new decimal(0, 0, 0, false, 2);
            }
        }
        /// <summary>
        /// Double form of the same calculation; a zero grade returns 0.
        /// </summary>
        internal static double CalculateElevation(double length, double grade)
        {
            if (grade != 0)
            {
                return (length / grade);
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Grade from a normal alone. Only the ratio fields, run, rise and hint are filled, so
        /// GradeCalculationType, Normal and the points keep their defaults.
        /// </summary>
        internal static GradeCalculationResult CalculateGrade(Vector3d normal)
        {
            double temp_grade_rounded = 0;
            string temp_grade_string = string.Empty;
            string temp_rl_start_string = string.Empty;
            string temp_rl_end_string = string.Empty;

            Vector3d temp_origin_vector = Plane.WorldXY.ZAxis;
            Vector3d temp_normal_vector = new Vector3d(normal.X, normal.Y, 0);
            temp_normal_vector.Unitize();

            // A normal with no horizontal part, such as a vertical one, or one too near vertical for
            // its angle to Z to register, is treated as level and reported as "Flat" without
            // computing a ratio.
            if (temp_normal_vector.IsZero || Vector3d.VectorAngle(temp_origin_vector, normal) == 0)
            {
                return new GradeCalculationResult
                {
                    Grade = 0,
                    GradeRounded = 0,
                    GradeString = "Flat",
                    Run = 0,
                    Rise = 0,
                    Hint = "Surface Point Calculation (True Grade)",
                    RLStartString = string.Empty,
                    RLEndString = string.Empty,
                };
            }

            // angle_3 works out to the tilt θ between the normal and world Z, so Rise is tan θ per
            // unit Run and the grade is its reciprocal. A θ of 45 degrees gives 1:1, and θ =
            // atan(0.1), about 5.71 degrees, gives 1:10.
            var temp_angle_1 = (Math.PI / 2.0) - Vector3d.VectorAngle(temp_origin_vector, normal);
            var temp_angle_3 = Math.PI - ((Math.PI / 2.0) + temp_angle_1);
            var temp_origin_z = 1;
            double y = temp_origin_z * Math.Tan(temp_angle_3);
            double temp_grade_gradient = (1 / y) * temp_origin_z;
            // A normal facing down (θ over 90 degrees) gives a negative tangent and grade; the
            // string uses the absolute value, so θ of 135 degrees still reads 1:1.
            temp_grade_rounded = (double)Decimal.Round((decimal)temp_grade_gradient, 2);
            temp_grade_string = $"1:{Math.Abs(temp_grade_rounded)}";
            return new GradeCalculationResult
            {
                Grade = temp_grade_gradient,
                GradeRounded = temp_grade_rounded,
                GradeString = temp_grade_string,
                Run = temp_origin_z,
                Rise = y,
                Hint = "Surface Point Calculation (True Grade)",
                RLStartString = string.Empty,
                RLEndString = string.Empty,
            };
        }

        /// <summary>
        /// Spot level at a point. Z is converted from the document units to target_units and passed
        /// through TruncateDecimal with linear_resolution; for example, Z 12500 with millimetre
        /// document units and a metre target gives 12.5 before that step.
        /// </summary>
        public static GradeCalculationResult CalculateGradePoint(Point3d position, string prefix, UnitSystem document_units, UnitSystem target_units, int linear_resolution)
        {
            var temp_scale = RhinoMath.UnitScale(document_units, target_units);
            bool out_of_range = false;
            // Evaluated only past the Unset check. For an Unset point RLStartString switches to "?.??".
            decimal temp_rl_start = 0;
            if(position != Point3d.Unset)
            {
                temp_rl_start = ((decimal)temp_scale * position.Z.ToDecimal(out out_of_range)).TruncateDecimal(linear_resolution);
            }
            
            string temp_prefix = prefix;
            // A null or blank prefix adds nothing; any other prefix is trimmed and followed by one
            // space, so " RL " becomes "RL ".
            if (prefix == null)
            {
                temp_prefix = string.Empty;
            }
            else if (prefix.Trim().Length == 0)
            {
                temp_prefix = string.Empty;
            }
            else
            {
                temp_prefix = temp_prefix.Trim() + " ";
            }

            // Normal is listed before NormalDirectionFlat because its setter overwrites the plan
            // direction, so the final direction is minus world X. Rise keeps the unscaled Z.
            return new GradeCalculationResult
            {
                GradeCalculationType = GradeCalculationType.SpotLevel,
                Normal = Plane.WorldXY.XAxis,
                PointFrom = position,
                ProjectionFailed = position == Point3d.Unset,
                PointTo = Point3d.Unset,
                Grade = 0,
                GradeRounded = 0,
                GradeString = "?",
                Run = 0,
                Rise = position.Z,
                Hint = "Spot Level",
                RLStartString = position == Point3d.Unset ? $"{temp_prefix}?.??" : $"{temp_prefix}{ temp_rl_start }",
                RLEndString = string.Empty,
                NormalDirectionFlat = -Plane.WorldXY.XAxis,
            };
        }

        /// <summary>
        /// Full surface-normal result at a point, filling the normal, plan direction and slope
        /// plane that the spot-grade and vertical leaders read.
        /// </summary>
        public static GradeCalculationResult CalculatePositionNormal(Point3d position, Vector3d normal)
        {

            // An invalid point or normal returns a failure result with ProjectionFailed set,
            // IsValid false and ?:? as the grade string.
            if (!position.IsValid || !normal.IsValid)
            {
                return new GradeCalculationResult
                {
                    GradeCalculationType = GradeCalculationType.SurfaceNormal,
                    Grade = 0,
                    GradeRounded = 0,
                    GradeString = "?:?",
                    Run = 0,
                    Rise = 0,
                    Hint = Strings.Invalid,
                    RLStartString = $"{position.Z}",
                    RLEndString = string.Empty,
                    NormalDirectionFlat = -Plane.WorldXY.XAxis,
                    IsValid = false, 
                    ProjectionFailed = true,
                };
            }

            // Same construction as SlopeVector: the normal turned 90 degrees about normal × its
            // plan direction gives the unit downhill vector. The slope plane is then the vertical
            // plane through the point spanned by that vector and world Z.
            var temp_cross = Vector3d.CrossProduct(normal, new Vector3d(normal.X, normal.Y, 0));
            Vector3d temp_slope_vector = new Vector3d(normal);
            temp_slope_vector.Rotate(RhinoMath.ToRadians(90), temp_cross);
            temp_slope_vector.Unitize();

            var temp_normal_direction_flat = new Vector3d(normal.X, normal.Y, 0);
            temp_normal_direction_flat.Unitize();

            var temp_slope_plane = new Plane(position, temp_slope_vector, Plane.WorldXY.ZAxis);

            var temp_grade_rounded = 0d;
            var temp_grade_string = string.Empty;
            string temp_rl_start_string = $"{position.Z}";
            string temp_rl_end_string = string.Empty;



            Vector3d temp_origin_vector = Plane.WorldXY.ZAxis;
            Vector3d temp_normal_vector = new Vector3d(normal.X, normal.Y, 0);
            temp_normal_vector.Unitize();

            // Same tilt calculation as the normal-only CalculateGrade but without its flat
            // shortcut, so a normal of exactly (0, 0, 1) gives tan 0 = 0 and a grade of positive
            // infinity.
            var temp_angle_1 = (Math.PI / 2.0) - Vector3d.VectorAngle(temp_origin_vector, normal);
            var temp_angle_3 = Math.PI - ((Math.PI / 2.0) + temp_angle_1);
            var temp_origin_z = 1;

            double y = temp_origin_z * Math.Tan(temp_angle_3);
            double temp_grade_gradient = (1 / y) * temp_origin_z;

            // Special values are handled before the decimal cast, which throws for NaN and
            // infinity: NaN rounds to 0, infinity to 1, and values below decimal.MinValue to
            // decimal.MinValue.
            if (double.IsNaN(temp_grade_gradient))
            {
                temp_grade_rounded = 0;
            }
            else if (double.IsInfinity(temp_grade_gradient))
            {
                temp_grade_rounded = 1;
            }
            else if (temp_grade_gradient < (double)decimal.MinValue)
            {
                temp_grade_rounded = (double)Decimal.Round(decimal.MinValue, 2);
            }
            else
            {
                temp_grade_rounded = (double)Decimal.Round((decimal)temp_grade_gradient, 2);
            }

            // An infinite grade, as from a normal of exactly (0, 0, 1), is labelled Horizontal
            // instead of a ratio.
            if (double.IsInfinity(temp_grade_gradient))
            {
                temp_grade_string = Strings.Horizontal;
            }
            else
            {
                temp_grade_string = $"1:{Math.Abs(temp_grade_rounded)}";
            }

            return new GradeCalculationResult
            {
                GradeCalculationType = GradeCalculationType.SurfaceNormal,
                Grade = temp_grade_gradient,
                GradeRounded = temp_grade_rounded,
                GradeString = temp_grade_string,
                Run = temp_origin_z,
                Rise = y,
                Hint = "Surface Point Calculation (True Grade)",
                RLStartString = $"{position.Z.ToDecimal(out _)}",
                RLEndString = string.Empty,
                Normal = normal,
                NormalDirectionFlat = temp_normal_direction_flat,
                PointFrom = position,
                ProjectionFailed = position == Point3d.Unset,
                PointTo = Point3d.Unset,
                SlopePlane = temp_slope_plane,
                IsValid = true,
            };
        }

        /// <summary>
        /// Grade between two points. The run is their plan distance, the heights go to the
        /// height-based CalculateGrade, and the plan vector from to toward from is kept
        /// unnormalised in NormalDirectionFlat.
        /// </summary>
        public static GradeCalculationResult CalculatePoint2Point(Point3d from, Point3d to)
        {
            Point3d temp_origin_flat = new Point3d(from.X, from.Y, 0);
            Point3d temp_target_flat = new Point3d(to.X, to.Y, 0);
            double temp_length = temp_origin_flat.DistanceTo(temp_target_flat);
            GradeCalculationResult temp_calculation = CalculateGrade(from.Z, to.Z, temp_length);
            temp_calculation.GradeCalculationType = GradeCalculationType.PointToPoint;
            temp_calculation.NormalDirectionFlat = new Rhino.Geometry.Vector3d(temp_origin_flat - temp_target_flat);
            temp_calculation.PointFrom = from;
            temp_calculation.PointTo = to;
            temp_calculation.Hint = TELSAZO.Grade.Language.Strings.Point2PointGradeCalculationHint;
            // ProjectionFailed is set after the arithmetic, so an Unset point still passes its
            // unset coordinates through CalculateGrade.
            temp_calculation.ProjectionFailed = from == Point3d.Unset || to == Point3d.Unset;
            return temp_calculation;
        }

        /// <summary>
        /// Height-based grade: Rise is the absolute height difference, and the grade is run over
        /// rise, negative when the origin is higher.
        /// </summary>
        internal static GradeCalculationResult CalculateGrade(double origin_z, double target_z, double length)
        {
            double temp_grade_gradient = 0;
            double temp_grade_rounded = 0;
            string temp_grade_string = string.Empty;
            string temp_origin_prefix = string.Empty;
            string temp_target_prefix = string.Empty;
            string temp_rl_start_string = string.Empty;
            string temp_rl_end_string = string.Empty;

            // Each end is marked + when it is the higher one and - when it is the lower; a level
            // pair marks both with the Horizontal text.
            if (origin_z == target_z)
            {
                temp_origin_prefix = temp_target_prefix = Strings.Horizontal;
            }
            else if (origin_z > target_z)
            {
                temp_origin_prefix = "+";
                temp_target_prefix = "-";
            }
            else
            {
                temp_origin_prefix = "-";
                temp_target_prefix = "+";
            }

            // Only the absolute difference is used, so which name holds the larger height does not
            // affect the rise.
            double z_min = origin_z;
            double z_max = target_z;
            if (origin_z <= target_z)
            {
                z_min = target_z;
                z_max = origin_z;
            }
            var temp_rise = Math.Abs(z_min - z_max).ToDecimal(out _);

            var temp_origin_z = origin_z.ToDecimal(out bool temp_origin_failed);
            var temp_target_z = target_z.ToDecimal(out bool temp_target_failed);
            // Heights are rounded to three places, so 10.12345 becomes 10.123; a height that fails
            // decimal conversion shows RL NaN.
            temp_rl_start_string = temp_origin_failed ? $"RL NaN ({temp_origin_prefix})" : ($"RL{Decimal.Round(temp_origin_z, 3)} ({temp_origin_prefix})");
            temp_rl_end_string = temp_target_failed ? $"RL NaN ({temp_target_prefix})" : ($"RL{Decimal.Round(temp_target_z, 3)} ({temp_target_prefix})");

            // Zero rise cannot be divided: with run it becomes positive infinity and Horizontal,
            // and with no run negative infinity and Invalid.
            if (temp_rise == System.Decimal.Zero)
            {
                if (length != 0)
                {
                    temp_grade_gradient = Double.PositiveInfinity;
                    temp_grade_string = Strings.Horizontal;
                }
                else
                {
                    temp_grade_gradient = Double.NegativeInfinity;
                    temp_grade_string = Strings.Invalid;
                }
            }
            else
            {
                // Run per unit rise, rounded to two places. For example, rise 3 over length 10
                // gives 3.33, then GradeRounded 3.3 and 1:3.3; origin 10, target 9 and length 25
                // give Grade -25 and 1:25.
                temp_grade_gradient = (double)Decimal.Round(1 / temp_rise * length.ToDecimal(out _), 2);
                // A ratio that rounds to 0 (0.005 or less of run per unit rise) is treated as
                // Vertical and leaves GradeRounded at 0.
                if (temp_grade_gradient == 0)
                {
                    temp_grade_string = Strings.Vertical;
                }
                else
                {
                    if (origin_z > target_z)
                    {
                        temp_grade_gradient = -temp_grade_gradient;
                    }
                    temp_grade_rounded = (double)Decimal.Round((decimal)temp_grade_gradient, 1);
                    temp_grade_string = $"1:{Math.Abs(temp_grade_rounded)}";
                }
            }

            return new GradeCalculationResult
            {
                Grade = temp_grade_gradient,
                GradeRounded = temp_grade_rounded,
                GradeString = temp_grade_string,
                Run = length,
                Rise = (double)temp_rise,
                Hint = string.Empty,
                RLStartString = temp_rl_start_string,
                RLEndString = temp_rl_end_string,
            };
        }

        internal static double CalculateGradeAngleDegree(double run, double rise)
        {
            var angle = CalculateGradeAngleRadian(run, rise);
            return angle * 180 / Math.PI;
        }

        /// <summary>
        /// Angle of the slope from horizontal, within (-π/2, π/2) for a nonzero run; for example,
        /// run 4 and rise 1 give atan 0.25, about 0.245 radians or 14.04 degrees.
        /// </summary>
        internal static double CalculateGradeAngleRadian(double run, double rise)
        {

            // A zero run returns a right angle, up or down with the rise (0 with no rise), rather
            // than dividing.
            if (run == 0)
            {
                return Math.Sign(rise) * Math.PI / 2;
            }
            return Math.Atan(rise / run);

        }


        /// <summary>
        /// Tilt of a normal from world Z in radians, between 0 and π/2. The vector is a struct
        /// copy, so unitizing and flipping it leave the caller's value alone. A downward normal is
        /// flipped, so (0, 0, -1) gives 0 and (1, 0, 1) gives π/4.
        /// </summary>
        internal static double CalculateSlopeAngleFromNormal(Vector3d normal)
        {
            normal.Unitize();
            if (normal.Z < 0)
            {
                normal.Z = Math.Abs(normal.Z);
            }
            return Vector3d.VectorAngle(normal, Vector3d.ZAxis);
        }

        /// <summary>
        /// Run per unit rise rounded to two places, keeping the sign: rise 2 and run 7 give 3.5,
        /// and rise -2 gives -3.5. Zero rise gives positive infinity with run and negative infinity
        /// without, as in CalculateGrade.
        /// </summary>
        internal static double CalculateSlopeRatio(double rise, double run)
        {
            decimal rise_decimal = rise.ToDecimal(out _);
            decimal run_decimal = run.ToDecimal(out _);
            double temp_grade_gradient;
            if (rise == 0)
            {
                if (run != 0)
                {
                    temp_grade_gradient = Double.PositiveInfinity;
                }
                else
                {
                    temp_grade_gradient = Double.NegativeInfinity;
                }
            }
            else
            {
                temp_grade_gradient = (double)Decimal.Round((1 / rise_decimal) * run_decimal, 2);
            }
            return temp_grade_gradient;
        }
        #endregion methods
    }
}
