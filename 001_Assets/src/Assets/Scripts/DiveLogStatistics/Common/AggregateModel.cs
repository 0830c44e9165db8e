namespace Assets.Scripts.DiveLogStatistics.Common
{
    // A row-model is an aggregation over any number of rows with "many" property values.
    // The purpose of this class is to give parametric details to DiveLogAggregatorFactory for the type of aggregation we want. 
    public class AggregateModel
    {
        /// <summary>
        /// Any other value yields the "--" aggregator.
        /// </summary>
        public string PropertyType; // "Numeric" | "String"
        public string PropertyName; // Determines which property of the DiveLog is aggregated.
        public string DisplayName { get; set; } // Display name in the interface
        /// <summary>
        /// Must be a key of the lookup matching PropertyType, or building the aggregator throws.
        /// </summary>
        public string AggregateFunctionName;  // Determines the aggregate function.
    }
}
