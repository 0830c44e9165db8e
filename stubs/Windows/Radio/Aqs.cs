// Stand-in for the Windows device query language (AQS) as the GetDeviceSelector* calls write it:
// groups in parentheses joined by OR, each a list of "Property:=Value" joined by AND.
using System;
using System.Linq;

namespace Windows.Radio
{
    internal static class Aqs
    {
        public static string Boolean(bool value)
        {
            return "System.StructuredQueryType.Boolean#" + (value ? "True" : "False");
        }

        /// <summary>
        /// A selector for the devices of one link type whose property has the value.
        /// </summary>
        public static string Selector(bool lowEnergy, string property, string value)
        {
            var protocol = Guid.Parse(lowEnergy ? SimulatedDevice.LE_PROTOCOL_ID : SimulatedDevice.CLASSIC_PROTOCOL_ID);
            return $"System.Devices.Aep.ProtocolId:=\"{protocol:B}\" AND {property}:={value}";
        }

        /// <summary>
        /// An empty filter matches every device.
        /// </summary>
        public static bool Matches(string filter, SimulatedDevice device)
        {
            if (string.IsNullOrWhiteSpace(filter)) return true;
            return filter.Split(new[] { " OR " }, StringSplitOptions.None)
                         .Any(group => group.Trim().TrimStart('(').TrimEnd(')')
                                            .Split(new[] { " AND " }, StringSplitOptions.None)
                                            .All(condition => ConditionHolds(condition, device)));
        }

        private static bool ConditionHolds(string condition, SimulatedDevice device)
        {
            var parts = condition.Split(new[] { ":=" }, 2, StringSplitOptions.None);
            var value = device.AqsValue(parts[0].Trim());
            return value != null && parts.Length == 2 && string.Equals(value, parts[1].Trim().Trim('"'), StringComparison.OrdinalIgnoreCase);
        }
    }
}
