/*
 * Maps each detail field id to a selector that reaches into a dive log's details for the XML node
 * that field edits. The table is built once, when the class is first used. GetXmlNodeAction looks
 * up an id and returns the selector, and the caller then applies it to a particular DiveLog. Most
 * ids name the node of the same name, but ProblemsNotes reads the IssueNotes node.
 */
using System;
using System.Collections.Generic;

namespace Assets.Scripts.UI.DiveDetails
{
    /// <summary>
    /// Which detail node of a dive log each field of DiveLogDetailFieldIds edits.
    /// </summary>
    public static class DiveDetailsXmlNodeAction
    {
        /// <summary>
        /// Each lambda reads log.DiveLogDetails only when it is called, so a selector holds no log
        /// and can be reused across logs. Keys match ordinally and case-sensitively. A duplicate id
        /// here would make Add throw while the class initializes, and the type would then be
        /// unusable.
        /// </summary>
        private static readonly Dictionary<string, Func<DiveLog, XMLNode>> XmlNodeActions = new Dictionary<string, Func<DiveLog, XMLNode>>
        {
            { DiveLogDetailFieldIds.DiveNumber, log => log.DiveLogDetails.DiveNumber },
            { DiveLogDetailFieldIds.Location, log => log.DiveLogDetails.Location },
            { DiveLogDetailFieldIds.Site, log => log.DiveLogDetails.Site },
            { DiveLogDetailFieldIds.Buddy, log => log.DiveLogDetails.Buddy },
            { DiveLogDetailFieldIds.Notes, log => log.DiveLogDetails.Notes },
            { DiveLogDetailFieldIds.AirTemperature, log => log.DiveLogDetails.AirTemperature },
            { DiveLogDetailFieldIds.Visibility, log => log.DiveLogDetails.Visibility },
            { DiveLogDetailFieldIds.EnvironmentNotes, log => log.DiveLogDetails.EnvironmentNotes },
            { DiveLogDetailFieldIds.Tank1PressureStart, log => log.DiveLogDetails.Tank1PressureStart },
            { DiveLogDetailFieldIds.Tank1PressureEnd, log => log.DiveLogDetails.Tank1PressureEnd },
            { DiveLogDetailFieldIds.Tank2PressureStart, log => log.DiveLogDetails.Tank2PressureStart },
            { DiveLogDetailFieldIds.Tank2PressureEnd, log => log.DiveLogDetails.Tank2PressureEnd },
            { DiveLogDetailFieldIds.GasNotes, log => log.DiveLogDetails.GasNotes },
            { DiveLogDetailFieldIds.TankSize, log => log.DiveLogDetails.TankSize },
            { DiveLogDetailFieldIds.Weight, log => log.DiveLogDetails.Weight },
            { DiveLogDetailFieldIds.GearNotes, log => log.DiveLogDetails.GearNotes },
            { DiveLogDetailFieldIds.ProblemsNotes, log => log.DiveLogDetails.IssueNotes }
        };

        /// <summary>
        /// The node selector of the field, or null for a field with no node of its own (None and
        /// the computed SAC rates).
        /// </summary>
        public static Func<DiveLog, XMLNode> GetXmlNodeAction(string fieldId)
        {
            Func<DiveLog, XMLNode> action;
            // The null check matters because TryGetValue throws on a null key, so a null id now
            // returns null just like an unknown one. For example,
            // GetXmlNodeAction(DiveLogDetailFieldIds.Site)(log) yields log.DiveLogDetails.Site.
            return fieldId != null && XmlNodeActions.TryGetValue(fieldId, out action) ? action : null;
        }
    }
}
