/*
 * Holds one dive log's header, meaning its recorded settings, gas tables, sensor and battery data,
 * alerts and air-integration tanks, together with the numeric codes that give those values
 * meaning. The static helpers turn codes into display names. GetModeName hands OC Rec dives to
 * ConcatOcRecFullName, which needs the log version to decide whether the submode can be shown. A
 * circuit mode taken from a dive-log record must first go through HeaderModeFromDiveLogRecordMode
 * to become a header code. The instance helpers read only this object's own fields to label
 * salinity and battery type and to test which gas slots and air-integration tanks are in use.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;
using Assets.Scripts.Cloud.JSON;

public class DiveLogHeader
{
    //mode of the rebreather
    public const int MODE_CC_BO_1 = 0;
    /// <summary>
    /// GetModeName switches on codes 0–7. MODE_UNKNOWN (-1) is what HeaderModeFromDiveLogRecordMode
    /// returns for an unrecognised circuit mode, and it has no name, so it prints as "No Mode
    /// Specified".
    /// </summary>
    public const int MODE_OC_TEC = 1;
    public const int MODE_GUAGE = 2;
    public const int MODE_PPO2_DISPLAY = 3;
    public const int MODE_SC_BO = 4;
    public const int MODE_CC_BO_2 = 5;
    public const int MODE_OC_REC = 6;
    public const int MODE_FREEDIVE = 7;
    public const int MODE_UNKNOWN = -1;

    /// <summary>
    /// ConcatOcRecFullName turns these submodes into names only when the log version is at least
    /// MINIMUM_LOG_VERSION_TO_SUPPORT_OC_REC_SUBTYPE (12).
    /// </summary>
    public const int OC_REC_SUBMODE_GAS_NX = 0;
    public const int OC_REC_SUBMODE_AIR = 1;
    public const int OC_REC_SUBMODE_NITROX = 2;

    /// <summary>
    /// CELCIUS and FAHRENHEIT take their values from constants declared further down, which C#
    /// allows because constant declaration order within a class doesn't matter; this gives CELCIUS
    /// = 2 and FAHRENHEIT = 3. Codes 0, 1 and 5 have their own members, and 4 has none.
    /// </summary>
    public enum TemperatureUnits
    {
        UNSUPPORTED = 0,
        ALSO_UNSUPPORTED = 1,
        CELCIUS = TEMP_UNITS_CELSIUS,
        FAHRENHEIT = TEMP_UNITS_FAHRENHEIT,

        RIGHT_OUT = 5
    };

    public const int TEMP_UNITS_CELSIUS = 2;
    public const int TEMP_UNITS_FAHRENHEIT = 3;

    /// <summary>
    /// DepthUnitsAreMetric is the only member here that tests these codes, and it checks for metric
    /// only.
    /// </summary>
    public const int DEPTH_UNITS_METRIC = 0;
    public const int DEPTH_UNITS_IMPERIAL = 1;
    public const int DEPTH_UNITS_MILLIBARS = 2;

    /// <summary>
    /// There is no separate name for MODE_CC_BO_2; GetModeName reuses MODE_NAME_CC_BO for both
    /// closed-circuit modes.
    /// </summary>
    public const string MODE_NAME_CC_BO = "CC/BO";
    public const string MODE_NAME_OC_TEC = "OC Tec";
    public const string MODE_NAME_GUAGE = "Gauge";
    public const string MODE_NAME_PPO2_DISPLAY = "PPO2 Display";
    public const string MODE_NAME_SC_BO = "SC/BO";
    public const string MODE_NAME_OC_REC = "OC Rec";
    public const string MODE_NAME_FREEDIVE = "Free Dive";

    public const string OC_REC_SUBMODE_NAME_GAS_NX = "3 Gas Nx";
    public const string OC_REC_SUBMODE_NAME_AIR = "Air";
    public const string OC_REC_SUBMODE_NAME_NITROX = "Nitrox";

    public const string TEMP_NAME_CELSIUS = "Celsius";
    public const string TEMP_NAME_FAHRENHEIT = "Fahrenheit";

    public const int DECO_MODEL_GF = 0;
    public const int DECO_MODEL_VPMB = 1;
    public const int DECO_MODEL_VPMB_GFS = 2;

    /// <summary>
    /// Of these thresholds, the methods in this class read only
    /// MINIMUM_LOG_VERSION_TO_SUPPORT_OC_REC_SUBTYPE, inside ConcatOcRecFullName.
    /// </summary>
    public const int MINIMUM_DB_TO_SUPPORT_LANGUAGE = 6;
    public const int MINIMUM_DB_TO_SUPPORT_OEM = 6;
    public const int MINIMUM_LOG_VERSION_TO_SUPPORT_LANGUAGE = 10;
    public const int MINIMUM_LOG_VERSION_TO_SUPPORT_OEM = 10;
    public const int MINIMUM_LOG_VERSION_TO_SUPPORT_OC_REC_SUBTYPE = 12;

    public const int LANG_ENGLISH = 0;
    public const int LANG_CHINESE = 1;
    public const int LANG_JAPANESE = 2;
    public const int LANG_KOREAN = 3;
    public const int LANG_RUSSIAN = 4;
    public const int LANG_FRENCH = 5;
    public const int LANG_GERMAN = 6;
    public const int LANG_SPANISH = 7;
    public const int LANG_ITALIAN = 8;
    public const int LANG_TRADITIONAL_CHINESE = 9;
    public const int LANG_PORTUGUESE = 10;
    public const int LANG_POLISH = 11;

    /// <summary>
    /// The OEM codes aren't contiguous: 8 and 15 have no constant, and 16 is listed out of order,
    /// so code can't treat them as a dense range or index an array by them.
    /// </summary>
    public const int OEM_SRI = 0;
    public const int OEM_TITAN = 1;
    public const int OEM_ISC = 2;
    public const int OEM_AURORA = 3;
    public const int OEM_REVO = 4;
    public const int OEM_JJ = 5;
    public const int OEM_NARKED = 6;
    public const int OEM_KISS = 7;
    public const int OEM_SELDEVIK = 9;
    public const int OEM_VELRIZO = 16;
    public const int OEM_TELVEDEX = 10;
    public const int OEM_DIVE_RITE = 11;
    public const int OEM_HALCYON = 12;
    public const int OEM_TORTEVO = 13;
    public const int OEM_TRITON = 14;


    /// <summary>
    /// AI Mode for basic information from DiveLog
    /// </summary>
    public const int AI_MODE_NOT_USED = 0;
    /// <summary>
    /// AITanksInUse counts every AI_Mode above AI_MODE_NOT_USED as in use, including
    /// AI_MODE_HIGH_PRESSURE_VALUE (4).
    /// </summary>
    public const int AI_MODE_T1 = 1;
    public const int AI_MODE_T2 = 2;
    public const int AI_MODE_T1_AND_T2 = 3;
    public const int AI_MODE_HIGH_PRESSURE_VALUE = 4;

    public int ProductVersion;
    public int DiveNumber;
    public int GradientFactorLow;
    public int GradientFactorHigh;
    public int SurfaceTime;
    public int DepthUnitSystem;
    public int TempUnitSystem;
    public int DiveSampleUnitSystem;
    public float InternalBatteryVoltage;
    public float InternalBatteryVoltage_d100;
    public int CnsPercent;
    public UInt32 Timestamp;
    public bool O2Sensor1Status;
    public bool O2Sensor2Status;
    public bool O2Sensor3Status;
    public double LowPPO2Setpoint;
    public double HighPPO2Setpoint;
    public UInt32 FirmwareVersion;
    public int DiveAutoIncValue;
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
    public int CurrentEventLogNumber;

    public int DecoModel;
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

    [Obsolete("Only read from diveLog.GetLogVersion", false)]
    public int LogVersion;

    /// <summary>
    /// These battery codes are private and are read only by GetBatteryType. Code 0, and any value
    /// not listed, fall through to "N/A".
    /// </summary>
    private const int Battery_Type_Alkaline = 1;
    private const int Battery_Type_Lithium = 2;
    private const int Battery_Type_NiMH = 3;
    private const int Battery_Type_Saft = 4;
    private const int Battery_Type_Li_Ion = 5;

    private const string Battery_Type_Name_Alkaline = "Alkaline";
    private const string Battery_Type_Name_Lithium = "Lithium";
    private const string Battery_Type_Name_NiMH = "NiMH";
    private const string Battery_Type_Name_Saft = "Saft";
    private const string Battery_Type_Name_Li_Ion = "Li-Ion";

    public int Mode;
    public int DisplayMode; //Replaces FreediveUI
    public int GasState;
    public int AI_Mode;
    public int GTR_Mode;
    public int AI_Unit;
    /// <summary>
    /// DefaultValue("") marks an empty serial number as the default for Json.NET's default-value
    /// handling, and the converter processes the string when it is read or written.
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
    public int SampleRateMs;
    public int OCRecSubMode;

    /// <summary>
    /// Json.NET serializes these auto-properties just like the public fields above.
    /// </summary>
    public long ComputerSerialNumber { get; set; }
    public int TimeZoneOffsetInMinutes { get; set; }
    public bool DayLightSavings { get; set; }
    public int Oem { get; set; }
    public int Language { get; set; }

    public int TotalStackTimeInSeconds { get; set; }
    public int RemainingStackTimeInSeconds { get; set; }
    public int TotalOnTimeInSeconds { get; set; }
    public int DepthAlertEnabled { get; set; }
    public float DepthAlertValue { get; set; }
    public int TimeAlertEnabled { get; set; }
    public int TimeAlertValueInMinutes { get; set; }
    public int LowNdlAlertEnabled { get; set; }
    public int LowNdlAlertValueInMinutes { get; set; }

    /// <summary>
    /// The result is true only for DEPTH_UNITS_METRIC (0). False can mean imperial (1), millibars
    /// (2) or any unlisted code, so a false result doesn't prove imperial units.
    /// </summary>
    public bool DepthUnitsAreMetric()
    {
        return DepthUnitSystem == DEPTH_UNITS_METRIC;
    }

    /// <summary>
    /// The method is static and depends only on its arguments. For example, mode 6 with submode 1
    /// and log version 12 returns "Air", while the same mode with log version 11 returns "OC Rec".
    /// Modes 0 and 5 both return "CC/BO".
    /// </summary>
    public static string GetModeName(int mode, int ocRecSubmode, int logVersion)
    {
        switch (mode)
        {
            case MODE_CC_BO_1:
                return MODE_NAME_CC_BO;
            case MODE_OC_TEC:
                return MODE_NAME_OC_TEC;
            case MODE_GUAGE:
                return MODE_NAME_GUAGE;
            case MODE_PPO2_DISPLAY:
                return MODE_NAME_PPO2_DISPLAY;
            case MODE_SC_BO:
                return MODE_NAME_SC_BO;
            case MODE_CC_BO_2:
                return MODE_NAME_CC_BO;
            case MODE_OC_REC:
                return ConcatOcRecFullName(ocRecSubmode, logVersion);
            case MODE_FREEDIVE:
                return MODE_NAME_FREEDIVE;
        }

        // This is reached for MODE_UNKNOWN (-1) and for any code outside 0–7.
        return "No Mode Specified";
    }

    /// <summary>
    /// Logs older than version 12 may not carry a meaningful submode, so they get the generic "OC
    /// Rec" name whatever ocRecSubmode holds. Newer logs also fall back to that name when the
    /// submode is unrecognised, so the method always returns a name.
    /// </summary>
    private static string ConcatOcRecFullName(int ocRecSubmode, int logVersion)
    {
        if (logVersion < MINIMUM_LOG_VERSION_TO_SUPPORT_OC_REC_SUBTYPE)
            return MODE_NAME_OC_REC;

        switch (ocRecSubmode)
        {
            case OC_REC_SUBMODE_GAS_NX:
                return OC_REC_SUBMODE_NAME_GAS_NX;
            case OC_REC_SUBMODE_AIR:
                return OC_REC_SUBMODE_NAME_AIR;
            case OC_REC_SUBMODE_NITROX:
                return OC_REC_SUBMODE_NAME_NITROX;
            default:
                return MODE_NAME_OC_REC;
        }
    }

    /// <summary>
    /// The ranges are checked from low to high and don't overlap. For example, 1010 gives "Fresh",
    /// 1025 gives "EN13319", and 1030 or anything higher gives "Salt" with no upper limit.
    /// </summary>
    public string GetSalinityString()
    {
        if (Salinity >= 1000 && Salinity <= 1019)
        {
            return "Fresh";
        }
        else if (Salinity >= 1020 && Salinity <= 1029)
        {
            return "EN13319";
        }
        else if (Salinity >= 1030)
        {
            return "Salt";
        }
        else if (Salinity == 0)
        {
            // Zero is checked after the ranges, but none of the ranges include it, so the order
            // doesn't change the result.
            return "N/A";
        }
        else
        {
            // Only values from 1 to 999 and negative values reach this line; for example, 997
            // returns "997".
            return Salinity.ToString();
        }
    }

    public string GetBatteryType()
    {
        switch (BatteryType)
        {
            case Battery_Type_Alkaline:
                return Battery_Type_Name_Alkaline;
            case Battery_Type_Lithium:
                return Battery_Type_Name_Lithium;
            case Battery_Type_NiMH:
                return Battery_Type_Name_NiMH;
            case Battery_Type_Saft:
                return Battery_Type_Name_Saft;
            case Battery_Type_Li_Ion:
                return Battery_Type_Name_Li_Ion;
        }
        return "N/A";
    }

    /// <summary>
    /// The slot numbers in these method names count from 1, while the fields count from 0, so
    /// Has_OC_Gas_1 inspects OcGas0. A slot counts as present when either its O2 or its He
    /// percentage is above zero. For example, 21% O2 with 0% He is present, while 0% with 0% is an
    /// empty slot.
    /// </summary>
    public bool Has_OC_Gas_1()
    {
        return OcGas0O2Percent > 0 || OcGas0HePercent > 0;
    }

    public bool Has_OC_Gas_2()
    {
        return OcGas1O2Percent > 0 || OcGas1HePercent > 0;
    }
    public bool Has_OC_Gas_3()
    {
        return OcGas2O2Percent > 0 || OcGas2HePercent > 0;
    }
    public bool Has_OC_Gas_4()
    {
        return OcGas3O2Percent > 0 || OcGas3HePercent > 0;
    }
    public bool Has_OC_Gas_5()
    {
        return OcGas4O2Percent > 0 || OcGas4HePercent > 0;
    }

    /// <summary>
    /// This applies the same test to the closed-circuit table: Has_CC_Gas_N reads CcGas(N-1).
    /// </summary>
    public bool Has_CC_Gas_1()
    {
        return CcGas0O2Percent > 0 || CcGas0HePercent > 0;
    }

    public bool Has_CC_Gas_2()
    {
        return CcGas1O2Percent > 0 || CcGas1HePercent > 0;
    }
    public bool Has_CC_Gas_3()
    {
        return CcGas2O2Percent > 0 || CcGas2HePercent > 0;
    }
    public bool Has_CC_Gas_4()
    {
        return CcGas3O2Percent > 0 || CcGas3HePercent > 0;
    }
    public bool Has_CC_Gas_5()
    {
        return CcGas4O2Percent > 0 || CcGas4HePercent > 0;
    }

    public bool AITanksInUse()
    {
        // Zero and negative AI_Mode values both read as not in use.
        return AI_Mode > AI_MODE_NOT_USED;
    }

    /// <summary>
    /// The record's circuit numbering differs from the header mode codes. For example, record 0
    /// becomes MODE_OC_TEC (1), record 1 becomes MODE_CC_BO_2 (5) and record 2 becomes MODE_SC_BO
    /// (4). Callers should check for MODE_UNKNOWN before showing the result, because GetModeName
    /// would display it as "No Mode Specified".
    /// </summary>
    public static int HeaderModeFromDiveLogRecordMode(int circuitMode)
    {
        switch (circuitMode)
        {
            case 0: return MODE_OC_TEC;
            case 1: return MODE_CC_BO_2;
            case 2: return MODE_SC_BO;
            default: return MODE_UNKNOWN;
        }
    }

    /// <summary>
    /// All six error lists are created empty with each new instance, so a freshly constructed
    /// header has no flags or acknowledgements until code adds them.
    /// </summary>
    public List<bool> ErrorFlags0 = new List<bool>();   // mirrors ERR_UNDEFINED - ERR_MAX_TIME_REACHED for flagging error events
    public List<bool> ErrorFlags1 = new List<bool>();   // mirrors ERR_UNDEFINED - ERR_MAX_TIME_REACHED for flagging error events
    public List<bool> ErrorFlags2 = new List<bool>();   // mirrors ERR_UNDEFINED - ERR_MAX_TIME_REACHED for flagging error events

    public List<bool> ErrorAcks0 = new List<bool>();    // mostly just for info if it's done while diving
    public List<bool> ErrorAcks1 = new List<bool>();
    public List<bool> ErrorAcks2 = new List<bool>();
}
