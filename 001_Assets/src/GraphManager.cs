using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Graph;
using Assets.Scripts.Graph.AxesSeries;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using UnityEngine;

/// <summary>
/// Builds a dive's graph (DiveLogCommonModelFactory with every series builder, the axes and the
/// TIME axis) and keeps it as PlotModel for the graph view. The graph settings decide what shows:
/// the technical dive plots toggle (GraphTechnicalDivePlotToggleState) turns on the CNS, GF99,
/// gas pressure, tank pressure, battery and O2 millivolt series a dive uses, and the grid toggle
/// (GraphGridStyleState) the grid lines. Depth, deco, gas switches and tags always show.
/// </summary>
public class GraphManager : MonoBehaviour
{
    public const string DepthKey = "Depth";
    public const string DecoKey = "Deco";
    public const string CnsKey = "CNS";
    public const string Gf99Key = "GF99";
    public const string GasesKey = "Gases";
    public const string PressureKey = "Pressure";
    public const string BatteryKey = "Battery";
    public const string O2MvKey = "O2mV";
    public const string GasMixesKey = "GasMixes";
    public const string ModeMessageKey = "ModeMessage";
    public const string TemperatureKey = "Temperature";
    public const string AscentKey = "Ascent";

    /// <summary>
    /// The series the technical dive plots setting turns on.
    /// </summary>
    public static readonly string[] TechnicalSeriesKeys = { CnsKey, Gf99Key, GasesKey, PressureKey, BatteryKey, O2MvKey };

    public const int DefaultLineThickness = 2;
    public const int DefaultAxisThickness = 1;

    private Dictionary<string, IDiveLogPlotSeriesBuilder> _seriesMap;

    /// <summary>
    /// The graph on display, null while none is.
    /// </summary>
    public PlotModel PlotModel { get; private set; }

    /// <summary>
    /// Builds and shows the dive's graph from its raw records (tag events included). With
    /// keepVisibility the series keep the visibility the toggles gave them on the last graph;
    /// otherwise the settings decide. onDisplayed receives the new graph.
    /// </summary>
    public void DisplayDiveGraph(DiveLog diveLog, List<DiveLogRecord> diveLogRecords,
        Action<DiveLogPlotModel> onDisplayed = null, bool keepVisibility = false)
    {
        var visibility = keepVisibility && _seriesMap != null && PlotModel != null
            ? _seriesMap.ToDictionary(builder => builder.Key, builder => builder.Value.IsVisible)
            : null;

        // The builders are kept from graph to graph; each Init starts them afresh.
        if (_seriesMap == null)
            _seriesMap = CreateSeriesMap();

        var diveLogPlotModel = Build(diveLog, diveLogRecords, _seriesMap);

        if (visibility != null)
        {
            foreach (var builder in _seriesMap)
                builder.Value.IsVisible = visibility[builder.Key];
        }

        PlotModel = diveLogPlotModel.PlotModel;
        PlotModel.InvalidatePlot(true);

        if (onDisplayed != null)
            onDisplayed(diveLogPlotModel);
    }

    /// <summary>
    /// Clears the graph.
    /// </summary>
    public void Disable()
    {
        PlotModel = null;
    }

    public void ToggleDepthGraph()
    {
        Toggle(DepthKey);
    }

    public void ToggleDecoGraph()
    {
        Toggle(DecoKey);
    }

    public void ToggleCNSGraph()
    {
        Toggle(CnsKey);
    }

    public void ToggleGassesGraph()
    {
        Toggle(GasesKey);
    }

    public void TogglePressureGraph()
    {
        Toggle(PressureKey);
    }

    public void ToggleTempGraph()
    {
        Toggle(TemperatureKey);
    }

    public void ToggleAscentGraph()
    {
        Toggle(AscentKey);
    }

    private void Toggle(string key)
    {
        if (PlotModel == null)
            return;

        _seriesMap[key].IsVisible = !_seriesMap[key].IsVisible;
        PlotModel.InvalidatePlot(false);
    }

    /// <summary>
    /// The dive's graph for a page: the same series, axes and annotations as on screen, without
    /// the series the settings hide (on screen they stay for the toggles).
    /// </summary>
    public static DiveLogPlotModel BuildPrintableDiveLogPlotModel(DiveLog diveLog, List<DiveLogRecord> diveLogRecords)
    {
        var diveLogPlotModel = Build(diveLog, diveLogRecords, CreateSeriesMap());
        foreach (var hidden in diveLogPlotModel.PlotModel.Series.Where(series => !series.IsVisible).ToList())
            diveLogPlotModel.PlotModel.Series.Remove(hidden);
        return diveLogPlotModel;
    }

    private static Dictionary<string, IDiveLogPlotSeriesBuilder> CreateSeriesMap()
    {
        return new Dictionary<string, IDiveLogPlotSeriesBuilder>
        {
            {DepthKey, new DiveLogPlotSeriesDepth()},
            {DecoKey, new DiveLogPlotSeriesDeco()},
            {CnsKey, new DiveLogPlotSeriesCns()},
            {Gf99Key, new DiveLogPlotSeriesGf99()},
            {GasesKey, new DiveLogPlotSeriesO2HeN2()},
            {PressureKey, new DiveLogPlotSeriesPressure()},
            {BatteryKey, new DiveLogPlotSeriesBattery()},
            {O2MvKey, new DiveLogPlotSeriesO2Mv()},
            {GasMixesKey, new DiveLogPlotSeriesGasMixes()},
            {ModeMessageKey, new DiveLogPlotSeriesModeMessage()},
            {TemperatureKey, new RecordLineBuilder("Temperature", OxyColors.Orange, record => record.WaterTemperature)},
            {AscentKey, new RecordLineBuilder("Ascent Rate", OxyColors.LightGreen, record => record.AscentRate)}
        };
    }

    private static DiveLogPlotModel Build(DiveLog diveLog, List<DiveLogRecord> diveLogRecords,
        Dictionary<string, IDiveLogPlotSeriesBuilder> seriesMap)
    {
        var context = new DiveLogContextModel
        {
            SeriesMap = seriesMap,
            AxesAssemblers = seriesMap.Values.OfType<IDiveLogPlotAxesAssembler>().ToList(),
            DiveLog = diveLog,
            DiveLogRecords = diveLogRecords,
            PlotModel = new PlotModel
            {
                Background = OxyColor.FromRgb(30, 30, 30),
                TextColor = OxyColors.White,
                PlotAreaBorderColor = OxyColors.Gray
            },
            GridLineModel = GridLineModel(Settings.GraphGridStyleState > 0),
            LineJoin = LineJoin.Round,
            DefaultLineThickness = DefaultLineThickness,
            DefaultAxisThickness = DefaultAxisThickness
        };
        context.AxesAssemblers.Add(new TimeAxisAssembler());

        var diveLogPlotModel = DiveLogCommonModelFactory.AssembleSamples(context);
        DiveLogCommonModelFactory.AssembleAxes(ref context);

        var technical = Settings.GraphTechnicalDivePlotToggleState > 0;
        foreach (var key in TechnicalSeriesKeys)
            seriesMap[key].IsVisible = technical && seriesMap[key].IsUsed;
        seriesMap[DepthKey].IsVisible = true;
        seriesMap[DecoKey].IsVisible = true;

        return diveLogPlotModel;
    }

    private static DiveLogGridLineModel GridLineModel(bool gridOn)
    {
        return new DiveLogGridLineModel
        {
            MajorGridLineStyle = gridOn ? LineStyle.Solid : LineStyle.None,
            MinorGridLineStyle = gridOn ? LineStyle.Dot : LineStyle.None,
            MajorGridLineThickness = 1,
            MinorGridLineThickness = 0.5,
            Colour = new DiveLogGridLineColourModel
            {
                MajorGridLineColour = OxyColor.FromArgb(96, 255, 255, 255),
                MinorGridLineColour = OxyColor.FromArgb(48, 255, 255, 255)
            }
        };
    }

    /// <summary>
    /// The bottom TIME axis, in seconds from the first sample to the last, labelled in minutes.
    /// </summary>
    private class TimeAxisAssembler : IDiveLogPlotAxesAssembler
    {
        public void AssembleAxis(DiveLogContextModel context, float maxIntervalInSeconds)
        {
            context.PlotModel.Axes.Add(new LinearAxis
            {
                Position = AxisPosition.Bottom,
                Title = SharedConstants.TimeItem,
                Key = SharedConstants.TimeItem,
                Minimum = 0,
                Maximum = Math.Max(maxIntervalInSeconds, 1),
                MajorStep = 60 * Math.Max(1, Math.Ceiling(maxIntervalInSeconds / 60.0 / 8)),
                LabelFormatter = seconds => (seconds / 60).ToString("0"),
                Unit = "min",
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
                AxislineThickness = context.DefaultAxisThickness
            });
        }
    }

    /// <summary>
    /// A hidden line of one record value as recorded, on its own hidden right-hand axis, for the
    /// toggles that have no builder of their own (water temperature, ascent rate).
    /// </summary>
    private class RecordLineBuilder : IDiveLogPlotSeriesBuilder, IDiveLogPlotAxesAssembler
    {
        private readonly string _title;
        private readonly OxyColor _colour;
        private readonly Func<DiveLogRecord, double> _value;
        private LineSeries _series;

        public RecordLineBuilder(string title, OxyColor colour, Func<DiveLogRecord, double> value)
        {
            _title = title;
            _colour = colour;
            _value = value;
        }

        public void Init(DiveLogContextModel context)
        {
        }

        public void AssembleSeries(DiveLogContextModel context)
        {
            _series = new LineSeries
            {
                Title = _title,
                Color = _colour,
                XAxisKey = SharedConstants.TimeItem,
                YAxisKey = _title,
                StrokeThickness = context.DefaultLineThickness,
                LineJoin = context.LineJoin,
                IsVisible = false
            };
            context.PlotModel.Series.Add(_series);
        }

        public void AddSample(DiveLogContextModel context, DiveLogRecord record, float interval)
        {
            _series.Points.Add(new DataPoint(interval, _value(record)));
        }

        public void CompleteAxes(DiveLogContextModel context)
        {
        }

        public void AssembleAxis(DiveLogContextModel context, float maxIntervalInSeconds)
        {
            context.PlotModel.Axes.Add(new LinearAxis
            {
                Position = AxisPosition.Right,
                Title = _title,
                Key = _title,
                IsAxisVisible = false
            });
        }

        public bool IsVisible
        {
            get { return _series.IsVisible; }
            set { _series.IsVisible = value; }
        }

        public bool IsUsed => _series.Points.Count > 0;
    }
}
