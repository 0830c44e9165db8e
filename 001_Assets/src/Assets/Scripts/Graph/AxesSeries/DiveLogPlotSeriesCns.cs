/*
 * Plots each record's CNS percentage as a hidden line and sizes its invisible right-hand axis from
 * the highest value seen. Init clears the running maximum, AssembleSeries creates the series and
 * adds it to the plot, and AddSample appends points and updates the maximum. AssembleAxis reads
 * that maximum, so the axis must be assembled after every sample has been added.
 */
using Assets.OxyPlot.Scripts.VectrocityOxyplot.Series;
using OxyPlot;
using OxyPlot.Axes;

namespace Assets.Scripts.Graph.AxesSeries
{
    public class DiveLogPlotSeriesCns : IDiveLogPlotSeriesBuilder, IDiveLogPlotAxesAssembler
    {
        public struct CNSData
        {
            public float CNS;
            public float MaxCNS;

            public FormattedLineSeries CnsSeries;
        }

        private CNSData _data;

        public void Init(DiveLogContextModel context)
        {
            _data.CNS = 0f;
            _data.MaxCNS = 0f;
        }

        public void AssembleSeries(DiveLogContextModel context)
        {
            // A new series is created for each plot, and the "0" format string shows its values
            // with no decimals.
            _data.CnsSeries = new FormattedLineSeries
            {
                Title = SharedConstants.CnsItem,
                Color = OxyColor.FromRgb(255, 102, 0),
                XAxisKey = SharedConstants.TimeItem,
                YAxisKey = SharedConstants.CnsItem,
                StrokeThickness = context.DefaultLineThickness,
                LineJoin = context.LineJoin,
                NumberFormatString = "0",
                IsVisible = false
            };

            context.PlotModel.Series.Add(_data.CnsSeries);
        }

        public void AddSample(DiveLogContextModel context, DiveLogRecord record, float interval)
        {
            _data.CnsSeries.Points.Add(new DataPoint(interval, record.CentralNervousSystemPercentage));

            // The comparison is strict, so zero or negative readings leave MaxCNS at the 0 that
            // Init set.
            if (record.CentralNervousSystemPercentage > _data.MaxCNS)
            {
                _data.MaxCNS = record.CentralNervousSystemPercentage;
            }
        }

        public void CompleteAxes(DiveLogContextModel context)
        {
        }

        public void AssembleAxis(DiveLogContextModel context, float maxIntervalInSeconds)
        {
            context.PlotModel.Axes.Add(new LinearAxis
            {
                Position = AxisPosition.Right,
                Title = SharedConstants.CnsItem,
                Key = SharedConstants.CnsItem,
                Maximum = UnityEngine.Mathf.Max(_data.MaxCNS, 100),
                Minimum = 0,
                StartPosition = 0,
                EndPosition = 1,
                Unit = "%",
                IsAxisVisible = false
            });
        }

        public bool IsVisible
        {
            get { return _data.CnsSeries.IsVisible; }
            set { _data.CnsSeries.IsVisible = value; }
        }

        public bool IsUsed => _data.CnsSeries.Points.Count > 0;
    }
}
