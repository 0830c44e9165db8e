/*
 * Holds the label text shown for each dive-log detail field. InputFieldData limits its Title to
 * these values through StringInList. Each member name here matches one in DiveLogDetailFieldIds,
 * so a label and its id pair up by name.
 */
namespace Assets.Scripts.UI.DiveDetails
{
    public class DiveLogDetailElementTitle
    {
        public const string None = "None";
        public const string DiveNumber = "Dive Number:";
        public const string Location = "Location:";
        public const string Site = "Site:";
        public const string Buddy = "Buddy:";
        public const string Notes = "Notes:";
        public const string AirTemperature = "Air Temperature:";
        public const string Visibility = "Visibility:";
        public const string EnvironmentNotes = "Environment Notes:";
        /// <summary>
        /// The labels mark the tank with T1 or T2 in brackets at the end, where the ids use a Tank1
        /// or Tank2 prefix.
        /// </summary>
        public const string Tank1PressureStart = "Start pressure (T1):";
        public const string Tank1PressureEnd = "End pressure (T1):";
        public const string Tank1AverageSac = "Average SAC (T1):";
        public const string Tank2PressureStart = "Start pressure (T2):";
        public const string Tank2PressureEnd = "End pressure (T2):";
        public const string Tank2AverageSac = "Average SAC (T2):";
        public const string GasNotes = "Gas Notes:";
        public const string TankSize = "Tank Size:";
        public const string Weight = "Weight:";
        public const string GearNotes = "Gear Notes:";
        public const string ProblemsNotes = "Problems Notes:";

    }
}
