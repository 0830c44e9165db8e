/*
 * Holds one categorisation: column headers paired by index with each column's dive logs.
 */
using System.Collections.Generic;
namespace Assets.Scripts.DiveLogStatistics.Common
{
    public class CategoryModel
    {
        public string CategoryModeName;
        public List<string> ColumnHeaders { get; set; }
        public List<List<DiveLog>> DiveLogsByCategory;
    }
}
