/*
 * Splits a polycurve into separate curves at each point where it is not G-smooth continuous,
 * walking the parameter domain from start to end.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Rhino.Geometry;

namespace TELSAZO.Grade.Extensions
{
    internal static class PolyCurve_ExtensionMethods
    {
        
        /// <summary>
        /// Example: a domain of 0 to 3 with breaks at 1 and 2 gives the trims 0–1, 1–2 and 2–3.
        /// Null trims are skipped, and when the last break lies at T1, no final piece is added.
        /// </summary>
        private static List<Curve> ExplodeDiscontinuous(this PolyCurve curve)
        {
            List<Curve> new_curves = new List<Curve>();
            
            double T1 = curve.Domain.T1;
            double T0 = curve.Domain.T0;

            double next_t;
            while(curve.GetNextDiscontinuity(Continuity.Gsmooth_continuous, T0, T1, out next_t))
            {
                Curve trim = curve.Trim(T0, next_t);
                if(trim != null)
                {
                    new_curves.Add(trim);
                }
                T0 = next_t;
            }

            if(T0 != T1)
            {
                Curve trim = curve.Trim(T0, T1);
                if(trim != null)
                {
                    new_curves.Add(trim);
                }
            }
            return new_curves;
        }
    }
}
