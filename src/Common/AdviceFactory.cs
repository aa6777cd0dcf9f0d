/*
 * Turns a slope grade, a height or a slope angle into sets of boolean advice flags that callers
 * read back as categories. The grade methods treat 0 and positive infinity as two special ends,
 * reported as a wall and as flat ground for accessibility. Any other grade is banded by its
 * absolute value against fixed thresholds. AccessibilityAdvice turns some of its flags into typed
 * rows of localized text through Rows. A caller therefore fills the flags through
 * GenerateAccessibilityAdvice and reads Rows afterwards.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Rhino.Geometry;

namespace TELSAZO.Grade.Common
{
    /// <summary>
    /// Value type with one flag per accessibility category. Because a struct is copied on
    /// assignment, the generator fills a single local and returns it, and flags set on a copy leave
    /// the original unchanged.
    /// </summary>
    internal struct AccessibilityAdvice : IAdvice
    {

        public string Title
        {
            get
            {
                return Language.Strings.AccessibilityAnalysis;
            }
        }
        
        internal bool FreeSpace { get; set; }
        internal bool Walkway { get; set; }
        internal bool Ramp { get; set; }
        internal bool StepRamp { get; set; }
        internal bool Batter { get; set; }
        internal bool Wall { get; set; }
        internal bool Flat { get; set; }

        /// <summary>
        /// Builds the rows anew on each read, in a fixed order of walkway, ramp, then flat. Only
        /// these three flags produce rows: walkway and ramp as Information, flat as Warning. With
        /// none of them set, the array is empty.
        /// </summary>
        public (CalviViaAdviceType, string)[] Rows
        {
            get
            {
                List<(CalviViaAdviceType, string)> list = new List<(CalviViaAdviceType, string)>();

                if (Walkway)
                { 
                    list.Add((CalviViaAdviceType.Information, Language.Strings.AdviceWalkway));
                }

                if (Ramp)
                {
                    list.Add((CalviViaAdviceType.Information, Language.Strings.AdviceRamp));
                }

                if (Flat)
                {
                    list.Add((CalviViaAdviceType.Warning, Language.Strings.AdviceFlat));
                }

                return list.ToArray();
            }
        }

    }




    internal static class AdviceFactory
    {
        
        /// <summary>
        /// Range of slope angles from 0 to π/2. Its two ends bound the garden and vertical planting
        /// bands in GeneratePlantingAdviceAngle.
        /// </summary>
        public static readonly Interval slope_domain = new Interval(0.0, Math.PI * 0.5);

        /// <summary>
        /// Treats both signs of grade alike through Math.Abs. Example: grade -25 gives val 25,
        /// which sets only Walkway, so Rows then yields one Information row; grade 15 sets only
        /// Ramp.
        /// </summary>
        public static AccessibilityAdvice GenerateAccessibilityAdvice(double grade)
        {
            AccessibilityAdvice accessibilityAdvice = new AccessibilityAdvice();

            // A zero grade is reported as a wall with every other band flag cleared; Flat keeps
            // its default of false.
            if (grade == 0)
            {
                accessibilityAdvice.Wall = true;
                accessibilityAdvice.StepRamp = false;
                accessibilityAdvice.Ramp = false;
                accessibilityAdvice.Walkway = false;
                accessibilityAdvice.Batter = false;
                accessibilityAdvice.FreeSpace = false;

                return accessibilityAdvice;
            }

            if (grade == double.PositiveInfinity)
            {
                accessibilityAdvice.Wall = false;
                accessibilityAdvice.StepRamp = false;
                accessibilityAdvice.Ramp = false;
                accessibilityAdvice.Walkway = false;
                accessibilityAdvice.Batter = false;
                accessibilityAdvice.FreeSpace = false;
                accessibilityAdvice.Flat = true;
                return accessibilityAdvice;
            }
            

            double val = Math.Abs(grade);
            accessibilityAdvice.Flat = false;
            accessibilityAdvice.Wall = false;
            // Every non-NaN val is at most positive infinity, so this flag reduces to val >= 40.
            // At exactly 40, Walkway is false because its band stops below 40.
            accessibilityAdvice.FreeSpace = val <= double.PositiveInfinity && val >= 40.0;
            accessibilityAdvice.Walkway = val < 40.0 && val >= 20.0;
            accessibilityAdvice.Ramp = val < 20.0 && val >= 14.0;
            accessibilityAdvice.StepRamp = val < 10.0 && val >= 8.0;
            accessibilityAdvice.Batter = val < 6.0 && val >= 1.0;

            return accessibilityAdvice;
        }

        /// <summary>
        /// Bands a height into step, seat, trip and balustrade flags. Bands share their edges, so
        /// 115 sets both Trip and Step, while 500 sets only Seat. A height of 0 clears all four.
        /// </summary>
        public static HeightAdvice GenerateHeightAdvice(double height)
        {
            HeightAdvice heightAdvice = new HeightAdvice();

            if (height == 0)
            {
                heightAdvice.Step = false;
                heightAdvice.Seat = false;
                heightAdvice.Trip = false;
                heightAdvice.Balustrade = false;

                return heightAdvice;

            }

            heightAdvice.Balustrade = height >= 1000;
            heightAdvice.Seat = height >= 400.0 && height <= 600.0;
            heightAdvice.Trip = height >= 40.0 && height <= 115.0;
            heightAdvice.Step = height >= 115.0 && height <= 190.0;

            return heightAdvice;
        }

        /// <summary>
        /// Bands the magnitude of grade into planting flags. Example: grade 8 sets Garden and
        /// Mowable; grade 4 sets only Garden; grade 1 sets BatterPlanting and
        /// RequiresStabilisation; grade 0.1 sets only VerticalPlanting.
        /// </summary>
        public static PlantingAdvice GeneratePlantingAdvice(double grade)
        {
            PlantingAdvice plantingAdvice = new PlantingAdvice();

            if (grade == 0)
            {
                plantingAdvice.Garden = false;
                plantingAdvice.Mowable = false;
                plantingAdvice.BatterPlanting = false;
                plantingAdvice.RequiresStabilisation = false;
                plantingAdvice.VerticalPlanting = true;
            }

            if(grade == double.PositiveInfinity)
            {
                plantingAdvice.Garden = true;
                plantingAdvice.Mowable = true;
                plantingAdvice.BatterPlanting = false;
                plantingAdvice.RequiresStabilisation = false;
                plantingAdvice.VerticalPlanting = false;
            }

            double val = Math.Abs(grade);

            plantingAdvice.Garden = val > 3.0;
            plantingAdvice.Mowable = val >= 6.0;
            plantingAdvice.BatterPlanting = val <= 3.0 && val > 0.2;
            // Values from 0.2 to 2 set both BatterPlanting and RequiresStabilisation.
            plantingAdvice.RequiresStabilisation = val <= 2.0 && val >= 0.2;
            plantingAdvice.VerticalPlanting = val <= 0.2;

            return plantingAdvice;
        }

        /// <summary>
        /// Sets the same flags as GeneratePlantingAdvice, but bands by slope angle, measured
        /// against the bounds of slope_domain and fixed thresholds inside it; the sign of angle is
        /// dropped first. The bands overlap, so one angle can set several flags. For example,
        /// Mowable is set together with Garden just above its threshold, and together with
        /// BatterPlanting higher up.
        /// </summary>
        public static PlantingAdvice GeneratePlantingAdviceAngle(double angle)
        {
            angle = Math.Abs(angle);

            PlantingAdvice plantingAdvice = new PlantingAdvice
            {
                Garden = angle >= slope_domain.Min && angle < 0.3217505449723202,
                Mowable = angle > 0.16514865781674065,
                BatterPlanting = angle >= 0.3217505449723202,
                RequiresStabilisation = angle >= 1.3258176636680326 && angle < 1.5,
                VerticalPlanting = angle >= 1.5 && angle <= slope_domain.Max
            };

            return plantingAdvice;
        }

        /// <summary>
        /// Computes the slope ratio from rise and run through GradeCalculator and echoes it to the
        /// Rhino command line.
        /// </summary>
        internal static string[] SolvePathOfTravelAccessibilityAdvice(double rise, double run)
        {
            List<string> rows = new List<string>();

            var ratio = GradeCalculator.CalculateSlopeRatio(rise, run);
            Rhino.RhinoApp.WriteLine($"ration:{ratio}");

            return rows.ToArray();
        }

    }
}
