/*
 * Keeps the statistics view up to date. Selection, filter, category and cache-invalidation events
 * each update a shared filter model and then re-render. Initialize must run before any other
 * member, because it stores the view, row factory, cache and selection state and creates the
 * filter model. Each render chooses the logs, splits them into category columns, builds the rows
 * and passes one window model to the view.
 */
using Assets.Scripts.Persistence.LocalCache;
using Assets.Scripts.UI.ViewState;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Assets.Scripts.DiveLogStatistics.Common
{
    public class DiveLogStatisticsController
    {
        private IDiveLogStatisticsView _statisticsView;
        private IStatisticRowsFactory _statisticRowFactory;
        private ILocalCache _localCache;
        private DiveLogStatisticsFilterModel _diveLogStatisticsFilterModel;
        private SelectionState _selectionState;

        public void Initialize(IDiveLogStatisticsView diveLogStatisticsView, IStatisticRowsFactory statisticRowFactory,
            ILocalCache localCache, SelectionState selectionState)
        {
            _statisticsView = diveLogStatisticsView;
            _statisticRowFactory = statisticRowFactory;
            _localCache = localCache;
            _selectionState = selectionState;

            _selectionState.OnDivesSelected += OnDivesSelected;
            _selectionState.OnFilterChanged += a => OnFilterChanged();


            // Cache changes re-render only while the view is visible. Filter, selection and
            // category changes re-render every time.
            _localCache.Invalidated += OnLocalCacheInvalidated;

            _diveLogStatisticsFilterModel = new DiveLogStatisticsFilterModel();
            var names = CategoryFactory.GetCategorizerNames();
            _statisticsView.Initialize(names, this);
        }

        public void OnFilterChanged()
        {
            _diveLogStatisticsFilterModel.Filter = _selectionState.CurrentFilter;
            RenderDiveLogStatisticsWindow();
        }

        private void OnLocalCacheInvalidated(object sender, InvalidateEvent<long> invalidateEvent)
        {
            if (_statisticsView != null && _statisticsView.IsVisible())
            {
                RenderDiveLogStatisticsWindow();
            }
        }

        private void OnDivesSelected(List<long> diveIds)
        {
            _diveLogStatisticsFilterModel.Selection = diveIds;
            RenderDiveLogStatisticsWindow();
        }

        public void OnCategorySelected(int selectedCategoryIndex)
        {
            _diveLogStatisticsFilterModel.Category = selectedCategoryIndex;
            RenderDiveLogStatisticsWindow();
        }

        public void RenderDiveLogStatisticsWindow()
        {
            List<DiveLog> diveLogs;

            // Only a selection of two or more dives limits the statistics. With zero or one dive
            // selected, the whole filtered cache list is used, so clicking a single dive leaves
            // the totals unchanged.
            if (_diveLogStatisticsFilterModel.Selection.Count > 1)
            {
                diveLogs = _localCache.GetDiveLogsByIds(_diveLogStatisticsFilterModel.Selection);

                if (_diveLogStatisticsFilterModel.Filter != null)
                    diveLogs = diveLogs.Where(_diveLogStatisticsFilterModel.Filter).ToList();
            }
            else
            {
                diveLogs = _localCache.GetDiveLogList(_diveLogStatisticsFilterModel.Filter);
            }

            var allCategoryNames = CategoryFactory.GetCategorizerNames();
            // Category is an index into the categorizer names. It defaults to 0, and an
            // out-of-range value throws ArgumentOutOfRangeException from the list indexer.
            var categoryModel = CategoryFactory.CreateCategory(allCategoryNames[_diveLogStatisticsFilterModel.Category],
                diveLogs);
            DiveLogStatisticsWindowModel model = new DiveLogStatisticsWindowModel
            {
                UnfilteredDiveLogCount = _localCache.GetDiveLogList(null).Count,
                CategoryModel = categoryModel,
                DiveLogs = diveLogs,
                StatisticsRowModels = _statisticRowFactory.CreateDefaultRows(categoryModel)
            };

            _statisticsView.Render(model);
        }
    }

    /// <summary>
    /// Selection starts empty, so the first render uses the full filtered list.
    /// </summary>
    class DiveLogStatisticsFilterModel
    {
        public List<long> Selection = new List<long>();
        public int Category;
        public Func<DiveLog, bool> Filter;
    }
}
