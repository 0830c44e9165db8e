/*
 * Serializable grid line settings that pair the major and minor line styles and thicknesses with
 * their colours.
 */
using System;
using OxyPlot;

namespace Assets.Scripts.Graph
{
    [Serializable]
    public struct DiveLogGridLineModel
    {
        public LineStyle MajorGridLineStyle;
        public LineStyle MinorGridLineStyle;
        public double MajorGridLineThickness;
        public double MinorGridLineThickness;

        public DiveLogGridLineColourModel Colour;
    }
}
