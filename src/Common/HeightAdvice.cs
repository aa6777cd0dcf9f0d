/*
 * Collects height-related warnings for display: each flag set to true adds one Warning row with
 * its localized text, in the fixed order balustrade, seating, step, trip, play.
 */
using TELSAZO.Grade.Language;
using System.Collections.Generic;


namespace TELSAZO.Grade.Common
{
    internal struct HeightAdvice : IAdvice
    {
        /// <summary>
        /// The title comes from the localized strings and does not depend on the flags.
        /// </summary>
        public string Title => Strings.AdviceHeight;

        internal bool Balustrade { get; set; }
        internal bool Seat { get; set; }
        internal bool Step { get; set; }
        internal bool Trip { get; set; }
        internal bool Play { get; set; }
        

        public (CalviViaAdviceType, string)[] Rows
        {
            get
            {
                // The rows are rebuilt on every read, so they follow the current flags; a default
                // value with no flags set yields an empty array.
                List<(CalviViaAdviceType, string)> temp_advice = new List<(CalviViaAdviceType, string)>();
                if (Balustrade)
                {
                    temp_advice.Add((CalviViaAdviceType.Warning, Strings.AdviceBalustrade));
                }
                if (Seat)
                {
                    temp_advice.Add((CalviViaAdviceType.Warning, Strings.AdviceSeating));
                }
                if (Step)
                {
                    temp_advice.Add((CalviViaAdviceType.Warning, Strings.AdviceStep));
                }
                if (Trip)
                {
                    temp_advice.Add((CalviViaAdviceType.Warning, Strings.AdviceTrip));
                }
                if (Play)
                {
                    temp_advice.Add((CalviViaAdviceType.Warning, Strings.AdvicePlay));
                }

                return temp_advice.ToArray();
            }
        }
    }
}
