/*
 * Assembles an axis from a dive log context model and a maximum interval in seconds.
 */
namespace Assets.Scripts.Graph.AxesSeries
{
    public interface IDiveLogPlotAxesAssembler
    {
        void AssembleAxis(DiveLogContextModel context, float maxIntervalInSeconds);
    }
}
