/*
 * Turns one raw byte buffer of 32-byte log records into a single DiveLog. GetDiveLogs walks the
 * buffer one record at a time and dispatches on each record's first byte. Opening records fill the
 * header, closing records fill the footer, and dive and freedive samples become timed
 * DiveLogRecords. A 128-byte final block, marked by two tag bytes, fills FinalLog, and other types
 * are kept as raw bytes. Every record parser mutates and returns the same DiveLog, so header
 * values such as the sample rate and AI mode only affect samples parsed after their opening
 * record. The caller's metadata is applied last and overrides the dive number and start time.
 */
using Assets.Scripts.DiveLogParser;
using Assets.Scripts.DiveLogParser.Metadata;
using Assets.Scripts.DiveLogParser.Utility;
using Assets.Scripts.Utility;
using System;
using System.Collections.Generic;

namespace Assets.Scripts.DiveLogParser.PNF
{
    /// <summary>
    /// Stateless apart from its constants: every value parsed from a buffer lives in the DiveLog
    /// built inside GetDiveLogs, so one instance can parse any number of buffers one after another.
    /// Each private parse method takes the whole buffer plus the index of its record's type byte
    /// and reads fixed offsets from there.
    /// </summary>
    public class PetrelNativeLogV11Parser : IDiveLogParser
    {
        // List of Valid Log Commands
        public const UInt32 LOG_RECORD_TYPE_DIVE_SAMPLE = 0x01;
        /// <summary>
        /// Record type values, compared against the first byte of every 32-byte record. Only
        /// opening and closing types 0 through 6 have parsers; 0x17 and 0x27 fall through to the
        /// default branch and are stored as raw records. 0xFF is a type only when it is followed by
        /// 0xFD, in which case the two bytes start the 128-byte final block.
        /// </summary>
        private const UInt32 LOG_RECORD_TYPE_FREEDIVE_SAMPLE = 0x02;
        private const UInt32 LOG_RECORD_TYPE_OPENING_0 = 0x10;
        private const UInt32 LOG_RECORD_TYPE_OPENING_1 = 0x11;
        private const UInt32 LOG_RECORD_TYPE_OPENING_2 = 0x12;
        private const UInt32 LOG_RECORD_TYPE_OPENING_3 = 0x13;
        private const UInt32 LOG_RECORD_TYPE_OPENING_4 = 0x14;
        private const UInt32 LOG_RECORD_TYPE_OPENING_5 = 0x15;
        private const UInt32 LOG_RECORD_TYPE_OPENING_6 = 0x16;
        private const UInt32 LOG_RECORD_TYPE_OPENING_7 = 0x17;
        public const UInt32 LOG_RECORD_TYPE_CLOSING_0 = 0x20;
        private const UInt32 LOG_RECORD_TYPE_CLOSING_1 = 0x21;
        private const UInt32 LOG_RECORD_TYPE_CLOSING_2 = 0x22;
        private const UInt32 LOG_RECORD_TYPE_CLOSING_3 = 0x23;
        private const UInt32 LOG_RECORD_TYPE_CLOSING_4 = 0x24;
        private const UInt32 LOG_RECORD_TYPE_CLOSING_5 = 0x25;
        private const UInt32 LOG_RECORD_TYPE_CLOSING_6 = 0x26;
        private const UInt32 LOG_RECORD_TYPE_CLOSING_7 = 0x27;
        private const UInt32 LOG_RECORD_TYPE_INFO_EVENT = 0x30;
        private const UInt32 LOG_RECORD_TYPE_DIVECAN_EVENT = 0x40;
        private const UInt32 LOG_RECORD_TYPE_BUTTON_PUSH = 0x50;
        private const UInt32 LOG_RECORD_TYPE_SURFACE_PPO2 = 0x60;
        private const UInt32 LOG_RECORD_TYPE_TISSUES_0 = 0x70;
        private const UInt32 LOG_RECORD_TYPE_TISSUES_1 = 0x71;
        private const UInt32 LOG_RECORD_TYPE_TISSUES_4 = 0x74;
        private const UInt32 LOG_RECORD_TYPE_OPENING_0_VALIDITY_MAP = 0x80;
        private const UInt32 LOG_RECORD_TYPE_OPENING_7_VALIDITY_MAP = 0x87;
        private const UInt32 LOG_RECORD_TYPE_DIVE_SAMPLE_VALIDITY_MAP = 0x88;
        private const UInt32 LOG_RECORD_TYPE_FINAL_LOG_BYTE_1 = 0xFF;
        private const UInt32 LOG_RECORD_TYPE_FINAL_LOG_BYTE_2 = 0xFD;

        // LOG_RECORD_TYPE_DIVE_SAMPLE offsets
        /******************************* Bits Definitions **************************************/
        const UInt32 CIRCUIT_MASK = 0x01;
        /// <summary>
        /// Single-bit or two-bit masks applied after shifting the sample's gas byte, so each mask
        /// picks out one field of that packed byte.
        /// </summary>
        const UInt32 GASSWITCH_MASK = 0x01;
        const UInt32 SETPOINTTYPE_MASK = 0x01;
        const UInt32 EXTERNALPPO2_MASK = 0x01;
        const UInt32 SOLENOIDFIREDCOUNT_MASK = 0x03;
        const UInt32 BATTERYVOLTAGE_MASK = 0xFF;

        /// <summary>
        /// Offsets inside a 32-byte dive sample record, relative to the type byte at offset 0.
        /// Multi-byte values are big-endian: the 1ST or MSB byte is shifted left by 8. The
        /// tank-related fields are not contiguous; they use bytes 20 to 22 and 28 to 31, with other
        /// fields between them. DIVE_SAMPLE_IDENTIFIER_OFFSET is also the value, 0, stored as each
        /// sample's DiveSampleIdentifier.
        /// </summary>
        const UInt32 DIVE_SAMPLE_IDENTIFIER_OFFSET = 0;
        const UInt32 DEPTH_1ST_BYTE_OFFSET = 1;
        const UInt32 DEPTH_2ND_BYTE_OFFSET = 2;
        const UInt32 NEXTSTOPDEPTH_1ST_BYTE_OFFSET = 3;
        const UInt32 NEXTSTOPDEPTH_2ND_BYTE_OFFSET = 4;
        const UInt32 TIMETOSURFACE_1ST_BYTE_OFFSET = 5;
        const UInt32 TIMETOSURFACE_2ND_BYTE_OFFSET = 6;
        const UInt32 AVERAGEPPO2_OFFSET = 7;
        const UInt32 CURRENTGASO2PERCENT_OFFSET = 8;
        const UInt32 CURRENTGASHEPERCENT_OFFSET = 9;
        const UInt32 CURRENTNODECOLIMIT_OFFSET = 10;
        const UInt32 BATTERY_PERCENT_REMAINING_OFFSET = 11;
        const UInt32 GAS_OFFSET = 12;
        const UInt32 SENSOR1MILLIVOLTS_OFFSET = 13;
        const UInt32 WATERTEMPERATURE_OFFSET = 14;
        const UInt32 SENSOR2MILLIVOLTS_OFFSET = 15;
        const UInt32 SENSOR3MILLIVOLTS_OFFSET = 16;
        const UInt32 BATTERYVOLTAGE_OFFSET_MSB = 17;
        const UInt32 BATTERYVOLTAGE_OFFSET_LSB = 18;
        const UInt32 CURRENTPPO2SETPOINT_OFFSET = 19;
        const UInt32 WAI_SENSOR_1_1ST_BYTE_OFFSET = 20;
        const UInt32 WAI_SENSOR_1_2ND_BYTE_OFFSET = 21;
        const UInt32 WAI_GAS_TIME_REMAIN_SENSOR_OFFSET = 22;
        const UInt32 WAI_SENSOR_0_1ST_BYTE_OFFSET = 28;
        const UInt32 WAI_SENSOR_0_2ND_BYTE_OFFSET = 29;
        const UInt32 CENTRALNERVOUSSYSTEMPERCENTAGE_OFFSET = 23;
        const UInt32 DECOCEILING_OFFSET = 24;
        const UInt32 GF99_OFFSET = 25;
        const UInt32 ATPLUSFIVE_1ST_BYTE_OFFSET = 26;
        const UInt32 ATPLUSFIVE_2ND_BYTE_OFFSET = 27;
        const UInt32 RESPIRATORY_MINUTE_VOLUME_1ST_BYTE_OFFSET = 30;
        const UInt32 RESPIRATORY_MINUTE_VOLUME_2ND_BYTE_OFFSET = 31;

        // LOG_RECORD_TYPE_CLOSING_x offsets
        const UInt32 FOOTER_DIVE_NUMBER_OFFSET_1ST_BYTE = 2;
        const UInt32 FOOTER_DIVE_NUMBER_OFFSET_2ND_BYTE = 3;
        const UInt32 FOOTER_MAX_DIVE_DEPTH_1ST_BYTE = 4;
        const UInt32 FOOTER_MAX_DIVE_DEPTH_2ND_BYTE = 5;
        const UInt32 FOOTER_DIVE_TIME_OFFSET_1ST_BYTE = 6;
        const UInt32 FOOTER_DIVE_TIME_OFFSET_2ND_BYTE = 7;
        const UInt32 FOOTER_DIVE_TIME_OFFSET_3RD_BYTE = 8;
        const UInt32 FOOTER_INTERNAL_BATTERY_VOLTAGE_OFFSET = 9;
        const UInt32 FOOTER_CNS_PERCENT_OFFSET_1ST_BYTE = 10;
        const UInt32 FOOTER_CNS_PERCENT_OFFSET_2ND_BYTE = 11;
        const UInt32 FOOTER_TIME_STAMP_OFFSET_1ST_BYTE = 12;
        const UInt32 FOOTER_TIME_STAMP_OFFSET_2ND_BYTE = 13;
        const UInt32 FOOTER_TIME_STAMP_OFFSET_3RD_BYTE = 14;
        const UInt32 FOOTER_TIME_STAMP_OFFSET_4TH_BYTE = 15;
        const UInt32 FOOTER_O2_SENSOR_STATUS_OFFSET = 16;
        const UInt32 FOOTER_LOW_PPO2_SET_POINT_OFFSET = 17;
        const UInt32 FOOTER_HIGH_PPO2_SET_POINT_OFFSET = 18;
        const UInt32 FOOTER_FIRMWARE_VERSION_OFFSET = 19;
        const UInt32 FOOTER_OC_GAS_0_O2PERCENT_OFFSET = 20;
        const UInt32 FOOTER_OC_GAS_1_O2PERCENT_OFFSET = 21;
        const UInt32 FOOTER_OC_GAS_2_O2PERCENT_OFFSET = 22;
        const UInt32 FOOTER_OC_GAS_3_O2PERCENT_OFFSET = 23;
        const UInt32 FOOTER_OC_GAS_4_O2PERCENT_OFFSET = 24;
        const UInt32 FOOTER_CC_GAS_0_O2PERCENT_OFFSET = 25;
        const UInt32 FOOTER_CC_GAS_1_O2PERCENT_OFFSET = 26;
        const UInt32 FOOTER_CC_GAS_2_O2PERCENT_OFFSET = 27;
        const UInt32 FOOTER_CC_GAS_3_O2PERCENT_OFFSET = 28;
        const UInt32 FOOTER_CC_GAS_4_O2PERCENT_OFFSET = 29;
        const UInt32 FOOTER_OC_GAS_0_HEPERCENT_OFFSET = 30;
        const UInt32 FOOTER_OC_GAS_1_HEPERCENT_OFFSET = 31;
        const UInt32 FOOTER_OC_GAS_2_HEPERCENT_OFFSET = 1;
        const UInt32 FOOTER_OC_GAS_3_HEPERCENT_OFFSET = 2;
        const UInt32 FOOTER_OC_GAS_4_HEPERCENT_OFFSET = 3;
        const UInt32 FOOTER_CC_GAS_0_HEPERCENT_OFFSET = 4;
        const UInt32 FOOTER_CC_GAS_1_HEPERCENT_OFFSET = 5;
        const UInt32 FOOTER_CC_GAS_2_HEPERCENT_OFFSET = 6;
        const UInt32 FOOTER_CC_GAS_3_HEPERCENT_OFFSET = 7;
        const UInt32 FOOTER_CC_GAS_4_HEPERCENT_OFFSET = 8;
        const UInt32 FOOTER_SWITCH_UP_SETTING_OFFSET = 9;
        const UInt32 FOOTER_SWITCH_UP_DEPTH_OFFSET = 10;
        const UInt32 FOOTER_SWITCH_DOWN_SETTING_OFFSET = 11;
        const UInt32 FOOTER_SWITCH_DOWN_DEPTH_OFFSET = 12;
        const UInt32 FOOTER_O2_SENSOR_MODE_OFFSET = 13;
        const UInt32 FOOTER_GRADIENT_FACTOR_LOW = 14;
        const UInt32 FOOTER_GRADIENT_FACTOR_HIGH = 15;
        const UInt32 FOOTER_SURFACE_PRESSURE_1ST_BYTE_OFFSET = 16;
        const UInt32 FOOTER_SURFACE_PRESSURE_2ND_BYTE_OFFSET = 17;
        const UInt32 FOOTER_SERIAL_BYTE_1 = 18;
        const UInt32 FOOTER_SERIAL_BYTE_2 = 19;
        const UInt32 FOOTER_SERIAL_BYTE_3 = 20;
        const UInt32 FOOTER_SERIAL_BYTE_4 = 21;
        const UInt32 FOOTER_MAX_DESCENT_RATE_BYTE_1 = 22;
        const UInt32 FOOTER_MAX_DESCENT_RATE_BYTE_2 = 23;
        const UInt32 FOOTER_AVG_DESCENT_RATE_BYTE_1 = 24;
        const UInt32 FOOTER_AVG_DESCENT_RATE_BYTE_2 = 25;
        const UInt32 FOOTER_MAX_ASCENT_RATE_BYTE_1 = 26;
        const UInt32 FOOTER_MAX_ASCENT_RATE_BYTE_2 = 27;
        const UInt32 FOOTER_AVG_ASCENT_RATE_BYTE_1 = 28;
        const UInt32 FOOTER_AVG_ASCENT_RATE_BYTE_2 = 29;

        /// <summary>
        /// Closing record 2 layout: four 4-byte error flag and acknowledgement words, followed by
        /// single-byte configuration values from offset 18 on.
        /// </summary>
        const UInt32 FOOTER_ERROR_FLAGS_0_1ST_BYTE_OFFSET = 1;
        const UInt32 FOOTER_ERROR_FLAGS_0_2ND_BYTE_OFFSET = 2;
        const UInt32 FOOTER_ERROR_FLAGS_0_3RD_BYTE_OFFSET = 3;
        const UInt32 FOOTER_ERROR_FLAGS_0_4TH_BYTE_OFFSET = 4;
        const UInt32 FOOTER_ERROR_FLAGS_1_1ST_BYTE_OFFSET = 5;
        const UInt32 FOOTER_ERROR_FLAGS_1_2ND_BYTE_OFFSET = 6;
        const UInt32 FOOTER_ERROR_FLAGS_1_3RD_BYTE_OFFSET = 7;
        const UInt32 FOOTER_ERROR_FLAGS_1_4TH_BYTE_OFFSET = 8;
        const UInt32 FOOTER_ERROR_ACKS_0_1ST_BYTE_OFFSET = 9;
        const UInt32 FOOTER_ERROR_ACKS_0_2ND_BYTE_OFFSET = 10;
        const UInt32 FOOTER_ERROR_ACKS_0_3RD_BYTE_OFFSET = 11;
        const UInt32 FOOTER_ERROR_ACKS_0_4TH_BYTE_OFFSET = 12;
        const UInt32 FOOTER_ERROR_ACKS_1_1ST_BYTE_OFFSET = 13;
        const UInt32 FOOTER_ERROR_ACKS_1_2ND_BYTE_OFFSET = 14;
        const UInt32 FOOTER_ERROR_ACKS_1_3RD_BYTE_OFFSET = 15;
        const UInt32 FOOTER_ERROR_ACKS_1_4TH_BYTE_OFFSET = 16;
        const UInt32 FOOTER_DECO_MODEL = 18;
        const UInt32 FOOTER_VPMB_CONSERVATISM = 19;
        const UInt32 FOOTER_SOLENOID_DEPTH_COMPENSATION = 20;
        const UInt32 FOOTER_OCSC_MINIMUM_PPO2 = 21;
        const UInt32 FOOTER_OCSC_MAXIMUM_PPO2 = 22;
        const UInt32 FOOTER_OCSC_DECO_PPO2 = 23;
        const UInt32 FOOTER_CC_MINIMUM_PPO2 = 24;
        const UInt32 FOOTER_CC_MAXIMUM_PPO2 = 25;
        const UInt32 FOOTER_SENSOR_DISPLAY = 26;
        const UInt32 FOOTER_DECO_VIOLATED_MESSAGE = 27;
        const UInt32 FOOTER_LAST_STOP_DEPTH = 28;
        const UInt32 FOOTER_END_DIVE_DELAY_1ST_BYTE_OFFSET = 29;
        const UInt32 FOOTER_END_DIVE_DELAY_2ND_BYTE_OFFSET = 30;
        const UInt32 FOOTER_CLOCK_FORMAT = 31;
        /// <summary>
        /// Closing record 3 starts here with the title colour; closing record 4 starts at
        /// FOOTER_O2_DECOMPRESSION_MODE and closing record 5 at
        /// FOOTER_AI_T1_SERIAL_NUMBER_1ST_BYTE_OFFSET.
        /// </summary>
        const UInt32 FOOTER_TITLE_COLOUR = 1;
        const UInt32 FOOTER_SHOW_PPO2_IN_OC_MODE = 2;
        const UInt32 FOOTER_SALINITY_1ST_BYTE_OFFSET = 3;
        const UInt32 FOOTER_SALINITY_2ND_BYTE_OFFSET = 4;
        const UInt32 FOOTER_GFS_VALUE = 5;
        const UInt32 FOOTER_CALIBRATION_STATUS = 6;
        const UInt32 FOOTER_SENSOR_1_CALIBRATION_VALUE_1ST_BYTE_OFFSET = 7;
        const UInt32 FOOTER_SENSOR_1_CALIBRATION_VALUE_2ND_BYTE_OFFSET = 8;
        const UInt32 FOOTER_SENSOR_2_CALIBRATION_VALUE_1ST_BYTE_OFFSET = 9;
        const UInt32 FOOTER_SENSOR_2_CALIBRATION_VALUE_2ND_BYTE_OFFSET = 10;
        const UInt32 FOOTER_SENSOR_3_CALIBRATION_VALUE_1ST_BYTE_OFFSET = 11;
        const UInt32 FOOTER_SENSOR_3_CALIBRATION_VALUE_2ND_BYTE_OFFSET = 12;
        const UInt32 FOOTER_SENSOR_1_ADC_OFFSET = 13;
        const UInt32 FOOTER_SENSOR_2_ADC_OFFSET = 14;
        const UInt32 FOOTER_SENSOR_3_ADC_OFFSET = 15;
        const UInt32 FOOTER_RMS_TEMP_ENABLED = 16;
        const UInt32 FOOTER_RMS_WARMUP_FLAGS = 17;
        const UInt32 FOOTER_RMS_READY_FLAGS = 18;
        const UInt32 FOOTER_RMS_SCRUBBER_STATE = 19;
        const UInt32 FOOTER_CURRENT_RCT_IN_MINUTES_1ST_BYTE_OFFSET = 20;
        const UInt32 FOOTER_CURRENT_RCT_IN_MINUTES_2ND_BYTE_OFFSET = 21;
        const UInt32 FOOTER_CURRENT_RST_IN_MINUTES_1ST_BYTE_OFFSET = 22;
        const UInt32 FOOTER_CURRENT_RST_IN_MINUTES_2ND_BYTE_OFFSET = 23;
        const UInt32 FOOTER_MINIMUM_RCT_IN_MINUTES_1ST_BYTE_OFFSET = 24;
        const UInt32 FOOTER_MINIMUM_RCT_IN_MINUTES_2ND_BYTE_OFFSET = 25;
        const UInt32 FOOTER_DIVE_TIME_RCT_IN_MINUTES_1ST_BYTE_OFFSET = 26;
        const UInt32 FOOTER_DIVE_TIME_RCT_IN_MINUTES_2ND_BYTE_OFFSET = 27;
        const UInt32 FOOTER_MINIMUM_RST_IN_MINUTES_1ST_BYTE_OFFSET = 28;
        const UInt32 FOOTER_MINIMUM_RST_IN_MINUTES_2ND_BYTE_OFFSET = 29;
        const UInt32 FOOTER_DIVE_TIME_RST_IN_MINUTES_1ST_BYTE_OFFSET = 30;
        const UInt32 FOOTER_DIVE_TIME_RST_IN_MINUTES_2ND_BYTE_OFFSET = 31;
        const UInt32 FOOTER_O2_DECOMPRESSION_MODE = 1;
        const UInt32 FOOTER_REVO_CO2_TEMP_GENDER = 2;
        const UInt32 FOOTER_CO2_TEMP_WEIGHT_1ST_BYTE_OFFSET = 3;
        const UInt32 FOOTER_CO2_TEMP_WEIGHT_2ND_BYTE_OFFSET = 4;
        const UInt32 FOOTER_BATTERY_VOLTAGE_1ST_BYTE_OFFSET = 5;
        const UInt32 FOOTER_BATTERY_VOLTAGE_2ND_BYTE_OFFSET = 6;
        const UInt32 FOOTER_BATTERY_GUAGE_AVAILABLE = 7;
        const UInt32 FOOTER_BATTERY_PERCENTAGE = 8;
        const UInt32 FOOTER_BATTERY_TYPE = 9;
        const UInt32 FOOTER_BATTERY_TYPE_SETTING = 10;
        const UInt32 FOOTER_BATTERY_WARNING_LEVEL_1ST_BYTE_OFFSET = 11;
        const UInt32 FOOTER_BATTERY_WARNING_LEVEL_2ND_BYTE_OFFSET = 12;
        const UInt32 FOOTER_BATTERY_CRITICAL_LEVEL_1ST_BYTE_OFFSET = 13;
        const UInt32 FOOTER_BATTERY_CRITICAL_LEVEL_2ND_BYTE_OFFSET = 14;
        const UInt32 FOOTER_HSI_TRIM_LOCATION_SETTING = 15;
        const UInt32 FOOTER_LOG_VERSION = 16;
        const UInt32 FOOTER_GAS_STATE_1ST_BYTE_OFFSET = 17;
        const UInt32 FOOTER_GAS_STATE_2ND_BYTE_OFFSET = 18;
        const UInt32 FOOTER_CURRENT_TEMPERATURE_UNITS = 19;
        const UInt32 FOOTER_ERROR_FLAGS_2_1ST_BYTE_OFFSET = 20;
        const UInt32 FOOTER_ERROR_FLAGS_2_2ND_BYTE_OFFSET = 21;
        const UInt32 FOOTER_ERROR_FLAGS_2_3RD_BYTE_OFFSET = 22;
        const UInt32 FOOTER_ERROR_FLAGS_2_4TH_BYTE_OFFSET = 23;
        const UInt32 FOOTER_ERROR_ACKS_2_1ST_BYTE_OFFSET = 24;
        const UInt32 FOOTER_ERROR_ACKS_2_2ND_BYTE_OFFSET = 25;
        const UInt32 FOOTER_ERROR_ACKS_2_3RD_BYTE_OFFSET = 26;
        const UInt32 FOOTER_ERROR_ACKS_2_4TH_BYTE_OFFSET = 27;
        const UInt32 FOOTER_AI_MODE = 28;
        const UInt32 FOOTER_GTR_MODE = 29;
        const UInt32 FOOTER_AI_UNIT = 30;
        const UInt32 FOOTER_UNUSED = 31;
        const UInt32 FOOTER_AI_T1_SERIAL_NUMBER_1ST_BYTE_OFFSET = 1;
        const UInt32 FOOTER_AI_T1_SERIAL_NUMBER_2ND_BYTE_OFFSET = 2;
        const UInt32 FOOTER_AI_T1_SERIAL_NUMBER_3RD_BYTE_OFFSET = 3;
        const UInt32 FOOTER_AI_T1_TANK_SIZE_1ST_BYTE_OFFSET = 4;
        const UInt32 FOOTER_AI_T1_TANK_SIZE_2ND_BYTE_OFFSET = 5;
        const UInt32 FOOTER_AI_T1_MAX_PRESSURE_1ST_BYTE_OFFSET = 6;
        const UInt32 FOOTER_AI_T1_MAX_PRESSURE_2ND_BYTE_OFFSET = 7;
        const UInt32 FOOTER_AI_T1_RESERVE_PRESSURE_1ST_BYTE_OFFSET = 8;
        const UInt32 FOOTER_AI_T1_RESERVE_PRESSURE_2ND_BYTE_OFFSET = 9;
        const UInt32 FOOTER_AI_T2_SERIAL_NUMBER_1ST_BYTE_OFFSET = 10;
        const UInt32 FOOTER_AI_T2_SERIAL_NUMBER_2ND_BYTE_OFFSET = 11;
        const UInt32 FOOTER_AI_T2_SERIAL_NUMBER_3RD_BYTE_OFFSET = 12;
        const UInt32 FOOTER_AI_T2_TANK_SIZE_1ST_BYTE_OFFSET = 13;
        const UInt32 FOOTER_AI_T2_TANK_SIZE_2ND_BYTE_OFFSET = 14;
        const UInt32 FOOTER_AI_T2_MAX_PRESSURE_1ST_BYTE_OFFSET = 15;
        const UInt32 FOOTER_AI_T2_MAX_PRESSURE_2ND_BYTE_OFFSET = 16;
        const UInt32 FOOTER_AI_T2_RESERVE_PRESSURE_1ST_BYTE_OFFSET = 17;
        const UInt32 FOOTER_AI_T2_RESERVE_PRESSURE_2ND_BYTE_OFFSET = 18;

        //LOG_RECORD_TYPE_OPENING_x offsets
        const Int32 HEADER_DIVE_NUMBER_OFFSET_1ST_BYTE = 2;
        const Int32 HEADER_DIVE_NUMBER_OFFSET_2ND_BYTE = 3;
        const Int32 HEADER_GRADIENT_FACTOR_LOW_OFFSET = 4;
        const Int32 HEADER_GRADIENT_FACTOR_HIGH_OFFSET = 5;
        const Int32 HEADER_SURFACE_TIME_OFFSET_1ST_BYTE = 6;
        const Int32 HEADER_SURFACE_TIME_OFFSET_2ND_BYTE = 7;
        const Int32 HEADER_UNIT_SYSTEM_OFFSET = 8;
        const Int32 HEADER_INTERNAL_BATTERY_VOLTAGE_OFFSET = 9;
        const Int32 HEADER_CNS_PERCENT_OFFSET_1ST_BYTE = 10;
        const Int32 HEADER_CNS_PERCENT_OFFSET_2ND_BYTE = 11;
        const Int32 HEADER_TIME_STAMP_OFFSET_1ST_BYTE = 12;
        const Int32 HEADER_TIME_STAMP_OFFSET_2ND_BYTE = 13;
        const Int32 HEADER_TIME_STAMP_OFFSET_3RD_BYTE = 14;
        const Int32 HEADER_TIME_STAMP_OFFSET_4TH_BYTE = 15;
        const Int32 HEADER_O2_SENSOR_STATUS_OFFSET = 16;
        const Int32 HEADER_LOW_PPO2_SET_POINT_OFFSET = 17;
        const Int32 HEADER_HIGH_PPO2_SET_POINT_OFFSET = 18;
        const Int32 HEADER_FIRMWARE_VERSION_OFFSET = 19;
        const Int32 HEADER_OC_GAS_0_O2PERCENT_OFFSET = 20;
        const Int32 HEADER_OC_GAS_1_O2PERCENT_OFFSET = 21;
        const Int32 HEADER_OC_GAS_2_O2PERCENT_OFFSET = 22;
        const Int32 HEADER_OC_GAS_3_O2PERCENT_OFFSET = 23;
        const Int32 HEADER_OC_GAS_4_O2PERCENT_OFFSET = 24;
        const Int32 HEADER_CC_GAS_0_O2PERCENT_OFFSET = 25;
        const Int32 HEADER_CC_GAS_1_O2PERCENT_OFFSET = 26;
        const Int32 HEADER_CC_GAS_2_O2PERCENT_OFFSET = 27;
        const Int32 HEADER_CC_GAS_3_O2PERCENT_OFFSET = 28;
        const Int32 HEADER_CC_GAS_4_O2PERCENT_OFFSET = 29;
        const Int32 HEADER_OC_GAS_0_HEPERCENT_OFFSET = 30;
        const Int32 HEADER_OC_GAS_1_HEPERCENT_OFFSET = 31;
        /// <summary>
        /// Opening record 1 begins here; its helium percentages continue the gas list that opening
        /// record 0 started at bytes 20 to 31.
        /// </summary>
        const Int32 HEADER_OC_GAS_2_HEPERCENT_OFFSET = 1;
        const Int32 HEADER_OC_GAS_3_HEPERCENT_OFFSET = 2;
        const Int32 HEADER_OC_GAS_4_HEPERCENT_OFFSET = 3;
        const Int32 HEADER_CC_GAS_0_HEPERCENT_OFFSET = 4;
        const Int32 HEADER_CC_GAS_1_HEPERCENT_OFFSET = 5;
        const Int32 HEADER_CC_GAS_2_HEPERCENT_OFFSET = 6;
        const Int32 HEADER_CC_GAS_3_HEPERCENT_OFFSET = 7;
        const Int32 HEADER_CC_GAS_4_HEPERCENT_OFFSET = 8;
        const Int32 HEADER_SWITCH_UP_SETTING_OFFSET = 9;
        const Int32 HEADER_SWITCH_UP_DEPTH_OFFSET = 10;
        const Int32 HEADER_SWITCH_DOWN_SETTING_OFFSET = 11;
        const Int32 HEADER_SWITCH_DOWN_DEPTH_OFFSET = 12;
        const Int32 HEADER_O2_SENSOR_MODE_OFFSET = 13;
        const Int32 HEADER_GRADIENT_FACTOR_LOW = 14;
        const Int32 HEADER_GRADIENT_FACTOR_HIGH = 15;
        const Int32 HEADER_SURFACE_PRESSURE_1ST_BYTE_OFFSET = 16;
        const Int32 HEADER_SURFACE_PRESSURE_2ND_BYTE_OFFSET = 17;
        const Int32 HEADER_SERIAL_NUMBER_1ST_BYTE_OFFSET = 18;
        const Int32 HEADER_SERIAL_NUMBER_2ND_BYTE_OFFSET = 19;
        const Int32 HEADER_SERIAL_NUMBER_3RD_BYTE_OFFSET = 20;
        const Int32 HEADER_SERIAL_NUMBER_4TH_BYTE_OFFSET = 21;
        const Int32 DIVE_AUTO_INC_VALUE_1ST_BYTE_OFFSET = 30;
        const Int32 DIVE_AUTO_INC_VALUE_2ND_BYTE_OFFSET = 31;

        const Int32 SERIALNUM_2ND_BYTE_OFFSET = 19;
        const Int32 SERIALNUM_3RD_BYTE_OFFSET = 20;
        const Int32 SERIALNUM_4TH_BYTE_OFFSET = 21;

        /// <summary>
        /// Opening record 2: error flags and acknowledgements as big-endian bytes, then product
        /// version and decompression settings.
        /// </summary>
        const Int32 HEADER_ERROR_FLAGS_0_1ST_BYTE_OFFSET = 1;
        const Int32 HEADER_ERROR_FLAGS_0_2ND_BYTE_OFFSET = 2;
        const Int32 HEADER_ERROR_FLAGS_0_3RD_BYTE_OFFSET = 3;
        const Int32 HEADER_ERROR_FLAGS_0_4TH_BYTE_OFFSET = 4;
        const Int32 HEADER_ERROR_FLAGS_1_1ST_BYTE_OFFSET = 5;
        const Int32 HEADER_ERROR_FLAGS_1_2ND_BYTE_OFFSET = 6;
        const Int32 HEADER_ERROR_FLAGS_1_3RD_BYTE_OFFSET = 7;
        const Int32 HEADER_ERROR_FLAGS_1_4TH_BYTE_OFFSET = 8;
        const Int32 HEADER_ERROR_ACKS_0_1ST_BYTE_OFFSET = 9;
        const Int32 HEADER_ERROR_ACKS_0_2ND_BYTE_OFFSET = 10;
        const Int32 HEADER_ERROR_ACKS_0_3RD_BYTE_OFFSET = 11;
        const Int32 HEADER_ERROR_ACKS_0_4TH_BYTE_OFFSET = 12;
        const Int32 HEADER_ERROR_ACKS_1_1ST_BYTE_OFFSET = 13;
        const Int32 HEADER_ERROR_ACKS_1_2ND_BYTE_OFFSET = 14;
        const Int32 HEADER_ERROR_ACKS_1_3RD_BYTE_OFFSET = 15;
        const Int32 HEADER_ERROR_ACKS_1_4TH_BYTE_OFFSET = 16;
        const Int32 PRODUCT_VERSION_OFFSET = 17;
        const Int32 HEADER_DECO_MODEL = 18;
        const Int32 HEADER_VPMB_CONSERVATISM = 19;
        const Int32 HEADER_SOLENOID_DEPTH_COMPENSATION = 20;
        const Int32 HEADER_OCSC_MINIMUM_PPO2 = 21;
        const Int32 HEADER_OCSC_MAXIMUM_PPO2 = 22;
        const Int32 HEADER_OCSC_DECO_PPO2 = 23;
        const Int32 HEADER_CC_MINIMUM_PPO2 = 24;
        const Int32 HEADER_CC_MAXIMUM_PPO2 = 25;
        const Int32 HEADER_SENSOR_DISPLAY = 26;
        const Int32 HEADER_DECO_VIOLATED_MESSAGE = 27;
        const Int32 HEADER_LAST_STOP_DEPTH = 28;
        const Int32 HEADER_END_DIVE_DELAY_1ST_BYTE_OFFSET = 29;
        const Int32 HEADER_END_DIVE_DELAY_2ND_BYTE_OFFSET = 30;
        const Int32 HEADER_CLOCK_FORMAT = 31;
        /// <summary>
        /// Opening record 3 from here, opening record 4 from HEADER_O2_DECOMPRESSION_MODE, and
        /// opening record 5 from HEADER_AI_T1_SERIAL_NUMBER_1ST_BYTE_OFFSET.
        /// </summary>
        const Int32 HEADER_TITLE_COLOUR = 1;
        const Int32 HEADER_SHOW_PPO2_IN_OC_MODE = 2;
        const Int32 HEADER_SALINITY_1ST_BYTE_OFFSET = 3;
        const Int32 HEADER_SALINITY_2ND_BYTE_OFFSET = 4;
        const Int32 HEADER_GFS_VALUE = 5;
        const Int32 HEADER_CALIBRATION_STATUS = 6;
        const Int32 HEADER_SENSOR_1_CALIBRATION_VALUE_1ST_BYTE_OFFSET = 7;
        const Int32 HEADER_SENSOR_1_CALIBRATION_VALUE_2ND_BYTE_OFFSET = 8;
        const Int32 HEADER_SENSOR_2_CALIBRATION_VALUE_1ST_BYTE_OFFSET = 9;
        const Int32 HEADER_SENSOR_2_CALIBRATION_VALUE_2ND_BYTE_OFFSET = 10;
        const Int32 HEADER_SENSOR_3_CALIBRATION_VALUE_1ST_BYTE_OFFSET = 11;
        const Int32 HEADER_SENSOR_3_CALIBRATION_VALUE_2ND_BYTE_OFFSET = 12;
        const Int32 HEADER_SENSOR_1_ADC_OFFSET = 13;
        const Int32 HEADER_SENSOR_2_ADC_OFFSET = 14;
        const Int32 HEADER_SENSOR_3_ADC_OFFSET = 15;
        const Int32 HEADER_RMS_TEMP_ENABLED = 16;
        const Int32 HEADER_RMS_WARMUP_FLAGS = 17;
        const Int32 HEADER_RMS_READY_FLAGS = 18;
        const Int32 HEADER_RMS_SCRUBBER_STATE = 19;
        const Int32 HEADER_CURRENT_RCT_IN_MINUTES_1ST_BYTE_OFFSET = 20;
        const Int32 HEADER_CURRENT_RCT_IN_MINUTES_2ND_BYTE_OFFSET = 21;
        const Int32 HEADER_CURRENT_RST_IN_MINUTES_1ST_BYTE_OFFSET = 22;
        const Int32 HEADER_CURRENT_RST_IN_MINUTES_2ND_BYTE_OFFSET = 23;
        const Int32 HEADER_MINIMUM_RCT_IN_MINUTES_1ST_BYTE_OFFSET = 24;
        const Int32 HEADER_MINIMUM_RCT_IN_MINUTES_2ND_BYTE_OFFSET = 25;
        const Int32 HEADER_DIVE_TIME_RCT_IN_MINUTES_1ST_BYTE_OFFSET = 26;
        const Int32 HEADER_DIVE_TIME_RCT_IN_MINUTES_2ND_BYTE_OFFSET = 27;
        const Int32 HEADER_MINIMUM_RST_IN_MINUTES_1ST_BYTE_OFFSET = 28;
        const Int32 HEADER_MINIMUM_RST_IN_MINUTES_2ND_BYTE_OFFSET = 29;
        const Int32 HEADER_DIVE_TIME_RST_IN_MINUTES_1ST_BYTE_OFFSET = 30;
        const Int32 HEADER_DIVE_TIME_RST_IN_MINUTES_2ND_BYTE_OFFSET = 31;
        const Int32 HEADER_O2_DECOMPRESSION_MODE = 1;
        const Int32 HEADER_REVO_CO2_TEMP_GENDER = 2;
        const Int32 HEADER_CO2_TEMP_WEIGHT_1ST_BYTE_OFFSET = 3;
        const Int32 HEADER_CO2_TEMP_WEIGHT_2ND_BYTE_OFFSET = 4;
        const Int32 HEADER_BATTERY_VOLTAGE_1ST_BYTE_OFFSET = 5;
        const Int32 HEADER_BATTERY_VOLTAGE_2ND_BYTE_OFFSET = 6;
        const Int32 HEADER_BATTERY_GUAGE_AVAILABLE = 7;
        const Int32 HEADER_BATTERY_PERCENTAGE = 8;
        const Int32 HEADER_BATTERY_TYPE = 9;
        const Int32 HEADER_BATTERY_TYPE_SETTING = 10;
        const Int32 HEADER_BATTERY_WARNING_LEVEL_1ST_BYTE_OFFSET = 11;
        const Int32 HEADER_BATTERY_WARNING_LEVEL_2ND_BYTE_OFFSET = 12;
        const Int32 HEADER_BATTERY_CRITICAL_LEVEL_1ST_BYTE_OFFSET = 13;
        const Int32 HEADER_BATTERY_CRITICAL_LEVEL_2ND_BYTE_OFFSET = 14;
        const Int32 HEADER_HSI_TRIM_LOCATION_SETTING = 15;
        const Int32 HEADER_LOG_VERSION = 16;
        const Int32 HEADER_GAS_STATE_1ST_BYTE_OFFSET = 17;
        const Int32 HEADER_GAS_STATE_2ND_BYTE_OFFSET = 18;
        const Int32 HEADER_CURRENT_TEMPERATURE_UNITS = 19;
        const Int32 HEADER_ERROR_FLAGS_2_1ST_BYTE_OFFSET = 20;
        const Int32 HEADER_ERROR_FLAGS_2_2ND_BYTE_OFFSET = 21;
        const Int32 HEADER_ERROR_FLAGS_2_3RD_BYTE_OFFSET = 22;
        const Int32 HEADER_ERROR_FLAGS_2_4TH_BYTE_OFFSET = 23;
        const Int32 HEADER_ERROR_ACKS_2_1ST_BYTE_OFFSET = 24;
        const Int32 HEADER_ERROR_ACKS_2_2ND_BYTE_OFFSET = 25;
        const Int32 HEADER_ERROR_ACKS_2_3RD_BYTE_OFFSET = 26;
        const Int32 HEADER_ERROR_ACKS_2_4TH_BYTE_OFFSET = 27;
        const Int32 HEADER_AI_MODE = 28;
        const Int32 HEADER_GTR_MODE = 29;
        const Int32 HEADER_AI_UNIT = 30;
        const Int32 HEADER_OEM = 31;
        const Int32 HEADER_AI_T1_SERIAL_NUMBER_1ST_BYTE_OFFSET = 1;
        const Int32 HEADER_AI_T1_SERIAL_NUMBER_2ND_BYTE_OFFSET = 2;
        const Int32 HEADER_AI_T1_SERIAL_NUMBER_3RD_BYTE_OFFSET = 3;
        const Int32 HEADER_AI_T1_TANK_SIZE_1ST_BYTE_OFFSET = 4;
        const Int32 HEADER_AI_T1_TANK_SIZE_2ND_BYTE_OFFSET = 5;
        const Int32 HEADER_AI_T1_MAX_PRESSURE_1ST_BYTE_OFFSET = 6;
        const Int32 HEADER_AI_T1_MAX_PRESSURE_2ND_BYTE_OFFSET = 7;
        const Int32 HEADER_AI_T1_RESERVE_PRESSURE_1ST_BYTE_OFFSET = 8;
        const Int32 HEADER_AI_T1_RESERVE_PRESSURE_2ND_BYTE_OFFSET = 9;
        const Int32 HEADER_AI_T2_SERIAL_NUMBER_1ST_BYTE_OFFSET = 10;
        const Int32 HEADER_AI_T2_SERIAL_NUMBER_2ND_BYTE_OFFSET = 11;
        const Int32 HEADER_AI_T2_SERIAL_NUMBER_3RD_BYTE_OFFSET = 12;
        const Int32 HEADER_AI_T2_TANK_SIZE_1ST_BYTE_OFFSET = 13;
        const Int32 HEADER_AI_T2_TANK_SIZE_2ND_BYTE_OFFSET = 14;
        const Int32 HEADER_AI_T2_MAX_PRESSURE_1ST_BYTE_OFFSET = 15;
        const Int32 HEADER_AI_T2_MAX_PRESSURE_2ND_BYTE_OFFSET = 16;
        const Int32 HEADER_AI_T2_RESERVE_PRESSURE_1ST_BYTE_OFFSET = 17;
        const Int32 HEADER_AI_T2_RESERVE_PRESSURE_2ND_BYTE_OFFSET = 18;

        /// <summary>
        /// More opening record 5 offsets: the sample rate that times every later sample, a 4-byte
        /// time zone offset, a daylight-saving flag and a language byte.
        /// </summary>
        const UInt32 SAMPLE_RATE_OFFSET_1ST_BYTE = 23;
        const UInt32 SAMPLE_RATE_OFFSET_2ND_BYTE = 24;
        const UInt32 TIME_ZONE_OFFSET_BYTE_1 = 26;
        const UInt32 TIME_ZONE_OFFSET_BYTE_2 = 27;
        const UInt32 TIME_ZONE_OFFSET_BYTE_3 = 28;
        const UInt32 TIME_ZONE_OFFSET_BYTE_4 = 29;
        const UInt32 DAYLIGHT_SAVINGS = 30;
        const UInt32 HEADER_LANGUAGE = 31;
        /// <summary>
        /// Shared by opening record 6 and closing record 6. Both parsers read the same two
        /// big-endian 16-bit values from bytes 1 to 4.
        /// </summary>
        const UInt32 TOTAL_STACK_TIME_IN_SECONDS_OFFSET_BYTE_1 = 1;
        const UInt32 TOTAL_STACK_TIME_IN_SECONDS_OFFSET_BYTE_2 = 2;
        const UInt32 REMAINING_STACK_TIME_IN_SECONDS_OFFSET_BYTE_1 = 3;
        const UInt32 REMAINING_STACK_TIME_IN_SECONDS_OFFSET_BYTE_2 = 4;

        //LOG_RECORD_TYPE_FINAL_LOG_BYTE_1 && LOG_RECORD_TYPE_FINAL_LOG_BYTE_2 - Bytes 5-15 other 16 reserved
        const Int32 FINAL_LOG_RECORD_ID_1 = 0;
        const Int32 FINAL_LOG_RECORD_ID_2 = 1;
        /// <summary>
        /// Offsets inside the final block, counted from its 0xFF tag byte. The four serial bytes
        /// are combined with byte 5 as the most significant, which is the reverse of the byte order
        /// used in opening record 1.
        /// </summary>
        const Int32 FINAL_LOG_SERIAL_1 = 2;
        const Int32 FINAL_LOG_SERIAL_2 = 3;
        const Int32 FINAL_LOG_SERIAL_3 = 4;
        const Int32 FINAL_LOG_SERIAL_4 = 5;
        const Int32 FINAL_LOG_NEXT_EEPROM_ADDRESS_1 = 6;
        const Int32 FINAL_LOG_NEXT_EEPROM_ADDRESS_2 = 7;
        const Int32 FINAL_LOG_NEXT_EEPROM_ADDRESS_3 = 8;
        const Int32 FINAL_LOG_CHECKSUM = 9;
        const Int32 FINAL_LOG_SOFTWARE_VERSION = 10;
        const Int32 FINAL_LOG_COMPUTER_MODEL = 11;
        const Int32 FINAL_LOG_LOG_VERSION = 12;
        const Int32 FINAL_LOG_PRODUCT = 13;
        const Int32 FINAL_LOG_FEATURES_1 = 14;
        const Int32 FINAL_LOG_FEATURES_2 = 15;

        /// <summary>
        /// Format string for Byte.ToString: uppercase hexadecimal with no zero padding, so 0x0A
        /// becomes "A".
        /// </summary>
        const string HEXADECIMAL_FORMAT = "X";
        const UInt32 DIVE_NUMBER_VALID = 0xFF;
        const UInt32 SELECTIVE_LOG_DATA_LENGTH = 32;
        const UInt32 FINAL_RECORD_LENGTH = 128;
        const UInt32 INFO_EVENTS_LENGTH = 2560;

        const int RECORD_TIME_INCREMENT = 10; // 10s

        //Oxygen Sensor Masks
        const UInt32 O2_SENSOR_1_MASK = 0x01;
        const UInt32 O2_SENSOR_2_MASK = 0x02;
        const UInt32 O2_SENSOR_3_MASK = 0x04;
        const UInt32 PREDATOR_FRMT_6_SELECTIVE_BATTERYVOLTAGE_1ST_BYTE_OFFSET = 16;
        const UInt32 PREDATOR_FRMT_6_SELECTIVE_BATTERYVOLTAGE_2ND_BYTE_OFFSET = 17;
        const UInt32 PREDATOR_FRMT_6_CIRCUIT_MASK = 0x01;

        /// <summary>
        /// PNF record sizes
        /// </summary>
        const UInt32 PNF_RECORD_SIZE = 32;

        /// <summary>
        /// Parses the whole buffer into exactly one DiveLog and returns it in a one-element list.
        /// Records are read in buffer order and later records of the same type overwrite earlier
        /// values. A null MetaData throws ArgumentNullException, and metadata of any other runtime
        /// type throws ArgumentException. An empty buffer gives a log with default header and
        /// footer values and no records. A buffer that does not end on a whole record makes a
        /// parser index past its end and throw.
        /// </summary>
        public List<DiveLog> GetDiveLogs(RawDiveLog rawDiveLog)
        {
            IDiveLogMetaData metaData = rawDiveLog.MetaData;

            // This check comes before anything is parsed, so no work is done when metadata is
            // missing.
            if (metaData == null)
            {
                throw new ArgumentNullException("metaData");
            }

            // This is an exact type comparison, so a subclass of PNFv11MetaData is also rejected,
            // even though the later cast would accept it.
            if (metaData.GetType() != typeof(PNFv11MetaData))
            {
                throw new ArgumentException("PNFv11 parser expects a PNFv11Metadata, but was handed a " + metaData.GetType());
            }

            byte[] rawData = rawDiveLog.DiveLogBytes;

            // FinalLog starts with Product = -1, and that value stays in the result when no final
            // block is found. The header, footer and FinalLog are created up front so that opening
            // or closing records can write into them in any order.
            var diveLog = new DiveLog() { DiveLogHeader = new DiveLogHeader(), FinalLog = new FinalLog { Product = -1 }, DiveLogFooter = new DiveLogFooter() };
            var diveLogRecords = new List<DiveLogRecord>();
            // Counts only dive and freedive samples. It drives sample timing, so raw or skipped
            // records never shift the time axis.
            int diveSampleCount = 0;

            // Byte index of the current record's type byte. It advances by 32 per record, or by
            // 128 after a final block.
            UInt32 i = 0;
            while (i < rawData.Length)
            {
                // Only the first byte of each record decides how it is parsed; the parsers index
                // relative to i for everything else.
                switch ((UInt32)rawData[i])
                {
                    case LOG_RECORD_TYPE_OPENING_0:
                        diveLog = parseOpeningRecord0(rawData, i, diveLog);
                        break;
                    case LOG_RECORD_TYPE_OPENING_1:
                        diveLog = parseOpeningRecord1(rawData, i, diveLog);
                        break;
                    case LOG_RECORD_TYPE_OPENING_2:
                        diveLog = parseOpeningRecord2(rawData, i, diveLog);
                        break;
                    case LOG_RECORD_TYPE_OPENING_3:
                        diveLog = parseOpeningRecord3(rawData, i, diveLog);
                        break;
                    case LOG_RECORD_TYPE_OPENING_4:
                        diveLog = parseOpeningRecord4(rawData, i, diveLog);
                        break;
                    case LOG_RECORD_TYPE_OPENING_5:
                        diveLog = parseOpeningRecord5(rawData, i, diveLog);
                        break;
                    case LOG_RECORD_TYPE_OPENING_6:
                        diveLog = parseOpeningRecord6(rawData, i, diveLog);
                        break;
                    case LOG_RECORD_TYPE_DIVE_SAMPLE:
                        // Sample time is the number of samples already collected times the header
                        // sample rate. With 3 samples before this one and SampleRateMs = 10000,
                        // this sample gets time 30000. Unknown records added to the same list do
                        // not move the time forward. SampleRateMs comes from opening
                        // record 5, and AI_Mode and Oem come from opening record 4. A sample that
                        // appears before those records is parsed with whatever values the header
                        // held at that moment.
                        diveLogRecords.Add(parseDiveSample(rawData, i, diveSampleCount++ * diveLog.DiveLogHeader.SampleRateMs, diveLog.DiveLogHeader.AI_Mode, diveLog.DiveLogHeader.Oem));
                        break;
                    case LOG_RECORD_TYPE_FREEDIVE_SAMPLE:
                        // One 32-byte freedive record can carry up to four 8-byte samples. Their
                        // times continue from the current sample count, spaced one sample rate
                        // apart. The depth unit system is passed in as the temperature unit
                        // argument.
                        var recordsBefore = diveLogRecords.Count;
                        diveLogRecords.AddRange(
                                parseFreeDiveSample(
                                rawData,
                                i,
                                diveSampleCount * diveLog.DiveLogHeader.SampleRateMs,
                                diveLog.DiveLogHeader.SampleRateMs,
                                diveLog.DiveLogHeader.DepthUnitSystem));
                        // The count grows by the number of samples actually added, from 0 to 4,
                        // rather than by a fixed four. Example: count 5 and rate 1000 give times
                        // 5000 to 8000 for a full record, and the count becomes 9.
                        diveSampleCount += diveLogRecords.Count - recordsBefore;
                        break;
                    case LOG_RECORD_TYPE_CLOSING_0:
                        diveLog = parseClosingRecord0(rawData, i, diveLog);
                        break;
                    case LOG_RECORD_TYPE_CLOSING_1:
                        diveLog = parseClosingRecord1(rawData, i, diveLog);
                        break;
                    case LOG_RECORD_TYPE_CLOSING_2:
                        diveLog = parseClosingRecord2(rawData, i, diveLog);
                        break;
                    case LOG_RECORD_TYPE_CLOSING_3:
                        diveLog = parseClosingRecord3(rawData, i, diveLog);
                        break;
                    case LOG_RECORD_TYPE_CLOSING_4:
                        diveLog = parseClosingRecord4(rawData, i, diveLog);
                        break;
                    case LOG_RECORD_TYPE_CLOSING_5:
                        diveLog = parseClosingRecord5(rawData, i, diveLog);
                        break;
                    case LOG_RECORD_TYPE_CLOSING_6:
                        diveLog = parseClosingRecord6(rawData, i, diveLog);
                        break;
                    // A 0xFF type byte is only a final block when the next byte is 0xFD. Otherwise
                    // the break leaves the switch without adding a record, and the loop steps on
                    // by one 32-byte record.
                    case LOG_RECORD_TYPE_FINAL_LOG_BYTE_1:
                        if (rawData[i + 1] != LOG_RECORD_TYPE_FINAL_LOG_BYTE_2)
                            break;
                        // parseFinalLog replaces diveLog.FinalLog with a new object, so any
                        // SoftwareVersion or LogVersion copied from opening records before this
                        // point is discarded.
                        diveLog = parseFinalLog(rawData, i, diveLog);

                        // Together with the continue below, this steps over the whole 128-byte
                        // block in one move and skips the usual 32-byte advance. The next record
                        // therefore starts at i + 128, not i + 160.
                        i += FINAL_RECORD_LENGTH;

                        //all these types are not valid for this parser so create a dummy record
                        continue;
                    // These named types are listed only for readability; they share the default
                    // branch, so each produces a DiveLogRecord whose only content is the 32 raw
                    // bytes.
                    case LOG_RECORD_TYPE_INFO_EVENT:
                    case LOG_RECORD_TYPE_DIVECAN_EVENT:
                    case LOG_RECORD_TYPE_BUTTON_PUSH:
                    case LOG_RECORD_TYPE_OPENING_0_VALIDITY_MAP:
                    case LOG_RECORD_TYPE_OPENING_7_VALIDITY_MAP:
                    case LOG_RECORD_TYPE_DIVE_SAMPLE_VALIDITY_MAP:
                    default:
                        // Event, button, validity-map and any unrecognised types are kept as raw
                        // 32-byte records.
                        diveLogRecords.Add(parseUnknownRecord(rawData, i, PNF_RECORD_SIZE));
                        break;
                    // A type byte of zero is skipped: no record is added and the sample count is
                    // unchanged.
                    case 0x00:
                        break;
                }
                // Every branch except the final block ends here, so each record, including skipped
                // or unparsed ones, takes exactly PNF_RECORD_SIZE bytes.
                i += PNF_RECORD_SIZE;
            } // while
            // The list is attached only after the loop, so it holds samples and raw records in
            // buffer order.
            diveLog.DiveLogRecords = diveLogRecords;

            // Metadata is applied after all records are parsed, so its values win over anything
            // read from opening records, such as the dive number.
            diveLog = applyMetaData(diveLog, (PNFv11MetaData)metaData);

            return new List<DiveLog>() { diveLog };
        }

        /// <summary>
        /// Overwrites the parsed dive number with the metadata value in every case. When the
        /// metadata carries a nonzero start time, it moves the header timestamp there and shifts
        /// the footer by the same amount, so the dive keeps its parsed length. DbVersion is copied
        /// only in that nonzero case; with a zero start time the method returns early and both
        /// timestamps stay as parsed.
        /// </summary>
        private DiveLog applyMetaData(DiveLog diveLog, PNFv11MetaData metaData)
        {
            diveLog.DiveLogHeader.DiveNumber = (int)metaData.DiveNumber;

            // The duration is taken from the parsed timestamps before either is changed. Example:
            // header 1000 and footer 4600 give 3600. With a metadata start time of 2000, the
            // footer becomes 5600.
            uint defaultDiveDurationSeconds = diveLog.DiveLogFooter.Timestamp - diveLog.DiveLogHeader.Timestamp;

            //we can't change anything if we don't have a start time stamp;
            if (metaData.DiveStartTime == 0)
                return diveLog;
            else
            {
                // Header timestamp first, because the footer on the next line is computed from the
                // new header value.
                diveLog.DiveLogHeader.Timestamp = metaData.DiveStartTime;
                diveLog.DiveLogFooter.Timestamp = diveLog.DiveLogHeader.Timestamp + defaultDiveDurationSeconds;
            }

            // Reached only when a start time was supplied, because the zero case returned above.
            diveLog.DbVersion = metaData.DbVersion;

            return diveLog;
        }

        /// <summary>
        /// Fills the first part of the header: dive number, gradient factors, surface time, unit
        /// system, battery, CNS, start timestamp, sensor status, setpoints, firmware and the first
        /// gas mixes. The header object is changed in place, so the reassignment at the end does
        /// not replace anything.
        /// </summary>
        private DiveLog parseOpeningRecord0(byte[] logData, UInt32 offset, DiveLog diveLog)
        {
            var header = diveLog.DiveLogHeader;

            // Big-endian 16-bit value. Bytes 0x01 and 0x2C give 300. applyMetaData later replaces
            // this number with the metadata dive number.
            header.DiveNumber = Convert.ToInt32(logData[offset + HEADER_DIVE_NUMBER_OFFSET_1ST_BYTE] << 8 | logData[offset + HEADER_DIVE_NUMBER_OFFSET_2ND_BYTE]);
            header.GradientFactorLow = logData[offset + HEADER_GRADIENT_FACTOR_LOW_OFFSET];
            header.GradientFactorHigh = logData[offset + HEADER_GRADIENT_FACTOR_HIGH_OFFSET];
            header.SurfaceTime = Convert.ToInt32(logData[offset + HEADER_SURFACE_TIME_OFFSET_1ST_BYTE] << 8 | logData[offset + HEADER_SURFACE_TIME_OFFSET_2ND_BYTE]);
            // DepthUnitSystem is read again by opening record 4 when it derives
            // DiveSampleUnitSystem, and GetDiveLogs passes it to freedive samples.
            header.DepthUnitSystem = logData[offset + HEADER_UNIT_SYSTEM_OFFSET];
            // One byte in tenths: 37 gives 3.7. Opening record 4 stores a finer 16-bit voltage in
            // a separate field.
            header.InternalBatteryVoltage = logData[offset + HEADER_INTERNAL_BATTERY_VOLTAGE_OFFSET] * 0.1f;
            header.CnsPercent = Convert.ToInt32(logData[offset + HEADER_CNS_PERCENT_OFFSET_1ST_BYTE] << 8 | logData[offset + HEADER_CNS_PERCENT_OFFSET_2ND_BYTE]);
            // Four big-endian bytes combined as an unsigned 32-bit value. applyMetaData uses this
            // value, together with the footer timestamp, to work out the dive duration.
            header.Timestamp = ((UInt32)logData[offset + HEADER_TIME_STAMP_OFFSET_1ST_BYTE] << 24 |
                (UInt32)logData[offset + HEADER_TIME_STAMP_OFFSET_2ND_BYTE] << 16 |
                (UInt32)logData[offset + HEADER_TIME_STAMP_OFFSET_3RD_BYTE] << 8 |
                logData[offset + HEADER_TIME_STAMP_OFFSET_4TH_BYTE]);
            // One status byte holds three sensors: bit 0, bit 1 and bit 2. A byte of 0x05 marks
            // sensors 1 and 3.
            header.O2Sensor1Status = Convert.ToBoolean(logData[offset + HEADER_O2_SENSOR_STATUS_OFFSET] & O2_SENSOR_1_MASK);
            header.O2Sensor2Status = Convert.ToBoolean(logData[offset + HEADER_O2_SENSOR_STATUS_OFFSET] & O2_SENSOR_2_MASK);
            header.O2Sensor3Status = Convert.ToBoolean(logData[offset + HEADER_O2_SENSOR_STATUS_OFFSET] & O2_SENSOR_3_MASK);
            // Setpoint bytes are in hundredths, so 130 gives 1.3.
            header.LowPPO2Setpoint = logData[offset + HEADER_LOW_PPO2_SET_POINT_OFFSET] / 100.0;
            header.HighPPO2Setpoint = logData[offset + HEADER_HIGH_PPO2_SET_POINT_OFFSET] / 100.0;
            header.FirmwareVersion = logData[offset + HEADER_FIRMWARE_VERSION_OFFSET];
            // Copied into FinalLog so a log without a final block still reports a software
            // version. A final block parsed later replaces this value.
            diveLog.FinalLog.SoftwareVersion = (Int32)header.FirmwareVersion;
            header.OcGas0O2Percent = logData[offset + HEADER_OC_GAS_0_O2PERCENT_OFFSET];
            header.OcGas1O2Percent = logData[offset + HEADER_OC_GAS_1_O2PERCENT_OFFSET];
            header.OcGas2O2Percent = logData[offset + HEADER_OC_GAS_2_O2PERCENT_OFFSET];
            header.OcGas3O2Percent = logData[offset + HEADER_OC_GAS_3_O2PERCENT_OFFSET];
            header.OcGas4O2Percent = logData[offset + HEADER_OC_GAS_4_O2PERCENT_OFFSET];
            header.CcGas0O2Percent = logData[offset + HEADER_CC_GAS_0_O2PERCENT_OFFSET];
            header.CcGas1O2Percent = logData[offset + HEADER_CC_GAS_1_O2PERCENT_OFFSET];
            header.CcGas2O2Percent = logData[offset + HEADER_CC_GAS_2_O2PERCENT_OFFSET];
            header.CcGas3O2Percent = logData[offset + HEADER_CC_GAS_3_O2PERCENT_OFFSET];
            header.CcGas4O2Percent = logData[offset + HEADER_CC_GAS_4_O2PERCENT_OFFSET];
            header.OcGas0HePercent = logData[offset + HEADER_OC_GAS_0_HEPERCENT_OFFSET];
            header.OcGas1HePercent = logData[offset + HEADER_OC_GAS_1_HEPERCENT_OFFSET];
            diveLog.DiveLogHeader = header;
            return diveLog;
        }

        /// <summary>
        /// Reads the rest of the gas helium percentages, the switch settings, surface pressure, the
        /// computer serial number and the auto-increment value. Each value comes from a fixed
        /// offset in the 32-byte record and is stored straight into the header.
        /// </summary>
        private DiveLog parseOpeningRecord1(byte[] logData, UInt32 offset, DiveLog diveLog)
        {
            // LOG_RECORD_TYPE_OPENING_1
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
            // Casting the offset to int keeps the index an int; it reads the same byte as the
            // uncast form used on the other lines.
            diveLog.DiveLogHeader.SwitchDownDepth = logData[(int)offset + HEADER_SWITCH_DOWN_DEPTH_OFFSET];
            diveLog.DiveLogHeader.O2SensorMode = logData[(int)offset + HEADER_O2_SENSOR_MODE_OFFSET];
            // Big-endian 16-bit: 0x03 and 0xF5 give 1013.
            diveLog.DiveLogHeader.SurfacePressure = Convert.ToInt32(logData[offset + HEADER_SURFACE_PRESSURE_1ST_BYTE_OFFSET] << 8 | logData[offset + HEADER_SURFACE_PRESSURE_2ND_BYTE_OFFSET]);
            // Serial number with byte 18 as the most significant byte. The final block stores the
            // same kind of number in the reverse byte order.
            diveLog.DiveLogHeader.ComputerSerialNumber = (UInt32)(logData[offset + HEADER_SERIAL_NUMBER_1ST_BYTE_OFFSET] << 24 | logData[offset + HEADER_SERIAL_NUMBER_2ND_BYTE_OFFSET] << 16 | logData[offset + HEADER_SERIAL_NUMBER_3RD_BYTE_OFFSET] << 8 | logData[offset + HEADER_SERIAL_NUMBER_4TH_BYTE_OFFSET]);
            diveLog.DiveLogHeader.DiveAutoIncValue = Convert.ToInt32(logData[offset + DIVE_AUTO_INC_VALUE_1ST_BYTE_OFFSET] << 8 | logData[offset + DIVE_AUTO_INC_VALUE_2ND_BYTE_OFFSET]);
            return diveLog;
        }

        /// <summary>
        /// Decodes the two error flag words and two acknowledgement words, then product version and
        /// decompression settings. Each list is created anew here, so a repeated opening record 2
        /// replaces the lists instead of adding to them.
        /// </summary>
        private DiveLog parseOpeningRecord2(byte[] logData, UInt32 offset, DiveLog diveLog)
        {
            diveLog.DiveLogHeader.ErrorFlags0 = new List<bool>();
            // The four bytes of each word are decoded one by one by DiveLogUtil.getErrorCodes, and
            // the results are appended in byte order from 1st to 4th. Reordering these calls
            // changes which list position each bit ends up in.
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
            diveLog.DiveLogHeader.ProductVersion = logData[offset + PRODUCT_VERSION_OFFSET];
            diveLog.DiveLogHeader.DecoModel = logData[offset + HEADER_DECO_MODEL];
            diveLog.DiveLogHeader.VpmbConservatism = logData[offset + HEADER_VPMB_CONSERVATISM];
            // Any nonzero byte counts as true, not just 1.
            diveLog.DiveLogHeader.SolenoidDepthCompensation = logData[offset + HEADER_SOLENOID_DEPTH_COMPENSATION] != 0;
            // PPO2 limits are stored in hundredths: 160 gives 1.6.
            diveLog.DiveLogHeader.OcMinimumPPO2 = logData[offset + HEADER_OCSC_MINIMUM_PPO2] / 100.0;
            diveLog.DiveLogHeader.OcMaximumPPO2 = logData[offset + HEADER_OCSC_MAXIMUM_PPO2] / 100.0;
            diveLog.DiveLogHeader.OcDecoPPO2 = logData[offset + HEADER_OCSC_DECO_PPO2] / 100.0;
            diveLog.DiveLogHeader.CcMinimumPPO2 = logData[offset + HEADER_CC_MINIMUM_PPO2] / 100.0;
            diveLog.DiveLogHeader.CcMaximumPPO2 = logData[offset + HEADER_CC_MAXIMUM_PPO2] / 100.0;
            diveLog.DiveLogHeader.SensorDisplay = logData[offset + HEADER_SENSOR_DISPLAY];
            diveLog.DiveLogHeader.DecoViolatedDisplayed = logData[offset + HEADER_DECO_VIOLATED_MESSAGE] != 0;
            diveLog.DiveLogHeader.LastStopDepth = logData[offset + HEADER_LAST_STOP_DEPTH];
            // End dive delay is a big-endian 16-bit value taken from bytes 29 and 30.
            diveLog.DiveLogHeader.EndDiveDelay = Convert.ToInt32(logData[offset + HEADER_END_DIVE_DELAY_1ST_BYTE_OFFSET] << 8 | logData[offset + HEADER_END_DIVE_DELAY_2ND_BYTE_OFFSET]);
            diveLog.DiveLogHeader.ClockFormat = logData[(int)offset + HEADER_CLOCK_FORMAT];
            return diveLog;
        }

        /// <summary>
        /// Reads display settings, salinity, sensor calibration and the CO2 and temperature monitor
        /// values. Each value goes straight into the header from a fixed offset.
        /// </summary>
        private DiveLog parseOpeningRecord3(byte[] logData, UInt32 offset, DiveLog diveLog)
        {
            diveLog.DiveLogHeader.TitleColor = logData[offset + HEADER_TITLE_COLOUR];
            diveLog.DiveLogHeader.ShowOCOnlyPPO2 = logData[offset + HEADER_SHOW_PPO2_IN_OC_MODE] != 0;
            diveLog.DiveLogHeader.Salinity = Convert.ToInt32(logData[offset + HEADER_SALINITY_1ST_BYTE_OFFSET] << 8 | logData[offset + HEADER_SALINITY_2ND_BYTE_OFFSET]);
            diveLog.DiveLogHeader.Gfs = logData[offset + HEADER_GFS_VALUE];
            // Calibration status uses the same bit layout as the sensor status byte: bit 0 for
            // sensor 1, bit 1 for sensor 2 and bit 2 for sensor 3.
            diveLog.DiveLogHeader.Sensor1Calibrated = Convert.ToBoolean((logData[offset + HEADER_CALIBRATION_STATUS] & (UInt32)1));
            diveLog.DiveLogHeader.Sensor2Calibrated = Convert.ToBoolean((logData[offset + HEADER_CALIBRATION_STATUS] & (UInt32)2));
            diveLog.DiveLogHeader.Sensor3Calibrated = Convert.ToBoolean((logData[offset + HEADER_CALIBRATION_STATUS] & (UInt32)4));
            // Each calibration value is a big-endian 16-bit number; bytes 0x00 and 0xC8 give 200.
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
            // Six big-endian 16-bit minute counts stored in consecutive byte pairs from offset 20
            // to 31.
            diveLog.DiveLogHeader.Co2TempCurrentRct = Convert.ToInt32(logData[offset + HEADER_CURRENT_RCT_IN_MINUTES_1ST_BYTE_OFFSET] << 8 | logData[offset + HEADER_CURRENT_RCT_IN_MINUTES_2ND_BYTE_OFFSET]);
            diveLog.DiveLogHeader.Co2TempCurrentRst = Convert.ToInt32(logData[offset + HEADER_CURRENT_RST_IN_MINUTES_1ST_BYTE_OFFSET] << 8 | logData[offset + HEADER_CURRENT_RST_IN_MINUTES_2ND_BYTE_OFFSET]);
            diveLog.DiveLogHeader.Co2TempMinimumRct = Convert.ToInt32(logData[offset + HEADER_MINIMUM_RCT_IN_MINUTES_1ST_BYTE_OFFSET] << 8 | logData[offset + HEADER_MINIMUM_RCT_IN_MINUTES_2ND_BYTE_OFFSET]);
            diveLog.DiveLogHeader.Co2TempMinimumRctDiveMinutes = Convert.ToInt32(logData[offset + HEADER_DIVE_TIME_RCT_IN_MINUTES_1ST_BYTE_OFFSET] << 8 | logData[offset + HEADER_DIVE_TIME_RCT_IN_MINUTES_2ND_BYTE_OFFSET]);
            diveLog.DiveLogHeader.Co2TempMinimumRst = Convert.ToInt32(logData[offset + HEADER_MINIMUM_RST_IN_MINUTES_1ST_BYTE_OFFSET] << 8 | logData[offset + HEADER_MINIMUM_RST_IN_MINUTES_2ND_BYTE_OFFSET]);
            diveLog.DiveLogHeader.Co2TempMinimumRstDiveMinutes = Convert.ToInt32(logData[offset + HEADER_DIVE_TIME_RST_IN_MINUTES_1ST_BYTE_OFFSET] << 8 | logData[offset + HEADER_DIVE_TIME_RST_IN_MINUTES_2ND_BYTE_OFFSET]);
            return diveLog;
        }

        /// <summary>
        /// Reads mode, battery details, log version, gas state, temperature units, a third set of
        /// error words and the AI settings, then derives the unit system used for samples. AI_Mode
        /// and Oem read here change how later dive samples decode their tank bytes.
        /// </summary>
        private DiveLog parseOpeningRecord4(byte[] logData, UInt32 offset, DiveLog diveLog)
        {
            // Mode feeds the DiveSampleUnitSystem choice at the end of this method.
            diveLog.DiveLogHeader.Mode = logData[offset + HEADER_O2_DECOMPRESSION_MODE];
            diveLog.DiveLogHeader.Co2TempGender = logData[offset + HEADER_REVO_CO2_TEMP_GENDER];
            diveLog.DiveLogHeader.Co2TempWeight = Convert.ToInt32(logData[offset + HEADER_CO2_TEMP_WEIGHT_1ST_BYTE_OFFSET] << 8 | logData[offset + HEADER_CO2_TEMP_WEIGHT_2ND_BYTE_OFFSET]);
            // 16-bit voltage in hundredths, rounded to two places: bytes 0x01 and 0x72 give 370,
            // which becomes 3.70.
            diveLog.DiveLogHeader.InternalBatteryVoltage_d100 = UnitFormatter.Round2DecimalPlaces((logData[offset + HEADER_BATTERY_VOLTAGE_1ST_BYTE_OFFSET] << 8 | logData[offset + HEADER_BATTERY_VOLTAGE_2ND_BYTE_OFFSET]) * 0.01f);
            diveLog.DiveLogHeader.BatteryGuageAvailable = logData[offset + HEADER_BATTERY_GUAGE_AVAILABLE] != 0;
            diveLog.DiveLogHeader.BatteryPercentage = logData[offset + HEADER_BATTERY_PERCENTAGE];
            diveLog.DiveLogHeader.BatteryType = logData[(int)offset + HEADER_BATTERY_TYPE];
            diveLog.DiveLogHeader.BatterySetting = logData[(int)offset + HEADER_BATTERY_TYPE_SETTING];
            diveLog.DiveLogHeader.BatteryWarningLevel = Convert.ToInt32(logData[offset + HEADER_BATTERY_WARNING_LEVEL_1ST_BYTE_OFFSET] << 8 | logData[offset + HEADER_BATTERY_WARNING_LEVEL_2ND_BYTE_OFFSET]);
            diveLog.DiveLogHeader.BatteryCriticalLevel = Convert.ToInt32(logData[offset + HEADER_BATTERY_CRITICAL_LEVEL_1ST_BYTE_OFFSET] << 8 | logData[offset + HEADER_BATTERY_CRITICAL_LEVEL_2ND_BYTE_OFFSET]);
            diveLog.DiveLogHeader.HSI_Trim_Location = logData[offset + HEADER_HSI_TRIM_LOCATION_SETTING];
            diveLog.DiveLogHeader.LogVersion = logData[offset + HEADER_LOG_VERSION];
            // Copied into FinalLog in the same way as the firmware version. A final block replaces
            // the whole FinalLog, including this value.
            diveLog.FinalLog.LogVersion = diveLog.DiveLogHeader.LogVersion;
            diveLog.DiveLogHeader.GasState = Convert.ToInt32(logData[offset + HEADER_GAS_STATE_1ST_BYTE_OFFSET] << 8 | logData[offset + HEADER_GAS_STATE_2ND_BYTE_OFFSET]);
            diveLog.DiveLogHeader.TempUnitSystem = logData[offset + HEADER_CURRENT_TEMPERATURE_UNITS];
            // Built in the same way as the error lists in opening record 2: four bytes decoded in
            // order and appended to a fresh list.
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
            // GetDiveLogs reads AI_Mode and Oem from the header at every dive sample. Samples
            // recorded before this record use the header's earlier values.
            diveLog.DiveLogHeader.AI_Mode = logData[offset + HEADER_AI_MODE];
            diveLog.DiveLogHeader.GTR_Mode = logData[offset + HEADER_GTR_MODE];
            diveLog.DiveLogHeader.AI_Unit = logData[offset + HEADER_AI_UNIT];
            diveLog.DiveLogHeader.Oem = logData[offset + HEADER_OEM];

            // v11 makes it possible that the dive uses a AI-mode_index with a different AI-unit_index, such usage is weird,
            // for example using a Metric data with a PSI switch.
            diveLog.DiveLogHeader.DiveSampleUnitSystem = diveLog.DiveLogHeader.Mode == 7 ? 2 : diveLog.DiveLogHeader.DepthUnitSystem;
            return diveLog;
        }

        /// <summary>
        /// Reads the two tanks' settings, then the sample rate, time zone, daylight-saving flag and
        /// language.
        /// </summary>
        private DiveLog parseOpeningRecord5(byte[] logData, UInt32 offset, DiveLog diveLog)
        {
            // Three bytes, each written as unpadded hex and joined. Bytes 0x01, 0x0A and 0xFF give
            // "1AFF", so the string length depends on the byte values.
            diveLog.DiveLogHeader.AI_T1_SerialNumber = logData[offset + HEADER_AI_T1_SERIAL_NUMBER_1ST_BYTE_OFFSET].ToString(HEXADECIMAL_FORMAT) +
                logData[offset + HEADER_AI_T1_SERIAL_NUMBER_2ND_BYTE_OFFSET].ToString(HEXADECIMAL_FORMAT) +
                logData[offset + HEADER_AI_T1_SERIAL_NUMBER_3RD_BYTE_OFFSET].ToString(HEXADECIMAL_FORMAT);
            // Tank size and the two pressures are big-endian 16-bit values.
            diveLog.DiveLogHeader.AI_T1_TankSize = Convert.ToInt32(logData[offset + HEADER_AI_T1_TANK_SIZE_1ST_BYTE_OFFSET] << 8 | logData[offset + HEADER_AI_T1_TANK_SIZE_2ND_BYTE_OFFSET]);
            diveLog.DiveLogHeader.AI_T1_MaxPressure = Convert.ToInt32(logData[offset + HEADER_AI_T1_MAX_PRESSURE_1ST_BYTE_OFFSET] << 8 | logData[offset + HEADER_AI_T1_MAX_PRESSURE_2ND_BYTE_OFFSET]);
            diveLog.DiveLogHeader.AI_T1_ReservePressure = Convert.ToInt32(logData[offset + HEADER_AI_T1_RESERVE_PRESSURE_1ST_BYTE_OFFSET] << 8 | logData[offset + HEADER_AI_T1_RESERVE_PRESSURE_2ND_BYTE_OFFSET]);
            diveLog.DiveLogHeader.AI_T2_SerialNumber = logData[offset + HEADER_AI_T2_SERIAL_NUMBER_1ST_BYTE_OFFSET].ToString(HEXADECIMAL_FORMAT) +
                logData[offset + HEADER_AI_T2_SERIAL_NUMBER_2ND_BYTE_OFFSET].ToString(HEXADECIMAL_FORMAT) +
                logData[offset + HEADER_AI_T2_SERIAL_NUMBER_3RD_BYTE_OFFSET].ToString(HEXADECIMAL_FORMAT);
            diveLog.DiveLogHeader.AI_T2_TankSize = Convert.ToInt32(logData[offset + HEADER_AI_T2_TANK_SIZE_1ST_BYTE_OFFSET] << 8 | logData[offset + HEADER_AI_T2_TANK_SIZE_2ND_BYTE_OFFSET]);
            diveLog.DiveLogHeader.AI_T2_MaxPressure = Convert.ToInt32(logData[offset + HEADER_AI_T2_MAX_PRESSURE_1ST_BYTE_OFFSET] << 8 | logData[offset + HEADER_AI_T2_MAX_PRESSURE_2ND_BYTE_OFFSET]);
            diveLog.DiveLogHeader.AI_T2_ReservePressure = Convert.ToInt32(logData[offset + HEADER_AI_T2_RESERVE_PRESSURE_1ST_BYTE_OFFSET] << 8 | logData[offset + HEADER_AI_T2_RESERVE_PRESSURE_2ND_BYTE_OFFSET]);
            // SampleRateMs is the time step that GetDiveLogs multiplies by the sample count.
            // Samples read before this record see the header's earlier value.
            diveLog.DiveLogHeader.SampleRateMs = Convert.ToInt32(logData[offset + SAMPLE_RATE_OFFSET_1ST_BYTE] << 8 | logData[offset + SAMPLE_RATE_OFFSET_2ND_BYTE]);
            // Bytes are promoted to int before shifting, so the result is a signed 32-bit value.
            // Bytes FF FF FF C4 give -60.
            diveLog.DiveLogHeader.TimeZoneOffsetInMinutes = logData[offset + TIME_ZONE_OFFSET_BYTE_1] << 24 | logData[offset + TIME_ZONE_OFFSET_BYTE_2] << 16 | logData[offset + TIME_ZONE_OFFSET_BYTE_3] << 8 | logData[offset + TIME_ZONE_OFFSET_BYTE_4];
            // Any nonzero byte sets daylight saving.
            diveLog.DiveLogHeader.DayLightSavings = logData[offset + DAYLIGHT_SAVINGS] > 0;
            diveLog.DiveLogHeader.Language = logData[offset + HEADER_LANGUAGE];
            return diveLog;
        }

        /// <summary>
        /// Reads two big-endian 16-bit second counts from bytes 1 to 4 into the header.
        /// </summary>
        private DiveLog parseOpeningRecord6(byte[] logData, UInt32 offset, DiveLog diveLog)
        {
            diveLog.DiveLogHeader.TotalStackTimeInSeconds = Convert.ToInt32(logData[offset + TOTAL_STACK_TIME_IN_SECONDS_OFFSET_BYTE_1] << 8 | logData[offset + TOTAL_STACK_TIME_IN_SECONDS_OFFSET_BYTE_2]);
            diveLog.DiveLogHeader.RemainingStackTimeInSeconds = Convert.ToInt32(logData[offset + REMAINING_STACK_TIME_IN_SECONDS_OFFSET_BYTE_1] << 8 | logData[offset + REMAINING_STACK_TIME_IN_SECONDS_OFFSET_BYTE_2]);
            return diveLog;
        }

        /// <summary>
        /// Decodes one 32-byte dive sample into a record at the given time. headerAiMode and
        /// headerOem pick which of two layouts the tank bytes use: one fills HpDilPressure and
        /// HpO2Pressure, and the other fills gas-time, tank, battery and SAC fields. Fields of the
        /// unused layout keep their defaults.
        /// </summary>
        private DiveLogRecord parseDiveSample(byte[] logData, UInt32 offset, int time, int headerAiMode, int headerOem)
        {
            var result = new DiveLogRecord();
            result.Time = time;
            // Stores the constant 0 for every sample; nothing is read from the record for this
            // field.
            result.DiveSampleIdentifier = (int)DIVE_SAMPLE_IDENTIFIER_OFFSET;
            // Depth is 16-bit big-endian in tenths: bytes 0x01 and 0x2C give 300, which becomes
            // 30.0.
            result.Depth = Convert.ToInt32(logData[offset + DEPTH_1ST_BYTE_OFFSET] << 8 | logData[offset + DEPTH_2ND_BYTE_OFFSET]) * 0.1f;
            result.NextStopDepth = Convert.ToInt32(logData[offset + NEXTSTOPDEPTH_1ST_BYTE_OFFSET] << 8 | logData[offset + NEXTSTOPDEPTH_2ND_BYTE_OFFSET]);
            result.TimeToSurface = Convert.ToInt32(logData[offset + TIMETOSURFACE_1ST_BYTE_OFFSET] << 8 | logData[offset + TIMETOSURFACE_2ND_BYTE_OFFSET]);
            // Average PPO2 byte in hundredths: 98 gives 0.98.
            result.AveragePPO2 = logData[offset + AVERAGEPPO2_OFFSET] * 0.01f;
            result.CurrentGasO2Percent = logData[offset + CURRENTGASO2PERCENT_OFFSET];
            result.CurrentGasHePercent = logData[offset + CURRENTGASHEPERCENT_OFFSET];
            // The gas byte packs several fields: bit 0 gas switch, bit 1 external PPO2, bit 2
            // setpoint type, bit 3 circuit switch type, bit 4 circuit mode, and bits 6 and 7 the
            // solenoid count. 0xC9 gives gas switch true, external 0, setpoint 0, circuit switch
            // 1, circuit mode 0 and count 3.
            result.GasSwitchNeeded = Convert.ToBoolean((logData[offset + GAS_OFFSET] & GASSWITCH_MASK));
            result.ExternalPPO2 = (int)((logData[offset + GAS_OFFSET] >> 1) & EXTERNALPPO2_MASK);
            result.SetPointType = (int)((logData[offset + GAS_OFFSET] >> 2) & SETPOINTTYPE_MASK);
            // The two-bit mask after a 6-bit shift gives a count from 0 to 3.
            result.SolenoidFiredCount = (int)((logData[offset + GAS_OFFSET] >> 6) & SOLENOIDFIREDCOUNT_MASK);
            result.WaterTemperature = logData[offset + WATERTEMPERATURE_OFFSET];
            result.CircuitSwitchType = Convert.ToInt32((logData[offset + GAS_OFFSET] >> 3) & CIRCUIT_MASK);
            result.CircuitSwitchType = (int)((logData[offset + GAS_OFFSET] >> 3) & CIRCUIT_MASK);
            result.CircuitMode = (int)((logData[offset + GAS_OFFSET] >> 4) & CIRCUIT_MASK);
            result.Sensor1Millivolts = logData[offset + SENSOR1MILLIVOLTS_OFFSET];
            result.Sensor2Millivolts = logData[offset + SENSOR2MILLIVOLTS_OFFSET];
            result.Sensor3Millivolts = logData[offset + SENSOR3MILLIVOLTS_OFFSET];

            // Byte 10 has two meanings. With no next stop depth it is the no-deco limit, otherwise
            // it is the next stop time, and the other field keeps its default.
            if (result.NextStopDepth == 0)
            {
                result.CurrentNoDecoLimit = logData[offset + CURRENTNODECOLIMIT_OFFSET];
            }
            else
            {
                result.NextStopTime = logData[offset + CURRENTNODECOLIMIT_OFFSET];
            }
            result.BatteryPercentRemaining = Convert.ToInt32(logData[offset + BATTERY_PERCENT_REMAINING_OFFSET]);

            // For the combination AI mode 0 and Oem 13, bytes 20-21 and 28-29 are read as two
            // plain 16-bit pressures, and the gas-time, tank and SAC decoding is skipped.
            if (headerAiMode == 0 && headerOem == 13)
            {
                result.HpDilPressure = Convert.ToInt32(logData[offset + WAI_SENSOR_1_1ST_BYTE_OFFSET] << 8 | logData[offset + WAI_SENSOR_1_2ND_BYTE_OFFSET]);
                result.HpO2Pressure = Convert.ToInt32(logData[offset + WAI_SENSOR_0_1ST_BYTE_OFFSET] << 8 | logData[offset + WAI_SENSOR_0_2ND_BYTE_OFFSET]);
            }
            else
            {

                // Byte 22 is stored raw and also decoded by DiveLogUtil.ParseGasTimeMessage.
                Int32 gasTimeMessage = Convert.ToInt32(logData[offset + WAI_GAS_TIME_REMAIN_SENSOR_OFFSET]);
                result.gasTimeData = DiveLogUtil.ParseGasTimeMessage(gasTimeMessage);
                result.WAISensorGasTimeRemaining = gasTimeMessage;

                Int32 sensor0 = Convert.ToInt32(logData[offset + WAI_SENSOR_0_1ST_BYTE_OFFSET] << 8 | logData[offset + WAI_SENSOR_0_2ND_BYTE_OFFSET]);
                result.sensor0_data = DiveLogUtil.ParseTankMessage(sensor0);
                // The battery value keeps the top four bits in place, unshifted, and the pressure
                // is the low 12 bits doubled. 0x3064 gives battery 0x3000, which is 12288, and
                // pressure 100 × 2 = 200.
                result.WAISensor0Battery = sensor0 & 0xF000;
                result.WAISensor0Pressure = (sensor0 & 0xFFF) * 2;

                Int32 sensor1 = Convert.ToInt32(logData[offset + WAI_SENSOR_1_1ST_BYTE_OFFSET] << 8 | logData[offset + WAI_SENSOR_1_2ND_BYTE_OFFSET]);
                result.sensor1_data = DiveLogUtil.ParseTankMessage(sensor1);
                result.WAISensor1Battery = sensor1 & 0xF000;
                result.WAISensor1Pressure = (sensor1 & 0xFFF) * 2;

                // The 16-bit value at bytes 30 and 31 is decoded by ParseSacMessage, and is also
                // stored as a number in hundredths: 1234 becomes 12.34.
                Int32 sacMessage = Convert.ToInt32(logData[offset + RESPIRATORY_MINUTE_VOLUME_1ST_BYTE_OFFSET] << 8 | logData[offset + RESPIRATORY_MINUTE_VOLUME_2ND_BYTE_OFFSET]);
                result.sac_data = DiveLogUtil.ParseSacMessage(sacMessage);
                result.SAC = (sacMessage * 0.01f);
            }

            // These four bytes are stored raw, with no scaling.
            result.CurrentPPO2SetPoint = logData[offset + CURRENTPPO2SETPOINT_OFFSET];
            result.CentralNervousSystemPercentage = logData[offset + CENTRALNERVOUSSYSTEMPERCENTAGE_OFFSET];
            result.DecoCeiling = logData[offset + DECOCEILING_OFFSET];
            result.Gf99 = logData[offset + GF99_OFFSET];

            // Big-endian 16-bit from bytes 26 and 27.
            result.AtPlusFive = Convert.ToInt32(logData[offset + ATPLUSFIVE_1ST_BYTE_OFFSET] << 8 | logData[offset + ATPLUSFIVE_2ND_BYTE_OFFSET]);
            // Battery voltage in hundredths from bytes 17 (high) and 18 (low): 0x01 and 0x86 give
            // 390, which becomes 3.9.
            result.BatteryVoltage = ((logData[offset + BATTERYVOLTAGE_OFFSET_MSB] << 8 | logData[offset + BATTERYVOLTAGE_OFFSET_LSB])) / 100.0f;
            return result;
        }

        /// <summary>
        /// Splits one 32-byte freedive record into up to four 8-byte samples. Each sample starts
        /// with its own 0x02 type byte, and the loop stops at the first slot that lacks it. Times
        /// step by sampleRate from startingTime, so slot i gets startingTime + i × sampleRate. The
        /// method only reads within the 32 bytes at startingOffset.
        /// </summary>
        private IEnumerable<DiveLogRecord> parseFreeDiveSample(byte[] logData, UInt32 startingOffset, int startingTime, int sampleRate, int headingTemperatureUnit)
        {
            var records = new List<DiveLogRecord>();
            UInt32 sampleLength = 8;
            var offset = startingOffset;

            for (var i = 0; i < 4; i++)
            {
                // Slot 0 always passes because GetDiveLogs only calls this method for 0x02
                // records. A later slot without the tag ends the record early, and the slots after
                // it are not read.
                if (logData[offset] != LOG_RECORD_TYPE_FREEDIVE_SAMPLE)
                    break;

                var result = new DiveLogRecord();
                result.Time = startingTime + (i * sampleRate);
                // Freedive depth is stored as the raw 16-bit integer, unscaled, unlike the dive
                // sample depth, which is in tenths.
                result.Depth = Convert.ToInt32(logData[offset + 1] << 8 | logData[offset + 2]);

                // Temperature is in tenths of a degree Celsius: bytes 0x00 and 0xE1 give 225,
                // which becomes 22.5.
                var temperatureCelsius = Convert.ToInt32(logData[offset + 3] << 8 | logData[offset + 4]) / 10f;
                // The unit number is cast to a length unit and mapped to a temperature unit before
                // converting. The int cast truncates toward zero, so 22.5 °C is stored as 22 when
                // Celsius is the target.
                var temperature = (int)UnitConverter.ConvertTemperature(temperatureCelsius, Settings.TemperatureUnits.Celcius, Settings.ToTemperatureUnits((Settings.LengthUnits)headingTemperatureUnit));
                result.WaterTemperature = temperature;

                // The short cast makes ascent rate signed: bytes 0xFF and 0x9C give -100, which
                // becomes -10.0.
                result.AscentRate = (short)(logData[offset + 5] << 8 | logData[offset + 6]) / 10f;
                // Battery byte in tenths: 38 gives 3.8.
                result.BatteryVoltage = logData[offset + 7] / 10f;

                records.Add(result);
                // Moves to the next 8-byte slot; four slots cover the 32-byte record exactly.
                offset = offset + sampleLength;
            }
            return records;
        }

        /// <summary>
        /// Fills the start of the footer: maximum depth, dive time, battery, CNS, end timestamp,
        /// sensor status, setpoints and the first gas mixes. The footer's dive number is fixed at 0
        /// here.
        /// </summary>
        private DiveLog parseClosingRecord0(byte[] logData, UInt32 offset, DiveLog diveLog)
        {

            // LOG_RECORD_TYPE_CLOSING_0
            diveLog.DiveLogFooter.DiveNumber = 0;
            // Maximum depth is 16-bit big-endian in tenths, the same scale as sample depth.
            diveLog.DiveLogFooter.MaxDiveDepth = Convert.ToInt32(logData[offset + FOOTER_MAX_DIVE_DEPTH_1ST_BYTE] << 8 | logData[offset + FOOTER_MAX_DIVE_DEPTH_2ND_BYTE]) * 0.1f;

            // Three-byte dive time, in which only the low four bits of the first byte count,
            // giving at most 20 bits. Bytes 0x01, 0x02 and 0x03 give 0x010203, which is 66051
            // seconds; a first byte of 0xF1 gives the same result.
            diveLog.DiveLogFooter.DiveTimeInSeconds = Convert.ToInt32((logData[offset + FOOTER_DIVE_TIME_OFFSET_3RD_BYTE]) & 0x0FF |
                ((logData[offset + FOOTER_DIVE_TIME_OFFSET_2ND_BYTE]) & 0xFF) << 8 |
                ((logData[offset + FOOTER_DIVE_TIME_OFFSET_1ST_BYTE]) & 0x0F) << 16);

            diveLog.DiveLogFooter.InternalBatteryVoltage = logData[offset + FOOTER_INTERNAL_BATTERY_VOLTAGE_OFFSET] * 0.1f;
            diveLog.DiveLogFooter.CnsPercent = Convert.ToInt32(logData[offset + FOOTER_CNS_PERCENT_OFFSET_1ST_BYTE] << 8 | logData[offset + FOOTER_CNS_PERCENT_OFFSET_2ND_BYTE]);

            // End timestamp, big-endian unsigned. applyMetaData subtracts the header timestamp
            // from it to get the dive duration, so it must be parsed before metadata is applied.
            diveLog.DiveLogFooter.Timestamp = ((UInt32)logData[offset + FOOTER_TIME_STAMP_OFFSET_1ST_BYTE] << 24 |
                (UInt32)logData[offset + FOOTER_TIME_STAMP_OFFSET_2ND_BYTE] << 16 |
                (UInt32)logData[offset + FOOTER_TIME_STAMP_OFFSET_3RD_BYTE] << 8 |
                logData[offset + FOOTER_TIME_STAMP_OFFSET_4TH_BYTE]);

            diveLog.DiveLogFooter.O2Sensor1Status = Convert.ToBoolean(logData[offset + FOOTER_O2_SENSOR_STATUS_OFFSET] & O2_SENSOR_1_MASK);
            diveLog.DiveLogFooter.O2Sensor2Status = Convert.ToBoolean(logData[offset + FOOTER_O2_SENSOR_STATUS_OFFSET] & O2_SENSOR_2_MASK);
            diveLog.DiveLogFooter.O2Sensor3Status = Convert.ToBoolean(logData[offset + FOOTER_O2_SENSOR_STATUS_OFFSET] & O2_SENSOR_3_MASK);

            diveLog.DiveLogFooter.LowPPO2Setpoint = logData[offset + FOOTER_LOW_PPO2_SET_POINT_OFFSET] / 100.0;
            diveLog.DiveLogFooter.HighPPO2Setpoint = logData[offset + FOOTER_HIGH_PPO2_SET_POINT_OFFSET] / 100.0;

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
        /// Reads the footer's remaining helium percentages, switch settings, gradient factors,
        /// surface pressure and four descent and ascent rates.
        /// </summary>
        private DiveLog parseClosingRecord1(byte[] logData, UInt32 offset, DiveLog diveLog)
        {
            // LOG_RECORD_TYPE_CLOSING_1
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
            diveLog.DiveLogFooter.GradientFactorLow = logData[offset + FOOTER_GRADIENT_FACTOR_LOW];
            diveLog.DiveLogFooter.GradientFactorHigh = logData[offset + FOOTER_GRADIENT_FACTOR_HIGH];
            diveLog.DiveLogFooter.SurfacePressure = Convert.ToInt32(logData[offset + FOOTER_SURFACE_PRESSURE_1ST_BYTE_OFFSET] << 8 | logData[offset + FOOTER_SURFACE_PRESSURE_2ND_BYTE_OFFSET]);
            // The short cast makes these rates signed: 0xFF and 0x38 give -200, while 0x00 and
            // 0xC8 give 200.
            diveLog.DiveLogFooter.MaxDescentMbarPerMinute = (short)(logData[offset + FOOTER_MAX_DESCENT_RATE_BYTE_1] << 8 | logData[offset + FOOTER_MAX_DESCENT_RATE_BYTE_2]);
            diveLog.DiveLogFooter.AverageDescentMbarPerMinute = (short)(logData[offset + FOOTER_AVG_DESCENT_RATE_BYTE_1] << 8 | logData[offset + FOOTER_AVG_DESCENT_RATE_BYTE_2]);
            diveLog.DiveLogFooter.MaxAscentMbarPerMinute = (short)(logData[offset + FOOTER_MAX_ASCENT_RATE_BYTE_1] << 8 | logData[offset + FOOTER_MAX_ASCENT_RATE_BYTE_2]);
            diveLog.DiveLogFooter.AverageAscentMbarPerMinute = (short)(logData[offset + FOOTER_AVG_ASCENT_RATE_BYTE_1] << 8 | logData[offset + FOOTER_AVG_ASCENT_RATE_BYTE_2]);
            return diveLog;
        }

        /// <summary>
        /// Footer version of opening record 2. It rebuilds the four error lists from fresh lists
        /// and reads the decompression settings, with PPO2 values in hundredths.
        /// </summary>
        private DiveLog parseClosingRecord2(byte[] logData, UInt32 offset, DiveLog diveLog)
        {
            // Each word is decoded one byte at a time by DiveLogUtil.getErrorCodes and appended in
            // byte order, so list positions depend on this call order.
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
            diveLog.DiveLogFooter.VpmbConservatism = 0; // ignore FOOTER_VPMB_CONSERVATISM;
            diveLog.DiveLogFooter.SolenoidDepthCompensation = logData[offset + FOOTER_SOLENOID_DEPTH_COMPENSATION] != 0;
            diveLog.DiveLogFooter.OcMinimumPPO2 = logData[offset + FOOTER_OCSC_MINIMUM_PPO2] / 100.0;
            diveLog.DiveLogFooter.OcMaximumPPO2 = logData[offset + FOOTER_OCSC_MAXIMUM_PPO2] / 100.0;
            diveLog.DiveLogFooter.OcDecoPPO2 = logData[offset + FOOTER_OCSC_DECO_PPO2] / 100.0;
            diveLog.DiveLogFooter.CcMinimumPPO2 = logData[offset + FOOTER_CC_MINIMUM_PPO2] / 100.0;
            diveLog.DiveLogFooter.CcMaximumPPO2 = logData[offset + FOOTER_CC_MAXIMUM_PPO2] / 100.0;
            diveLog.DiveLogFooter.SensorDisplay = logData[offset + FOOTER_SENSOR_DISPLAY];
            diveLog.DiveLogFooter.DecoViolatedDisplayed = logData[offset + FOOTER_DECO_VIOLATED_MESSAGE] != 0;
            diveLog.DiveLogFooter.LastStopDepth = logData[offset + FOOTER_LAST_STOP_DEPTH];
            diveLog.DiveLogFooter.EndDiveDelay = Convert.ToInt32(logData[offset + FOOTER_END_DIVE_DELAY_1ST_BYTE_OFFSET] << 8 | logData[offset + FOOTER_END_DIVE_DELAY_2ND_BYTE_OFFSET]);
            diveLog.DiveLogFooter.ClockFormat = logData[offset + FOOTER_CLOCK_FORMAT];
            return diveLog;
        }

        /// <summary>
        /// Footer version of opening record 3: display settings, salinity, calibration values and
        /// the CO2 and temperature monitor counters, using the same offsets and scaling.
        /// </summary>
        private DiveLog parseClosingRecord3(byte[] logData, UInt32 offset, DiveLog diveLog)
        {
            // LOG_RECORD_TYPE_CLOSING_3
            diveLog.DiveLogFooter.TitleColor = logData[offset + FOOTER_TITLE_COLOUR];
            diveLog.DiveLogFooter.ShowOCOnlyPPO2 = logData[offset + FOOTER_SHOW_PPO2_IN_OC_MODE] != 0;
            diveLog.DiveLogFooter.Salinity = Convert.ToInt32(logData[offset + FOOTER_SALINITY_1ST_BYTE_OFFSET] << 8 | logData[offset + FOOTER_SALINITY_2ND_BYTE_OFFSET]);
            diveLog.DiveLogFooter.Gfs = logData[offset + FOOTER_GFS_VALUE];
            // Calibration bits follow the header layout: bit 0, 1 and 2 for sensors 1 to 3.
            diveLog.DiveLogFooter.Sensor1Calibrated = Convert.ToBoolean((logData[offset + FOOTER_CALIBRATION_STATUS] & 1));
            diveLog.DiveLogFooter.Sensor2Calibrated = Convert.ToBoolean((logData[offset + FOOTER_CALIBRATION_STATUS] & 2));
            diveLog.DiveLogFooter.Sensor3Calibrated = Convert.ToBoolean((logData[offset + FOOTER_CALIBRATION_STATUS] & 4));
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
            return diveLog;
        }

        /// <summary>
        /// Footer version of opening record 4. It does not derive a sample unit system or copy
        /// anything into FinalLog, so only the header values affect samples and FinalLog.
        /// </summary>
        private DiveLog parseClosingRecord4(byte[] logData, UInt32 offset, DiveLog diveLog)
        {
            diveLog.DiveLogFooter.Mode = logData[offset + FOOTER_O2_DECOMPRESSION_MODE];
            diveLog.DiveLogFooter.Co2TempGender = logData[offset + FOOTER_REVO_CO2_TEMP_GENDER];
            diveLog.DiveLogFooter.Co2TempWeight = Convert.ToInt32(logData[offset + FOOTER_CO2_TEMP_WEIGHT_1ST_BYTE_OFFSET] << 8 | logData[offset + FOOTER_CO2_TEMP_WEIGHT_2ND_BYTE_OFFSET]);
            // Same scaling as the header: a 16-bit value in hundredths rounded to two places, so
            // 370 becomes 3.70.
            diveLog.DiveLogFooter.InternalBatteryVoltage_d100 = UnitFormatter.Round2DecimalPlaces((logData[offset + FOOTER_BATTERY_VOLTAGE_1ST_BYTE_OFFSET] << 8 | logData[offset + FOOTER_BATTERY_VOLTAGE_2ND_BYTE_OFFSET]) * 0.01f);
            diveLog.DiveLogFooter.BatteryGuageAvailable = logData[offset + FOOTER_BATTERY_GUAGE_AVAILABLE] != 0;
            diveLog.DiveLogFooter.BatteryPercentage = logData[offset + FOOTER_BATTERY_PERCENTAGE];
            diveLog.DiveLogFooter.BatteryType = logData[offset + FOOTER_BATTERY_TYPE];
            diveLog.DiveLogFooter.BatterySetting = logData[offset + FOOTER_BATTERY_TYPE_SETTING];
            diveLog.DiveLogFooter.BatteryWarningLevel = Convert.ToInt32(logData[offset + FOOTER_BATTERY_WARNING_LEVEL_1ST_BYTE_OFFSET] << 8 | logData[offset + FOOTER_BATTERY_WARNING_LEVEL_2ND_BYTE_OFFSET]);
            diveLog.DiveLogFooter.BatteryCriticalLevel = Convert.ToInt32(logData[offset + FOOTER_BATTERY_CRITICAL_LEVEL_1ST_BYTE_OFFSET] << 8 | logData[offset + FOOTER_BATTERY_CRITICAL_LEVEL_2ND_BYTE_OFFSET]);
            diveLog.DiveLogFooter.HSI_Trim_Location = logData[offset + FOOTER_HSI_TRIM_LOCATION_SETTING];
            // Stored only in the footer; FinalLog.LogVersion comes from opening record 4 or from
            // the final block.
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
            diveLog.DiveLogFooter.Oem = logData[offset + FOOTER_UNUSED];
            return diveLog;
        }

        /// <summary>
        /// Footer version of opening record 5 for the two tanks. It reads no sample rate or time
        /// zone, so the footer never changes sample timing.
        /// </summary>
        private DiveLog parseClosingRecord5(byte[] logData, UInt32 offset, DiveLog diveLog)
        {
            // Joined unpadded hex bytes, as in the header: 0x01, 0x0A and 0xFF give "1AFF".
            diveLog.DiveLogFooter.AI_T1_SerialNumber = logData[offset + FOOTER_AI_T1_SERIAL_NUMBER_1ST_BYTE_OFFSET].ToString(HEXADECIMAL_FORMAT) +
                logData[offset + FOOTER_AI_T1_SERIAL_NUMBER_2ND_BYTE_OFFSET].ToString(HEXADECIMAL_FORMAT) +
                logData[offset + FOOTER_AI_T1_SERIAL_NUMBER_3RD_BYTE_OFFSET].ToString(HEXADECIMAL_FORMAT);
            diveLog.DiveLogFooter.AI_T1_TankSize = Convert.ToInt32(logData[offset + FOOTER_AI_T1_TANK_SIZE_1ST_BYTE_OFFSET] << 8 | logData[offset + FOOTER_AI_T1_TANK_SIZE_2ND_BYTE_OFFSET]);
            diveLog.DiveLogFooter.AI_T1_MaxPressure = Convert.ToInt32(logData[offset + FOOTER_AI_T1_MAX_PRESSURE_1ST_BYTE_OFFSET] << 8 | logData[offset + FOOTER_AI_T1_MAX_PRESSURE_2ND_BYTE_OFFSET]);
            diveLog.DiveLogFooter.AI_T1_ReservePressure = Convert.ToInt32(logData[offset + FOOTER_AI_T1_RESERVE_PRESSURE_1ST_BYTE_OFFSET] << 8 | logData[offset + FOOTER_AI_T1_RESERVE_PRESSURE_2ND_BYTE_OFFSET]);
            diveLog.DiveLogFooter.AI_T2_SerialNumber = logData[offset + FOOTER_AI_T2_SERIAL_NUMBER_1ST_BYTE_OFFSET].ToString(HEXADECIMAL_FORMAT) +
                logData[offset + FOOTER_AI_T2_SERIAL_NUMBER_2ND_BYTE_OFFSET].ToString(HEXADECIMAL_FORMAT) +
                logData[offset + FOOTER_AI_T2_SERIAL_NUMBER_3RD_BYTE_OFFSET].ToString(HEXADECIMAL_FORMAT);
            diveLog.DiveLogFooter.AI_T2_TankSize = Convert.ToInt32(logData[offset + FOOTER_AI_T2_TANK_SIZE_1ST_BYTE_OFFSET] << 8 | logData[offset + FOOTER_AI_T2_TANK_SIZE_2ND_BYTE_OFFSET]);
            diveLog.DiveLogFooter.AI_T2_MaxPressure = Convert.ToInt32(logData[offset + FOOTER_AI_T2_MAX_PRESSURE_1ST_BYTE_OFFSET] << 8 | logData[offset + FOOTER_AI_T2_MAX_PRESSURE_2ND_BYTE_OFFSET]);
            diveLog.DiveLogFooter.AI_T2_ReservePressure = Convert.ToInt32(logData[offset + FOOTER_AI_T2_RESERVE_PRESSURE_1ST_BYTE_OFFSET] << 8 | logData[offset + FOOTER_AI_T2_RESERVE_PRESSURE_2ND_BYTE_OFFSET]);
            diveLog.DiveLogFooter.Language = logData[offset + FOOTER_UNUSED];
            return diveLog;
        }

        /// <summary>
        /// Reads the same two big-endian 16-bit second counts as opening record 6, into the footer.
        /// </summary>
        private DiveLog parseClosingRecord6(byte[] logData, UInt32 offset, DiveLog diveLog)
        {
            // LOG_RECORD_TYPE_CLOSING_6
            diveLog.DiveLogFooter.TotalStackTimeInSeconds = Convert.ToInt32(logData[offset + TOTAL_STACK_TIME_IN_SECONDS_OFFSET_BYTE_1] << 8 | logData[offset + TOTAL_STACK_TIME_IN_SECONDS_OFFSET_BYTE_2]);
            diveLog.DiveLogFooter.RemainingStackTimeInSeconds = Convert.ToInt32(logData[offset + REMAINING_STACK_TIME_IN_SECONDS_OFFSET_BYTE_1] << 8 | logData[offset + REMAINING_STACK_TIME_IN_SECONDS_OFFSET_BYTE_2]);
            return diveLog;
        }

        /// <summary>
        /// Builds a new FinalLog from the 128-byte block and replaces the existing one, so the
        /// Product default of -1 and any versions copied from opening records are overwritten. Only
        /// the first 16 bytes are read; GetDiveLogs skips the rest of the block.
        /// </summary>
        private DiveLog parseFinalLog(byte[] logData, UInt32 offset, DiveLog diveLog)
        {
            // A new object rather than an update, so every FinalLog field that is not set below
            // keeps its type's default.
            var finalLog = new FinalLog();

            //Serial number already Int32 so no conversion required
            //Should match same value in log headers
            finalLog.ComputerSerialNum = Convert.ToUInt32((UInt32)logData[offset + FINAL_LOG_SERIAL_4] << 24 | (UInt32)logData[offset + FINAL_LOG_SERIAL_3] << 16 | (UInt32)logData[offset + FINAL_LOG_SERIAL_2] << 8 | logData[offset + FINAL_LOG_SERIAL_1]);

            //Next EEPROM Address is a 24-bit write address
            finalLog.NextEEPROMAddress = Convert.ToUInt32((UInt32)logData[offset + FINAL_LOG_NEXT_EEPROM_ADDRESS_1] << 16 | (UInt32)logData[offset + FINAL_LOG_NEXT_EEPROM_ADDRESS_2] << 8 | logData[offset + FINAL_LOG_NEXT_EEPROM_ADDRESS_3]);

            //Checksum
            finalLog.LogChecksum = logData[offset + FINAL_LOG_CHECKSUM];

            // These four single bytes are stored as they are, with no scaling.
            finalLog.SoftwareVersion = logData[offset + FINAL_LOG_SOFTWARE_VERSION];
            finalLog.ComputerModel = logData[offset + FINAL_LOG_COMPUTER_MODEL];
            finalLog.LogVersion = logData[offset + FINAL_LOG_LOG_VERSION];
            finalLog.Product = logData[offset + FINAL_LOG_PRODUCT];
            // Features is a big-endian 16-bit value from bytes 14 and 15: 0x01 and 0x02 give 258.
            finalLog.Features = Convert.ToInt32(((UInt32)logData[offset + FINAL_LOG_FEATURES_1] << 8 | logData[offset + FINAL_LOG_FEATURES_2]));
            // The replaced FinalLog is returned through the shared DiveLog like every other
            // parser's result.
            diveLog.FinalLog = finalLog;
            return diveLog;
        }

        /// <summary>
        /// Keeps an unparsed record as a copy of its bytes, so the caller still has the content and
        /// its position in the record list. Nothing else in the record is set. Array.Copy throws
        /// ArgumentException if fewer than recordSize bytes remain after the offset.
        /// </summary>
        private DiveLogRecord parseUnknownRecord(byte[] logData, UInt32 offset, UInt32 recordSize)
        {
            var result = new DiveLogRecord();
            // A fresh array per record, so later changes to the source buffer do not reach the
            // stored bytes.
            result.RawBytes = new byte[recordSize];
            Array.Copy(logData, (long)offset, result.RawBytes, 0, recordSize);
            return result;
        }
    }
}
