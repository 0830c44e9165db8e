/*
 * Builds one table row for an AggregateModel. A single aggregator is created and applied to each
 * category column in turn, so the row's cells line up index-for-index with the column headers.
 */
using System.Collections.Generic;

namespace Assets.Scripts.DiveLogStatistics.Common
{
    // Obtains and tabulates a statistical aggregate for each new column that may be generated. 
    public static class StatisticsRowModelFactory
    {
        public static StatisticRowModel CreateRow(List<List<DiveLog>> diveLogsByCategory,
            AggregateModel modelSelectedAggregateModel)
        {
            StatisticRowModel statisticsRowModel = new StatisticRowModel
            {
                PrimaryKey = modelSelectedAggregateModel.PropertyName + modelSelectedAggregateModel.AggregateFunctionName,
                StatisticName = modelSelectedAggregateModel.DisplayName,
            };
            var values = new List<string>();
            // The aggregator is built once per row. A bad function name therefore throws here,
            // even when there are no columns.
            var aggregator = DiveLogAggregatorFactory.GetAggregatorFrom(modelSelectedAggregateModel);

            foreach (var diveLogs in diveLogsByCategory)
            {
                string value = aggregator.Aggregate(diveLogs);
                values.Add(value);
            }
            statisticsRowModel.Cells = values;
            return statisticsRowModel;
        }
    }
}
