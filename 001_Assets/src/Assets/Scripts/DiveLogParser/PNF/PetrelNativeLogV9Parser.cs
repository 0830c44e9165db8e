/*
 * Decodes a PNF v9 dive log byte array into one DiveLog by walking it in 32-byte records and
 * dispatching on each record's first byte. Opening records fill the header, closing records fill
 * the footer, and dive and free-dive samples become timed DiveLogRecord entries. A 0xFF 0xFD pair
 * starts a 128-byte final record that replaces FinalLog; zero bytes and an unpaired 0xFF are
 * skipped, and every other type is kept raw. The header, footer and final-log parsers all mutate
 * the same DiveLog, so record order matters: sample times use whatever rate opening record 5 has
 * set so far. PNFv9MetaData is applied last.
 */
using Assets.Scripts.DiveLogParser.Utility;
using Assets.Scripts.Utility;
using Assets.Scripts.DiveLogParser.Metadata;
using System;
using System.Collections.Generic;

namespace Assets.Scripts.DiveLogParser.PNF
{
    /// <remarks>
    /// Reference: Predator PNF V9 file format v2.0 (1115108)
    /// </remarks>
    public class PetrelNativeLogV9Parser : IDiveLogParser
    {
        /// <summary>
        /// Record type codes, matched against the first byte of each 32-byte record in GetDiveLogs.
        /// Opening and closing records 6 and 7, the tissue types, and the event and validity-map
        /// types have no parser of their own. They reach the default branch of the switch and are
        /// stored as raw bytes.
        /// </summary>
        public const uint LOG_RECORD_TYPE_DIVE_SAMPLE = 0x01;
        private const uint LOG_RECORD_TYPE_FREEDIVE_SAMPLE = 0x02;
        private const uint LOG_RECORD_TYPE_OPENING_0 = 0x10;
        private const uint LOG_RECORD_TYPE_OPENING_1 = 0x11;
        private const uint LOG_RECORD_TYPE_OPENING_2 = 0x12;
        private const uint LOG_RECORD_TYPE_OPENING_3 = 0x13;
        private const uint LOG_RECORD_TYPE_OPENING_4 = 0x14;
        private const uint LOG_RECORD_TYPE_OPENING_5 = 0x15;
        private const uint LOG_RECORD_TYPE_OPENING_6 = 0x16;
        private const uint LOG_RECORD_TYPE_OPENING_7 = 0x17;
        public const uint LOG_RECORD_TYPE_CLOSING_0 = 0x20;
        private const uint LOG_RECORD_TYPE_CLOSING_1 = 0x21;
        private const uint LOG_RECORD_TYPE_CLOSING_2 = 0x22;
        private const uint LOG_RECORD_TYPE_CLOSING_3 = 0x23;
        private const uint LOG_RECORD_TYPE_CLOSING_4 = 0x24;
        private const uint LOG_RECORD_TYPE_CLOSING_5 = 0x25;
        private const uint LOG_RECORD_TYPE_CLOSING_6 = 0x26;
        private const uint LOG_RECORD_TYPE_CLOSING_7 = 0x27;
        private const uint LOG_RECORD_TYPE_INFO_EVENT = 0x30;
        private const uint LOG_RECORD_TYPE_DIVECAN_EVENT = 0x40;
        private const uint LOG_RECORD_TYPE_BUTTON_PUSH = 0x50;
        private const uint LOG_RECORD_TYPE_SURFACE_PPO2 = 0x60;
        private const uint LOG_RECORD_TYPE_TISSUES_0 = 0x70;
        private const uint LOG_RECORD_TYPE_TISSUES_1 = 0x71;
        private const uint LOG_RECORD_TYPE_TISSUES_4 = 0x74;
        private const uint LOG_RECORD_TYPE_OPENING_0_VALIDITY_MAP = 0x80;
        private const uint LOG_RECORD_TYPE_OPENING_7_VALIDITY_MAP = 0x87;
        private const uint LOG_RECORD_TYPE_DIVE_SAMPLE_VALIDITY_MAP = 0x88;
        /// <summary>
        /// The final record is taken only when 0xFF is immediately followed by 0xFD. A 0xFF record
        /// followed by any other byte is skipped, and nothing is stored for it.
        /// </summary>
        private const uint LOG_RECORD_TYPE_FINAL_LOG_BYTE_1 = 0xFF;
        private const uint LOG_RECORD_TYPE_FINAL_LOG_BYTE_2 = 0xFD;

        /// <summary>
        /// The circuit, gas-switch, set-point, external-PPO2 and solenoid masks are applied to the
        /// sample's status byte at offset 12, after it is shifted right to each field's bit
        /// position. See parseDiveSample for the bit layout.
        /// </summary>
        private const uint CIRCUIT_MASK = 0x01;
        private const uint GASSWITCH_MASK = 0x01;
        private const uint SETPOINTTYPE_MASK = 0x01;
        private const uint EXTERNALPPO2_MASK = 0x01;
        private const uint SOLENOIDFIREDCOUNT_MASK = 0x03;
        private const uint BATTERYVOLTAGE_MASK = 0xFF;

        /// <summary>
        /// Byte offsets within a 32-byte dive sample record, counted from the record's type byte at
        /// offset 0. Two-byte values are stored most significant byte first, so the 1ST_BYTE offset
        /// supplies bits 8-15. The list is not in offset order: the sensor 0 pair at 28-29 is
        /// declared before offset 23.
        /// </summary>
        private const uint DIVE_SAMPLE_IDENTIFIER_OFFSET = 0;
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
        private const uint GAS_OFFSET = 12;
        private const uint SENSOR1MILLIVOLTS_OFFSET = 13;
        private const uint WATERTEMPERATURE_OFFSET = 14;
        private const uint SENSOR2MILLIVOLTS_OFFSET = 15;
        private const uint SENSOR3MILLIVOLTS_OFFSET = 16;
        private const uint BATTERYVOLTAGE_OFFSET_MSB = 17;
        private const uint BATTERYVOLTAGE_OFFSET_LSB = 18;
        private const uint CURRENTPPO2SETPOINT_OFFSET = 19;
        private const uint WAI_SENSOR_1_1ST_BYTE_OFFSET = 20;
        private const uint WAI_SENSOR_1_2ND_BYTE_OFFSET = 21;
        private const uint WAI_GAS_TIME_REMAIN_SENSOR_OFFSET = 22;
        private const uint WAI_SENSOR_0_1ST_BYTE_OFFSET = 28;
        private const uint WAI_SENSOR_0_2ND_BYTE_OFFSET = 29;
        private const uint CENTRALNERVOUSSYSTEMPERCENTAGE_OFFSET = 23;
        private const uint DECOCEILING_OFFSET = 24;
        private const uint GF99_OFFSET = 25;
        private const uint ATPLUSFIVE_1ST_BYTE_OFFSET = 26;
        private const uint ATPLUSFIVE_2ND_BYTE_OFFSET = 27;
        private const uint RESPIRATORY_MINUTE_VOLUME_1ST_BYTE_OFFSET = 30;
        private const uint RESPIRATORY_MINUTE_VOLUME_2ND_BYTE_OFFSET = 31;

		/// <summary>
		/// Closing-record offsets, each relative to the start of the closing record that holds the
		/// field. The numbering restarts after each record because offset 0 of every record is its
		/// type byte. A constant therefore only has meaning together with the closing-record parser
		/// that uses it.
		/// </summary>
		private const uint FOOTER_DIVE_NUMBER_OFFSET_1ST_BYTE = 2;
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
		/// Closing record 1 begins here, so the offsets start again at 1.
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
		private const uint FOOTER_SERIAL_BYTE_2 = 19; // The serial numbers are then stored in memory as a msb... byte : 18, 19, 20, 21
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
		/// <summary>
		/// Closing record 2 starts here: two error-flag groups and two error-ack groups of four
		/// bytes each occupy bytes 1-16. Each byte is handed separately to
		/// DiveLogUtil.getErrorCodes.
		/// </summary>
		private const uint FOOTER_ERROR_FLAGS_0_1ST_BYTE_OFFSET = 1;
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
		/// <summary>
		/// Closing record 3: display options, salinity, sensor calibration, and the Co2Temp
		/// counters.
		/// </summary>
		private const uint FOOTER_TITLE_COLOUR = 1;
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
		/// <summary>
		/// Closing record 4: mode, battery state, log version, gas state, the third error groups,
		/// and the AI modes.
		/// </summary>
		private const uint FOOTER_O2_DECOMPRESSION_MODE = 1;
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
		/// <summary>
		/// Closing record 5: two tank transmitters, each with a 3-byte serial followed by three
		/// big-endian 16-bit settings.
		/// </summary>
		private const uint FOOTER_AI_T1_SERIAL_NUMBER_1ST_BYTE_OFFSET = 1;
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

		/// <summary>
		/// Opening-record offsets, relative to the start of each opening record in the same way as
		/// the closing constants. Most positions match the closing layout. Record 0 differs at
		/// bytes 4-8, which hold gradient factors, surface time and unit system here but maximum
		/// depth and dive time in closing record 0. Only closing record 1 has the rate fields at
		/// 22-29.
		/// </summary>
		private const int HEADER_DIVE_NUMBER_OFFSET_1ST_BYTE = 2;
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
		/// <summary>
		/// Opening record 1 begins here, so the offsets start again at 1.
		/// </summary>
		private const int HEADER_OC_GAS_2_HEPERCENT_OFFSET = 1;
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
		/// Opening record 2: error flag groups 0 and 1 and ack groups 0 and 1 fill bytes 1-16, four
		/// bytes each, ahead of the deco and PPO2 settings.
		/// </summary>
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
		/// <summary>
		/// Opening record 3 offsets, positioned identically to closing record 3.
		/// </summary>
		private const int HEADER_TITLE_COLOUR = 1;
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
		/// <summary>
		/// Opening record 4 offsets. The mode byte at 1 also decides the sample unit system in
		/// parseOpeningRecord4.
		/// </summary>
		private const int HEADER_O2_DECOMPRESSION_MODE = 1;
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
		private const int HEADER_UNUSED = 31;
		/// <summary>
		/// Opening record 5 offsets for the two tank transmitters. The sample rate and time-zone
		/// fields in the same record are declared separately below.
		/// </summary>
		private const int HEADER_AI_T1_SERIAL_NUMBER_1ST_BYTE_OFFSET = 1;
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

		/// <summary>
		/// Further opening record 5 offsets that follow the tank fields: the sample interval at
		/// 23-24, a signed 32-bit time-zone offset in minutes at 26-29, and a daylight-savings flag
		/// at 30.
		/// </summary>
		private const uint SAMPLE_RATE_OFFSET_1ST_BYTE = 23;
		private const uint SAMPLE_RATE_OFFSET_2ND_BYTE = 24;
		private const uint TIME_ZONE_OFFSET_BYTE_1 = 26;
		private const uint TIME_ZONE_OFFSET_BYTE_2 = 27;
		private const uint TIME_ZONE_OFFSET_BYTE_3 = 28;
		private const uint TIME_ZONE_OFFSET_BYTE_4 = 29;
		private const uint DAYLIGHT_SAVINGS = 30;

		/// <summary>
		/// Offsets inside the final record, relative to its 0xFF byte; bytes 0 and 1 are the 0xFF
		/// 0xFD marker. Only the first 16 of the record's 128 bytes are read.
		/// </summary>
		private const int FINAL_LOG_RECORD_ID_1 = 0;
		private const int FINAL_LOG_RECORD_ID_2 = 1;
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
        /// Format for byte.ToString: uppercase hexadecimal without zero padding, so 0x0A becomes
        /// "A" and 0x3C becomes "3C".
        /// </summary>
        private const string HEXADECIMAL_FORMAT = "X";
        private const uint DIVE_NUMBER_VALID = 0xFF;
        private const uint SELECTIVE_LOG_DATA_LENGTH = 32;
        /// <summary>
        /// Step taken after a final record instead of the usual 32 bytes. As a result, nothing
        /// inside its 128 bytes is dispatched as another record.
        /// </summary>
        private const uint FINAL_RECORD_LENGTH = 128;
        private const uint INFO_EVENTS_LENGTH = 2560;
        
        private const int RECORD_TIME_INCREMENT = 10;

        /// <summary>
        /// Bit masks for the O2 sensor status byte in opening record 0 and closing record 0: bit 0
        /// is sensor 1, bit 1 is sensor 2 and bit 2 is sensor 3. The calibration-status reads use
        /// the same bits, written as literals.
        /// </summary>
        private const uint O2_SENSOR_1_MASK = 0x01;
        private const uint O2_SENSOR_2_MASK = 0x02;
        private const uint O2_SENSOR_3_MASK = 0x04;

        private const uint PREDATOR_FRMT_6_SELECTIVE_BATTERYVOLTAGE_1ST_BYTE_OFFSET = 16;
        private const uint PREDATOR_FRMT_6_SELECTIVE_BATTERYVOLTAGE_2ND_BYTE_OFFSET = 17;
        private const uint PREDATOR_FRMT_6_CIRCUIT_MASK = 0x01;

        /// <summary>
        /// Size of every record the main loop steps over and of each raw record copied. It is also
        /// the span split into 8-byte free-dive sub-samples, which gives 32 / 8 = 4 slots.
        /// </summary>
        private const uint PNF_RECORD_SIZE = 32;
        
        /// <summary>
        /// Walks logData once from offset 0 and returns a list with exactly one DiveLog. Each pass
        /// reads the type byte at readOffset and lets the matching parser update diveLog or produce
        /// records. The pass then advances 32 bytes, except that the final-record branch advances
        /// 128 and skips that step with continue. If a header or footer record appears twice, the
        /// later one's values overwrite the earlier ones.
        /// </summary>
        public List<DiveLog> GetDiveLogs(RawDiveLog rawDiveLog)
        {
            // Metadata is checked before any byte is read, so a missing or wrong metadata object
            // fails before any partial parse.
            var metaData = rawDiveLog.MetaData;
            if (metaData == null)
            {
                throw new ArgumentNullException("metaData");
            }
            // The comparison is on the exact runtime type, so a class derived from PNFv9MetaData
            // is rejected as well.
            if (metaData.GetType() != typeof(PNFv9MetaData))
            {
                throw new ArgumentException("PNFv9 parser expects a PNFv9Metadata, but was handed a " + metaData.GetType());
            }
            var logData = rawDiveLog.DiveLogBytes;
            // Header, footer and final log start empty, so fields of a record type that never
            // appears keep their defaults. FinalLog.Product starts at -1 and changes only when a
            // final record replaces the whole FinalLog.
            var diveLog = new DiveLog
            {
                DiveLogHeader = new DiveLogHeader(),
                FinalLog = new FinalLog
                {
                    Product = -1,
                },
                DiveLogFooter = new DiveLogFooter()
            };
            // Records are collected in data order and attached to diveLog only after the walk
            // ends.
            var diveLogRecords = new List<DiveLogRecord>();
            // Running count of samples emitted so far. A single free-dive record can add up to
            // four.
            int diveSampleCount = 0;
            
            // The condition checks only the record start, while each parser reads at fixed offsets
            // past it (up to 31 for a sample). The array is therefore expected to end on a whole
            // record.
            for (uint readOffset = 0; readOffset < logData.Length; )
            {
                uint recordType = logData[readOffset];
                switch(recordType)
                {
                    // The opening parsers fill diveLog.DiveLogHeader in place and return the same
                    // diveLog, so each assignment keeps diveLog pointing at that instance.
                    case LOG_RECORD_TYPE_OPENING_0:
                        diveLog = parseOpeningRecord0(logData, readOffset, diveLog);
                        break;
                    case LOG_RECORD_TYPE_OPENING_1:
                        diveLog = parseOpeningRecord1(logData, readOffset, diveLog);
                        break;
                    case LOG_RECORD_TYPE_OPENING_2:
                        diveLog = parseOpeningRecord2(logData, readOffset, diveLog);
                        break;
                    case LOG_RECORD_TYPE_OPENING_3:
                        diveLog = parseOpeningRecord3(logData, readOffset, diveLog);
                        break;
                    case LOG_RECORD_TYPE_OPENING_4:
                        diveLog = parseOpeningRecord4(logData, readOffset, diveLog);
                        break;
                    case LOG_RECORD_TYPE_OPENING_5:
                        diveLog = parseOpeningRecord5(logData, readOffset, diveLog);
                        break;
                    // The post-increment passes the count from before this sample, so the first
                    // sample in the log gets time 0.
                    case LOG_RECORD_TYPE_DIVE_SAMPLE:
                        // A sample's time is the number of samples already read multiplied by the
                        // sample rate. Each free-dive sub-sample counts as a sample, raw records do
                        // not. For example, 12 samples at 10000 ms gives 120000.
                        diveLogRecords.Add(parseDiveSample(logData, readOffset, diveSampleCount++ * diveLog.DiveLogHeader.SampleRateMs));
                        break;
                    case LOG_RECORD_TYPE_FREEDIVE_SAMPLE:
                        // The count is taken before and after because parseFreeDiveSample returns
                        // one to four records, depending on how many 8-byte slots carry the
                        // free-dive type byte. Example: with 5 samples already read, a 2000 ms
                        // rate and 3 valid slots, the slots get times 10000, 12000 and 14000, and
                        // the count becomes 8.
                        var recordsBefore = diveLogRecords.Count;
                        // The header's depth unit system is passed as the target temperature unit.
                        // parseFreeDiveSample maps it through Settings.ToTemperatureUnits.
                        diveLogRecords.AddRange(parseFreeDiveSample(logData, readOffset, diveSampleCount * diveLog.DiveLogHeader.SampleRateMs, diveLog.DiveLogHeader.SampleRateMs, diveLog.DiveLogHeader.DepthUnitSystem));
                        diveSampleCount += diveLogRecords.Count - recordsBefore;
                        break;
                    // The closing parsers fill diveLog.DiveLogFooter in the same way the opening
                    // parsers fill the header.
                    case LOG_RECORD_TYPE_CLOSING_0:
                        diveLog = parseClosingRecord0(logData, readOffset, diveLog);
                        break;
                    case LOG_RECORD_TYPE_CLOSING_1:
                        diveLog = parseClosingRecord1(logData, readOffset, diveLog);
                        break;
                    case LOG_RECORD_TYPE_CLOSING_2:
                        diveLog = parseClosingRecord2(logData, readOffset, diveLog);
                        break;
                    case LOG_RECORD_TYPE_CLOSING_3:
                        diveLog = parseClosingRecord3(logData, readOffset, diveLog);
                        break;
                    case LOG_RECORD_TYPE_CLOSING_4:
                        diveLog = parseClosingRecord4(logData, readOffset, diveLog);
                        break;
                    case LOG_RECORD_TYPE_CLOSING_5:
                        diveLog = parseClosingRecord5(logData, readOffset, diveLog);
                        break;
                    // When the next byte is 0xFD, the final record is parsed and the walk jumps
                    // 128 bytes. Otherwise the break leaves this case without adding a record, and
                    // the normal 32-byte step follows.
                    case LOG_RECORD_TYPE_FINAL_LOG_BYTE_1:
                        if (logData[readOffset + 1] == LOG_RECORD_TYPE_FINAL_LOG_BYTE_2)
                        {
                            diveLog = parseFinalLog(logData, readOffset, diveLog);
                            readOffset += FINAL_RECORD_LENGTH;
                            continue;
                        }
                        break;
                    // Zero-type records produce no DiveLogRecord and do not advance the sample
                    // count.
                    case 0:
                        break;
                    case LOG_RECORD_TYPE_INFO_EVENT:
                    case LOG_RECORD_TYPE_DIVECAN_EVENT:
                    case LOG_RECORD_TYPE_BUTTON_PUSH:
                    case LOG_RECORD_TYPE_SURFACE_PPO2:
                    case LOG_RECORD_TYPE_TISSUES_0:
                    case LOG_RECORD_TYPE_OPENING_0_VALIDITY_MAP:
                    case LOG_RECORD_TYPE_OPENING_7_VALIDITY_MAP:
                    case LOG_RECORD_TYPE_DIVE_SAMPLE_VALIDITY_MAP:
                    // These known types and any unrecognised type are all kept as raw 32-byte
                    // records.
                    default:
                        // Raw records are interleaved with samples in data order and have no Time
                        // assigned.
                        diveLogRecords.Add(parseUnknownRecord(logData, readOffset, PNF_RECORD_SIZE));
                        break;
                }
                // Shared step for every branch except the final record, which has already moved on
                // with continue.
                readOffset += PNF_RECORD_SIZE;
            }
            // No parser sets DiveLogRecords during the walk; the collected list is attached only
            // here.
            diveLog.DiveLogRecords = diveLogRecords;
            // Runs after all records, so the metadata's dive number and start time override the
            // values read from the bytes.
            diveLog = applyMetaData(diveLog, metaData as PNFv9MetaData);
            return new List<DiveLog>
            {
                diveLog,
            };
        }
        
        /// <summary>
        /// Overrides the dive number in every case, then moves both timestamps to the metadata's
        /// start time while keeping the dive's duration. Example: header 1000 and footer 4600 give
        /// a duration of 3600. With DiveStartTime 2000, the header becomes 2000 and the footer
        /// 5600. DbVersion is copied only in that second case.
        /// </summary>
        private DiveLog applyMetaData(DiveLog diveLog, PNFv9MetaData metaData)
        {
            // Set before the start-time check, so even a log with DiveStartTime 0 takes its dive
            // number from the metadata instead of from opening record 0.
            diveLog.DiveLogHeader.DiveNumber = (int)metaData.DiveNumber;

            // The duration is captured from the byte-derived timestamps before the header
            // timestamp is replaced. After that replacement the difference would no longer match
            // the recorded dive.
            var diveTime = diveLog.DiveLogFooter.Timestamp - diveLog.DiveLogHeader.Timestamp;
            //don't update the times if this is a legacy log
            if (metaData.DiveStartTime == 0)
            {
                return diveLog;
            }
            diveLog.DiveLogHeader.Timestamp = metaData.DiveStartTime;
            diveLog.DiveLogFooter.Timestamp = diveLog.DiveLogHeader.Timestamp + diveTime;
            diveLog.DbVersion = metaData.DbVersion;
            return diveLog;
        }
        
        /// <summary>
        /// Fills the header from opening record 0. This is the record the others depend on for the
        /// depth unit system. All multi-byte values here are read most significant byte first.
        /// </summary>
        private DiveLog parseOpeningRecord0(byte[] logData, uint offset, DiveLog diveLog)
        {
            var diveLogHeader = diveLog.DiveLogHeader;
            // Bytes 2-3 give the dive number; for example, 0x01 0x2C gives 300. applyMetaData
            // later replaces it with the metadata's number.
            diveLogHeader.DiveNumber = Convert.ToInt32((logData[offset + HEADER_DIVE_NUMBER_OFFSET_1ST_BYTE] << 8) | (logData[offset + HEADER_DIVE_NUMBER_OFFSET_2ND_BYTE]));
            diveLogHeader.GradientFactorLow = logData[offset + HEADER_GRADIENT_FACTOR_LOW_OFFSET];
            diveLogHeader.GradientFactorHigh = logData[offset + HEADER_GRADIENT_FACTOR_HIGH_OFFSET];
			diveLogHeader.SurfaceTime = Convert.ToInt32((logData[offset + HEADER_SURFACE_TIME_OFFSET_1ST_BYTE] << 8) | (logData[offset + HEADER_SURFACE_TIME_OFFSET_2ND_BYTE]));
			// Read here and used later: opening record 4 derives DiveSampleUnitSystem from it, and
			// free-dive samples use it to choose a temperature unit. Both rely on this record
			// coming before them.
			diveLogHeader.DepthUnitSystem = logData[offset + HEADER_UNIT_SYSTEM_OFFSET];
            // One byte in tenths, so 37 gives 3.7.
            diveLogHeader.InternalBatteryVoltage = logData[offset + HEADER_INTERNAL_BATTERY_VOLTAGE_OFFSET] * 0.1f;
            diveLogHeader.CnsPercent = Convert.ToInt32((logData[offset + HEADER_CNS_PERCENT_OFFSET_1ST_BYTE] << 8) | (logData[offset + HEADER_CNS_PERCENT_OFFSET_2ND_BYTE]));
            // Bytes 12-15 form a 32-bit timestamp. The shifts produce an int whose sign bit is set
            // when byte 12 is 0x80 or more, and the uint cast keeps the same bits. applyMetaData
            // subtracts this value from the footer timestamp.
            diveLogHeader.Timestamp = (uint)((logData[offset + HEADER_TIME_STAMP_OFFSET_1ST_BYTE] << 24) | (logData[offset + HEADER_TIME_STAMP_OFFSET_2ND_BYTE] << 16) | (logData[offset + HEADER_TIME_STAMP_OFFSET_3RD_BYTE] << 8) | (logData[offset + HEADER_TIME_STAMP_OFFSET_4TH_BYTE]));
            // Each bit of byte 16 gives one sensor's status. For example, 0x05 sets sensors 1 and
            // 3 and clears sensor 2.
            diveLogHeader.O2Sensor1Status = Convert.ToBoolean(logData[offset + HEADER_O2_SENSOR_STATUS_OFFSET] & O2_SENSOR_1_MASK);
            diveLogHeader.O2Sensor2Status = Convert.ToBoolean(logData[offset + HEADER_O2_SENSOR_STATUS_OFFSET] & O2_SENSOR_2_MASK);
            diveLogHeader.O2Sensor3Status = Convert.ToBoolean(logData[offset + HEADER_O2_SENSOR_STATUS_OFFSET] & O2_SENSOR_3_MASK);
			
			// Set points are stored in hundredths, so 130 gives 1.3.
			diveLogHeader.LowPPO2Setpoint = logData[offset + HEADER_LOW_PPO2_SET_POINT_OFFSET] / 100.0;
			diveLogHeader.HighPPO2Setpoint = logData[offset + HEADER_HIGH_PPO2_SET_POINT_OFFSET] / 100.0;
			diveLogHeader.FirmwareVersion = logData[offset + HEADER_FIRMWARE_VERSION_OFFSET];
			// A log without a final record keeps this copy. When a final record is parsed,
			// parseFinalLog replaces the whole FinalLog, including this value.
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
			// Only OC gases 0 and 1 have helium bytes in this record; the remaining helium
			// percentages continue in opening record 1.
			diveLogHeader.OcGas0HePercent = logData[offset + HEADER_OC_GAS_0_HEPERCENT_OFFSET];
			diveLogHeader.OcGas1HePercent = logData[offset + HEADER_OC_GAS_1_HEPERCENT_OFFSET];
            //reassign diveLog to ensure we update the data in the list
            diveLog.DiveLogHeader = diveLogHeader;
            return diveLog;
        }

        /// <summary>
        /// Continues the header from opening record 1 with the remaining helium percentages, switch
        /// settings, sensor mode, surface pressure and serial number. These are single bytes except
        /// for the two pairs noted below.
        /// </summary>
        private DiveLog parseOpeningRecord1(byte[] logData, uint offset, DiveLog diveLog)
        {
            diveLog.DiveLogHeader.OcGas2HePercent = logData[offset + HEADER_OC_GAS_2_HEPERCENT_OFFSET ];
			diveLog.DiveLogHeader.OcGas3HePercent = logData[offset + HEADER_OC_GAS_3_HEPERCENT_OFFSET ];
			diveLog.DiveLogHeader.OcGas4HePercent = logData[offset + HEADER_OC_GAS_4_HEPERCENT_OFFSET ];
			diveLog.DiveLogHeader.CcGas0HePercent = logData[offset + HEADER_CC_GAS_0_HEPERCENT_OFFSET ];
			diveLog.DiveLogHeader.CcGas1HePercent = logData[offset + HEADER_CC_GAS_1_HEPERCENT_OFFSET ];
			diveLog.DiveLogHeader.CcGas2HePercent = logData[offset + HEADER_CC_GAS_2_HEPERCENT_OFFSET ];
			diveLog.DiveLogHeader.CcGas3HePercent = logData[offset + HEADER_CC_GAS_3_HEPERCENT_OFFSET ];
			diveLog.DiveLogHeader.CcGas4HePercent = logData[offset + HEADER_CC_GAS_4_HEPERCENT_OFFSET ];
			diveLog.DiveLogHeader.SwitchUpSetting = logData[offset + HEADER_SWITCH_UP_SETTING_OFFSET ];
			diveLog.DiveLogHeader.SwitchUpDepth = logData[offset + HEADER_SWITCH_UP_DEPTH_OFFSET ];
			diveLog.DiveLogHeader.SwitchDownSetting = logData[offset + HEADER_SWITCH_DOWN_SETTING_OFFSET ];
			diveLog.DiveLogHeader.SwitchDownDepth = logData[offset + HEADER_SWITCH_DOWN_DEPTH_OFFSET ];
			diveLog.DiveLogHeader.O2SensorMode = logData[offset + HEADER_O2_SENSOR_MODE_OFFSET];
			// Big-endian 16-bit value; for example, 0x03 0xF5 gives 1013.
			diveLog.DiveLogHeader.SurfacePressure = Convert.ToInt32(logData[offset + HEADER_SURFACE_PRESSURE_1ST_BYTE_OFFSET] << 8) | Convert.ToInt32(logData[offset + HEADER_SURFACE_PRESSURE_2ND_BYTE_OFFSET]);
			// The 32-bit serial is assembled with byte 18 most significant and byte 21 least. This
			// order is the reverse of the serial in the final record, which puts its last byte on
			// top.
			diveLog.DiveLogHeader.ComputerSerialNumber = (uint)((logData[offset + HEADER_SERIAL_NUMBER_1ST_BYTE_OFFSET]) << 24) | ((uint)(logData[offset + HEADER_SERIAL_NUMBER_2ND_BYTE_OFFSET]) << 16) | ((uint)(logData[offset + HEADER_SERIAL_NUMBER_3RD_BYTE_OFFSET]) << 8) | ((uint)logData[offset + HEADER_SERIAL_NUMBER_4TH_BYTE_OFFSET]);
            return diveLog;
        }
        
        /// <summary>
        /// Reads opening record 2. Each error list is created fresh and filled by passing the four
        /// bytes one at a time to DiveLogUtil.getErrorCodes, appending in byte order. A repeated
        /// record therefore replaces the lists rather than extending them.
        /// </summary>
        private DiveLog parseOpeningRecord2(byte[] logData, uint offset, DiveLog diveLog)
        {
            diveLog.DiveLogHeader.ErrorFlags0 = new List<bool>();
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
			diveLog.DiveLogHeader.DecoModel = logData[offset + HEADER_DECO_MODEL];
			diveLog.DiveLogHeader.VpmbConservatism = logData[offset + HEADER_VPMB_CONSERVATISM];
			// Any non-zero byte counts as true; the same rule applies to the deco-violated flag
			// below.
			diveLog.DiveLogHeader.SolenoidDepthCompensation = ((logData[offset + HEADER_SOLENOID_DEPTH_COMPENSATION] == 0) ? false : true);
			// PPO2 limits are in hundredths, so 160 gives 1.6.
			diveLog.DiveLogHeader.OcMinimumPPO2 = logData[offset + HEADER_OCSC_MINIMUM_PPO2] / 100.0;
			diveLog.DiveLogHeader.OcMaximumPPO2 = logData[offset + HEADER_OCSC_MAXIMUM_PPO2] / 100.0;
            diveLog.DiveLogHeader.OcDecoPPO2 = logData[offset + HEADER_OCSC_DECO_PPO2] / 100.0;
            diveLog.DiveLogHeader.CcMinimumPPO2 = logData[offset + HEADER_CC_MINIMUM_PPO2] / 100.0;
            diveLog.DiveLogHeader.CcMaximumPPO2 = logData[offset + HEADER_CC_MAXIMUM_PPO2] / 100.0;
            diveLog.DiveLogHeader.SensorDisplay = logData[offset + HEADER_SENSOR_DISPLAY];
			diveLog.DiveLogHeader.DecoViolatedDisplayed = ((logData[offset + HEADER_DECO_VIOLATED_MESSAGE] == 0) ? false : true);
			diveLog.DiveLogHeader.LastStopDepth = logData[offset + HEADER_LAST_STOP_DEPTH];
			// End-dive delay is a big-endian 16-bit value from bytes 29-30.
			diveLog.DiveLogHeader.EndDiveDelay = Convert.ToInt32((logData[offset + HEADER_END_DIVE_DELAY_1ST_BYTE_OFFSET] << 8) | (logData[offset + HEADER_END_DIVE_DELAY_2ND_BYTE_OFFSET]));
			diveLog.DiveLogHeader.ClockFormat = logData[offset + HEADER_CLOCK_FORMAT];
			return diveLog;
        }
        
        /// <summary>
        /// Reads opening record 3: display options, salinity, sensor calibration, and the Co2Temp
        /// state with its six 16-bit minute counters.
        /// </summary>
        private DiveLog parseOpeningRecord3(byte[] logData, uint offset, DiveLog diveLog)
        {
			diveLog.DiveLogHeader.TitleColor = logData[offset + HEADER_TITLE_COLOUR];
			diveLog.DiveLogHeader.ShowOCOnlyPPO2 = ((logData[offset + HEADER_SHOW_PPO2_IN_OC_MODE] == 0) ? false : true);
			// Big-endian 16-bit value; for example, 0x03 0xFC gives 1020.
			diveLog.DiveLogHeader.Salinity = Convert.ToInt32(logData[offset + HEADER_SALINITY_1ST_BYTE_OFFSET] << 8) | Convert.ToInt32(logData[offset + HEADER_SALINITY_2ND_BYTE_OFFSET]);
			diveLog.DiveLogHeader.Gfs = logData[offset + HEADER_GFS_VALUE];
			// Calibration status uses bits 0, 1 and 2 for sensors 1, 2 and 3, the same bits as the
			// O2 status masks.
			diveLog.DiveLogHeader.Sensor1Calibrated = Convert.ToBoolean(logData[offset + HEADER_CALIBRATION_STATUS] & 0x01);
			diveLog.DiveLogHeader.Sensor2Calibrated = Convert.ToBoolean(logData[offset + HEADER_CALIBRATION_STATUS] & 0x02);
			diveLog.DiveLogHeader.Sensor3Calibrated = Convert.ToBoolean(logData[offset + HEADER_CALIBRATION_STATUS] & 0x04);
			// Calibration values are big-endian pairs; for example, 0x07 0xD0 gives 2000.
			diveLog.DiveLogHeader.Sensor1CalibrationValue = Convert.ToInt32((logData[offset + HEADER_SENSOR_1_CALIBRATION_VALUE_1ST_BYTE_OFFSET] << 8) | (logData[offset + HEADER_SENSOR_1_CALIBRATION_VALUE_2ND_BYTE_OFFSET]));
			diveLog.DiveLogHeader.Sensor2CalibrationValue = Convert.ToInt32((logData[offset + HEADER_SENSOR_2_CALIBRATION_VALUE_1ST_BYTE_OFFSET] << 8) | (logData[offset + HEADER_SENSOR_2_CALIBRATION_VALUE_2ND_BYTE_OFFSET]));
			diveLog.DiveLogHeader.Sensor3CalibrationValue = Convert.ToInt32((logData[offset + HEADER_SENSOR_3_CALIBRATION_VALUE_1ST_BYTE_OFFSET] << 8) | (logData[offset + HEADER_SENSOR_3_CALIBRATION_VALUE_2ND_BYTE_OFFSET]));
			diveLog.DiveLogHeader.Sensor1ADCOffset = logData[offset + HEADER_SENSOR_1_ADC_OFFSET];
			diveLog.DiveLogHeader.Sensor2ADCOffset = logData[offset + HEADER_SENSOR_2_ADC_OFFSET];
			diveLog.DiveLogHeader.Sensor3ADCOffset = logData[offset + HEADER_SENSOR_3_ADC_OFFSET];
			diveLog.DiveLogHeader.Co2TempEnabled = logData[offset + HEADER_RMS_TEMP_ENABLED];
			diveLog.DiveLogHeader.Co2TempWarmupFlags = logData[offset + HEADER_RMS_WARMUP_FLAGS];
			diveLog.DiveLogHeader.Co2TempReadyFlags = logData[offset + HEADER_RMS_READY_FLAGS];
			diveLog.DiveLogHeader.Co2TempScrubberState = logData[offset + HEADER_RMS_SCRUBBER_STATE];
			// The six counters come from consecutive big-endian byte pairs covering bytes 20-31.
			diveLog.DiveLogHeader.Co2TempCurrentRct = Convert.ToInt32((logData[offset + HEADER_CURRENT_RCT_IN_MINUTES_1ST_BYTE_OFFSET] << 8) | (logData[offset + HEADER_CURRENT_RCT_IN_MINUTES_2ND_BYTE_OFFSET]));
			diveLog.DiveLogHeader.Co2TempCurrentRst = Convert.ToInt32((logData[offset + HEADER_CURRENT_RST_IN_MINUTES_1ST_BYTE_OFFSET] << 8) | (logData[offset + HEADER_CURRENT_RST_IN_MINUTES_2ND_BYTE_OFFSET]));
			diveLog.DiveLogHeader.Co2TempMinimumRct = Convert.ToInt32((logData[offset + HEADER_MINIMUM_RCT_IN_MINUTES_1ST_BYTE_OFFSET] << 8) | (logData[offset + HEADER_MINIMUM_RCT_IN_MINUTES_2ND_BYTE_OFFSET]));
			diveLog.DiveLogHeader.Co2TempMinimumRctDiveMinutes = Convert.ToInt32((logData[offset + HEADER_DIVE_TIME_RCT_IN_MINUTES_1ST_BYTE_OFFSET] << 8) | (logData[offset + HEADER_DIVE_TIME_RCT_IN_MINUTES_2ND_BYTE_OFFSET]));
			diveLog.DiveLogHeader.Co2TempMinimumRst = Convert.ToInt32((logData[offset + HEADER_MINIMUM_RST_IN_MINUTES_1ST_BYTE_OFFSET] << 8) | (logData[offset + HEADER_MINIMUM_RST_IN_MINUTES_2ND_BYTE_OFFSET]));
			diveLog.DiveLogHeader.Co2TempMinimumRstDiveMinutes = Convert.ToInt32((logData[offset + HEADER_DIVE_TIME_RST_IN_MINUTES_1ST_BYTE_OFFSET] << 8) | (logData[offset + HEADER_DIVE_TIME_RST_IN_MINUTES_2ND_BYTE_OFFSET]));
			return diveLog;
        }
        
        /// <summary>
        /// Reads opening record 4 into the header and then derives the sample unit system. That
        /// last step depends on DepthUnitSystem, which opening record 0 sets.
        /// </summary>
        private DiveLog parseOpeningRecord4(byte[] logData, uint offset, DiveLog diveLog)
        {
			diveLog.DiveLogHeader.Mode = logData[offset + HEADER_O2_DECOMPRESSION_MODE];
			diveLog.DiveLogHeader.Co2TempGender = logData[offset + HEADER_REVO_CO2_TEMP_GENDER];
			diveLog.DiveLogHeader.Co2TempWeight = Convert.ToInt32(logData[offset + HEADER_CO2_TEMP_WEIGHT_1ST_BYTE_OFFSET] << 8) | Convert.ToInt32(logData[offset + HEADER_CO2_TEMP_WEIGHT_2ND_BYTE_OFFSET]);
			// Two bytes in hundredths, rounded to two places by UnitFormatter. For example, 0x01
			// 0x72 is 370 and gives 3.70. This is a separate value from the one-byte tenths
			// reading in opening record 0.
			diveLog.DiveLogHeader.InternalBatteryVoltage_d100 = UnitFormatter.Round2DecimalPlaces(((logData[offset + HEADER_BATTERY_VOLTAGE_1ST_BYTE_OFFSET]<<8) | (logData[offset + HEADER_BATTERY_VOLTAGE_2ND_BYTE_OFFSET])) * .01f);
			diveLog.DiveLogHeader.BatteryGuageAvailable = logData[offset + HEADER_BATTERY_GUAGE_AVAILABLE] != 0;
			diveLog.DiveLogHeader.BatteryPercentage = logData[offset + HEADER_BATTERY_PERCENTAGE];
			diveLog.DiveLogHeader.BatteryType = logData[offset + HEADER_BATTERY_TYPE];
			diveLog.DiveLogHeader.BatterySetting = logData[offset + HEADER_BATTERY_TYPE_SETTING];
			diveLog.DiveLogHeader.BatteryWarningLevel = Convert.ToInt32(logData[offset + HEADER_BATTERY_WARNING_LEVEL_1ST_BYTE_OFFSET] << 8) | Convert.ToInt32(logData[offset + HEADER_BATTERY_WARNING_LEVEL_2ND_BYTE_OFFSET]);
			diveLog.DiveLogHeader.BatteryCriticalLevel = Convert.ToInt32(logData[offset + HEADER_BATTERY_CRITICAL_LEVEL_1ST_BYTE_OFFSET] << 8) | Convert.ToInt32(logData[offset + HEADER_BATTERY_CRITICAL_LEVEL_2ND_BYTE_OFFSET]);
			diveLog.DiveLogHeader.HSI_Trim_Location = logData[offset + HEADER_HSI_TRIM_LOCATION_SETTING];
			diveLog.DiveLogHeader.LogVersion = logData[offset + HEADER_LOG_VERSION];
			// Mirrored into FinalLog in the same way as the firmware version in opening record 0,
			// and likewise replaced if a final record is parsed.
			diveLog.FinalLog.LogVersion = diveLog.DiveLogHeader.LogVersion;
			diveLog.DiveLogHeader.GasState = Convert.ToInt32(logData[offset + HEADER_GAS_STATE_1ST_BYTE_OFFSET] << 8) | Convert.ToInt32(logData[offset + HEADER_GAS_STATE_2ND_BYTE_OFFSET]);
            diveLog.DiveLogHeader.TempUnitSystem = logData[offset + HEADER_CURRENT_TEMPERATURE_UNITS];
            // Uses the same append-per-byte pattern as opening record 2. A fresh list means a
            // repeated record does not double the entries.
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
			// Mode 7 selects unit system 2 for samples; any other mode reuses the depth unit from
			// opening record 0. If this record came before opening record 0, that depth unit would
			// still be its default here.
			diveLog.DiveLogHeader.DiveSampleUnitSystem = diveLog.DiveLogHeader.Mode == 7 ? 2 : diveLog.DiveLogHeader.DepthUnitSystem;
            return diveLog;
        }
        
        /// <summary>
        /// Reads opening record 5: the two tank transmitters' serials, sizes and pressures, then
        /// the sample interval, time-zone offset and daylight-savings flag. GetDiveLogs reads
        /// SampleRateMs as each sample is parsed, so samples that appear before this record are
        /// timed with the earlier value.
        /// </summary>
        private DiveLog parseOpeningRecord5(byte[] logData, uint offset, DiveLog diveLog)
        {
			// Each serial is three bytes formatted as unpadded hexadecimal and joined. For
			// example, 0x12 0x03 0xAB gives "123AB", so strings from different byte values can
			// differ in length.
			diveLog.DiveLogHeader.AI_T1_SerialNumber = logData[offset + HEADER_AI_T1_SERIAL_NUMBER_1ST_BYTE_OFFSET].ToString(HEXADECIMAL_FORMAT) + logData[offset + HEADER_AI_T1_SERIAL_NUMBER_2ND_BYTE_OFFSET].ToString(HEXADECIMAL_FORMAT) + logData[offset + HEADER_AI_T1_SERIAL_NUMBER_3RD_BYTE_OFFSET].ToString(HEXADECIMAL_FORMAT);
			diveLog.DiveLogHeader.AI_T1_TankSize = Convert.ToInt32((logData[offset + HEADER_AI_T1_TANK_SIZE_1ST_BYTE_OFFSET] << 8) | (logData[offset + HEADER_AI_T1_TANK_SIZE_2ND_BYTE_OFFSET]));
			diveLog.DiveLogHeader.AI_T1_MaxPressure = Convert.ToInt32((logData[offset + HEADER_AI_T1_MAX_PRESSURE_1ST_BYTE_OFFSET] << 8) | (logData[offset + HEADER_AI_T1_MAX_PRESSURE_2ND_BYTE_OFFSET]));
			diveLog.DiveLogHeader.AI_T1_ReservePressure = Convert.ToInt32((logData[offset + HEADER_AI_T1_RESERVE_PRESSURE_1ST_BYTE_OFFSET] << 8) | (logData[offset + HEADER_AI_T1_RESERVE_PRESSURE_2ND_BYTE_OFFSET]));
			diveLog.DiveLogHeader.AI_T2_SerialNumber =  logData[offset + HEADER_AI_T2_SERIAL_NUMBER_1ST_BYTE_OFFSET].ToString(HEXADECIMAL_FORMAT) + logData[offset + HEADER_AI_T2_SERIAL_NUMBER_2ND_BYTE_OFFSET].ToString(HEXADECIMAL_FORMAT) + logData[offset + HEADER_AI_T2_SERIAL_NUMBER_3RD_BYTE_OFFSET].ToString(HEXADECIMAL_FORMAT);
			diveLog.DiveLogHeader.AI_T2_TankSize = Convert.ToInt32((logData[offset + HEADER_AI_T2_TANK_SIZE_1ST_BYTE_OFFSET] << 8) | (logData[offset + HEADER_AI_T2_TANK_SIZE_2ND_BYTE_OFFSET]));
			diveLog.DiveLogHeader.AI_T2_MaxPressure = Convert.ToInt32((logData[offset + HEADER_AI_T2_MAX_PRESSURE_1ST_BYTE_OFFSET] << 8) | (logData[offset + HEADER_AI_T2_MAX_PRESSURE_2ND_BYTE_OFFSET]));
			diveLog.DiveLogHeader.AI_T2_ReservePressure = Convert.ToInt32((logData[offset + HEADER_AI_T2_RESERVE_PRESSURE_1ST_BYTE_OFFSET] << 8) | (logData[offset + HEADER_AI_T2_RESERVE_PRESSURE_2ND_BYTE_OFFSET]));
			// Bytes 23-24 give the sample interval in milliseconds; for example, 0x27 0x10 gives
			// 10000.
			diveLog.DiveLogHeader.SampleRateMs = Convert.ToInt32((logData[offset + SAMPLE_RATE_OFFSET_1ST_BYTE] << 8) | (logData[offset + SAMPLE_RATE_OFFSET_2ND_BYTE]));
			// The four bytes are combined into a signed int, so negative offsets are preserved:
			// 0xFF 0xFF 0xFF 0xC4 gives -60.
			diveLog.DiveLogHeader.TimeZoneOffsetInMinutes = (logData[offset + TIME_ZONE_OFFSET_BYTE_1] << 24 | 
			                                                logData[offset + TIME_ZONE_OFFSET_BYTE_2] << 16 | 
			                                                logData[offset + TIME_ZONE_OFFSET_BYTE_3] << 8 | 
			                                                logData[offset + TIME_ZONE_OFFSET_BYTE_4]);
			// Any non-zero byte means daylight savings is on.
			diveLog.DiveLogHeader.DayLightSavings = logData[offset + DAYLIGHT_SAVINGS] > 0;
			return diveLog;
        }
        
        /// <summary>
        /// Turns one 32-byte dive sample into a DiveLogRecord stamped with the caller's time.
        /// Depth, average PPO2, SAC and battery voltage are scaled, byte 12 is split into status
        /// bits, and the other fields stay as raw bytes or big-endian pairs. The method keeps no
        /// state, so equal bytes give equal records apart from Time.
        /// </summary>
        private DiveLogRecord parseDiveSample(byte[] logData, uint offset, int time)
        {
            var record = new DiveLogRecord();
            record.Time = time;
            record.DiveSampleIdentifier = 0;
            // Depth is stored in tenths: 0x01 0x2C is 300 and gives 30.0.
            record.Depth = Convert.ToInt32((logData[offset + DEPTH_1ST_BYTE_OFFSET] << 8) | (logData[offset + DEPTH_2ND_BYTE_OFFSET])) * 0.1f;
            record.NextStopDepth = Convert.ToInt32((logData[offset + NEXTSTOPDEPTH_1ST_BYTE_OFFSET] << 8) | (logData[offset + NEXTSTOPDEPTH_2ND_BYTE_OFFSET]));
            record.TimeToSurface = Convert.ToInt32((logData[offset + TIMETOSURFACE_1ST_BYTE_OFFSET] << 8) | (logData[offset + TIMETOSURFACE_2ND_BYTE_OFFSET]));
			// One byte in hundredths, so 98 gives 0.98.
			record.AveragePPO2 = (logData[offset + AVERAGEPPO2_OFFSET]) * .01f;
			record.CurrentGasO2Percent = logData[offset + CURRENTGASO2PERCENT_OFFSET];
            record.CurrentGasHePercent = logData[offset + CURRENTGASHEPERCENT_OFFSET];
            // Byte 12 packs several flags: bit 0 gas switch needed, bit 1 external PPO2, bit 2
            // set-point type, bit 3 circuit switch type, bit 4 circuit mode, and bits 6-7 solenoid
            // fired count (0-3). For 0x59, with bits 0, 3, 4 and 6 set, these give true, 0, 0, 1,
            // 1 and 1.
            record.GasSwitchNeeded = Convert.ToBoolean(logData[offset + GAS_OFFSET] & GASSWITCH_MASK);
            record.ExternalPPO2 = (int)((logData[offset + GAS_OFFSET] >> 1) & EXTERNALPPO2_MASK);
            record.SetPointType = (int)((logData[offset + GAS_OFFSET] >> 2) & SETPOINTTYPE_MASK);
            record.SolenoidFiredCount = (int)((logData[offset + GAS_OFFSET] >> 6) & SOLENOIDFIREDCOUNT_MASK);
            // Stored as the raw byte with no scaling or conversion. Free-dive samples, by
            // contrast, convert a tenths-of-a-degree Celsius value.
            record.WaterTemperature = logData[offset + WATERTEMPERATURE_OFFSET];
            record.CircuitSwitchType = Convert.ToInt32(((CIRCUIT_MASK << 3) & logData[offset + GAS_OFFSET]) >> 3);
            record.CircuitSwitchType = (int)((logData[offset + GAS_OFFSET] >> 3) & CIRCUIT_MASK);
            record.CircuitMode = (int)((logData[offset + GAS_OFFSET] >> 4) & CIRCUIT_MASK);
            record.Sensor1Millivolts = logData[offset + SENSOR1MILLIVOLTS_OFFSET];
            record.Sensor2Millivolts = logData[offset + SENSOR2MILLIVOLTS_OFFSET];
            record.Sensor3Millivolts = logData[offset + SENSOR3MILLIVOLTS_OFFSET];
            // Byte 10 has two meanings. With next stop depth 0 it is the no-deco limit; otherwise
            // it is the next stop's time. Only one of the two properties is set per record, and
            // the other keeps its default.
            if (record.NextStopDepth == 0)
            {
                record.CurrentNoDecoLimit = logData[offset + CURRENTNODECOLIMIT_OFFSET];
            }
            else
            {
                record.NextStopTime =  logData[offset + CURRENTNODECOLIMIT_OFFSET];
            }
            // Tank sensor words are big-endian 16-bit values with a 4-bit field above a 12-bit
            // field. Example: 0x31 0x2C gives 0x312C. The battery property keeps 0x3000 (12288)
            // unshifted, and the pressure is 0x12C (300) times 2, which is 600. The whole word
            // also goes to DiveLogUtil.ParseTankMessage.
            int sensor0Data = Convert.ToInt32(logData[offset + WAI_SENSOR_0_1ST_BYTE_OFFSET] << 8) | (logData[offset + WAI_SENSOR_0_2ND_BYTE_OFFSET]);
            record.sensor0_data = DiveLogUtil.ParseTankMessage(sensor0Data);
            record.WAISensor0Battery = (sensor0Data & 0xF000);
            record.WAISensor0Pressure = (sensor0Data & 0x0FFF) * 2;
            // The gas-time byte is stored both raw and as parsed by
            // DiveLogUtil.ParseGasTimeMessage.
            int gasTimeSensorData = Convert.ToInt32(logData[offset + WAI_GAS_TIME_REMAIN_SENSOR_OFFSET]);
            record.gasTimeData= DiveLogUtil.ParseGasTimeMessage(gasTimeSensorData);
            record.WAISensorGasTimeRemaining = gasTimeSensorData;
            // Sensor 1 uses the same layout as sensor 0 but sits at bytes 20-21, ahead of the
            // gas-time byte.
            int sensor1_data = Convert.ToInt32((logData[offset + WAI_SENSOR_1_1ST_BYTE_OFFSET] << 8) | logData[offset + WAI_SENSOR_1_2ND_BYTE_OFFSET]);
            record.sensor1_data = DiveLogUtil.ParseTankMessage(sensor1_data);
            record.WAISensor1Battery = sensor1_data & 0xF000;
            record.WAISensor1Pressure = (sensor1_data & 0x0FFF) * 2;
            // Bytes 30-31 hold the SAC word in hundredths: 0x05 0xDC is 1500 and gives 15.0. The
            // raw word is also passed to DiveLogUtil.ParseSacMessage.
            int sacSensorData = Convert.ToInt32((logData[offset + RESPIRATORY_MINUTE_VOLUME_1ST_BYTE_OFFSET] << 8) | logData[offset + RESPIRATORY_MINUTE_VOLUME_2ND_BYTE_OFFSET]);
            record.sac_data = DiveLogUtil.ParseSacMessage(sacSensorData);
            record.SAC = sacSensorData*0.01f;
            // Kept as the raw byte; unlike average PPO2 and the header set points, it is not
            // divided by 100.
            record.CurrentPPO2SetPoint = logData[offset + CURRENTPPO2SETPOINT_OFFSET];

            //PNFv9+ new data items.
            record.CentralNervousSystemPercentage = logData[offset + CENTRALNERVOUSSYSTEMPERCENTAGE_OFFSET];
            record.DecoCeiling = logData[offset + DECOCEILING_OFFSET];
            record.Gf99 = logData[offset + GF99_OFFSET];
            // Big-endian 16-bit value from bytes 26-27.
            record.AtPlusFive = Convert.ToInt32((logData[offset + ATPLUSFIVE_1ST_BYTE_OFFSET] << 8) | (logData[offset + ATPLUSFIVE_2ND_BYTE_OFFSET]));
            // Big-endian pair at bytes 17-18 in hundredths; for example, 0x01 0x72 gives 3.7.
            record.BatteryVoltage =  ((logData[offset + BATTERYVOLTAGE_OFFSET_MSB] << 8) | logData[offset + BATTERYVOLTAGE_OFFSET_LSB]) / 100.0f;

            return record;
        }

        /// <summary>
        /// Splits one 32-byte span into up to four 8-byte free-dive sub-samples. Each slot holds
        /// type, depth (2 bytes), temperature (2), ascent rate (2) and battery (1). The loop stops
        /// at the first slot whose type byte is not 0x02, and sub-sample i is timed startingTime +
        /// i * sampleRate. The caller advances 32 bytes regardless of how many slots were read.
        /// </summary>
        private IEnumerable<DiveLogRecord> parseFreeDiveSample(byte[] logData, uint startingOffset, int startingTime, int sampleRate, int headingTemperatureUnit)
        {
            var diveLogRecords = new List<DiveLogRecord>();
            // Slot size; 32 / 8 gives the four iterations.
            uint recordSize = 8;
            uint offset = startingOffset;
            for (int recordIndex = 0; recordIndex < PNF_RECORD_SIZE / recordSize; recordIndex++)
            {
                //if the record type is no longer a valid freedive record, exit the loop
                if (logData[offset] != LOG_RECORD_TYPE_FREEDIVE_SAMPLE)
                {
                    break;
                }
                var record = new DiveLogRecord();
                record.Time = startingTime + recordIndex * sampleRate;
                // Depth keeps the raw 16-bit value with no 0.1 scaling, unlike parseDiveSample, so
                // 0x01 0x2C stays 300.
                record.Depth = Convert.ToInt32((logData[offset + 1] << 8) | (logData[offset + 2]));
                // Temperature is in tenths of a degree Celsius: 0x00 0xC8 is 200 and gives 20.0.
                var temperatureCelcius = Convert.ToInt32((logData[offset + 3] << 8) | (logData[offset + 4])) / 10.0F;
                // The unit code passed in is cast to Settings.LengthUnits and mapped to a
                // temperature unit. The converted value is then truncated toward zero by the int
                // cast, so 68.9 becomes 68.
                var temperatureHeadingUnit = (int)UnitConverter.ConvertTemperature(temperatureCelcius, Settings.TemperatureUnits.Celcius, Settings.ToTemperatureUnits((Settings.LengthUnits)headingTemperatureUnit));
                record.WaterTemperature = temperatureHeadingUnit;
                // The short cast makes the 16-bit value signed, so 0xFF 0xF6 reads as -10 instead
                // of 65526 and gives -1.0.
                record.AscentRate = ((short)((logData[offset + 5] << 8) | (logData[offset + 6]))) / 10.0f;
                // Battery is a single byte in tenths, so 37 gives 3.7.
                record.BatteryVoltage = ((logData[offset + 7])) / 10.0f;
                diveLogRecords.Add(record);
                offset += recordSize;
            }
            return diveLogRecords;
        }
        
        /// <summary>
        /// Fills the footer from closing record 0. It mirrors opening record 0, except that bytes
        /// 4-8 hold maximum depth and dive time instead of gradient factors, surface time and unit
        /// system.
        /// </summary>
        private DiveLog parseClosingRecord0(byte[] logData, uint offset, DiveLog diveLog)
        {
            diveLog.DiveLogFooter.DiveNumber = 0;
            // Maximum depth in tenths from bytes 4-5, scaled the same way as sample depth.
            diveLog.DiveLogFooter.MaxDiveDepth = Convert.ToInt32((logData[offset + FOOTER_MAX_DIVE_DEPTH_1ST_BYTE] << 8) | (logData[offset + FOOTER_MAX_DIVE_DEPTH_2ND_BYTE])) * 0.1f;
            // Dive time is a 20-bit value: the low nibble of byte 6 supplies bits 16-19, and bytes
            // 7 and 8 supply the rest. Example: 0x01 0x02 0x03 gives 0x10203 = 66051 seconds. The
            // largest possible value is 1048575, and the top nibble of byte 6 is discarded.
            diveLog.DiveLogFooter.DiveTimeInSeconds = Convert.ToInt32((logData[offset + FOOTER_DIVE_TIME_OFFSET_3RD_BYTE] & 0xFF) | ((logData[offset + FOOTER_DIVE_TIME_OFFSET_2ND_BYTE] & 0xFF) << 8) | ((logData[offset + FOOTER_DIVE_TIME_OFFSET_1ST_BYTE] & 0x0F) << 16));
            diveLog.DiveLogFooter.InternalBatteryVoltage = logData[offset + FOOTER_INTERNAL_BATTERY_VOLTAGE_OFFSET] * 0.1f;
            diveLog.DiveLogFooter.CnsPercent = Convert.ToInt32((logData[offset + FOOTER_CNS_PERCENT_OFFSET_1ST_BYTE] << 8) | (logData[offset + FOOTER_CNS_PERCENT_OFFSET_2ND_BYTE]));
            // Paired with the header timestamp in applyMetaData to compute the dive's duration.
            diveLog.DiveLogFooter.Timestamp = (uint)((logData[offset + FOOTER_TIME_STAMP_OFFSET_1ST_BYTE] << 24) | (logData[offset + FOOTER_TIME_STAMP_OFFSET_2ND_BYTE] << 16) | (logData[offset + FOOTER_TIME_STAMP_OFFSET_3RD_BYTE] << 8) | (logData[offset + FOOTER_TIME_STAMP_OFFSET_4TH_BYTE]));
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
        /// Reads closing record 1: the remaining helium percentages, switch settings, sensor mode,
        /// gradient factors, surface pressure and four rate values. The footer's gradient factors
        /// come from this record, whereas the header's come from opening record 0.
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
			diveLog.DiveLogFooter.GradientFactorLow = logData[offset + FOOTER_GRADIENT_FACTOR_LOW];
			diveLog.DiveLogFooter.GradientFactorHigh = logData[offset + FOOTER_GRADIENT_FACTOR_HIGH];
			diveLog.DiveLogFooter.SurfacePressure = (Convert.ToInt32(logData[offset + FOOTER_SURFACE_PRESSURE_1ST_BYTE_OFFSET] << 8)) | Convert.ToInt32(logData[offset + FOOTER_SURFACE_PRESSURE_2ND_BYTE_OFFSET]);
			// The rates are cast to short, so they are signed: 0xFF 0x38 gives -200 instead of
			// 65336.
			diveLog.DiveLogFooter.MaxDescentMbarPerMinute = (short)((logData[offset + FOOTER_MAX_DESCENT_RATE_BYTE_1] << 8) | (logData[offset + FOOTER_MAX_DESCENT_RATE_BYTE_2]));
			diveLog.DiveLogFooter.AverageDescentMbarPerMinute = (short)((logData[offset + FOOTER_AVG_DESCENT_RATE_BYTE_1] << 8) | (logData[offset + FOOTER_AVG_DESCENT_RATE_BYTE_2]));
			diveLog.DiveLogFooter.MaxAscentMbarPerMinute = (short)((logData[offset + FOOTER_MAX_ASCENT_RATE_BYTE_1] << 8) | (logData[offset + FOOTER_MAX_ASCENT_RATE_BYTE_2]));
			diveLog.DiveLogFooter.AverageAscentMbarPerMinute = (short)((logData[offset + FOOTER_AVG_ASCENT_RATE_BYTE_1] << 8) | (logData[offset + FOOTER_AVG_ASCENT_RATE_BYTE_2]));
            return diveLog;
        }

        /// <summary>
        /// Reads closing record 2, which has the same layout as opening record 2: four four-byte
        /// error groups, then deco and PPO2 settings, display options and end-dive delay. The lists
        /// are recreated, so a repeated record replaces them.
        /// </summary>
        private DiveLog parseClosingRecord2(byte[] logData, uint offset, DiveLog diveLog)
        {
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
            diveLog.DiveLogFooter.SolenoidDepthCompensation = logData[offset + FOOTER_SOLENOID_DEPTH_COMPENSATION] != 0;
			// PPO2 settings are in hundredths, as in the header.
			diveLog.DiveLogFooter.OcMinimumPPO2 = logData[offset + FOOTER_OCSC_MINIMUM_PPO2] / 100.0;
			diveLog.DiveLogFooter.OcMaximumPPO2 = logData[offset + FOOTER_OCSC_MAXIMUM_PPO2] / 100.0;
            diveLog.DiveLogFooter.OcDecoPPO2 = logData[offset + FOOTER_OCSC_DECO_PPO2] / 100.0;
            diveLog.DiveLogFooter.CcMinimumPPO2 = logData[offset + FOOTER_CC_MINIMUM_PPO2] / 100.0;
            diveLog.DiveLogFooter.CcMaximumPPO2 = logData[offset + FOOTER_CC_MAXIMUM_PPO2] / 100.0;
            diveLog.DiveLogFooter.SensorDisplay = logData[offset + FOOTER_SENSOR_DISPLAY];
            diveLog.DiveLogFooter.DecoViolatedDisplayed = logData[offset + FOOTER_DECO_VIOLATED_MESSAGE] != 0;
            diveLog.DiveLogFooter.LastStopDepth = logData[offset + FOOTER_LAST_STOP_DEPTH];
            // Big-endian 16-bit value from bytes 29-30.
            diveLog.DiveLogFooter.EndDiveDelay = Convert.ToInt32((logData[offset + FOOTER_END_DIVE_DELAY_1ST_BYTE_OFFSET]) << 8 |
                                                                        (logData[offset + FOOTER_END_DIVE_DELAY_2ND_BYTE_OFFSET]));
			diveLog.DiveLogFooter.ClockFormat = logData[offset + FOOTER_CLOCK_FORMAT];
			return diveLog;
        }
        
        /// <summary>
        /// Reads closing record 3 into the footer, matching opening record 3 field for field.
        /// </summary>
        private DiveLog parseClosingRecord3(byte[] logData, uint offset, DiveLog diveLog)
        {
			diveLog.DiveLogFooter.TitleColor = logData[offset + FOOTER_TITLE_COLOUR];
			diveLog.DiveLogFooter.ShowOCOnlyPPO2 = logData[offset + FOOTER_SHOW_PPO2_IN_OC_MODE] != 0;
			diveLog.DiveLogFooter.Salinity = (Convert.ToInt32(logData[offset + FOOTER_SALINITY_1ST_BYTE_OFFSET] << 8)) | Convert.ToInt32(logData[offset + FOOTER_SALINITY_2ND_BYTE_OFFSET]);
			diveLog.DiveLogFooter.Gfs = logData[offset + FOOTER_GFS_VALUE];
            diveLog.DiveLogFooter.Sensor1Calibrated = Convert.ToBoolean(logData[offset + FOOTER_CALIBRATION_STATUS] & 0x01);
            diveLog.DiveLogFooter.Sensor2Calibrated = Convert.ToBoolean(logData[offset + FOOTER_CALIBRATION_STATUS] & 0x02);
            diveLog.DiveLogFooter.Sensor3Calibrated = Convert.ToBoolean(logData[offset + FOOTER_CALIBRATION_STATUS] & 0x04);
            // Calibration values are big-endian pairs, like the header's.
            diveLog.DiveLogFooter.Sensor1CalibrationValue = Convert.ToInt32((logData[offset + FOOTER_SENSOR_1_CALIBRATION_VALUE_1ST_BYTE_OFFSET] << 8) | (logData[offset + FOOTER_SENSOR_1_CALIBRATION_VALUE_2ND_BYTE_OFFSET]));
			diveLog.DiveLogFooter.Sensor2CalibrationValue = Convert.ToInt32((logData[offset + FOOTER_SENSOR_2_CALIBRATION_VALUE_1ST_BYTE_OFFSET] << 8) | (logData[offset + FOOTER_SENSOR_2_CALIBRATION_VALUE_2ND_BYTE_OFFSET]));
			diveLog.DiveLogFooter.Sensor3CalibrationValue = Convert.ToInt32((logData[offset + FOOTER_SENSOR_3_CALIBRATION_VALUE_1ST_BYTE_OFFSET] << 8) | (logData[offset + FOOTER_SENSOR_3_CALIBRATION_VALUE_2ND_BYTE_OFFSET]));
            diveLog.DiveLogFooter.Sensor1ADCOffset = logData[offset + FOOTER_SENSOR_1_ADC_OFFSET];
			diveLog.DiveLogFooter.Sensor2ADCOffset = logData[offset + FOOTER_SENSOR_2_ADC_OFFSET];
			diveLog.DiveLogFooter.Sensor3ADCOffset = logData[offset + FOOTER_SENSOR_3_ADC_OFFSET];
			diveLog.DiveLogFooter.Co2TempEnabled = logData[offset + FOOTER_RMS_TEMP_ENABLED];
            diveLog.DiveLogFooter.Co2TempWarmupFlags = logData[offset + FOOTER_RMS_WARMUP_FLAGS];
			diveLog.DiveLogFooter.Co2TempReadyFlags = logData[offset + FOOTER_RMS_READY_FLAGS];
			diveLog.DiveLogFooter.Co2TempScrubberState = logData[offset + FOOTER_RMS_SCRUBBER_STATE];
			diveLog.DiveLogFooter.Co2TempCurrentRct = Convert.ToInt32((logData[offset + FOOTER_CURRENT_RCT_IN_MINUTES_1ST_BYTE_OFFSET] << 8) | (logData[offset + FOOTER_CURRENT_RCT_IN_MINUTES_2ND_BYTE_OFFSET]));
			diveLog.DiveLogFooter.Co2TempCurrentRst = Convert.ToInt32((logData[offset + FOOTER_CURRENT_RST_IN_MINUTES_1ST_BYTE_OFFSET] << 8) | (logData[offset + FOOTER_CURRENT_RST_IN_MINUTES_2ND_BYTE_OFFSET]));
			diveLog.DiveLogFooter.Co2TempMinimumRct = Convert.ToInt32((logData[offset + FOOTER_MINIMUM_RCT_IN_MINUTES_1ST_BYTE_OFFSET] << 8) | (logData[offset + FOOTER_MINIMUM_RCT_IN_MINUTES_2ND_BYTE_OFFSET]));
			diveLog.DiveLogFooter.Co2TempMinimumRctDiveMinutes = Convert.ToInt32((logData[offset + FOOTER_DIVE_TIME_RCT_IN_MINUTES_1ST_BYTE_OFFSET] << 8) | (logData[offset + FOOTER_DIVE_TIME_RCT_IN_MINUTES_2ND_BYTE_OFFSET]));
			diveLog.DiveLogFooter.Co2TempMinimumRst = Convert.ToInt32((logData[offset + FOOTER_MINIMUM_RST_IN_MINUTES_1ST_BYTE_OFFSET] << 8) | (logData[offset + FOOTER_MINIMUM_RST_IN_MINUTES_2ND_BYTE_OFFSET]));
			diveLog.DiveLogFooter.Co2TempMinimumRstDiveMinutes = Convert.ToInt32((logData[offset + FOOTER_DIVE_TIME_RST_IN_MINUTES_1ST_BYTE_OFFSET] << 8) | (logData[offset + FOOTER_DIVE_TIME_RST_IN_MINUTES_2ND_BYTE_OFFSET]));
            return diveLog;
        }
        
        /// <summary>
        /// Reads closing record 4 into the footer using opening record 4's layout. Unlike the
        /// opening parser, it does not copy the log version into FinalLog and does not derive a
        /// sample unit system.
        /// </summary>
        private DiveLog parseClosingRecord4(byte[] logData, uint offset, DiveLog diveLog)
        {
			diveLog.DiveLogFooter.Mode = logData[offset + FOOTER_O2_DECOMPRESSION_MODE];
			diveLog.DiveLogFooter.Co2TempGender = logData[offset + FOOTER_REVO_CO2_TEMP_GENDER];
			diveLog.DiveLogFooter.Co2TempWeight = Convert.ToInt32(logData[offset + FOOTER_CO2_TEMP_WEIGHT_1ST_BYTE_OFFSET] << 8) | Convert.ToInt32(logData[offset + FOOTER_CO2_TEMP_WEIGHT_2ND_BYTE_OFFSET]);
			// Same hundredths pair and two-place rounding as the header value.
			diveLog.DiveLogFooter.InternalBatteryVoltage_d100 = UnitFormatter.Round2DecimalPlaces(((logData[offset + FOOTER_BATTERY_VOLTAGE_1ST_BYTE_OFFSET] << 8) | (logData[offset + FOOTER_BATTERY_VOLTAGE_2ND_BYTE_OFFSET])) * .01f);
			diveLog.DiveLogFooter.BatteryGuageAvailable = logData[offset + FOOTER_BATTERY_GUAGE_AVAILABLE] != 0;
			diveLog.DiveLogFooter.BatteryPercentage = logData[offset + FOOTER_BATTERY_PERCENTAGE];
			diveLog.DiveLogFooter.BatteryType = logData[offset + FOOTER_BATTERY_TYPE];
			diveLog.DiveLogFooter.BatterySetting = logData[offset + FOOTER_BATTERY_TYPE_SETTING];
			diveLog.DiveLogFooter.BatteryWarningLevel = Convert.ToInt32(logData[offset + FOOTER_BATTERY_WARNING_LEVEL_1ST_BYTE_OFFSET] << 8) | Convert.ToInt32(logData[offset + FOOTER_BATTERY_WARNING_LEVEL_2ND_BYTE_OFFSET]);
			diveLog.DiveLogFooter.BatteryCriticalLevel = Convert.ToInt32(logData[offset + FOOTER_BATTERY_CRITICAL_LEVEL_1ST_BYTE_OFFSET] << 8) | Convert.ToInt32(logData[offset + FOOTER_BATTERY_CRITICAL_LEVEL_2ND_BYTE_OFFSET]);
			diveLog.DiveLogFooter.HSI_Trim_Location = logData[offset + FOOTER_HSI_TRIM_LOCATION_SETTING];
			diveLog.DiveLogFooter.LogVersion = logData[offset + FOOTER_LOG_VERSION];
			diveLog.DiveLogFooter.GasState = Convert.ToInt32(logData[offset + FOOTER_GAS_STATE_1ST_BYTE_OFFSET] << 8) | Convert.ToInt32(logData[offset + FOOTER_GAS_STATE_2ND_BYTE_OFFSET]);
			diveLog.DiveLogFooter.TempUnitSystem = logData[offset + FOOTER_CURRENT_TEMPERATURE_UNITS];
			// Fresh lists are created, so a repeated record replaces the entries rather than
			// appending to them.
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
            return diveLog;
        }
        
        /// <summary>
        /// Reads the closing copy of the two tank transmitters' settings. Unlike opening record 5,
        /// it does not read a sample rate, time zone or daylight-savings flag.
        /// </summary>
        private DiveLog parseClosingRecord5(byte[] logData, uint offset, DiveLog diveLog)
        {
			// Uses the same unpadded hex concatenation as the header serials.
			diveLog.DiveLogFooter.AI_T1_SerialNumber = logData[offset + FOOTER_AI_T1_SERIAL_NUMBER_1ST_BYTE_OFFSET].ToString(HEXADECIMAL_FORMAT) + logData[offset + FOOTER_AI_T1_SERIAL_NUMBER_2ND_BYTE_OFFSET].ToString(HEXADECIMAL_FORMAT) + logData[offset + FOOTER_AI_T1_SERIAL_NUMBER_3RD_BYTE_OFFSET].ToString(HEXADECIMAL_FORMAT);
			diveLog.DiveLogFooter.AI_T1_TankSize = Convert.ToInt32((logData[offset + FOOTER_AI_T1_TANK_SIZE_1ST_BYTE_OFFSET] << 8) | (logData[offset + FOOTER_AI_T1_TANK_SIZE_2ND_BYTE_OFFSET]));
			diveLog.DiveLogFooter.AI_T1_MaxPressure = Convert.ToInt32((logData[offset + FOOTER_AI_T1_MAX_PRESSURE_1ST_BYTE_OFFSET] << 8) | (logData[offset + FOOTER_AI_T1_MAX_PRESSURE_2ND_BYTE_OFFSET]));
			diveLog.DiveLogFooter.AI_T1_ReservePressure = Convert.ToInt32((logData[offset + FOOTER_AI_T1_RESERVE_PRESSURE_1ST_BYTE_OFFSET] << 8) | (logData[offset + FOOTER_AI_T1_RESERVE_PRESSURE_2ND_BYTE_OFFSET]));
			diveLog.DiveLogFooter.AI_T2_SerialNumber =  logData[offset + FOOTER_AI_T2_SERIAL_NUMBER_1ST_BYTE_OFFSET].ToString(HEXADECIMAL_FORMAT) + logData[offset + FOOTER_AI_T2_SERIAL_NUMBER_2ND_BYTE_OFFSET].ToString(HEXADECIMAL_FORMAT) + logData[offset + FOOTER_AI_T2_SERIAL_NUMBER_3RD_BYTE_OFFSET].ToString(HEXADECIMAL_FORMAT);
			diveLog.DiveLogFooter.AI_T2_TankSize = Convert.ToInt32((logData[offset + FOOTER_AI_T2_TANK_SIZE_1ST_BYTE_OFFSET] << 8) | (logData[offset + FOOTER_AI_T2_TANK_SIZE_2ND_BYTE_OFFSET]));
			diveLog.DiveLogFooter.AI_T2_MaxPressure = Convert.ToInt32((logData[offset + FOOTER_AI_T2_MAX_PRESSURE_1ST_BYTE_OFFSET] << 8) | (logData[offset + FOOTER_AI_T2_MAX_PRESSURE_2ND_BYTE_OFFSET]));
			diveLog.DiveLogFooter.AI_T2_ReservePressure = Convert.ToInt32((logData[offset + FOOTER_AI_T2_RESERVE_PRESSURE_1ST_BYTE_OFFSET] << 8) | (logData[offset + FOOTER_AI_T2_RESERVE_PRESSURE_2ND_BYTE_OFFSET]));
            return diveLog;
        }
        
        /// <summary>
        /// Builds a new FinalLog from the first 16 bytes of the final record and replaces
        /// diveLog.FinalLog with it. This discards the Product -1 default and the software and log
        /// versions copied from the opening records. The checksum byte is only stored; nothing here
        /// compares it against the data.
        /// </summary>
        private DiveLog parseFinalLog(byte[] logData, uint offset, DiveLog diveLog)
		{
			var finalLog = new FinalLog();
			// The serial is read with byte 5 most significant and byte 2 least, which is the
			// reverse of opening record 1. For example, 0x78 0x56 0x34 0x12 gives 0x12345678.
			finalLog.ComputerSerialNum = Convert.ToUInt32((uint)logData[offset + FINAL_LOG_SERIAL_4] << 24 | (uint)logData[offset + FINAL_LOG_SERIAL_3] << 16 | (uint)logData[offset + FINAL_LOG_SERIAL_2] << 8 | logData[offset + FINAL_LOG_SERIAL_1]);
			// A 24-bit big-endian address from bytes 6-8; for example, 0x01 0x00 0x20 gives 65568.
			finalLog.NextEEPROMAddress = Convert.ToUInt32((uint)logData[offset + FINAL_LOG_NEXT_EEPROM_ADDRESS_1] << 16 | (uint)logData[offset + FINAL_LOG_NEXT_EEPROM_ADDRESS_2] << 8 | logData[offset + FINAL_LOG_NEXT_EEPROM_ADDRESS_3]);
			finalLog.LogChecksum = logData[offset + FINAL_LOG_CHECKSUM];
			finalLog.SoftwareVersion = logData[offset + FINAL_LOG_SOFTWARE_VERSION];
			finalLog.ComputerModel = logData[offset + FINAL_LOG_COMPUTER_MODEL];
			finalLog.LogVersion = logData[offset + FINAL_LOG_LOG_VERSION];
			// A parsed final record sets Product to a byte value from 0 to 255, so -1 after the
			// walk means no final record was found.
			finalLog.Product = logData[offset + FINAL_LOG_PRODUCT];
			// Feature bits form a big-endian 16-bit value from bytes 14-15.
			finalLog.Features = Convert.ToInt32((uint)logData[offset + FINAL_LOG_FEATURES_1] << 8 | logData[offset + FINAL_LOG_FEATURES_2]);

            diveLog.FinalLog = finalLog;
            return diveLog;
        }

        /// <summary>
        /// Wraps recordSize bytes starting at offset in a DiveLogRecord with only RawBytes set, for
        /// record types this parser does not decode. Array.Copy fills a new array, so the record
        /// does not share storage with logData. It throws if fewer than recordSize bytes remain.
        /// </summary>
        private DiveLogRecord parseUnknownRecord(byte[] logData, uint offset, uint recordSize)
        {
            var record = new DiveLogRecord();
            record.RawBytes = new byte[recordSize];
            Array.Copy(logData, offset, record.RawBytes, 0, recordSize);
            return record;
        }
    }
}
