/*
 * Plots the dive's depth profile as the visible main line and builds its visible left-hand axis.
 * Each sample is converted to the user's length unit, and a running maximum sets the axis range.
 * AssembleSeries must come before AddSample and IsVisible, and AssembleAxis must come after the
 * last AddSample.
 */
using Assets.OxyPlot.Scripts.VectrocityOxyplot.Series;
using Assets.Scripts.Utility;
using OxyPlot;
using OxyPlot.Axes;

namespace Assets.Scripts.Graph.AxesSeries
{
    public class DiveLogPlotSeriesDepth : IDiveLogPlotSeriesBuilder, IDiveLogPlotAxesAssembler
    {
        public struct DepthData
        {
            public float Depth;
            public float LastDepth;
            public float MaxDepth;

            public FormattedLineSeries DepthSeries;
        }

        private DepthData _data;

        /// <summary>
        /// Only LastDepth and MaxDepth are reset here, because each sample overwrites Depth before
        /// it is read.
        /// </summary>
        public void Init(DiveLogContextModel context)
        {
            _data.LastDepth = 0;
            _data.MaxDepth = 0;
        }

        public void AssembleSeries(DiveLogContextModel context)
        {
            _data.DepthSeries = new FormattedLineSeries
            {
                Title = "Depth",
                Color = Style.GraphSeriesColours.Get("depth"),
                XAxisKey = SharedConstants.TimeItem,
                YAxisKey = SharedConstants.DepthItem,
                StrokeThickness = context.DefaultLineThickness,
                LineJoin = context.LineJoin,
                NumberFormatString = "0.0",
                IsVisible = true
            };

            context.PlotModel.Series.Add(_data.DepthSeries);
        }

        public void AddSample(DiveLogContextModel context, DiveLogRecord record, float interval)
        {
            _data.Depth = record.Depth;

            // In oxygen display mode the record's Depth holds a pressure in millibars. It is
            // turned into metres using the header's surface pressure and salinity, then converted
            // from metric to the user's unit.
            if (context.DiveLog.DiveLogHeader.DisplayMode == (int) DiveMode.Oxygen)
            {
                _data.Depth = UnitConverter.Convert_pressure_mBars_to_depth_m_f(_data.Depth, context.DiveLog.DiveLogHeader.SurfacePressure, context.DiveLog.DiveLogHeader.Salinity);
                _data.Depth = UnitConverter.ConvertDepth(_data.Depth, (int)UnitSystems.Metric, (int)Settings.LengthUnit);
            }
            else
            {
                // In other modes Depth is already a length in the log's own unit system and only
                // needs unit conversion.
                _data.Depth = UnitConverter.ConvertDepth(_data.Depth, context.DiveLog.DiveLogHeader.DepthUnitSystem, (int)Settings.LengthUnit);
            }

            _data.DepthSeries.Points.Add(new DataPoint(interval, _data.Depth));
            // The maximum is tracked in display units, so the axis range is in the same unit as
            // the points.
            _data.MaxDepth = _data.Depth > _data.MaxDepth ? _data.Depth : _data.MaxDepth;            
        }

        public void CompleteAxes(DiveLogContextModel context)
        {
        }

        public void AssembleAxis(DiveLogContextModel context, float maxSecondInterval)
        {
            context.PlotModel.Axes.Add(new LinearAxis
            {
                Position = AxisPosition.Left,
                Title = "DEPTH",
                Key = "DEPTH",
                Maximum = _data.MaxDepth * 1.1,
                Minimum = 0,
                MaximumRange = _data.MaxDepth * 1.1,
                MinimumRange = 0,
                StartPosition = 1,
                EndPosition = 0,
                AxislineStyle = LineStyle.Automatic,
                AxislineColor = OxyColors.White,
                TicklineColor = OxyColors.White,
                TitleColor = OxyColors.White,
                TextColor = OxyColors.White,
                MajorGridlineStyle = context.GridLineModel.MajorGridLineStyle,
                MinorGridlineStyle = context.GridLineModel.MinorGridLineStyle,
                MajorGridlineThickness = context.GridLineModel.MajorGridLineThickness,
                MinorGridlineThickness = context.GridLineModel.MinorGridLineThickness,
                MajorGridlineColor = context.GridLineModel.Colour.MajorGridLineColour,
                MinorGridlineColor = context.GridLineModel.Colour.MinorGridLineColour,
                Unit = Settings.FriendlyLengthUnit,
                AxislineThickness = context.DefaultAxisThickness,
                IsAxisVisible = true
            });
        }

        public bool IsVisible
        {
            get { return _data.DepthSeries.IsVisible; }
            set { _data.DepthSeries.IsVisible = value; }
        }

        public bool IsUsed => true;
    }
}
