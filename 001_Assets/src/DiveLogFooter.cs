/*
 * Holds one dive's summary values and settings as a plain data object of public fields and
 * auto-properties, serialized through Json.NET. It has no methods. Its constants give numeric
 * codes and display names for the dive mode and the temperature unit. Other code fills and reads
 * every remaining member. Several members are marked Obsolete with messages that point to the
 * matching value on the header or the dive log, so new code should read those instead.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;
using Assets.Scripts.Cloud.JSON;

public class DiveLogFooter
{
    //mode of the rebreather
    public const int MODE_CC_BO = 0;
    /// <summary>
    /// These codes match DiveLogHeader's MODE_* values for 0–6, but this class has no constant for
    /// the freedive mode 7 that the header defines, so a footer mode can't be named as freedive
    /// from these constants alone.
    /// </summary>
    public const int MODE_OC_TEC = 1;
    public const int MODE_GUAGE = 2;
    public const int MODE_PPO2_DISPLAY = 3;
    public const int MODE_SC_BO = 4;
    public const int MODE_CC_BO_2 = 5;
    public const int MODE_OC_REC = 6;

    /// <summary>
    /// These share their values with DiveLogHeader.TEMP_UNITS_CELSIUS and TEMP_UNITS_FAHRENHEIT.
    /// Codes 0 and 1 have no constant here.
    /// </summary>
    public const int TEMP_CELSIUS = 2;
    public const int TEMP_FAHRENHEIT = 3;

    //descent speed when DiveAlertSetting limit was triggered
    public float MaxDescentMbarPerMinute { get; set; }

    //average dive speed during descent
    public float AverageDescentMbarPerMinute { get; set; }

    //ascent speed when DiveAlertSetting limit was triggered
    public float MaxAscentMbarPerMinute { get; set; }

    //average dive speed during ascent
    public float AverageAscentMbarPerMinute { get; set; }

    /// <summary>
    /// These are display names paired with the mode codes above. This set gives mode 5 its own
    /// "CC/BO 2" label, while DiveLogHeader.GetModeName shows both closed-circuit modes as "CC/BO",
    /// so the two classes can label the same dive differently.
    /// </summary>
    public const string MODE_NAME_CC_BO = "CC/BO";
    public const string MODE_NAME_OC_TEC = "OC Tec";
    public const string MODE_NAME_GUAGE = "Gauge";
    public const string MODE_NAME_PPO2_DISPLAY = "PPO2 Display";
    public const string MODE_NAME_SC_BO = "SC/BO";
    public const string MODE_NAME_CC_BO_2 = "CC/BO 2";
    public const string MODE_NAME_OC_REC = "OC Rec";

    public const string TEMP_NAME_CELSIUS = "Celsius";
    public const string TEMP_NAME_FAHRENHEIT = "Fahrenheit";

    /// <summary>
    /// Json.NET still reads and writes this member despite the attribute, so stored values keep
    /// round-tripping even though they shouldn't be relied on.
    /// </summary>
    [Obsolete("This number is not to be trusted. Use the header's Dive number instead.")]
    public int DiveNumber;
    public float MaxDiveDepth;
    public int DiveTimeInSeconds;
    public float InternalBatteryVoltage;
    public int CnsPercent;
    public UInt32 Timestamp;
    public bool O2Sensor1Status;
    public bool O2Sensor2Status;
    public bool O2Sensor3Status;
    public double LowPPO2Setpoint;
    public double HighPPO2Setpoint;
    public int OcGas0O2Percent;
    public int OcGas1O2Percent;
    public int OcGas2O2Percent;
    public int OcGas3O2Percent;
    public int OcGas4O2Percent;
    public int OcGas0HePercent;
    public int OcGas1HePercent;
    public int OcGas2HePercent;
    public int OcGas3HePercent;
    public int OcGas4HePercent;
    public int CcGas0O2Percent;
    public int CcGas1O2Percent;
    public int CcGas2O2Percent;
    public int CcGas3O2Percent;
    public int CcGas4O2Percent;
    public int CcGas0HePercent;
    public int CcGas1HePercent;
    public int CcGas2HePercent;
    public int CcGas3HePercent;
    public int CcGas4HePercent;
    public int SwitchUpSetting;
    public int SwitchUpDepth;
    public int SwitchDownSetting;
    public int SwitchDownDepth;
    public int O2SensorMode;
    public int SurfacePressure;
    public int SurfaceTime;
    public int CurrentEventLogNumber;

    [Obsolete("AverageDiveDepth in DiveLogFooter is deprecated, please use AverageDiveDepth in DiveLog instead.")]
    public int AverageDiveDepth;
    public int DecoModel;

    [Obsolete("Not recorded into db properly most of the time. Use Header version instead.")]
    public int VpmbConservatism;
    public bool SolenoidDepthCompensation;
    public double OcMinimumPPO2;
    public double OcMaximumPPO2;
    public double OcDecoPPO2;
    public double CcMinimumPPO2;
    public double CcMaximumPPO2;
    public int SensorDisplay;
    public bool DecoViolatedDisplayed;
    public int LastStopDepth;
    public int EndDiveDelay;
    public int ClockFormat;
    public int TitleColor;
    public bool ShowOCOnlyPPO2;
    public int Salinity;
    public int Gfs;
    public bool Sensor1Calibrated;
    public bool Sensor2Calibrated;
    public bool Sensor3Calibrated;
    public int Sensor1CalibrationValue;
    public int Sensor2CalibrationValue;
    public int Sensor3CalibrationValue;
    public double Sensor1ADCOffset;
    public double Sensor2ADCOffset;
    public double Sensor3ADCOffset;
    public int GradientFactorLow;
    public int GradientFactorHigh;
    public int Co2TempEnabled;
    public int Co2TempWarmupFlags;
    public int Co2TempReadyFlags;
    public int Co2TempScrubberState;
    public int Co2TempCurrentRct;
    public int Co2TempCurrentRst;
    public int Co2TempMinimumRct;
    public int Co2TempMinimumRctDiveMinutes;
    public int Co2TempMinimumRst;
    public int Co2TempMinimumRstDiveMinutes;
    public int O2DecoMode;
    public int Co2TempGender;
    public int Co2TempWeight;
    public bool BatteryGuageAvailable;
    public int BatteryPercentage;
    public int BatteryType;
    public int BatterySetting;
    public int BatteryWarningLevel;
    public int BatteryCriticalLevel;
    public int HSI_Trim_Location;

    [Obsolete("Only read from diveLog.GetLogVersion()", false)]
    public int LogVersion;

    [Obsolete("Use header version")]
    [DefaultValue("")]
    [JsonConverter(typeof(StripEmptyStringJsonConverter))]
    public string FirmwareVersion;

    public float InternalBatteryVoltage_d100;

    /// <summary>
    /// Mode is expected to hold one of the MODE_* codes declared at the top of this class, though
    /// nothing here checks the value.
    /// </summary>
    public int Mode;
    public int GasState;
    public int AI_Mode;
    public int GTR_Mode;
    public int AI_Unit;
    /// <summary>
    /// DefaultValue("") marks an empty string as the default for Json.NET's default-value handling.
    /// The attached converter handles empty serial numbers when the object is read or written.
    /// </summary>
    [DefaultValue("")]
    [JsonConverter(typeof(StripEmptyStringJsonConverter))]
    public string AI_T1_SerialNumber;
    public int AI_T1_TankSize;
    public int AI_T1_MaxPressure;
    public int AI_T1_ReservePressure;
    [DefaultValue("")]
    [JsonConverter(typeof(StripEmptyStringJsonConverter))]
    public string AI_T2_SerialNumber;
    public int AI_T2_TankSize;
    public int AI_T2_MaxPressure;
    public int AI_T2_ReservePressure;
    public int TempUnitSystem;

    /// <summary>
    /// Json.NET serializes public auto-properties and public fields alike, so these members take
    /// part in reading and writing just like the fields above.
    /// </summary>
    public int Oem { get; set; }
    public int Language { get; set; }
    public int OCRecSubMode { get; set; }
    public int TotalOnTimeInSeconds { get; set; }
    public int DepthAlertEnabled { get; set; }
    public float DepthAlertValue { get; set; }
    public int TimeAlertEnabled { get; set; }
    public int TimeAlertValueInMinutes { get; set; }
    public int LowNdlAlertEnabled { get; set; }
    public int LowNdlAlertValueInMinutes { get; set; }
    public int TotalStackTimeInSeconds { get; set; }
    public int RemainingStackTimeInSeconds { get; set; }

    /// <summary>
    /// All six error lists are created empty with each new instance, so a freshly constructed
    /// footer has no flags or acknowledgements until code adds them.
    /// </summary>
    public List<bool> ErrorFlags0 = new List<bool>();   // mirrors ERR_UNDEFINED - ERR_MAX_TIME_REACHED for flagging error events
    public List<bool> ErrorFlags1 = new List<bool>();   // mirrors ERR_UNDEFINED - ERR_MAX_TIME_REACHED for flagging error events
    public List<bool> ErrorFlags2 = new List<bool>();   // mirrors ERR_UNDEFINED - ERR_MAX_TIME_REACHED for flagging error events

    public List<bool> ErrorAcks0 = new List<bool>();    // mostly just for info if it's done while diving
    public List<bool> ErrorAcks1 = new List<bool>();
    public List<bool> ErrorAcks2 = new List<bool>();
}
