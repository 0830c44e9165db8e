/*
 * Turns an AggregateModel's three strings into an aggregator that can run on any list of dive
 * logs. PropertyType chooses the numeric or the string path. PropertyName chooses how a value is
 * pulled from each DiveLog. AggregateFunctionName chooses the reduction from one of two lookup
 * dictionaries. GenericAggregator then chains extraction, reduction and formatting into one
 * display string. An unknown type or property returns DefaultAggregator. A function name missing
 * from the chosen dictionary throws KeyNotFoundException when the aggregator is built, not when it
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.UI;
using Assets.Scripts.Utility;

namespace Assets.Scripts.DiveLogStatistics.Common
{
    public static class DiveLogAggregatorFactory
    {
        //Note: "Numeric" AggregateFunctionName keys must not collide the keys the StringAggregatorDictionary

        // The methods supported by DiveLogAggregatorFactory when the type of a property is numeric.
        public static Dictionary<string, Func<double[], double>> NumericAggregatorLookup =
            new Dictionary<string, Func<double[], double>>
            {
                {
                    "Max", StatisticsUtility.GetMax
                },
                {
                    "Min", StatisticsUtility.GetMin
                },
                {
                    "Average", StatisticsUtility.GetAverage
                },
                {
                    "Mode", StatisticsUtility.GetMode
                },
                {
                    "Sum", StatisticsUtility.GetSum
                }
            };

        // The methods supported by DiveLogAggregatorFactory when the type of a property is string.
        public static Dictionary<string, Func<string[], string>> StringAggregatorLookup =
            new Dictionary<string, Func<string[], string>>
            {
                {
                    "Count", StatisticsUtility.GetCount
                },
                {
                    "CountDistinct", StatisticsUtility.GetCountDistinct
                },
                {
                    "StringMode", StatisticsUtility.GetStringMode
                }
            };

        public interface IDiveLogAggregator
        {
            // Aggregates over diveLogs based on the selected column 
            // Returns a string that is displayed on the screen, can be the result of concatenation etc.
            string Aggregate(List<DiveLog> diveLogs);
        }

        /// <summary>
        /// GetAggregateProperties and GetAggregateValue are called without null checks and must
        /// both be set before Aggregate runs. FormatAggregate is optional.
        /// </summary>
        public class GenericAggregator<T> : IDiveLogAggregator
        {
            public Func<List<DiveLog>, T[]> GetAggregateProperties;
            public Func<T[], T> GetAggregateValue;
            public Func<T, string> FormatAggregate;

            public string Aggregate(List<DiveLog> diveLogs)
            {
                var aggregateProperties = GetAggregateProperties(diveLogs);
                // An empty column returns "N/A" before the reduction runs, so the reduction
                // functions never receive an empty array from here. A column is empty when it has
                // no logs, or when the SacRate filter drops every log.
                if (!aggregateProperties.Any()) return "N/A";

                var result = GetAggregateValue(aggregateProperties);
                // For string results, a null from the reduction also shows "N/A".
                if (result == null) return "N/A";

                if (FormatAggregate == null)
                    return result.ToString();
                return FormatAggregate(result);
            }
        }

        public static IDiveLogAggregator GetAggregatorFrom(AggregateModel modelSelectedAggregateModel)
        {
            // The comparison is exact, so any type other than "Numeric" or "String" falls through
            // to the "--" aggregator.
            if (modelSelectedAggregateModel.PropertyType == "Numeric")
                return GetNumericAggregatorFrom(modelSelectedAggregateModel);
            if (modelSelectedAggregateModel.PropertyType == "String")
                return GetStringAggregatorFrom(modelSelectedAggregateModel);

            return new DefaultAggregator();
        }

        private static IDiveLogAggregator GetStringAggregatorFrom(AggregateModel modelSelectedAggregateModel)
        {
            Func<List<DiveLog>, string[]> getAggregateProperties = null;

            switch (modelSelectedAggregateModel.PropertyName)
            {
                case "Location":
                    getAggregateProperties =
                        GenerateGetAggregatePropertiesFrom<string>(diveLog => diveLog.DiveLogDetails.Location.Value);
                    break;
                case "Site":
                    getAggregateProperties =
                        GenerateGetAggregatePropertiesFrom<string>(diveLog => diveLog.DiveLogDetails.Site.Value);
                    break;
                case "DiveLogDetailsId":
                    getAggregateProperties =
                        GenerateGetAggregatePropertiesFrom<string>(diveLog => diveLog.DiveLogDetails.DiveNumber.Value);
                    break;
                default:
                    return new DefaultAggregator();
            }

            return new GenericAggregator<string>
            {
                GetAggregateProperties = getAggregateProperties,
                GetAggregateValue = StringAggregatorLookup[modelSelectedAggregateModel.AggregateFunctionName],
                FormatAggregate = UIStandards.ApplyValueColour
            };
        }

        private static IDiveLogAggregator GetNumericAggregatorFrom(AggregateModel modelSelectedAggregateModel)
        {
            if (modelSelectedAggregateModel.PropertyName == "MaxDepth")
            {
                // Each depth is converted from its own log's DepthUnitSystem into
                // Settings.LengthUnit. Mixed-unit logs therefore reduce in one unit.
                var getAggregateProperties =
                    GenerateGetAggregatePropertiesFrom<double>(diveLog =>
                        UnitConverter.ConvertDepth(diveLog.DiveLogFooter.MaxDiveDepth, diveLog.DiveLogHeader.DepthUnitSystem, (int)Settings.LengthUnit));

                return new GenericAggregator<double>
                {
                    GetAggregateProperties = getAggregateProperties,
                    GetAggregateValue = NumericAggregatorLookup[modelSelectedAggregateModel.AggregateFunctionName],
                    FormatAggregate = UnitFormatter.FriendlyDepthWithUIStandardsFrom
                };
            }

            if (modelSelectedAggregateModel.PropertyName == "DiveLength")
            {
                var getAggregateProperties =
                    GenerateGetAggregatePropertiesFrom<double>(diveLog =>
                        diveLog.DiveLogFooter.DiveTimeInSeconds);

                return new GenericAggregator<double>
                {
                    GetAggregateProperties = getAggregateProperties,
                    GetAggregateValue = NumericAggregatorLookup[modelSelectedAggregateModel.AggregateFunctionName],
                    FormatAggregate = UnitFormatter.FriendlyTimeFromSecondsWithUIStandards
                };
            }

            if (modelSelectedAggregateModel.PropertyName == "SacRate")
            {
                // AverageSAC is parsed twice. The Where step keeps only values that parse and are
                // above zero, so the Select fallback of 0 is never reached. For example, "12.5",
                // "" and "0" give [12.5].
                var getAggregateProperties =
                    new Func<List<DiveLog>, double[]>(dl => dl.Where(diveLog =>
                    {
                        double sacValue;
                        return double.TryParse(diveLog.DiveLogDetails.AverageSAC.Value, out sacValue) && sacValue > 0;
                    }).Select(diveLog =>
                    {
                        double sacValue;
                        return double.TryParse(diveLog.DiveLogDetails.AverageSAC.Value, out sacValue) ? sacValue : 0;
                    }).ToArray()
                    );

                return new GenericAggregator<double>
                {
                    GetAggregateProperties = getAggregateProperties,
                    GetAggregateValue = NumericAggregatorLookup[modelSelectedAggregateModel.AggregateFunctionName],
                    FormatAggregate = sacRate => UIStandards.ApplyValueColour(string.Format("{0:0.00} ", sacRate)) + UIStandards.ApplyUnitsColour("PSI/min")
                };
            }

            // Any other numeric property name yields "--" cells.
            return new DefaultAggregator();
        }

        /// <summary>
        /// Produces exactly one value per log, in input order, with no filtering.
        /// </summary>
        private static Func<List<DiveLog>, T[]> GenerateGetAggregatePropertiesFrom<T>(
            Func<DiveLog, T> propertySelectorFunc)
        {
            return (diveLogs => diveLogs.Select(propertySelectorFunc).ToArray());
        }
    }
}
