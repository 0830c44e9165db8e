/*
 * Holds the identifier strings for dive-log detail fields, and InputFieldData limits its FieldName
 * to these values through StringInList. Each value is the matching label in
 * DiveLogDetailElementTitle without its spaces and colon.
 */
namespace Assets.Scripts.UI.DiveDetails
{
    public class DiveLogDetailFieldIds
    {
        public const string None = "None";
        public const string DiveNumber = "DiveNumber";
        public const string Location = "Location";
        public const string Site = "Site";
        public const string Buddy = "Buddy";
        public const string Notes = "Notes";
        public const string AirTemperature = "AirTemperature";
        public const string Visibility = "Visibility";
        public const string EnvironmentNotes = "EnvironmentNotes";
        public const string Tank1PressureStart = "Tank1PressureStart";
        public const string Tank1PressureEnd = "Tank1PressureEnd";
        /// <summary>
        /// The stored value spells SAC in capitals even though the member is named Sac, so any code
        /// that matches the string must use the value as written.
        /// </summary>
        public const string Tank1AverageSac = "Tank1AverageSAC";
        public const string Tank2PressureStart = "Tank2PressureStart";
        public const string Tank2PressureEnd = "Tank2PressureEnd";
        public const string Tank2AverageSac = "Tank2AverageSAC";
        public const string GasNotes = "GasNotes";
        public const string TankSize = "TankSize";
        public const string Weight = "Weight";
        public const string GearNotes = "GearNotes";
        public const string ProblemsNotes = "ProblemsNotes";
    }
}
