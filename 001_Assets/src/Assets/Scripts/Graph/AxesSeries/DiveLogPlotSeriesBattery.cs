/*
 * Plots battery voltage against time as a hidden yellow line, on its own invisible right-hand axis
 * fixed at 0 to 5 V. AssembleSeries must run before AddSample, IsVisible or IsUsed, because each
 * of them uses the series it creates. The axis takes nothing from the samples, so AssembleAxis can
 * run at any point.
 */
using Assets.OxyPlot.Scripts.VectrocityOxyplot.Series;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;

namespace Assets.Scripts.Graph.AxesSeries
{
    public class DiveLogPlotSeriesBattery : IDiveLogPlotSeriesBuilder, IDiveLogPlotAxesAssembler
    {
        public struct BatteryData
        {
            public LineSeries BatterySeries;
        }
       
        public const string YAxisKey = "VOLTAGE";
        public const string Title = "Battery";

        private BatteryData _data;

        /// <summary>
        /// There is nothing to reset, because AssembleSeries builds a fresh series and so drops the
        /// points of any earlier plot.
        /// </summary>
        public void Init(DiveLogContextModel context)
        {
        }

        public void AssembleSeries(DiveLogContextModel context)
        {
            _data.BatterySeries = new LineSeries
            {
                Title = Title,
                Color = OxyColors.Yellow,
                XAxisKey = SharedConstants.TimeItem,
                YAxisKey = YAxisKey,
                StrokeThickness = context.DefaultLineThickness,
                LineJoin = context.LineJoin,
                IsVisible = false
            };

            context.PlotModel.Series.Add(_data.BatterySeries);
        }

        public void AddSample(DiveLogContextModel context, DiveLogRecord record, float interval)
        {
            // Each record adds one point: x is the elapsed interval and y is the raw voltage, with
            // no unit conversion.
            _data.BatterySeries.Points.Add(new DataPoint(interval, record.BatteryVoltage));
        }

        public void CompleteAxes(DiveLogContextModel context)
        {
        }

        public void AssembleAxis(DiveLogContextModel context, float maxIntervalInSeconds)
        {
            context.PlotModel.Axes.Add(new LinearAxis
            {
                Position = AxisPosition.Right,
                Title = Title,
                Key = YAxisKey,                
                Maximum = 5f,
                Minimum = 0,
                StartPosition = 0,
                EndPosition = 1,
                IsAxisVisible = false,
                Unit = "V"
            });
        }

        public bool IsVisible
        {
            get { return _data.BatterySeries.IsVisible; }
            set { _data.BatterySeries.IsVisible = value; }
        }

        /// <summary>
        /// Becomes true once any record has been sampled, even if every voltage was zero.
        /// </summary>
        public bool IsUsed => _data.BatterySeries.Points.Count > 0;
    }
}
