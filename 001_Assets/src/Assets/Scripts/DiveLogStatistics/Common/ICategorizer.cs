/*
 * Groups dive logs by a named category, optionally keeping groups that contain no dives.
 */
using System.Collections.Generic;

namespace Assets.Scripts.DiveLogStatistics.Common
{
    public interface ICategorizer
    {
        CategoryModel GetCategoryModel(List<DiveLog> diveLogs, string categoryName, bool includeEmptyGroups = false);
    }
}
