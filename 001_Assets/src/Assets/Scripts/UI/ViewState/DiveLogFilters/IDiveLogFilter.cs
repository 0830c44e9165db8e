/*
 * Filter contract that returns a DiveLog predicate, the type accepted by
 * ILocalCache.GetDiveLogList.
 */
using System;
using Assets.Scripts.UI.ViewState.DiveLogFilters;

namespace Assets.Scripts.UI.ViewState.DiveLogFilters
{
    public interface IDiveLogFilter
    {
        Func<DiveLog, bool> GetFilter();
    }
}
