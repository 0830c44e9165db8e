/*
 * Carries everything one render needs: the chosen logs, their category split, the rows, and the
 * unfiltered total.
 */
using System.Collections.Generic;
namespace Assets.Scripts.DiveLogStatistics.Common
{
    public class DiveLogStatisticsWindowModel
    {
        public int UnfilteredDiveLogCount { get; set; }
        public List<DiveLog> DiveLogs { get; set; }
        public CategoryModel CategoryModel { get; set; }
        public List<StatisticRowModel> StatisticsRowModels { get; set; }
    }
}
