using System;
using System.Collections.Generic;
using OxyPlot;
using OxyPlot.Series;

namespace Assets.OxyPlot.Scripts.VectrocityOxyplot.Series
{
    /// <summary>
    /// The deco ceiling as an area from the surface to each stop depth. TrackerDataPoints holds
    /// one point per sample (stop depth 0 for none) and lines up index by index with the
    /// DecoMessagePoints (NDL or stop time), TtsMessagePoints and TtsAtPlusFiveMessagePoints, which
    /// the tracker shows for the sample nearest the pointer.
    /// </summary>
    public class DecoMessageAreaSeries : AreaSeries
    {
        public struct MessagePoint
        {
            public double X;
            public string Message;
        }

        public List<MessagePoint> DecoMessagePoints = new List<MessagePoint>();
        public List<MessagePoint> TtsMessagePoints = new List<MessagePoint>();
        public List<MessagePoint> TtsAtPlusFiveMessagePoints = new List<MessagePoint>();
        public List<DataPoint> TrackerDataPoints = new List<DataPoint>();

        public override TrackerHitResult GetNearestPoint(ScreenPoint point, bool interpolate)
        {
            if (TrackerDataPoints.Count == 0 || XAxis == null)
                return base.GetNearestPoint(point, interpolate);

            var x = XAxis.InverseTransform(point.X);
            var index = 0;
            for (int i = 1; i < TrackerDataPoints.Count; i++)
            {
                if (Math.Abs(TrackerDataPoints[i].X - x) < Math.Abs(TrackerDataPoints[index].X - x))
                    index = i;
            }

            var dataPoint = TrackerDataPoints[index];
            var deco = MessageAt(DecoMessagePoints, index);
            // A stop's message is its time; the stop depth goes in front of it.
            if (dataPoint.Y >= 0.1)
                deco = dataPoint.Y.ToString("0") + deco;

            return new TrackerHitResult
            {
                Series = this,
                DataPoint = dataPoint,
                Position = Transform(dataPoint),
                Index = index,
                Text = Title + "\n" + deco + "\nTTS " + MessageAt(TtsMessagePoints, index) +
                       "\n@+5 " + MessageAt(TtsAtPlusFiveMessagePoints, index)
            };
        }

        private static string MessageAt(List<MessagePoint> messages, int index)
        {
            return index < messages.Count ? messages[index].Message : string.Empty;
        }
    }
}
