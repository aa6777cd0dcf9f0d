/*
 * Builds colour ramps that turn a slope angle in radians into a display colour for three landscape
 * analyses: accessibility, planting and drainage. Each analysis is a table of angle thresholds,
 * each with a label and two colours. InitialiseGradientDefinition maps the angles from 0..π/2 onto
 * 0..1 and loads them as stops into an HSLGradientDefinition. The three preset properties build
 * these on first read and cache them in static fields. ColourAt finds the two stops around a
 * position and blends hue, saturation and lightness linearly, with colours passing between Color
 * and HSL through the RGB struct and the conversion methods at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

using Rhino.Geometry;

using TELSAZO.Grade.Extensions;

namespace TELSAZO.Grade.Common
{
    internal class ColourComposer
    {
        private static readonly Color c_grass_light = Color.FromArgb(0xdd, 0xeb, 0x64);

        /// <summary>
        /// Every gradient runs over gradient_domain, while table parameters and mapped lookups are
        /// angles in slope_domain, 0 to π/2 radians.
        /// </summary>
        public static readonly Interval gradient_domain = new Interval(0, 1.0);
        public static readonly Interval slope_domain = new Interval(0, Math.PI / 2.0);

        /// <summary>
        /// Angles in radians within slope_domain; InitialiseGradientDefinition divides them by π/2
        /// to place a stop, so grade_angle_1 lands at 0.5.
        /// </summary>
        private const double grade_angle_vertical = Math.PI/2;
        private const double grade_angle_1 = 0.7853981633974484;
        private const double grade_angle_2 = 0.46364760900080615;
        private const double grade_angle_3 = 0.3217505449723202;
        private const double grade_angle_5 = 0.19739555692752245;
        private const double grade_angle_6 = 0.1651486725151546;
        private const double grade_angle_8 = 0.12435499454676072;
        private const double grade_angle_10 = 0.09966865100844133;
        private const double grade_angle_14P = 0.07553323970666323;
        private const double grade_angle_14 = 0.07130746372362715;
        private const double grade_angle_17_89 = 0.05584358326237693;
        private const double grade_angle_20 = 0.04995840241909704;
        private const double grade_angle_21 = 0.04758310345417877;
        private const double grade_angle_33 = 0.030293760313697456;
        private const double grade_angle_40 = 0.02499479212927094;
        private const double grade_angle_50 = 0.019997332706799677;
        private const double grade_angle_60 = 0.0;
        private const double grade_angle_80 = 0.0;
        private const double grade_angle_90 = 0.011093599785232212;
        private const double grade_angle_100 = 0.009999666425912459;
        private const double grade_angle_200 = 0.004999958408479275;
        private const double grade_angle_horizontal = 0.0;

        
        /// <summary>
        /// Each row is a threshold angle, an optional label (null means an unlabelled stop), and
        /// the colours used just below and just above that angle. Only the first row's AngledColour
        /// and the last row's FlatColour are read at the ends, so the first row must sit at
        /// slope_domain.Min and the last at slope_domain.Max. Interior order does not matter,
        /// because AddColourStop sorts the stops.
        /// </summary>
        public static readonly List<(double Parameter, string Label, Color FlatColour, Color AngledColour)> landscape_access_analysis_grades
            = new List<(double, string, Color, Color)>
            {
                (slope_domain.Min, Language.Strings.General, Color.LightSkyBlue, Color.LightSkyBlue),

                (grade_angle_21, null, Color.Blue, Color.Blue),

                (grade_angle_20, Language.Strings.WalkwayAdvice, Color.Blue, Color.Blue),

                (grade_angle_17_89, null, Color.DarkBlue, Color.Yellow),
                (grade_angle_14, Language.Strings.RampAdvice, Color.Yellow, Color.Yellow),
                (grade_angle_14P, null, Color.OrangeRed, Color.Red),

                (slope_domain.Max, Language.Strings.Steep, Color.Red, Color.Red)
            };

        /// <summary>
        /// Same row layout as the accessibility table; the first row has no label, so the
        /// gradient's start stop is unlabelled.
        /// </summary>
        public static readonly List<(double Parameter, string Label, Color FlatColour, Color AngledColour)> landscape_planting_analysis_grades
            = new List<(double, string, Color, Color)>
            {
                (slope_domain.Min, null, c_grass_light, c_grass_light),
                (grade_angle_6, Language.Strings.GeneralMowable, c_grass_light, Color.LawnGreen),
                (grade_angle_3, Language.Strings.BatterPlanting, Color.DarkGreen, Color.DarkGreen),
                (grade_angle_2, null, Color.SkyBlue, Color.SkyBlue),
                (slope_domain.Max, Language.Strings.VerticalPlanting, Color.DeepSkyBlue, Color.DeepSkyBlue)
            };

        /// <summary>
        /// Same row layout; two rows may not map to the same position, since AddColourStop drops
        /// the second one.
        /// </summary>
        public static readonly List<(double Parameter, string Label, Color FlatColour, Color AngledColour)> landscape_drainage_analysis_grades
            = new List<(double, string, Color, Color)>
            {
                (slope_domain.Min, Language.Strings.PotentialPooling, Color.DeepSkyBlue , Color.DeepSkyBlue),
                (grade_angle_100, null, Color.LightSkyBlue, Color.LightGray),

                (grade_angle_90, Language.Strings.GoodRunoff, Color.LightGray, Color.LightGray),
                (grade_angle_10, null, Color.LightGray, Color.LightGray),

                (grade_angle_1, Language.Strings.PotentialErosion, Color.Orange, Color.Orange),
                (slope_domain.Max, null, Color.OrangeRed, Color.OrangeRed)
            };

        /// <summary>
        /// A default struct has Initialised false, which is what makes each preset getter build its
        /// gradient on the first read only.
        /// </summary>
        private static HSLGradientDefinition _preset_accessible_grade;
        private static HSLGradientDefinition _preset_planting_grade;
        private static HSLGradientDefinition _preset_drainage_grade;

        /// <summary>
        /// The returned struct is a copy, but it holds a reference to the same stop list, so
        /// AddColourStop on any copy also changes the cached preset.
        /// </summary>
        public static HSLGradientDefinition AccessibleGradeGradientPreset
        {
            get
            {
                if (_preset_accessible_grade.Initialised)
                    return _preset_accessible_grade;

                _preset_accessible_grade = InitialiseGradientDefinition(Language.Strings.AccessibilityAnalysis, landscape_access_analysis_grades);
                return _preset_accessible_grade;
            }
        }

        public static HSLGradientDefinition LandscapeUseGradientPreset
        {
            get
            {
                if (_preset_planting_grade.Initialised)
                    return _preset_planting_grade;

                _preset_planting_grade = InitialiseGradientDefinition(Language.Strings.PlantingAnalysis, landscape_planting_analysis_grades);
                return _preset_planting_grade;
            }
        }

        public static HSLGradientDefinition LandscapeDrainageGradientPreset
        {
            get
            {
                if (_preset_drainage_grade.Initialised)
                    return _preset_drainage_grade;

                _preset_drainage_grade = InitialiseGradientDefinition(Language.Strings.DrainageAnalysis, landscape_drainage_analysis_grades);
                return _preset_drainage_grade;
            }
        }

        private static HSLGradientDefinition InitialiseGradientDefinition(string Label, List<(double Parameter, string Label, Color FlatColour, Color AngledColour)> data)
        {
            // First and Last throw on an empty list, and a one-row list yields the same row at
            // both ends.
            var start = data.First();
            var end = data.Last();

            // The start stop takes the first row's angled colour and the end stop takes the last
            // row's flat colour. Each is a single-colour stop, so that colour applies on both of
            // its sides.
            var gradDef = new HSLGradientDefinition(Label, HSL.FromColor(start.AngledColour), start.Label, HSL.FromColor(end.FlatColour), end.Label, slope_domain);

            // The first and last rows are skipped because they already became the fixed stops at 0
            // and 1.
            for (int i = 1; i < data.Count-1; i++)
            {
                var val =data[i];

                var hslLeft = HSL.FromColor(val.FlatColour);
                var hslRight=HSL.FromColor(val.AngledColour);


                // For example, grade_angle_17_89 becomes about 0.0356 here.
                var mappedParam = MapNumberDomain(val.Parameter, slope_domain, gradient_domain);
                // The four-argument constructor stores its first colour as HSL_RIGHT, so
                // FlatColour ends up as HSL_RIGHT and AngledColour as HSL_LEFT.
                var hslStop = new HSLColorStop(hslLeft, hslRight, mappedParam, val.Label);
                // The result is ignored, so a row mapping to a position already present, or to 0
                // or 1, is silently left out.
                gradDef.AddColourStop(hslStop);
            }

            return gradDef;
        }

        /// <summary>
        /// Maps linearly from source to target, then rounds to decimalPrecision places. For
        /// example, pi/4 from 0..pi/2 into 0..1 at precision 2 gives 0.5. A
        /// source interval of zero length divides by zero.
        /// </summary>
        public static double MapNumberDomain(double sourceNumber, Interval source, Interval target, int decimalPrecision)
        {
            double sourceLength = source.T1 - source.T0;
            double factor = (target.T1 - target.T0) / sourceLength;
            double offset = -1.0 * source.T0 * factor + target.T0;
            double mappedNumber = sourceNumber * factor + offset;

            // Precision 3 gives x = 1000, so 0.12345 becomes 123.45, rounds to 123 and returns
            // 0.123. Math.Round takes midpoints to the even neighbour, and a precision above 9
            // puts the power of ten beyond int range.
            int x = (int)Math.Pow(10, decimalPrecision);

            return Math.Round(mappedNumber * x) / x;
        }

        public static double MapNumberDomain(double sourceNumber, Interval source, Interval target)
        {
            // Same linear map without rounding: the result is target.T0 + (sourceNumber -
            // source.T0) * factor. Inputs outside the source interval extrapolate rather than
            // clamp.
            double sourceLength = source.T1 - source.T0;
            double factor = (target.T1 - target.T0) / sourceLength;
            double offset = -1.0 * source.T0 * factor + target.T0;
            double mappedNumber = sourceNumber * factor + offset;
            return mappedNumber;
        }

#region HSL composer

        /// <summary>
        /// A piecewise colour ramp over 0..1 whose stops stay in ascending parameter order. Each
        /// stop may show different colours on its two sides.
        /// </summary>
        public struct HSLGradientDefinition
        {
            private string _label;
            private Interval _domain;
            /// <summary>
            /// Used only when ColourAt is called with mapped true, to convert a source value such
            /// as an angle onto 0..1.
            /// </summary>
            private Interval _source_domain;
            private List<HSLColorStop> _stops;

            private bool _initialised;


            public HSLGradientDefinition(string label, HSL hsl_start, string label_start, HSL hsl_end, string label_end, Interval source_domain)
            {
                _label = label;
                _domain = new Interval(0,1.0);
                _source_domain = source_domain;

                // Both constructors seed stops at 0 and 1, which AddColourStop relies on: any new
                // stop inside the range has a greater stop to insert before.
                _stops = new List<HSLColorStop>()
                {
                    new HSLColorStop(hsl_start, _domain.T0, label_start),
                    new HSLColorStop(hsl_end, _domain.T1, label_end)
                };
                _initialised = true;
            }

            public HSLGradientDefinition(string label, HSL hsl_start, HSL hsl_end, Interval source_domain)
            {
                _label = label;
                _domain = new Interval(0, 1.0);
                _source_domain = source_domain;

                _stops = new List<HSLColorStop>()
                {
                    new HSLColorStop(hsl_start, _domain.T0, "Flat"),
                    new HSLColorStop(hsl_end, _domain.T1, "Vertical"),
                };

                _initialised = true;
            }

            public HSLColorStop[] ColourStops
            {
                // ToArray gives a fresh array on every call, so editing it leaves the gradient
                // unchanged.
                get { return _stops.ToArray(); }
            }

            public bool Initialised { get { return _initialised; } }

            public string Label { get { return _label; } }

            public bool AddColourStop(HSLColorStop stop)
            {
                // Stops are rejected when Between says the parameter is outside the domain, or
                // when it equals an existing stop, so the two end stops can never be replaced.
                if (!stop.Parameter.Between(_domain.T0, _domain.T1, true))
                    return false;

                for (int i = 0; i < _stops.Count; i++)
                {
                    var val = _stops[i];
                    if (val.Parameter == stop.Parameter)
                        return false;

                    // Inserting before the first larger parameter keeps the list sorted. For stops
                    // at 0, 0.5 and 1, adding 0.3 goes in at index 1.
                    if (val.Parameter > stop.Parameter)
                    {
                        _stops.Insert(i, stop);
                        break;
                    }
                }

                return true;
            }

            public Color ColourAt(double t, bool mapped)
            {
                if (mapped)
                {
                    // With mapped true, t is read in the source domain; for the presets, an angle
                    // of π/4 becomes 0.5.
                    t = MapNumberDomain(t, _source_domain, _domain);
                }

                // The exact ends are checked before the range test, so 0 and 1 return the end
                // stops' colours directly.
                if (t == _domain.T0)
                {
                    var stop = _stops[0];
                    return stop.HSL_RIGHT.Color;
                }

                if (t == _domain.T1)
                {
                    var stop = _stops[_stops.Count - 1];
                    return stop.HSL_LEFT.Color;
                }

                if (!t.Between(_domain.T0, _domain.T1, true))
                {
                    // Positions outside the domain give opaque black rather than clamping to an
                    // end colour.
                    return Color.FromArgb(0, 0, 0);
                }

                HSLColorStop stopA = new HSLColorStop();
                HSLColorStop stopB = new HSLColorStop();
                // The loop starts at 1 because the stop at 0 was handled above. An exact hit
                // returns that stop's HSL_RIGHT; otherwise the first larger stop and its
                // predecessor bracket t.
                for (int i = 1; i < _stops.Count; i++)
                {
                    var val = _stops[i];
                    if (val.Parameter == t)
                    {
                        return val.HSL_RIGHT.Color ;
                    }

                    if (val.Parameter > t)
                    {
                        stopA = _stops[i - 1];
                        stopB = _stops[i];
                        break;
                    }
                }

                //Interpolate
                Interval h = new Interval(stopA.HSL_LEFT.H, stopB.HSL_RIGHT.H);
                Interval s = new Interval(stopA.HSL_LEFT.S, stopB.HSL_RIGHT.S);
                Interval l = new Interval(stopA.HSL_LEFT.L, stopB.HSL_RIGHT.L);

                // The blend runs from the lower stop's HSL_LEFT to the upper stop's HSL_RIGHT
                // across the span between their parameters.
                Interval domain = new Interval(stopA.Parameter, stopB.Parameter);

                // Example: with stopA at 0 with hue 200 and stopB at 0.5 with hue 100, t = 0.25
                // gives hue 150. The hue is a plain number truncated to int, with no wrap at 360.
                var hsl = new HSL
                {
                    H = (int)MapNumberDomain(t, domain, h),
                    S = (float)MapNumberDomain(t, domain, s),
                    L = (float)MapNumberDomain(t, domain, l),
                };

                return hsl.Color;
            }
        }

        /// <summary>
        /// A single-colour stop sets both sides to one colour, while a two-colour stop lets the
        /// ramp change colour sharply at that parameter.
        /// </summary>
        public struct HSLColorStop
        {
            private HSL _hsl_right;
            private HSL _hsl_left;
            private double _t;
            private string _label;

            public HSLColorStop(HSL hsl, double t, string label)
            {
                _hsl_right = hsl;
                _hsl_left = hsl;
                _t = t;
                _label = label;
            }

            /// <summary>
            /// The hsl_left argument is stored as HSL_RIGHT and hsl_right as HSL_LEFT, and ColourAt
            /// reads the fields under those property names.
            /// </summary>
            public HSLColorStop(HSL hsl_left, HSL hsl_right, double t, string label)
            {
                _hsl_right = hsl_left;
                _hsl_left = hsl_right;
                _t = t;
                _label = label;
            }

            public HSL HSL_LEFT { get { return _hsl_left; } }

            public HSL HSL_RIGHT { get { return _hsl_right; } }

            public double Parameter { get { return _t; } }

            public string Label { get { return _label; } }
        }

        /// <summary>
        /// Carries no alpha, so FromColor drops transparency and Color is always opaque.
        /// </summary>
        public struct RGB
        {
            private byte _r;
            private byte _g;
            private byte _b;

            public RGB(byte r, byte g, byte b)
            {
                _r = r;
                _g = g;
                _b = b;
            }

            public byte R { get { return _r; } set { _r = value; } }

            public byte G { get { return _g; } set { _g = value; } }

            public byte B { get { return _b; } set { _b = value; } }

            public bool Equals(RGB rgb) { return R == rgb.R && G == rgb.G && B == rgb.B; }

            public Color Color { get { return Color.FromArgb(R, G, B); } }

            public static RGB FromColor(Color color)
            {
                return new RGB(color.R, color.G, color.B);
            }
        }

        /// <summary>
        /// H is in whole degrees (RGBToHSL gives 0 to 360), while S and L are fractions from 0 to
        /// 1.
        /// </summary>
        public struct HSL
        {
            private int _h;
            private float _s;
            private float _l;

            public HSL(int h, float s, float l)
            {
                _h = h;
                _s = s;
                _l = l;
            }

            public int H { get { return _h; } set { _h = value; } }

            public float S { get { return _s; } set { _s = value; } }

            public float L { get { return _l; } set { _l = value; } }

            public bool Equals(HSL hsl) { return H == hsl.H && S == hsl.S && L == hsl.L; }

            public Color Color { get { return HSLToRGB(this).Color; } }

            public static HSL FromColor(Color color)
            {
                return RGBToHSL(RGB.FromColor(color));
            }
        }

        /// <summary>
        /// Standard HSL to RGB: each channel is HueToRGB on a hue shifted by a third of the circle,
        /// scaled to 0..255 and truncated by the byte cast.
        /// </summary>
        public static RGB HSLToRGB(HSL hsl)
        {
            byte r = 0;
            byte g = 0;
            byte b = 0;

            if (hsl.S == 0)
            {
                // With zero saturation the colour is a grey set by lightness alone: L = 0.5 gives
                // 127 after truncation.
                byte l = (byte)(hsl.L * 255);
                r = l;
                g = l;
                b = l;
            }
            else
            {
                float v1, v2;
                float hue = ((float)hsl.H) / 360;

                // v2 and v1 are the brightest and darkest channel levels for this lightness and
                // saturation. For L 0.5 and S 1 they are 1 and 0.
                v2 = (hsl.L < 0.5) ? (hsl.L * (1 + hsl.S)) : ((hsl.L + hsl.S) - (hsl.L * hsl.S));
                v1 = 2 * hsl.L - v2;

                // Red samples a third ahead of the hue, so hue 0 puts red on the plateau at v2: 1
                // * 255 = 255.
                r = (byte)(255 * HueToRGB(v1, v2, hue + 0.33333334f));
                g = (byte)(255 * HueToRGB(v1, v2, hue));
                b = (byte)(255 * HueToRGB(v1, v2, hue - 0.33333334f));
            }

            return new RGB(r, g, b);
        }

        /// <summary>
        /// Example: (255, 255, 0) gives max 1 and min 0, so L is 0.5 and S is 1. Red is the max, so
        /// hue = b2 - g2 = 1/6 - 0, giving H = 60.
        /// </summary>
        public static HSL RGBToHSL(RGB rgb)
        {
            var hsl = new HSL();

            float r = rgb.R / 255f;
            float g = rgb.G / 255f;
            float b = rgb.B / 255f;

            float v;
            float m;
            float vm;

            float r2;
            float g2;
            float b2;

            v = Math.Max(r, g);
            v = Math.Max(v, b);

            m = Math.Min(r, g);
            m = Math.Min(m, b);

            hsl.L = (m + v) / 2;
            if (v == m)
            {
                hsl.H = 0;
                hsl.S = 0.0f;
            }
            else
            {
                vm = v - m;

                // Saturation divides the channel spread by a lightness-dependent range, so greys
                // (spread 0) were handled above and this branch never divides by zero.
                hsl.S = hsl.L <= 0.5 ? vm / (v + m) : vm / (2 - v - m);

                // Each channel's distance below the maximum, scaled so a full spread equals a
                // sixth of the hue circle.
                r2 = (v - r) / 6 / vm;
                g2 = (v - g) / 6 / vm;
                b2 = (v - b) / 6 / vm;

                float hue;

                // The hue sector is picked by which channel is the maximum, with red first on
                // ties, at 0, 1/3 or 2/3 plus a correction from the other two channels.
                if (r == v)
                    hue = 0.0f + b2 - g2;
                else if (g == v)
                    hue = 0.33333334f + r2 - b2;
                else
                    hue = 0.6666667f + g2 - r2;

                // The correction can step just outside 0..1, for example a magenta-leaning red
                // giving a negative value, so the hue is wrapped back.
                if (hue < 0.0f)
                    hue += 1.0f;
                if (hue > 1.0f)
                    hue -= 1.0f;

                // The cast truncates, so a round trip through HSL can lose up to a degree of hue.
                hsl.H = (int)(hue * 360);
            }

            return hsl;
        }

        // Helper method for HSL to RGB conversion.
        private static float HueToRGB(float v1, float v2, float vH)
        {
            // The input hue is wrapped into 0..1, then a trapezoid is traced: it rises from v1 to
            // v2 over the first sixth, holds v2 until a half, falls back to v1 by two thirds and
            // stays at v1 after.
            if (vH < 0.0f)
                vH += 1.0f;

            if (vH > 1.0f)
                vH -= 1.0f;

            if ((6.0f * vH) < 1.0f)
                return (v1 + (v2 - v1) * 6.0f * vH);

            if ((2.0f * vH) < 1.0f)
                return v2;

            if ((3.0f * vH) < 2.0f)
                return (v1 + (v2 - v1) * ((0.6666667f) - vH) * 6.0f);

            return (v1);
        }
#endregion
    }
}
