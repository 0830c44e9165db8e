using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Persistence.LocalCache;
using Assets.Scripts.UI.DiveDetails;

namespace Assets.Scripts.Autocomplete.Controller
{
    /// <summary>
    /// Suggests the values a detail field already holds in the cached dives, so a site, location
    /// or buddy typed once can be picked again.
    /// </summary>
    public abstract class AutoCompleteController
    {
        public const string AUTOCOMPLETE_FIELD_LOCATION = DiveLogDetailFieldIds.Location;
        public const string AUTOCOMPLETE_FIELD_SITE = DiveLogDetailFieldIds.Site;
        public const string AUTOCOMPLETE_FIELD_BUDDY = DiveLogDetailFieldIds.Buddy;
        public const string AUTOCOMPLETE_FIELD_VISIBILITY = DiveLogDetailFieldIds.Visibility;
        public const string AUTOCOMPLETE_FIELD_TANK_SIZE = DiveLogDetailFieldIds.TankSize;
        public const string AUTOCOMPLETE_FIELD_WEIGHT = DiveLogDetailFieldIds.Weight;

        private static readonly string[] AutoCompleteFields =
        {
            AUTOCOMPLETE_FIELD_LOCATION, AUTOCOMPLETE_FIELD_SITE, AUTOCOMPLETE_FIELD_BUDDY,
            AUTOCOMPLETE_FIELD_VISIBILITY, AUTOCOMPLETE_FIELD_TANK_SIZE, AUTOCOMPLETE_FIELD_WEIGHT
        };

        private readonly ILocalCache _localCache;

        protected AutoCompleteController(ILocalCache localCache)
        {
            _localCache = localCache;
        }

        /// <summary>
        /// The distinct non-blank values of the field across the cached dives that start with
        /// typedText (case ignored), the most used first, without typedText itself: with "Reef",
        /// "Reef" and "Red Sea" stored, "re" gives "Reef", "Red Sea". Fields other than the
        /// AUTOCOMPLETE_FIELD_ ones get none.
        /// </summary>
        public List<string> GetSuggestions(string fieldId, string typedText)
        {
            if (!AutoCompleteFields.Contains(fieldId))
            {
                return new List<string>();
            }

            var getXmlNode = DiveDetailsXmlNodeAction.GetXmlNodeAction(fieldId);

            var typed = (typedText ?? "").Trim();
            return _localCache.GetDiveLogList()
                .Select(log => getXmlNode(log)?.Value?.Trim())
                .Where(value => !string.IsNullOrEmpty(value)
                                && value.StartsWith(typed, StringComparison.OrdinalIgnoreCase)
                                && !value.Equals(typed, StringComparison.OrdinalIgnoreCase))
                .GroupBy(value => value)
                .OrderByDescending(group => group.Count())
                .ThenBy(group => group.Key, StringComparer.OrdinalIgnoreCase)
                .Select(group => group.Key)
                .ToList();
        }
    }
}
