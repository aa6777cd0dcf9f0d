// Part of the stand-in for the Rhino host: a two-state option on a prompt.
namespace Rhino.Input.Custom
{
    public class OptionToggle
    {
        public OptionToggle(bool initialValue, string offValue, string onValue)
        {
            CurrentValue = initialValue;
            OffName = offValue;
            OnName = onValue;
        }

        public bool CurrentValue { get; set; }
        internal string OffName { get; }
        internal string OnName { get; }
    }

    /// <summary>A number option, with an optional lower limit.</summary>
    public class OptionDouble
    {
        readonly bool _hasLowerLimit;
        readonly double _lowerLimit;

        public OptionDouble(double initialValue, bool setLowerLimit, double lowerLimit)
        {
            CurrentValue = initialValue;
            _hasLowerLimit = setLowerLimit;
            _lowerLimit = lowerLimit;
        }

        public double CurrentValue { get; set; }

        internal bool TrySet(double value)
        {
            if (_hasLowerLimit && value < _lowerLimit) return false;
            CurrentValue = value;
            return true;
        }
    }
}
