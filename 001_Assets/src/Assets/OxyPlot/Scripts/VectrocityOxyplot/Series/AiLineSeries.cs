using System.Collections.Generic;
using System.Linq;
using OxyPlot;

namespace Assets.OxyPlot.Scripts.VectrocityOxyplot.Series
{
    /// <summary>
    /// A line drawn as separate runs of valid points (ValidDataPointSets), with the status
    /// messages of the samples between them (AiMessagePoints) written as labels along the bottom
    /// of the plot, one wherever the message changes. Points keeps every sample for the tracker.
    /// Until ValidDataPointSets is given the series draws Points as one line.
    /// </summary>
    public class AiLineSeries : FormattedLineSeries
    {
        public struct AiMessagePoint
        {
            public double X;
            public string Message;
        }

        public List<AiMessagePoint> AiMessagePoints = new List<AiMessagePoint>();
        public List<List<DataPoint>> ValidDataPointSets;

        public override void Render(IRenderContext rc)
        {
            if (ValidDataPointSets == null)
            {
                base.Render(rc);
                return;
            }

            foreach (var set in ValidDataPointSets.Where(set => set.Count > 1))
            {
                rc.DrawLine(set.Select(Transform).ToList(), ActualColor, StrokeThickness, EdgeRenderingMode,
                    ActualDashArray, LineJoin);
            }

            RenderMessages(rc);
        }

        private void RenderMessages(IRenderContext rc)
        {
            string previous = null;
            foreach (var messagePoint in AiMessagePoints)
            {
                if (messagePoint.Message == previous)
                    continue;

                previous = messagePoint.Message;
                var position = Transform(new DataPoint(messagePoint.X, YAxis.ActualMinimum));
                rc.DrawText(position, messagePoint.Message, ActualColor, ActualFont, ActualFontSize,
                    ActualFontWeight, 0, HorizontalAlignment.Left, VerticalAlignment.Bottom);
            }
        }
    }
}
