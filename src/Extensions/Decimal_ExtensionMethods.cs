/*
 * Cuts a decimal toward zero to a set number of places: 3.149 with precision 2 gives 3.14.
 */
namespace TELSAZO.Grade.Extensions
{
    public static class Decimal_ExtensionMethods
    {
        public static decimal TruncateDecimal(this decimal value, int precision)
        {
            decimal step = (decimal)System.Math.Pow(10, precision);
            return System.Math.Truncate(step * value) / step;
        }
    }
}
