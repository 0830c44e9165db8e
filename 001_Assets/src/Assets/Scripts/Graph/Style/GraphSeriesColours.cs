using System.Collections.Generic;
using OxyPlot;

namespace Assets.Scripts.Graph.Style
{
    /// <summary>
    /// The dive graph's series colours by name; an unknown name gives OxyPlot's automatic colour.
    /// </summary>
    public static class GraphSeriesColours
    {
        private static readonly Dictionary<string, OxyColor> Colours = new Dictionary<string, OxyColor>
        {
            {"depth", OxyColor.FromRgb(0, 174, 239)},
            {"deco_fill", OxyColor.FromArgb(128, 204, 0, 0)}
        };

        public static OxyColor Get(string name)
        {
            OxyColor colour;
            return Colours.TryGetValue(name, out colour) ? colour : OxyColors.Automatic;
        }
    }
}
