// Part of the stand-in for the Rhino host: an option on a prompt, typed as Name or Name=Value.
using System;

namespace Rhino.Input.Custom
{
    public class CommandLineOption
    {
        internal CommandLineOption(string englishName) { EnglishName = englishName; }

        public int Index { get; internal set; }
        public string EnglishName { get; }
        public int CurrentListOptionIndex { get; internal set; }
        internal string Value;
        internal OptionToggle Toggle;
        internal OptionDouble Number;
        internal object[] ListValues;

        internal string Describe()
        {
            if (Toggle != null) return EnglishName + "=" + (Toggle.CurrentValue ? Toggle.OnName : Toggle.OffName);
            if (Number != null) return EnglishName + "=" + Number.CurrentValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
            if (ListValues != null) return EnglishName + "=" + ListValues[CurrentListOptionIndex];
            return Value != null ? EnglishName + "=" + Value : EnglishName;
        }

        /// <summary>Picks the option: a plain one as it is, a toggle flips or takes the value, a number or list takes the value.</summary>
        internal bool Apply(string value)
        {
            if (Toggle != null)
            {
                if (value == null) { Toggle.CurrentValue = !Toggle.CurrentValue; return true; }
                if (value.Equals(Toggle.OnName, StringComparison.OrdinalIgnoreCase) || value.Equals("true", StringComparison.OrdinalIgnoreCase)) { Toggle.CurrentValue = true; return true; }
                if (value.Equals(Toggle.OffName, StringComparison.OrdinalIgnoreCase) || value.Equals("false", StringComparison.OrdinalIgnoreCase)) { Toggle.CurrentValue = false; return true; }
                return false;
            }
            if (Number != null)
                return value != null && GetBaseClass.TryParseNumber(value, out var n) && Number.TrySet(n);
            if (ListValues != null)
            {
                if (value == null) { CurrentListOptionIndex = (CurrentListOptionIndex + 1) % ListValues.Length; return true; }
                int i = Array.FindIndex(ListValues, v => v.ToString().Equals(value, StringComparison.OrdinalIgnoreCase));
                if (i < 0) return false;
                CurrentListOptionIndex = i;
                return true;
            }
            return value == null || Value != null;
        }
    }
}
