/*
 * Builds the default statistic rows for a given category model.
 */
using System.Collections.Generic;

namespace Assets.Scripts.DiveLogStatistics.Common
{
    public interface IStatisticRowsFactory
    {
        List<StatisticRowModel> CreateDefaultRows(CategoryModel categoryModel);
    }
}
