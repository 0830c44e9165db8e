/*
 * Sets up one category view: it parents and resets the given object's transform, sets its title
 * and dive-count text, and fills its labels from the window model's rows for that column index.
 */
using UnityEngine;

namespace Assets.Scripts.DiveLogStatistics.Common
{
    class StatsGameObjectFactory
    {
        // Initializes a StatGroupContainer gameObject. 
        public static void CreateCategory(GameObject statCategory, Transform statsCategoryParent, string category, DiveLogStatisticsWindowModel model, int categoryIndex)
        {
            statCategory.name = category;
            statCategory.transform.SetParent(statsCategoryParent);
            statCategory.transform.localPosition = Vector3.zero;
            statCategory.transform.localScale = Vector3.one;
            statCategory.transform.SetAsLastSibling();

            var categoryView = statCategory.GetComponent<DiveLogStatistics.Mobile.StatCategoryView>();

            categoryView.SetCategoryTitle(category);
            // Column 0 holds every chosen log, so its count is shown against the unfiltered total;
            // for example, 40 of 100. Other columns are shown against the chosen count; for
            // example, 12 of 40.
            if (categoryIndex == 0) {
              categoryView.SetNumOfDivesSelectedText(model.DiveLogs.Count, model.UnfilteredDiveLogCount);
            } else {
              categoryView.SetNumOfDivesSelectedText(model.CategoryModel.DiveLogsByCategory[categoryIndex].Count, model.DiveLogs.Count);
            }
            categoryView.SetLabelsAndValues(model.StatisticsRowModels, categoryIndex);
        }
    }
}
