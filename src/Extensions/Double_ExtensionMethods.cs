/*
 * Adds a range test and a clamped decimal conversion for doubles.
 */
namespace TELSAZO.Grade.Extensions
{
    public static class Double_ExtensionMethods
    {
        /// <summary>
        /// Bound order does not matter, because n1 always ends up as the larger value:
        /// 5.Between(10, 0) is true. When both bounds are equal, only an inclusive test on that
        /// exact value passes.
        /// </summary>
        public static bool Between(this double value, double v1, double v2, bool inclusive = false)
        {
            if (v1 ==v2)
            {
                if (inclusive && value == v1)
                    return true;
                else
                    return false;
            }
            var n1 = v1;
            var n2 = v2;
            if (v1 < v2)
            {
                n1 = v2;
                n2 = v1;
            }
            if (!inclusive)
                return n2 < value && value < n1;
            else
                return n2 <= value && value <= n1;
        }

        /// <summary>
        /// Values beyond decimal's range, compared through a float copy of decimal.MaxValue, return
        /// MaxValue or MinValue and set clamped. Any other value, including NaN, reaches the plain
        /// cast.
        /// </summary>
        public static decimal ToDecimal(this double value, out bool clamped)
        {
            clamped = false;
            const float MaxDecimalEquivalent = (float)decimal.MaxValue;
            if (value > MaxDecimalEquivalent)
            {
                clamped = true;
                return decimal.MaxValue;
            }
            if (value < -MaxDecimalEquivalent)
            {
                clamped = true;
                return decimal.MinValue;
            }
            return (decimal)value;
        }
    }
}
