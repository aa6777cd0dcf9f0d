// Part of the stand-in for the Rhino host: the status bar's progress meter (there is no status bar to draw on).
namespace Rhino.UI
{
    public static class StatusBar
    {
        /// <summary>Starts a progress meter; returns 1, as a meter that was shown.</summary>
        public static int ShowProgressMeter(int lowerLimit, int upperLimit, string label, bool embedLabel, bool showPercentComplete) => 1;

        public static void HideProgressMeter() { }
    }
}
