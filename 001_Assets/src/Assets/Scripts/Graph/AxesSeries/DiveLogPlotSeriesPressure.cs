/*
 * Plots pressure from two tank sensors as hidden AiLineSeries on a hidden right-hand "PRESSURE"
 * axis whose top is the largest converted reading below MaxTankPressure. Calls run as Init, then
 * AssembleSeries, then AddSample once per record, then CompleteAxes and AssembleAxis.
 * AssembleSeries adds both series to the plot straight away. Each record's pressure either extends
 * the tank's current run of valid points or, when the sensor reports a message, records that
 * message and closes the run. CompleteAxes hands the runs and messages to each series, and
 * AssembleAxis reads the maximum gathered by the samples.
 */
using System.Collections.Generic;
using Assets.OxyPlot.Scripts.VectrocityOxyplot.Series;
using Assets.Scripts.DiveLogParser.Utility;
using Assets.Scripts.Utility;
using OxyPlot;
using OxyPlot.Axes;

namespace Assets.Scripts.Graph.AxesSeries
{
	public class DiveLogPlotSeriesPressure : IDiveLogPlotSeriesBuilder, IDiveLogPlotAxesAssembler
	{
		/// <summary>
		/// CurrentPressureSet holds consecutive valid points until a message closes it into
		/// ValidDataPointSets, while Series.Points receives every valid point in one unbroken list.
		/// </summary>
		public class TankInfo
		{
			public AiLineSeries Series;

			public void Clear()
			{
				ValidDataPointSets.Clear();
				CurrentPressureSet.Clear();
				AiMessagePoints.Clear();
			}

			public List<List<DataPoint>> ValidDataPointSets = new List<List<DataPoint>>();
			public List<DataPoint> CurrentPressureSet = new List<DataPoint>();
			public List<AiLineSeries.AiMessagePoint> AiMessagePoints = new List<AiLineSeries.AiMessagePoint>();
		}

		public struct PressureData
		{
			public float MaxPressure;
			public float PreviousGasTime;
			public TankInfo Tank0Info;
			public TankInfo Tank1Info;
		}

		public const int MaxTankPressure = 7000;

		/// <summary>
		/// Static, so every instance shares one state, and each new instance replaces both TankInfo
		/// objects.
		/// </summary>
		private static PressureData _data;

		/// <summary>
		/// Keyed by whether the parsed tank message is empty: true plots a pressure point, false
		/// records the message.
		/// </summary>
		private readonly Dictionary<bool, System.Action<TankInfo, float, int, string>> _sampleActions;

		public DiveLogPlotSeriesPressure()
		{
			_sampleActions = new Dictionary<bool, System.Action<TankInfo, float, int, string>>
			{
				{true,  AddSamplePoint},
				{false, AddSampleMessage}
			};

			_data.Tank0Info = new TankInfo();
			_data.Tank1Info = new TankInfo();
		}

		public void Init(DiveLogContextModel context)
		{
			_data.PreviousGasTime = 0.0f;
			_data.MaxPressure = 0.0f;
			_data.Tank0Info.Clear();
			_data.Tank1Info.Clear();
		}

		public void AssembleSeries(DiveLogContextModel context)
		{
			AssembleTankSeries(context, ref _data.Tank0Info, "Tank 1 Pressure", OxyColors.Pink);
			AssembleTankSeries(context, ref _data.Tank1Info, "Tank 2 Pressure", OxyColors.DeepPink);
		}

		private static void AssembleTankSeries(DiveLogContextModel context, ref TankInfo tank, string title, OxyColor colour)
		{
			tank.Series = new AiLineSeries
			{
				Title = title,
				Color = colour,
				XAxisKey = "TIME",
				YAxisKey = "PRESSURE",
				StrokeThickness = context.DefaultLineThickness,
				LineJoin = context.LineJoin,
				IsVisible = false
			};
			context.PlotModel.Series.Add(tank.Series);
		}
		
		public void AddSample(DiveLogContextModel context, DiveLogRecord record, float interval)
		{
			// When the dive has AI disabled, nothing is added, so both series stay empty and
			// IsUsed stays false.
			if(!context.DiveLog.IsAIEnabled())
				return;

			// Tank 0
			var tankMessage = DiveLogUtil.ParseTankMessage_verbose(record.WAISensor0Battery, record.WAISensor0Pressure);
			// For example, an empty message adds the converted pressure as a point, while a
			// non-empty message stores that text at this time and ends the current run.
			_sampleActions[string.IsNullOrEmpty(tankMessage)].Invoke(
				_data.Tank0Info, interval, record.WAISensor0Pressure, tankMessage);

			// Tank 1
			tankMessage = DiveLogUtil.ParseTankMessage_verbose(record.WAISensor1Battery, record.WAISensor1Pressure);
			_sampleActions[string.IsNullOrEmpty(tankMessage)].Invoke(
				_data.Tank1Info, interval, record.WAISensor1Pressure, tankMessage);

			if (_data.PreviousGasTime > record.WAISensorGasTimeRemaining)
			{
				_data.PreviousGasTime = record.WAISensorGasTimeRemaining;
			}
		}

		private static void AddSampleMessage(TankInfo tank, float interval, int sensorPressure, string tankMessage)
		{
			tank.AiMessagePoints.Add(new AiLineSeries.AiMessagePoint 
			{
				X = interval,
				Message = tankMessage
			});

			// With no points since the last message there is nothing to close, so back-to-back
			// messages add no empty runs.
			if(tank.CurrentPressureSet.Count <= 0)
				return;
				
			tank.ValidDataPointSets.Add(tank.CurrentPressureSet);
			// A new list is made rather than clearing the old one, because ValidDataPointSets now
			// holds that old list.
			tank.CurrentPressureSet = new List<DataPoint>();
		}

		private static void AddSamplePoint(TankInfo tank, float interval, int sensorPressure, string tankMessage)
		{
			float convertedTankPressure = UnitConverter.ConvertTankUnits(sensorPressure, Settings.TankUnit);

			tank.CurrentPressureSet.Add(new DataPoint(interval, convertedTankPressure));
			tank.Series.Points.Add(new DataPoint(interval, convertedTankPressure));

			// Readings at or above 7000 in the converted unit are still plotted but do not raise
			// the axis maximum.
			if (convertedTankPressure > _data.MaxPressure && convertedTankPressure < MaxTankPressure)
				_data.MaxPressure = convertedTankPressure;
		}

		public void CompleteAxes(DiveLogContextModel context)
		{
			// Closes the last run, which no message ended; the series then receive these same
			// lists, not copies.
			if (_data.Tank0Info.CurrentPressureSet.Count > 0)
				_data.Tank0Info.ValidDataPointSets.Add(_data.Tank0Info.CurrentPressureSet);

			_data.Tank0Info.Series.AiMessagePoints = _data.Tank0Info.AiMessagePoints;
			_data.Tank0Info.Series.ValidDataPointSets = _data.Tank0Info.ValidDataPointSets;

			if (_data.Tank1Info.CurrentPressureSet.Count > 0)
				_data.Tank1Info.ValidDataPointSets.Add(_data.Tank1Info.CurrentPressureSet);

			_data.Tank1Info.Series.AiMessagePoints = _data.Tank1Info.AiMessagePoints;
			_data.Tank1Info.Series.ValidDataPointSets = _data.Tank1Info.ValidDataPointSets;
		}

		public void AssembleAxis(DiveLogContextModel context, float maxIntervalInSeconds)
		{
			var pressureAxis = new LinearAxis
			{ 
				Position = AxisPosition.Right,
				Title = "PRESSURE",
				Key = "PRESSURE",
				Maximum = _data.MaxPressure,
				Minimum = 0.0,
				StartPosition = 0.0,
				EndPosition = 1.0,
				Unit = Settings.FriendlyTankUnit,
				IsAxisVisible = false
			};
				
			context.PlotModel.Axes.Add(pressureAxis);
		}

		public bool IsVisible
		{
			get { return _data.Tank0Info.Series.IsVisible; }
			set
			{ 
				_data.Tank0Info.Series.IsVisible = value;
				_data.Tank1Info.Series.IsVisible = value;
			}
		}

		public bool IsUsed
		{
			// True when either tank received at least one valid pressure point.
			get { return _data.Tank0Info.Series.Points.Count > 0 || _data.Tank1Info.Series.Points.Count > 0; }
		}
	}
}
