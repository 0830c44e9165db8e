/*
 * Declares the SQLite tables of the local dive cache: SQLite4Unity3d maps each class to a table
 * named after the class, and each public read/write property to a column with the property's name.
 * dive_logs holds one row per diveId, with paired start/end and Header/Footer groups of computer
 * settings, and dive_log_records holds per-sample rows that point back to a dive through
 * diveLogId. dive_details and dive_info hold descriptive and user-editable text and choices for a
 * dive. TELRELOR_TableVersion stores version rows. The three SyncV3Metadata* classes each store
 * the same five sync fields in their own table and copy them to and from the shared SyncV3Metadata
 * type.
 */
using System;
using SQLite4Unity3d;
using Assets.Scripts.Sync.SyncV3;
using UnityEngine;


namespace Assets.Scripts.Persistence.LocalCache.Schema
{
    /// <summary>
    /// The desktop-only subclass in the tordefenDesktop namespace inherits every column declared
    /// here, so adding, renaming or retyping a property changes that table too.
    /// </summary>
    public class dive_logs
    {
        /// <summary>
        /// A plain int column with no key or auto-increment attribute, so SQLite never assigns it;
        /// it holds whatever the caller sets, and ToString prints it as Id.
        /// </summary>
        public int id { get; set; }

        /// <summary>
        /// diveId is the real key, so a plain insert of a second row with the same diveId fails
        /// with a constraint error, and Get or Delete by key use this value.
        /// </summary>
        [PrimaryKey]
        public long diveId { get; set; }

	    /// <summary>
	    /// An ordinary string column that happens to be named PrimaryKey; it has no key attribute
	    /// and is unrelated to the [PrimaryKey] attribute on diveId.
	    /// </summary>
	    public string PrimaryKey { get; set; }

	    /// <summary>
	    /// No AutoIncrement attribute is applied here, so this column holds only what callers write
	    /// into it.
	    /// </summary>
	    public Int32 DiveAutoInc { get; set; }

        public int number { get; set; }

        /// <summary>
        /// The two limits are stored as separate ints, and nothing in this class checks their order
        /// or range.
        /// </summary>
        public int gfMin { get; set; }
        public int gfMax { get; set; }

        public int surfaceMins { get; set; }

        /// <summary>
        /// Kept as an int rather than a bool, so a value other than 0 or 1 is stored and read back
        /// unchanged.
        /// </summary>
        public int imperialUnits { get; set; }

        public float startBatteryVoltage { get; set; }

        public int startCNS { get; set; }

        /// <summary>
        /// Dates are stored as text in whatever format the writer uses; the schema does not parse
        /// them, so ORDER BY on this column sorts the text.
        /// </summary>
        public string startDate { get; set; }

        public int startO2SensorStatus { get; set; }

        public int startLowSetPoint { get; set; }

        public int startHighSetPoint { get; set; }

        public int computerFirmware { get; set; }

        /// <summary>
        /// Obsolete only raises compiler warnings where this property is used; SQLite4Unity3d still
        /// maps it as a column, so existing rows keep their integer values alongside maxDepthFloat.
        /// </summary>
        [Obsolete("replaced with maxDepthFloat")]
        public int maxDepth { get; set; }
        public float maxDepthFloat { get; set; }
        public int maxTime { get; set; }

        public int errorHistory { get; set; }

        public float endBatteryVoltage { get; set; }

        public int endCNS { get; set; }
        public string endDate { get; set; }

        public int endO2SensorStatus { get; set; }

        public int endLowSetPoint { get; set; }

        public int endHighSetPoint { get; set; }
        public int computerSerial { get; set; }
        public int computerSoftwareVersion { get; set; }

        public int computerModel { get; set; }

        public int logVersion { get; set; }

        public int dbVersion { get; set; }

        /// <summary>
        /// A 32-bit int, so a value above Int32.MaxValue cannot be stored here.
        /// </summary>
        public int startTimestamp { get; set; }

        /// <summary>
        /// Spelled with a capital S; the desktop subclass adds a separate property spelled
        /// endTimestamp, so code must pick the exact property it means.
        /// </summary>
        public int endTimeStamp { get; set; }

        public int decoModel { get; set; }

        public int vpmbConservatism { get; set; }

        public int startSurfacePressure { get; set; }
        public int endSurfacePressure { get; set; }

        public int sensorDisplay { get; set; }

        public int product { get; set; }

        public int features { get; set; }

        public int startGFS { get; set; }
        /// <summary>
        /// Column names come straight from property names, so the mixed casing of startsensor1 and
        /// startSensor2 must be kept; a rename would create a new column and leave existing data
        /// under the old name.
        /// </summary>
        public bool startsensor1Calibrated { get; set; }

        public bool startSensor2Calibrated { get; set; }

        public bool startSensor3Calibrated { get; set; }

        public int startsensor1CalibrationValue { get; set; }

        public int startsensor2CalibrationValue { get; set; }

        public int startsensor3CalibrationValue { get; set; }

        public float startsensor1ADCOffset { get; set; }

        public float startsensor2ADCOffset { get; set; }

        public float startsensor3ADCOffset { get; set; }

        public int startO2DecoMode { get; set; }

        public bool startO2TempGender { get; set; }
        public int startO2TempWeight { get; set; }

        /// <summary>
        /// The Guage spelling is the column name here and in the end group; renaming it loses
        /// access to stored values.
        /// </summary>
        public bool startBatteryGuageAvailable { get; set; }
        public int startBatteryPercentage { get; set; }
        public int startBatteryType { get; set; }
        public int startBatterySetting { get; set; }
        public int startBatteryWarningLevel { get; set; }
        public int startBatteryCriticalLevel { get; set; }

        public int startHSI_Trim_Location { get; set; }

        public int startLogVersion { get; set; }

        public bool endsensor1Calibrated { get; set; }
        public bool endsensor2Calibrated { get; set; }
        public bool endsensor3Calibrated { get; set; }
        public int endsensor1CalibrationValue { get; set; }
        public int endsensor2CalibrationValue { get; set; }
        public int endsensor3CalibrationValue { get; set; }
        public float endsensor1ADCOffset { get; set; }
        public float endsensor2ADCOffset { get; set; }
        public float endsensor3ADCOffset { get; set; }

        public int endO2DecoMode { get; set; }

        public bool endO2TempGender { get; set; }
        public int endO2TempWeight { get; set; }

        public bool endBatteryGuageAvailable { get; set; }
        public int endBatteryPercentage { get; set; }

        public int endBatteryType { get; set; }
        public int endBatterySetting { get; set; }
        public int endBatteryWarningLevel { get; set; }
        public int endBatteryCriticalLevel { get; set; }

        public int endHSI_Trim_Location { get; set; }
        public int endLogVersion { get; set; }

        /// <summary>
        /// Rates are stored as floats in millibar per minute, four independent values with no check
        /// that averages fall within the maxima.
        /// </summary>
        public float maxDescentRateMbarPerMinute { get; set; }
        public float maxAscentRateMbarPerMinute { get; set; }
        public float avgDescentRateMbarPerMinute { get; set; }
        public float avgAscentRateMbarPerMinute { get; set; }

        /// <summary>
        /// A 64-bit serial kept in addition to the 32-bit computerSerial; the two are separate
        /// columns and nothing here keeps them in step.
        /// </summary>
        public Int64 startComputerSerialNumber { get; set; }

        /// <summary>
        /// Minutes rather than hours, so half-hour and quarter-hour zones fit in an int;
        /// daylightSavings is a separate flag that the schema does not combine with this offset.
        /// </summary>
        public int timeZoneOffsetInMinutes { get; set; }
        public bool daylightSavings { get; set; }


        //-------------------------------------------------------
        public int HeaderSurfaceTime { get; set; }
        /// <summary>
        /// Header* and Footer* columns are paired almost name for name, but their types do not
        /// always match (the Header PPO2 limits are double, the Footer ones int), so code copying
        /// one group onto the other needs explicit conversions.
        /// </summary>
        public bool HeaderO2Sensor1Status { get; set; }
        public bool HeaderO2Sensor2Status { get; set; }
        public bool HeaderO2Sensor3Status { get; set; }
        /// <summary>
        /// Five gas slots, numbered 0 to 4, for each of the Oc and Cc groups, with O2 and He kept
        /// as whole-number percentages, so 21 means 21 percent.
        /// </summary>
        public int HeaderOcGas0O2Percent { get; set; }
        public int HeaderOcGas1O2Percent { get; set; }
        public int HeaderOcGas2O2Percent { get; set; }
        public int HeaderOcGas3O2Percent { get; set; }
        public int HeaderOcGas4O2Percent { get; set; }
        public int HeaderOcGas0HePercent { get; set; }
        public int HeaderOcGas1HePercent { get; set; }
        public int HeaderOcGas2HePercent { get; set; }
        public int HeaderOcGas3HePercent { get; set; }
        public int HeaderOcGas4HePercent { get; set; }
        public int HeaderCcGas0O2Percent { get; set; }
        public int HeaderCcGas1O2Percent { get; set; }
        public int HeaderCcGas2O2Percent { get; set; }
        public int HeaderCcGas3O2Percent { get; set; }
        public int HeaderCcGas4O2Percent { get; set; }
        public int HeaderCcGas0HePercent { get; set; }
        public int HeaderCcGas1HePercent { get; set; }
        public int HeaderCcGas2HePercent { get; set; }
        public int HeaderCcGas3HePercent { get; set; }
        public int HeaderCcGas4HePercent { get; set; }
        public int HeaderSwitchUpSetting { get; set; }
        public int HeaderSwitchUpDepth { get; set; }
        public int HeaderSwitchDownSetting { get; set; }
        public int HeaderSwitchDownDepth { get; set; }
        public int HeaderO2SensorMode { get; set; }
        /// <summary>
        /// Three error flag words and three ack words are stored as text rather than numbers; this
        /// class does not define or check their format.
        /// </summary>
        public string HeaderErrorFlags0 { get; set; }
        public string HeaderErrorFlags1 { get; set; }
        public string HeaderErrorFlags2 { get; set; }
        public string HeaderErrorAcks0 { get; set; }
        public string HeaderErrorAcks1 { get; set; }
        public string HeaderErrorAcks2 { get; set; }
        public int HeaderCurrentEventLogNumber { get; set; }
        public bool HeaderSolenoidDepthCompensation { get; set; }
        /// <summary>
        /// Header PPO2 limits are doubles, so fractional values such as 1.4 survive here but not in
        /// the int Footer counterparts.
        /// </summary>
        public double HeaderOcMinimumPPO2 { get; set; }
        public double HeaderOcMaximumPPO2 { get; set; }
        public double HeaderOcDecoPPO2 { get; set; }
        public double HeaderCcMinimumPPO2 { get; set; }
        public double HeaderCcMaximumPPO2 { get; set; }
        public bool HeaderDecoViolatedDisplayed { get; set; }
        public int HeaderLastStopDepth { get; set; }
        public int HeaderEndDiveDelay { get; set; }
        public int HeaderClockFormat { get; set; }
        public int HeaderTitleColor { get; set; }
        public bool HeaderShowOCOnlyPPO2 { get; set; }
        public int HeaderSalinity { get; set; }
        public int HeaderCo2TempEnabled { get; set; }
        public int HeaderCo2TempWarmupFlags { get; set; }
        public int HeaderCo2TempReadyFlags { get; set; }
        public int HeaderCo2TempScrubberState { get; set; }
        public int HeaderCo2TempCurrentRct { get; set; }
        public int HeaderCo2TempCurrentRst { get; set; }
        public int HeaderCo2TempMinimumRct { get; set; }
		/// <summary>
		/// Each minimum reading has its own minute column, so the pair must be written together to
		/// stay consistent.
		/// </summary>
		public int HeaderCo2TempMinimumRctDiveMinutes { get; set; }
        public int HeaderCo2TempMinimumRst { get; set; }
		public int HeaderCo2TempMinimumRstDiveMinutes { get; set; }
        public int HeaderMode { get; set; }

        public int HeaderGasState { get; set; }
        public int HeaderAI_Mode { get; set; }
        public int HeaderGTR_Mode { get; set; }
        public int HeaderAI_Unit { get; set; }
        /// <summary>
        /// Tank serial numbers are text, while the tank size and pressure settings beside them are
        /// ints.
        /// </summary>
        public string HeaderAI_T1_SerialNumber { get; set; }
        public int HeaderAI_T1_TankSize { get; set; }
        public int HeaderAI_T1_MaxPressure { get; set; }
        public int HeaderAI_T1_ReservePressure { get; set; }
        public string HeaderAI_T2_SerialNumber { get; set; }
        public int HeaderAI_T2_TankSize { get; set; }
        public int HeaderAI_T2_MaxPressure { get; set; }
        public int HeaderAI_T2_ReservePressure { get; set; }
        public int HeaderOem { get; set; }
        public int HeaderLang { get; set; }
        public int HeaderOCRecSubMode { get; set; }

        /// <summary>
        /// All three durations are whole seconds in 32-bit ints.
        /// </summary>
        public int HeaderTotalStackTimeInSeconds { get; set; }
        public int HeaderRemainingStackTimeInSeconds { get; set; }
        public int HeaderTotalOnTimeInSeconds { get; set; }

        public int HeaderDepthAlertEnabled { get; set; }
        /// <summary>
        /// The enable switch is an int, while the depth threshold is a float and the other alert
        /// thresholds are whole minutes.
        /// </summary>
        public float HeaderDepthAlertValue { get; set; }
        public int HeaderTimeAlertEnabled { get; set; }
        public int HeaderTimeAlertValueInMinutes { get; set; }
        public int HeaderLowNdlAlertEnabled { get; set; }
        public int HeaderLowNdlAlertValueInMinutes { get; set; }


        //-------------------------------------------------------
        public int FooterSurfaceTime { get; set; }
        public int FooterTempUnitSystem { get; set; }
        /// <summary>
        /// These two battery columns carry no Footer prefix although they sit in this group; the
        /// double, the float _d100 column and FooterInternalBatteryVoltage_d100 are three separate
        /// columns that nothing keeps consistent.
        /// </summary>
        public double InternalBatteryVoltage { get; set; }
        public float InternalBatteryVoltage_d100 { get; set; }
        public float FooterInternalBatteryVoltage_d100 { get; set; }
        public bool FooterO2Sensor1Status { get; set; }
        public bool FooterO2Sensor2Status { get; set; }
        public bool FooterO2Sensor3Status { get; set; }
        public int FooterOcGas0O2Percent { get; set; }
        public int FooterOcGas1O2Percent { get; set; }
        public int FooterOcGas2O2Percent { get; set; }
        public int FooterOcGas3O2Percent { get; set; }
        public int FooterOcGas4O2Percent { get; set; }
        public int FooterOcGas0HePercent { get; set; }
        public int FooterOcGas1HePercent { get; set; }
        public int FooterOcGas2HePercent { get; set; }
        public int FooterOcGas3HePercent { get; set; }
        public int FooterOcGas4HePercent { get; set; }
        public int FooterCcGas0O2Percent { get; set; }
        public int FooterCcGas1O2Percent { get; set; }
        public int FooterCcGas2O2Percent { get; set; }
        public int FooterCcGas3O2Percent { get; set; }
        public int FooterCcGas4O2Percent { get; set; }
        public int FooterCcGas0HePercent { get; set; }
        public int FooterCcGas1HePercent { get; set; }
        public int FooterCcGas2HePercent { get; set; }
        public int FooterCcGas3HePercent { get; set; }
        public int FooterCcGas4HePercent { get; set; }
        public int FooterSwitchUpSetting { get; set; }
        public int FooterSwitchUpDepth { get; set; }
        public int FooterSwitchDownSetting { get; set; }
        public int FooterSwitchDownDepth { get; set; }
        public int FooterO2SensorMode { get; set; }
        /// <summary>
        /// Only the Footer group has a surface pressure column; the Header group has none, while
        /// startSurfacePressure and endSurfacePressure sit in the first group.
        /// </summary>
        public int FooterSurfacePressure { get; set; }
        public string FooterErrorFlags0 { get; set; }
        public string FooterErrorFlags1 { get; set; }
        public string FooterErrorFlags2 { get; set; }
        public string FooterErrorAcks0 { get; set; }
        public string FooterErrorAcks1 { get; set; }
        public string FooterErrorAcks2 { get; set; }
        public int FooterCurrentEventLogNumber { get; set; }
        public bool FooterSolenoidDepthCompensation { get; set; }
        /// <summary>
        /// Unlike the Header group, these PPO2 limits are ints, so a double such as 1.4 assigned
        /// from the Header side must be converted and loses its fraction under plain truncation.
        /// </summary>
        public int FooterOcMinimumPPO2 { get; set; }
        public int FooterOcMaximumPPO2 { get; set; }
        public int FooterOcDecoPPO2 { get; set; }
        public int FooterCcMinimumPPO2 { get; set; }
        public int FooterCcMaximumPPO2 { get; set; }
        public bool FooterDecoViolatedDisplayed { get; set; }
        public int FooterLastStopDepth { get; set; }
        public int FooterEndDiveDelay { get; set; }
        public int FooterClockFormat { get; set; }
        public int FooterTitleColor { get; set; }
        public bool FooterShowOCOnlyPPO2 { get; set; }
        public int FooterSalinity { get; set; }
        /// <summary>
        /// Only the Footer group has this column; the start group uses startGFS instead.
        /// </summary>
        public int FooterGfs { get; set; }
        public int FooterCo2TempEnabled { get; set; }
        public int FooterCo2TempWarmupFlags { get; set; }
        public int FooterCo2TempReadyFlags { get; set; }
        public int FooterCo2TempScrubberState { get; set; }
        public int FooterCo2TempCurrentRct { get; set; }
        public int FooterCo2TempCurrentRst { get; set; }
        public int FooterCo2TempMinimumRct { get; set; }
        public int FooterCo2TempMinimumRctDiveMinutes { get; set; }
        public int FooterCo2TempMinimumRst { get; set; }
        public int FooterCo2TempMinimumRstDiveMinutes { get; set; }
        public int FooterMode { get; set; }

        public int FooterGasState { get; set; }
        public int FooterAI_Mode { get; set; }
        public int FooterGTR_Mode { get; set; }
        public int FooterAI_Unit { get; set; }
        public string FooterAI_T1_SerialNumber { get; set; }
        public int FooterAI_T1_TankSize { get; set; }
        public int FooterAI_T1_MaxPressure { get; set; }
        public int FooterAI_T1_ReservePressure { get; set; }
        public string FooterAI_T2_SerialNumber { get; set; }
        public int FooterAI_T2_TankSize { get; set; }
        public int FooterAI_T2_MaxPressure { get; set; }
        public int FooterAI_T2_ReservePressure { get; set; }
        /// <summary>
        /// Both are stored as whole ints; dive time is in seconds, unlike maxTime in the first
        /// group.
        /// </summary>
        public int FooterAverageDiveDepth { get; set; }
        public int FooterDiveTimeInSeconds { get; set; }
        /// <summary>
        /// Stored as a plain int with no prefix; nothing in this class computes or checks it.
        /// </summary>
        public int LogChecksum { get; set; }
        public int FooterOem { get; set; }
        public int FooterLang { get; set; }
        public int FooterOCRecSubMode { get; set; }

        public int FooterTotalStackTimeInSeconds { get; set; }
        public int FooterRemainingStackTimeInSeconds { get; set; }
        public int FooterTotalOnTimeInSeconds { get; set; }

        public int FooterDepthAlertEnabled { get; set; }
        public float FooterDepthAlertValue { get; set; }
        public int FooterTimeAlertEnabled { get; set; }
        public int FooterTimeAlertValueInMinutes { get; set; }
        public int FooterLowNdlAlertEnabled { get; set; }
        public int FooterLowNdlAlertValueInMinutes { get; set; }

	    /// <summary>
	    /// The interval is kept in milliseconds, so 2000 means two seconds.
	    /// </summary>
	    public int sampleRateMs { get; set; }

        /// <summary>
        /// Used for logging and debugging only; it reads four columns and touches no other state.
        /// </summary>
        public override string ToString () 
        {
            // For id 3, number 12, maxDepth 40 and maxTime 55 this yields "[Dive Log: Id=3,
            // Number=12,  MaxDepth=40, MaxTime=55]", keeping the double space from the format
            // string.
            return string.Format("[Dive Log: Id={0}, Number={1},  MaxDepth={2}, MaxTime={3}]", id, number, maxDepth, maxTime);
        }
    }

    /// <summary>
    /// Almost every value here is held as text, including Depth, DiveLengthTime and the tank
    /// pressures, so sorting or arithmetic on them needs the caller to parse first.
    /// </summary>
    public class dive_details
    {
        /// <summary>
        /// Set by the caller, not generated; a plain insert with an existing DiveId fails with a
        /// constraint error.
        /// </summary>
        [PrimaryKey]
        public long DiveId {get; set;}
        public string FileName { get; set; }
        /// <summary>
        /// DateTime columns are stored in the format set by the SQLite connection's options, not by
        /// this class.
        /// </summary>
        public DateTime LastModified { get; set; }
        /// <summary>
        /// A string rather than a bool, so any text is accepted and stored unchanged.
        /// </summary>
        public string MainTimestampReliable { get; set; }
        public DateTime DiveDate { get; set; }
        public string Depth { get; set; }
        public string SerialNumber { get; set; }
        public string DiveLengthTime { get; set; }
        public string Location { get; set; }
        public string Site { get; set; }
        public string Buddy { get; set; }
        /// <summary>
        /// Separate from DiveDate; the text and DateTime columns are not kept in step here.
        /// </summary>
        public string DateAndTime { get; set; }
        public string DiveNumber { get; set; }
        public string Environment { get; set; }
        public string EnvironmentNotes { get; set; }
        public string Visibility { get; set; }
        public string Weather { get; set; }
        public string Conditions { get; set; }
        public string Platform { get; set; }
        public string AirTemperature { get; set; }
        public string Tank1PressureStart { get; set; }
        public string Tank1PressureEnd { get; set; }
        public string Tank2PressureStart { get; set; }
        public string Tank2PressureEnd { get; set; }
        public string AverageSAC { get; set; }
        public string TankSize { get; set; }
        public string GasNotes { get; set; }
        public string Weight { get; set; }
        public string GearNotes { get; set; }
        public string Dress { get; set; }
        public string Apparatus { get; set; }
        public string ThermalComfort { get; set; }
        public string Workload { get; set; }
        public string Problems { get; set; }
        public string Malfunctions { get; set; }
        public string Symptoms { get; set; }
        public string ExposureToAltitude { get; set; }
        public string Notes { get; set; }
        public string Other1 { get; set; }
        public string Other2 { get; set; }
        public string Other3 { get; set; }
        /// <summary>
        /// Like the other text columns, null and empty are both allowed and stored as given.
        /// </summary>
        public string IssueNotes { get; set; }
    }

	/// <summary>
	/// Local cached DiveInfo
	/// All new fields must be initialized to never edited.
	/// </summary>
	public class dive_info
    {
        /// <summary>
        /// SQLite assigns this on insert and SQLite4Unity3d writes the new value back to the
        /// object, so new rows are inserted with id left at 0.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int id { get; set; }

	    /// <summary>
	    /// The unique index allows one dive_info row per diveId; a second insert for the same dive
	    /// fails, so edits must update the existing row.
	    /// </summary>
	    [Unique]
	    public long diveId { get; set; }

        /// <summary>
        /// Stored as text and not checked by everEdited, so setting only the date does not mark the
        /// row as edited.
        /// </summary>
        public string date { get; set; }

        // editable fields
        public string location { get; set; }

        public string site { get; set; }

        public string buddy { get; set; }

	    /// <summary>
	    /// The choice fields are ints in which 0 is the unset value for everEdited, so a real
	    /// selection must be stored as a nonzero number.
	    /// </summary>
	    public int environment { get; set; }

	    public int platform { get; set; }

	    public int dress { get; set; }

	    public int apparatus { get; set; }

	    public int breathingGas { get; set; }

	    public int decompression { get; set; }

	    public int thermalComfort { get; set; }

	    public int workload { get; set; }

	    public int problems { get; set; }

	    public int equipmentMalfunctions { get; set; }

	    public int anySymptoms { get; set; }

	    public int exposureToAltitude { get; set; }

	    /// <summary>
	    /// Three free-text slots, each checked by everEdited.
	    /// </summary>
	    public string custom1 { get; set; }

	    public string custom2 { get; set; }

	    public string custom3 { get; set; }

	    public string notes { get; set; }

	    /// <summary>
	    /// Not part of everEdited, so changing only this value leaves the row counted as never
	    /// edited.
	    /// </summary>
	    public int timestamp { get; set; }

	    /// <summary>
	    /// Returns false only when every editable string is null or empty and every editable int is
	    /// 0; any filled field makes the inner conjunction false and the result true. Example: all
	    /// blank except workload = 2 gives true. id, diveId, date and timestamp are ignored, and a
	    /// string of spaces counts as edited because IsNullOrEmpty does not trim. A field added to
	    /// the class but not to this expression is never seen as an edit.
	    /// </summary>
	    public bool everEdited ()
	    {
		    return !(string.IsNullOrEmpty (location) && string.IsNullOrEmpty (site) && string.IsNullOrEmpty (buddy) &&
		             string.IsNullOrEmpty (custom1) && string.IsNullOrEmpty (custom2) && string.IsNullOrEmpty (custom3) &&
		             string.IsNullOrEmpty (notes) && environment == 0 && platform == 0 && dress == 0 && apparatus == 0 &&
		             breathingGas == 0 && decompression == 0 && thermalComfort == 0 && workload == 0 && problems == 0 &&
		             equipmentMalfunctions == 0 && anySymptoms == 0 && exposureToAltitude == 0);
	    }
    }

    /// <summary>
    /// One row per sample; id follows insertion order only, so samples are put in time order by
    /// currentTime.
    /// </summary>
    public class dive_log_records
    {
        /// <summary>
        /// Assigned by SQLite on insert and written back to the object.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int id { get; set; }

        /// <summary>
        /// A long, like dive_logs.diveId; no foreign key or [Indexed] attribute is declared, so
        /// removing a dive_logs row leaves its samples in place unless they are deleted separately.
        /// </summary>
        public long diveLogId { get; set; }
        public int currentTime { get; set; }
        /// <summary>
        /// Depth is a float here, matching maxDepthFloat rather than the obsolete integer maxDepth.
        /// </summary>
        public float currentDepth { get; set; }
        public int firstStopDepth { get; set; }
        public int ttsMins { get; set; }
        public float averagePPO2 { get; set; }
        /// <summary>
        /// Gas is kept as fractions here but as whole percentages in the dive_logs gas columns, so
        /// 0.21 here matches 21 there.
        /// </summary>
        public float fractionO2 { get; set; }
        public float fractionHe { get; set; }
        public int firstStopTime { get; set; }
        public int currentNdl { get; set; }
        public int systemByte { get; set; }
        public int currentCircuitSetting { get; set; }
        public int waterTemp { get; set; }
        public int errorAcks { get; set; }
        public int errorFlags { get; set; }
        public int gasSwitchNeeded { get; set; }
        public int externalPPO2 { get; set; }
        public int setPointType { get; set; }
        public int circuitSwitchType { get; set; }
        /// <summary>
        /// Three raw sensor readings as whole millivolts, one column per sensor.
        /// </summary>
        public int sensor1Millivolts { get; set; }
        public int sensor2Millivolts { get; set; }
        public int sensor3Millivolts { get; set; }
        public float batteryVoltage { get; set; }
        public int backlightCurrent { get; set; }
        public int currentPPO2SetPoint { get; set; }
        public int lightLevelReading { get; set; }
        public int CNSPercent { get; set; }
        public int decoCeiling { get; set; }
        public int gf99 { get; set; }
        public int atPlusFive { get; set; }
        public int aiSensor0_BatteryLevel { get; set; }
        /// <summary>
        /// Tank pressures are stored in PSI by name, with a battery level column beside each of the
        /// two sensors.
        /// </summary>
        public int aiSensor0_PressurePSI { get; set; }
        public int aiSensor1_BatteryLevel { get; set; }
        public int aiSensor1_PressurePSI { get; set; }
        public int gasTime { get; set; }
        public float RespiratoryMinuteVolume { get; set; }
        public float ascentRate { get; set; }
        public int BatteryPercentRemaining { get; set; }
        public int HpDilPressure { get; set; }
        public int HpO2Pressure { get; set; }
        /// <summary>
        /// SQLite4Unity3d stores a byte array as a BLOB; a null array is stored as NULL.
        /// </summary>
        public byte[] RawBytes { get; set; }

    }

    /// <summary>
    /// Id auto-increments, so each insert adds a new row rather than replacing the last, and
    /// readers must choose which row is current.
    /// </summary>
    public class TELRELOR_TableVersion
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int DbVersion { get; set; }
        /// <summary>
        /// A plain int column with no key or default beyond 0.
        /// </summary>
        public int Updated { get; set; }
    }

	/// <summary>
	/// Bag of sync info for remote deletion of a Dive object
	/// </summary>
	public class SyncV3MetadataDelete
	{
		/// <summary>
		/// Set from the synced object's id rather than generated, and copied to and from
		/// SyncV3Metadata.Id; a plain insert with an existing Id fails.
		/// </summary>
		[PrimaryKey]
		public long Id { get; set; }

		/// <summary>
		/// The five sync fields are kept as flat columns so SQLite can store them without a nested
		/// type.
		/// </summary>
		public string LastModifiedDevice  { get; set; }
		public DateTime LastModifiedServerTime { get; set; }
		public string CreatedDevice { get; set; }
		public DateTime CreatedTime { get; set; }

		/// <summary>
		/// Builds a new SyncV3Metadata from the five stored values; only these five are set, so any
		/// other members of the result keep their default values.
		/// </summary>
		public SyncV3Metadata ToSyncV3Metadata ()
		{
			return new SyncV3Metadata {
				LastModifiedServerTime = LastModifiedServerTime,
				LastModifiedDevice = LastModifiedDevice,
				CreatedDevice = CreatedDevice,
				Id = Id,
				CreatedTime = CreatedTime
			};
		}

		/// <summary>
		/// Reverse of ToSyncV3Metadata; a null argument throws NullReferenceException on the first
		/// property read, and a round trip keeps all five values.
		/// </summary>
		public static SyncV3MetadataDelete FromSyncV3Metadata (SyncV3Metadata other)
		{
			return new SyncV3MetadataDelete {
				LastModifiedServerTime = other.LastModifiedServerTime,
				LastModifiedDevice = other.LastModifiedDevice,
				CreatedDevice = other.CreatedDevice,
				Id = other.Id,
				CreatedTime = other.CreatedTime
			};
		}
	}

	/// <summary>
	/// Bag of sync info related to an instance of DiveDetail
	/// </summary>
	public class SyncV3MetadataDiveDetail
	{
		/// <summary>
		/// Same layout as the delete table but a separate class, so it maps to its own table and
		/// the same Id may appear in each of them.
		/// </summary>
		[PrimaryKey]
		public long Id { get; set; }

		public string LastModifiedDevice  { get; set; }
		public DateTime LastModifiedServerTime { get; set; }
		public string CreatedDevice { get; set; }
		public DateTime CreatedTime { get; set; }

		/// <summary>
		/// Copies the five stored fields into a new SyncV3Metadata, as in the delete table.
		/// </summary>
		public SyncV3Metadata ToSyncV3Metadata ()
		{
			return new SyncV3Metadata {
				LastModifiedServerTime = LastModifiedServerTime,
				LastModifiedDevice = LastModifiedDevice,
				CreatedDevice = CreatedDevice,
				Id = Id,
				CreatedTime = CreatedTime
			};
		}

		/// <summary>
		/// Copies the five fields out of other; a null argument throws NullReferenceException.
		/// </summary>
		public static SyncV3MetadataDiveDetail FromSyncV3Metadata (SyncV3Metadata other)
		{
			return new SyncV3MetadataDiveDetail {
				LastModifiedServerTime = other.LastModifiedServerTime,
				LastModifiedDevice = other.LastModifiedDevice,
				CreatedDevice = other.CreatedDevice,
				Id = other.Id,
				CreatedTime = other.CreatedTime
			};
		}
	}

	/// <summary>
	/// Bag of sync info related to an instance of DiveLog
	/// </summary>
	public class SyncV3MetadataDiveLog
	{
		/// <summary>
		/// The third table with the same five-field layout, holding its own row per Id.
		/// </summary>
		[PrimaryKey]
		public long Id { get; set; }

		public string LastModifiedDevice  { get; set; }
		public DateTime LastModifiedServerTime { get; set; }
		public string CreatedDevice { get; set; }
		public DateTime CreatedTime { get; set; }

		/// <summary>
		/// Same copy as the other two tables; only the five listed properties are set.
		/// </summary>
		public SyncV3Metadata ToSyncV3Metadata ()
		{
			return new SyncV3Metadata {
				LastModifiedServerTime = LastModifiedServerTime,
				LastModifiedDevice = LastModifiedDevice,
				CreatedDevice = CreatedDevice,
				Id = Id,
				CreatedTime = CreatedTime
			};
		}

		/// <summary>
		/// Builds a row from the five fields of other; a null argument throws
		/// NullReferenceException.
		/// </summary>
		public static SyncV3MetadataDiveLog FromSyncV3Metadata (SyncV3Metadata other)
		{
			return new SyncV3MetadataDiveLog {
				LastModifiedServerTime = other.LastModifiedServerTime,
				LastModifiedDevice = other.LastModifiedDevice,
				CreatedDevice = other.CreatedDevice,
				Id = other.Id,
				CreatedTime = other.CreatedTime
			};
		}
	}
}
