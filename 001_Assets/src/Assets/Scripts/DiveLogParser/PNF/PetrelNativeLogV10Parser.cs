/*
 * Turns one raw native dive log byte array into a single DiveLog by walking it in fixed 32-byte
 * records whose first byte names the record type. GetDiveLogs dispatches each record: opening
 * records fill the shared DiveLogHeader, closing records fill the DiveLogFooter, and sample
 * records become timed DiveLogRecord entries. A 128-byte final record replaces FinalLog, and many
 * other record types are kept as raw bytes for later use. Sample times come from the header's
 * SampleRateMs, so opening record 5 must appear before the samples for them to use the logged
 * rate. After the walk, applyMetaData overwrites the dive number and, when the metadata carries a
 * start time, moves both timestamps onto that start while keeping the span between them.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.DiveLogParser.Metadata;
using Assets.Scripts.DiveLogParser.Utility;
using Assets.Scripts.Utility;

namespace Assets.Scripts.DiveLogParser.PNF
{
    /// <summary>
    /// Has no instance fields, only constants, so all parsing state lives in locals of GetDiveLogs
    /// and in the DiveLog being built. Each private parse method receives the whole byte array plus
    /// the start offset of one record, reads fixed positions relative to that start, and writes
    /// into the DiveLog it was handed. Every method returns that same DiveLog object.
    /// </summary>
    public class PetrelNativeLogV10Parser : IDiveLogParser
    {
        #region Constants

        // Log record offsets and masks
        public const uint LOG_RECORD_TYPE_DIVE_SAMPLE = 1;
        /// <summary>
        /// Record type codes are compared with byte 0 of each 32-byte record in GetDiveLogs.
        /// Opening types run 16 to 23 and closing types 32 to 39 as consecutive values. Types that
        /// the switch does not name, such as opening 6 and 7, closing 6 and 7, or the surface PPO2
        /// type, reach the default branch and are stored as raw bytes.
        /// </summary>
        private const uint LOG_RECORD_TYPE_FREEDIVE_SAMPLE = 2;
        private const uint LOG_RECORD_TYPE_OPENING_0 = 16;
        private const uint LOG_RECORD_TYPE_OPENING_1 = 17;
        private const uint LOG_RECORD_TYPE_OPENING_2 = 18;
        private const uint LOG_RECORD_TYPE_OPENING_3 = 19;
        private const uint LOG_RECORD_TYPE_OPENING_4 = 20;
        private const uint LOG_RECORD_TYPE_OPENING_5 = 21;
        private const uint LOG_RECORD_TYPE_OPENING_6 = 22;
        private const uint LOG_RECORD_TYPE_OPENING_7 = 23;
        /// <summary>
        /// CLOSING_0 is public, like the dive sample type, so code outside this class can compare
        /// record type bytes against it.
        /// </summary>
        public const uint LOG_RECORD_TYPE_CLOSING_0 = 32;
        private const uint LOG_RECORD_TYPE_CLOSING_1 = 33;
        private const uint LOG_RECORD_TYPE_CLOSING_2 = 34;

        private const uint LOG_RECORD_TYPE_CLOSING_3 = 35;

        private const uint LOG_RECORD_TYPE_CLOSING_4 = 36;

        private const uint LOG_RECORD_TYPE_CLOSING_5 = 37;

        private const uint LOG_RECORD_TYPE_CLOSING_6 = 38;

        private const uint LOG_RECORD_TYPE_CLOSING_7 = 39;

        /// <summary>
        /// These event, tissue and validity-map types are not decoded here; GetDiveLogs keeps each
        /// one as a 32-byte raw record in the sample list.
        /// </summary>
        private const uint LOG_RECORD_TYPE_INFO_EVENT = 48;
        private const uint LOG_RECORD_TYPE_DIVECAN_EVENT = 64;
        private const uint LOG_RECORD_TYPE_BUTTON_PUSH = 80;
        private const uint LOG_RECORD_TYPE_SURFACE_PPO2 = 96;
        private const uint LOG_RECORD_TYPE_TISSUES_0 = 112;
        private const uint LOG_RECORD_TYPE_TISSUES_1 = 113;
        private const uint LOG_RECORD_TYPE_TISSUES_4 = 116;
        private const uint LOG_RECORD_TYPE_OPENING_0_VALIDITY_MAP = 128;
        private const uint LOG_RECORD_TYPE_OPENING_7_VALIDITY_MAP = 135;
        private const uint LOG_RECORD_TYPE_DIVE_SAMPLE_VALIDITY_MAP = 136;
        /// <summary>
        /// A final record is recognised only when a 0xFF type byte is directly followed by 0xFD. A
        /// 0xFF followed by any other byte is skipped like an empty record.
        /// </summary>
        private const uint LOG_RECORD_TYPE_FINAL_LOG_BYTE_1 = 0xFF;
        private const uint LOG_RECORD_TYPE_FINAL_LOG_BYTE_2 = 0xFD;
        /// <summary>
        /// These masks are applied after the packed flag byte at GAS_OFFSET has been shifted right.
        /// Each single-bit mask yields 0 or 1, and the two-bit solenoid mask yields a count from 0
        /// to 3.
        /// </summary>
        private const uint CIRCUIT_MASK = 0x01;
        private const uint GASSWITCH_MASK = 0x01;
        private const uint SETPOINTTYPE_MASK = 0x01;
        private const uint EXTERNALPPO2_MASK = 0x01;
        private const uint SOLENOIDFIREDCOUNT_MASK = 0x03;
        private const uint BATTERYVOLTAGE_MASK = 0xFF;

        // Dive sample offsets
        private const uint DIVE_SAMPLE_IDENTIFIER_OFFSET = 0;
        /// <summary>
        /// Positions inside one dive sample record, counted from its type byte at 0. Every
        /// FIRST/SECOND pair is read big-endian: the first byte is shifted left by 8 and ORed with
        /// the second.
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
        private const uint CURRENTNODECOLIMIT_OFFSET = 10;
        /// <summary>
        /// Byte 12 packs several flags into one byte, which parseDiveSample splits by shift and
        /// mask. Byte 11 sits between the no-deco limit and this flag byte and is not read.
        /// </summary>
        private const uint GAS_OFFSET = 12;
        private const uint SENSOR1MILLIVOLTS_OFFSET = 13;
        private const uint WATERTEMPERATURE_OFFSET = 14;
        private const uint SENSOR2MILLIVOLTS_OFFSET = 15;
        private const uint SENSOR3MILLIVOLTS_OFFSET = 16;
        private const uint BATTERYVOLTAGE_OFFSET_MSB = 17;
        private const uint BATTERYVOLTAGE_OFFSET_LSB = 18;
        private const uint CURRENTPPO2SETPOINT_OFFSET = 19;
        /// <summary>
        /// The tank-sensor fields are not contiguous: sensor 1 is at bytes 20 and 21, the gas time
        /// byte is at 22, and sensor 0 is at bytes 28 and 29, after the CNS, ceiling, GF99 and
        /// time-to-surface-plus-five fields.
        /// </summary>
        private const uint SOLLETIX_SENSOR_1_1ST_BYTE_OFFSET = 20;
        private const uint SOLLETIX_SENSOR_1_2ND_BYTE_OFFSET = 21;
        private const uint SOLLETIX_GAS_TIME_REMAIN_SENSOR_OFFSET = 22;
        private const uint SOLLETIX_SENSOR_0_1ST_BYTE_OFFSET = 28;
        private const uint SOLLETIX_SENSOR_0_2ND_BYTE_OFFSET = 29;
        private const uint CENTRALNERVOUSSYSTEMPERCENTAGE_OFFSET = 23;
        private const uint DECOCEILING_OFFSET = 24;
        private const uint GF99_OFFSET = 25;
        private const uint ATPLUSFIVE_1ST_BYTE_OFFSET = 26;
        private const uint ATPLUSFIVE_2ND_BYTE_OFFSET = 27;
        private const uint RESPIRATORY_MINUTE_VOLUME_1ST_BYTE_OFFSET = 30;
        private const uint RESPIRATORY_MINUTE_VOLUME_2ND_BYTE_OFFSET = 31;

        // Z2 Closing Record 0 offsets
        private const uint FOOTER_DIVE_NUMBER_OFFSET_1ST_BYTE = 2;
        /// <summary>
        /// Closing record 0 positions are relative to that record's start. Footer offsets are uint,
        /// while the header offsets further down are int; both are added to the uint record offset
        /// before indexing.
        /// </summary>
        private const uint FOOTER_DIVE_NUMBER_OFFSET_2ND_BYTE = 3;
        private const uint FOOTER_MAX_DIVE_DEPTH_1ST_BYTE = 4;
        private const uint FOOTER_MAX_DIVE_DEPTH_2ND_BYTE = 5;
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
        /// The numbering restarts at 1 because each group is relative to the start of its own
        /// record, and byte 0 of every record holds the type code. The same restart happens for
        /// every group below.
        /// </summary>
        private const uint FOOTER_OC_GAS_2_HEPERCENT_OFFSET = 1;
        private const uint FOOTER_OC_GAS_3_HEPERCENT_OFFSET = 2;
        private const uint FOOTER_OC_GAS_4_HEPERCENT_OFFSET = 3;
        private const uint FOOTER_CC_GAS_0_HEPERCENT_OFFSET = 4;
        private const uint FOOTER_CC_GAS_1_HEPERCENT_OFFSET = 5;
        private const uint FOOTER_CC_GAS_2_HEPERCENT_OFFSET = 6;
        private const uint FOOTER_CC_GAS_3_HEPERCENT_OFFSET = 7;
        private const uint FOOTER_CC_GAS_4_HEPERCENT_OFFSET = 8;
        private const uint FOOTER_SWITCH_UP_SETTING_OFFSET = 9;
        private const uint FOOTER_SWITCH_UP_DEPTH_OFFSET = 10;
        private const uint FOOTER_SWITCH_DOWN_SETTING_OFFSET = 11;
        private const uint FOOTER_SWITCH_DOWN_DEPTH_OFFSET = 12;
        private const uint FOOTER_O2_SENSOR_MODE_OFFSET = 13;
        private const uint FOOTER_GRADIENT_FACTOR_LOW = 14;
        private const uint FOOTER_GRADIENT_FACTOR_HIGH = 15;
        private const uint FOOTER_SURFACE_PRESSURE_1ST_BYTE_OFFSET = 16;
        private const uint FOOTER_SURFACE_PRESSURE_2ND_BYTE_OFFSET = 17;
        private const uint FOOTER_SERIAL_BYTE_1 = 18;
        private const uint FOOTER_SERIAL_BYTE_2 = 19;
        private const uint FOOTER_SERIAL_BYTE_3 = 20;
        private const uint FOOTER_SERIAL_BYTE_4 = 21;
        private const uint FOOTER_MAX_DESCENT_RATE_BYTE_1 = 22;
        private const uint FOOTER_MAX_DESCENT_RATE_BYTE_2 = 23;
        private const uint FOOTER_AVG_DESCENT_RATE_BYTE_1 = 24;
        private const uint FOOTER_AVG_DESCENT_RATE_BYTE_2 = 25;
        private const uint FOOTER_MAX_ASCENT_RATE_BYTE_1 = 26;
        private const uint FOOTER_MAX_ASCENT_RATE_BYTE_2 = 27;
        private const uint FOOTER_AVG_ASCENT_RATE_BYTE_1 = 28;
        private const uint FOOTER_AVG_ASCENT_RATE_BYTE_2 = 29;

        // Z2 Closing Record 2 offsets
        private const uint FOOTER_ERROR_FLAGS_0_1ST_BYTE_OFFSET = 1;
        /// <summary>
        /// Sixteen consecutive bytes: four bytes for each of two flag sets and two acknowledgement
        /// sets. parseClosingRecord2 expands each byte into booleans through
        /// DiveLogUtil.getErrorCodes.
        /// </summary>
        private const uint FOOTER_ERROR_FLAGS_0_2ND_BYTE_OFFSET = 2;
        private const uint FOOTER_ERROR_FLAGS_0_3RD_BYTE_OFFSET = 3;
        private const uint FOOTER_ERROR_FLAGS_0_4TH_BYTE_OFFSET = 4;
        private const uint FOOTER_ERROR_FLAGS_1_1ST_BYTE_OFFSET = 5;
        private const uint FOOTER_ERROR_FLAGS_1_2ND_BYTE_OFFSET = 6;
        private const uint FOOTER_ERROR_FLAGS_1_3RD_BYTE_OFFSET = 7;
        private const uint FOOTER_ERROR_FLAGS_1_4TH_BYTE_OFFSET = 8;
        private const uint FOOTER_ERROR_ACKS_0_1ST_BYTE_OFFSET = 9;
        private const uint FOOTER_ERROR_ACKS_0_2ND_BYTE_OFFSET = 10;
        private const uint FOOTER_ERROR_ACKS_0_3RD_BYTE_OFFSET = 11;
        private const uint FOOTER_ERROR_ACKS_0_4TH_BYTE_OFFSET = 12;
        private const uint FOOTER_ERROR_ACKS_1_1ST_BYTE_OFFSET = 13;
        private const uint FOOTER_ERROR_ACKS_1_2ND_BYTE_OFFSET = 14;
        private const uint FOOTER_ERROR_ACKS_1_3RD_BYTE_OFFSET = 15;
        private const uint FOOTER_ERROR_ACKS_1_4TH_BYTE_OFFSET = 16;
        private const uint FOOTER_DECO_MODEL = 18;
        private const uint FOOTER_VPMB_CONSERVATISM = 19;
        private const uint FOOTER_SOLENOID_DEPTH_COMPENSATION = 20;
        private const uint FOOTER_OCSC_MINIMUM_PPO2 = 21;
        private const uint FOOTER_OCSC_MAXIMUM_PPO2 = 22;
        private const uint FOOTER_OCSC_DECO_PPO2 = 23;
        private const uint FOOTER_CC_MINIMUM_PPO2 = 24;
        private const uint FOOTER_CC_MAXIMUM_PPO2 = 25;
        private const uint FOOTER_SENSOR_DISPLAY = 26;
        private const uint FOOTER_DECO_VIOLATED_MESSAGE = 27;
        private const uint FOOTER_LAST_STOP_DEPTH = 28;
        private const uint FOOTER_END_DIVE_DELAY_1ST_BYTE_OFFSET = 29;
        private const uint FOOTER_END_DIVE_DELAY_2ND_BYTE_OFFSET = 30;
        private const uint FOOTER_CLOCK_FORMAT = 31;

        // Z2 Closing Record 3 offsets
        private const uint FOOTER_TITLE_COLOUR = 1;
        /// <summary>
        /// Closing record 3 mirrors opening record 3 byte for byte, so both parse methods read the
        /// same positions with different constant names.
        /// </summary>
        private const uint FOOTER_SHOW_PPO2_IN_OC_MODE = 2;
        private const uint FOOTER_SALINITY_1ST_BYTE_OFFSET = 3;
        private const uint FOOTER_SALINITY_2ND_BYTE_OFFSET = 4;
        private const uint FOOTER_GFS_VALUE = 5;
        private const uint FOOTER_CALIBRATION_STATUS = 6;
        private const uint FOOTER_SENSOR_1_CALIBRATION_VALUE_1ST_BYTE_OFFSET = 7;
        private const uint FOOTER_SENSOR_1_CALIBRATION_VALUE_2ND_BYTE_OFFSET = 8;
        private const uint FOOTER_SENSOR_2_CALIBRATION_VALUE_1ST_BYTE_OFFSET = 9;
        private const uint FOOTER_SENSOR_2_CALIBRATION_VALUE_2ND_BYTE_OFFSET = 10;
        private const uint FOOTER_SENSOR_3_CALIBRATION_VALUE_1ST_BYTE_OFFSET = 11;
        private const uint FOOTER_SENSOR_3_CALIBRATION_VALUE_2ND_BYTE_OFFSET = 12;
        private const uint FOOTER_SENSOR_1_ADC_OFFSET = 13;
        private const uint FOOTER_SENSOR_2_ADC_OFFSET = 14;
        private const uint FOOTER_SENSOR_3_ADC_OFFSET = 15;
        private const uint FOOTER_RMS_TEMP_ENABLED = 16;
        private const uint FOOTER_RMS_WARMUP_FLAGS = 17;
        private const uint FOOTER_RMS_READY_FLAGS = 18;
        private const uint FOOTER_RMS_SCRUBBER_STATE = 19;
        private const uint FOOTER_CURRENT_RCT_IN_MINUTES_1ST_BYTE_OFFSET = 20;
        private const uint FOOTER_CURRENT_RCT_IN_MINUTES_2ND_BYTE_OFFSET = 21;
        private const uint FOOTER_CURRENT_RST_IN_MINUTES_1ST_BYTE_OFFSET = 22;
        private const uint FOOTER_CURRENT_RST_IN_MINUTES_2ND_BYTE_OFFSET = 23;
        private const uint FOOTER_MINIMUM_RCT_IN_MINUTES_1ST_BYTE_OFFSET = 24;
        private const uint FOOTER_MINIMUM_RCT_IN_MINUTES_2ND_BYTE_OFFSET = 25;
        private const uint FOOTER_DIVE_TIME_RCT_IN_MINUTES_1ST_BYTE_OFFSET = 26;
        private const uint FOOTER_DIVE_TIME_RCT_IN_MINUTES_2ND_BYTE_OFFSET = 27;
        private const uint FOOTER_MINIMUM_RST_IN_MINUTES_1ST_BYTE_OFFSET = 28;
        private const uint FOOTER_MINIMUM_RST_IN_MINUTES_2ND_BYTE_OFFSET = 29;
        private const uint FOOTER_DIVE_TIME_RST_IN_MINUTES_1ST_BYTE_OFFSET = 30;
        private const uint FOOTER_DIVE_TIME_RST_IN_MINUTES_2ND_BYTE_OFFSET = 31;

        // Z2 Closing Record 4 offsets
        private const uint FOOTER_O2_DECOMPRESSION_MODE = 1;
        /// <summary>
        /// Closing record 4 mirrors opening record 4. Its bytes 20 to 27 hold a third error flag
        /// set and a third acknowledgement set, each four bytes long.
        /// </summary>
        private const uint FOOTER_REVO_CO2_TEMP_GENDER = 2;
        private const uint FOOTER_CO2_TEMP_WEIGHT_1ST_BYTE_OFFSET = 3;
        private const uint FOOTER_CO2_TEMP_WEIGHT_2ND_BYTE_OFFSET = 4;
        private const uint FOOTER_BATTERY_VOLTAGE_1ST_BYTE_OFFSET = 5;
        private const uint FOOTER_BATTERY_VOLTAGE_2ND_BYTE_OFFSET = 6;
        private const uint FOOTER_BATTERY_GUAGE_AVAILABLE = 7;
        private const uint FOOTER_BATTERY_PERCENTAGE = 8;
        private const uint FOOTER_BATTERY_TYPE = 9;
        private const uint FOOTER_BATTERY_TYPE_SETTING = 10;
        private const uint FOOTER_BATTERY_WARNING_LEVEL_1ST_BYTE_OFFSET = 11;
        private const uint FOOTER_BATTERY_WARNING_LEVEL_2ND_BYTE_OFFSET = 12;
        private const uint FOOTER_BATTERY_CRITICAL_LEVEL_1ST_BYTE_OFFSET = 13;
        private const uint FOOTER_BATTERY_CRITICAL_LEVEL_2ND_BYTE_OFFSET = 14;
        private const uint FOOTER_HSI_TRIM_LOCATION_SETTING = 15;
        private const uint FOOTER_LOG_VERSION = 16;
        private const uint FOOTER_GAS_STATE_1ST_BYTE_OFFSET = 17;
        private const uint FOOTER_GAS_STATE_2ND_BYTE_OFFSET = 18;
        private const uint FOOTER_CURRENT_TEMPERATURE_UNITS = 19;
        private const uint FOOTER_ERROR_FLAGS_2_1ST_BYTE_OFFSET = 20;
        private const uint FOOTER_ERROR_FLAGS_2_2ND_BYTE_OFFSET = 21;
        private const uint FOOTER_ERROR_FLAGS_2_3RD_BYTE_OFFSET = 22;
        private const uint FOOTER_ERROR_FLAGS_2_4TH_BYTE_OFFSET = 23;
        private const uint FOOTER_ERROR_ACKS_2_1ST_BYTE_OFFSET = 24;
        private const uint FOOTER_ERROR_ACKS_2_2ND_BYTE_OFFSET = 25;
        private const uint FOOTER_ERROR_ACKS_2_3RD_BYTE_OFFSET = 26;
        private const uint FOOTER_ERROR_ACKS_2_4TH_BYTE_OFFSET = 27;
        private const uint FOOTER_AI_MODE = 28;

        private const uint FOOTER_GTR_MODE = 29;
        private const uint FOOTER_AI_UNIT = 30;
        private const uint FOOTER_UNUSED = 31;

        // Z2 Closing Record 5 offsets
        private const uint FOOTER_AI_T1_SERIAL_NUMBER_1ST_BYTE_OFFSET = 1;
        /// <summary>
        /// Each tank serial number spans three bytes, which are turned into hexadecimal text. Size
        /// and pressure fields are big-endian 16-bit pairs.
        /// </summary>
        private const uint FOOTER_AI_T1_SERIAL_NUMBER_2ND_BYTE_OFFSET = 2;
        private const uint FOOTER_AI_T1_SERIAL_NUMBER_3RD_BYTE_OFFSET = 3;
        private const uint FOOTER_AI_T1_TANK_SIZE_1ST_BYTE_OFFSET = 4;
        private const uint FOOTER_AI_T1_TANK_SIZE_2ND_BYTE_OFFSET = 5;
        private const uint FOOTER_AI_T1_MAX_PRESSURE_1ST_BYTE_OFFSET = 6;
        private const uint FOOTER_AI_T1_MAX_PRESSURE_2ND_BYTE_OFFSET = 7;
        private const uint FOOTER_AI_T1_RESERVE_PRESSURE_1ST_BYTE_OFFSET = 8;
        private const uint FOOTER_AI_T1_RESERVE_PRESSURE_2ND_BYTE_OFFSET = 9;
        private const uint FOOTER_AI_T2_SERIAL_NUMBER_1ST_BYTE_OFFSET = 10;
        private const uint FOOTER_AI_T2_SERIAL_NUMBER_2ND_BYTE_OFFSET = 11;
        private const uint FOOTER_AI_T2_SERIAL_NUMBER_3RD_BYTE_OFFSET = 12;
        private const uint FOOTER_AI_T2_TANK_SIZE_1ST_BYTE_OFFSET = 13;
        private const uint FOOTER_AI_T2_TANK_SIZE_2ND_BYTE_OFFSET = 14;
        private const uint FOOTER_AI_T2_MAX_PRESSURE_1ST_BYTE_OFFSET = 15;
        private const uint FOOTER_AI_T2_MAX_PRESSURE_2ND_BYTE_OFFSET = 16;
        private const uint FOOTER_AI_T2_RESERVE_PRESSURE_1ST_BYTE_OFFSET = 17;
        private const uint FOOTER_AI_T2_RESERVE_PRESSURE_2ND_BYTE_OFFSET = 18;

        //Z2 opening record 0 offsets
        private const int HEADER_DIVE_NUMBER_OFFSET_1ST_BYTE = 2;
        /// <summary>
        /// Opening record 0 starts its fields at byte 2; bytes 0 and 1 are not read by
        /// parseOpeningRecord0.
        /// </summary>
        private const int HEADER_DIVE_NUMBER_OFFSET_2ND_BYTE = 3;
        private const int HEADER_GRADIENT_FACTOR_LOW_OFFSET = 4;
        private const int HEADER_GRADIENT_FACTOR_HIGH_OFFSET = 5;
        private const int HEADER_SURFACE_TIME_OFFSET_1ST_BYTE = 6;
        private const int HEADER_SURFACE_TIME_OFFSET_2ND_BYTE = 7;
        private const int HEADER_UNIT_SYSTEM_OFFSET = 8;
        private const int HEADER_INTERNAL_BATTERY_VOLTAGE_OFFSET = 9;
        private const int HEADER_CNS_PERCENT_OFFSET_1ST_BYTE = 10;
        private const int HEADER_CNS_PERCENT_OFFSET_2ND_BYTE = 11;
        private const int HEADER_TIME_STAMP_OFFSET_1ST_BYTE = 12;
        private const int HEADER_TIME_STAMP_OFFSET_2ND_BYTE = 13;
        private const int HEADER_TIME_STAMP_OFFSET_3RD_BYTE = 14;
        private const int HEADER_TIME_STAMP_OFFSET_4TH_BYTE = 15;
        private const int HEADER_O2_SENSOR_STATUS_OFFSET = 16;
        private const int HEADER_LOW_PPO2_SET_POINT_OFFSET = 17;
        private const int HEADER_HIGH_PPO2_SET_POINT_OFFSET = 18;
        private const int HEADER_FIRMWARE_VERSION_OFFSET = 19;
        private const int HEADER_OC_GAS_0_O2PERCENT_OFFSET = 20;
        private const int HEADER_OC_GAS_1_O2PERCENT_OFFSET = 21;
        private const int HEADER_OC_GAS_2_O2PERCENT_OFFSET = 22;
        private const int HEADER_OC_GAS_3_O2PERCENT_OFFSET = 23;
        private const int HEADER_OC_GAS_4_O2PERCENT_OFFSET = 24;
        private const int HEADER_CC_GAS_0_O2PERCENT_OFFSET = 25;
        private const int HEADER_CC_GAS_1_O2PERCENT_OFFSET = 26;
        private const int HEADER_CC_GAS_2_O2PERCENT_OFFSET = 27;
        private const int HEADER_CC_GAS_3_O2PERCENT_OFFSET = 28;
        private const int HEADER_CC_GAS_4_O2PERCENT_OFFSET = 29;
        private const int HEADER_OC_GAS_0_HEPERCENT_OFFSET = 30;
        private const int HEADER_OC_GAS_1_HEPERCENT_OFFSET = 31;

        //Z2 opening record 1 offsets
        private const int HEADER_OC_GAS_2_HEPERCENT_OFFSET = 1;
        /// <summary>
        /// HEADER_GRADIENT_FACTOR_LOW/HIGH here name bytes 14 and 15 of opening record 1, but
        /// parseOpeningRecord1 does not read them; the header gradient factors come from bytes 4
        /// and 5 of opening record 0.
        /// </summary>
        private const int HEADER_OC_GAS_3_HEPERCENT_OFFSET = 2;
        private const int HEADER_OC_GAS_4_HEPERCENT_OFFSET = 3;
        private const int HEADER_CC_GAS_0_HEPERCENT_OFFSET = 4;
        private const int HEADER_CC_GAS_1_HEPERCENT_OFFSET = 5;
        private const int HEADER_CC_GAS_2_HEPERCENT_OFFSET = 6;
        private const int HEADER_CC_GAS_3_HEPERCENT_OFFSET = 7;
        private const int HEADER_CC_GAS_4_HEPERCENT_OFFSET = 8;
        private const int HEADER_SWITCH_UP_SETTING_OFFSET = 9;
        private const int HEADER_SWITCH_UP_DEPTH_OFFSET = 10;
        private const int HEADER_SWITCH_DOWN_SETTING_OFFSET = 11;
        private const int HEADER_SWITCH_DOWN_DEPTH_OFFSET = 12;
        private const int HEADER_O2_SENSOR_MODE_OFFSET = 13;
        private const int HEADER_GRADIENT_FACTOR_LOW = 14;
        private const int HEADER_GRADIENT_FACTOR_HIGH = 15;
        private const int HEADER_SURFACE_PRESSURE_1ST_BYTE_OFFSET = 16;
        private const int HEADER_SURFACE_PRESSURE_2ND_BYTE_OFFSET = 17;
        private const int HEADER_SERIAL_NUMBER_1ST_BYTE_OFFSET = 18;
        private const int HEADER_SERIAL_NUMBER_2ND_BYTE_OFFSET = 19;
        private const int HEADER_SERIAL_NUMBER_3RD_BYTE_OFFSET = 20;
        private const int HEADER_SERIAL_NUMBER_4TH_BYTE_OFFSET = 21;
        /// <summary>
        /// The auto-increment value sits in the last two bytes of opening record 1. The SERIALNUM_*
        /// constants repeat positions 19 to 21 already named by the HEADER_SERIAL_NUMBER_*
        /// constants.
        /// </summary>
        private const int DIVE_AUTO_INC_VALUE_1ST_BYTE_OFFSET = 30;
        private const int DIVE_AUTO_INC_VALUE_2ND_BYTE_OFFSET = 31;
        private const int SERIALNUM_2ND_BYTE_OFFSET = 19;
        private const int SERIALNUM_3RD_BYTE_OFFSET = 20;
        private const int SERIALNUM_4TH_BYTE_OFFSET = 21;

        //Z2 opening record 2 offsets
        private const int HEADER_ERROR_FLAGS_0_1ST_BYTE_OFFSET = 1;
        private const int HEADER_ERROR_FLAGS_0_2ND_BYTE_OFFSET = 2;
        private const int HEADER_ERROR_FLAGS_0_3RD_BYTE_OFFSET = 3;
        private const int HEADER_ERROR_FLAGS_0_4TH_BYTE_OFFSET = 4;
        private const int HEADER_ERROR_FLAGS_1_1ST_BYTE_OFFSET = 5;
        private const int HEADER_ERROR_FLAGS_1_2ND_BYTE_OFFSET = 6;
        private const int HEADER_ERROR_FLAGS_1_3RD_BYTE_OFFSET = 7;
        private const int HEADER_ERROR_FLAGS_1_4TH_BYTE_OFFSET = 8;
        private const int HEADER_ERROR_ACKS_0_1ST_BYTE_OFFSET = 9;
        private const int HEADER_ERROR_ACKS_0_2ND_BYTE_OFFSET = 10;
        private const int HEADER_ERROR_ACKS_0_3RD_BYTE_OFFSET = 11;
        private const int HEADER_ERROR_ACKS_0_4TH_BYTE_OFFSET = 12;
        private const int HEADER_ERROR_ACKS_1_1ST_BYTE_OFFSET = 13;
        private const int HEADER_ERROR_ACKS_1_2ND_BYTE_OFFSET = 14;
        private const int HEADER_ERROR_ACKS_1_3RD_BYTE_OFFSET = 15;
        private const int HEADER_ERROR_ACKS_1_4TH_BYTE_OFFSET = 16;
        /// <summary>
        /// Byte 17 of opening record 2 lies between the error acknowledgement bytes and the deco
        /// model byte, and it is read as the product version.
        /// </summary>
        private const int PRODUCT_VERSION_OFFSET = 17;
        private const int HEADER_DECO_MODEL = 18;
        private const int HEADER_VPMB_CONSERVATISM = 19;
        private const int HEADER_SOLENOID_DEPTH_COMPENSATION = 20;
        private const int HEADER_OCSC_MINIMUM_PPO2 = 21;
        private const int HEADER_OCSC_MAXIMUM_PPO2 = 22;
        private const int HEADER_OCSC_DECO_PPO2 = 23;
        private const int HEADER_CC_MINIMUM_PPO2 = 24;
        private const int HEADER_CC_MAXIMUM_PPO2 = 25;
        private const int HEADER_SENSOR_DISPLAY = 26;
        private const int HEADER_DECO_VIOLATED_MESSAGE = 27;
        private const int HEADER_LAST_STOP_DEPTH = 28;
        private const int HEADER_END_DIVE_DELAY_1ST_BYTE_OFFSET = 29;
        private const int HEADER_END_DIVE_DELAY_2ND_BYTE_OFFSET = 30;
        private const int HEADER_CLOCK_FORMAT = 31;

        //Z2 opening record 3 offsets
        private const int HEADER_TITLE_COLOUR = 1;
        /// <summary>
        /// Calibration status is a bit field: bits 0, 1 and 2 flag sensors 1, 2 and 3. Each
        /// calibration value is a big-endian 16-bit pair.
        /// </summary>
        private const int HEADER_SHOW_PPO2_IN_OC_MODE = 2;
        private const int HEADER_SALINITY_1ST_BYTE_OFFSET = 3;
        private const int HEADER_SALINITY_2ND_BYTE_OFFSET = 4;
        private const int HEADER_GFS_VALUE = 5;
        private const int HEADER_CALIBRATION_STATUS = 6;
        private const int HEADER_SENSOR_1_CALIBRATION_VALUE_1ST_BYTE_OFFSET = 7;
        private const int HEADER_SENSOR_1_CALIBRATION_VALUE_2ND_BYTE_OFFSET = 8;
        private const int HEADER_SENSOR_2_CALIBRATION_VALUE_1ST_BYTE_OFFSET = 9;
        private const int HEADER_SENSOR_2_CALIBRATION_VALUE_2ND_BYTE_OFFSET = 10;
        private const int HEADER_SENSOR_3_CALIBRATION_VALUE_1ST_BYTE_OFFSET = 11;
        private const int HEADER_SENSOR_3_CALIBRATION_VALUE_2ND_BYTE_OFFSET = 12;
        private const int HEADER_SENSOR_1_ADC_OFFSET = 13;
        private const int HEADER_SENSOR_2_ADC_OFFSET = 14;
        private const int HEADER_SENSOR_3_ADC_OFFSET = 15;
        private const int HEADER_RMS_TEMP_ENABLED = 16;
        private const int HEADER_RMS_WARMUP_FLAGS = 17;
        private const int HEADER_RMS_READY_FLAGS = 18;
        private const int HEADER_RMS_SCRUBBER_STATE = 19;
        private const int HEADER_CURRENT_RCT_IN_MINUTES_1ST_BYTE_OFFSET = 20;
        private const int HEADER_CURRENT_RCT_IN_MINUTES_2ND_BYTE_OFFSET = 21;
        private const int HEADER_CURRENT_RST_IN_MINUTES_1ST_BYTE_OFFSET = 22;
        private const int HEADER_CURRENT_RST_IN_MINUTES_2ND_BYTE_OFFSET = 23;
        private const int HEADER_MINIMUM_RCT_IN_MINUTES_1ST_BYTE_OFFSET = 24;
        private const int HEADER_MINIMUM_RCT_IN_MINUTES_2ND_BYTE_OFFSET = 25;
        private const int HEADER_DIVE_TIME_RCT_IN_MINUTES_1ST_BYTE_OFFSET = 26;
        private const int HEADER_DIVE_TIME_RCT_IN_MINUTES_2ND_BYTE_OFFSET = 27;
        private const int HEADER_MINIMUM_RST_IN_MINUTES_1ST_BYTE_OFFSET = 28;
        private const int HEADER_MINIMUM_RST_IN_MINUTES_2ND_BYTE_OFFSET = 29;
        private const int HEADER_DIVE_TIME_RST_IN_MINUTES_1ST_BYTE_OFFSET = 30;
        private const int HEADER_DIVE_TIME_RST_IN_MINUTES_2ND_BYTE_OFFSET = 31;

        // Z2 opening record 4 offsets
        private const int HEADER_O2_DECOMPRESSION_MODE = 1;
        /// <summary>
        /// Byte 1 becomes the header Mode, and the value 7 in it changes which unit system is used
        /// for dive samples.
        /// </summary>
        private const int HEADER_REVO_CO2_TEMP_GENDER = 2;
        private const int HEADER_CO2_TEMP_WEIGHT_1ST_BYTE_OFFSET = 3;
        private const int HEADER_CO2_TEMP_WEIGHT_2ND_BYTE_OFFSET = 4;
        private const int HEADER_BATTERY_VOLTAGE_1ST_BYTE_OFFSET = 5;
        private const int HEADER_BATTERY_VOLTAGE_2ND_BYTE_OFFSET = 6;
        private const int HEADER_BATTERY_GUAGE_AVAILABLE = 7;
        private const int HEADER_BATTERY_PERCENTAGE = 8;
        private const int HEADER_BATTERY_TYPE = 9;
        private const int HEADER_BATTERY_TYPE_SETTING = 10;
        private const int HEADER_BATTERY_WARNING_LEVEL_1ST_BYTE_OFFSET = 11;
        private const int HEADER_BATTERY_WARNING_LEVEL_2ND_BYTE_OFFSET = 12;
        private const int HEADER_BATTERY_CRITICAL_LEVEL_1ST_BYTE_OFFSET = 13;
        private const int HEADER_BATTERY_CRITICAL_LEVEL_2ND_BYTE_OFFSET = 14;
        private const int HEADER_HSI_TRIM_LOCATION_SETTING = 15;
        private const int HEADER_LOG_VERSION = 16;
        private const int HEADER_GAS_STATE_1ST_BYTE_OFFSET = 17;
        private const int HEADER_GAS_STATE_2ND_BYTE_OFFSET = 18;
        private const int HEADER_CURRENT_TEMPERATURE_UNITS = 19;
        private const int HEADER_ERROR_FLAGS_2_1ST_BYTE_OFFSET = 20;
        private const int HEADER_ERROR_FLAGS_2_2ND_BYTE_OFFSET = 21;
        private const int HEADER_ERROR_FLAGS_2_3RD_BYTE_OFFSET = 22;
        private const int HEADER_ERROR_FLAGS_2_4TH_BYTE_OFFSET = 23;
        private const int HEADER_ERROR_ACKS_2_1ST_BYTE_OFFSET = 24;
        private const int HEADER_ERROR_ACKS_2_2ND_BYTE_OFFSET = 25;
        private const int HEADER_ERROR_ACKS_2_3RD_BYTE_OFFSET = 26;
        private const int HEADER_ERROR_ACKS_2_4TH_BYTE_OFFSET = 27;
        private const int HEADER_AI_MODE = 28;

        private const int HEADER_GTR_MODE = 29;
        private const int HEADER_AI_UNIT = 30;
        private const int HEADER_OEM = 31;

        // Z2 opening record 5 offsets
        private const int HEADER_AI_T1_SERIAL_NUMBER_1ST_BYTE_OFFSET = 1;
        /// <summary>
        /// Same layout as closing record 5, read by parseOpeningRecord5 into the header.
        /// </summary>
        private const int HEADER_AI_T1_SERIAL_NUMBER_2ND_BYTE_OFFSET = 2;
        private const int HEADER_AI_T1_SERIAL_NUMBER_3RD_BYTE_OFFSET = 3;
        private const int HEADER_AI_T1_TANK_SIZE_1ST_BYTE_OFFSET = 4;
        private const int HEADER_AI_T1_TANK_SIZE_2ND_BYTE_OFFSET = 5;
        private const int HEADER_AI_T1_MAX_PRESSURE_1ST_BYTE_OFFSET = 6;
        private const int HEADER_AI_T1_MAX_PRESSURE_2ND_BYTE_OFFSET = 7;
        private const int HEADER_AI_T1_RESERVE_PRESSURE_1ST_BYTE_OFFSET = 8;
        private const int HEADER_AI_T1_RESERVE_PRESSURE_2ND_BYTE_OFFSET = 9;
        private const int HEADER_AI_T2_SERIAL_NUMBER_1ST_BYTE_OFFSET = 10;
        private const int HEADER_AI_T2_SERIAL_NUMBER_2ND_BYTE_OFFSET = 11;
        private const int HEADER_AI_T2_SERIAL_NUMBER_3RD_BYTE_OFFSET = 12;
        private const int HEADER_AI_T2_TANK_SIZE_1ST_BYTE_OFFSET = 13;
        private const int HEADER_AI_T2_TANK_SIZE_2ND_BYTE_OFFSET = 14;
        private const int HEADER_AI_T2_MAX_PRESSURE_1ST_BYTE_OFFSET = 15;
        private const int HEADER_AI_T2_MAX_PRESSURE_2ND_BYTE_OFFSET = 16;
        private const int HEADER_AI_T2_RESERVE_PRESSURE_1ST_BYTE_OFFSET = 17;
        private const int HEADER_AI_T2_RESERVE_PRESSURE_2ND_BYTE_OFFSET = 18;

        // Z2 selective log record offsets, which are opening record 6 offsets
        private const uint SAMPLE_RATE_OFFSET_1ST_BYTE = 23;
        /// <summary>
        /// These positions are read from the opening record 5 data in parseOpeningRecord5, together
        /// with the tank fields. The time zone is a signed 32-bit big-endian value.
        /// </summary>
        private const uint SAMPLE_RATE_OFFSET_2ND_BYTE = 24;
        private const uint TIME_ZONE_OFFSET_BYTE_1 = 26;
        private const uint TIME_ZONE_OFFSET_BYTE_2 = 27;
        private const uint TIME_ZONE_OFFSET_BYTE_3 = 28;
        private const uint TIME_ZONE_OFFSET_BYTE_4 = 29;
        private const uint DAYLIGHT_SAVINGS = 30;
        private const uint HEADER_LANGUAGE = 31;

        // Final Log Record byte offsets
        private const int FINAL_LOG_RECORD_ID_1 = 0; // 0xFF
        private const int FINAL_LOG_RECORD_ID_2 = 1; // 0xFD
        /// <summary>
        /// The final record's serial number is assembled little-endian (byte 2 lowest, byte 5
        /// highest), unlike the big-endian fields elsewhere. The next-address field is three bytes,
        /// big-endian.
        /// </summary>
        private const int FINAL_LOG_SERIAL_1 = 2;
        private const int FINAL_LOG_SERIAL_2 = 3;
        private const int FINAL_LOG_SERIAL_3 = 4;
        private const int FINAL_LOG_SERIAL_4 = 5;
        private const int FINAL_LOG_NEXT_EEPROM_ADDRESS_1 = 6;
        private const int FINAL_LOG_NEXT_EEPROM_ADDRESS_2 = 7;
        private const int FINAL_LOG_NEXT_EEPROM_ADDRESS_3 = 8;
        private const int FINAL_LOG_CHECKSUM = 9;
        private const int FINAL_LOG_SOFTWARE_VERSION = 10;
        private const int FINAL_LOG_COMPUTER_MODEL = 11;
        private const int FINAL_LOG_LOG_VERSION = 12;
        private const int FINAL_LOG_PRODUCT = 13;
        private const int FINAL_LOG_FEATURES_1 = 14;
        private const int FINAL_LOG_FEATURES_2 = 15;

        /// <summary>
        /// The "X" format writes uppercase hexadecimal with no padding, so a byte below 0x10
        /// produces one character, for example 0x05 gives "5".
        /// </summary>
        private const string HEXADECIMAL_FORMAT = "X";

        private const uint DIVE_NUMBER_VALID = 255;

        private const uint SELECTIVE_LOG_DATA_LENGTH = 32;
        /// <summary>
        /// GetDiveLogs advances by this length instead of PNF_RECORD_SIZE after a final record, so
        /// the bytes after the first 32 bytes of that record are never dispatched as records.
        /// </summary>
        private const uint FINAL_RECORD_LENGTH = 128;
        private const uint INFO_EVENTS_LENGTH = 2560;
        private const int RECORD_TIME_INCREMENT = 10;

        // masks
        private const uint O2_SENSOR_1_MASK = 0x1;

        private const uint O2_SENSOR_2_MASK = 0x2;

        private const uint O2_SENSOR_3_MASK = 0x4;

        // Predator SolletixLog offsets
        private const uint PREDATOR_FRMT_6_SELECTIVE_BATTERYVOLTAGE_1ST_BYTE_OFFSET = 16;
        private const uint PREDATOR_FRMT_6_SELECTIVE_BATTERYVOLTAGE_2ND_BYTE_OFFSET = 17;
        private const uint PREDATOR_FRMT_6_CIRCUIT_MASK = 0x01;
        /// <summary>
        /// Every record except the final record is exactly 32 bytes. This is the stride of the main
        /// loop and the copy length for raw records.
        /// </summary>
        private const uint PNF_RECORD_SIZE = 32;

        #endregion

        /// <summary>
        /// Requires a RawDiveLog whose MetaData is exactly a PNFv10MetaData and whose DiveLogBytes
        /// holds whole 32-byte records. Returns a one-element list containing the parsed DiveLog.
        /// Records are handled in stream order, and later records of the same type overwrite fields
        /// set by earlier ones. An empty byte array skips the loop and yields a DiveLog with
        /// default header and footer, an empty record list, and the metadata still applied.
        /// </summary>
        public List<DiveLog> GetDiveLogs(RawDiveLog rawDiveLog)
        {
            var metaData = rawDiveLog.MetaData;
            // A null MetaData throws before any bytes are read, so no partial DiveLog is ever
            // returned.
            if (metaData == null)
            {
                throw new ArgumentNullException("metaData");
            }
            // The comparison is on the exact runtime type, so an instance of a class derived from
            // PNFv10MetaData is rejected here as well.
            if (metaData.GetType() != typeof(PNFv10MetaData))
            {
                throw new ArgumentException("PNFv10 parser expects a PNFv10Metadata, but was handed a " + metaData.GetType());
            }


            // Header, footer and final log are created up front so every parse method can write
            // into them without null checks. Product starts at -1 and keeps that value unless a
            // final record is parsed.
            byte[] logData = rawDiveLog.DiveLogBytes;
            // Dive log object to populate
            DiveLog diveLog = new DiveLog
            {
                DiveLogHeader = new DiveLogHeader(),
                FinalLog = new FinalLog { Product = -1 },
                DiveLogFooter = new DiveLogFooter()
            };


            // Samples for creating a dive graph
            List<DiveLogRecord> diveLogRecords = new List<DiveLogRecord>();
            // Counts only samples, from both dive and free-dive records; it is not advanced for
            // any other record type. The running count times the sample rate gives each sample's
            // time.
            int diveSampleCount = 0;

            // Byte position of the current record's type byte. It moves by 32 per record, or by
            // 128 after a final record.
            uint logOffset = 0;

            // Loops until we're out of log
            while (logOffset < logData.Length)
            {
                // Extracts metadata from next record
                uint recordType = Convert.ToUInt32(logData[logOffset]);
                // Each case hands the record's start offset to one parser. Only the sample and raw
                // cases add to the record list; the opening, closing and final cases write into
                // the shared DiveLog.
                switch (recordType)
                {
                    case LOG_RECORD_TYPE_OPENING_0:
                        diveLog = parseOpeningRecord0(logData, logOffset, diveLog);
                        break;
                    case LOG_RECORD_TYPE_OPENING_1:
                        diveLog = parseOpeningRecord1(logData, logOffset, diveLog);
                        break;


                    case LOG_RECORD_TYPE_OPENING_2:
                        diveLog = parseOpeningRecord2(logData, logOffset, diveLog);
                        break;


                    case LOG_RECORD_TYPE_OPENING_3:
                        diveLog = parseOpeningRecord3(logData, logOffset, diveLog);
                        break;


                    case LOG_RECORD_TYPE_OPENING_4:
                        diveLog = parseOpeningRecord4(logData, logOffset, diveLog);
                        break;


                    case LOG_RECORD_TYPE_OPENING_5:

                        diveLog = parseOpeningRecord5(logData, logOffset, diveLog);
                        break;


                    // Time uses SampleRateMs as it stands in the header at that moment, which is
                    // set by opening record 5. With SampleRateMs 10000, the third dive sample
                    // (count 2 before the increment) gets time 20000. If opening record 5 has not
                    // been seen yet, the header's prior value is used instead.
                    case LOG_RECORD_TYPE_DIVE_SAMPLE:
                        // Note that Z1 only has ONE dive sample log record,
                        // Z2 and Z3 both have four dive sample records in a single 32 byte packet.

                        // We use the dive sample count to determine the time of each record.
                        diveLogRecords.Add(parseDiveSample(logData, logOffset, diveSampleCount++ * diveLog.DiveLogHeader.SampleRateMs));
                        break;

                    case LOG_RECORD_TYPE_FREEDIVE_SAMPLE:
                        // One free-dive record gives up to four 8-byte samples. The starting time
                        // uses the same sample count, and each sample in the record then adds one
                        // SampleRateMs.
                        var recordsBefore = diveLogRecords.Count;
                        diveLogRecords.AddRange(
                            parseFreeDiveSample(logData, logOffset, diveSampleCount * diveLog.DiveLogHeader.SampleRateMs, diveLog.DiveLogHeader.SampleRateMs, diveLog.DiveLogHeader.DepthUnitSystem));
                        // The count advances by however many slots parseFreeDiveSample accepted,
                        // from 1 to 4. With count 5 and a rate of 1000, four slots get times 5000,
                        // 6000, 7000 and 8000, and the count becomes 9.
                        diveSampleCount += diveLogRecords.Count - recordsBefore;
                        break;

                    // Closing records carry end-of-dive values into DiveLogFooter. Closing record
                    // 0 also sets the footer timestamp that applyMetaData later uses.
                    case LOG_RECORD_TYPE_CLOSING_0:
                        diveLog = parseClosingRecord0(logData, logOffset, diveLog);
                        break;


                    case LOG_RECORD_TYPE_CLOSING_1:
                        diveLog = parseClosingRecord1(logData, logOffset, diveLog);
                        break;


                    case LOG_RECORD_TYPE_CLOSING_2:
                        diveLog = parseClosingRecord2(logData, logOffset, diveLog);
                        break;


                    case LOG_RECORD_TYPE_CLOSING_3:
                        diveLog = parseClosingRecord3(logData, logOffset, diveLog);
                        break;


                    case LOG_RECORD_TYPE_CLOSING_4:
                        diveLog = parseClosingRecord4(logData, logOffset, diveLog);
                        break;

                    case LOG_RECORD_TYPE_CLOSING_5:
                        diveLog = parseClosingRecord5(logData, logOffset, diveLog);
                        break;

                    // These types are recognised but not decoded. Each becomes a DiveLogRecord
                    // that carries only the record's 32 raw bytes, placed in order among the
                    // samples.
                    case LOG_RECORD_TYPE_INFO_EVENT:
                    case LOG_RECORD_TYPE_DIVECAN_EVENT:
                    case LOG_RECORD_TYPE_BUTTON_PUSH:
                    case LOG_RECORD_TYPE_TISSUES_0:
                    case LOG_RECORD_TYPE_TISSUES_1:
                    case LOG_RECORD_TYPE_TISSUES_4:
                    case LOG_RECORD_TYPE_OPENING_0_VALIDITY_MAP:
                    case LOG_RECORD_TYPE_OPENING_7_VALIDITY_MAP:
                    case LOG_RECORD_TYPE_DIVE_SAMPLE_VALIDITY_MAP:
                        // We store these records for downstream processing
                        diveLogRecords.Add(parseUnknownRecord(logData, logOffset, PNF_RECORD_SIZE));
                        break;

                    case 0:
                        // Empty records are skipped
                        break;

                    case LOG_RECORD_TYPE_FINAL_LOG_BYTE_1:
                        // In Prime 1 and Predator Serial Comms firmware the final log is larger
                        // than 32 bytes, so it needs to be detected. Will need to extract the entire
                        // log if any further information is needed.
                        if (logData[logOffset + 1] == LOG_RECORD_TYPE_FINAL_LOG_BYTE_2)
                        {
                            // The final record replaces diveLog.FinalLog. The continue skips the
                            // 32-byte step at the bottom of the loop, so the offset moves by 128
                            // bytes in total.
                            diveLog = parseFinalLog(logData, logOffset, diveLog);
                            logOffset += FINAL_RECORD_LENGTH;
                            continue;
                        }
                        // Otherwise the record is skipped
                        break;

                    // Any type byte not listed above, including the unlisted opening and closing
                    // codes, is kept as a raw 32-byte record rather than dropped.
                    default:
                        diveLogRecords.Add(parseUnknownRecord(logData, logOffset, PNF_RECORD_SIZE));
                        break;
                }

                // Reading is index-based, so a byte array whose length is not a multiple of 32
                // makes the fixed-position reads near the end index past the array and throw.
                logOffset += PNF_RECORD_SIZE;
            }
            // The record list is attached only once the loop ends. Samples and raw records keep
            // the order in which they appeared in the byte stream.
            diveLog.DiveLogRecords = diveLogRecords;
            // Metadata is applied after all records are parsed because it needs both the header
            // and the footer timestamps that the records provide.
            diveLog = applyMetaData(diveLog, (PNFv10MetaData)metaData);
            return new List<DiveLog> { diveLog };
        }

        /// <summary>
        /// Sets the header dive number from the metadata in every case, replacing the number read
        /// from opening record 0. When DiveStartTime is non-zero, moves both timestamps so the
        /// header starts at that time and the footer keeps the logged span, and copies DbVersion.
        /// When DiveStartTime is 0, the timestamps and DbVersion are left as the records set them.
        /// </summary>
        private DiveLog applyMetaData(DiveLog diveLog, PNFv10MetaData metaData)
        {
            diveLog.DiveLogHeader.DiveNumber = (int)metaData.DiveNumber;

            // The span is taken before the header timestamp is overwritten, because afterwards it
            // could no longer be derived. With header 1000 and footer 4600 the span is 3600; with
            // a DiveStartTime of 50000 the result is header 50000 and footer 53600.
            uint diveDurationSeconds = diveLog.DiveLogFooter.Timestamp - diveLog.DiveLogHeader.Timestamp;
            if (metaData.DiveStartTime == 0)
            {
                return diveLog;
            }
            diveLog.DiveLogHeader.Timestamp = metaData.DiveStartTime;
            diveLog.DiveLogFooter.Timestamp = diveLog.DiveLogHeader.Timestamp + diveDurationSeconds;
            diveLog.DbVersion = metaData.DbVersion;

            return diveLog;
        }

        /// <summary>
        /// Fills the header from opening record 0: dive number, gradient factors, surface time,
        /// depth unit system, CNS, start timestamp, sensor status, setpoints, firmware, all ten O2
        /// percentages and the first two OC helium percentages. Most 16-bit fields are big-endian
        /// pairs; single-byte fields are copied as they are.
        /// </summary>
        private DiveLog parseOpeningRecord0(byte[] logData, uint offset, DiveLog diveLog)
        {
            DiveLogHeader diveLogHeader = diveLog.DiveLogHeader;

            // Bytes 0x01 and 0x2C give (1 << 8) | 44 = 300. The same high-byte-then-low-byte
            // pattern applies to the surface time and CNS fields.
            diveLogHeader.DiveNumber = Convert.ToInt32((logData[offset + HEADER_DIVE_NUMBER_OFFSET_1ST_BYTE] << 8) | logData[offset + HEADER_DIVE_NUMBER_OFFSET_2ND_BYTE]);
            diveLogHeader.GradientFactorLow = logData[offset + HEADER_GRADIENT_FACTOR_LOW_OFFSET];
            diveLogHeader.GradientFactorHigh = logData[offset + HEADER_GRADIENT_FACTOR_HIGH_OFFSET];
            diveLogHeader.SurfaceTime = Convert.ToInt32((logData[offset + HEADER_SURFACE_TIME_OFFSET_1ST_BYTE] << 8) | logData[offset + HEADER_SURFACE_TIME_OFFSET_2ND_BYTE]);
            // NOTE: Warm return is depricated, discarding the value.
            diveLogHeader.DepthUnitSystem = logData[offset + HEADER_UNIT_SYSTEM_OFFSET];
            // Stored in tenths of a volt: a byte of 37 becomes 3.7.
            diveLogHeader.InternalBatteryVoltage = logData[offset + HEADER_INTERNAL_BATTERY_VOLTAGE_OFFSET] * 0.1f;
            diveLogHeader.CnsPercent = Convert.ToInt32((logData[offset + HEADER_CNS_PERCENT_OFFSET_1ST_BYTE] << 8) | logData[offset + HEADER_CNS_PERCENT_OFFSET_2ND_BYTE]);
            // A 32-bit big-endian value built from bytes 12 to 15. applyMetaData subtracts it from
            // the footer timestamp to get the dive span.
            diveLogHeader.Timestamp =
                (uint)logData[offset + HEADER_TIME_STAMP_OFFSET_1ST_BYTE] << 24 |
                (uint)logData[offset + HEADER_TIME_STAMP_OFFSET_2ND_BYTE] << 16 |
                (uint)logData[offset + HEADER_TIME_STAMP_OFFSET_3RD_BYTE] << 8 |
                logData[offset + HEADER_TIME_STAMP_OFFSET_4TH_BYTE];
            // One status byte holds all three sensors; each mask tests a single bit, and
            // Convert.ToBoolean turns any non-zero result into true.
            diveLogHeader.O2Sensor1Status = Convert.ToBoolean(logData[offset + HEADER_O2_SENSOR_STATUS_OFFSET] & O2_SENSOR_1_MASK);
            diveLogHeader.O2Sensor2Status = Convert.ToBoolean(logData[offset + HEADER_O2_SENSOR_STATUS_OFFSET] & O2_SENSOR_2_MASK);
            diveLogHeader.O2Sensor3Status = Convert.ToBoolean(logData[offset + HEADER_O2_SENSOR_STATUS_OFFSET] & O2_SENSOR_3_MASK);
            // Setpoints are stored in hundredths: a byte of 130 becomes 1.3. Values range from 0
            // to 2.55.
            diveLogHeader.LowPPO2Setpoint = logData[offset + HEADER_LOW_PPO2_SET_POINT_OFFSET] / 100.0;
            diveLogHeader.HighPPO2Setpoint = logData[offset + HEADER_HIGH_PPO2_SET_POINT_OFFSET] / 100.0;
            diveLogHeader.FirmwareVersion = logData[offset + HEADER_FIRMWARE_VERSION_OFFSET];
            // Copies the firmware byte into FinalLog so a software version exists even when the
            // log has no final record. A final record parsed later replaces the whole FinalLog
            // object, including this value.
            diveLog.FinalLog.SoftwareVersion = (int)diveLogHeader.FirmwareVersion;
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
            diveLogHeader.OcGas0HePercent = logData[offset + HEADER_OC_GAS_0_HEPERCENT_OFFSET];
            diveLogHeader.OcGas1HePercent = logData[offset + HEADER_OC_GAS_1_HEPERCENT_OFFSET];
            diveLog.DiveLogHeader = diveLogHeader;
            return diveLog;
        }
        /// <summary>
        /// Continues the header from opening record 1 with the remaining helium percentages, the
        /// switch settings and depths, the O2 sensor mode, surface pressure, computer serial number
        /// and the auto-increment value. It depends on no other record having been parsed first.
        /// </summary>
        private DiveLog parseOpeningRecord1(byte[] logData, uint offset, DiveLog diveLog)
        {
            diveLog.DiveLogHeader.OcGas2HePercent = logData[offset + HEADER_OC_GAS_2_HEPERCENT_OFFSET];
            diveLog.DiveLogHeader.OcGas3HePercent = logData[offset + HEADER_OC_GAS_3_HEPERCENT_OFFSET];
            diveLog.DiveLogHeader.OcGas4HePercent = logData[offset + HEADER_OC_GAS_4_HEPERCENT_OFFSET];
            diveLog.DiveLogHeader.CcGas0HePercent = logData[offset + HEADER_CC_GAS_0_HEPERCENT_OFFSET];
            diveLog.DiveLogHeader.CcGas1HePercent = logData[offset + HEADER_CC_GAS_1_HEPERCENT_OFFSET];
            diveLog.DiveLogHeader.CcGas2HePercent = logData[offset + HEADER_CC_GAS_2_HEPERCENT_OFFSET];
            diveLog.DiveLogHeader.CcGas3HePercent = logData[offset + HEADER_CC_GAS_3_HEPERCENT_OFFSET];
            diveLog.DiveLogHeader.CcGas4HePercent = logData[offset + HEADER_CC_GAS_4_HEPERCENT_OFFSET];

            diveLog.DiveLogHeader.SwitchUpSetting = logData[offset + HEADER_SWITCH_UP_SETTING_OFFSET];
            diveLog.DiveLogHeader.SwitchUpDepth = logData[offset + HEADER_SWITCH_UP_DEPTH_OFFSET];
            diveLog.DiveLogHeader.SwitchDownSetting = logData[offset + HEADER_SWITCH_DOWN_SETTING_OFFSET];
            diveLog.DiveLogHeader.SwitchDownDepth = logData[offset + HEADER_SWITCH_DOWN_DEPTH_OFFSET];
            diveLog.DiveLogHeader.O2SensorMode = logData[offset + HEADER_O2_SENSOR_MODE_OFFSET];
            //gradientfactor low is located in opening record 0
            //gradientfactor high is located in opening record 0

            diveLog.DiveLogHeader.SurfacePressure = Convert.ToInt32((logData[offset + HEADER_SURFACE_PRESSURE_1ST_BYTE_OFFSET] << 8) | logData[offset + HEADER_SURFACE_PRESSURE_2ND_BYTE_OFFSET]);

            // A big-endian 32-bit serial number from bytes 18 to 21. Bytes 0x00 0x01 0x02 0x03
            // give 0x00010203.
            diveLog.DiveLogHeader.ComputerSerialNumber =
                    (uint)(logData[offset + HEADER_SERIAL_NUMBER_1ST_BYTE_OFFSET] << 24)
                    | (uint)(logData[offset + HEADER_SERIAL_NUMBER_2ND_BYTE_OFFSET] << 16)
                    | (uint)(logData[offset + HEADER_SERIAL_NUMBER_3RD_BYTE_OFFSET] << 8)
                    | (uint)(logData[offset + HEADER_SERIAL_NUMBER_4TH_BYTE_OFFSET]);

            diveLog.DiveLogHeader.DiveAutoIncValue = Convert.ToInt32((logData[offset + DIVE_AUTO_INC_VALUE_1ST_BYTE_OFFSET] << 8) | logData[offset + DIVE_AUTO_INC_VALUE_2ND_BYTE_OFFSET]);

            return diveLog;
        }
        /// <summary>
        /// Fills the header's error data from opening record 2, plus the product version and deco
        /// and PPO2 settings. Each of the four lists is created fresh, so a repeated record
        /// replaces the earlier flags instead of appending to them.
        /// </summary>
        private DiveLog parseOpeningRecord2(byte[] logData, uint offset, DiveLog diveLog)
        {
            // The bytes are concatenated together to form the actual error flags.
            diveLog.DiveLogHeader.ErrorFlags0 = new List<bool> ();
            // The four bytes are expanded in order, first byte to fourth, so the list's positions
            // follow byte order. How many booleans each byte yields is decided by
            // DiveLogUtil.getErrorCodes.
            diveLog.DiveLogHeader.ErrorFlags0.AddRange(DiveLogUtil.getErrorCodes(logData, offset + HEADER_ERROR_FLAGS_0_1ST_BYTE_OFFSET)); 
            diveLog.DiveLogHeader.ErrorFlags0.AddRange(DiveLogUtil.getErrorCodes(logData, offset + HEADER_ERROR_FLAGS_0_2ND_BYTE_OFFSET)); 
            diveLog.DiveLogHeader.ErrorFlags0.AddRange(DiveLogUtil.getErrorCodes(logData, offset + HEADER_ERROR_FLAGS_0_3RD_BYTE_OFFSET)); 
            diveLog.DiveLogHeader.ErrorFlags0.AddRange(DiveLogUtil.getErrorCodes(logData, offset + HEADER_ERROR_FLAGS_0_4TH_BYTE_OFFSET));



            diveLog.DiveLogHeader.ErrorFlags1 = new List<bool>();
            diveLog.DiveLogHeader.ErrorFlags1.AddRange(DiveLogUtil.getErrorCodes(logData, offset + HEADER_ERROR_FLAGS_1_1ST_BYTE_OFFSET)); 
            diveLog.DiveLogHeader.ErrorFlags1.AddRange(DiveLogUtil.getErrorCodes(logData, offset + HEADER_ERROR_FLAGS_1_2ND_BYTE_OFFSET)); 
            diveLog.DiveLogHeader.ErrorFlags1.AddRange(DiveLogUtil.getErrorCodes(logData, offset + HEADER_ERROR_FLAGS_1_3RD_BYTE_OFFSET)); 
            diveLog.DiveLogHeader.ErrorFlags1.AddRange(DiveLogUtil.getErrorCodes(logData, offset + HEADER_ERROR_FLAGS_1_4TH_BYTE_OFFSET));


            diveLog.DiveLogHeader.ErrorAcks0 = new List<bool>();
            diveLog.DiveLogHeader.ErrorAcks0.AddRange(DiveLogUtil.getErrorCodes(logData, offset + HEADER_ERROR_ACKS_0_1ST_BYTE_OFFSET)); 
            diveLog.DiveLogHeader.ErrorAcks0.AddRange(DiveLogUtil.getErrorCodes(logData, offset + HEADER_ERROR_ACKS_0_2ND_BYTE_OFFSET)); 
            diveLog.DiveLogHeader.ErrorAcks0.AddRange(DiveLogUtil.getErrorCodes(logData, offset + HEADER_ERROR_ACKS_0_3RD_BYTE_OFFSET)); 
            diveLog.DiveLogHeader.ErrorAcks0.AddRange(DiveLogUtil.getErrorCodes(logData, offset + HEADER_ERROR_ACKS_0_4TH_BYTE_OFFSET));


            diveLog.DiveLogHeader.ErrorAcks1 = new List<bool>();
            diveLog.DiveLogHeader.ErrorAcks1.AddRange(DiveLogUtil.getErrorCodes(logData, offset + HEADER_ERROR_ACKS_1_1ST_BYTE_OFFSET)); 
            diveLog.DiveLogHeader.ErrorAcks1.AddRange(DiveLogUtil.getErrorCodes(logData, offset + HEADER_ERROR_ACKS_1_2ND_BYTE_OFFSET)); 
            diveLog.DiveLogHeader.ErrorAcks1.AddRange(DiveLogUtil.getErrorCodes(logData, offset + HEADER_ERROR_ACKS_1_3RD_BYTE_OFFSET)); 
            diveLog.DiveLogHeader.ErrorAcks1.AddRange(DiveLogUtil.getErrorCodes(logData, offset + HEADER_ERROR_ACKS_1_4TH_BYTE_OFFSET));


            //FirmwareVersion is in opening record 0

            diveLog.DiveLogHeader.ProductVersion = logData[offset + PRODUCT_VERSION_OFFSET];

            //CNS_Percent, in opening record 0
            diveLog.DiveLogHeader.DecoModel = logData[offset + HEADER_DECO_MODEL];
            diveLog.DiveLogHeader.VpmbConservatism = logData[offset + HEADER_VPMB_CONSERVATISM];
            // Any non-zero byte counts as enabled; the same rule applies to the deco-violated flag
            // below.
            diveLog.DiveLogHeader.SolenoidDepthCompensation = logData[offset + HEADER_SOLENOID_DEPTH_COMPENSATION] != 0 ? true : false;
            // PPO2 limits use the same hundredths scaling as the setpoints: a byte of 160 becomes
            // 1.6.
            diveLog.DiveLogHeader.OcMinimumPPO2 = logData[offset + HEADER_OCSC_MINIMUM_PPO2] / 100.0;
            diveLog.DiveLogHeader.OcMaximumPPO2 = logData[offset + HEADER_OCSC_MAXIMUM_PPO2] / 100.0;
            diveLog.DiveLogHeader.OcDecoPPO2 = logData[offset + HEADER_OCSC_DECO_PPO2] / 100.0;
            diveLog.DiveLogHeader.CcMinimumPPO2 = logData[offset + HEADER_CC_MINIMUM_PPO2] / 100.0;
            diveLog.DiveLogHeader.CcMaximumPPO2 = logData[offset + HEADER_CC_MAXIMUM_PPO2] / 100.0;
            diveLog.DiveLogHeader.SensorDisplay = logData[offset + HEADER_SENSOR_DISPLAY];
            diveLog.DiveLogHeader.DecoViolatedDisplayed = logData[offset + HEADER_DECO_VIOLATED_MESSAGE] != 0 ? true : false;
            diveLog.DiveLogHeader.LastStopDepth = logData[offset + HEADER_LAST_STOP_DEPTH];
            // The end-dive delay is a big-endian 16-bit value: bytes 0x00 0x78 give 120.
            diveLog.DiveLogHeader.EndDiveDelay = Convert.ToInt32(logData[offset + HEADER_END_DIVE_DELAY_1ST_BYTE_OFFSET] << 8 | logData[offset + HEADER_END_DIVE_DELAY_2ND_BYTE_OFFSET]);
            diveLog.DiveLogHeader.ClockFormat = logData[offset + HEADER_CLOCK_FORMAT];

            return diveLog;
        }
        /// <summary>
        /// Fills calibration, sensor and CO2/temperature monitoring fields of the header from
        /// opening record 3. The RCT and RST values and their dive-minute marks are each big-endian
        /// 16-bit pairs.
        /// </summary>
        private DiveLog parseOpeningRecord3(byte[] logData, uint offset, DiveLog diveLog)
        {
            diveLog.DiveLogHeader.TitleColor = logData[offset + HEADER_TITLE_COLOUR];
            diveLog.DiveLogHeader.ShowOCOnlyPPO2 = logData[offset + HEADER_SHOW_PPO2_IN_OC_MODE] != 0 ? true : false;
            diveLog.DiveLogHeader.Salinity = Convert.ToInt32(logData[offset + HEADER_SALINITY_1ST_BYTE_OFFSET] << 8 | logData[offset + HEADER_SALINITY_2ND_BYTE_OFFSET]);
            diveLog.DiveLogHeader.Gfs = logData[offset + HEADER_GFS_VALUE];
            // Calibration status uses the same bit layout as the O2 sensor status: 0x03 marks
            // sensors 1 and 2 as calibrated and sensor 3 as not calibrated.
            diveLog.DiveLogHeader.Sensor1Calibrated = Convert.ToBoolean(logData[offset + HEADER_CALIBRATION_STATUS] & 0x01);
            diveLog.DiveLogHeader.Sensor2Calibrated = Convert.ToBoolean(logData[offset + HEADER_CALIBRATION_STATUS] & 0x02);
            diveLog.DiveLogHeader.Sensor3Calibrated = Convert.ToBoolean(logData[offset + HEADER_CALIBRATION_STATUS] & 0x04);
            diveLog.DiveLogHeader.Sensor1CalibrationValue = Convert.ToInt32(logData[offset + HEADER_SENSOR_1_CALIBRATION_VALUE_1ST_BYTE_OFFSET] << 8 | logData[offset + HEADER_SENSOR_1_CALIBRATION_VALUE_2ND_BYTE_OFFSET]);
            diveLog.DiveLogHeader.Sensor2CalibrationValue = Convert.ToInt32(logData[offset + HEADER_SENSOR_2_CALIBRATION_VALUE_1ST_BYTE_OFFSET] << 8 | logData[offset + HEADER_SENSOR_2_CALIBRATION_VALUE_2ND_BYTE_OFFSET]);
            diveLog.DiveLogHeader.Sensor3CalibrationValue = Convert.ToInt32(logData[offset + HEADER_SENSOR_3_CALIBRATION_VALUE_1ST_BYTE_OFFSET] << 8 | logData[offset + HEADER_SENSOR_3_CALIBRATION_VALUE_2ND_BYTE_OFFSET]);
            diveLog.DiveLogHeader.Sensor1ADCOffset = logData[offset + HEADER_SENSOR_1_ADC_OFFSET];
            diveLog.DiveLogHeader.Sensor2ADCOffset = logData[offset + HEADER_SENSOR_2_ADC_OFFSET];
            diveLog.DiveLogHeader.Sensor3ADCOffset = logData[offset + HEADER_SENSOR_3_ADC_OFFSET];
            diveLog.DiveLogHeader.Co2TempEnabled = logData[offset + HEADER_RMS_TEMP_ENABLED];
            diveLog.DiveLogHeader.Co2TempWarmupFlags = logData[offset + HEADER_RMS_WARMUP_FLAGS];
            diveLog.DiveLogHeader.Co2TempReadyFlags = logData[offset + HEADER_RMS_READY_FLAGS];
            diveLog.DiveLogHeader.Co2TempScrubberState = logData[offset + HEADER_RMS_SCRUBBER_STATE];
            diveLog.DiveLogHeader.Co2TempCurrentRct = Convert.ToInt32(logData[offset + HEADER_CURRENT_RCT_IN_MINUTES_1ST_BYTE_OFFSET] << 8 | logData[offset + HEADER_CURRENT_RCT_IN_MINUTES_2ND_BYTE_OFFSET]);
            diveLog.DiveLogHeader.Co2TempCurrentRst = Convert.ToInt32(logData[offset + HEADER_CURRENT_RST_IN_MINUTES_1ST_BYTE_OFFSET] << 8 | logData[offset + HEADER_CURRENT_RST_IN_MINUTES_2ND_BYTE_OFFSET]);
            diveLog.DiveLogHeader.Co2TempMinimumRct = Convert.ToInt32(logData[offset + HEADER_MINIMUM_RCT_IN_MINUTES_1ST_BYTE_OFFSET] << 8 | logData[offset + HEADER_MINIMUM_RCT_IN_MINUTES_2ND_BYTE_OFFSET]);
            diveLog.DiveLogHeader.Co2TempMinimumRctDiveMinutes = Convert.ToInt32(logData[offset + HEADER_DIVE_TIME_RCT_IN_MINUTES_1ST_BYTE_OFFSET] << 8 | logData[offset + HEADER_DIVE_TIME_RCT_IN_MINUTES_2ND_BYTE_OFFSET]);
            diveLog.DiveLogHeader.Co2TempMinimumRst = Convert.ToInt32(logData[offset + HEADER_MINIMUM_RST_IN_MINUTES_1ST_BYTE_OFFSET] << 8 | logData[offset + HEADER_MINIMUM_RST_IN_MINUTES_2ND_BYTE_OFFSET]);
            diveLog.DiveLogHeader.Co2TempMinimumRstDiveMinutes = Convert.ToInt32(logData[offset + HEADER_DIVE_TIME_RST_IN_MINUTES_1ST_BYTE_OFFSET] << 8 | logData[offset + HEADER_DIVE_TIME_RST_IN_MINUTES_2ND_BYTE_OFFSET]);
    


                return diveLog;
        }
        /// <summary>
        /// Fills mode, battery, log version, gas state, temperature units, the third error flag and
        /// acknowledgement sets, and the air-integration settings from opening record 4. It also
        /// derives DiveSampleUnitSystem from the Mode byte together with the DepthUnitSystem set by
        /// opening record 0.
        /// </summary>
        private DiveLog parseOpeningRecord4(byte[] logData, uint offset, DiveLog diveLog)
        {
            diveLog.DiveLogHeader.Mode = logData[offset + HEADER_O2_DECOMPRESSION_MODE];
            diveLog.DiveLogHeader.Co2TempGender = logData[offset + HEADER_REVO_CO2_TEMP_GENDER];
            diveLog.DiveLogHeader.Co2TempWeight = Convert.ToInt32(logData[offset + HEADER_CO2_TEMP_WEIGHT_1ST_BYTE_OFFSET] << 8 | logData[offset + HEADER_CO2_TEMP_WEIGHT_2ND_BYTE_OFFSET]);
            // The battery voltage is a 16-bit value in hundredths of a volt, rounded to two
            // places. Bytes 0x01 0x9A give 410, which becomes 4.10.
            diveLog.DiveLogHeader.InternalBatteryVoltage_d100 = UnitFormatter.Round2DecimalPlaces((logData[offset + HEADER_BATTERY_VOLTAGE_1ST_BYTE_OFFSET] << 8 | logData[offset + HEADER_BATTERY_VOLTAGE_2ND_BYTE_OFFSET]) * 0.01f);
            diveLog.DiveLogHeader.BatteryGuageAvailable = logData[offset + HEADER_BATTERY_GUAGE_AVAILABLE] != 0 ? true : false;
            diveLog.DiveLogHeader.BatteryPercentage = logData[offset + HEADER_BATTERY_PERCENTAGE];
            diveLog.DiveLogHeader.BatteryType = logData[offset + HEADER_BATTERY_TYPE];
            diveLog.DiveLogHeader.BatterySetting = logData[offset + HEADER_BATTERY_TYPE_SETTING];
            diveLog.DiveLogHeader.BatteryWarningLevel = Convert.ToInt32(logData[offset + HEADER_BATTERY_WARNING_LEVEL_1ST_BYTE_OFFSET] << 8 | logData[offset + HEADER_BATTERY_WARNING_LEVEL_2ND_BYTE_OFFSET]);
            diveLog.DiveLogHeader.BatteryCriticalLevel = Convert.ToInt32(logData[offset + HEADER_BATTERY_CRITICAL_LEVEL_1ST_BYTE_OFFSET] << 8 | logData[offset + HEADER_BATTERY_CRITICAL_LEVEL_2ND_BYTE_OFFSET]);
            diveLog.DiveLogHeader.HSI_Trim_Location = logData[offset + HEADER_HSI_TRIM_LOCATION_SETTING];
            diveLog.DiveLogHeader.LogVersion = logData[offset + HEADER_LOG_VERSION];
            // Mirrors the log version into FinalLog, as opening record 0 does for software
            // version. A final record parsed afterwards replaces FinalLog and this value with it.
            diveLog.FinalLog.LogVersion = diveLog.DiveLogHeader.LogVersion;
            diveLog.DiveLogHeader.GasState = Convert.ToInt32(logData[offset + HEADER_GAS_STATE_1ST_BYTE_OFFSET] << 8 | logData[offset+HEADER_GAS_STATE_2ND_BYTE_OFFSET]);
            diveLog.DiveLogHeader.TempUnitSystem = logData[offset + HEADER_CURRENT_TEMPERATURE_UNITS];

            // Built the same way as the error lists in opening record 2: a fresh list, then four
            // bytes expanded in byte order.
            diveLog.DiveLogHeader.ErrorFlags2 = new List<bool>();
            diveLog.DiveLogHeader.ErrorFlags2.AddRange(DiveLogUtil.getErrorCodes(logData, offset + HEADER_ERROR_FLAGS_2_1ST_BYTE_OFFSET));
            diveLog.DiveLogHeader.ErrorFlags2.AddRange(DiveLogUtil.getErrorCodes(logData, offset + HEADER_ERROR_FLAGS_2_2ND_BYTE_OFFSET));
            diveLog.DiveLogHeader.ErrorFlags2.AddRange(DiveLogUtil.getErrorCodes(logData, offset + HEADER_ERROR_FLAGS_2_3RD_BYTE_OFFSET));
            diveLog.DiveLogHeader.ErrorFlags2.AddRange(DiveLogUtil.getErrorCodes(logData, offset + HEADER_ERROR_FLAGS_2_4TH_BYTE_OFFSET));


            diveLog.DiveLogHeader.ErrorAcks2 = new List<bool>();
            diveLog.DiveLogHeader.ErrorAcks2.AddRange(DiveLogUtil.getErrorCodes(logData, offset + HEADER_ERROR_ACKS_2_1ST_BYTE_OFFSET));
            diveLog.DiveLogHeader.ErrorAcks2.AddRange(DiveLogUtil.getErrorCodes(logData, offset + HEADER_ERROR_ACKS_2_2ND_BYTE_OFFSET));
            diveLog.DiveLogHeader.ErrorAcks2.AddRange(DiveLogUtil.getErrorCodes(logData, offset + HEADER_ERROR_ACKS_2_3RD_BYTE_OFFSET));
            diveLog.DiveLogHeader.ErrorAcks2.AddRange(DiveLogUtil.getErrorCodes(logData, offset + HEADER_ERROR_ACKS_2_4TH_BYTE_OFFSET));

            diveLog.DiveLogHeader.AI_Mode = logData[offset + HEADER_AI_MODE];

            diveLog.DiveLogHeader.GTR_Mode = logData[offset + HEADER_GTR_MODE];
            diveLog.DiveLogHeader.AI_Unit = logData[offset + HEADER_AI_UNIT];
            diveLog.DiveLogHeader.Oem = logData[offset + HEADER_OEM];
            // A Mode byte of 7 forces the sample unit system to 2. Any other mode copies
            // DepthUnitSystem, so the result depends on opening record 0 having been parsed first.
            diveLog.DiveLogHeader.DiveSampleUnitSystem = diveLog.DiveLogHeader.Mode == 7 ? 2 : diveLog.DiveLogHeader.DepthUnitSystem;
            return diveLog;
        }
        /// <summary>
        /// Fills the two tank sensor descriptions from opening record 5, then the sample rate, time
        /// zone, daylight saving flag and language. The sample rate set here is what GetDiveLogs
        /// uses to time every sample that comes after this record.
        /// </summary>
        private DiveLog parseOpeningRecord5(byte[] logData, uint offset, DiveLog diveLog)
        {
            // Three bytes are joined as unpadded uppercase hexadecimal: 0x0A, 0x05 and 0xFF give
            // "A5FF", so the text length varies with the byte values.
            diveLog.DiveLogHeader.AI_T1_SerialNumber =
                logData[offset + HEADER_AI_T1_SERIAL_NUMBER_1ST_BYTE_OFFSET].ToString(HEXADECIMAL_FORMAT) +
                logData[offset + HEADER_AI_T1_SERIAL_NUMBER_2ND_BYTE_OFFSET].ToString(HEXADECIMAL_FORMAT) +
                    logData[offset + HEADER_AI_T1_SERIAL_NUMBER_3RD_BYTE_OFFSET].ToString(HEXADECIMAL_FORMAT);
            diveLog.DiveLogHeader.AI_T1_TankSize = Convert.ToInt32(logData[offset + HEADER_AI_T1_TANK_SIZE_1ST_BYTE_OFFSET] << 8 | logData[offset + HEADER_AI_T1_TANK_SIZE_2ND_BYTE_OFFSET]);
            diveLog.DiveLogHeader.AI_T1_MaxPressure = Convert.ToInt32(logData[offset + HEADER_AI_T1_MAX_PRESSURE_1ST_BYTE_OFFSET] << 8 | logData[offset + HEADER_AI_T1_MAX_PRESSURE_2ND_BYTE_OFFSET]);
            diveLog.DiveLogHeader.AI_T1_ReservePressure = Convert.ToInt32(logData[offset + HEADER_AI_T1_RESERVE_PRESSURE_1ST_BYTE_OFFSET] << 8 | logData[offset + HEADER_AI_T1_RESERVE_PRESSURE_2ND_BYTE_OFFSET]);

            diveLog.DiveLogHeader.AI_T2_SerialNumber =
                logData[offset + HEADER_AI_T2_SERIAL_NUMBER_1ST_BYTE_OFFSET].ToString(HEXADECIMAL_FORMAT) +
                    logData[offset + HEADER_AI_T2_SERIAL_NUMBER_2ND_BYTE_OFFSET].ToString(HEXADECIMAL_FORMAT) +
                    logData[offset + HEADER_AI_T2_SERIAL_NUMBER_3RD_BYTE_OFFSET].ToString(HEXADECIMAL_FORMAT);
            diveLog.DiveLogHeader.AI_T2_TankSize = Convert.ToInt32(logData[offset + HEADER_AI_T2_TANK_SIZE_1ST_BYTE_OFFSET] << 8 | logData[offset + HEADER_AI_T2_TANK_SIZE_2ND_BYTE_OFFSET]);
            diveLog.DiveLogHeader.AI_T2_MaxPressure = Convert.ToInt32(logData[offset + HEADER_AI_T2_MAX_PRESSURE_1ST_BYTE_OFFSET] << 8 | logData[offset + HEADER_AI_T2_MAX_PRESSURE_2ND_BYTE_OFFSET]);
            diveLog.DiveLogHeader.AI_T2_ReservePressure = Convert.ToInt32(logData[offset + HEADER_AI_T2_RESERVE_PRESSURE_1ST_BYTE_OFFSET] << 8 | logData[offset + HEADER_AI_T2_RESERVE_PRESSURE_2ND_BYTE_OFFSET]);

            // A big-endian 16-bit value in milliseconds: bytes 0x03 0xE8 give 1000. A value of 0
            // gives every later sample time 0.
            diveLog.DiveLogHeader.SampleRateMs = Convert.ToInt32(logData[offset + SAMPLE_RATE_OFFSET_1ST_BYTE] << 8 | logData[offset + SAMPLE_RATE_OFFSET_2ND_BYTE]);
            // The four bytes are combined as an int, so a set top bit comes through as a negative
            // value: FF FF FF C4 gives -60.
            diveLog.DiveLogHeader.TimeZoneOffsetInMinutes = logData[offset + TIME_ZONE_OFFSET_BYTE_1] << 24 | logData[offset + TIME_ZONE_OFFSET_BYTE_2] << 16 | logData[offset + TIME_ZONE_OFFSET_BYTE_3] << 8 | logData[offset + TIME_ZONE_OFFSET_BYTE_4];
            diveLog.DiveLogHeader.DayLightSavings = logData[offset + DAYLIGHT_SAVINGS] > 0;

            diveLog.DiveLogHeader.Language = logData[offset + HEADER_LANGUAGE];

            return diveLog;
        }
        /// <summary>
        /// Builds one DiveLogRecord from a 32-byte dive sample record, with Time taken from the
        /// caller's running count. Multi-byte fields are big-endian, and scaled fields are
        /// converted to floats here. The tank sensor, gas time and SAC values are stored both raw
        /// and as the structures returned by DiveLogUtil.
        /// </summary>
        private DiveLogRecord parseDiveSample(byte[] logData, uint offset, int time)
        {
            DiveLogRecord diveLogRecord = new DiveLogRecord();
            diveLogRecord.Time = time;
            diveLogRecord.DiveSampleIdentifier = 0;

            // Z2 has a depth of 0.1 m
            diveLogRecord.Depth = Convert.ToInt32(logData[offset + DEPTH_1ST_BYTE_OFFSET] << 8 | logData[offset + DEPTH_2ND_BYTE_OFFSET]) * 0.1f;

            diveLogRecord.NextStopDepth = Convert.ToInt32(
                    logData[offset + NEXTSTOPDEPTH_1ST_BYTE_OFFSET] << 8 | logData[offset + NEXTSTOPDEPTH_2ND_BYTE_OFFSET]);
            diveLogRecord.TimeToSurface = Convert.ToInt32(logData[offset + TIMETOSURFACE_1ST_BYTE_OFFSET] << 8 | logData[offset + TIMETOSURFACE_2ND_BYTE_OFFSET]);
            // Average PPO2 is in hundredths: a byte of 98 becomes 0.98.
            diveLogRecord.AveragePPO2 = logData[offset + AVERAGEPPO2_OFFSET] * 0.01f;
            diveLogRecord.CurrentGasO2Percent = logData[offset + CURRENTGASO2PERCENT_OFFSET];
            diveLogRecord.CurrentGasHePercent = logData[offset + CURRENTGASHEPERCENT_OFFSET];

            // Bit layout of the flag byte: bit 0 gas switch needed, bit 1 external PPO2, bit 2
            // setpoint type, bit 3 circuit switch type, bit 4 circuit mode, bits 6 and 7 solenoid
            // fired count. Bit 5 is not read. A byte of 0xC5 gives switch true, external 0,
            // setpoint type 1 and solenoid count 3.
            diveLogRecord.GasSwitchNeeded = Convert.ToBoolean(logData[offset + GAS_OFFSET] & GASSWITCH_MASK);
            diveLogRecord.ExternalPPO2 = (int)((logData[offset + GAS_OFFSET] >> 1) & EXTERNALPPO2_MASK);
            diveLogRecord.SetPointType = (int)((logData[offset + GAS_OFFSET] >> 2) & SETPOINTTYPE_MASK);
            diveLogRecord.SolenoidFiredCount = (int)((logData[offset + GAS_OFFSET] >> 6) & SOLENOIDFIREDCOUNT_MASK);

            diveLogRecord.WaterTemperature = logData[offset + WATERTEMPERATURE_OFFSET];
            // Z3 introduces circuit switch type
            diveLogRecord.CircuitSwitchType = Convert.ToInt32(((logData[offset + GAS_OFFSET] >> 3) & CIRCUIT_MASK));
            diveLogRecord.CircuitMode = (int)((logData[offset + GAS_OFFSET] >> 4) & CIRCUIT_MASK);
            diveLogRecord.Sensor1Millivolts = logData[offset + SENSOR1MILLIVOLTS_OFFSET];
            diveLogRecord.Sensor2Millivolts = logData[offset + SENSOR2MILLIVOLTS_OFFSET];
            diveLogRecord.Sensor3Millivolts = logData[offset + SENSOR3MILLIVOLTS_OFFSET];
            // Byte 10 has two meanings: with no next stop it is the no-deco limit, otherwise the
            // next stop time. Only one of the two fields is written, and the other keeps its
            // default.
            if (diveLogRecord.NextStopDepth == 0)
            {
                diveLogRecord.CurrentNoDecoLimit = logData[offset + CURRENTNODECOLIMIT_OFFSET];
            }
            else
            {
                diveLogRecord.NextStopTime = logData[offset + CURRENTNODECOLIMIT_OFFSET];
            }


            // beginning of SOLLETIX specific work
            // Ref: SmartTank_Specification.c
            // example 1: {0xD1CD, 0xF022}
            // example 2: {0xB798, 0x87AA}
            int sensor_0 = Convert.ToInt32(logData[offset + SOLLETIX_SENSOR_0_1ST_BYTE_OFFSET] << 8 | logData[offset + SOLLETIX_SENSOR_0_2ND_BYTE_OFFSET]);
            diveLogRecord.sensor0_data = DiveLogUtil.ParseTankMessage(sensor_0);
            diveLogRecord.WAISensor0Battery = sensor_0 & 0xF000; // bits 15-12
            diveLogRecord.WAISensor0Pressure = (sensor_0 & 0xFFF) * 2; // bits 11-0


            // Ref: dc_board_time.c
            // Gas Time Remaining is the last num within uwtargetdepth between 0-99
            // 0x0263 - tank 1, 1 hour, 2 minutes , 3 seconds

            int gas_time = Convert.ToInt32(logData[offset + SOLLETIX_GAS_TIME_REMAIN_SENSOR_OFFSET]);

            diveLogRecord.gasTimeData = DiveLogUtil.ParseGasTimeMessage(gas_time);
            diveLogRecord.WAISensorGasTimeRemaining = gas_time;

            // Ref: SmartTank_Specification.c
            int sensor_1 = Convert.ToInt32(logData[offset + SOLLETIX_SENSOR_1_1ST_BYTE_OFFSET] << 8 | logData[offset + SOLLETIX_SENSOR_1_2ND_BYTE_OFFSET]);
            diveLogRecord.sensor1_data = DiveLogUtil.ParseTankMessage(sensor_1);
            diveLogRecord.WAISensor1Battery = sensor_1 & 0xF000; // bits 15-12
            diveLogRecord.WAISensor1Pressure = (sensor_1 & 0xFFF) * 2; // bits 11-0

            // ref: dc_board_time.c
            //4 digit SAC rate 5702- 57.02bar/m per min
            int sac = Convert.ToInt32(logData[offset + RESPIRATORY_MINUTE_VOLUME_1ST_BYTE_OFFSET] << 8 | logData[offset + RESPIRATORY_MINUTE_VOLUME_2ND_BYTE_OFFSET]);
            diveLogRecord.sac_data = DiveLogUtil.ParseSacMessage(sac);
            diveLogRecord.SAC = sac * 0.01f;

            // Unlike the header setpoints, this sample setpoint byte is stored unscaled.
            diveLogRecord.CurrentPPO2SetPoint = logData[offset + CURRENTPPO2SETPOINT_OFFSET];
            diveLogRecord.CentralNervousSystemPercentage = logData[offset + CENTRALNERVOUSSYSTEMPERCENTAGE_OFFSET];
            diveLogRecord.DecoCeiling = logData[offset + DECOCEILING_OFFSET];
            diveLogRecord.Gf99 = logData[offset + GF99_OFFSET];
            // Time to surface plus five is a big-endian 16-bit value copied unscaled, as are the
            // CNS, ceiling and GF99 bytes above it.
            diveLogRecord.AtPlusFive = Convert.ToInt32(logData[offset + ATPLUSFIVE_1ST_BYTE_OFFSET] << 8 | logData[offset + ATPLUSFIVE_2ND_BYTE_OFFSET]);

            // beginning of Predator specific work
            diveLogRecord.BatteryVoltage = ((logData[offset + BATTERYVOLTAGE_OFFSET_MSB] << 8) | logData[offset + BATTERYVOLTAGE_OFFSET_LSB]) / 100f;

            return diveLogRecord;
        }
        /// <summary>
        /// Reads up to four 8-byte free-dive samples packed into one 32-byte record and stops at
        /// the first slot whose identifier byte is not the free-dive type. Slot k gets time
        /// startingTime + k × sampleRate. The last parameter receives the header's DepthUnitSystem
        /// and is mapped to a temperature unit for converting the readings.
        /// </summary>
        private IEnumerable<DiveLogRecord> parseFreeDiveSample(byte[] logData, uint startingOffset, int startingTime, int sampleRate, int headingTemperatureUnit)
        {
            List<DiveLogRecord> records = new List<DiveLogRecord>(4);
            const uint recordSize = 8;
            uint offset = startingOffset;
            for (int slotIndex = 0; slotIndex < 4; slotIndex++)
            {
                // The first slot always passes this check, because the dispatcher only calls this
                // method when byte 0 is the free-dive type, so every call returns at least one
                // record.
                if (logData[offset] != LOG_RECORD_TYPE_FREEDIVE_SAMPLE)
                {
                    // Samples are recorded one at a time, there's a log that says to stop recording, 
                    // when this happens the record id will change and we should stop parsing samples.
                    break;
                }
                DiveLogRecord freediveLogRecord = new DiveLogRecord();
                freediveLogRecord.Time = startingTime + (slotIndex * sampleRate);
                // 0-1	Data Sample Identifier	1 Byte	fixed value 0x02
                // 1	Depth (sensor 1)	2 Bytes	high byte,low byte 
                freediveLogRecord.Depth = Convert.ToInt32(logData[offset + 1] << 8 | logData[offset + 2]);
                // 3	Temperature Sensor 1	2 Bytes	high byte,low byte  in degree Celsius (°C) with 1 decimal
                float temperatureCelcius = Convert.ToInt32(logData[offset + 3] << 8 | logData[offset + 4]) / 10f;
                int temperature = (int)UnitConverter.ConvertTemperature(temperatureCelcius, Settings.TemperatureUnits.Celcius, Settings.ToTemperatureUnits((Settings.LengthUnits)headingTemperatureUnit)) ;
                freediveLogRecord.WaterTemperature = temperature;
                // 5-6	Ascent Rate	2 Bytes	high byte,low byte  in feet/min. OR Meters/min with 1 decimal
                freediveLogRecord.AscentRate = (short)(logData[offset + 5] << 8 | logData[offset + 6]) / 10f;
                // 7	Battery	1 Bytes	Battery voltage *10   (not percentage)
                freediveLogRecord.BatteryVoltage =logData[offset + 7] / 10f;
                records.Add(freediveLogRecord);
                // Moves to the next slot; four slots of 8 bytes cover the whole 32-byte record, so
                // the last byte read is at startingOffset + 31.
                offset += recordSize;

            }
            return records;
        }

        /// <summary>
        /// Fills the footer from closing record 0: max depth, dive time, battery, CNS, end
        /// timestamp, sensor status, setpoints and the gas O2 percentages and first two OC helium
        /// percentages. The footer dive number is always 0 here, and applyMetaData sets only the
        /// header's dive number.
        /// </summary>
        private DiveLog parseClosingRecord0(byte[] logData, uint offset, DiveLog diveLog)
        {
            diveLog.DiveLogFooter.DiveNumber = 0;
            // Max depth uses the same tenths scaling as sample depth: 0x01 0xF4 = 500 becomes
            // 50.0.
            diveLog.DiveLogFooter.MaxDiveDepth = Convert.ToInt32(logData[offset + FOOTER_MAX_DIVE_DEPTH_1ST_BYTE] << 8 | logData[offset + FOOTER_MAX_DIVE_DEPTH_2ND_BYTE]) * 0.1f;
            // A 20-bit value: the low four bits of byte 6 supply bits 16 to 19, byte 7 bits 8 to
            // 15 and byte 8 bits 0 to 7, so the top four bits of byte 6 are dropped. Bytes 0x01,
            // 0x0E and 0x10 give 0x10E10 = 69136 seconds.
            diveLog.DiveLogFooter.DiveTimeInSeconds = Convert.ToInt32( (logData[offset + FOOTER_DIVE_TIME_OFFSET_3RD_BYTE] & 0xFF)| ((logData[offset + FOOTER_DIVE_TIME_OFFSET_2ND_BYTE] & 0xFF) << 8) | ((logData[offset + FOOTER_DIVE_TIME_OFFSET_1ST_BYTE] & 0xF) << 16));
            diveLog.DiveLogFooter.InternalBatteryVoltage = logData[offset + FOOTER_INTERNAL_BATTERY_VOLTAGE_OFFSET] * 0.1f;
            diveLog.DiveLogFooter.CnsPercent = Convert.ToInt32(logData[offset + FOOTER_CNS_PERCENT_OFFSET_1ST_BYTE] << 8 | logData[offset + FOOTER_CNS_PERCENT_OFFSET_2ND_BYTE]);
            // A big-endian 32-bit end time. applyMetaData subtracts the header timestamp from it
            // to get the dive span.
            diveLog.DiveLogFooter.Timestamp =
                (uint)logData[offset + FOOTER_TIME_STAMP_OFFSET_1ST_BYTE] << 24 |
                (uint)logData[offset + FOOTER_TIME_STAMP_OFFSET_2ND_BYTE] << 16 |
                (uint)logData[offset + FOOTER_TIME_STAMP_OFFSET_3RD_BYTE] << 8 |
                    logData[offset + FOOTER_TIME_STAMP_OFFSET_4TH_BYTE];
            diveLog.DiveLogFooter.O2Sensor1Status = Convert.ToBoolean(logData[offset + FOOTER_O2_SENSOR_STATUS_OFFSET] & O2_SENSOR_1_MASK);
            diveLog.DiveLogFooter.O2Sensor2Status = Convert.ToBoolean(logData[offset + FOOTER_O2_SENSOR_STATUS_OFFSET] & O2_SENSOR_2_MASK);
            diveLog.DiveLogFooter.O2Sensor3Status = Convert.ToBoolean(logData[offset + FOOTER_O2_SENSOR_STATUS_OFFSET] & O2_SENSOR_3_MASK);
            diveLog.DiveLogFooter.LowPPO2Setpoint = logData[offset + FOOTER_LOW_PPO2_SET_POINT_OFFSET] / 100.0;
            diveLog.DiveLogFooter.HighPPO2Setpoint = logData[offset + FOOTER_HIGH_PPO2_SET_POINT_OFFSET] / 100.0;
            diveLog.DiveLogFooter.FirmwareVersion = ""; // Not a part of shared log.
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
        /// Fills the rest of the footer's gas helium percentages, switch settings, sensor mode,
        /// gradient factors, surface pressure and the four ascent and descent rates from closing
        /// record 1. Bytes 18 to 21 are not read into the footer.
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
            diveLog.DiveLogFooter.SwitchDownSetting = logData[offset + FOOTER_SWITCH_DOWN_SETTING_OFFSET];
            diveLog.DiveLogFooter.SwitchDownDepth = logData[offset + FOOTER_SWITCH_DOWN_DEPTH_OFFSET];
            diveLog.DiveLogFooter.O2SensorMode = logData[offset + FOOTER_O2_SENSOR_MODE_OFFSET];
            // The footer takes its gradient factors from closing record 1, while the header takes
            // them from opening record 0.
            diveLog.DiveLogFooter.GradientFactorLow = logData[offset + FOOTER_GRADIENT_FACTOR_LOW];
            diveLog.DiveLogFooter.GradientFactorHigh = logData[offset + FOOTER_GRADIENT_FACTOR_HIGH];
            diveLog.DiveLogFooter.SurfacePressure = Convert.ToInt32(logData[offset + FOOTER_SURFACE_PRESSURE_1ST_BYTE_OFFSET] << 8 | logData[offset + FOOTER_SURFACE_PRESSURE_2ND_BYTE_OFFSET]);

            // The short cast makes each rate a signed 16-bit value: bytes 0xFF 0x38 give -200,
            // while 0x00 0xC8 gives 200. The same rule applies to all four rates.
            diveLog.DiveLogFooter.MaxDescentMbarPerMinute
                = (short)((uint)logData[offset + FOOTER_MAX_DESCENT_RATE_BYTE_1] << 8 |
                logData[offset + FOOTER_MAX_DESCENT_RATE_BYTE_2]);

            diveLog.DiveLogFooter.AverageDescentMbarPerMinute
                = (short)((uint)logData[offset + FOOTER_AVG_DESCENT_RATE_BYTE_1] << 8 |
                logData[offset + FOOTER_AVG_DESCENT_RATE_BYTE_2]);

            diveLog.DiveLogFooter.MaxAscentMbarPerMinute
                = (short)((uint)logData[offset + FOOTER_MAX_ASCENT_RATE_BYTE_1] << 8 |
                logData[offset + FOOTER_MAX_ASCENT_RATE_BYTE_2]);

            diveLog.DiveLogFooter.AverageAscentMbarPerMinute
                = (short)((uint)logData[offset + FOOTER_AVG_ASCENT_RATE_BYTE_1] << 8 |
                logData[offset + FOOTER_AVG_ASCENT_RATE_BYTE_2]);

            return diveLog;
        }

        /// <summary>
        /// Fills the footer's error data and end-of-dive settings from closing record 2. Like
        /// opening record 2, it creates each error list fresh so repeated records replace earlier
        /// values. The footer VPMB conservatism is set to 0 rather than read from the record.
        /// </summary>
        private DiveLog parseClosingRecord2(byte[] logData, uint offset, DiveLog diveLog)
        {
            // The bytes are concatenated together to form the actual error flags.
            diveLog.DiveLogFooter.ErrorFlags0 = new List<bool>();
            diveLog.DiveLogFooter.ErrorFlags0.AddRange(DiveLogUtil.getErrorCodes(logData, offset + FOOTER_ERROR_FLAGS_0_1ST_BYTE_OFFSET));
            diveLog.DiveLogFooter.ErrorFlags0.AddRange(DiveLogUtil.getErrorCodes(logData, offset + FOOTER_ERROR_FLAGS_0_2ND_BYTE_OFFSET));
            diveLog.DiveLogFooter.ErrorFlags0.AddRange(DiveLogUtil.getErrorCodes(logData, offset + FOOTER_ERROR_FLAGS_0_3RD_BYTE_OFFSET));
            diveLog.DiveLogFooter.ErrorFlags0.AddRange(DiveLogUtil.getErrorCodes(logData, offset + FOOTER_ERROR_FLAGS_0_4TH_BYTE_OFFSET));

            diveLog.DiveLogFooter.ErrorFlags1 = new List<bool>();
            diveLog.DiveLogFooter.ErrorFlags1.AddRange(DiveLogUtil.getErrorCodes(logData, offset + FOOTER_ERROR_FLAGS_1_1ST_BYTE_OFFSET));
            diveLog.DiveLogFooter.ErrorFlags1.AddRange(DiveLogUtil.getErrorCodes(logData, offset + FOOTER_ERROR_FLAGS_1_2ND_BYTE_OFFSET));
            diveLog.DiveLogFooter.ErrorFlags1.AddRange(DiveLogUtil.getErrorCodes(logData, offset + FOOTER_ERROR_FLAGS_1_3RD_BYTE_OFFSET));
            diveLog.DiveLogFooter.ErrorFlags1.AddRange(DiveLogUtil.getErrorCodes(logData, offset + FOOTER_ERROR_FLAGS_1_4TH_BYTE_OFFSET));

            diveLog.DiveLogFooter.ErrorAcks0 = new List<bool>();
            diveLog.DiveLogFooter.ErrorAcks0.AddRange(DiveLogUtil.getErrorCodes(logData, offset + FOOTER_ERROR_ACKS_0_1ST_BYTE_OFFSET));
            diveLog.DiveLogFooter.ErrorAcks0.AddRange(DiveLogUtil.getErrorCodes(logData, offset + FOOTER_ERROR_ACKS_0_2ND_BYTE_OFFSET));
            diveLog.DiveLogFooter.ErrorAcks0.AddRange(DiveLogUtil.getErrorCodes(logData, offset + FOOTER_ERROR_ACKS_0_3RD_BYTE_OFFSET));
            diveLog.DiveLogFooter.ErrorAcks0.AddRange(DiveLogUtil.getErrorCodes(logData, offset + FOOTER_ERROR_ACKS_0_4TH_BYTE_OFFSET));

            diveLog.DiveLogFooter.ErrorAcks1 = new List<bool>();
            diveLog.DiveLogFooter.ErrorAcks1.AddRange(DiveLogUtil.getErrorCodes(logData, offset + FOOTER_ERROR_ACKS_1_1ST_BYTE_OFFSET));
            diveLog.DiveLogFooter.ErrorAcks1.AddRange(DiveLogUtil.getErrorCodes(logData, offset + FOOTER_ERROR_ACKS_1_2ND_BYTE_OFFSET));
            diveLog.DiveLogFooter.ErrorAcks1.AddRange(DiveLogUtil.getErrorCodes(logData, offset + FOOTER_ERROR_ACKS_1_3RD_BYTE_OFFSET));
            diveLog.DiveLogFooter.ErrorAcks1.AddRange(DiveLogUtil.getErrorCodes(logData, offset + FOOTER_ERROR_ACKS_1_4TH_BYTE_OFFSET));

            diveLog.DiveLogFooter.DecoModel = logData[offset + FOOTER_DECO_MODEL];
            diveLog.DiveLogFooter.VpmbConservatism = 0;
            // Any non-zero byte counts as true; PPO2 limits use the same hundredths scaling as the
            // header.
            diveLog.DiveLogFooter.SolenoidDepthCompensation = logData[offset + FOOTER_SOLENOID_DEPTH_COMPENSATION] != 0 ? true : false;
            diveLog.DiveLogFooter.OcMinimumPPO2 = logData[offset + FOOTER_OCSC_MINIMUM_PPO2] / 100.0;
            diveLog.DiveLogFooter.OcMaximumPPO2 = logData[offset + FOOTER_OCSC_MAXIMUM_PPO2] / 100.0;
            diveLog.DiveLogFooter.OcDecoPPO2 = logData[offset + FOOTER_OCSC_DECO_PPO2] / 100.0;
            diveLog.DiveLogFooter.CcMinimumPPO2 = logData[offset + FOOTER_CC_MINIMUM_PPO2] / 100.0;
            diveLog.DiveLogFooter.CcMaximumPPO2 = logData[offset + FOOTER_CC_MAXIMUM_PPO2] / 100.0;
            diveLog.DiveLogFooter.SensorDisplay = logData[offset + FOOTER_SENSOR_DISPLAY];
            diveLog.DiveLogFooter.DecoViolatedDisplayed = logData[offset + FOOTER_DECO_VIOLATED_MESSAGE] != 0 ? true : false;
            diveLog.DiveLogFooter.LastStopDepth = logData[offset + FOOTER_LAST_STOP_DEPTH];
            diveLog.DiveLogFooter.EndDiveDelay = Convert.ToInt32(logData[offset + FOOTER_END_DIVE_DELAY_1ST_BYTE_OFFSET] << 8 | logData[offset + FOOTER_END_DIVE_DELAY_2ND_BYTE_OFFSET]);
            diveLog.DiveLogFooter.ClockFormat = logData[offset + FOOTER_CLOCK_FORMAT];
            
            return diveLog;
        }

        /// <summary>
        /// Fills calibration and CO2/temperature monitoring fields of the footer from closing
        /// record 3, using the same bit tests and big-endian pairs as parseOpeningRecord3.
        /// </summary>
        private DiveLog parseClosingRecord3(byte[] logData, uint offset, DiveLog diveLog)
        {
            diveLog.DiveLogFooter.TitleColor = logData[offset + FOOTER_TITLE_COLOUR];
            diveLog.DiveLogFooter.ShowOCOnlyPPO2 = logData[offset + FOOTER_SHOW_PPO2_IN_OC_MODE] != 0 ? true : false;
            diveLog.DiveLogFooter.Salinity = Convert.ToInt32(logData[offset + FOOTER_SALINITY_1ST_BYTE_OFFSET] << 8 | logData[offset + FOOTER_SALINITY_2ND_BYTE_OFFSET]);
            diveLog.DiveLogFooter.Gfs = logData[offset + FOOTER_GFS_VALUE];
            diveLog.DiveLogFooter.Sensor1Calibrated = Convert.ToBoolean(logData[offset + FOOTER_CALIBRATION_STATUS] & 0x01);
            diveLog.DiveLogFooter.Sensor2Calibrated = Convert.ToBoolean(logData[offset + FOOTER_CALIBRATION_STATUS] & 0x02);
            diveLog.DiveLogFooter.Sensor3Calibrated = Convert.ToBoolean(logData[offset + FOOTER_CALIBRATION_STATUS] & 0x04);
            diveLog.DiveLogFooter.Sensor1CalibrationValue = Convert.ToInt32(logData[offset + FOOTER_SENSOR_1_CALIBRATION_VALUE_1ST_BYTE_OFFSET] << 8 | logData[offset + FOOTER_SENSOR_1_CALIBRATION_VALUE_2ND_BYTE_OFFSET]);
            diveLog.DiveLogFooter.Sensor2CalibrationValue = Convert.ToInt32(logData[offset + FOOTER_SENSOR_2_CALIBRATION_VALUE_1ST_BYTE_OFFSET] << 8 | logData[offset + FOOTER_SENSOR_2_CALIBRATION_VALUE_2ND_BYTE_OFFSET]);
            diveLog.DiveLogFooter.Sensor3CalibrationValue = Convert.ToInt32(logData[offset + FOOTER_SENSOR_3_CALIBRATION_VALUE_1ST_BYTE_OFFSET] << 8 | logData[offset + FOOTER_SENSOR_3_CALIBRATION_VALUE_2ND_BYTE_OFFSET]);
            diveLog.DiveLogFooter.Sensor1ADCOffset = logData[offset + FOOTER_SENSOR_1_ADC_OFFSET];
            diveLog.DiveLogFooter.Sensor2ADCOffset = logData[offset + FOOTER_SENSOR_2_ADC_OFFSET];
            diveLog.DiveLogFooter.Sensor3ADCOffset = logData[offset + FOOTER_SENSOR_3_ADC_OFFSET];
            diveLog.DiveLogFooter.Co2TempEnabled = logData[offset + FOOTER_RMS_TEMP_ENABLED];
            diveLog.DiveLogFooter.Co2TempWarmupFlags = logData[offset + FOOTER_RMS_WARMUP_FLAGS];
            diveLog.DiveLogFooter.Co2TempReadyFlags = logData[offset + FOOTER_RMS_READY_FLAGS];
            diveLog.DiveLogFooter.Co2TempScrubberState = logData[offset + FOOTER_RMS_SCRUBBER_STATE];
            diveLog.DiveLogFooter.Co2TempCurrentRct = Convert.ToInt32(logData[offset + FOOTER_CURRENT_RCT_IN_MINUTES_1ST_BYTE_OFFSET] << 8 | logData[offset + FOOTER_CURRENT_RCT_IN_MINUTES_2ND_BYTE_OFFSET]);
            diveLog.DiveLogFooter.Co2TempCurrentRst = Convert.ToInt32(logData[offset + FOOTER_CURRENT_RST_IN_MINUTES_1ST_BYTE_OFFSET] << 8 | logData[offset + FOOTER_CURRENT_RST_IN_MINUTES_2ND_BYTE_OFFSET]);
            diveLog.DiveLogFooter.Co2TempMinimumRct = Convert.ToInt32(logData[offset + FOOTER_MINIMUM_RCT_IN_MINUTES_1ST_BYTE_OFFSET] << 8 | logData[offset + FOOTER_MINIMUM_RCT_IN_MINUTES_2ND_BYTE_OFFSET]);
            diveLog.DiveLogFooter.Co2TempMinimumRctDiveMinutes = Convert.ToInt32(logData[offset + FOOTER_DIVE_TIME_RCT_IN_MINUTES_1ST_BYTE_OFFSET] << 8 | logData[offset + FOOTER_DIVE_TIME_RCT_IN_MINUTES_2ND_BYTE_OFFSET]);
            diveLog.DiveLogFooter.Co2TempMinimumRst = Convert.ToInt32(logData[offset + FOOTER_MINIMUM_RST_IN_MINUTES_1ST_BYTE_OFFSET] << 8 | logData[offset + FOOTER_MINIMUM_RST_IN_MINUTES_2ND_BYTE_OFFSET]);
            diveLog.DiveLogFooter.Co2TempMinimumRstDiveMinutes = Convert.ToInt32(logData[offset + FOOTER_DIVE_TIME_RST_IN_MINUTES_1ST_BYTE_OFFSET] << 8 | logData[offset + FOOTER_DIVE_TIME_RST_IN_MINUTES_2ND_BYTE_OFFSET]);
           
            
            //Disable Warm Return: Not used in Z2 records
            return diveLog;
        }

        /// <summary>
        /// Fills mode, battery, log version, gas state, temperature units, the third error sets and
        /// air-integration settings of the footer from closing record 4. Unlike
        /// parseOpeningRecord4, it does not copy the log version into FinalLog and does not set a
        /// sample unit system.
        /// </summary>
        private DiveLog parseClosingRecord4(byte[] logData, uint offset, DiveLog diveLog)
        {
            diveLog.DiveLogFooter.Mode = logData[offset + FOOTER_O2_DECOMPRESSION_MODE];
            diveLog.DiveLogFooter.Co2TempGender = logData[offset + FOOTER_REVO_CO2_TEMP_GENDER];
            diveLog.DiveLogFooter.Co2TempWeight = Convert.ToInt32(logData[offset + FOOTER_CO2_TEMP_WEIGHT_1ST_BYTE_OFFSET] << 8 | logData[offset + FOOTER_CO2_TEMP_WEIGHT_2ND_BYTE_OFFSET]);
            // Same scaling and rounding as the header's value: 0x01 0x90 = 400 becomes 4.00.
            diveLog.DiveLogFooter.InternalBatteryVoltage_d100 = UnitFormatter.Round2DecimalPlaces((logData[offset + FOOTER_BATTERY_VOLTAGE_1ST_BYTE_OFFSET] << 8 | logData[offset + FOOTER_BATTERY_VOLTAGE_2ND_BYTE_OFFSET]) * 0.01f);
            diveLog.DiveLogFooter.BatteryGuageAvailable = logData[offset + FOOTER_BATTERY_GUAGE_AVAILABLE] != 0 ? true : false;
            diveLog.DiveLogFooter.BatteryPercentage = logData[offset + FOOTER_BATTERY_PERCENTAGE];
            diveLog.DiveLogFooter.BatteryType = logData[offset + FOOTER_BATTERY_TYPE];
            diveLog.DiveLogFooter.BatterySetting = logData[offset + FOOTER_BATTERY_TYPE_SETTING];
            diveLog.DiveLogFooter.BatteryWarningLevel = Convert.ToInt32(logData[offset + FOOTER_BATTERY_WARNING_LEVEL_1ST_BYTE_OFFSET] << 8 | logData[offset + FOOTER_BATTERY_WARNING_LEVEL_2ND_BYTE_OFFSET]);
            diveLog.DiveLogFooter.BatteryCriticalLevel = Convert.ToInt32(logData[offset + FOOTER_BATTERY_CRITICAL_LEVEL_1ST_BYTE_OFFSET] << 8 | logData[offset + FOOTER_BATTERY_CRITICAL_LEVEL_2ND_BYTE_OFFSET]);
            diveLog.DiveLogFooter.HSI_Trim_Location = logData[offset + FOOTER_HSI_TRIM_LOCATION_SETTING];
            diveLog.DiveLogFooter.LogVersion = logData[offset + FOOTER_LOG_VERSION];
            diveLog.DiveLogFooter.GasState = Convert.ToInt32(logData[offset + FOOTER_GAS_STATE_1ST_BYTE_OFFSET] << 8 | logData[offset + FOOTER_GAS_STATE_2ND_BYTE_OFFSET]);
            diveLog.DiveLogFooter.TempUnitSystem = logData[offset + FOOTER_CURRENT_TEMPERATURE_UNITS];

            diveLog.DiveLogFooter.ErrorFlags2 = new List<bool>();
            diveLog.DiveLogFooter.ErrorFlags2.AddRange(DiveLogUtil.getErrorCodes(logData, offset + FOOTER_ERROR_FLAGS_2_1ST_BYTE_OFFSET));
            diveLog.DiveLogFooter.ErrorFlags2.AddRange(DiveLogUtil.getErrorCodes(logData, offset + FOOTER_ERROR_FLAGS_2_2ND_BYTE_OFFSET));
            diveLog.DiveLogFooter.ErrorFlags2.AddRange(DiveLogUtil.getErrorCodes(logData, offset + FOOTER_ERROR_FLAGS_2_3RD_BYTE_OFFSET));
            diveLog.DiveLogFooter.ErrorFlags2.AddRange(DiveLogUtil.getErrorCodes(logData, offset + FOOTER_ERROR_FLAGS_2_4TH_BYTE_OFFSET));

            diveLog.DiveLogFooter.ErrorAcks2 = new List<bool>();
            diveLog.DiveLogFooter.ErrorAcks2.AddRange(DiveLogUtil.getErrorCodes(logData, offset + FOOTER_ERROR_ACKS_2_1ST_BYTE_OFFSET));
            diveLog.DiveLogFooter.ErrorAcks2.AddRange(DiveLogUtil.getErrorCodes(logData, offset + FOOTER_ERROR_ACKS_2_2ND_BYTE_OFFSET));
            diveLog.DiveLogFooter.ErrorAcks2.AddRange(DiveLogUtil.getErrorCodes(logData, offset + FOOTER_ERROR_ACKS_2_3RD_BYTE_OFFSET));
            diveLog.DiveLogFooter.ErrorAcks2.AddRange(DiveLogUtil.getErrorCodes(logData, offset + FOOTER_ERROR_ACKS_2_4TH_BYTE_OFFSET));

            diveLog.DiveLogFooter.AI_Mode = logData[offset + FOOTER_AI_MODE];

            diveLog.DiveLogFooter.GTR_Mode = logData[offset + FOOTER_GTR_MODE];
            diveLog.DiveLogFooter.AI_Unit = logData[offset + FOOTER_AI_UNIT];

            // The footer's Oem value is taken from byte 31 of closing record 4.
            diveLog.DiveLogFooter.Oem = logData[offset + FOOTER_UNUSED];

            return diveLog;
        }

        /// <summary>
        /// Fills the footer's two tank sensor descriptions from closing record 5, using the same
        /// unpadded hexadecimal serial number text as the header. Sample rate and time zone are not
        /// read here.
        /// </summary>
        private DiveLog parseClosingRecord5(byte[] logData, uint offset, DiveLog diveLog)
        {
            diveLog.DiveLogFooter.AI_T1_SerialNumber =
                logData[offset + FOOTER_AI_T1_SERIAL_NUMBER_1ST_BYTE_OFFSET].ToString(HEXADECIMAL_FORMAT) +
                logData[offset + FOOTER_AI_T1_SERIAL_NUMBER_2ND_BYTE_OFFSET].ToString(HEXADECIMAL_FORMAT) +
                    logData[offset + FOOTER_AI_T1_SERIAL_NUMBER_3RD_BYTE_OFFSET].ToString(HEXADECIMAL_FORMAT);
            diveLog.DiveLogFooter.AI_T1_TankSize = Convert.ToInt32(logData[offset + FOOTER_AI_T1_TANK_SIZE_1ST_BYTE_OFFSET] << 8 | logData[offset + FOOTER_AI_T1_TANK_SIZE_2ND_BYTE_OFFSET]);
            diveLog.DiveLogFooter.AI_T1_MaxPressure = Convert.ToInt32(logData[offset + FOOTER_AI_T1_MAX_PRESSURE_1ST_BYTE_OFFSET] << 8 | logData[offset + FOOTER_AI_T1_MAX_PRESSURE_2ND_BYTE_OFFSET]);
            diveLog.DiveLogFooter.AI_T1_ReservePressure = Convert.ToInt32(logData[offset + FOOTER_AI_T1_RESERVE_PRESSURE_1ST_BYTE_OFFSET] << 8 | logData[offset + FOOTER_AI_T1_RESERVE_PRESSURE_2ND_BYTE_OFFSET]);

            diveLog.DiveLogFooter.AI_T2_SerialNumber =
                logData[offset + FOOTER_AI_T2_SERIAL_NUMBER_1ST_BYTE_OFFSET].ToString(HEXADECIMAL_FORMAT) +
                    logData[offset + FOOTER_AI_T2_SERIAL_NUMBER_2ND_BYTE_OFFSET].ToString(HEXADECIMAL_FORMAT) +
                    logData[offset + FOOTER_AI_T2_SERIAL_NUMBER_3RD_BYTE_OFFSET].ToString(HEXADECIMAL_FORMAT);
            diveLog.DiveLogFooter.AI_T2_TankSize = Convert.ToInt32(logData[offset + FOOTER_AI_T2_TANK_SIZE_1ST_BYTE_OFFSET] << 8 | logData[offset + FOOTER_AI_T2_TANK_SIZE_2ND_BYTE_OFFSET]);
            diveLog.DiveLogFooter.AI_T2_MaxPressure = Convert.ToInt32(logData[offset + FOOTER_AI_T2_MAX_PRESSURE_1ST_BYTE_OFFSET] << 8 | logData[offset + FOOTER_AI_T2_MAX_PRESSURE_2ND_BYTE_OFFSET]);
            diveLog.DiveLogFooter.AI_T2_ReservePressure = Convert.ToInt32(logData[offset + FOOTER_AI_T2_RESERVE_PRESSURE_1ST_BYTE_OFFSET] << 8 | logData[offset + FOOTER_AI_T2_RESERVE_PRESSURE_2ND_BYTE_OFFSET]);

            // The footer's Language value is taken from byte 31 of closing record 5.
            diveLog.DiveLogFooter.Language = logData[offset + FOOTER_UNUSED];

            return diveLog;
        }

        /// <summary>
        /// Builds a new FinalLog from the first 16 bytes of the 128-byte final record and replaces
        /// the one on the DiveLog. Any software or log version copied earlier from the opening
        /// records is lost, and Product becomes the record's byte instead of the initial -1. The
        /// two marker bytes are not stored.
        /// </summary>
        private DiveLog parseFinalLog(byte[] logData, uint offset, DiveLog diveLog)
        {
            FinalLog finalLog = new FinalLog();
            // Assembled little-endian: bytes 2 to 5 holding 0x78, 0x56, 0x34, 0x12 give
            // 0x12345678.
            finalLog.ComputerSerialNum = Convert.ToUInt32((((uint)logData[offset + FINAL_LOG_SERIAL_4])<<24) | (((uint)logData[offset + FINAL_LOG_SERIAL_3])<<16) | (((uint)logData[offset + FINAL_LOG_SERIAL_2])<<8) | logData[offset + FINAL_LOG_SERIAL_1]);
            // A 24-bit big-endian value from bytes 6 to 8: 0x01 0x00 0x00 gives 65536.
            finalLog.NextEEPROMAddress = Convert.ToUInt32((((uint)logData[offset + FINAL_LOG_NEXT_EEPROM_ADDRESS_1]) << 16) | (((uint)logData[offset + FINAL_LOG_NEXT_EEPROM_ADDRESS_2]) << 8) | logData[offset + FINAL_LOG_NEXT_EEPROM_ADDRESS_3]);
            finalLog.LogChecksum = logData[offset + FINAL_LOG_CHECKSUM];
            finalLog.SoftwareVersion = logData[offset + FINAL_LOG_SOFTWARE_VERSION];
            finalLog.ComputerModel = logData[offset + FINAL_LOG_COMPUTER_MODEL];
            finalLog.LogVersion = logData[offset + FINAL_LOG_LOG_VERSION];
            finalLog.Product = logData[offset + FINAL_LOG_PRODUCT];
            // Features is a big-endian 16-bit value from bytes 14 and 15.
            finalLog.Features = Convert.ToInt32((((uint)logData[offset + FINAL_LOG_FEATURES_1]) << 8) | logData[offset + FINAL_LOG_FEATURES_2]);

            diveLog.FinalLog = finalLog;
            return diveLog;
        }

        /// <summary>
        /// Wraps recordSize bytes starting at offset into a DiveLogRecord that carries only
        /// RawBytes; every other field keeps its default. The bytes are copied into a new array, so
        /// the record does not share storage with logData. If fewer than recordSize bytes remain,
        /// Array.Copy throws an ArgumentException.
        /// </summary>
        private DiveLogRecord parseUnknownRecord(byte[] logData, uint offset, uint recordSize)
        {
            DiveLogRecord diveLogRecord = new DiveLogRecord();
            diveLogRecord.RawBytes = new byte[recordSize];
            Array.Copy(logData, offset, diveLogRecord.RawBytes, 0, recordSize);

            return diveLogRecord;
        }
    }
}
