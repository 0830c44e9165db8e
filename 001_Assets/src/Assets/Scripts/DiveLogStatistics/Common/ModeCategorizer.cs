/*
 * Splits dive logs into columns by each log header's DisplayMode code, after a leading column that
 * holds every log. The seven mode lists are built in the same order as diveModeNames, so index i
 * of one names index i of the other. Codes 0 and 5 both go to "CC/BO". Logs with any code outside
 * 0–7 appear only in the leading column. Mode columns with no logs are dropped unless
 * includeEmptyGroups is true.
 */
using System.Collections.Generic;

namespace Assets.Scripts.DiveLogStatistics.Common
{
    class ModeCategorizer : ICategorizer
    {
        /// <summary>
        /// The caller sets this heading; if it is never set, the first header is null.
        /// </summary>
        public string AllResultsHeading;

        public CategoryModel GetCategoryModel(List<DiveLog> diveLogs, string categoryName, bool includeEmptyGroups = false)
        {
            List<string> diveModeNames = new List<string>
                { "OC Rec", "OC Tec", "CC/BO", "Gauge", "PPO2 Display", "SC/BO", "Free Dive" };
            var diveLogsByDiveMode = new List<List<DiveLog>>
            {
                CategoryFactoryUtility.GetListOfDiveLogsAccordingToSelector(diveLogs,
                    log => log.DiveLogHeader.DisplayMode == 6, includeEmptyGroups),

                CategoryFactoryUtility.GetListOfDiveLogsAccordingToSelector(diveLogs,
                    log => log.DiveLogHeader.DisplayMode == 1, includeEmptyGroups),

                CategoryFactoryUtility.GetListOfDiveLogsAccordingToSelector(diveLogs,
                    log => log.DiveLogHeader.DisplayMode == 0 ||
                           log.DiveLogHeader.DisplayMode == 5, includeEmptyGroups),

                CategoryFactoryUtility.GetListOfDiveLogsAccordingToSelector(diveLogs,
                    log => log.DiveLogHeader.DisplayMode == 2, includeEmptyGroups),

                CategoryFactoryUtility.GetListOfDiveLogsAccordingToSelector(diveLogs,
                    log => log.DiveLogHeader.DisplayMode == 3, includeEmptyGroups),

                CategoryFactoryUtility.GetListOfDiveLogsAccordingToSelector(diveLogs,
                    log => log.DiveLogHeader.DisplayMode == 4, includeEmptyGroups),

                CategoryFactoryUtility.GetListOfDiveLogsAccordingToSelector(diveLogs,
                    log => log.DiveLogHeader.DisplayMode == 7, includeEmptyGroups)
            };

            CategoryModel categoryModel = new CategoryModel()
            {
                CategoryModeName = categoryName,
                ColumnHeaders = new List<string>(),
                DiveLogsByCategory = new List<List<DiveLog>>()
            };

            categoryModel.ColumnHeaders.Add(AllResultsHeading);
            // Column 0 is always the full input list. That is why the view code compares column 0
            // with the unfiltered total.
            categoryModel.DiveLogsByCategory.Add(diveLogs);

            // Example: with three logs whose codes are 6, 0 and 5, the headers are [heading, "OC
            // Rec", "CC/BO"] and the columns hold 3, 1 and 2 logs.
            for (int i = 0; i < diveLogsByDiveMode.Count; i++)
            {
                if (includeEmptyGroups || diveLogsByDiveMode[i].Count > 0)
                {
                    categoryModel.ColumnHeaders.Add(diveModeNames[i]);
                    categoryModel.DiveLogsByCategory.Add(diveLogsByDiveMode[i]);
                }
            }

            return categoryModel;
        }
    }
}
