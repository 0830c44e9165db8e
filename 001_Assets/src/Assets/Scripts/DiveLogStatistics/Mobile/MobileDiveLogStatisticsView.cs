/*
 * Shows the same statistics on mobile as a stack of collapsible category panels, one per column of
 * the category model. Initialize builds an object pool of panel prefabs before wiring the dropdown
 * and selecting the starting category, since Render takes its panels from that pool. Each Render
 * first deactivates every pooled panel, then takes one per column header and passes it to
 * StatsGameObjectFactory with the column index. StatCategoryView drives a panel: title and count
 * texts, newline-joined labels and values, and a header button that collapses the body.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.DiveLogStatistics.Common;
using Assets.Scripts.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.DiveLogStatistics.Mobile
{
    public class MobileDiveLogStatisticsView : MonoBehaviour, IDiveLogStatisticsView
    {
        public Dropdown CategoryDropdown;
        private DiveLogStatisticsController _controller;
        public StatsMobileRenderPrefabPackage StatsMobileRenderPrefabPackage;
        private EZObjectPools.EZObjectPool _statsObjectPool;
        /// <summary>
        /// Never assigned, so it holds 0.
        /// </summary>
        private readonly int STARTING_CATEGORY_INDEX;

        public void Initialize(List<string> categoryOptionStrings, DiveLogStatisticsController controller)
        {
            _controller = controller;
            _statsObjectPool = EZObjectPools.EZObjectPool.CreateObjectPool(StatsMobileRenderPrefabPackage.StatsCategoryPrefab, "StatsObjectPool", 10, true, true, false);
            _statsObjectPool.InstantiatePool();

            CategoryDropdown.ClearOptions();
            CategoryDropdown.AddOptions(categoryOptionStrings);
            CategoryDropdown.onValueChanged.AddListener(
                delegate
                {
                    _controller.OnCategorySelected(CategoryDropdown.value);
                });

            CategoryDropdown.value = STARTING_CATEGORY_INDEX;
            _controller.OnCategorySelected(STARTING_CATEGORY_INDEX);
        }

        public void Render(DiveLogStatisticsWindowModel model)
        {
            // Hides panels left from the previous render, so only the current model's columns stay
            // visible.
            Clear();
            for (int index = 0; index < model.CategoryModel.ColumnHeaders.Count; index++)
            {
                string category = model.CategoryModel.ColumnHeaders[index];
                RenderCategory(category, model, index);
            }
        }

        private void Clear()
        {
            foreach (GameObject statObject in _statsObjectPool.ObjectList)
            {
                statObject.SetActive(false);
            }
        }

        private void RenderCategory(string category, DiveLogStatisticsWindowModel model, int categoryIndex)
        {
            GameObject statCategoryObject;
            // When the pool yields no object, this one category is skipped with an error and the
            // rest still render.
            bool isSuccess = _statsObjectPool.TryGetNextObject(Vector3.zero, Quaternion.identity, out statCategoryObject);
            if (!isSuccess)
            {
                Debug.LogError("TryGetNextObject did not grab statObject from _statsObjectPool. Unable to Create Category for: " + category + " - Index: " + categoryIndex);
                return;
            }

            // categoryIndex is the header's position in ColumnHeaders, the same index
            // SetLabelsAndValues uses into each row's Cells.
            StatsGameObjectFactory.CreateCategory(statCategoryObject, StatsMobileRenderPrefabPackage.StatsCategoryParent, category, model, categoryIndex);
        }

        public bool IsVisible()
        {
            return gameObject.activeSelf;
        }
    }

    internal class StatCategoryView : MonoBehaviour
    {
        public Text CategoryTitleText;
        public Text LabelText;
        public Text ValueText;
        public Text NumOfDivesSelectedText;
        public GameObject DownArrow;
        public GameObject UpArrow;
        public Button CategoryTitleButton;
        public LayoutElement CategoryBodyLayoutElement;

        private bool _collapsed;

        public void Start()
        {
            DownArrow.SetActive(false);
            CategoryTitleButton.onClick.RemoveAllListeners();
            CategoryTitleButton.onClick.AddListener(ToggleCollapseStatCategoryPrefab);
        }

        /// <summary>
        /// Reads the flag before flipping it. From expanded (false), the up arrow hides, the down
        /// arrow shows, the body hides and the flag becomes true; the next click reverses each
        /// step.
        /// </summary>
        public void ToggleCollapseStatCategoryPrefab()
        {
            UpArrow.SetActive(_collapsed);
            DownArrow.SetActive(!_collapsed);
            CategoryBodyLayoutElement.gameObject.SetActive(_collapsed);
            _collapsed = !_collapsed;
        }

        public void SetCategoryTitle(string text)
        {
            CategoryTitleText.text = text;
        }

        /// <summary>
        /// For example, (3, 10) shows "3 of 10".
        /// </summary>
        public void SetNumOfDivesSelectedText(int numerator, int denominator)
        {
            NumOfDivesSelectedText.text = numerator + " of " + denominator;
        }

        /// <summary>
        /// Re-expands the body and clears the collapsed flag. It then builds one line per statistic
        /// in two strings, so each label lines up with its value. Cells[categoryIndex] picks this
        /// panel's column and throws if the row has fewer cells. Only the labels go through
        /// ApplyValueColour.
        /// </summary>
        public void SetLabelsAndValues(List<StatisticRowModel> modelStatisticsRowModels, int categoryIndex)
        {
            _collapsed = false;
            CategoryBodyLayoutElement.gameObject.SetActive(true);
            string labelStatsString = string.Empty;
            string valueStatsString = string.Empty;
            foreach (StatisticRowModel statisticRowModel in modelStatisticsRowModels)
            {
                labelStatsString += statisticRowModel.StatisticName + "\n";
                valueStatsString += statisticRowModel.Cells[categoryIndex] + "\n";
            }
            LabelText.text = UIStandards.ApplyValueColour(labelStatsString);
            ValueText.text = valueStatsString;
        }
    }
}
