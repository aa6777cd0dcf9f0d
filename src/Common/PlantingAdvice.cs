/*
 * Collects planting advice rows from five flags, each true flag adding one row of localized text;
 * stabilisation and vertical planting are Warnings, and the other three are Information.
 */
using TELSAZO.Grade.Language;
using System.Collections.Generic;


namespace TELSAZO.Grade.Common
{
    internal struct PlantingAdvice : IAdvice
    {
        /// <summary>
        /// The title is fixed localized text, the same whatever flags are set.
        /// </summary>
        public string Title => Strings.PlantingAnalysis;

        internal bool Mowable { get; set; }
        internal bool RequiresStabilisation { get; set; }
        internal bool Garden { get; set; }
        internal bool VerticalPlanting { get; set; }
        internal bool BatterPlanting { get; set; }


        public (CalviViaAdviceType, string)[] Rows
        {
            get
            {
                // Rows are rebuilt on each read in a fixed order (stabilisation, mowable, garden,
                // batter, then vertical), which differs from the order the flags are declared in;
                // with no flags set the array is empty.
                List<(CalviViaAdviceType, string)> temp_advice = new List<(CalviViaAdviceType, string)>();
                if (RequiresStabilisation == true)
                {
                    temp_advice.Add((CalviViaAdviceType.Warning, Strings.AdviceStabalisationRequired));
                }
                if (Mowable == true)
                {
                    temp_advice.Add((CalviViaAdviceType.Information, Strings.AdviceMowable));
                }
                if (Garden == true)
                {
                    temp_advice.Add((CalviViaAdviceType.Information, Strings.AdviceGardenPlanting));
                }
                if (BatterPlanting == true)
                {
                    temp_advice.Add((CalviViaAdviceType.Information, Strings.AdviceBatterPlanting));
                }
                if (VerticalPlanting == true)
                {
                    temp_advice.Add((CalviViaAdviceType.Warning, Strings.AdviceVerticalPlanting));
                }

                return temp_advice.ToArray();
            }
        }
    }
}
