/*
 * Selects the dive logs that match a predicate into a new list. Category builders call it once per
 * column.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Assets.Scripts.DiveLogStatistics.Common
{
    public static class CategoryFactoryUtility
    {
        public static List<DiveLog> GetListOfDiveLogsAccordingToSelector(List<DiveLog> diveLogs,
            Func<DiveLog, bool> selectorFunc, bool includeEmptyGroups = false)
        {
            var
                filteredlist = diveLogs.Where(selectorFunc)
                    .ToList();
            // When includeEmptyGroups is set and nothing matches, a fresh empty list is returned;
            // otherwise the filtered list is returned, which may also be empty.
            if (includeEmptyGroups && !filteredlist.Any()) return new List<DiveLog>();
            return filteredlist;
        }
    }
}
