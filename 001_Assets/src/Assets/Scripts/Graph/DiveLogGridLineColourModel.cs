/*
 * Holds the major and minor grid line colours as OxyPlot colours.
 */
using OxyPlot;

namespace Assets.Scripts.Graph
{
    public struct DiveLogGridLineColourModel
    {
        public OxyColor MajorGridLineColour;
        public OxyColor MinorGridLineColour;
    }
}
