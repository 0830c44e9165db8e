/*
 * Holds the decoded values of one dive log sample, mostly as properties over private fields, and
 * builds display text for tank pressure, gas time and SAC. Each text getter first asks DiveLogUtil
 * for a concise or verbose message, then passes it to a private or public helper. The helper
 * picks, in order, a preset string field (sensor0_data, sensor1_data, gasTimeData, sac_data), then
 * the DiveLogUtil message, then an optionally unit-converted number, then the raw number. The
 * parameterless-style getters default to the verbose variants. GetDiveMode separately maps a
 * circuit mode and switch type pair onto one of the MODE_ constants.
 */
using System;
using Assets.Scripts.DiveLogParser.Utility;

[Serializable]
public class DiveLogRecord
{
    /// <summary>
    /// Codes 251 to 255 sit just above WAI_VALID_RANGE (250) and are typed uint, while the WAI
    /// pressure and battery properties below are int; nothing in this class compares against these
    /// codes.
    /// </summary>
    public const uint WAI_NOT_PAIRED = 255;                         //WAI HAS ALL F FOR DATE
    public const uint WAI_NO_COMMUNICATION = 254;                   //WAI HAS UNKNOWN COMMUNICATION
    public const uint WAI_NOT_AVAILABLE_IN_CURRENT_MODE = 253;      //WAI NOT DISPLAYED BECAUSE OF OC or non-wai
    public const uint WAI_NOT_AVAILABLE_BECAUSE_OF_DECO = 252;      //WAI NOT DISPLAYED BECAUSE DECOBARS
    public const uint WAI_TANK_SIZE_NOT_SET = 251;
    public const uint WAI_VALID_RANGE = 250;
    /// <summary>
    /// Bar per one PSI, so 3000 PSI times 0.0689476 gives about 206.8 bar; this class defines the
    /// rate but does not apply it itself.
    /// </summary>
    public const float PSI_TO_BAR_RATE = 0.0689476f;
    /// <summary>
    /// The CIRCUITSWITCHTYPE_ and CIRCUITMODE_ values are the inputs GetDiveMode compares against,
    /// and the MODE_ values are its only possible results.
    /// </summary>
    public const int CIRCUITSWITCHTYPE_CC = 0;
    public const int CIRCUITSWITCHTYPE_SC = 1;
    public const int CIRCUITMODE_CLOSED = 0;
    public const int CIRCUITMODE_OPEN = 1;
    public const int MODE_OC_BO = 0;
    public const int MODE_CC_BO = 1;
    public const int MODE_SC_BO = 2;
    private const string PSI = " PSI";
    private const string BAR = " Bar";
    private const string NullResponse = "--";

    [Obsolete("not used")]
    public int DiveSampleIdentifier
    {
        get { return diveSampleIdentifier; }
        set { diveSampleIdentifier = value; }
    }

    /// <summary>
    /// This is not time. This is an index (the dive sample number).
    /// </summary>
    [Obsolete("This is not time but index. Try not to use.")]
    public int Time
    {
        get { return time; }
        set
        {
            // A negative sample index is clamped rather than rejected, so setting -3 stores 0, and
            // any non-negative value is stored as given.
            if (value < 0)
            {
                value = 0;
            }

            time = value;
        }
    }

    public float Depth
    {
        get { return depth; }
        set { depth = value; }
    }

    public int NextStopDepth
    {
        get { return nextStopDepth; }
        set { nextStopDepth = value; }
    }

    public int TimeToSurface
    {
        get { return timeToSurface; }
        set { timeToSurface = value; }
    }

    public float AveragePPO2
    {
        get { return averagePPO2; }
        set { averagePPO2 = value; }
    }

    public int CurrentGasO2Percent
    {
        get { return currentGasO2Percent; }
        set { currentGasO2Percent = value; }
    }

    public int CurrentGasHePercent
    {
        get { return currentGasHePercent; }
        set { currentGasHePercent = value; }
    }

    public int NextStopTime
    {
        get { return nextStopTime; }
        set { nextStopTime = value; }
    }

    public float BatteryVoltage
    {
        get { return batteryVoltage; }
        set { batteryVoltage = value; }
    }

    /// <summary>
    /// Unlike most neighbouring properties this one is auto-implemented, so it has no named backing
    /// field below.
    /// </summary>
    public int BatteryPercentRemaining { get; set; }

    public int CurrentNoDecoLimit
    {
        get { return currentNoDecoLimit; }
        set { currentNoDecoLimit = value; }
    }

    public bool GasSwitchNeeded
    {
        get { return gasSwitchNeeded; }
        set { gasSwitchNeeded = value; }
    }

    public int ExternalPPO2
    {
        get { return externalPPO2; }
        set { externalPPO2 = value; }
    }

    public int SetPointType
    {
        get { return setPointType; }
        set { setPointType = value; }
    }

    public int SolenoidFiredCount
    {
        get { return solenoidFiredCount; }
        set { solenoidFiredCount = value; }
    }

    public int CircuitMode
    {
        get { return circuitMode; }
        set { circuitMode = value; }
    }

    public int CircuitSwitchType
    {
        get { return circuitSwitchType; }
        set { circuitSwitchType = value; }
    }

    public int WaterTemperature
    {
        get { return waterTemperature; }
        set { waterTemperature = value; }
    }

    public float Sensor1Millivolts
    {
        get { return sensor1Millivolts; }
        set { sensor1Millivolts = value; }
    }

    public float Sensor2Millivolts
    {
        get { return sensor2Millivolts; }
        set { sensor2Millivolts = value; }
    }

    public float Sensor3Millivolts
    {
        get { return sensor3Millivolts; }
        set { sensor3Millivolts = value; }
    }

    public int BacklightCurrent
    {
        get { return backlightCurrent; }
        set { backlightCurrent = value; }
    }

    public int CurrentPPO2SetPoint
    {
        get { return currentPPO2SetPoint; }
        set { currentPPO2SetPoint = value; }
    }

    public int LightLevelReading
    {
        get { return lightLevelReading; }
        set { lightLevelReading = value; }
    }

    public int CentralNervousSystemPercentage
    {
        get { return centralNervousSystemPercentage; }
        set { centralNervousSystemPercentage = value; }
    }

    public int DecoCeiling
    {
        get { return decoCeiling; }
        set { decoCeiling = value; }
    }

    public int Gf99
    {
        get { return gf99; }
        set { gf99 = value; }
    }

    public int AtPlusFive
    {
        get { return atPlusFive; }
        set { atPlusFive = value; }
    }

    public float FractionO2
    {
        // Derived and read-only: it reflects whatever CurrentGasO2Percent holds, so 32 becomes
        // 0.32 (the multiply is in double, then cast to float); set the percent property to change
        // it.
        get { return (float)(currentGasO2Percent * .01); }
    }

    public float FractionHe
    {
        // Same derivation for helium, so 45 percent gives 0.45.
        get { return (float)(currentGasHePercent * .01); }
    }

    public int WAISensor0Battery
    {
        get { return wAISensor0Battery; }
        set { wAISensor0Battery = value; }
    }

    public int WAISensor1Battery
    {
        get { return wAISensor1Battery; }
        set { wAISensor1Battery = value; }
    }

    public int HpDilPressure { get; set; }

    public int HpO2Pressure { get; set; }

    public int WAISensor0Pressure
    {
        get { return wAISensor0Pressure; }
        set { wAISensor0Pressure = value; }
    }

    public int WAISensor1Pressure
    {
        get { return wAISensor1Pressure; }
        set { wAISensor1Pressure = value; }
    }

    public int WAISensorGasTimeRemaining
    {
        get { return wAISensorGasTimeRemaining; }
        set { wAISensorGasTimeRemaining = value; }
    }

    public float SAC
    {
        get { return sac; }
        set { sac = value; }
    }

    public float AscentRate
    {
        get { return ascentRate; }
        set { ascentRate = value; }
    }

    /// <summary>
    /// Stored as the reference given, with no length check or copy made here.
    /// </summary>
    public byte[] RawBytes { get; set; }


    //These are now STRING
    //This is only used to grab the configured message will keep this feature by grabbing from data object
    public string sensor0_data;
    /// <summary>
    /// Each of these four public strings, when non-null and non-empty, is returned verbatim by the
    /// matching text getter ahead of any message computed from the numeric fields.
    /// </summary>
    public string sensor1_data;
    public string gasTimeData;
    public string sac_data;

    private int diveSampleIdentifier;
    private int time;
    private float depth;
    private int nextStopDepth;
    private int timeToSurface;
    private float averagePPO2;
    private int currentGasO2Percent;
    private int currentGasHePercent;
    private int nextStopTime;
    private float batteryVoltage;
    private int currentNoDecoLimit;
    private bool gasSwitchNeeded;
    private int externalPPO2;
    private int setPointType;
    private int solenoidFiredCount;
    private int circuitMode;
    private int circuitSwitchType;
    private int waterTemperature;
    private float sensor1Millivolts;
    private float sensor2Millivolts;
    private float sensor3Millivolts;
    private int backlightCurrent;
    private int currentPPO2SetPoint;
    private int lightLevelReading;
    private int centralNervousSystemPercentage;
    private int decoCeiling;
    private int gf99;
    private int atPlusFive;
    private int wAISensor0Battery;
    private int wAISensor1Battery;
    private int wAISensor0Pressure;
    private int wAISensor1Pressure;
    private int wAISensorGasTimeRemaining;
    private float sac;
    private float ascentRate;

    public override string ToString()
    {
        // Reads the obsolete Time property, which is the sample index, and the verbose tank 0 text
        // without unit conversion, since Get_Tank0_Message is called with its default false.
        return "DiveLog , index" + Time + " - and Depth: " + Depth + " - and starting Tank Pressure: " + Get_Tank0_Message();
    }

    /// <summary>
    /// Gets The Dive Mode based on Circuit Mode and Circuit Switch Type
    /// </summary>
    /// <param name="circuitMode"></param>
    /// <param name="circuitSwitchType"></param>
    /// <returns></returns>
    public static int GetDiveMode(int circuitMode, int circuitSwitchType)
    {
        //NOTE: CIRCUIT SWITCH TYPE IS MEANINGLESS WHEN IN OC Mode.

        if (circuitMode == CIRCUITMODE_OPEN)
        {
            // Open circuit wins regardless of switch type, so (1, 1) and (1, 0) both give
            // MODE_OC_BO (0).
            return MODE_OC_BO;
        }
        else
        {
            // Any circuitMode other than CIRCUITMODE_OPEN reaches this branch, including
            // unexpected values such as 5, which are treated like closed circuit.
            if (circuitSwitchType == CIRCUITSWITCHTYPE_SC)
            {
                // For example (0, 1) gives MODE_SC_BO (2).
                return MODE_SC_BO;
            }

            // Every switch type other than CIRCUITSWITCHTYPE_SC, including unexpected values,
            // falls back to MODE_CC_BO (1), so (0, 0) and (0, 7) both give 1.
            return MODE_CC_BO;
        }
    }
    #region Gets



    /// <summary>
    ///	Returns	the verbose tank message
    /// </summary>
    /// <param name="applyUnitPref"></param>
    /// <returns></returns>
    public string Get_Tank0_Message(bool applyUnitPref = false)
    {
        // Delegates to the verbose variant, so callers that do not choose get the longer message
        // set.
        return Get_Tank0_Message_verbose(applyUnitPref);
    }

    /// <summary>
    /// Returns "LOW","OK" and "FULL" messages
    /// </summary>
    /// <param name="applyUnitPref"></param>
    /// <returns></returns>
    public string Get_Tank0_Message_concise(bool applyUnitPref = false)
    {
        // Tank 0 always pairs wAISensor0Battery and wAISensor0Pressure with the sensor0_data
        // override.
        string tankMessage = DiveLogUtil.ParseTankMessage_concise(wAISensor0Battery, wAISensor0Pressure);
        return Get_Tank_Message(sensor0_data, wAISensor0Pressure, tankMessage, applyUnitPref);
    }

    /// <summary>
    /// Returns "CRITICALLY LOW","LOW","OK", and "FULL" messages
    /// </summary>
    /// <param name="applyUnitPref"></param>
    /// <returns></returns>
    public string Get_Tank0_Message_verbose(bool applyUnitPref = false)
    {
        string tankMessage = DiveLogUtil.ParseTankMessage_verbose(wAISensor0Battery, wAISensor0Pressure);
        return Get_Tank_Message(sensor0_data, wAISensor0Pressure, tankMessage, applyUnitPref);
    }

    /// <summary>
    /// Returns	the verbose tank message
    /// </summary>
    /// <param name="applyUnitPref"></param>
    /// <returns></returns>
    public string Get_Tank1_Message(bool applyUnitPref = false)
    {
        return Get_Tank1_Message_verbose(applyUnitPref);
    }

    /// <summary>
    /// Returns "LOW","OK" and "FULL" messages
    /// </summary>
    /// <param name="applyUnitPref"></param>
    /// <returns></returns>
    public string Get_Tank1_Message_concise(bool applyUnitPref = false)
    {
        // Tank 1 uses the sensor 1 battery, pressure and sensor1_data, mirroring the tank 0
        // getters.
        string tankMessage = DiveLogUtil.ParseTankMessage_concise(wAISensor1Battery, wAISensor1Pressure);
        return Get_Tank_Message(sensor1_data, wAISensor1Pressure, tankMessage, applyUnitPref);
    }

    /// <summary>
    /// Returns "CRITICALLY LOW","LOW","OK", and "FULL" messages
    /// </summary>
    /// <param name="applyUnitPref"></param>
    /// <returns></returns>
    public string Get_Tank1_Message_verbose(bool applyUnitPref = false)
    {
        string tankMessage = DiveLogUtil.ParseTankMessage_verbose(wAISensor1Battery, wAISensor1Pressure);
        return Get_Tank_Message(sensor1_data, wAISensor1Pressure, tankMessage, applyUnitPref);
    }

    /// <summary>
    /// Priority is sensorData, then tankMessage, then the number; applyUnitPref only matters when
    /// both strings are null or empty. Example: sensorData null, tankMessage empty, pressure 3000,
    /// applyUnitPref true returns the UnitConverter result for 3000 as text.
    /// </summary>
    private string Get_Tank_Message(string sensorData, int sensorPressure, string tankMessage, bool applyUnitPref = false)
    {
        if (!String.IsNullOrEmpty(sensorData))
        {
            return sensorData;
        }
        else if (!String.IsNullOrEmpty(tankMessage))
        {
            return tankMessage;
        }
        else if (applyUnitPref)
        {
            // The converted value is turned into text with its default ToString, with no unit
            // suffix appended here.
            return Assets.Scripts.Utility.UnitConverter.ConvertTankUnits(sensorPressure).ToString();
        }

        // Last resort is the raw stored pressure integer as text, so a stored 3000 yields "3000"
        // with no unit.
        return sensorPressure.ToString();
    }

    /// <summary>
    ///	Returns	the verbose gas time message
    /// </summary>
    /// <returns></returns>
    public string Get_GasTime_Message()
    {
        // Like the tank getters, the default gas time text is the verbose one.
        return Get_GasTime_Message_verbose();
    }

    /// <summary>
    /// Returns Value in minutes or "N>240" if value is over 240
    /// </summary>
    /// <returns></returns>
    public string Get_GasTime_Message_concise()
    {
        string gasMessage = DiveLogUtil.ParseGasTimeMessage_concise(wAISensorGasTimeRemaining);
        return GetGasTimeData(gasMessage);
    }

    /// <summary>
    /// Returns Value in minutes, "OVER 240" if time is over 240, or "DECO" if in a deco obligation
    /// </summary>
    /// <returns></returns>
    public string Get_GasTime_Message_verbose()
    {
        string gasMessage = DiveLogUtil.ParseGasTimeMessage_verbose(wAISensorGasTimeRemaining);
        return GetGasTimeData(gasMessage);
    }

    /// <summary>
    /// Same fallback order as the tank helper, but without a unit option: the gasTimeData override,
    /// then the parsed message, then the raw minutes.
    /// </summary>
    private string GetGasTimeData(string gasMessage)
    {
        if (!String.IsNullOrEmpty(gasTimeData))
        {
            return gasTimeData;
        }

        if (!String.IsNullOrEmpty(gasMessage))
        {
            return gasMessage;
        }

        // Reached only when both gasTimeData and the parsed message are null or empty; a stored 45
        // yields "45".
        return wAISensorGasTimeRemaining.ToString();
    }

    /// <summary>
    ///	Returns	the verbose SAC message
    /// </summary>
    /// <param name="applyUnitPref"></param>
    /// <returns></returns>
    public string Get_SAC_Message(bool applyUnitPref = false)
    {
        // Defaults to the verbose SAC text, passing the unit preference through.
        return Get_SAC_Message_verbose(applyUnitPref);
    }

    /// <summary>
    /// Returns Value in mL/min
    /// </summary>
    /// <param name="applyUnitPref"></param>
    /// <returns></returns>
    public string Get_SAC_Message_concise(bool applyUnitPref = false)
    {
        string sacMessage = DiveLogUtil.ParseSacMessage_concise(sac);
        return GetSacData(sacMessage, applyUnitPref);
    }

    /// <summary>
    /// Returns Value in mL/min, "PANIC" if value exceeds 16000, "FREE FLOW!" if value exceeds 90000
    /// </summary>
    /// <param name="applyUnitPref"></param>
    /// <returns></returns>
    public string Get_SAC_Message_verbose(bool applyUnitPref = false)
    {
        string sacMessage = DiveLogUtil.ParseSacMessage_verbose(sac);
        return GetSacData(sacMessage, applyUnitPref);
    }

    /// <summary>
    /// Public, unlike the tank and gas time helpers, so a caller can supply its own sacMessage; a
    /// non-empty sac_data still overrides whatever is passed.
    /// </summary>
    public string GetSacData(string sacMessage, bool applyUnitPref = false)
    {
        if (!String.IsNullOrEmpty(sac_data))
        {
            return sac_data;
        } 
        else if (!String.IsNullOrEmpty(sacMessage))
        {
            return sacMessage;
        }
        else if (applyUnitPref)
        {
            // The float SAC value goes through ConvertTankUnits, the same converter used for tank
            // pressure, and the result is turned into text.
            return Assets.Scripts.Utility.UnitConverter.ConvertTankUnits(sac).ToString();
        }
        
        // Final fallback formats the float with the default ToString, so the decimal separator
        // follows the current culture.
        return sac.ToString();
    }

    #endregion
}
