// Part of the stand-in for the Rhino host.
using System;

namespace Rhino.Geometry
{
    public struct Interval
    {
        public Interval(double t0, double t1) { T0 = t0; T1 = t1; }
        public double T0 { get; set; }
        public double T1 { get; set; }
        public double Min => Math.Min(T0, T1);
        public double Max => Math.Max(T0, T1);
        public double Length => T1 - T0;
        public double ParameterAt(double normalized) => T0 + normalized * (T1 - T0);
        public double NormalizedParameterAt(double t) => Length == 0 ? 0 : (t - T0) / Length;
        public bool IncludesParameter(double t) => t >= Min && t <= Max;

        public double this[int index]
        {
            // Any index other than 0 reads or writes T1 here; RhinoCommon throws instead.
            get => index == 0 ? T0 : T1;
            set { if (index == 0) T0 = value; else T1 = value; }
        }
    }
}
