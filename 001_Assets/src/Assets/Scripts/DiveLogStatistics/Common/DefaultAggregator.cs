using System.Collections.Generic;

namespace Assets.Scripts.DiveLogStatistics.Common
{
    // Displays "--" when the selected Category and AggregateFunction combination is not supported by DiveLogAggregatorFactory
    // A default indicator provides more info than just an empty cell, since it indicates there is data that we are ignoring. 
    public class DefaultAggregator : DiveLogAggregatorFactory.IDiveLogAggregator
    {
        /// <summary>
        /// Ignores its input; the same marker is shown for every column.
        /// </summary>
        public string Aggregate(List<DiveLog> diveLogs)
        {
            return "--";
        }
    }
}
