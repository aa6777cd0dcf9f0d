/*
 * Formats a byte count in a chosen unit by dividing by 1024 raised to the unit's position, so 1536
 * in KB gives "1.50 KB".
 */
using System;

namespace TELSAZO.Grade.Extensions
{
    public static class Int64_ExtensionMethods
    {

        public static string ToMemorySize(this Int64 value, SizeUnits unit)
        {
            return (value / Math.Pow(1024, (Int64)unit)).ToString("0.00") + " " + unit.ToString();   
        }

        public enum SizeUnits
        {
            Byte, KB, MB, GB, TB, PB, EB, ZB, YB
        }
    }
}
