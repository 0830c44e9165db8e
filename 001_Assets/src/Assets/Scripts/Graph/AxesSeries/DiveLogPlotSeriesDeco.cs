/*
 * Builds the decompression overlay on the depth axis. For each record it works out the next stop
 * depth and collects a tracker point for every sample and a stop point only where a stop is
 * needed. It also collects three parallel text labels: the stop or NDL text, time to surface, and
 * the AtPlusFive value. Nothing reaches the series until CompleteAxes, which thins the stop points
 * and hands every list to the DecoMessageAreaSeries. AssembleSeries must therefore run before
 * CompleteAxes and IsVisible.
 */
using Assets.OxyPlot.Scripts.VectrocityOxyplot.Series;
using System.Collections.Generic;
using Assets.Scripts.Graph.Helpers;
using Assets.Scripts.UI.Helpers;
using Assets.Scripts.Utility;
using OxyPlot;
using OxyPlot.Series;
using UnityEngine;

namespace Assets.Scripts.Graph.AxesSeries
{
    public class DiveLogPlotSeriesDeco : IDiveLogPlotSeriesBuilder
    {
        public struct DecoData
        {
            public DecoMessageAreaSeries DecoSeries;
            public List<Vector2> DecoStopPoints;
            public List<DecoMessageAreaSeries.MessagePoint> MessagePoints;
            public List<DecoMessageAreaSeries.MessagePoint> TtsMessagePoints;
            public List<DecoMessageAreaSeries.MessagePoint> TtsAtPlusFiveMessagePoints;
            public List<DataPoint> TrackerPoints;
        }

        private DecoData _data;

        public DiveLogPlotSeriesDeco()
        {
            // The lists are allocated once here, and Init clears them rather than replacing them.
            _data.DecoStopPoints = new List<Vector2>();
            _data.MessagePoints = new List<DecoMessageAreaSeries.MessagePoint>();
            _data.TtsMessagePoints = new List<DecoMessageAreaSeries.MessagePoint>();
            _data.TtsAtPlusFiveMessagePoints = new List<DecoMessageAreaSeries.MessagePoint>();
            _data.TrackerPoints = new List<DataPoint>();
        }

        public void Init(DiveLogContextModel context)
        {
            _data.DecoStopPoints.Clear();
            _data.MessagePoints.Clear();
            _data.TtsMessagePoints.Clear();
            _data.TtsAtPlusFiveMessagePoints.Clear();
            _data.TrackerPoints.Clear();
        }

        public void AssembleSeries(DiveLogContextModel context)
        {
            _data.DecoSeries = new DecoMessageAreaSeries
            {                
                Title = "Deco",
                Color = Style.GraphSeriesColours.Get("deco_fill"),
                XAxisKey = SharedConstants.TimeItem,
                YAxisKey = SharedConstants.DepthItem,
                LineJoin = context.LineJoin
            };

            context.PlotModel.Series.Add(_data.DecoSeries);
        }

        public void AddSample(DiveLogContextModel context, DiveLogRecord record, float interval)
        {
            
            // A stop depth only counts while a stop time is pending. When NextStopTime is 0 or
            // less, the depth is forced to 0, which sends the sample to the NDL label below.
            float nextStopDepth = record.NextStopTime > 0 ? record.NextStopDepth : 0f;

            // Converts from the log's depth units into the user's length unit, so stop points
            // share units with the depth series.
            nextStopDepth = UnitConverter.ConvertDepth(nextStopDepth, context.DiveLog.DiveLogHeader.DepthUnitSystem, (int) Settings.LengthUnit);

            _data.TrackerPoints.Add(new DataPoint(interval, nextStopDepth));

            if (nextStopDepth > 0f)
                _data.DecoStopPoints.Add(new Vector2(interval, nextStopDepth));

            // A depth below 0.1 display units counts as no stop. A converted depth of 0 with a
            // no-deco limit of 25 gives "NDL 25", while a 6 m stop gives the " for " label
            // followed by the stop time.
            if (nextStopDepth < 0.1f)
            {
                _data.MessagePoints.Add(new DecoMessageAreaSeries.MessagePoint
                {
                    X = interval,
                    Message = "NDL " + record.CurrentNoDecoLimit
                });
            }
            else
            {
                _data.MessagePoints.Add(new DecoMessageAreaSeries.MessagePoint
                {
                    X = interval,
                    Message = "<color=#BBBBBB> for </color>" + record.NextStopTime
                });
            }

            _data.TtsMessagePoints.Add(new DecoMessageAreaSeries.MessagePoint
            {
                X = interval,
                Message = record.TimeToSurface.ToString()
            });

            _data.TtsAtPlusFiveMessagePoints.Add(new DecoMessageAreaSeries.MessagePoint
            {
                X = interval,
                Message = record.AtPlusFive.ToString()
            });
        }

        public void CompleteAxes(DiveLogContextModel context)
        {
            // Runs the stop points through LargestTriangleThreeBuckets with a threshold of 1000
            // and keeps the result in place of the original list.
            _data.DecoStopPoints = _data.DecoStopPoints.LargestTriangleThreeBuckets(1000);

            _data.DecoSeries.Points.AddRange(_data.DecoStopPoints.Vector2ToDataPoint());
            // These assignments pass references, so a later Init that clears these lists also
            // empties the lists this series holds.
            _data.DecoSeries.TtsMessagePoints = _data.TtsMessagePoints;
            _data.DecoSeries.TtsAtPlusFiveMessagePoints = _data.TtsAtPlusFiveMessagePoints;
            _data.DecoSeries.DecoMessagePoints = _data.MessagePoints;
            _data.DecoSeries.TrackerDataPoints = _data.TrackerPoints;
        }

        public bool IsVisible
        {
            get { return _data.DecoSeries.IsVisible; }
            set { _data.DecoSeries.IsVisible = value; }
        }

        public bool IsUsed => true;
    }
}
