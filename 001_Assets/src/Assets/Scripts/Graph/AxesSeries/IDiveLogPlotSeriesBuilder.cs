/*
 * Builds plot series from a dive log context, taking one record and its interval per AddSample
 * call, with a settable visibility flag and a read-only IsUsed flag.
 */
namespace Assets.Scripts.Graph.AxesSeries
{
    public interface IDiveLogPlotSeriesBuilder
    {
        void Init(DiveLogContextModel context);
        void AssembleSeries(DiveLogContextModel context);
        void AddSample(DiveLogContextModel context, DiveLogRecord record, float interval);
        void CompleteAxes(DiveLogContextModel context);
        bool IsVisible { get; set; }
        bool IsUsed { get; }
    }
}
