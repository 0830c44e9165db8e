using System.Collections.Generic;
using Assets.Scripts.Graph;
using OxyPlot;

namespace Assets.OxyPlot.Scripts.PrintableOxyplot
{
    /// <summary>
    /// The dive's graph for a printed page: GraphManager's printable model (the series the settings
    /// show) in dark ink on white paper in place of the screen's light-on-dark colours.
    /// </summary>
    public static class PrintableDiveLogPlotModelFactory
    {
        public static DiveLogPlotModel BuildPrintableDiveLogPlotModel(DiveLog diveLog, List<DiveLogRecord> diveLogRecords)
        {
            var diveLogPlotModel = GraphManager.BuildPrintableDiveLogPlotModel(diveLog, diveLogRecords);
            var plotModel = diveLogPlotModel.PlotModel;
            plotModel.Background = OxyColors.White;
            plotModel.TextColor = OxyColors.Black;
            plotModel.PlotAreaBorderColor = OxyColors.Black;
            foreach (var axis in plotModel.Axes)
            {
                axis.AxislineColor = OxyColors.Black;
                axis.TicklineColor = OxyColors.Black;
                axis.TitleColor = OxyColors.Black;
                axis.TextColor = OxyColors.Black;
                axis.MajorGridlineColor = OxyColor.FromAColor(64, OxyColors.Black);
                axis.MinorGridlineColor = OxyColor.FromAColor(32, OxyColors.Black);
            }
            return diveLogPlotModel;
        }
    }
}
