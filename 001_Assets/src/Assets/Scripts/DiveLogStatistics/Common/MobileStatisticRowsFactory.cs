/*
 * Builds the mobile statistics table. It follows the same path as the desktop row set, but with
 * nine rows and no "Total Dives" count. Each AggregateModel becomes one StatisticRowModel via
 * StatisticsRowModelFactory, with one cell per category column. The row order here is the order of
 * the returned list.
 */
using System.Collections.Generic;

namespace Assets.Scripts.DiveLogStatistics.Common
{
    public class MobileStatisticRowsFactory : IStatisticRowsFactory
    {
        public List<StatisticRowModel> CreateDefaultRows(CategoryModel categoryModel)
        {
            var defaultRowModels = new List<AggregateModel>();

            defaultRowModels.Add(new AggregateModel
            {
                PropertyType = "Numeric", PropertyName = "DiveLength", AggregateFunctionName = "Sum",
                DisplayName = "Total Underwater Time"
            });
            // Depths are converted to Settings.LengthUnit before Max. A later row applies Average
            // to the same property.
            defaultRowModels.Add(new AggregateModel
            {
                PropertyType = "Numeric", PropertyName = "MaxDepth", AggregateFunctionName = "Max",
                DisplayName = "Deepest Dive"
            });
            defaultRowModels.Add(new AggregateModel
            {
                PropertyType = "Numeric", PropertyName = "MaxDepth", AggregateFunctionName = "Average",
                DisplayName = "Average Max Depth"
            });
            defaultRowModels.Add(new AggregateModel
            {
                PropertyType = "Numeric", PropertyName = "DiveLength", AggregateFunctionName = "Max",
                DisplayName = "Longest Dive"
            });
            defaultRowModels.Add(new AggregateModel
            {
                PropertyType = "Numeric", PropertyName = "DiveLength", AggregateFunctionName = "Average",
                DisplayName = "Average Dive Time"
            });
            // Location and Site are each read from DiveLogDetails as strings, and the result is
            // wrapped in the value colour.
            defaultRowModels.Add(new AggregateModel
            {
                PropertyType = "String", PropertyName = "Location", AggregateFunctionName = "StringMode",
                DisplayName = "Most Visited Location"
            });
            defaultRowModels.Add(new AggregateModel
            {
                PropertyType = "String", PropertyName = "Location", AggregateFunctionName = "CountDistinct",
                DisplayName = "Unique Locations"
            });
            defaultRowModels.Add(new AggregateModel
            {
                PropertyType = "String", PropertyName = "Site", AggregateFunctionName = "StringMode",
                DisplayName = "Most Visited Site"
            });
            defaultRowModels.Add(new AggregateModel
            {
                PropertyType = "String", PropertyName = "Site", AggregateFunctionName = "CountDistinct",
                DisplayName = "Unique Sites"
            });

            var statisticRowModels = new List<StatisticRowModel>();

            // Strings that no aggregator key matches give "--" cells. A function name missing from
            // the lookup throws KeyNotFoundException.
            foreach (var aggregateModel in defaultRowModels)
            {
                statisticRowModels.Add(StatisticsRowModelFactory.CreateRow(categoryModel.DiveLogsByCategory,
                    aggregateModel));
            }

            return statisticRowModels;
        }
    }
}
