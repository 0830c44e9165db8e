/*
 * Shows the statistics for one dive-log category as a desktop table. Initialize fills the category
 * dropdown, routes its changes to the controller by index and selects the starting category once.
 * Render rebuilds the whole table from a window model on every call: a "Statistic" column, then
 * one column per category heading, then one row per statistic.
 */
using Assets.Scripts.DiveLogStatistics.Common;
using SLS.Widgets.Table;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.DiveLogStatistics.Desktop
{
    public class DesktopDiveLogStatisticsView : MonoBehaviour, IDiveLogStatisticsView
    {
        public Dropdown CategoryDropdown;
        private DiveLogStatisticsController _controller;
        public Table DiveLogStatisticsTable;
        public Text NumberOfDivesText;
        /// <summary>
        /// Optional callbacks set by other code. The private handlers below forward table clicks to
        /// them and do nothing while they are null.
        /// </summary>
        public Action<Datum, Column> OnTableSelectedListener;
        public Action<Column, PointerEventData> OnHeaderClickListener;
        /// <summary>
        /// Never assigned, so it holds 0 and the first dropdown option is the starting one.
        /// </summary>
        private readonly int STARTING_CATEGORY_INDEX;

        public void Initialize(List<string> categoryOptionStrings, DiveLogStatisticsController controller)
        {
            _controller = controller;

            CategoryDropdown.ClearOptions();
            CategoryDropdown.AddOptions(categoryOptionStrings);
            CategoryDropdown.onValueChanged.AddListener(
                delegate
                {
                    _controller.OnCategorySelected(CategoryDropdown.value);
                });

            // Setting value raises onValueChanged only when it differs from the current value. The
            // explicit call below makes sure the controller handles the starting category at least
            // once.
            CategoryDropdown.value = STARTING_CATEGORY_INDEX;
            _controller.OnCategorySelected(STARTING_CATEGORY_INDEX);
        }

        public void Render(DiveLogStatisticsWindowModel model)
        {
            if (NumberOfDivesText != null)
            {
                // For example, 12 shown logs out of 40 gives "Dives Included: 12/40".
                NumberOfDivesText.text = string.Format("Dives Included: {0}/{1}", model.DiveLogs.Count, model.UnfilteredDiveLogCount);
            }

            DiveLogStatisticsTable.ResetTable();
            // The leftmost column holds each row's statistic name. The loop then adds category
            // columns in ColumnHeaders order.
            DiveLogStatisticsTable.AddTextColumn("Statistic", null, 175f, 350f);

            foreach (string category in model.CategoryModel.ColumnHeaders)
            {
                Column column = DiveLogStatisticsTable.AddTextColumn(category, null, 175f, 350f);
                column.horAlignment = Column.HorAlignment.CENTER;
            }

            DiveLogStatisticsTable.Initialize(OnTableSelected, null, false, OnHeaderClick);

            foreach (StatisticRowModel statisticsRowModel in model.StatisticsRowModels)
            {
                AddStatisticRow(statisticsRowModel);
            }
            DiveLogStatisticsTable.StartRenderEngine();

        }

        public bool IsVisible()
        {
            return gameObject.activeSelf;
        }

        private void OnTableSelected(PointerEventData pointerEventData, Datum datum, Column column)
        {
            OnTableSelectedListener?.Invoke(datum, column);
        }

        private void OnHeaderClick(Column column, PointerEventData e)
        {
            OnHeaderClickListener?.Invoke(column, e);
        }

        private void AddStatisticRow(StatisticRowModel statisticsRowModel)
        {
            Datum newRow = StatisticsRowModelToDatum(statisticsRowModel);

            DiveLogStatisticsTable.data.Add(newRow, true);
        }

        /// <summary>
        /// Elements follow column order: the statistic name first, then Cells in order, so the nth
        /// cell shows under the nth category header.
        /// </summary>
        private static Datum StatisticsRowModelToDatum(StatisticRowModel statisticsRowModel)
        {
            Datum statRow = Datum.Body(statisticsRowModel.PrimaryKey);
            statRow.elements.Add(statisticsRowModel.StatisticName);

            foreach (string value in statisticsRowModel.Cells)
            {
                statRow.elements.Add(value);
            }
            return statRow;
        }
    }
}
