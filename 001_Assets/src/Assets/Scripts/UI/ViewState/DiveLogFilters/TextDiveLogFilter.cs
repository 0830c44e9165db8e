/*
 * Turns a typed filter into one predicate over dives. FilterTextParser.Parse gives a ParseNode
 * tree, and Build walks it once, in the constructor, into nested closures. GetFilter hands back
 * that same predicate on each call. Logic nodes combine the predicates built from their children,
 * comparisons look the property up first among the text properties and then among the number
 * properties, and plain words search a fixed set of text fields.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Assets.Scripts.UI.ViewState.DiveLogFilterParser;
using Assets.Scripts.Utility;

namespace Assets.Scripts.UI.ViewState.DiveLogFilters
{
    /// <summary>
    /// The dive list filter typed by the user (syntax in FilterTextParser). A plain word matches a
    /// dive whose site, location, buddy, notes, dive number or computer (serial number, name or
    /// model) contains it, ignoring case. <c>property op value</c> compares one property:
    /// text properties site, location, buddy, notes, computer, mode take = and != (whole value,
    /// ignoring case) and : (contains); number properties number, depth (in the user's length
    /// unit, to one decimal), time (minutes), year and date (yyyy-MM-dd) take = != &lt; &lt;= &gt; &gt;= (: as =).
    /// </summary>
    public class TextDiveLogFilter : IDiveLogFilter
    {
        /// <summary>
        /// Each text property yields several strings, and a comparison holds if any one of them
        /// does, so "computer" tests the serial number, the friendly name and the product name
        /// together; missing details give null entries.
        /// </summary>
        private static readonly Dictionary<string, Func<DiveLog, IEnumerable<string>>> TextProperties = new Dictionary<string, Func<DiveLog, IEnumerable<string>>>
        {
            { "site", log => new[] { log.DiveLogDetails?.Site?.Value } },
            { "location", log => new[] { log.DiveLogDetails?.Location?.Value } },
            { "buddy", log => new[] { log.DiveLogDetails?.Buddy?.Value } },
            { "notes", log => new[] { log.DiveLogDetails?.Notes?.Value } },
            { "computer", ComputerTexts },
            { "mode", log => new[] { DiveLogHeader.GetModeName(log.DiveLogHeader.Mode, log.DiveLogHeader.OCRecSubMode, log.GetLogVersion()) } }
        };

        /// <summary>
        /// Each number property reduces a dive to one double so that every operator compares the
        /// same way. A dive number that does not parse counts as 0, time is fractional minutes
        /// (1530 seconds gives 25.5), and date drops the time of day so a dive matches its own day.
        /// </summary>
        private static readonly Dictionary<string, Func<DiveLog, double>> NumberProperties = new Dictionary<string, Func<DiveLog, double>>
        {
            { "number", log => double.TryParse(log.GetDiveNumber(), NumberStyles.Float, CultureInfo.InvariantCulture, out var number) ? number : 0 },
            { "depth", log => Math.Round(UnitConverter.ConvertDepth(log.DiveLogFooter.MaxDiveDepth, log.DiveLogHeader.DepthUnitSystem, (int)Settings.LengthUnit), 1) },
            { "time", log => log.DiveLogFooter.DiveTimeInSeconds / 60.0 },
            { "year", log => log.DiveLogDetails.DiveDate.Year },
            { "date", log => log.DiveLogDetails.DiveDate.Date.ToOADate() }
        };

        private readonly Func<DiveLog, bool> _filter;

        /// <summary>
        /// Throws DiveLogFilterParseException for text that breaks the syntax, names an unknown
        /// property, or gives a property a value or operator it cannot take.
        /// </summary>
        public TextDiveLogFilter(string text)
        {
            // Parsing and building happen here once, so bad text fails at construction rather than
            // while the list filters.
            _filter = Build(FilterTextParser.Parse(text));
        }

        public Func<DiveLog, bool> GetFilter()
        {
            return _filter;
        }

        /// <summary>
        /// Matches dives whose text fields contain the text, ignoring case.
        /// </summary>
        public static Func<DiveLog, bool> MatchesText(string text)
        {
            // Null fields are skipped; the text is matched as given, with no trimming.
            return log => SearchedTexts(log).Any(field => field != null && field.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        private static IEnumerable<string> SearchedTexts(DiveLog log)
        {
            var details = log.DiveLogDetails;
            // The dive number is searched as text, so the word 12 also matches dive 112.
            return new[] { details?.Site?.Value, details?.Location?.Value, details?.Buddy?.Value, details?.Notes?.Value, log.GetDiveNumber() }
                .Concat(ComputerTexts(log));
        }

        private static IEnumerable<string> ComputerTexts(DiveLog log)
        {
            var computer = log.DiveComputer;
            // The product name comes from the final log when there is one, else it is null.
            return new[] { computer.SerialNumber, computer.FriendlyName, log.FinalLog?.ProductName };
        }

        private static Func<DiveLog, bool> Build(ParseNode node)
        {
            switch (node.Type)
            {
                case ParseNodeType.Expression:
                    // Brackets only group, so the single child is built as it is.
                    return Build(node.Children[0]);
                case ParseNodeType.Logic:
                    // NOT uses only its first child, while AND and OR use two.
                    var left = Build(node.Children[0]);
                    if (node.Text == "NOT")
                    {
                        return log => !left(log);
                    }

                    var right = Build(node.Children[1]);
                    if (node.Text == "OR")
                    {
                        return log => left(log) || right(log);
                    }

                    // Any Logic text other than NOT or OR is built as AND.
                    return log => left(log) && right(log);
                case ParseNodeType.Comparison:
                    // Children[0] holds the property name and Children[1] the value.
                    return BuildComparison(node.Text, node.Children[0].Text, node.Children[1].Text);
                default:
                    // Value nodes and any other type become a plain word search.
                    return MatchesText(node.Text);
            }
        }

        private static Func<DiveLog, bool> BuildComparison(string op, string property, string value)
        {
            // Text properties are looked up first. The dictionaries use the default case-sensitive
            // comparer, so "Site" is reported as an unknown property.
            if (TextProperties.TryGetValue(property, out var text))
            {
                switch (op)
                {
                    case ":":
                        return log => text(log).Any(field => (field ?? string.Empty).IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0);
                    case "=":
                        return log => text(log).Any(field => string.Equals(field ?? string.Empty, value, StringComparison.OrdinalIgnoreCase));
                    case "!=":
                        // A missing field counts as empty, so site!=x matches dives with no site.
                        return log => !text(log).Any(field => string.Equals(field ?? string.Empty, value, StringComparison.OrdinalIgnoreCase));
                    default:
                        // Ordering operators such as < have no meaning for text and are rejected.
                        throw new DiveLogFilterParseException("'" + op + "' does not apply to the text property " + property);
                }
            }

            if (!NumberProperties.TryGetValue(property, out var number))
            {
                throw new DiveLogFilterParseException("Unknown property '" + property + "'");
            }

            double target;
            // The date must be exactly yyyy-MM-dd and is turned into the same OA-date scale that
            // the date property uses.
            if (property == "date")
            {
                if (!DateTime.TryParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
                {
                    throw new DiveLogFilterParseException("'" + value + "' is not a date (yyyy-MM-dd)");
                }

                target = date.ToOADate();
            }
            else if (!double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out target))
            {
                throw new DiveLogFilterParseException("'" + value + "' is not a number");
            }

            // The target is parsed once and captured by the returned closure.
            switch (op)
            {
                case "<":
                    return log => number(log) < target;
                case "<=":
                    return log => number(log) <= target;
                case ">":
                    return log => number(log) > target;
                case ">=":
                    return log => number(log) >= target;
                case "!=":
                    return log => number(log) != target;
                default:
                    // = and : both end here with exact double equality, which is why depth is
                    // rounded to one decimal: depth=31.5 matches a stored 31.46.
                    return log => number(log) == target;
            }
        }
    }
}
