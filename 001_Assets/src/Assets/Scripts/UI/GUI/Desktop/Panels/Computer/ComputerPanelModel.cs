/*
 * Carries the values the computer panel shows for one dive; ComputerPanelController fills it and
 * ComputerPanelView reads it.
 */
using System;

namespace Assets.Scripts.UI.GUI.Desktop.Panels.Computer
{
    public class ComputerPanelModel
    {
        public string ComputerModelName;
        /// <summary>
        /// The view prints this in hexadecimal, and FirmwareVersion likewise.
        /// </summary>
        public long SerialNumber;
        public int FirmwareVersion;
        public UInt32 DbVersion;
        public int Logversion;
        public string BatteryType;
        public float BatteryStartVolts;
        public float BatteryEndVolts;
        public int TimezoneOffsetMinutes;
        public bool DaylightSavings;
        public int EndSurfaceGf;
        public long DiveID;
        /// <summary>
        /// The value 7 switches the view to its shorter layout, which has no deco, conservatism or
        /// CNS rows.
        /// </summary>
        public int DiveMode;
        public string DiveModeName;
        public float SampleRateMs;
        public string Salinity;
        public int DecoModel;
        public int CNSStartPercent;
        public int CNSEndPercent;
        public string Conservatism;
        public int SurfacePressure;
        public string RecordedDepthUnits;
        /// <summary>
        /// Holds "--" instead of a name when the log or database version is below the threshold;
        /// Language does the same.
        /// </summary>
        public string Oem;
        public string Language;
    }
}
