/*
 * Plots GF99 values as a hidden line and also splits the samples into runs of plain values,
 * separated by samples that carry a parsed message. Each message sample becomes an AI message
 * point and closes the current run. CompleteAxes closes the last run and hands both lists to the
 * AiLineSeries. The running maximum is taken only from plain values and sizes the hidden
 * right-hand axis, so AssembleAxis belongs after the samples.
 */
using System.Collections.Generic;
using Assets.OxyPlot.Scripts.VectrocityOxyplot.Series;
using Assets.Scripts.DiveLogParser.Utility;
using OxyPlot;
using OxyPlot.Axes;
using UnityEngine;

namespace Assets.Scripts.Graph.AxesSeries
{
    public class DiveLogPlotSeriesGf99 : IDiveLogPlotSeriesBuilder, IDiveLogPlotAxesAssembler
    {
        public struct GF99Data
        {
            public float Gf99;
            public float MaxGf99;

            public AiLineSeries GF99Series;

            public List<DataPoint> GF99CurrentSet;
            public List<List<DataPoint>> GF99ValidDataPointSets;
            public List<AiLineSeries.AiMessagePoint> GF99AiMessagePoints;
        }

        private GF99Data _data;

        public void Init(DiveLogContextModel context)
        {
            // Init creates new lists each time, so the lists handed to a previous series are left
            // untouched.
            _data.GF99CurrentSet = new List<DataPoint>();
            _data.GF99ValidDataPointSets = new List<List<DataPoint>>();
            _data.GF99AiMessagePoints = new List<AiLineSeries.AiMessagePoint>();
            _data.MaxGf99 = 0f;
        }

        public void AssembleSeries(DiveLogContextModel context)
        {
            _data.GF99Series = new AiLineSeries
            {
                Title = "GF",
                Color = OxyColor.FromRgb(255, 100, 100),
                XAxisKey = SharedConstants.TimeItem,
                YAxisKey = SharedConstants.Gf99Item,
                StrokeThickness = context.DefaultLineThickness,
                LineJoin = context.LineJoin,
                NumberFormatString = "0",
                IsVisible = false
            };

            context.PlotModel.Series.Add(_data.GF99Series);
        }

        public void AddSample(DiveLogContextModel context, DiveLogRecord record, float interval)
        {
            _data.Gf99 = record.Gf99;

            string gf99Msg = DiveLogUtil.ParseGf99Message(record.Gf99);
            // A non-empty message marks the sample as special. The sequence plain, plain, message,
            // plain yields the runs [1,2] and [4] after CompleteAxes.
            if (!string.IsNullOrEmpty(gf99Msg))
            {
                _data.GF99AiMessagePoints.Add(new AiLineSeries.AiMessagePoint {X = interval, Message = gf99Msg});

                // Empty runs are skipped, so back-to-back message samples add no empty sets.
                if (_data.GF99CurrentSet.Count > 0)
                {
                    _data.GF99ValidDataPointSets.Add(_data.GF99CurrentSet);
                    _data.GF99CurrentSet = new List<DataPoint>();
                }
            }
            else
            {
                // Only plain samples can raise the maximum, so message samples never stretch the
                // axis.
                if (_data.Gf99 > _data.MaxGf99)
                {
                    _data.MaxGf99 = _data.Gf99;
                }

                _data.GF99CurrentSet.Add(new DataPoint(interval, record.Gf99));
            }

            // Every sample, message or not, goes into the series points.
            _data.GF99Series.Points.Add(new DataPoint(interval, record.Gf99));
        }

        public void CompleteAxes(DiveLogContextModel context)
        {
            // Closes the trailing run, which AddSample never flushes on its own.
            if (_data.GF99CurrentSet.Count > 0)
            {
                _data.GF99ValidDataPointSets.Add(_data.GF99CurrentSet);
            }

            _data.GF99Series.AiMessagePoints = _data.GF99AiMessagePoints;
            _data.GF99Series.ValidDataPointSets = _data.GF99ValidDataPointSets;
        }

        public void AssembleAxis(DiveLogContextModel context, float maxIntervalInSeconds)
        {
            context.PlotModel.Axes.Add(new LinearAxis
            {
                Position = AxisPosition.Right,
                Title = "GF99",
                Key = "GF99",
                Maximum = Mathf.Max(_data.MaxGf99, 100),
                Minimum = 0,
                StartPosition = 0,
                EndPosition = 1,
                IsAxisVisible = false,
                Unit = "%"
            });
        }

        public bool IsVisible
        {
            get { return _data.GF99Series.IsVisible; }
            set { _data.GF99Series.IsVisible = value; }
        }

        public bool IsUsed => _data.GF99Series.Points.Count > 0;
    }
}
