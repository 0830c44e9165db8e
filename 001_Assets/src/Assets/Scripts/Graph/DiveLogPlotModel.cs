using OxyPlot;

namespace Assets.Scripts.Graph
{
    /// <summary>
    /// The plot model a dive's graph was assembled into.
    /// </summary>
    public class DiveLogPlotModel
    {
        public PlotModel PlotModel;
    }
}
