/*
 * One table row: its display name, a lookup key, and one cell per category column.
 */
using System.Collections.Generic;
namespace Assets.Scripts.DiveLogStatistics.Common
{
    public class StatisticRowModel
    {
        public string PrimaryKey { get; set; }
        public List<string> Cells;
        public string StatisticName { get; set; }
    }
}
