/*
 * Turns the raw bytes of a version-7 native dive log into a single DiveLog. GetDiveLogs walks the
 * bytes in fixed 32-byte records and reads the type id in each record's first byte. It hands the
 * record to a matching parse method: opening records fill DiveLogHeader, closing records fill
 * DiveLogFooter, dive samples become DiveLogRecord entries spaced ten seconds apart, and a
 * two-byte-marked final record replaces FinalLog. The methods share only the DiveLog being built,
 * which is passed in and returned. After all bytes are consumed, applyMetaData overlays serial
 * number, dive number, start time and database version from the PNFv7MetaData.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.DiveLogParser;
using Assets.Scripts.DiveLogParser.Metadata;
using Assets.Scripts.DiveLogParser.Utility;
using Assets.Scripts.Extensions;
using System.Diagnostics.CodeAnalysis;
using Assets.Scripts.Utility;

namespace Assets.Scripts.DiveLogParser.PNF
{
  /// <summary>
  /// Every member other than the methods is a constant, so a GetDiveLogs call keeps its working
  /// state in locals and in the DiveLog it builds, and separate calls share nothing. Offsets below
  /// are byte positions counted from the first byte of one 32-byte record, whose byte 0 is the
  /// record type. The same position means a different field in each record type, which is why
  /// several constant groups restart at 0x01.
  /// </summary>
  [SuppressMessage("ReSharper", "InconsistentNaming", Justification = "Requirement based names")]
  [SuppressMessage("ReSharper", "IdentifierTypo", Justification = "Consistent with existing Diveconsole parser code.")]
  [SuppressMessage("ReSharper", "FunctionComplexityOverflow", Justification = "Direct port of diveconsole parser code")]
  [SuppressMessage("ReSharper", "CyclomaticComplexity", Justification = "Direct port of diveconsole parser code")]
  public class PetrelNativeLogV7Parser : IDiveLogParser
  {
    #region parser Constants
    // Defines for the types of records in the log file.
    private const uint LOG_RECORD_TYPE_DIVE_SAMPLE = 0x01;
    /// <summary>
    /// Freedive samples have no case in GetDiveLogs, so a record with this id falls to the default
    /// branch and is skipped whole. Only the 0x01 dive sample produces DiveLogRecord entries.
    /// </summary>
    private const uint LOG_RECORD_TYPE_FREEDIVE_SAMPLE = 0x02;

    /// <summary>
    /// Opening records 0 to 5 each carry part of the settings in force at the start of the dive and
    /// are read into DiveLogHeader by parseOpeningRecord0 to parseOpeningRecord5. Their order in
    /// the bytes is not checked. parseOpeningRecord4 copies a unit value that parseOpeningRecord0
    /// writes, so record 0 has to be read before record 4 for that copy to see it.
    /// </summary>
    private const uint LOG_RECORD_TYPE_OPENING_0 = 0x10;
    private const uint LOG_RECORD_TYPE_OPENING_1 = 0x11;
    private const uint LOG_RECORD_TYPE_OPENING_2 = 0x12;
    private const uint LOG_RECORD_TYPE_OPENING_3 = 0x13;
    private const uint LOG_RECORD_TYPE_OPENING_4 = 0x14;
    private const uint LOG_RECORD_TYPE_OPENING_5 = 0x15;
    /// <summary>
    /// Opening records 6 and 7, like closing records 6 and 7, have no case in GetDiveLogs and are
    /// stepped over 32 bytes at a time.
    /// </summary>
    private const uint LOG_RECORD_TYPE_OPENING_6 = 0x16;
    private const uint LOG_RECORD_TYPE_OPENING_7 = 0x17;

    /// <summary>
    /// Closing records 0 to 5 share the opening layout and are read into DiveLogFooter, giving the
    /// same settings as they stood at the end of the dive. Closing record 0's timestamp also fixes
    /// the duration that applyMetaData preserves.
    /// </summary>
    private const uint LOG_RECORD_TYPE_CLOSING_0 = 0x20;
    private const uint LOG_RECORD_TYPE_CLOSING_1 = 0x21;
    private const uint LOG_RECORD_TYPE_CLOSING_2 = 0x22;
    private const uint LOG_RECORD_TYPE_CLOSING_3 = 0x23;
    private const uint LOG_RECORD_TYPE_CLOSING_4 = 0x24;
    private const uint LOG_RECORD_TYPE_CLOSING_5 = 0x25;
    private const uint LOG_RECORD_TYPE_CLOSING_6 = 0x26;
    private const uint LOG_RECORD_TYPE_CLOSING_7 = 0x27;

    /// <summary>
    /// Info events, DiveCAN events, button pushes and surface PPO2 records are not decoded;
    /// GetDiveLogs steps over each as one 32-byte record.
    /// </summary>
    private const uint LOG_RECORD_TYPE_INFO_EVENT = 0x30;
    private const uint LOG_RECORD_TYPE_DIVECAN_EVENT = 0x40;
    private const uint LOG_RECORD_TYPE_BUTTON_PUSH = 0x50;
    private const uint LOG_RECORD_TYPE_SURFACE_PPO2 = 0x60;

    /// <summary>
    /// Tissue records are likewise skipped by the default branch of GetDiveLogs.
    /// </summary>
    private const uint LOG_RECORD_TYPE_TISSUES_0 = 0x70;
    private const uint LOG_RECORD_TYPE_TISSUES_1 = 0x71;
    //Hole (unused) for 2 and 3.
    private const uint LOG_RECORD_TYPE_TISSUES_4 = 0x74;

    /// <summary>
    /// Validity-map records also land in the default branch and are skipped, so no decoded field is
    /// filtered by them.
    /// </summary>
    private const uint LOG_RECORD_TYPE_OPENING_0_VALIDITY_MAP = 0x80;
    //Hole (unused) for 0x81 to 0x86.
    private const uint LOG_RECORD_TYPE_OPENING_7_VALIDITY_MAP = 0x87;
    private const uint LOG_RECORD_TYPE_DIVE_SAMPLE_VALIDITY_MAP = 0x88;

    /// <summary>
    /// A final record is recognised only when a 0xFF type byte is followed by 0xFD in the next
    /// byte. A 0xFF without that second byte is treated as an unknown 32-byte record. The final
    /// record spans FINAL_RECORD_LENGTH bytes rather than 32.
    /// </summary>
    private const uint LOG_RECORD_TYPE_FINAL_LOG_BYTE_1 = 0xFF;
    private const uint LOG_RECORD_TYPE_FINAL_LOG_BYTE_2 = 0xFD;

    #region Dive Sample Constants
    //Flag Masks
    private const uint CIRCUIT_MASK = 0x01;
    /// <summary>
    /// Each one-bit mask is applied after the flag byte has been shifted right so the wanted bit
    /// sits in bit 0; the bit positions are in parseDiveSample.
    /// </summary>
    private const uint GASSWITCH_MASK = 0x01;
    private const uint SETPOINTTYPE_MASK = 0x01;
    private const uint EXTERNALPPO2_MASK = 0x01;
    /// <summary>
    /// Two bits wide, so the solenoid count read from bits 6 and 7 ranges from 0 to 3.
    /// </summary>
    private const uint SOLENOIDFIREDCOUNT_MASK = 0x3;
    private const uint BATTERYVOLTAGE_MASK = 0xFF;
    #endregion
    #region Target 1 EEPROM Offset Constants

    // Operational Information Constants.
    private const uint DIVE_SAMPLE_IDENTIFIER_OFFSET = 0;
    /// <summary>
    /// Dive sample layout. Two-byte values are big-endian, with the 1st byte as the high byte, so
    /// bytes 0x01 and 0x2C combine to 300. Byte 11 of the sample is not read by parseDiveSample.
    /// </summary>
    private const uint DEPTH_1ST_BYTE_OFFSET = 1;
    private const uint DEPTH_2ND_BYTE_OFFSET = 2;
    private const uint NEXTSTOPDEPTH_1ST_BYTE_OFFSET = 3;
    private const uint NEXTSTOPDEPTH_2ND_BYTE_OFFSET = 4;
    private const uint TIMETOSURFACE_1ST_BYTE_OFFSET = 5;
    private const uint TIMETOSURFACE_2ND_BYTE_OFFSET = 6;
    private const uint AVERAGEPPO2_OFFSET = 7;
    private const uint CURRENTGASO2PERCENT_OFFSET = 8;
    private const uint CURRENTGASHEPERCENT_OFFSET = 9;
    /// <summary>
    /// Byte 10 has two meanings, chosen in parseDiveSample from the next stop depth: a
    /// no-decompression limit when that depth is 0, otherwise the time of the next stop.
    /// </summary>
    private const uint CURRENTNODECOLIMIT_OFFSET = 10;
    /// <summary>
    /// Packed flag byte: bit 0 gas switch needed, bit 1 external PPO2, bit 2 setpoint type, bit 3
    /// circuit switch type, bit 4 circuit mode, bits 6 and 7 solenoid fired count. Bit 5 is not
    /// read.
    /// </summary>
    private const uint GAS_OFFSET = 12;
    /// <summary>
    /// The three sensor millivolt bytes are not contiguous: water temperature sits at 14, between
    /// sensor 1 and sensor 2.
    /// </summary>
    private const uint SENSOR1MILLIVOLTS_OFFSET = 13;
    private const uint WATERTEMPERATURE_OFFSET = 14;
    private const uint SENSOR2MILLIVOLTS_OFFSET = 15;
    private const uint SENSOR3MILLIVOLTS_OFFSET = 16;
    /// <summary>
    /// Battery voltage is stored high byte first at 17 and 18 and divided by 100 in
    /// parseDiveSample.
    /// </summary>
    private const uint BATTERYVOLTAGE_OFFSET_MSB = 17;
    private const uint BATTERYVOLTAGE_OFFSET_LSB = 18;
    private const uint CURRENTPPO2SETPOINT_OFFSET = 19;
    /// <summary>
    /// Tank sensor 1 occupies bytes 20 and 21, while tank sensor 0 comes later at 28 and 29. Each
    /// pair forms a 16-bit message whose top four bits and low twelve bits are split apart in
    /// parseDiveSample.
    /// </summary>
    private const uint WAI_SENSOR_1_1ST_BYTE_OFFSET = 20;
    private const uint WAI_SENSOR_1_2ND_BYTE_OFFSET = 21;
    private const uint WAI_GAS_TIME_REMAIN_SENSOR_OFFSET = 22;

    /// <summary>
    /// Tank 0 bytes come after the fields at 23 to 27 and just before the SAC pair at 30 and 31,
    /// which fills the record to its last byte.
    /// </summary>
    private const uint WAI_SENSOR_0_1ST_BYTE_OFFSET = 28;
    private const uint WAI_SENSOR_0_2ND_BYTE_OFFSET = 29;

    // New VPM-B information fields.
    private const uint CENTRALNERVOUSSYSTEMPERCENTAGE_OFFSET = 23;
    private const uint DECOCEILING_OFFSET = 24;
    private const uint GF99_OFFSET = 25;
    private const uint ATPLUSFIVE_1ST_BYTE_OFFSET = 26;
    private const uint ATPLUSFIVE_2ND_BYTE_OFFSET = 27;
    //SAC Data in dive log begins in first byte of second 16 byte group.
    private const uint RESPIRATORY_MINUTE_VOLUME_1ST_BYTE_OFFSET = 30;
    /// <summary>
    /// With byte 30 this forms a big-endian value in hundredths that parseDiveSample scales by 0.01
    /// to get SAC.
    /// </summary>
    private const uint RESPIRATORY_MINUTE_VOLUME_2ND_BYTE_OFFSET = 31;
    #endregion
    #region Target 2 EEPROM Offset Constants
    // Offset in bytes from EEPROM_BASE_ADDR to the closing record start.
    private const uint FOOTER_OPENING_0_OFFSET = 0;
    private const uint FOOTER_OPENING_1_OFFSET = FOOTER_OPENING_0_OFFSET + 32;
    private const uint FOOTER_OPENING_2_OFFSET = FOOTER_OPENING_0_OFFSET + 64;
    private const uint FOOTER_OPENING_3_OFFSET = FOOTER_OPENING_0_OFFSET + 96;
    private const uint FOOTER_OPENING_4_OFFSET = FOOTER_OPENING_0_OFFSET + 128;
    private const uint FOOTER_OPENING_5_OFFSET = FOOTER_OPENING_0_OFFSET + 160;
    private const uint FOOTER_OPENING_6_OFFSET = FOOTER_OPENING_0_OFFSET + 192;
    private const uint FOOTER_OPENING_7_OFFSET = FOOTER_OPENING_0_OFFSET + 224;

    /// <summary>
    /// Closing record 0 layout, relative to the record start. Byte 1 is not read. The dive-number
    /// bytes at 2 and 3 are not read either, because parseClosingRecord0 sets the footer dive
    /// number to 0.
    /// </summary>
    private const uint FOOTER_RECORD_TYPE_OPENING_OFFSET = 0;
    private const uint FOOTER_DIVE_NUMBER_OFFSET_1ST_BYTE = 2;
    private const uint FOOTER_DIVE_NUMBER_OFFSET_2ND_BYTE = 3;
    private const uint FOOTER_MAX_DIVE_DEPTH_1ST_BYTE = 4;
    private const uint FOOTER_MAX_DIVE_DEPTH_2ND_BYTE = 5;
    /// <summary>
    /// Dive time spans three bytes, but only the low nibble of the 1st byte is kept. That gives a
    /// 20-bit count with a maximum of 1048575.
    /// </summary>
    private const uint FOOTER_DIVE_TIME_OFFSET_1ST_BYTE = 6;
    private const uint FOOTER_DIVE_TIME_OFFSET_2ND_BYTE = 7;
    private const uint FOOTER_DIVE_TIME_OFFSET_3RD_BYTE = 8;
    private const uint FOOTER_INTERNAL_BATTERY_VOLTAGE_OFFSET = 9;
    private const uint FOOTER_CNS_PERCENT_OFFSET_1ST_BYTE = 10;
    private const uint FOOTER_CNS_PERCENT_OFFSET_2ND_BYTE = 11;
    private const uint FOOTER_TIME_STAMP_OFFSET_1ST_BYTE = 12;
    private const uint FOOTER_TIME_STAMP_OFFSET_2ND_BYTE = 13;
    private const uint FOOTER_TIME_STAMP_OFFSET_3RD_BYTE = 14;
    private const uint FOOTER_TIME_STAMP_OFFSET_4TH_BYTE = 15;
    private const uint FOOTER_O2_SENSOR_STATUS_OFFSET = 16;
    private const uint FOOTER_LOW_PPO2_SET_POINT_OFFSET = 17;
    private const uint FOOTER_HIGH_PPO2_SET_POINT_OFFSET = 18;
    private const uint FOOTER_FIRMWARE_VERSION_OFFSET = 19;
    private const uint FOOTER_OC_GAS_0_O2PERCENT_OFFSET = 20;
    private const uint FOOTER_OC_GAS_1_O2PERCENT_OFFSET = 21;
    private const uint FOOTER_OC_GAS_2_O2PERCENT_OFFSET = 22;
    private const uint FOOTER_OC_GAS_3_O2PERCENT_OFFSET = 23;
    private const uint FOOTER_OC_GAS_4_O2PERCENT_OFFSET = 24;
    private const uint FOOTER_CC_GAS_0_O2PERCENT_OFFSET = 25;
    private const uint FOOTER_CC_GAS_1_O2PERCENT_OFFSET = 26;
    private const uint FOOTER_CC_GAS_2_O2PERCENT_OFFSET = 27;
    private const uint FOOTER_CC_GAS_3_O2PERCENT_OFFSET = 28;
    private const uint FOOTER_CC_GAS_4_O2PERCENT_OFFSET = 29;
    private const uint FOOTER_OC_GAS_0_HEPERCENT_OFFSET = 30;
    private const uint FOOTER_OC_GAS_1_HEPERCENT_OFFSET = 31;

    /// <summary>
    /// Offsets restart because these fields live in closing record 1, a separate 32-byte record.
    /// parseOpeningRecord1 reuses these same constants for the header, since opening record 1 has
    /// the same positions.
    /// </summary>
    private const uint FOOTER_OC_GAS_2_HEPERCENT_OFFSET = 0x01;
    private const uint FOOTER_OC_GAS_3_HEPERCENT_OFFSET = 0x02;
    private const uint FOOTER_OC_GAS_4_HEPERCENT_OFFSET = 0x03;
    private const uint FOOTER_CC_GAS_0_HEPERCENT_OFFSET = 0x04;
    private const uint FOOTER_CC_GAS_1_HEPERCENT_OFFSET = 0x05;
    private const uint FOOTER_CC_GAS_2_HEPERCENT_OFFSET = 0x06;
    private const uint FOOTER_CC_GAS_3_HEPERCENT_OFFSET = 0x07;
    private const uint FOOTER_CC_GAS_4_HEPERCENT_OFFSET = 0x08;
    private const uint FOOTER_SWITCH_UP_SETTING_OFFSET = 0x09;
    private const uint FOOTER_SWITCH_UP_DEPTH_OFFSET = 0x0A;
    private const uint FOOTER_SWITCH_DOWN_SETTING_OFFSET = 0x0B;
    private const uint FOOTER_SWITCH_DOWN_DEPTH_OFFSET = 0x0C;
    private const uint FOOTER_O2_SENSOR_MODE_OFFSET = 0x0D;
    private const uint FOOTER_GRADIENT_FACTOR_LOW = 0x0E;
    private const uint FOOTER_GRADIENT_FACTOR_HIGH = 0x0F;
    private const uint FOOTER_SURFACE_PRESSURE_1ST_BYTE_OFFSET = 0x10;
    private const uint FOOTER_SURFACE_PRESSURE_2ND_BYTE_OFFSET = 0x11;

    //Second 16 byte group
    private const uint FOOTER_ERROR_FLAGS_0_1ST_BYTE_OFFSET = 0x01;
    /// <summary>
    /// Closing record 2 layout. Two error-flag words and two acknowledgement words, four bytes
    /// each, fill bytes 1 to 16. Byte 17 is not read, and the decompression and PPO2 settings
    /// follow from 0x12.
    /// </summary>
    private const uint FOOTER_ERROR_FLAGS_0_2ND_BYTE_OFFSET = 0x02;
    private const uint FOOTER_ERROR_FLAGS_0_3RD_BYTE_OFFSET = 0x03;
    private const uint FOOTER_ERROR_FLAGS_0_4TH_BYTE_OFFSET = 0x04;
    private const uint FOOTER_ERROR_FLAGS_1_1ST_BYTE_OFFSET = 0x05;
    private const uint FOOTER_ERROR_FLAGS_1_2ND_BYTE_OFFSET = 0x06;
    private const uint FOOTER_ERROR_FLAGS_1_3RD_BYTE_OFFSET = 0x07;
    private const uint FOOTER_ERROR_FLAGS_1_4TH_BYTE_OFFSET = 0x08;

    private const uint FOOTER_ERROR_ACKS_0_1ST_BYTE_OFFSET = 0x09;
    private const uint FOOTER_ERROR_ACKS_0_2ND_BYTE_OFFSET = 0x0A;
    private const uint FOOTER_ERROR_ACKS_0_3RD_BYTE_OFFSET = 0x0B;
    private const uint FOOTER_ERROR_ACKS_0_4TH_BYTE_OFFSET = 0x0C;
    private const uint FOOTER_ERROR_ACKS_1_1ST_BYTE_OFFSET = 0x0D;
    private const uint FOOTER_ERROR_ACKS_1_2ND_BYTE_OFFSET = 0x0E;
    private const uint FOOTER_ERROR_ACKS_1_3RD_BYTE_OFFSET = 0x0F;
    private const uint FOOTER_ERROR_ACKS_1_4TH_BYTE_OFFSET = 0x10;

    private const uint FOOTER_DECO_MODEL = 0x12;
    private const uint FOOTER_VPMB_CONSERVATISM = 0x13;
    private const uint FOOTER_SOLENOID_DEPTH_COMPENSATION = 0x14;
    private const uint FOOTER_OCSC_MINIMUM_PPO2 = 0x15;
    private const uint FOOTER_OCSC_MAXIMUM_PPO2 = 0x16;
    private const uint FOOTER_OCSC_DECO_PPO2 = 0x17;
    private const uint FOOTER_CC_MINIMUM_PPO2 = 0x18;
    private const uint FOOTER_CC_MAXIMUM_PPO2 = 0x19;
    private const uint FOOTER_SENSOR_DISPLAY = 0x1A;
    private const uint FOOTER_DECO_VIOLATED_MESSAGE = 0x1B;
    private const uint FOOTER_LAST_STOP_DEPTH = 0x1C;
    private const uint FOOTER_END_DIVE_DELAY_1ST_BYTE_OFFSET = 0x1D;
    private const uint FOOTER_END_DIVE_DELAY_2ND_BYTE_OFFSET = 0x1E;
    private const uint FOOTER_CLOCK_FORMAT = 0x1F;

    /// <summary>
    /// Closing record 3 layout: display, salinity, sensor calibration and RMS values. Paired bytes
    /// are read high byte first.
    /// </summary>
    private const uint FOOTER_TITLE_COLOUR = 0x01;
    private const uint FOOTER_SHOW_PPO2_IN_OC_MODE = 0x02;
    private const uint FOOTER_SALINITY_1ST_BYTE_OFFSET = 0x03;
    private const uint FOOTER_SALINITY_2ND_BYTE_OFFSET = 0x04;
    private const uint FOOTER_GFS_VALUE = 0x05;
    private const uint FOOTER_CALIBRATION_STATUS = 0x06;
    private const uint FOOTER_SENSOR_1_CALIBRATION_VALUE_1ST_BYTE_OFFSET = 0x07;
    private const uint FOOTER_SENSOR_1_CALIBRATION_VALUE_2ND_BYTE_OFFSET = 0x08;
    private const uint FOOTER_SENSOR_2_CALIBRATION_VALUE_1ST_BYTE_OFFSET = 0x09;
    private const uint FOOTER_SENSOR_2_CALIBRATION_VALUE_2ND_BYTE_OFFSET = 0x0A;
    private const uint FOOTER_SENSOR_3_CALIBRATION_VALUE_1ST_BYTE_OFFSET = 0x0B;
    private const uint FOOTER_SENSOR_3_CALIBRATION_VALUE_2ND_BYTE_OFFSET = 0x0C;
    private const uint FOOTER_SENSOR_1_ADC_OFFSET = 0x0D;
    private const uint FOOTER_SENSOR_2_ADC_OFFSET = 0x0E;
    private const uint FOOTER_SENSOR_3_ADC_OFFSET = 0x0F;
    private const uint FOOTER_RMS_TEMP_ENABLED = 0x10;
    private const uint FOOTER_RMS_WARMUP_FLAGS = 0x11;
    private const uint FOOTER_RMS_READY_FLAGS = 0x12;
    private const uint FOOTER_RMS_SCRUBBER_STATE = 0x13;
    private const uint FOOTER_CURRENT_RCT_IN_MINUTES_1ST_BYTE_OFFSET = 0x14;
    private const uint FOOTER_CURRENT_RCT_IN_MINUTES_2ND_BYTE_OFFSET = 0x15;
    private const uint FOOTER_CURRENT_RST_IN_MINUTES_1ST_BYTE_OFFSET = 0x16;
    private const uint FOOTER_CURRENT_RST_IN_MINUTES_2ND_BYTE_OFFSET = 0x17;
    private const uint FOOTER_MINIMUM_RCT_IN_MINUTES_1ST_BYTE_OFFSET = 0x18;
    private const uint FOOTER_MINIMUM_RCT_IN_MINUTES_2ND_BYTE_OFFSET = 0x19;
    private const uint FOOTER_DIVE_TIME_RCT_IN_MINUTES_1ST_BYTE_OFFSET = 0x1A;
    private const uint FOOTER_DIVE_TIME_RCT_IN_MINUTES_2ND_BYTE_OFFSET = 0x1B;
    private const uint FOOTER_MINIMUM_RST_IN_MINUTES_1ST_BYTE_OFFSET = 0x1C;
    private const uint FOOTER_MINIMUM_RST_IN_MINUTES_2ND_BYTE_OFFSET = 0x1D;
    private const uint FOOTER_DIVE_TIME_RST_IN_MINUTES_1ST_BYTE_OFFSET = 0x1E;
    private const uint FOOTER_DIVE_TIME_RST_IN_MINUTES_2ND_BYTE_OFFSET = 0x1F;

    /// <summary>
    /// Closing record 4 layout. The set-2 error flag and acknowledgement words at 0x14 to 0x1B, and
    /// the AI bytes after them, belong to this same record.
    /// </summary>
    private const uint FOOTER_O2_DECOMPRESSION_MODE = 0x01;
    private const uint FOOTER_REVO_CO2_TEMP_GENDER = 0x02;
    private const uint FOOTER_CO2_TEMP_WEIGHT_1ST_BYTE_OFFSET = 0x03;
    private const uint FOOTER_CO2_TEMP_WEIGHT_2ND_BYTE_OFFSET = 0x04;

    private const uint FOOTER_BATTERY_VOLTAGE_1ST_BYTE_OFFSET = 0x05;
    private const uint FOOTER_BATTERY_VOLTAGE_2ND_BYTE_OFFSET = 0x06;
    private const uint FOOTER_BATTERY_GUAGE_AVAILABLE = 0x07;
    private const uint FOOTER_BATTERY_PERCENTAGE = 0x08;
    private const uint FOOTER_BATTERY_TYPE = 0x09;
    private const uint FOOTER_BATTERY_TYPE_SETTING = 0x0A;
    private const uint FOOTER_BATTERY_WARNING_LEVEL_1ST_BYTE_OFFSET = 0x0B;
    private const uint FOOTER_BATTERY_WARNING_LEVEL_2ND_BYTE_OFFSET = 0x0C;
    private const uint FOOTER_BATTERY_CRITICAL_LEVEL_1ST_BYTE_OFFSET = 0x0D;
    private const uint FOOTER_BATTERY_CRITICAL_LEVEL_2ND_BYTE_OFFSET = 0x0E;

    private const uint FOOTER_HSI_TRIM_LOCATION_SETTING = 0x0F;
    private const uint FOOTER_LOG_VERSION = 0x10;
    private const uint FOOTER_GAS_STATE_1ST_BYTE_OFFSET = 0x11;
    private const uint FOOTER_GAS_STATE_2ND_BYTE_OFFSET = 0x12;
    private const uint FOOTER_CURRENT_TEMPERATURE_UNITS = 0x13;

    private const uint FOOTER_ERROR_FLAGS_2_1ST_BYTE_OFFSET = 0x14;
    private const uint FOOTER_ERROR_FLAGS_2_2ND_BYTE_OFFSET = 0x15;
    private const uint FOOTER_ERROR_FLAGS_2_3RD_BYTE_OFFSET = 0x16;
    private const uint FOOTER_ERROR_FLAGS_2_4TH_BYTE_OFFSET = 0x17;

    private const uint FOOTER_ERROR_ACKS_2_1ST_BYTE_OFFSET = 0x18;
    private const uint FOOTER_ERROR_ACKS_2_2ND_BYTE_OFFSET = 0x19;
    private const uint FOOTER_ERROR_ACKS_2_3RD_BYTE_OFFSET = 0x1A;
    private const uint FOOTER_ERROR_ACKS_2_4TH_BYTE_OFFSET = 0x1B;
    private const uint FOOTER_AI_MODE = 0x1C;
    private const uint FOOTER_GTR_MODE = 0x1D;
    private const uint FOOTER_AI_UNIT = 0x1E;
    private const uint FOOTER_UNUSED = 0x1F;
    /// <summary>
    /// Offsets restart for closing record 5, which holds two AI tank blocks, T1 then T2. Each block
    /// is three serial bytes followed by tank size, maximum pressure and reserve pressure as
    /// big-endian pairs.
    /// </summary>
    private const uint FOOTER_AI_T1_SERIAL_NUMBER_1ST_BYTE_OFFSET = 0x1;
    private const uint FOOTER_AI_T1_SERIAL_NUMBER_2ND_BYTE_OFFSET = 0x2;
    private const uint FOOTER_AI_T1_SERIAL_NUMBER_3RD_BYTE_OFFSET = 0x3;
    private const uint FOOTER_AI_T1_TANK_SIZE_1ST_BYTE_OFFSET = 0x4;
    private const uint FOOTER_AI_T1_TANK_SIZE_2ND_BYTE_OFFSET = 0x5;
    private const uint FOOTER_AI_T1_MAX_PRESSURE_1ST_BYTE_OFFSET = 0x6;
    private const uint FOOTER_AI_T1_MAX_PRESSURE_2ND_BYTE_OFFSET = 0x7;
    private const uint FOOTER_AI_T1_RESERVE_PRESSURE_1ST_BYTE_OFFSET = 0x8;
    private const uint FOOTER_AI_T1_RESERVE_PRESSURE_2ND_BYTE_OFFSET = 0x9;
    private const uint FOOTER_AI_T2_SERIAL_NUMBER_1ST_BYTE_OFFSET = 0xA;
    private const uint FOOTER_AI_T2_SERIAL_NUMBER_2ND_BYTE_OFFSET = 0xB;
    private const uint FOOTER_AI_T2_SERIAL_NUMBER_3RD_BYTE_OFFSET = 0xC;
    private const uint FOOTER_AI_T2_TANK_SIZE_1ST_BYTE_OFFSET = 0xD;
    private const uint FOOTER_AI_T2_TANK_SIZE_2ND_BYTE_OFFSET = 0xE;
    private const uint FOOTER_AI_T2_MAX_PRESSURE_1ST_BYTE_OFFSET = 0xF;
    private const uint FOOTER_AI_T2_MAX_PRESSURE_2ND_BYTE_OFFSET = 0x10;
    private const uint FOOTER_AI_T2_RESERVE_PRESSURE_1ST_BYTE_OFFSET = 0x11;
    private const uint FOOTER_AI_T2_RESERVE_PRESSURE_2ND_BYTE_OFFSET = 0x12;

    /// <summary>
    /// Opening record 0 layout. The HEADER_ offsets are int while the FOOTER_ ones are uint.
    /// Because they are non-negative constants, they convert implicitly when added to the uint
    /// record offset, so both index the byte array the same way.
    /// </summary>
    private const int HEADER_DIVE_NUMBER_OFFSET_1ST_BYTE = 0x02;
    private const int HEADER_DIVE_NUMBER_OFFSET_2ND_BYTE = 0x03;
    private const int HEADER_GRADIENT_FACTOR_LOW_OFFSET = 0x04;
    private const int HEADER_GRADIENT_FACTOR_HIGH_OFFSET = 0x05;
    private const int HEADER_SURFACE_TIME_OFFSET_1ST_BYTE = 0x06;
    private const int HEADER_SURFACE_TIME_OFFSET_2ND_BYTE = 0x07;

    private const int HEADER_UNIT_SYSTEM_OFFSET = 0x08;

    private const int HEADER_INTERNAL_BATTERY_VOLTAGE_OFFSET = 0x09;
    private const int HEADER_CNS_PERCENT_OFFSET_1ST_BYTE = 0x0A;
    private const int HEADER_CNS_PERCENT_OFFSET_2ND_BYTE = 0x0B;
    private const int HEADER_TIME_STAMP_OFFSET_1ST_BYTE = 0x0C;
    private const int HEADER_TIME_STAMP_OFFSET_2ND_BYTE = 0x0D;
    private const int HEADER_TIME_STAMP_OFFSET_3RD_BYTE = 0x0E;
    private const int HEADER_TIME_STAMP_OFFSET_4TH_BYTE = 0x0F;
    private const int HEADER_O2_SENSOR_STATUS_OFFSET = 0x10;
    private const int HEADER_LOW_PPO2_SET_POINT_OFFSET = 0x11;
    private const int HEADER_HIGH_PPO2_SET_POINT_OFFSET = 0x12;
    private const int HEADER_FIRMWARE_VERSION_OFFSET = 0x13;
    private const int HEADER_OC_GAS_0_O2PERCENT_OFFSET = 0x14;
    private const int HEADER_OC_GAS_1_O2PERCENT_OFFSET = 0x15;
    private const int HEADER_OC_GAS_2_O2PERCENT_OFFSET = 0x16;
    private const int HEADER_OC_GAS_3_O2PERCENT_OFFSET = 0x17;
    private const int HEADER_OC_GAS_4_O2PERCENT_OFFSET = 0x18;
    private const int HEADER_CC_GAS_0_O2PERCENT_OFFSET = 0x19;
    private const int HEADER_CC_GAS_1_O2PERCENT_OFFSET = 0x1A;
    private const int HEADER_CC_GAS_2_O2PERCENT_OFFSET = 0x1B;
    private const int HEADER_CC_GAS_3_O2PERCENT_OFFSET = 0x1C;
    private const int HEADER_CC_GAS_4_O2PERCENT_OFFSET = 0x1D;
    private const int HEADER_OC_GAS_0_HEPERCENT_OFFSET = 0x1E;
    private const int HEADER_OC_GAS_1_HEPERCENT_OFFSET = 0x1F;
    /// <summary>
    /// Offsets restart for opening record 1, which holds the remaining helium percentages, switch
    /// settings, surface pressure and serial number.
    /// </summary>
    private const int HEADER_OC_GAS_2_HEPERCENT_OFFSET = 0x01;
    private const int HEADER_OC_GAS_3_HEPERCENT_OFFSET = 0x02;
    private const int HEADER_OC_GAS_4_HEPERCENT_OFFSET = 0x03;
    private const int HEADER_CC_GAS_0_HEPERCENT_OFFSET = 0x04;
    private const int HEADER_CC_GAS_1_HEPERCENT_OFFSET = 0x05;
    private const int HEADER_CC_GAS_2_HEPERCENT_OFFSET = 0x06;
    private const int HEADER_CC_GAS_3_HEPERCENT_OFFSET = 0x07;
    private const int HEADER_CC_GAS_4_HEPERCENT_OFFSET = 0x08;
    private const int HEADER_SWITCH_UP_SETTING_OFFSET = 0x09;
    private const int HEADER_SWITCH_UP_DEPTH_OFFSET = 0x0A;
    private const int HEADER_SWITCH_DOWN_SETTING_OFFSET = 0x0B;
    private const int HEADER_SWITCH_DOWN_DEPTH_OFFSET = 0x0C;
    private const int HEADER_O2_SENSOR_MODE_OFFSET = 0x0D;
    private const int HEADER_GRADIENT_FACTOR_LOW = 0x0E;
    private const int HEADER_GRADIENT_FACTOR_HIGH = 0x0F;
    private const int HEADER_SURFACE_PRESSURE_1ST_BYTE_OFFSET = 0x10;
    private const int HEADER_SURFACE_PRESSURE_2ND_BYTE_OFFSET = 0x11;
    /// <summary>
    /// Serial number, four bytes high byte first, which parseOpeningRecord1 stores into FinalLog. A
    /// later final record or applyMetaData replaces it.
    /// </summary>
    private const int HEADER_SERIAL_NUMBER_1ST_BYTE_OFFSET = 0x12;
    private const int HEADER_SERIAL_NUMBER_2ND_BYTE_OFFSET = 0x13;
    private const int HEADER_SERIAL_NUMBER_3RD_BYTE_OFFSET = 0x14;
    private const int HEADER_SERIAL_NUMBER_4TH_BYTE_OFFSET = 0x15;

    //Second 16 byte group.
    private const int HEADER_ERROR_FLAGS_0_1ST_BYTE_OFFSET = 0x01;
    /// <summary>
    /// Opening record 2 layout, matching closing record 2 byte for byte.
    /// </summary>
    private const int HEADER_ERROR_FLAGS_0_2ND_BYTE_OFFSET = 0x02;
    private const int HEADER_ERROR_FLAGS_0_3RD_BYTE_OFFSET = 0x03;
    private const int HEADER_ERROR_FLAGS_0_4TH_BYTE_OFFSET = 0x04;
    private const int HEADER_ERROR_FLAGS_1_1ST_BYTE_OFFSET = 0x05;
    private const int HEADER_ERROR_FLAGS_1_2ND_BYTE_OFFSET = 0x06;
    private const int HEADER_ERROR_FLAGS_1_3RD_BYTE_OFFSET = 0x07;
    private const int HEADER_ERROR_FLAGS_1_4TH_BYTE_OFFSET = 0x08;
    private const int HEADER_ERROR_ACKS_0_1ST_BYTE_OFFSET = 0x09;
    private const int HEADER_ERROR_ACKS_0_2ND_BYTE_OFFSET = 0x0A;
    private const int HEADER_ERROR_ACKS_0_3RD_BYTE_OFFSET = 0x0B;
    private const int HEADER_ERROR_ACKS_0_4TH_BYTE_OFFSET = 0x0C;
    private const int HEADER_ERROR_ACKS_1_1ST_BYTE_OFFSET = 0x0D;
    private const int HEADER_ERROR_ACKS_1_2ND_BYTE_OFFSET = 0x0E;
    private const int HEADER_ERROR_ACKS_1_3RD_BYTE_OFFSET = 0x0F;
    private const int HEADER_ERROR_ACKS_1_4TH_BYTE_OFFSET = 0x10;
    private const int HEADER_DECO_MODEL = 0x12;
    private const int HEADER_VPMB_CONSERVATISM = 0x13;
    private const int HEADER_SOLENOID_DEPTH_COMPENSATION = 0x14;
    private const int HEADER_OCSC_MINIMUM_PPO2 = 0x15;
    private const int HEADER_OCSC_MAXIMUM_PPO2 = 0x16;
    private const int HEADER_OCSC_DECO_PPO2 = 0x17;
    private const int HEADER_CC_MINIMUM_PPO2 = 0x18;
    private const int HEADER_CC_MAXIMUM_PPO2 = 0x19;
    private const int HEADER_SENSOR_DISPLAY = 0x1A;
    private const int HEADER_DECO_VIOLATED_MESSAGE = 0x1B;
    private const int HEADER_LAST_STOP_DEPTH = 0x1C;

    private const int HEADER_END_DIVE_DELAY_1ST_BYTE_OFFSET = 0x1D;
    private const int HEADER_END_DIVE_DELAY_2ND_BYTE_OFFSET = 0x1E; //Bits 12-0

    private const int HEADER_CLOCK_FORMAT = 0x1F;

    //Third 16 byte group.
    private const int HEADER_TITLE_COLOUR = 0x01;
    /// <summary>
    /// Opening record 3 layout, matching closing record 3.
    /// </summary>
    private const int HEADER_SHOW_PPO2_IN_OC_MODE = 0x02;
    private const int HEADER_SALINITY_1ST_BYTE_OFFSET = 0x03;
    private const int HEADER_SALINITY_2ND_BYTE_OFFSET = 0x04;
    private const int HEADER_GFS_VALUE = 0x05;
    private const int HEADER_CALIBRATION_STATUS = 0x06;
    private const int HEADER_SENSOR_1_CALIBRATION_VALUE_1ST_BYTE_OFFSET = 0x07;
    private const int HEADER_SENSOR_1_CALIBRATION_VALUE_2ND_BYTE_OFFSET = 0x08;
    private const int HEADER_SENSOR_2_CALIBRATION_VALUE_1ST_BYTE_OFFSET = 0x09;
    private const int HEADER_SENSOR_2_CALIBRATION_VALUE_2ND_BYTE_OFFSET = 0x0A;
    private const int HEADER_SENSOR_3_CALIBRATION_VALUE_1ST_BYTE_OFFSET = 0x0B;
    private const int HEADER_SENSOR_3_CALIBRATION_VALUE_2ND_BYTE_OFFSET = 0x0C;
    private const int HEADER_SENSOR_1_ADC_OFFSET = 0x0D;
    private const int HEADER_SENSOR_2_ADC_OFFSET = 0x0E;
    private const int HEADER_SENSOR_3_ADC_OFFSET = 0x0F;
    private const int HEADER_RMS_TEMP_ENABLED = 0x10;
    private const int HEADER_RMS_WARMUP_FLAGS = 0x11;
    private const int HEADER_RMS_READY_FLAGS = 0x12;
    private const int HEADER_RMS_SCRUBBER_STATE = 0x13;

    private const int HEADER_CURRENT_RCT_IN_MINUTES_1ST_BYTE_OFFSET = 0x14;
    private const int HEADER_CURRENT_RCT_IN_MINUTES_2ND_BYTE_OFFSET = 0x15;
    private const int HEADER_CURRENT_RST_IN_MINUTES_1ST_BYTE_OFFSET = 0x16;
    private const int HEADER_CURRENT_RST_IN_MINUTES_2ND_BYTE_OFFSET = 0x17;
    private const int HEADER_MINIMUM_RCT_IN_MINUTES_1ST_BYTE_OFFSET = 0x18;
    private const int HEADER_MINIMUM_RCT_IN_MINUTES_2ND_BYTE_OFFSET = 0x19;
    private const int HEADER_DIVE_TIME_RCT_IN_MINUTES_1ST_BYTE_OFFSET = 0x1A;
    private const int HEADER_DIVE_TIME_RCT_IN_MINUTES_2ND_BYTE_OFFSET = 0x1B;
    private const int HEADER_MINIMUM_RST_IN_MINUTES_1ST_BYTE_OFFSET = 0x1C;
    private const int HEADER_MINIMUM_RST_IN_MINUTES_2ND_BYTE_OFFSET = 0x1D;
    private const int HEADER_DIVE_TIME_RST_IN_MINUTES_1ST_BYTE_OFFSET = 0x1E;
    private const int HEADER_DIVE_TIME_RST_IN_MINUTES_2ND_BYTE_OFFSET = 0x1F;

    //Fourth 16 byte group.
    private const int HEADER_O2_DECOMPRESSION_MODE = 0x01;
    /// <summary>
    /// Opening record 4 layout, matching closing record 4.
    /// </summary>
    private const int HEADER_REVO_CO2_TEMP_GENDER = 0x02;
    private const int HEADER_CO2_TEMP_WEIGHT_1ST_BYTE_OFFSET = 0x03;
    private const int HEADER_CO2_TEMP_WEIGHT_2ND_BYTE_OFFSET = 0x04;

    private const int HEADER_BATTERY_VOLTAGE_1ST_BYTE_OFFSET = 0x05;
    private const int HEADER_BATTERY_VOLTAGE_2ND_BYTE_OFFSET = 0x06;
    private const int HEADER_BATTERY_GUAGE_AVAILABLE = 0x07;
    private const int HEADER_BATTERY_PERCENTAGE = 0x08;
    private const int HEADER_BATTERY_TYPE = 0x09;
    private const int HEADER_BATTERY_TYPE_SETTING = 0x0A;
    private const int HEADER_BATTERY_WARNING_LEVEL_1ST_BYTE_OFFSET = 0x0B;
    private const int HEADER_BATTERY_WARNING_LEVEL_2ND_BYTE_OFFSET = 0x0C;
    private const int HEADER_BATTERY_CRITICAL_LEVEL_1ST_BYTE_OFFSET = 0x0D;
    private const int HEADER_BATTERY_CRITICAL_LEVEL_2ND_BYTE_OFFSET = 0x0E;
    private const int HEADER_HSI_TRIM_LOCATION_SETTING = 0x0F;
    private const int HEADER_LOG_VERSION = 0x10;

    private const int HEADER_GAS_STATE_1ST_BYTE_OFFSET = 0x11;
    private const int HEADER_GAS_STATE_2ND_BYTE_OFFSET = 0x12;
    private const int HEADER_CURRENT_TEMPERATURE_UNITS = 0x13;

    //Fifth 16 byte group.
    private const int HEADER_ERROR_FLAGS_2_1ST_BYTE_OFFSET = 0x14;
    /// <summary>
    /// parseOpeningRecord4 reads the set-2 error flags and acknowledgements from the same 32-byte
    /// record as the fields just above.
    /// </summary>
    private const int HEADER_ERROR_FLAGS_2_2ND_BYTE_OFFSET = 0x15;
    private const int HEADER_ERROR_FLAGS_2_3RD_BYTE_OFFSET = 0x16;
    private const int HEADER_ERROR_FLAGS_2_4TH_BYTE_OFFSET = 0x17;

    private const int HEADER_ERROR_ACKS_2_1ST_BYTE_OFFSET = 0x18;
    private const int HEADER_ERROR_ACKS_2_2ND_BYTE_OFFSET = 0x19;
    private const int HEADER_ERROR_ACKS_2_3RD_BYTE_OFFSET = 0x1A;
    private const int HEADER_ERROR_ACKS_2_4TH_BYTE_OFFSET = 0x1B;
    private const int HEADER_AI_MODE = 0x1C;
    private const int HEADER_GTR_MODE = 0x1D;
    private const int HEADER_AI_UNIT = 0x1E;
    private const int HEADER_UNUSED = 0x1F;
    /// <summary>
    /// Offsets restart for opening record 5, which is laid out like closing record 5.
    /// </summary>
    private const int HEADER_AI_T1_SERIAL_NUMBER_1ST_BYTE_OFFSET = 0x1;
    private const int HEADER_AI_T1_SERIAL_NUMBER_2ND_BYTE_OFFSET = 0x2;
    private const int HEADER_AI_T1_SERIAL_NUMBER_3RD_BYTE_OFFSET = 0x3;
    private const int HEADER_AI_T1_TANK_SIZE_1ST_BYTE_OFFSET = 0x4;
    private const int HEADER_AI_T1_TANK_SIZE_2ND_BYTE_OFFSET = 0x5;
    private const int HEADER_AI_T1_MAX_PRESSURE_1ST_BYTE_OFFSET = 0x6;
    private const int HEADER_AI_T1_MAX_PRESSURE_2ND_BYTE_OFFSET = 0x7;
    private const int HEADER_AI_T1_RESERVE_PRESSURE_1ST_BYTE_OFFSET = 0x8;
    private const int HEADER_AI_T1_RESERVE_PRESSURE_2ND_BYTE_OFFSET = 0x9;
    private const int HEADER_AI_T2_SERIAL_NUMBER_1ST_BYTE_OFFSET = 0xA;
    private const int HEADER_AI_T2_SERIAL_NUMBER_2ND_BYTE_OFFSET = 0xB;
    private const int HEADER_AI_T2_SERIAL_NUMBER_3RD_BYTE_OFFSET = 0xC;
    private const int HEADER_AI_T2_TANK_SIZE_1ST_BYTE_OFFSET = 0xD;
    private const int HEADER_AI_T2_TANK_SIZE_2ND_BYTE_OFFSET = 0xE;
    private const int HEADER_AI_T2_MAX_PRESSURE_1ST_BYTE_OFFSET = 0xF;
    private const int HEADER_AI_T2_MAX_PRESSURE_2ND_BYTE_OFFSET = 0x10;
    private const int HEADER_AI_T2_RESERVE_PRESSURE_1ST_BYTE_OFFSET = 0x11;
    private const int HEADER_AI_T2_RESERVE_PRESSURE_2ND_BYTE_OFFSET = 0x12;

    /// <summary>
    /// Final record layout. Bytes 0 and 1 are the 0xFF, 0xFD marker checked in GetDiveLogs.
    /// parseFinalLog reads bytes 2 to 0x0F and nothing after them, although the record spans 128
    /// bytes.
    /// </summary>
    private const int FINAL_LOG_RECORD_ID_1 = 0x00;
    private const int FINAL_LOG_RECORD_ID_2 = 0x01;
    /// <summary>
    /// Unlike the other multi-byte fields, the serial here is little-endian: SERIAL_1 is the low
    /// byte and SERIAL_4 the high byte.
    /// </summary>
    private const int FINAL_LOG_SERIAL_1 = 0x02;
    private const int FINAL_LOG_SERIAL_2 = 0x03;
    private const int FINAL_LOG_SERIAL_3 = 0x04;
    private const int FINAL_LOG_SERIAL_4 = 0x05;
    private const int FINAL_LOG_NEXT_EEPROM_ADDRESS_1 = 0x06;
    private const int FINAL_LOG_NEXT_EEPROM_ADDRESS_2 = 0x07;
    private const int FINAL_LOG_NEXT_EEPROM_ADDRESS_3 = 0x08;
    private const int FINAL_LOG_CHECKSUM = 0x09;
    private const int FINAL_LOG_SOFTWARE_VERSION = 0x0A;
    private const int FINAL_LOG_COMPUTER_MODEL = 0x0B;
    private const int FINAL_LOG_LOG_VERSION = 0x0C;
    private const int FINAL_LOG_PRODUCT = 0x0D;
    private const int FINAL_LOG_FEATURES_1 = 0x0E;
    private const int FINAL_LOG_FEATURES_2 = 0x0F;

    /// <summary>
    /// Standard .NET format string for uppercase hexadecimal with no zero padding, so a byte 0x0A
    /// prints as A, not 0A.
    /// </summary>
    private const string HEXADECIMAL_FORMAT = "X";

    private const uint DIVE_NUMBER_VALID = 0xFF;

    /// <summary>
    /// Stride of every record except the final one. GetDiveLogs advances the offset by this much
    /// after each opening, closing, sample, unknown or unmatched 0xFF record.
    /// </summary>
    private const uint SELECTIVE_LOG_DATA_LENGTH = 32;
    /// <summary>
    /// 128 bytes: the final record is four ordinary records long.
    /// </summary>
    private const uint FINAL_RECORD_LENGTH = SELECTIVE_LOG_DATA_LENGTH * 4;
    private const uint INFO_EVENTS_LENGTH = SELECTIVE_LOG_DATA_LENGTH * 80;

    /// <summary>
    /// Sample spacing: the n-th dive sample, counting from 0, gets time n times this value. This
    /// matches the 10000 ms SampleRateMs set in GetDiveLogs.
    /// </summary>
    private const int RECORD_TIME_INCREMENT = 10; // in seconds

    #endregion
    #region Selective Log Mode - Target 2
    /// <summary>
    /// Bits 0 to 2 select sensors 1 to 3. The same masks decode both the O2 sensor status byte and
    /// the calibration status byte.
    /// </summary>
    private const uint O2_SENSOR_1_MASK = 1 << 0;
    private const uint O2_SENSOR_2_MASK = 1 << 1;
    private const uint O2_SENSOR_3_MASK = 1 << 2;

    #endregion
    #region Predator Selective Log Format 6

    private const uint PREDATOR_FRMT_6_SELECTIVE_BATTERYVOLTAGE_1ST_BYTE_OFFSET = 16;
    private const uint PREDATOR_FRMT_6_SELECTIVE_BATTERYVOLTAGE_2ND_BYTE_OFFSET = 17;

    private const uint PREDATOR_FRMT_6_CIRCUIT_MASK = 1 << 0;

    private const uint PNF_RECORD_SIZE = 32;
    #endregion
   #endregion
    /// <summary>
    /// Parses one raw log into exactly one DiveLog, returned as a one-element list. Records may
    /// come in any order. A repeated record type overwrites what an earlier one wrote, except dive
    /// samples, which are appended in byte order. The array is assumed to hold whole records: each
    /// parse method reads at fixed offsets from the record start, so a record cut short at the end
    /// makes the array indexer throw IndexOutOfRangeException.
    /// </summary>
    public List<DiveLog> GetDiveLogs(RawDiveLog rawDiveLog)
    {
      var metaData = rawDiveLog.MetaData;
      var logData = rawDiveLog.DiveLogBytes;

      // Missing metadata is rejected before any record is parsed, because applyMetaData needs it
      // at the end.
      if (metaData == null)
      {
        throw new ArgumentNullException("metaData");
      }

      // The comparison is on the exact runtime type, so a subclass of PNFv7MetaData is rejected as
      // well, not only unrelated metadata types.
      if (metaData.GetType() != typeof (PNFv7MetaData))
      {
        throw new ArgumentException("PNFv7 parser expects a PNFv7Metadata, " +
                                    "but was handed a " + metaData.GetType());
      }

      // Product starts at -1 as a sentinel. applyMetaData fills it from the hardware type only if
      // no final record replaced FinalLog, because parseFinalLog writes a byte value from 0 to
      // 255.
      var diveLog = new DiveLog
      {
        DiveLogHeader = new DiveLogHeader(),
        FinalLog = new FinalLog {Product = -1},
        DiveLogFooter = new DiveLogFooter()
      };
      // Ten seconds in milliseconds, the same spacing RECORD_TIME_INCREMENT gives the sample
      // times.
      diveLog.DiveLogHeader.SampleRateMs = 10*1000;
      var diveLogRecords = new List<DiveLogRecord>();
      // offset always points at the first byte of a record. Every branch of the switch advances it
      // by at least 32, so the loop cannot stall, and it ends once offset reaches or passes the
      // array length.
      uint offset = 0;
      while (offset < logData.Length)
      {
        // Byte 0 of each record is its type id and selects the parse method.
        uint logTypeId = logData[offset];
        switch (logTypeId)
        {
          case LOG_RECORD_TYPE_OPENING_0:
            diveLog = parseOpeningRecord0(logData, offset, diveLog);
            offset += SELECTIVE_LOG_DATA_LENGTH;
            break;
          case LOG_RECORD_TYPE_OPENING_1:
            diveLog = parseOpeningRecord1(logData, offset, diveLog);
            offset += SELECTIVE_LOG_DATA_LENGTH;
            break;
          case LOG_RECORD_TYPE_OPENING_2:
            diveLog = parseOpeningRecord2(logData, offset, diveLog);
            offset += SELECTIVE_LOG_DATA_LENGTH;
            break;
          case LOG_RECORD_TYPE_OPENING_3:
            diveLog = parseOpeningRecord3(logData, offset, diveLog);
            offset += SELECTIVE_LOG_DATA_LENGTH;
            break;
          case LOG_RECORD_TYPE_OPENING_4:
            diveLog = parseOpeningRecord4(logData, offset, diveLog);
            offset += SELECTIVE_LOG_DATA_LENGTH;
            break;
          case LOG_RECORD_TYPE_OPENING_5:
            diveLog = parseOpeningRecord5(logData, offset, diveLog);
            offset += SELECTIVE_LOG_DATA_LENGTH;
            break;
          case LOG_RECORD_TYPE_DIVE_SAMPLE:
            // Sample time comes from how many samples are already in the list: the first gets 0
            // and the fourth gets 3 × 10 = 30 seconds. Records of other types between samples do
            // not advance this clock.
            int time = RECORD_TIME_INCREMENT;
            var currentRecord = parseDiveSample(logData, offset, diveLogRecords.Count * time);
            diveLogRecords.Add(currentRecord);
            offset += SELECTIVE_LOG_DATA_LENGTH;
            break;
          case LOG_RECORD_TYPE_CLOSING_0:
            diveLog = parseClosingRecord0(logData, offset, diveLog);
            offset += SELECTIVE_LOG_DATA_LENGTH;
            break;
          case LOG_RECORD_TYPE_CLOSING_1:
            diveLog = parseClosingRecord1(logData, offset, diveLog);
            offset += SELECTIVE_LOG_DATA_LENGTH;
            break;
          case LOG_RECORD_TYPE_CLOSING_2:
            diveLog = parseClosingRecord2(logData, offset, diveLog);
            offset += SELECTIVE_LOG_DATA_LENGTH;
            break;
          case LOG_RECORD_TYPE_CLOSING_3:
            diveLog = parseClosingRecord3(logData, offset, diveLog);
            offset += SELECTIVE_LOG_DATA_LENGTH;
            break;
          case LOG_RECORD_TYPE_CLOSING_4:
            diveLog = parseClosingRecord4(logData, offset, diveLog);
            offset += SELECTIVE_LOG_DATA_LENGTH;
            break;
          case LOG_RECORD_TYPE_CLOSING_5:
            diveLog = parseClosingRecord5(logData, offset, diveLog);
            offset += SELECTIVE_LOG_DATA_LENGTH;
            break;
          case LOG_RECORD_TYPE_FINAL_LOG_BYTE_1:
            // Both marker bytes are needed. This read at offset + 1 throws
            // IndexOutOfRangeException if 0xFF is the last byte of the array.
            if (logData[offset + 1] == LOG_RECORD_TYPE_FINAL_LOG_BYTE_2)
            {
              diveLog = parseFinalLog(logData, offset, diveLog);
              // The whole 128-byte final record is consumed, so its later bytes are not taken for
              // record type ids.
              offset += FINAL_RECORD_LENGTH;
            }
            else
            {
              offset += SELECTIVE_LOG_DATA_LENGTH;
            }
            break;
          // Unknown and undispatched types are skipped as one 32-byte record, which keeps the
          // offset on record boundaries.
          default:
            offset += SELECTIVE_LOG_DATA_LENGTH;
            break;
        }
      }

      // Samples are attached only after the whole buffer has been read. An empty buffer, or one
      // without samples, gives an empty list.
      diveLog.DiveLogRecords = diveLogRecords;
      // Metadata is applied last so that its serial number, dive number and start time override
      // the values read from the records.
      diveLog = applyMetaData(diveLog, (PNFv7MetaData) metaData);
      return new List<DiveLog> { diveLog };
    }

    /// <summary>
    /// Overlays metadata on the parsed log. The dive's length is kept while its clock is moved. For
    /// example, header timestamp 1000 and footer timestamp 4600 from the records give a duration of
    /// 3600; a DiveStartTime of 50000 then sets the header to 50000 and the footer to 53600. The
    /// record timestamps therefore matter only through their difference.
    /// </summary>
    private DiveLog applyMetaData(DiveLog diveLog, PNFv7MetaData metaData)
    {
      // Unconditionally replaces the serial taken from opening record 1 or from the final record.
      diveLog.FinalLog.ComputerSerialNum = metaData.SerialNumber;
      // Replaces the dive number decoded in parseOpeningRecord0. The footer's dive number stays at
      // the 0 set by parseClosingRecord0.
      diveLog.DiveLogHeader.DiveNumber = (int)metaData.DiveNumber;
      var decodedProduct = metaData.HardwareType.GetProductFromHardwareType();
      // The hardware-type mapping is a fallback. It is used only while Product still holds the -1
      // set in GetDiveLogs, meaning no final record was parsed, and only when the mapping itself
      // does not return -1.
      if (diveLog.FinalLog.Product == -1 && decodedProduct  != -1)
        diveLog.FinalLog.Product = decodedProduct;

      // preserve duration between start and end
      var duration = diveLog.DiveLogFooter.Timestamp - diveLog.DiveLogHeader.Timestamp;

      // adjust the start time so send time is at the end of the dive
      diveLog.DiveLogHeader.Timestamp = metaData.DiveStartTime;

      // set the end-time to start time + duration
      diveLog.DiveLogFooter.Timestamp = metaData.DiveStartTime + duration;
      // Copied from metadata as is; none of the records carries it.
      diveLog.DbVersion = metaData.DbVersion;

      return diveLog;
    }

    /// <summary>
    /// Fills DiveLogHeader from opening record 0 and also writes FinalLog.SoftwareVersion. Fields
    /// come either as single bytes or as big-endian pairs and quads, and a few are scaled to
    /// decimals.
    /// </summary>
    private DiveLog parseOpeningRecord0(byte[] logData, uint offset, DiveLog diveLog)
    {
      var diveLogHeader = diveLog.DiveLogHeader;
      // Big-endian pair at bytes 2 and 3: 0x01, 0x2C gives 300. applyMetaData later overwrites it
      // with the metadata dive number.
      diveLogHeader.DiveNumber =
        Convert.ToInt32((logData[offset + HEADER_DIVE_NUMBER_OFFSET_1ST_BYTE] << 8) |
                        logData[offset + HEADER_DIVE_NUMBER_OFFSET_2ND_BYTE]);

      // Gradient factors are single raw bytes at 4 and 5. The footer takes its gradient factors
      // from closing record 1 instead.
      diveLogHeader.GradientFactorLow = logData[offset + HEADER_GRADIENT_FACTOR_LOW_OFFSET];
      diveLogHeader.GradientFactorHigh = logData[offset + HEADER_GRADIENT_FACTOR_HIGH_OFFSET];

      // Big-endian pair, kept as read with no unit conversion.
      diveLogHeader.SurfaceTime =
        Convert.ToInt32((logData[offset + HEADER_SURFACE_TIME_OFFSET_1ST_BYTE] << 8) |
                        logData[offset + HEADER_SURFACE_TIME_OFFSET_2ND_BYTE]);

      // Unit system byte. parseOpeningRecord4 later copies it to DiveSampleUnitSystem.
      diveLogHeader.DepthUnitSystem = logData[offset + HEADER_UNIT_SYSTEM_OFFSET];
      // One byte in tenths of a volt: 37 becomes 3.7.
      diveLogHeader.InternalBatteryVoltage =
        logData[offset + HEADER_INTERNAL_BATTERY_VOLTAGE_OFFSET]*0.1f;
      diveLogHeader.CnsPercent =
        Convert.ToInt32((logData[offset + HEADER_CNS_PERCENT_OFFSET_1ST_BYTE] << 8) |
                        logData[offset + HEADER_CNS_PERCENT_OFFSET_2ND_BYTE]);
      // Each byte is widened to uint before shifting, so a top byte of 0x80 or more sets bit 31 of
      // an unsigned value instead of producing a negative int. Only its difference from the footer
      // timestamp survives applyMetaData.
      diveLogHeader.Timestamp =
        (uint)logData[offset + HEADER_TIME_STAMP_OFFSET_1ST_BYTE] << 24 |
        (uint)logData[offset + HEADER_TIME_STAMP_OFFSET_2ND_BYTE] << 16 |
        (uint)logData[offset + HEADER_TIME_STAMP_OFFSET_3RD_BYTE] << 8 |
        logData[offset + HEADER_TIME_STAMP_OFFSET_4TH_BYTE];

      // One status byte gives three flags: 0x05 yields true for sensors 1 and 3 and false for
      // sensor 2.
      diveLogHeader.O2Sensor1Status =
        Convert.ToBoolean(logData[offset + HEADER_O2_SENSOR_STATUS_OFFSET] & O2_SENSOR_1_MASK);
      diveLogHeader.O2Sensor2Status =
        Convert.ToBoolean(logData[offset + HEADER_O2_SENSOR_STATUS_OFFSET] & O2_SENSOR_2_MASK);
      diveLogHeader.O2Sensor3Status =
        Convert.ToBoolean(logData[offset + HEADER_O2_SENSOR_STATUS_OFFSET] & O2_SENSOR_3_MASK);

      // Setpoints are stored in hundredths: a byte of 130 gives 1.30.
      diveLogHeader.LowPPO2Setpoint = logData[offset + HEADER_LOW_PPO2_SET_POINT_OFFSET] / 100.0;
      diveLogHeader.HighPPO2Setpoint = logData[offset + HEADER_HIGH_PPO2_SET_POINT_OFFSET] / 100.0;

      diveLogHeader.FirmwareVersion = logData[offset + HEADER_FIRMWARE_VERSION_OFFSET];
      // Mirrored into FinalLog so a log without a final record still has a software version. A
      // parsed final record replaces the whole FinalLog, and this value with it.
      diveLog.FinalLog.SoftwareVersion = (int)diveLogHeader.FirmwareVersion;

      // Five open-circuit and five closed-circuit O2 percentages occupy bytes 0x14 to 0x1D, one
      // raw byte each.
      diveLogHeader.OcGas0O2Percent = logData[offset + HEADER_OC_GAS_0_O2PERCENT_OFFSET];
      diveLogHeader.OcGas1O2Percent = logData[offset + HEADER_OC_GAS_1_O2PERCENT_OFFSET];
      diveLogHeader.OcGas2O2Percent = logData[offset + HEADER_OC_GAS_2_O2PERCENT_OFFSET];
      diveLogHeader.OcGas3O2Percent = logData[offset + HEADER_OC_GAS_3_O2PERCENT_OFFSET];
      diveLogHeader.OcGas4O2Percent = logData[offset + HEADER_OC_GAS_4_O2PERCENT_OFFSET];

      diveLogHeader.CcGas0O2Percent = logData[offset + HEADER_CC_GAS_0_O2PERCENT_OFFSET];
      diveLogHeader.CcGas1O2Percent = logData[offset + HEADER_CC_GAS_1_O2PERCENT_OFFSET];
      diveLogHeader.CcGas2O2Percent = logData[offset + HEADER_CC_GAS_2_O2PERCENT_OFFSET];
      diveLogHeader.CcGas3O2Percent = logData[offset + HEADER_CC_GAS_3_O2PERCENT_OFFSET];
      diveLogHeader.CcGas4O2Percent = logData[offset + HEADER_CC_GAS_4_O2PERCENT_OFFSET];

      // Only the first two open-circuit helium values fit in record 0; the rest come from opening
      // record 1.
      diveLogHeader.OcGas0HePercent = logData[offset + HEADER_OC_GAS_0_HEPERCENT_OFFSET];
      diveLogHeader.OcGas1HePercent = logData[offset + HEADER_OC_GAS_1_HEPERCENT_OFFSET];

      diveLog.DiveLogHeader = diveLogHeader;
      return diveLog;
    }

    /// <summary>
    /// Reads opening record 1 with the FOOTER_ constants, whose values from 0x01 to 0x11 equal the
    /// header positions in this record. The serial number comes from bytes 0x12 to 0x15. Unlike the
    /// footer, the header ignores the gradient-factor bytes at 0x0E and 0x0F here.
    /// </summary>
    private DiveLog parseOpeningRecord1(byte[] logData, uint offset, DiveLog diveLog)
    {
      // These three open-circuit helium values complete the two read from opening record 0.
      diveLog.DiveLogHeader.OcGas2HePercent = logData[offset + FOOTER_OC_GAS_2_HEPERCENT_OFFSET];
      diveLog.DiveLogHeader.OcGas3HePercent = logData[offset + FOOTER_OC_GAS_3_HEPERCENT_OFFSET];
      diveLog.DiveLogHeader.OcGas4HePercent = logData[offset + FOOTER_OC_GAS_4_HEPERCENT_OFFSET];

      diveLog.DiveLogHeader.CcGas0HePercent = logData[offset + FOOTER_CC_GAS_0_HEPERCENT_OFFSET];
      diveLog.DiveLogHeader.CcGas1HePercent = logData[offset + FOOTER_CC_GAS_1_HEPERCENT_OFFSET];
      diveLog.DiveLogHeader.CcGas2HePercent = logData[offset + FOOTER_CC_GAS_2_HEPERCENT_OFFSET];
      diveLog.DiveLogHeader.CcGas3HePercent = logData[offset + FOOTER_CC_GAS_3_HEPERCENT_OFFSET];
      diveLog.DiveLogHeader.CcGas4HePercent = logData[offset + FOOTER_CC_GAS_4_HEPERCENT_OFFSET];

      // Switch settings and depths are single raw bytes, unscaled.
      diveLog.DiveLogHeader.SwitchUpSetting = logData[offset + FOOTER_SWITCH_UP_SETTING_OFFSET];
      diveLog.DiveLogHeader.SwitchUpDepth = logData[offset + FOOTER_SWITCH_UP_DEPTH_OFFSET];
      diveLog.DiveLogHeader.SwitchDownSetting = logData[offset + FOOTER_SWITCH_DOWN_SETTING_OFFSET];
      diveLog.DiveLogHeader.SwitchDownDepth = logData[offset + FOOTER_SWITCH_DOWN_DEPTH_OFFSET];

      diveLog.DiveLogHeader.O2SensorMode = logData[offset + FOOTER_O2_SENSOR_MODE_OFFSET];

      // Big-endian pair: 0x03, 0xF5 gives 1013.
      diveLog.DiveLogHeader.SurfacePressure =
        Convert.ToInt32(
                        (logData[offset + FOOTER_SURFACE_PRESSURE_1ST_BYTE_OFFSET] << 8) |
                        logData[offset + FOOTER_SURFACE_PRESSURE_2ND_BYTE_OFFSET]);

      // Serial stored high byte first: bytes 0x00, 0x12, 0xD6, 0x87 give 0x0012D687. A final
      // record or applyMetaData replaces it later.
      diveLog.FinalLog.ComputerSerialNum =
        Convert.ToUInt32(
                         (logData[offset + HEADER_SERIAL_NUMBER_1ST_BYTE_OFFSET])   << 24 |
                         (logData[offset + HEADER_SERIAL_NUMBER_2ND_BYTE_OFFSET]) << 16 |
                         (logData[offset + HEADER_SERIAL_NUMBER_3RD_BYTE_OFFSET]) << 8  |
                         logData[offset + HEADER_SERIAL_NUMBER_4TH_BYTE_OFFSET]);

      return diveLog;
    }

    /// <summary>
    /// Fills the header's error lists and decompression and PPO2 settings from opening record 2.
    /// Each error list is created fresh, so a repeated opening record 2 replaces the lists instead
    /// of adding to them.
    /// </summary>
    private DiveLog parseOpeningRecord2(byte[] logData, uint offset, DiveLog diveLog)
    {
      diveLog.DiveLogHeader.ErrorFlags0 = new List<bool>();
      // The four flag bytes are decoded in order, 1st to 4th, and their results appended one after
      // another, so list positions follow byte order. What each byte expands to is decided by
      // DiveLogUtil.getErrorCodes.
      diveLog.DiveLogHeader.ErrorFlags0.AddRange(
                                                 DiveLogUtil.getErrorCodes(
                                                                           logData,
                                                                           offset + HEADER_ERROR_FLAGS_0_1ST_BYTE_OFFSET));
      diveLog.DiveLogHeader.ErrorFlags0.AddRange(
                                                 DiveLogUtil.getErrorCodes(
                                                                           logData,
                                                                           offset + HEADER_ERROR_FLAGS_0_2ND_BYTE_OFFSET));
      diveLog.DiveLogHeader.ErrorFlags0.AddRange(
                                                 DiveLogUtil.getErrorCodes(
                                                                           logData,
                                                                           offset + HEADER_ERROR_FLAGS_0_3RD_BYTE_OFFSET));
      diveLog.DiveLogHeader.ErrorFlags0.AddRange(
                                                 DiveLogUtil.getErrorCodes(
                                                                           logData,
                                                                           offset + HEADER_ERROR_FLAGS_0_4TH_BYTE_OFFSET));

      diveLog.DiveLogHeader.ErrorFlags1 = new List<bool>();
      diveLog.DiveLogHeader.ErrorFlags1.AddRange(
                                                 DiveLogUtil.getErrorCodes(
                                                                           logData,
                                                                           offset + HEADER_ERROR_FLAGS_1_1ST_BYTE_OFFSET));
      diveLog.DiveLogHeader.ErrorFlags1.AddRange(
                                                 DiveLogUtil.getErrorCodes(
                                                                           logData,
                                                                           offset + HEADER_ERROR_FLAGS_1_2ND_BYTE_OFFSET));
      diveLog.DiveLogHeader.ErrorFlags1.AddRange(
                                                 DiveLogUtil.getErrorCodes(
                                                                           logData,
                                                                           offset + HEADER_ERROR_FLAGS_1_3RD_BYTE_OFFSET));
      diveLog.DiveLogHeader.ErrorFlags1.AddRange(
                                                 DiveLogUtil.getErrorCodes(
                                                                           logData,
                                                                           offset + HEADER_ERROR_FLAGS_1_4TH_BYTE_OFFSET));

      diveLog.DiveLogHeader.ErrorAcks0 = new List<bool>();
      diveLog.DiveLogHeader.ErrorAcks0.AddRange(
                                                DiveLogUtil.getErrorCodes(
                                                                          logData,
                                                                          offset + HEADER_ERROR_ACKS_0_1ST_BYTE_OFFSET));
      diveLog.DiveLogHeader.ErrorAcks0.AddRange(
                                                DiveLogUtil.getErrorCodes(
                                                                          logData,
                                                                          offset + HEADER_ERROR_ACKS_0_2ND_BYTE_OFFSET));
      diveLog.DiveLogHeader.ErrorAcks0.AddRange(
                                                DiveLogUtil.getErrorCodes(
                                                                          logData,
                                                                          offset + HEADER_ERROR_ACKS_0_3RD_BYTE_OFFSET));
      diveLog.DiveLogHeader.ErrorAcks0.AddRange(
                                                DiveLogUtil.getErrorCodes(
                                                                          logData,
                                                                          offset + HEADER_ERROR_ACKS_0_4TH_BYTE_OFFSET));

      diveLog.DiveLogHeader.ErrorAcks1 = new List<bool>();
      diveLog.DiveLogHeader.ErrorAcks1.AddRange(
                                                DiveLogUtil.getErrorCodes(
                                                                          logData,
                                                                          offset + HEADER_ERROR_ACKS_1_1ST_BYTE_OFFSET));
      diveLog.DiveLogHeader.ErrorAcks1.AddRange(
                                                DiveLogUtil.getErrorCodes(
                                                                          logData,
                                                                          offset + HEADER_ERROR_ACKS_1_2ND_BYTE_OFFSET));
      diveLog.DiveLogHeader.ErrorAcks1.AddRange(
                                                DiveLogUtil.getErrorCodes(
                                                                          logData,
                                                                          offset + HEADER_ERROR_ACKS_1_3RD_BYTE_OFFSET));
      diveLog.DiveLogHeader.ErrorAcks1.AddRange(
                                                DiveLogUtil.getErrorCodes(
                                                                          logData,
                                                                          offset + HEADER_ERROR_ACKS_1_4TH_BYTE_OFFSET));

      // Deco model and VPM-B conservatism are raw single bytes at 0x12 and 0x13.
      diveLog.DiveLogHeader.DecoModel = logData[offset + HEADER_DECO_MODEL];
      diveLog.DiveLogHeader.VpmbConservatism = logData[offset + HEADER_VPMB_CONSERVATISM];
      // Any nonzero byte counts as enabled.
      diveLog.DiveLogHeader.SolenoidDepthCompensation =
        (logData[offset + HEADER_SOLENOID_DEPTH_COMPENSATION] == 0 ? false : true);
      // PPO2 limits are stored in hundredths; for example, 160 gives 1.60.
      diveLog.DiveLogHeader.OcMinimumPPO2 = logData[offset + HEADER_OCSC_MINIMUM_PPO2] / 100.0;
      diveLog.DiveLogHeader.OcMaximumPPO2 = logData[offset + HEADER_OCSC_MAXIMUM_PPO2] / 100.0;
      diveLog.DiveLogHeader.OcDecoPPO2 = logData[offset + HEADER_OCSC_DECO_PPO2] / 100.0;
      diveLog.DiveLogHeader.CcMinimumPPO2 = logData[offset + HEADER_CC_MINIMUM_PPO2] / 100.0;
      diveLog.DiveLogHeader.CcMaximumPPO2 = logData[offset + HEADER_CC_MAXIMUM_PPO2] / 100.0;
      // Sensor display and last stop depth are kept as raw bytes.
      diveLog.DiveLogHeader.SensorDisplay = logData[offset + HEADER_SENSOR_DISPLAY];
      diveLog.DiveLogHeader.DecoViolatedDisplayed =
        (logData[offset + HEADER_DECO_VIOLATED_MESSAGE] == 0 ? false : true);
      diveLog.DiveLogHeader.LastStopDepth = logData[offset + HEADER_LAST_STOP_DEPTH];
      // Big-endian pair with both bytes used in full: 0x00, 0x78 gives 120.
      diveLog.DiveLogHeader.EndDiveDelay = Convert.ToInt32(
                                                           (logData[
                                                                    offset + HEADER_END_DIVE_DELAY_1ST_BYTE_OFFSET] << 8) |
                                                           (logData[
                                                                    offset + HEADER_END_DIVE_DELAY_2ND_BYTE_OFFSET]));
      diveLog.DiveLogHeader.ClockFormat = logData[offset + HEADER_CLOCK_FORMAT];

      return diveLog;
    }

    /// <summary>
    /// Fills the header's display, salinity, sensor calibration and RMS settings from opening
    /// record 3.
    /// </summary>
    private DiveLog parseOpeningRecord3(byte[] logData, uint offset, DiveLog diveLog)
    {
      diveLog.DiveLogHeader.TitleColor = logData[offset + HEADER_TITLE_COLOUR];
      diveLog.DiveLogHeader.ShowOCOnlyPPO2 =
        (logData[offset + HEADER_SHOW_PPO2_IN_OC_MODE] == 0 ? false : true);
      // Big-endian pair: 0x03, 0xE8 gives 1000.
      diveLog.DiveLogHeader.Salinity = Convert.ToInt32(
                                                       (logData[offset + HEADER_SALINITY_1ST_BYTE_OFFSET] << 8) |
                                                       (logData[offset + HEADER_SALINITY_2ND_BYTE_OFFSET]));
      diveLog.DiveLogHeader.Gfs = logData[offset + HEADER_GFS_VALUE];
      // Calibration status uses the same bit layout as the O2 sensor status byte: bit 0 is sensor
      // 1, bit 1 is sensor 2, bit 2 is sensor 3.
      diveLog.DiveLogHeader.Sensor1Calibrated =
        Convert.ToBoolean(logData[offset + HEADER_CALIBRATION_STATUS] & O2_SENSOR_1_MASK);
      diveLog.DiveLogHeader.Sensor2Calibrated =
        Convert.ToBoolean(logData[offset + HEADER_CALIBRATION_STATUS] & O2_SENSOR_2_MASK);
      diveLog.DiveLogHeader.Sensor3Calibrated =
        Convert.ToBoolean(logData[offset + HEADER_CALIBRATION_STATUS] & O2_SENSOR_3_MASK);
      // Sixteen-bit values, high byte first, kept unscaled.
      diveLog.DiveLogHeader.Sensor1CalibrationValue =
        Convert.ToInt32(
                        (logData[offset + HEADER_SENSOR_1_CALIBRATION_VALUE_1ST_BYTE_OFFSET] << 8) |
                        logData[offset + HEADER_SENSOR_1_CALIBRATION_VALUE_2ND_BYTE_OFFSET]);
      diveLog.DiveLogHeader.Sensor2CalibrationValue =
        Convert.ToInt32(
                        (logData[offset + HEADER_SENSOR_2_CALIBRATION_VALUE_1ST_BYTE_OFFSET] << 8) |
                        logData[offset + HEADER_SENSOR_2_CALIBRATION_VALUE_2ND_BYTE_OFFSET]);
      diveLog.DiveLogHeader.Sensor3CalibrationValue =
        Convert.ToInt32(
                        (logData[offset + HEADER_SENSOR_3_CALIBRATION_VALUE_1ST_BYTE_OFFSET] << 8) |
                        logData[offset + HEADER_SENSOR_3_CALIBRATION_VALUE_2ND_BYTE_OFFSET]);
      // ADC offsets and the RMS flag bytes are stored as read.
      diveLog.DiveLogHeader.Sensor1ADCOffset = logData[offset + HEADER_SENSOR_1_ADC_OFFSET];
      diveLog.DiveLogHeader.Sensor2ADCOffset = logData[offset + HEADER_SENSOR_2_ADC_OFFSET];
      diveLog.DiveLogHeader.Sensor3ADCOffset = logData[offset + HEADER_SENSOR_3_ADC_OFFSET];
      diveLog.DiveLogHeader.Co2TempEnabled = logData[offset + HEADER_RMS_TEMP_ENABLED];
      diveLog.DiveLogHeader.Co2TempWarmupFlags = logData[offset + HEADER_RMS_WARMUP_FLAGS];
      diveLog.DiveLogHeader.Co2TempReadyFlags = logData[offset + HEADER_RMS_READY_FLAGS];
      diveLog.DiveLogHeader.Co2TempScrubberState = logData[offset + HEADER_RMS_SCRUBBER_STATE];
      // Each RCT and RST field is a big-endian pair left as an unscaled integer; for example,
      // 0x00, 0xB4 gives 180.
      diveLog.DiveLogHeader.Co2TempCurrentRct = Convert.ToInt32(
                                                                (logData[
                                                                         offset + HEADER_CURRENT_RCT_IN_MINUTES_1ST_BYTE_OFFSET] << 8) |
                                                                (logData[
                                                                         offset + HEADER_CURRENT_RCT_IN_MINUTES_2ND_BYTE_OFFSET]));
      diveLog.DiveLogHeader.Co2TempCurrentRst = Convert.ToInt32(
                                                                (logData[
                                                                         offset + HEADER_CURRENT_RST_IN_MINUTES_1ST_BYTE_OFFSET] << 8) |
                                                                (logData[
                                                                         offset + HEADER_CURRENT_RST_IN_MINUTES_2ND_BYTE_OFFSET]));
      diveLog.DiveLogHeader.Co2TempMinimumRct = Convert.ToInt32(
                                                                (logData[
                                                                         offset + HEADER_MINIMUM_RCT_IN_MINUTES_1ST_BYTE_OFFSET] << 8) |
                                                                (logData[
                                                                         offset + HEADER_MINIMUM_RCT_IN_MINUTES_2ND_BYTE_OFFSET]));
      diveLog.DiveLogHeader.Co2TempMinimumRctDiveMinutes =
        Convert.ToInt32(
                        (logData[offset + HEADER_DIVE_TIME_RCT_IN_MINUTES_1ST_BYTE_OFFSET] << 8) |
                        (logData[offset + HEADER_DIVE_TIME_RCT_IN_MINUTES_2ND_BYTE_OFFSET]));
      diveLog.DiveLogHeader.Co2TempMinimumRst = Convert.ToInt32(
                                                                (logData[
                                                                         offset + HEADER_MINIMUM_RST_IN_MINUTES_1ST_BYTE_OFFSET] << 8) |
                                                                (logData[
                                                                         offset + HEADER_MINIMUM_RST_IN_MINUTES_2ND_BYTE_OFFSET]));
      diveLog.DiveLogHeader.Co2TempMinimumRstDiveMinutes =
        Convert.ToInt32(
                        (logData[offset + HEADER_DIVE_TIME_RST_IN_MINUTES_1ST_BYTE_OFFSET] << 8) |
                        (logData[offset + HEADER_DIVE_TIME_RST_IN_MINUTES_2ND_BYTE_OFFSET]));

      return diveLog;
    }

    /// <summary>
    /// Fills the header's mode, battery, log version, gas state, set-2 error lists and AI settings
    /// from opening record 4. It also writes FinalLog.LogVersion and DiveSampleUnitSystem.
    /// </summary>
    private DiveLog parseOpeningRecord4(byte[] logData, uint offset, DiveLog diveLog)
    {
      diveLog.DiveLogHeader.Mode = logData[offset + HEADER_O2_DECOMPRESSION_MODE];
      diveLog.DiveLogHeader.Co2TempGender = logData[offset + HEADER_REVO_CO2_TEMP_GENDER];
      diveLog.DiveLogHeader.Co2TempWeight = Convert.ToInt32(
                                                            (logData[
                                                                     offset + HEADER_CO2_TEMP_WEIGHT_1ST_BYTE_OFFSET] << 8) |
                                                            (logData[offset + HEADER_CO2_TEMP_WEIGHT_2ND_BYTE_OFFSET]));
      // Hundredths of a volt: bytes 0x01, 0x72 give 370, which is scaled to 3.70 and rounded to
      // two decimals by UnitFormatter.
      diveLog.DiveLogHeader.InternalBatteryVoltage_d100 =
        UnitFormatter.Round2DecimalPlaces(
          ((logData[offset + HEADER_BATTERY_VOLTAGE_1ST_BYTE_OFFSET] << 8) |
           (logData[offset + HEADER_BATTERY_VOLTAGE_2ND_BYTE_OFFSET])) * 0.01f);
      // Any nonzero byte means the gauge is available.
      diveLog.DiveLogHeader.BatteryGuageAvailable =
        (logData[offset + HEADER_BATTERY_GUAGE_AVAILABLE] != 0);
      // Percentage, type and type setting are single raw bytes. The two levels after them are
      // big-endian pairs.
      diveLog.DiveLogHeader.BatteryPercentage = logData[offset + HEADER_BATTERY_PERCENTAGE];
      diveLog.DiveLogHeader.BatteryType = logData[offset + HEADER_BATTERY_TYPE];
      diveLog.DiveLogHeader.BatterySetting = logData[offset + HEADER_BATTERY_TYPE_SETTING];
      diveLog.DiveLogHeader.BatteryWarningLevel =
        Convert.ToInt32(
                        (logData[offset + HEADER_BATTERY_WARNING_LEVEL_1ST_BYTE_OFFSET]) << 8 |
                        (logData[offset + HEADER_BATTERY_WARNING_LEVEL_2ND_BYTE_OFFSET]));
      diveLog.DiveLogHeader.BatteryCriticalLevel =
        Convert.ToInt32(
                        (logData[offset + HEADER_BATTERY_CRITICAL_LEVEL_1ST_BYTE_OFFSET] << 8) |
                        (logData[offset + HEADER_BATTERY_CRITICAL_LEVEL_2ND_BYTE_OFFSET]));

      diveLog.DiveLogHeader.HSI_Trim_Location = logData[offset + HEADER_HSI_TRIM_LOCATION_SETTING];
      diveLog.DiveLogHeader.LogVersion = logData[offset + HEADER_LOG_VERSION];
      // Mirrored into FinalLog. Like the software version, it is lost if a final record is parsed
      // afterwards, because that replaces FinalLog.
      diveLog.FinalLog.LogVersion = diveLog.DiveLogHeader.LogVersion;

      // Big-endian pair kept as a raw int; its bits are not decoded here.
      diveLog.DiveLogHeader.GasState =
        logData[offset + HEADER_GAS_STATE_1ST_BYTE_OFFSET] << 8 |
        logData[offset + HEADER_GAS_STATE_2ND_BYTE_OFFSET];
      diveLog.DiveLogHeader.TempUnitSystem = logData[offset + HEADER_CURRENT_TEMPERATURE_UNITS];

      // Set-2 error lists are built the same way as sets 0 and 1 in parseOpeningRecord2: four
      // bytes each, appended in order, into freshly created lists.
      diveLog.DiveLogHeader.ErrorFlags2 = new List<bool>();
      diveLog.DiveLogHeader.ErrorFlags2.AddRange(
                                                 DiveLogUtil.getErrorCodes(
                                                                           logData,
                                                                           offset + HEADER_ERROR_FLAGS_2_1ST_BYTE_OFFSET));
      diveLog.DiveLogHeader.ErrorFlags2.AddRange(
                                                 DiveLogUtil.getErrorCodes(
                                                                           logData,
                                                                           offset + HEADER_ERROR_FLAGS_2_2ND_BYTE_OFFSET));
      diveLog.DiveLogHeader.ErrorFlags2.AddRange(
                                                 DiveLogUtil.getErrorCodes(
                                                                           logData,
                                                                           offset + HEADER_ERROR_FLAGS_2_3RD_BYTE_OFFSET));
      diveLog.DiveLogHeader.ErrorFlags2.AddRange(
                                                 DiveLogUtil.getErrorCodes(
                                                                           logData,
                                                                           offset + HEADER_ERROR_FLAGS_2_4TH_BYTE_OFFSET));

      diveLog.DiveLogHeader.ErrorAcks2 = new List<bool>();
      diveLog.DiveLogHeader.ErrorAcks2.AddRange(
                                                DiveLogUtil.getErrorCodes(
                                                                          logData,
                                                                          offset + HEADER_ERROR_ACKS_2_1ST_BYTE_OFFSET));
      diveLog.DiveLogHeader.ErrorAcks2.AddRange(
                                                DiveLogUtil.getErrorCodes(
                                                                          logData,
                                                                          offset + HEADER_ERROR_ACKS_2_2ND_BYTE_OFFSET));
      diveLog.DiveLogHeader.ErrorAcks2.AddRange(
                                                DiveLogUtil.getErrorCodes(
                                                                          logData,
                                                                          offset + HEADER_ERROR_ACKS_2_3RD_BYTE_OFFSET));
      diveLog.DiveLogHeader.ErrorAcks2.AddRange(
                                                DiveLogUtil.getErrorCodes(
                                                                          logData,
                                                                          offset + HEADER_ERROR_ACKS_2_4TH_BYTE_OFFSET));

      // AI mode, GTR mode and AI unit are raw bytes at 0x1C to 0x1E. Byte 0x1F is not read.
      diveLog.DiveLogHeader.AI_Mode = logData[offset + HEADER_AI_MODE];
      diveLog.DiveLogHeader.GTR_Mode = logData[offset + HEADER_GTR_MODE];
      diveLog.DiveLogHeader.AI_Unit = logData[offset + HEADER_AI_UNIT];
      // Copies the depth unit read by parseOpeningRecord0. If opening record 4 comes before record
      // 0 in the bytes, this copies whatever the header held before record 0 was read.
      diveLog.DiveLogHeader.DiveSampleUnitSystem = diveLog.DiveLogHeader.DepthUnitSystem;
      return diveLog;
    }

    /// <summary>
    /// Fills the header's two AI tank blocks from opening record 5.
    /// </summary>
    private DiveLog parseOpeningRecord5(byte[] logData, uint offset, DiveLog diveLog)
    {
      // The serial joins the three bytes as hex text without zero padding: 0x0A, 0x05, 0xFF yields
      // "A5FF". The text is therefore 3 to 6 characters long.
      diveLog.DiveLogHeader.AI_T1_SerialNumber =
        logData[offset + HEADER_AI_T1_SERIAL_NUMBER_1ST_BYTE_OFFSET].ToString(HEXADECIMAL_FORMAT) +
        logData[offset + HEADER_AI_T1_SERIAL_NUMBER_2ND_BYTE_OFFSET].ToString(HEXADECIMAL_FORMAT) +
        logData[offset + HEADER_AI_T1_SERIAL_NUMBER_3RD_BYTE_OFFSET].ToString(HEXADECIMAL_FORMAT);
      // Tank size and both pressures are big-endian pairs kept unscaled; for example, 0x0B, 0xB8
      // gives 3000.
      diveLog.DiveLogHeader.AI_T1_TankSize =
        Convert.ToInt32(logData[offset + HEADER_AI_T1_TANK_SIZE_1ST_BYTE_OFFSET] << 8 |
                        logData[offset + HEADER_AI_T1_TANK_SIZE_2ND_BYTE_OFFSET]);
      diveLog.DiveLogHeader.AI_T1_MaxPressure =
        Convert.ToInt32(logData[offset + HEADER_AI_T1_MAX_PRESSURE_1ST_BYTE_OFFSET] << 8 |
                        logData[offset + HEADER_AI_T1_MAX_PRESSURE_2ND_BYTE_OFFSET]);
      diveLog.DiveLogHeader.AI_T1_ReservePressure =
        Convert.ToInt32(logData[offset + HEADER_AI_T1_RESERVE_PRESSURE_1ST_BYTE_OFFSET] << 8 |
                        logData[offset + HEADER_AI_T1_RESERVE_PRESSURE_2ND_BYTE_OFFSET]);
      diveLog.DiveLogHeader.AI_T2_SerialNumber =
        logData[offset + HEADER_AI_T2_SERIAL_NUMBER_1ST_BYTE_OFFSET].ToString(HEXADECIMAL_FORMAT) +
        logData[offset + HEADER_AI_T2_SERIAL_NUMBER_2ND_BYTE_OFFSET].ToString(HEXADECIMAL_FORMAT) +
        logData[offset + HEADER_AI_T2_SERIAL_NUMBER_3RD_BYTE_OFFSET].ToString(HEXADECIMAL_FORMAT);
      diveLog.DiveLogHeader.AI_T2_TankSize =
        Convert.ToInt32(logData[offset + HEADER_AI_T2_TANK_SIZE_1ST_BYTE_OFFSET] << 8 |
                        logData[offset + HEADER_AI_T2_TANK_SIZE_2ND_BYTE_OFFSET]);
      diveLog.DiveLogHeader.AI_T2_MaxPressure =
        Convert.ToInt32(logData[offset + HEADER_AI_T2_MAX_PRESSURE_1ST_BYTE_OFFSET] << 8 |
                        logData[offset + HEADER_AI_T2_MAX_PRESSURE_2ND_BYTE_OFFSET]);
      diveLog.DiveLogHeader.AI_T2_ReservePressure =
        Convert.ToInt32(logData[offset + HEADER_AI_T2_RESERVE_PRESSURE_1ST_BYTE_OFFSET] << 8 |
                        logData[offset + HEADER_AI_T2_RESERVE_PRESSURE_2ND_BYTE_OFFSET]);
      return diveLog;
    }

    /// <summary>
    /// Turns one 32-byte dive sample into a DiveLogRecord. GetDiveLogs supplies time from the
    /// sample's position. Everything else comes from fixed offsets: depth, PPO2, SAC and battery
    /// are scaled to decimals, and the flag byte at 12 is split into bit fields.
    /// </summary>
    private DiveLogRecord parseDiveSample(byte[] logData, uint offset, int time)
    {
      var diveRecord = new DiveLogRecord();
      diveRecord.Time = time;
      // The identifier byte at offset 0 is not copied; every sample record gets 0.
      diveRecord.DiveSampleIdentifier = 0;
      // Tenths: 0x01, 0x2C is 300 and becomes 30.0.
      diveRecord.Depth = Convert.ToInt32(
                                         (logData[offset + DEPTH_1ST_BYTE_OFFSET] << 8) |
                                         (logData[offset + DEPTH_2ND_BYTE_OFFSET])) * 0.1f;
      diveRecord.NextStopDepth =
        Convert.ToInt32(
                        (logData[offset + NEXTSTOPDEPTH_1ST_BYTE_OFFSET]) << 8 |
                        (logData[offset + NEXTSTOPDEPTH_2ND_BYTE_OFFSET]));
      //Time to Surface for backward compadibilty.
      diveRecord.TimeToSurface =
        Convert.ToInt32(
                        (logData[offset + TIMETOSURFACE_1ST_BYTE_OFFSET]) << 8 |
                        (logData[offset + TIMETOSURFACE_2ND_BYTE_OFFSET]));
      // Hundredths: 98 becomes 0.98.
      diveRecord.AveragePPO2 = logData[offset + AVERAGEPPO2_OFFSET] * 0.01f;
      // Current gas O2 and helium percentages are raw bytes.
      diveRecord.CurrentGasO2Percent = logData[offset + CURRENTGASO2PERCENT_OFFSET];
      diveRecord.CurrentGasHePercent = logData[offset + CURRENTGASHEPERCENT_OFFSET];
      // Example flag byte 0xC9, with bits 0, 3, 6 and 7 set: gas switch needed true, external PPO2
      // 0, setpoint type 0, circuit switch type 1, circuit mode 0, solenoid fired count 3. Shift
      // binds tighter than the mask, so each expression is (byte >> n) & mask.
      diveRecord.GasSwitchNeeded =
        Convert.ToBoolean(logData[offset + GAS_OFFSET] & GASSWITCH_MASK);
      diveRecord.ExternalPPO2 = (int) (logData[offset + GAS_OFFSET] >> 1 & EXTERNALPPO2_MASK);
      diveRecord.SetPointType = (int) (logData[offset + GAS_OFFSET] >> 2 & SETPOINTTYPE_MASK);
      diveRecord.SolenoidFiredCount = (int)(logData[offset + GAS_OFFSET] >> 6 & SOLENOIDFIREDCOUNT_MASK);
      // Water temperature is stored as read, with no unit conversion.
      diveRecord.WaterTemperature = logData[offset + WATERTEMPERATURE_OFFSET];
      diveRecord.CircuitSwitchType =
        Convert.ToInt32(logData[offset + GAS_OFFSET] >> 3 & CIRCUIT_MASK);
      diveRecord.CircuitSwitchType = (int) (logData[offset + GAS_OFFSET] >> 3 & CIRCUIT_MASK);
      diveRecord.CircuitMode = (int) (logData[offset + GAS_OFFSET] >> 4 & CIRCUIT_MASK);
      // Sensor millivolts are single bytes at 13, 15 and 16.
      diveRecord.Sensor1Millivolts = logData[offset + SENSOR1MILLIVOLTS_OFFSET];
      diveRecord.Sensor2Millivolts = logData[offset + SENSOR2MILLIVOLTS_OFFSET];
      diveRecord.Sensor3Millivolts = logData[offset + SENSOR3MILLIVOLTS_OFFSET];
      // Byte 10 is read as the no-decompression limit only while no stop is pending. A next stop
      // depth of 0 sets CurrentNoDecoLimit; any other depth sets NextStopTime. The other field
      // stays as the new record left it.
      if (diveRecord.NextStopDepth == 0)
      {
        diveRecord.CurrentNoDecoLimit = logData[offset + CURRENTNODECOLIMIT_OFFSET];
      }
      else
      {
        diveRecord.NextStopTime = logData[offset + CURRENTNODECOLIMIT_OFFSET];
      }

      // Tank 0 sits at bytes 28 and 29. The raw 16-bit message goes to
      // DiveLogUtil.ParseTankMessage and is also split here.
      var tank0Message =
        Convert.ToInt32(logData[offset + WAI_SENSOR_0_1ST_BYTE_OFFSET] << 8 | logData[offset + WAI_SENSOR_0_2ND_BYTE_OFFSET]);
      diveRecord.sensor0_data = DiveLogUtil.ParseTankMessage(tank0Message);
      // Battery keeps the top four bits in place instead of shifting them down, and pressure
      // doubles the low twelve bits. Message 0x31F4 gives battery 0x3000 (12288) and pressure 500
      // × 2 = 1000.
      diveRecord.WAISensor0Battery = (tank0Message & 0xF000);
      diveRecord.WAISensor0Pressure = (tank0Message & 0x0FFF) * 2;

      // Single byte at 22, kept raw and also passed to DiveLogUtil.ParseGasTimeMessage.
      var gasTime = Convert.ToInt32(logData[offset + WAI_GAS_TIME_REMAIN_SENSOR_OFFSET]);
      diveRecord.gasTimeData = DiveLogUtil.ParseGasTimeMessage(gasTime);
      diveRecord.WAISensorGasTimeRemaining = gasTime;
      // Tank 1 at bytes 20 and 21 is decoded the same way as tank 0.
      var tank1Message =
        Convert.ToInt32(logData[offset + WAI_SENSOR_1_1ST_BYTE_OFFSET] << 8 | logData[offset + WAI_SENSOR_1_2ND_BYTE_OFFSET]);
      diveRecord.sensor1_data = DiveLogUtil.ParseTankMessage(tank1Message);
      diveRecord.WAISensor1Battery = (tank1Message & 0xF000);
      diveRecord.WAISensor1Pressure = (tank1Message & 0x0FFF) * 2;

      // Big-endian pair in hundredths: 0x05, 0xDC is 1500 and gives SAC 15.0. The raw value also
      // goes to DiveLogUtil.ParseSacMessage.
      var sacMessage = Convert.ToInt32(
                                       (logData[offset + RESPIRATORY_MINUTE_VOLUME_1ST_BYTE_OFFSET] << 8) |
                                       logData[offset + RESPIRATORY_MINUTE_VOLUME_2ND_BYTE_OFFSET]);
      diveRecord.sac_data = DiveLogUtil.ParseSacMessage(sacMessage);
      diveRecord.SAC = sacMessage * 0.01f;

      // Unlike AveragePPO2, the setpoint byte is stored unscaled.
      diveRecord.CurrentPPO2SetPoint = logData[offset + CURRENTPPO2SETPOINT_OFFSET];
      diveRecord.CentralNervousSystemPercentage =
        logData[offset + CENTRALNERVOUSSYSTEMPERCENTAGE_OFFSET];
      // Deco ceiling and GF99 are single unscaled bytes at 24 and 25, just after the CNS byte at
      // 23.
      diveRecord.DecoCeiling = logData[offset + DECOCEILING_OFFSET];
      diveRecord.Gf99 = logData[offset + GF99_OFFSET];
      // Big-endian pair, unscaled.
      diveRecord.AtPlusFive = Convert.ToInt32(
                                              (logData[offset + ATPLUSFIVE_1ST_BYTE_OFFSET] << 8) |
                                              logData[offset + ATPLUSFIVE_2ND_BYTE_OFFSET]);
      // Hundredths of a volt with the high byte at 17: 0x01, 0x72 is 370 and gives 3.7. No
      // rounding step is applied here, unlike the header battery value.
      diveRecord.BatteryVoltage =
        ((logData[offset + BATTERYVOLTAGE_OFFSET_MSB] << 8) |
         logData[offset + BATTERYVOLTAGE_OFFSET_LSB])/100f;
      return diveRecord;
    }

    /// <summary>
    /// Fills DiveLogFooter from closing record 0: max depth, dive time, battery, CNS, end
    /// timestamp, sensor status, setpoints and the first gas settings.
    /// </summary>
    private DiveLog parseClosingRecord0(byte[] logData, uint offset, DiveLog diveLog)
    {
      // The dive-number bytes are not read. The footer's number is set to 0, and applyMetaData
      // does not change it.
      diveLog.DiveLogFooter.DiveNumber = 0;
      // Tenths, as with sample depth: 0x02, 0x58 is 600 and gives 60.0.
      diveLog.DiveLogFooter.MaxDiveDepth =
        Convert.ToInt32(
                        (logData[offset + FOOTER_MAX_DIVE_DEPTH_1ST_BYTE] << 8) |
                        logData[offset + FOOTER_MAX_DIVE_DEPTH_2ND_BYTE]) * 0.1f;
      // Twenty-bit count: the low nibble of byte 6 gives bits 16 to 19, byte 7 gives bits 8 to 15,
      // and byte 8 gives bits 0 to 7. Bytes 0xF0, 0x0E, 0x10 give 0 | 0x0E00 | 0x10 = 3600, with
      // the high nibble 0xF dropped.
      diveLog.DiveLogFooter.DiveTimeInSeconds = Convert.ToInt32(
                                                                (logData[offset + FOOTER_DIVE_TIME_OFFSET_3RD_BYTE] &
                                                                 0xFF) |
                                                                (logData[offset + FOOTER_DIVE_TIME_OFFSET_2ND_BYTE] &
                                                                 0xFF) << 8 |
                                                                (logData[offset + FOOTER_DIVE_TIME_OFFSET_1ST_BYTE] &
                                                                 0x0F) << 16);

      // Tenths of a volt, as in the header.
      diveLog.DiveLogFooter.InternalBatteryVoltage =
        logData[offset + FOOTER_INTERNAL_BATTERY_VOLTAGE_OFFSET]*0.1f;
      // Big-endian pair, unscaled.
      diveLog.DiveLogFooter.CnsPercent =
        Convert.ToInt32(
                        (logData[offset + FOOTER_CNS_PERCENT_OFFSET_1ST_BYTE] << 8) |
                        logData[offset + FOOTER_CNS_PERCENT_OFFSET_2ND_BYTE]);
      // End timestamp, built like the header one. applyMetaData keeps only its distance from the
      // header timestamp.
      diveLog.DiveLogFooter.Timestamp =
        (uint)logData[offset + FOOTER_TIME_STAMP_OFFSET_1ST_BYTE] << 24 |
        (uint)logData[offset + FOOTER_TIME_STAMP_OFFSET_2ND_BYTE] << 16 |
        (uint)logData[offset + FOOTER_TIME_STAMP_OFFSET_3RD_BYTE] << 8 |
        logData[offset + FOOTER_TIME_STAMP_OFFSET_4TH_BYTE];

      diveLog.DiveLogFooter.O2Sensor1Status =
        Convert.ToBoolean(logData[offset + FOOTER_O2_SENSOR_STATUS_OFFSET] & O2_SENSOR_1_MASK);
      diveLog.DiveLogFooter.O2Sensor2Status =
        Convert.ToBoolean(logData[offset + FOOTER_O2_SENSOR_STATUS_OFFSET] & O2_SENSOR_2_MASK);
      diveLog.DiveLogFooter.O2Sensor3Status =
        Convert.ToBoolean(logData[offset + FOOTER_O2_SENSOR_STATUS_OFFSET] & O2_SENSOR_3_MASK);

      // Hundredths; for example, 70 gives 0.70.
      diveLog.DiveLogFooter.LowPPO2Setpoint =
        logData[offset + FOOTER_LOW_PPO2_SET_POINT_OFFSET] / 100.0;
      diveLog.DiveLogFooter.HighPPO2Setpoint =
        logData[offset + FOOTER_HIGH_PPO2_SET_POINT_OFFSET] / 100.0;

      //Software version is not retrived from the dive computer.
      diveLog.DiveLogFooter.FirmwareVersion = "";

      diveLog.DiveLogFooter.OcGas0O2Percent = logData[offset + FOOTER_OC_GAS_0_O2PERCENT_OFFSET];
      diveLog.DiveLogFooter.OcGas1O2Percent = logData[offset + FOOTER_OC_GAS_1_O2PERCENT_OFFSET];
      diveLog.DiveLogFooter.OcGas2O2Percent = logData[offset + FOOTER_OC_GAS_2_O2PERCENT_OFFSET];
      diveLog.DiveLogFooter.OcGas3O2Percent = logData[offset + FOOTER_OC_GAS_3_O2PERCENT_OFFSET];
      diveLog.DiveLogFooter.OcGas4O2Percent = logData[offset + FOOTER_OC_GAS_4_O2PERCENT_OFFSET];

      diveLog.DiveLogFooter.CcGas0O2Percent = logData[offset + FOOTER_CC_GAS_0_O2PERCENT_OFFSET];
      diveLog.DiveLogFooter.CcGas1O2Percent = logData[offset + FOOTER_CC_GAS_1_O2PERCENT_OFFSET];
      diveLog.DiveLogFooter.CcGas2O2Percent = logData[offset + FOOTER_CC_GAS_2_O2PERCENT_OFFSET];
      diveLog.DiveLogFooter.CcGas3O2Percent = logData[offset + FOOTER_CC_GAS_3_O2PERCENT_OFFSET];
      diveLog.DiveLogFooter.CcGas4O2Percent = logData[offset + FOOTER_CC_GAS_4_O2PERCENT_OFFSET];

      diveLog.DiveLogFooter.OcGas0HePercent = logData[offset + FOOTER_OC_GAS_0_HEPERCENT_OFFSET];
      diveLog.DiveLogFooter.OcGas1HePercent = logData[offset + FOOTER_OC_GAS_1_HEPERCENT_OFFSET];

      return diveLog;
    }

    /// <summary>
    /// Fills the footer's remaining helium percentages, switch settings, sensor mode, gradient
    /// factors and surface pressure from closing record 1.
    /// </summary>
    private DiveLog parseClosingRecord1(byte[] logData, uint offset, DiveLog diveLog)
    {
      diveLog.DiveLogFooter.OcGas2HePercent = logData[offset + FOOTER_OC_GAS_2_HEPERCENT_OFFSET];
      diveLog.DiveLogFooter.OcGas3HePercent = logData[offset + FOOTER_OC_GAS_3_HEPERCENT_OFFSET];
      diveLog.DiveLogFooter.OcGas4HePercent = logData[offset + FOOTER_OC_GAS_4_HEPERCENT_OFFSET];

      diveLog.DiveLogFooter.CcGas0HePercent = logData[offset + FOOTER_CC_GAS_0_HEPERCENT_OFFSET];
      diveLog.DiveLogFooter.CcGas1HePercent = logData[offset + FOOTER_CC_GAS_1_HEPERCENT_OFFSET];
      diveLog.DiveLogFooter.CcGas2HePercent = logData[offset + FOOTER_CC_GAS_2_HEPERCENT_OFFSET];
      diveLog.DiveLogFooter.CcGas3HePercent = logData[offset + FOOTER_CC_GAS_3_HEPERCENT_OFFSET];
      diveLog.DiveLogFooter.CcGas4HePercent = logData[offset + FOOTER_CC_GAS_4_HEPERCENT_OFFSET];

      diveLog.DiveLogFooter.SwitchUpSetting = logData[offset + FOOTER_SWITCH_UP_SETTING_OFFSET];
      diveLog.DiveLogFooter.SwitchUpDepth = logData[offset + FOOTER_SWITCH_UP_DEPTH_OFFSET];
      diveLog.DiveLogFooter.SwitchDownSetting =
        logData[offset + FOOTER_SWITCH_DOWN_SETTING_OFFSET];
      diveLog.DiveLogFooter.SwitchDownDepth = logData[offset + FOOTER_SWITCH_DOWN_DEPTH_OFFSET];

      diveLog.DiveLogFooter.O2SensorMode = logData[offset + FOOTER_O2_SENSOR_MODE_OFFSET];

      // Unlike the header, the footer takes its gradient factors from bytes 0x0E and 0x0F of this
      // record.
      diveLog.DiveLogFooter.GradientFactorLow = logData[offset + FOOTER_GRADIENT_FACTOR_LOW];
      diveLog.DiveLogFooter.GradientFactorHigh = logData[offset + FOOTER_GRADIENT_FACTOR_HIGH];

      // Big-endian pair, as for the header surface pressure.
      diveLog.DiveLogFooter.SurfacePressure =
        Convert.ToInt32((logData[offset + FOOTER_SURFACE_PRESSURE_1ST_BYTE_OFFSET] << 8) |
                        logData[offset + FOOTER_SURFACE_PRESSURE_2ND_BYTE_OFFSET]);

      return diveLog;
    }

    /// <summary>
    /// Fills the footer's error lists and settings from closing record 2, with the same layout and
    /// fresh-list handling as parseOpeningRecord2.
    /// </summary>
    private DiveLog parseClosingRecord2(byte[] logData, uint offset, DiveLog diveLog)
    {
      diveLog.DiveLogFooter.ErrorFlags0 = new List<bool>();
      diveLog.DiveLogFooter.ErrorFlags0.AddRange(
                                                 DiveLogUtil.getErrorCodes(
                                                                           logData,
                                                                           offset + FOOTER_ERROR_FLAGS_0_1ST_BYTE_OFFSET));
      diveLog.DiveLogFooter.ErrorFlags0.AddRange(
                                                 DiveLogUtil.getErrorCodes(
                                                                           logData,
                                                                           offset + FOOTER_ERROR_FLAGS_0_2ND_BYTE_OFFSET));
      diveLog.DiveLogFooter.ErrorFlags0.AddRange(
                                                 DiveLogUtil.getErrorCodes(
                                                                           logData,
                                                                           offset + FOOTER_ERROR_FLAGS_0_3RD_BYTE_OFFSET));
      diveLog.DiveLogFooter.ErrorFlags0.AddRange(
                                                 DiveLogUtil.getErrorCodes(
                                                                           logData,
                                                                           offset + FOOTER_ERROR_FLAGS_0_4TH_BYTE_OFFSET));

      diveLog.DiveLogFooter.ErrorFlags1 = new List<bool>();
      diveLog.DiveLogFooter.ErrorFlags1.AddRange(
                                                 DiveLogUtil.getErrorCodes(
                                                                           logData,
                                                                           offset + FOOTER_ERROR_FLAGS_1_1ST_BYTE_OFFSET));
      diveLog.DiveLogFooter.ErrorFlags1.AddRange(
                                                 DiveLogUtil.getErrorCodes(
                                                                           logData,
                                                                           offset + FOOTER_ERROR_FLAGS_1_2ND_BYTE_OFFSET));
      diveLog.DiveLogFooter.ErrorFlags1.AddRange(
                                                 DiveLogUtil.getErrorCodes(
                                                                           logData,
                                                                           offset + FOOTER_ERROR_FLAGS_1_3RD_BYTE_OFFSET));
      diveLog.DiveLogFooter.ErrorFlags1.AddRange(
                                                 DiveLogUtil.getErrorCodes(
                                                                           logData,
                                                                           offset + FOOTER_ERROR_FLAGS_1_4TH_BYTE_OFFSET));
      diveLog.DiveLogFooter.ErrorAcks0 = new List<bool>();
      diveLog.DiveLogFooter.ErrorAcks0.AddRange(
                                                DiveLogUtil.getErrorCodes(
                                                                          logData,
                                                                          offset + FOOTER_ERROR_ACKS_0_1ST_BYTE_OFFSET));
      diveLog.DiveLogFooter.ErrorAcks0.AddRange(
                                                DiveLogUtil.getErrorCodes(
                                                                          logData,
                                                                          offset + FOOTER_ERROR_ACKS_0_2ND_BYTE_OFFSET));
      diveLog.DiveLogFooter.ErrorAcks0.AddRange(
                                                DiveLogUtil.getErrorCodes(
                                                                          logData,
                                                                          offset + FOOTER_ERROR_ACKS_0_3RD_BYTE_OFFSET));
      diveLog.DiveLogFooter.ErrorAcks0.AddRange(
                                                DiveLogUtil.getErrorCodes(
                                                                          logData,
                                                                          offset + FOOTER_ERROR_ACKS_0_4TH_BYTE_OFFSET));

      diveLog.DiveLogFooter.ErrorAcks1 = new List<bool>();
      diveLog.DiveLogFooter.ErrorAcks1.AddRange(
                                                DiveLogUtil.getErrorCodes(
                                                                          logData,
                                                                          offset + FOOTER_ERROR_ACKS_1_1ST_BYTE_OFFSET));
      diveLog.DiveLogFooter.ErrorAcks1.AddRange(
                                                DiveLogUtil.getErrorCodes(
                                                                          logData,
                                                                          offset + FOOTER_ERROR_ACKS_1_2ND_BYTE_OFFSET));
      diveLog.DiveLogFooter.ErrorAcks1.AddRange(
                                                DiveLogUtil.getErrorCodes(
                                                                          logData,
                                                                          offset + FOOTER_ERROR_ACKS_1_3RD_BYTE_OFFSET));
      diveLog.DiveLogFooter.ErrorAcks1.AddRange(
                                                DiveLogUtil.getErrorCodes(
                                                                          logData,
                                                                          offset + FOOTER_ERROR_ACKS_1_4TH_BYTE_OFFSET));
      // The deco model byte at 0x12 is kept raw. Byte 0x13, which the header reads as VPM-B
      // conservatism, is not read for the footer.
      diveLog.DiveLogFooter.DecoModel = logData[offset + FOOTER_DECO_MODEL];

      //Vpmb conservatism not relevant to closing log in Predator Logs.
      //Default to zero because the Footer is of unit type. diveLogFooter.
      //Using null causes exceptions.
      diveLog.DiveLogFooter.VpmbConservatism = 0;

      // Nonzero means true, as in the header.
      diveLog.DiveLogFooter.SolenoidDepthCompensation =
        (logData[offset + FOOTER_SOLENOID_DEPTH_COMPENSATION] != 0);
      // Stored in hundredths like the header values.
      diveLog.DiveLogFooter.OcMinimumPPO2 = logData[offset + FOOTER_OCSC_MINIMUM_PPO2] / 100.0;
      diveLog.DiveLogFooter.OcMaximumPPO2 = logData[offset + FOOTER_OCSC_MAXIMUM_PPO2] / 100.0;
      diveLog.DiveLogFooter.OcDecoPPO2 = logData[offset + FOOTER_OCSC_DECO_PPO2] / 100.0;
      diveLog.DiveLogFooter.CcMinimumPPO2 = logData[offset + FOOTER_CC_MINIMUM_PPO2] / 100.0;
      diveLog.DiveLogFooter.CcMaximumPPO2 = logData[offset + FOOTER_CC_MAXIMUM_PPO2] / 100.0;
      diveLog.DiveLogFooter.SensorDisplay = logData[offset + FOOTER_SENSOR_DISPLAY];
      diveLog.DiveLogFooter.DecoViolatedDisplayed =
        (logData[offset + FOOTER_DECO_VIOLATED_MESSAGE] != 0);
      diveLog.DiveLogFooter.LastStopDepth = logData[offset + FOOTER_LAST_STOP_DEPTH];
      // Big-endian pair read in full, as in the header.
      diveLog.DiveLogFooter.EndDiveDelay =
        Convert.ToInt32(
                        (logData[offset + FOOTER_END_DIVE_DELAY_1ST_BYTE_OFFSET] << 8) |
                        logData[offset + FOOTER_END_DIVE_DELAY_2ND_BYTE_OFFSET]);
      diveLog.DiveLogFooter.ClockFormat = logData[offset + FOOTER_CLOCK_FORMAT];

      return diveLog;
    }

    /// <summary>
    /// Fills the footer from closing record 3, decoding each field the way parseOpeningRecord3 does
    /// for the header.
    /// </summary>
    private DiveLog parseClosingRecord3(byte[] logData, uint offset, DiveLog diveLog)
    {
      diveLog.DiveLogFooter.TitleColor = logData[offset + FOOTER_TITLE_COLOUR];
      diveLog.DiveLogFooter.ShowOCOnlyPPO2 = logData[offset + FOOTER_SHOW_PPO2_IN_OC_MODE] != 0;
      diveLog.DiveLogFooter.Salinity =
        Convert.ToInt32(
                        (logData[offset + FOOTER_SALINITY_1ST_BYTE_OFFSET] << 8) |
                        logData[offset + FOOTER_SALINITY_2ND_BYTE_OFFSET]);
      diveLog.DiveLogFooter.Gfs = logData[offset + FOOTER_GFS_VALUE];
      // Same bit layout as the header: bit 0 is sensor 1, bit 1 is sensor 2, bit 2 is sensor 3.
      diveLog.DiveLogFooter.Sensor1Calibrated =
        Convert.ToBoolean(logData[offset + FOOTER_CALIBRATION_STATUS] & O2_SENSOR_1_MASK);
      diveLog.DiveLogFooter.Sensor2Calibrated =
        Convert.ToBoolean(logData[offset + FOOTER_CALIBRATION_STATUS] & O2_SENSOR_2_MASK);
      diveLog.DiveLogFooter.Sensor3Calibrated =
        Convert.ToBoolean(logData[offset + FOOTER_CALIBRATION_STATUS] & O2_SENSOR_3_MASK);
      diveLog.DiveLogFooter.Sensor1CalibrationValue =
        Convert.ToInt32(
                        (logData[offset + FOOTER_SENSOR_1_CALIBRATION_VALUE_1ST_BYTE_OFFSET] << 8) |
                        logData[offset + FOOTER_SENSOR_1_CALIBRATION_VALUE_2ND_BYTE_OFFSET]);
      diveLog.DiveLogFooter.Sensor2CalibrationValue =
        Convert.ToInt32(
                        (logData[offset + FOOTER_SENSOR_2_CALIBRATION_VALUE_1ST_BYTE_OFFSET] << 8) |
                        logData[offset + FOOTER_SENSOR_2_CALIBRATION_VALUE_2ND_BYTE_OFFSET]);
      diveLog.DiveLogFooter.Sensor3CalibrationValue =
        Convert.ToInt32(
                        (logData[offset + FOOTER_SENSOR_3_CALIBRATION_VALUE_1ST_BYTE_OFFSET] << 8) |
                        logData[offset + FOOTER_SENSOR_3_CALIBRATION_VALUE_2ND_BYTE_OFFSET]);
      diveLog.DiveLogFooter.Sensor1ADCOffset = logData[offset + FOOTER_SENSOR_1_ADC_OFFSET];
      diveLog.DiveLogFooter.Sensor2ADCOffset = logData[offset + FOOTER_SENSOR_2_ADC_OFFSET];
      diveLog.DiveLogFooter.Sensor3ADCOffset = logData[offset + FOOTER_SENSOR_3_ADC_OFFSET];
      diveLog.DiveLogFooter.Co2TempEnabled = logData[offset + FOOTER_RMS_TEMP_ENABLED];
      diveLog.DiveLogFooter.Co2TempWarmupFlags = logData[offset + FOOTER_RMS_WARMUP_FLAGS];
      diveLog.DiveLogFooter.Co2TempReadyFlags = logData[offset + FOOTER_RMS_READY_FLAGS];
      diveLog.DiveLogFooter.Co2TempScrubberState = logData[offset + FOOTER_RMS_SCRUBBER_STATE];
      // RCT and RST values are big-endian pairs, unscaled.
      diveLog.DiveLogFooter.Co2TempCurrentRct =
        Convert.ToInt32(
                        (logData[offset + FOOTER_CURRENT_RCT_IN_MINUTES_1ST_BYTE_OFFSET] << 8) |
                        logData[offset + FOOTER_CURRENT_RCT_IN_MINUTES_2ND_BYTE_OFFSET]);
      diveLog.DiveLogFooter.Co2TempCurrentRst =
        Convert.ToInt32(
                        (logData[offset + FOOTER_CURRENT_RST_IN_MINUTES_1ST_BYTE_OFFSET] << 8) |
                        logData[offset + FOOTER_CURRENT_RST_IN_MINUTES_2ND_BYTE_OFFSET]);
      diveLog.DiveLogFooter.Co2TempMinimumRct =
        Convert.ToInt32(
                        (logData[offset + FOOTER_MINIMUM_RCT_IN_MINUTES_1ST_BYTE_OFFSET] << 8) |
                        logData[offset + FOOTER_MINIMUM_RCT_IN_MINUTES_2ND_BYTE_OFFSET]);
      diveLog.DiveLogFooter.Co2TempMinimumRctDiveMinutes =
        Convert.ToInt32(
                        (logData[offset + FOOTER_DIVE_TIME_RCT_IN_MINUTES_1ST_BYTE_OFFSET] << 8) |
                        logData[offset + FOOTER_DIVE_TIME_RCT_IN_MINUTES_2ND_BYTE_OFFSET]);
      diveLog.DiveLogFooter.Co2TempMinimumRst =
        Convert.ToInt32(
                        (logData[offset + FOOTER_MINIMUM_RST_IN_MINUTES_1ST_BYTE_OFFSET] << 8) |
                        logData[offset + FOOTER_MINIMUM_RST_IN_MINUTES_2ND_BYTE_OFFSET]);
      diveLog.DiveLogFooter.Co2TempMinimumRstDiveMinutes =
        Convert.ToInt32(
                        (logData[offset + FOOTER_DIVE_TIME_RST_IN_MINUTES_1ST_BYTE_OFFSET] << 8) |
                        logData[offset + FOOTER_DIVE_TIME_RST_IN_MINUTES_2ND_BYTE_OFFSET]);

      return diveLog;
    }

    /// <summary>
    /// Fills the footer from closing record 4 as parseOpeningRecord4 does for the header, except
    /// that it leaves FinalLog.LogVersion and DiveSampleUnitSystem untouched.
    /// </summary>
    private DiveLog parseClosingRecord4(byte[] logData, uint offset, DiveLog diveLog)
    {
      diveLog.DiveLogFooter.Mode = logData[offset + FOOTER_O2_DECOMPRESSION_MODE];
      diveLog.DiveLogFooter.Co2TempGender = logData[offset + FOOTER_REVO_CO2_TEMP_GENDER];
      diveLog.DiveLogFooter.Co2TempWeight =
        Convert.ToInt32(
                        (logData[offset + FOOTER_CO2_TEMP_WEIGHT_1ST_BYTE_OFFSET] << 8) |
                        logData[offset + FOOTER_CO2_TEMP_WEIGHT_2ND_BYTE_OFFSET]);
      // Bytes 0x01, 0x72 give 370, and 3.70 after rounding to two decimals.
      diveLog.DiveLogFooter.InternalBatteryVoltage_d100 =
        UnitFormatter.Round2DecimalPlaces(
          ((logData[offset + FOOTER_BATTERY_VOLTAGE_1ST_BYTE_OFFSET] << 8) |
           logData[offset + FOOTER_BATTERY_VOLTAGE_2ND_BYTE_OFFSET])*0.01f);
      // Any nonzero byte means available.
      diveLog.DiveLogFooter.BatteryGuageAvailable =
        logData[offset + FOOTER_BATTERY_GUAGE_AVAILABLE] != 0;
      diveLog.DiveLogFooter.BatteryPercentage = logData[offset + FOOTER_BATTERY_PERCENTAGE];
      diveLog.DiveLogFooter.BatteryType = logData[offset + FOOTER_BATTERY_TYPE];
      diveLog.DiveLogFooter.BatterySetting = logData[offset + FOOTER_BATTERY_TYPE_SETTING];
      diveLog.DiveLogFooter.BatteryWarningLevel =
        Convert.ToInt32(
                        (logData[offset + FOOTER_BATTERY_WARNING_LEVEL_1ST_BYTE_OFFSET] << 8) |
                        logData[offset + FOOTER_BATTERY_WARNING_LEVEL_2ND_BYTE_OFFSET]);
      diveLog.DiveLogFooter.BatteryCriticalLevel =
        Convert.ToInt32(
                        (logData[offset + FOOTER_BATTERY_CRITICAL_LEVEL_1ST_BYTE_OFFSET] << 8) |
                        logData[offset + FOOTER_BATTERY_CRITICAL_LEVEL_2ND_BYTE_OFFSET]);

      diveLog.DiveLogFooter.HSI_Trim_Location = logData[offset + FOOTER_HSI_TRIM_LOCATION_SETTING];
      // Written to the footer only. FinalLog.LogVersion keeps the value from opening record 4 or
      // from the final record.
      diveLog.DiveLogFooter.LogVersion = logData[offset + FOOTER_LOG_VERSION];
      // A raw big-endian pair, as in the header.
      diveLog.DiveLogFooter.GasState =
        Convert.ToInt32(
                        (logData[offset + FOOTER_GAS_STATE_1ST_BYTE_OFFSET] << 8) |
                        logData[offset + FOOTER_GAS_STATE_2ND_BYTE_OFFSET]);
      diveLog.DiveLogFooter.TempUnitSystem = logData[offset + FOOTER_CURRENT_TEMPERATURE_UNITS];

      // Fresh lists, so a repeated closing record 4 replaces rather than adds to them. Bytes are
      // appended in order 1st to 4th.
      diveLog.DiveLogFooter.ErrorFlags2 = new List<bool>();
      diveLog.DiveLogFooter.ErrorFlags2.AddRange(
                                                 DiveLogUtil.getErrorCodes(
                                                                           logData,
                                                                           offset + FOOTER_ERROR_FLAGS_2_1ST_BYTE_OFFSET));
      diveLog.DiveLogFooter.ErrorFlags2.AddRange(
                                                 DiveLogUtil.getErrorCodes(
                                                                           logData,
                                                                           offset + FOOTER_ERROR_FLAGS_2_2ND_BYTE_OFFSET));
      diveLog.DiveLogFooter.ErrorFlags2.AddRange(
                                                 DiveLogUtil.getErrorCodes(
                                                                           logData,
                                                                           offset + FOOTER_ERROR_FLAGS_2_3RD_BYTE_OFFSET));
      diveLog.DiveLogFooter.ErrorFlags2.AddRange(
                                                 DiveLogUtil.getErrorCodes(
                                                                           logData,
                                                                           offset + FOOTER_ERROR_FLAGS_2_4TH_BYTE_OFFSET));

      diveLog.DiveLogFooter.ErrorAcks2 = new List<bool>();
      diveLog.DiveLogFooter.ErrorAcks2.AddRange(
                                                DiveLogUtil.getErrorCodes(
                                                                          logData,
                                                                          offset + FOOTER_ERROR_ACKS_2_1ST_BYTE_OFFSET));
      diveLog.DiveLogFooter.ErrorAcks2.AddRange(
                                                DiveLogUtil.getErrorCodes(
                                                                          logData,
                                                                          offset + FOOTER_ERROR_ACKS_2_2ND_BYTE_OFFSET));
      diveLog.DiveLogFooter.ErrorAcks2.AddRange(
                                                DiveLogUtil.getErrorCodes(
                                                                          logData,
                                                                          offset + FOOTER_ERROR_ACKS_2_3RD_BYTE_OFFSET));
      diveLog.DiveLogFooter.ErrorAcks2.AddRange(
                                                DiveLogUtil.getErrorCodes(
                                                                          logData,
                                                                          offset + FOOTER_ERROR_ACKS_2_4TH_BYTE_OFFSET));
      // AI mode, GTR mode and AI unit are raw bytes at 0x1C to 0x1E of the same record. Byte 0x1F
      // is not read.
      diveLog.DiveLogFooter.AI_Mode = logData[offset + FOOTER_AI_MODE];
      diveLog.DiveLogFooter.GTR_Mode = logData[offset + FOOTER_GTR_MODE];
      diveLog.DiveLogFooter.AI_Unit = logData[offset + FOOTER_AI_UNIT];

      return diveLog;
    }

    /// <summary>
    /// Decodes the first 16 bytes of the 128-byte final record into a new FinalLog and swaps it in.
    /// The software version, log version and serial written earlier by opening records 0, 4 and 1
    /// are discarded, and Product no longer holds the -1 sentinel.
    /// </summary>
    private DiveLog parseFinalLog(byte[] logData, uint offset, DiveLog diveLog)
    {
      var finalLog = new FinalLog();
      // Little-endian: bytes 2 to 5 holding 0x78, 0x56, 0x34, 0x12 give 0x12345678. Each byte is
      // widened to uint before shifting, so the combined value is unsigned when converted.
      finalLog.ComputerSerialNum = Convert.ToUInt32(
                                                    ((uint)logData[offset + FINAL_LOG_SERIAL_4] << 24) |
                                                    ((uint)logData[offset + FINAL_LOG_SERIAL_3] << 16) |
                                                    ((uint)logData[offset + FINAL_LOG_SERIAL_2] << 8) |
                                                    logData[offset + FINAL_LOG_SERIAL_1]);
      // Three bytes, this time high byte first: 0x01, 0x20, 0x00 gives 0x012000.
      finalLog.NextEEPROMAddress = Convert.ToUInt32(
                                                    ((uint)logData[offset + FINAL_LOG_NEXT_EEPROM_ADDRESS_1] <<
                                                     16) |
                                                    ((uint)logData[offset + FINAL_LOG_NEXT_EEPROM_ADDRESS_2] << 8) |
                                                    logData[offset + FINAL_LOG_NEXT_EEPROM_ADDRESS_3]);
      // Stored as read; no checksum over the log is computed or compared here.
      finalLog.LogChecksum = logData[offset + FINAL_LOG_CHECKSUM];
      finalLog.SoftwareVersion = logData[offset + FINAL_LOG_SOFTWARE_VERSION];
      finalLog.ComputerModel = logData[offset + FINAL_LOG_COMPUTER_MODEL];
      finalLog.LogVersion = logData[offset + FINAL_LOG_LOG_VERSION];
      // Any byte value here, including 0, stops applyMetaData from filling Product from the
      // hardware type.
      finalLog.Product = logData[offset + FINAL_LOG_PRODUCT];
      // Sixteen-bit feature word, high byte first.
      finalLog.Features =
        Convert.ToInt32(
                        (logData[offset + FINAL_LOG_FEATURES_1] << 8) |
                        logData[offset + FINAL_LOG_FEATURES_2]);
      diveLog.FinalLog = finalLog;
      return diveLog;
    }

    /// <summary>
    /// Fills the footer's two AI tank blocks from closing record 5, building serials and pressures
    /// the way parseOpeningRecord5 does for the header.
    /// </summary>
    private DiveLog parseClosingRecord5(byte[] logData, uint offset, DiveLog diveLog)
    {
      // Same unpadded hex joining as the header; for example, 0x12, 0x00, 0x3B yields "1203B".
      diveLog.DiveLogFooter.AI_T1_SerialNumber =
        logData[offset + FOOTER_AI_T1_SERIAL_NUMBER_1ST_BYTE_OFFSET].ToString(HEXADECIMAL_FORMAT) +
        logData[offset + FOOTER_AI_T1_SERIAL_NUMBER_2ND_BYTE_OFFSET].ToString(HEXADECIMAL_FORMAT) +
        logData[offset + FOOTER_AI_T1_SERIAL_NUMBER_3RD_BYTE_OFFSET].ToString(HEXADECIMAL_FORMAT);
      diveLog.DiveLogFooter.AI_T1_TankSize =
        Convert.ToInt32(logData[offset + FOOTER_AI_T1_TANK_SIZE_1ST_BYTE_OFFSET] << 8 |
                        logData[offset + FOOTER_AI_T1_TANK_SIZE_2ND_BYTE_OFFSET]);
      diveLog.DiveLogFooter.AI_T1_MaxPressure =
        Convert.ToInt32(logData[offset + FOOTER_AI_T1_MAX_PRESSURE_1ST_BYTE_OFFSET] << 8 |
                        logData[offset + FOOTER_AI_T1_MAX_PRESSURE_2ND_BYTE_OFFSET]);
      diveLog.DiveLogFooter.AI_T1_ReservePressure =
        Convert.ToInt32(logData[offset + FOOTER_AI_T1_RESERVE_PRESSURE_1ST_BYTE_OFFSET] << 8 |
                        logData[offset + FOOTER_AI_T1_RESERVE_PRESSURE_2ND_BYTE_OFFSET]);
      diveLog.DiveLogFooter.AI_T2_SerialNumber =
        logData[offset + FOOTER_AI_T2_SERIAL_NUMBER_1ST_BYTE_OFFSET].ToString(HEXADECIMAL_FORMAT) +
        logData[offset + FOOTER_AI_T2_SERIAL_NUMBER_2ND_BYTE_OFFSET].ToString(HEXADECIMAL_FORMAT) +
        logData[offset + FOOTER_AI_T2_SERIAL_NUMBER_3RD_BYTE_OFFSET].ToString(HEXADECIMAL_FORMAT);
      diveLog.DiveLogFooter.AI_T2_TankSize =
        Convert.ToInt32(logData[offset + FOOTER_AI_T2_TANK_SIZE_1ST_BYTE_OFFSET] << 8 |
                        logData[offset + FOOTER_AI_T2_TANK_SIZE_2ND_BYTE_OFFSET]);
      diveLog.DiveLogFooter.AI_T2_MaxPressure =
        Convert.ToInt32(logData[offset + FOOTER_AI_T2_MAX_PRESSURE_1ST_BYTE_OFFSET] << 8 |
                        logData[offset + FOOTER_AI_T2_MAX_PRESSURE_2ND_BYTE_OFFSET]);
      diveLog.DiveLogFooter.AI_T2_ReservePressure =
        Convert.ToInt32(logData[offset + FOOTER_AI_T2_RESERVE_PRESSURE_1ST_BYTE_OFFSET] << 8 |
                        logData[offset + FOOTER_AI_T2_RESERVE_PRESSURE_2ND_BYTE_OFFSET]);
      return diveLog;
    }
  }
}
