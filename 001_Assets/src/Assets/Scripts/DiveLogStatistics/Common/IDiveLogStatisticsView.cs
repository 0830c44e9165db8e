/*
 * View side of dive log statistics: it is initialized with category option strings and its
 * controller, rendered from a window model, and queried for visibility.
 */
using System.Collections.Generic;


namespace Assets.Scripts.DiveLogStatistics.Common
{
    public interface IDiveLogStatisticsView
    {
        void Initialize(List<string> categoryOptionStrings, DiveLogStatisticsController controller);
        void Render(DiveLogStatisticsWindowModel diveLogStatisticsWindowModel);
        bool IsVisible();
    }
}
