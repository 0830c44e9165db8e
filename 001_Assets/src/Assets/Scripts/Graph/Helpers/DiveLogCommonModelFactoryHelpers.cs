using OxyPlot;

namespace Assets.Scripts.Graph.Helpers
{
    /// <summary>
    /// Small conversions the graph builders share: tag colours, gas labels and which display
    /// modes show circuit changes.
    /// </summary>
    public static class DiveLogCommonModelFactoryHelpers
    {
        private static readonly OxyColor[] TagColours =
        {
            OxyColors.Orange, OxyColors.DeepSkyBlue, OxyColors.Magenta, OxyColors.Gold,
            OxyColors.LightGreen, OxyColors.Tomato, OxyColors.Violet, OxyColors.Cyan
        };

        /// <summary>
        /// One colour per tag type, repeating after eight types.
        /// </summary>
        public static OxyColor TagTypeToColour(int tagType)
        {
            return TagColours[(tagType % TagColours.Length + TagColours.Length) % TagColours.Length];
        }

        /// <summary>
        /// A gas percentage as two digits, e.g. 21 gives "21" and 5 gives "05".
        /// </summary>
        public static string CurrentGasPercentToString(int percent)
        {
            return percent.ToString("00");
        }

        /// <summary>
        /// Circuit changes matter only in the modes that can bail out from a rebreather loop.
        /// </summary>
        public static bool AreDiveModeChangesRelevant(int displayMode)
        {
            return displayMode == (int) DiveMode.CcBo || displayMode == (int) DiveMode.ScBo ||
                   displayMode == (int) DiveMode.CcBo2;
        }
    }
}
