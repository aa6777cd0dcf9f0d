// Part of the stand-in for the Rhino host.
using System;

namespace Rhino
{
    public static class RhinoMath
    {
        public const double UnsetValue = -1.23432101234321e+308;
        public const double ZeroTolerance = 2.3283064365386963e-10;
        public const double SqrtEpsilon = 1.490116119385000000e-8;

        public static bool IsValidDouble(double x) => x != UnsetValue && !double.IsInfinity(x) && !double.IsNaN(x);
        public static double ToRadians(double degrees) => degrees * Math.PI / 180.0;
        public static double ToDegrees(double radians) => radians * 180.0 / Math.PI;

        /// <summary>Metres per unit; 0 for units with no length.</summary>
        internal static double MetersPerUnit(UnitSystem u) => u switch
        {
            UnitSystem.Microns => 1e-6, UnitSystem.Millimeters => 1e-3, UnitSystem.Centimeters => 1e-2,
            UnitSystem.Meters => 1, UnitSystem.Kilometers => 1e3, UnitSystem.Microinches => 2.54e-8,
            UnitSystem.Mils => 2.54e-5, UnitSystem.Inches => 0.0254, UnitSystem.Feet => 0.3048,
            UnitSystem.Miles => 1609.344, UnitSystem.Angstroms => 1e-10, UnitSystem.Nanometers => 1e-9,
            UnitSystem.Decimeters => 0.1, UnitSystem.Dekameters => 10, UnitSystem.Hectometers => 100,
            UnitSystem.Megameters => 1e6, UnitSystem.Gigameters => 1e9, UnitSystem.Yards => 0.9144,
            UnitSystem.PrinterPoints => 0.0254 / 72, UnitSystem.PrinterPicas => 0.0254 / 6,
            UnitSystem.NauticalMiles => 1852, UnitSystem.AstronomicalUnits => 1.495978707e11,
            UnitSystem.LightYears => 9.4607304725808e15, UnitSystem.Parsecs => 3.08567758149137e16,
            _ => 0
        };

        /// <summary>The factor that turns a length in the first unit into the second.</summary>
        public static double UnitScale(UnitSystem from, UnitSystem to)
        {
            if (from == to) return 1.0;
            double a = MetersPerUnit(from), b = MetersPerUnit(to);
            return a == 0 || b == 0 ? 1.0 : a / b;
        }
    }
}
