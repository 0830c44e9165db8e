/*
 * Turns a flat list of dive logs into a CategoryModel of labelled columns for the statistics
 * views. CreateCategory looks up a categorizer by display name in a static table and asks it for
 * the model. The grouping categorizers put the whole input list first under AllResultsHeading,
 * then add one column per distinct key from KeySelector. Table instances are built once and shared
 * by every call, so their fields act as fixed configuration. GetCategorizerNames exposes the
 * table's keys, the only names CreateCategory resolves without falling back.
 */
using Assets.Scripts.ManifestParser.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.DiveLogStatistics.Common
{
    public static class CategoryFactory
    {
        /// <summary>
        /// Keys are the names callers pass to CreateCategory. "Year Month" pads the month to two
        /// digits, so month 3 yields "-03" and string order matches calendar order when
        /// GroupBySortedCategorizer sorts. Without padding, "-3" would sort after "-11".
        /// </summary>
        private static readonly Dictionary<string, ICategorizer> CategoryNameToCategorizer = new Dictionary<string, ICategorizer>
        {
            {
                "Dive Mode",
                new ModeCategorizer
                {
                    AllResultsHeading = "All Dive Modes"
                }
            },
            {
                "Location",
                new GroupByCategorizer
                {
                    AllResultsHeading = "All Locations",
                    KeySelector = delegate(DiveLog log) { return log.DiveLogDetails.Location.Value; }
                }
            },
            {
                "Site",
                new GroupByCategorizer
                {
                    AllResultsHeading = "All Sites",
                    KeySelector = delegate(DiveLog log) { return log.DiveLogDetails.Site.Value; }
                }
            },
            {
                "Environment",
                new GroupByCategorizer
                {
                    AllResultsHeading = "All Environments",
                    KeySelector = delegate(DiveLog log) { return log.DiveLogDetails.Environment.Value; }
                }
            },
            {
                "Buddy",
                new GroupByCategorizer
                {
                    AllResultsHeading = "All Buddies",
                    KeySelector = delegate(DiveLog log) { return log.DiveLogDetails.Buddy.Value; }
                }
            },
            {
                "Year Month",
                new GroupBySortedCategorizer
                {
                    AllResultsHeading = "All Dives",
                    KeySelector = delegate(DiveLog log) { return string.Format("{0}-{1:00}", log.DiveLogDetails.DiveDate.Year, log.DiveLogDetails.DiveDate.Month); }
                }
            },
            {
                "Year",
                new GroupBySortedCategorizer
                {
                    AllResultsHeading = "All Dives",
                    KeySelector = delegate(DiveLog log) { return log.DiveLogDetails.DiveDate.Year.ToString(); }
                }
            },
            {
                "Dive Computer",
                new GroupByCategorizerWithCustomHeaders
                {
                    AllResultsHeading = "All Dive Computers",
                    HeadingStringSelector = delegate(List<DiveLog> logs) { DiveLog firstLog = logs.First();
                        // GroupBy never yields an empty group, so First does not throw here. The
                        // name taken from this first log equals the group key, because KeySelector
                        // groups by the same value.
                        string friendlyDiveComputerName = firstLog.DiveComputer.FriendlyNameOrSerialNumber();
                        // A product name P and computer name N give "P (N)". When FinalLog is
                        // null, the ?. yields null, which concatenation treats as empty, giving "
                        // (N)".
                        string diveComputerHeaderString = firstLog.FinalLog?.ProductName + " (" + friendlyDiveComputerName + ")";
                        return diveComputerHeaderString;
                    },
                    KeySelector = delegate (DiveLog log) { return log.DiveComputer.FriendlyNameOrSerialNumber(); }
                }
            }
    };

        public static CategoryModel CreateCategory(string categoryModeName, List<DiveLog> diveLogs)
        {
            return GetCategorizer(categoryModeName).GetCategoryModel(diveLogs, categoryModeName);
        }

        public static List<string> GetCategorizerNames()
        {
            return CategoryNameToCategorizer.Keys.ToList();
        }

        private static ICategorizer GetCategorizer(string categoryModeName)
        {
            if (CategoryNameToCategorizer.ContainsKey(categoryModeName))
            {
                return CategoryNameToCategorizer[categoryModeName];
            }

            // Unknown names do not throw. An error is logged, and a new ModeCategorizer is
            // returned without the AllResultsHeading that the table's "Dive Mode" entry assigns.
            Debug.LogError("categoryModeName: " + categoryModeName + " is not a recognized category. defaulting to Mode");
            return new ModeCategorizer();
        }
    }

    /// <summary>
    /// Groups logs by KeySelector, keeping groups in the order each key first appears. With logs at
    /// sites A, B, A, the headers are [AllResultsHeading, "A", "B"] and the lists are [all three,
    /// the two A logs, the B log].
    /// </summary>
    class GroupByCategorizer : ICategorizer
    {
        public string AllResultsHeading;
        public Func<DiveLog, string> KeySelector;

        public CategoryModel GetCategoryModel(List<DiveLog> diveLogs, string categoryName, bool includeEmptyGroups = false)
        {  
            IEnumerable<IGrouping<string, DiveLog>> groups = diveLogs.GroupBy(KeySelector);
            CategoryModel categoryModel = new CategoryModel
            {
                CategoryModeName = categoryName,
                ColumnHeaders = new List<string>{AllResultsHeading},
                DiveLogsByCategory = new List<List<DiveLog>>{diveLogs}
    };

            foreach (IGrouping<string, DiveLog> group in groups)
            {
                var diveLogList = group.ToList();
                if (diveLogList.Count > 0 || includeEmptyGroups)
                {
                    // Header and list are appended together, so index n in ColumnHeaders names
                    // index n in DiveLogsByCategory.
                    categoryModel.ColumnHeaders.Add(group.Key);
                    categoryModel.DiveLogsByCategory.Add(diveLogList);
                }
            }

            return categoryModel;
        }
    }

    /// <summary>
    /// Same grouping as GroupByCategorizer, but each header comes from HeadingStringSelector
    /// applied to that group's logs instead of the raw key.
    /// </summary>
    class GroupByCategorizerWithCustomHeaders : ICategorizer
    {
        public string AllResultsHeading;
        public Func<DiveLog, string> KeySelector;
        public Func<List<DiveLog>, string> HeadingStringSelector;

        public CategoryModel GetCategoryModel(List<DiveLog> diveLogs, string categoryName, bool includeEmptyGroups = false)
        {
            IEnumerable<IGrouping<string, DiveLog>> groups = diveLogs.GroupBy(KeySelector);
            CategoryModel categoryModel = new CategoryModel
            {
                CategoryModeName = categoryName,
                ColumnHeaders = new List<string>{AllResultsHeading},
                DiveLogsByCategory = new List<List<DiveLog>>{diveLogs}
    };

            foreach (IGrouping<string, DiveLog> group in groups)
            {
                var diveLogList = group.ToList();
                if (diveLogList.Count > 0 || includeEmptyGroups)
                {
                    categoryModel.DiveLogsByCategory.Add(diveLogList);
                }
            }
           
            // This second enumeration of the deferred groups reruns GroupBy and KeySelector. It
            // yields keys in the same first-appearance order, which keeps each header aligned with
            // the log list added by the first loop.
            foreach (IGrouping<string, DiveLog> group in groups)
            {
                categoryModel.ColumnHeaders.Add(HeadingStringSelector(group.ToList()));
            }

            return categoryModel;
        }
    }

    class GroupBySortedCategorizer : ICategorizer
    {
        public string AllResultsHeading;
        public Func<DiveLog, string> KeySelector;

        public CategoryModel GetCategoryModel(List<DiveLog> diveLogs, string categoryName, bool includeEmptyGroups = false)
        {
            IEnumerable<IGrouping<string, DiveLog>> groups = diveLogs.GroupBy(KeySelector);
            // Keys compare as strings, so year and year-month keys come out newest first, with the
            // all-logs column still at index 0.
            IEnumerable<IGrouping<string, DiveLog>> orderedGroups = groups.OrderByDescending(grouping => grouping.Key);

            CategoryModel categoryModel = new CategoryModel
            {
                CategoryModeName = categoryName,
                ColumnHeaders = new List<string> { AllResultsHeading },
                DiveLogsByCategory = new List<List<DiveLog>> { diveLogs }
            };

            foreach (IGrouping<string, DiveLog> group in orderedGroups)
            {
                var diveLogList = group.ToList();
                if (diveLogList.Count > 0 || includeEmptyGroups)
                {
                    categoryModel.ColumnHeaders.Add(group.Key);
                    categoryModel.DiveLogsByCategory.Add(diveLogList);
                }
            }

            return categoryModel;
        }
    }

}
