/*
 * Labels circuit-mode changes along the time axis. When the display mode makes mode changes
 * relevant, every sample adds a message point carrying the current circuit mode name. CompleteAxes
 * then gives the series those messages plus one point at y 0 for each of them. When mode changes
 * are not relevant, the series is built but never added to the plot and never gets messages.
 * IsVisible always reports false and ignores writes.
 */
using System.Collections.Generic;
using Assets.OxyPlot.Scripts.VectrocityOxyplot.Series;
using Assets.Scripts.Graph.Helpers;
using OxyPlot;
using System.Linq;

namespace Assets.Scripts.Graph.AxesSeries
{
    public class DiveLogPlotSeriesModeMessage : IDiveLogPlotSeriesBuilder
    {
        public const string ModeMessageItem = "ModeMessage";

        public struct ModeMessageData
        {
            public AiLineSeries ModeSeries;
            public List<AiLineSeries.AiMessagePoint> DiveModAiMessagePoints;
        }

        private ModeMessageData _data;

        public DiveLogPlotSeriesModeMessage()
        {
            _data.DiveModAiMessagePoints = new List<AiLineSeries.AiMessagePoint>();
        }

        public void Init(DiveLogContextModel context)
        {
            _data.DiveModAiMessagePoints.Clear();
        }

        public void AssembleSeries(DiveLogContextModel context)
        {
            _data.ModeSeries = new AiLineSeries
            {
                Title = "Circuit Mode",
                YAxisKey = SharedConstants.PressureItem,
                XAxisKey = SharedConstants.TimeItem
            };

            // AddSample uses the same check, so a series that is not plotted also collects no
            // messages.
            if (DiveLogCommonModelFactoryHelpers.AreDiveModeChangesRelevant(context.DiveLog.DiveLogHeader.DisplayMode))
                context.PlotModel.Series.Add(_data.ModeSeries);
        }

        public void AddSample(DiveLogContextModel context, DiveLogRecord record, float interval)
        {
            var diveModeChangesAreRelevant = DiveLogCommonModelFactoryHelpers.AreDiveModeChangesRelevant(context.DiveLog.DiveLogHeader.DisplayMode);

            // The mode name is computed for every sample, even when the check below discards it.
            var circuitModeName = DiveLogRecord.GetDiveMode(record.CircuitMode, record.CircuitSwitchType).GetCircuitModeName();

            if (diveModeChangesAreRelevant)
            {
                _data.DiveModAiMessagePoints.Add(new AiLineSeries.AiMessagePoint { X = interval, Message = circuitModeName });
            }
        }

        public void CompleteAxes(DiveLogContextModel context)
        {
            _data.ModeSeries.AiMessagePoints = _data.DiveModAiMessagePoints;
            _data.ModeSeries.ValidDataPointSets = new List<List<DataPoint>>();
            // Each point reuses its message's x value, with y fixed at 0.
            _data.ModeSeries.Points.AddRange(_data.DiveModAiMessagePoints.Select(x => new DataPoint(x.X, 0)));
        }

        public bool IsVisible
        {
            get { return false; }
            set
            {
            }
        }

        public bool IsUsed => true;
    }
}
