/*
 * Plots the millivolt readings of three oxygen sensors against time as three hidden line series,
 * on a hidden right-hand axis fixed at 0 to 100 mV. Init clears the readings flag and
 * AssembleSeries builds fresh series, both before any AddSample call, because AddSample appends to
 * those series. AddSample adds a point to each series for every record. CompleteAxes attaches the
 * series to the plot only when some reading was seen, while AssembleAxis always adds the axis.
 * IsVisible shows or hides all three series together.
 */
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;


namespace Assets.Scripts.Graph.AxesSeries
{
	public class DiveLogPlotSeriesO2Mv : IDiveLogPlotSeriesBuilder, IDiveLogPlotAxesAssembler
	{
		public struct O2mvData
		{
			public bool  DiveContainsO2SensorReadings;
			public LineSeries O2mv1Series;
			public LineSeries O2mv2Series;
			public LineSeries O2mv3Series;
		}


		private O2mvData _data;

		public void Init(DiveLogContextModel context)
		{
			_data.DiveContainsO2SensorReadings = false;
		}

		public void AssembleSeries(DiveLogContextModel context)
		{
			// All three series use the "TIME" and "o2mv" axis keys, which must match the axis keys
			// in the plot; the fractions 0.1, 0.6 and 0.9 give three shades from forest green
			// towards lawn green.
			_data.O2mv1Series = new LineSeries			
				{
					Title = "O2 mv 1",
					Color = OxyColor.Interpolate(OxyColors.ForestGreen, OxyColors.LawnGreen, 0.1),
					XAxisKey = "TIME", 
					YAxisKey = "o2mv",
					StrokeThickness = context.DefaultLineThickness,				
					LineJoin = context.LineJoin, 
					IsVisible = false
				};

			_data.O2mv2Series = new LineSeries			
				{ 
					Title = "O2 mv 2",
					Color = OxyColor.Interpolate(OxyColors.ForestGreen, OxyColors.LawnGreen, 0.6),
					XAxisKey = "TIME",
					YAxisKey = "o2mv",
					StrokeThickness =  context.DefaultLineThickness,							
					LineJoin = context.LineJoin, 
					IsVisible = false
				};

			_data.O2mv3Series = new LineSeries
                          { 
				              Title = "O2 mv 3",
				              Color = OxyColor.Interpolate(OxyColors.ForestGreen, OxyColors.LawnGreen, 0.9),
				              XAxisKey = "TIME",
				              YAxisKey = "o2mv",						
				              StrokeThickness = context.DefaultLineThickness,				
						      LineJoin = context.LineJoin, 
						      IsVisible = false
			              };
		}

		public void AddSample(DiveLogContextModel context, DiveLogRecord record, float interval)
		{
            // Only sensor 1 decides whether the dive counts as having readings, yet every sample
            // adds a point to all three series, zeros included.
            if(record.Sensor1Millivolts > 0.0f)
			{
				_data.DiveContainsO2SensorReadings = true;
			}
				
			_data.O2mv1Series.Points.Add(new DataPoint(interval, record.Sensor1Millivolts ));
			_data.O2mv2Series.Points.Add(new DataPoint(interval, record.Sensor2Millivolts ));
			_data.O2mv3Series.Points.Add(new DataPoint(interval, record.Sensor3Millivolts ));
		}

		public void CompleteAxes(DiveLogContextModel context)
		{
			// With no sensor-1 reading above zero, none of the series is added, though
			// AssembleAxis still adds the axis.
			if(!_data.DiveContainsO2SensorReadings)
				return;
						
			context.PlotModel.Series.Add(_data.O2mv1Series);
			context.PlotModel.Series.Add(_data.O2mv2Series);
			context.PlotModel.Series.Add(_data.O2mv3Series);
		}

		public void AssembleAxis(DiveLogContextModel context, float maxIntervalInSeconds)
		{
			var o2mvAxis = new LinearAxis
			{ 
				Position = AxisPosition.Right,
				Title = "O2 mv", 
				Key = "o2mv",
				Maximum = 100.0,
				Minimum = 0.0f,
				StartPosition = 0.0,
				EndPosition = 1.0,
				Unit = "mV",
				IsAxisVisible = false
			};
				
			context.PlotModel.Axes.Add(o2mvAxis);
		}

		public bool IsVisible 
		{
			// Reads series 1 only, relying on the setter keeping all three equal.
			get { return _data.O2mv1Series.IsVisible; }
			set
			{
				_data.O2mv1Series.IsVisible = value;	
				_data.O2mv2Series.IsVisible = value;	
				_data.O2mv3Series.IsVisible = value;	
			}
		}

		public bool IsUsed
		{
			// True as soon as AssembleSeries has built the series, whatever readings arrived.
			get { return _data.O2mv1Series != null; }
		}
	}
}
