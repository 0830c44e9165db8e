/*
 * Plots ppO2, ppHe and ppN2 in atmospheres as three hidden lines that share one gases axis. For
 * each record, the absolute pressure is computed from the surface pressure and depth. The helium
 * and nitrogen pressures are derived from it, the average ppO2 and the record's O2 and He
 * fractions, while ppO2 is taken straight from the record. One running maximum over all three
 * gases sizes the axis, so AssembleAxis comes after the samples. The three series share one
 * visibility switch.
 */
using Assets.OxyPlot.Scripts.VectrocityOxyplot.Series;
using Assets.Scripts.Utility;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;

namespace Assets.Scripts.Graph.AxesSeries
{
    public class DiveLogPlotSeriesO2HeN2 : IDiveLogPlotSeriesBuilder, IDiveLogPlotAxesAssembler
    {
        public struct GasData
        {
            public float MaxGas;

            public LineSeries O2Series;
            public LineSeries HeSeries;
            public LineSeries N2Series;
        }

        private GasData _data;

        public void Init(DiveLogContextModel context)
        {
            _data.MaxGas = 0;
        }

        public void AssembleSeries(DiveLogContextModel context)
        {
            // The fields are typed LineSeries, but they hold FormattedLineSeries instances so that
            // values show with two decimals.
            _data.O2Series = new FormattedLineSeries
            {
                Title = "ppO2",
                Color = OxyColor.FromArgb(255, 0, 153, 0),
                XAxisKey = SharedConstants.TimeItem,
                YAxisKey = SharedConstants.GasesAxisItem,
                StrokeThickness = context.DefaultLineThickness,
                LineJoin = context.LineJoin,
                NumberFormatString = "0.00",
                IsVisible = false
            };

            _data.HeSeries = new FormattedLineSeries
            {
                Title = "ppHe",
                Color = OxyColor.FromArgb(255, 144, 144, 144),
                XAxisKey = SharedConstants.TimeItem,
                YAxisKey = SharedConstants.GasesAxisItem,
                StrokeThickness = context.DefaultLineThickness,
                LineJoin = context.LineJoin,
                NumberFormatString = "0.00",
                IsVisible = false
            };

            _data.N2Series = new FormattedLineSeries
            {
                Title = "ppN2",
                Color = OxyColor.FromArgb(255, 153, 102, 0),
                XAxisKey = SharedConstants.TimeItem,
                YAxisKey = SharedConstants.GasesAxisItem,
                StrokeThickness = context.DefaultLineThickness,
                LineJoin = context.LineJoin,
                NumberFormatString = "0.00",
                IsVisible = false
            };

            context.PlotModel.Series.Add(_data.O2Series);
            context.PlotModel.Series.Add(_data.HeSeries);
            context.PlotModel.Series.Add(_data.N2Series);
        }

        public void AddSample(DiveLogContextModel context, DiveLogRecord record, float interval)
        {
            // The last argument is true when the log's depth units are not metric, which tells
            // GasUtil that Depth is in imperial units.
            float pressureATA = GasUtil.GetAbsolutePressureATA(context.DiveLog.DiveLogHeader.SurfacePressure,
                record.Depth,
                !context.DiveLog.DiveLogHeader.DepthUnitsAreMetric());



            float absolutePpo2; // ppO2
            // The result carries ppHeATA and ppN2ATA, and the absolute pressure computed above is
            // used only for this call.
            var inertPartialPressureResult = GasUtil.FindInertGasPartialPressures(record.AveragePPO2, pressureATA, record.FractionO2, record.FractionHe);

            absolutePpo2 = record.AveragePPO2;

            // For ppO2 this is attainable from dive records
            _data.O2Series.Points.Add(new DataPoint(interval, absolutePpo2));

            // For other inert gases
            _data.HeSeries.Points.Add(new DataPoint(interval, inertPartialPressureResult.ppHeATA));
            _data.N2Series.Points.Add(new DataPoint(interval, inertPartialPressureResult.ppN2ATA));

            // A single maximum covers all three gases, so ppO2 1.3, ppHe 2.1 and ppN2 0.9 leave
            // MaxGas at 2.1.
            if (absolutePpo2 > _data.MaxGas)
            {
                _data.MaxGas = absolutePpo2;
            }
            if (inertPartialPressureResult.ppHeATA > _data.MaxGas)
            {
                _data.MaxGas = inertPartialPressureResult.ppHeATA;
            }
            if (inertPartialPressureResult.ppN2ATA > _data.MaxGas)
            {
                _data.MaxGas = inertPartialPressureResult.ppN2ATA;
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
                Title = SharedConstants.GasesAxisItem,
                Key = SharedConstants.GasesAxisItem,
                Maximum = _data.MaxGas,
                Minimum = 0,
                StartPosition = 0,
                EndPosition = 1,
                IsAxisVisible = false,
                Unit = "ATA"
            });
        }

        public bool IsVisible
        {
            // All three series share one flag, so the O2 series speaks for the group.
            get { return _data.O2Series.IsVisible; }
            set
            {
                _data.O2Series.IsVisible = value;
                _data.HeSeries.IsVisible = value;
                _data.N2Series.IsVisible = value;
            }
        }

        /// <summary>
        /// Each sample adds one point to every series, so the N2 count stands for all three.
        /// </summary>
        public bool IsUsed => _data.N2Series.Points.Count > 0;
    }
}
