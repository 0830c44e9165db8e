/*
 * Turns one PNFv8 byte buffer into a single DiveLog by walking it in fixed 32-byte slots and
 * dispatching on the first byte of each slot. Opening records 0-5 fill DiveLogHeader, and closing
 * records 0-5 fill DiveLogFooter. Dive sample records become DiveLogRecord entries spaced 10
 * seconds apart, and a 255-then-253 pair marks a 128-byte final record that replaces FinalLog. All
 * parse methods write into the same DiveLog, so a later record overwrites fields an earlier one
 * set. After the walk, applyMetaData overrides serial number, dive number, timestamps and database
 * version from the PNFv8MetaData passed in with the buffer.
 */
using Assets.Scripts.DiveLogParser.Metadata;
using Assets.Scripts.DiveLogParser.Utility;
using Assets.Scripts.Extensions;
using Assets.Scripts.Utility;
using System;
using System.Collections.Generic;

namespace Assets.Scripts.DiveLogParser.PNF
{
    /// <summary>
    /// Holds no state besides constants. Every parse method receives the byte buffer, the start of
    /// one record and the DiveLog being built, writes into it and hands it back, so one instance
    /// can parse any number of buffers in turn.
    /// </summary>
    public class PetrelNativeLogV8Parser : IDiveLogParser
    {

        #region Constants
        // Record type constants
        private const uint LOG_RECORD_TYPE_DIVE_SAMPLE = 1u;
        /// <summary>
        /// Freedive samples have no case in GetDiveLogs, so they are stepped over and never become
        /// DiveLogRecords.
        /// </summary>
        private const uint LOG_RECORD_TYPE_FREEDIVE_SAMPLE = 2u;
        /// <summary>
        /// Opening type codes run 16-23 and closing codes 32-39, so OPENING_n is 16 plus n and
        /// CLOSING_n is 32 plus n. GetDiveLogs has cases only for n from 0 to 5; types 22, 23, 38
        /// and 39 reach the default branch and are stepped over.
        /// </summary>
        private const uint LOG_RECORD_TYPE_OPENING_0 = 16u;
        private const uint LOG_RECORD_TYPE_OPENING_1 = 17u;
        private const uint LOG_RECORD_TYPE_OPENING_2 = 18u;
        private const uint LOG_RECORD_TYPE_OPENING_3 = 19u;
        private const uint LOG_RECORD_TYPE_OPENING_4 = 20u;
        private const uint LOG_RECORD_TYPE_OPENING_5 = 21u;
        private const uint LOG_RECORD_TYPE_OPENING_6 = 22u;
        private const uint LOG_RECORD_TYPE_OPENING_7 = 23u;
        /// <summary>
        /// Closing records 0-5 are read by parseClosingRecord0 to 5 into DiveLogFooter, with byte
        /// layouts that largely mirror the opening records.
        /// </summary>
        private const uint LOG_RECORD_TYPE_CLOSING_0 = 32u;
        private const uint LOG_RECORD_TYPE_CLOSING_1 = 33u;
        private const uint LOG_RECORD_TYPE_CLOSING_2 = 34u;
        private const uint LOG_RECORD_TYPE_CLOSING_3 = 35u;
        private const uint LOG_RECORD_TYPE_CLOSING_4 = 36u;
        private const uint LOG_RECORD_TYPE_CLOSING_5 = 37u;
        private const uint LOG_RECORD_TYPE_CLOSING_6 = 38u;
        private const uint LOG_RECORD_TYPE_CLOSING_7 = 39u;
        /// <summary>
        /// GetDiveLogs has no case for events, button pushes, surface PPO2, tissues or validity
        /// maps, so each such record is stepped over as one 32-byte slot.
        /// </summary>
        private const uint LOG_RECORD_TYPE_INFO_EVENT = 48u;
        private const uint LOG_RECORD_TYPE_DIVECAN_EVENT = 64u;
        private const uint LOG_RECORD_TYPE_BUTTON_PUSH = 80u;
        private const uint LOG_RECORD_TYPE_SURFACE_PPO2 = 96u;
        private const uint LOG_RECORD_TYPE_TISSUES_0 = 112u;
        private const uint LOG_RECORD_TYPE_TISSUES_1 = 113u;
        private const uint LOG_RECORD_TYPE_TISSUES_4 = 116u;
        private const uint LOG_RECORD_TYPE_OPENING_0_VALIDITY_MAP = 128u;
        private const uint LOG_RECORD_TYPE_OPENING_7_VALIDITY_MAP = 135u;
        private const uint LOG_RECORD_TYPE_DIVE_SAMPLE_VALIDITY_MAP = 136u;
        /// <summary>
        /// A final record starts with 255 followed by 253; a 255 alone is stepped over like any
        /// other unhandled slot.
        /// </summary>
        private const uint LOG_RECORD_TYPE_FINAL_LOG_BYTE_1 = 255u;
        private const uint LOG_RECORD_TYPE_FINAL_LOG_BYTE_2 = 253u;

        // Dive sample masks
        private const uint CIRCUIT_MASK = 1u;
        private const uint GASSWITCH_MASK = 1u;
        private const uint SETPOINTTYPE_MASK = 1u;
        private const uint EXTERNALPPO2_MASK = 1u;
        /// <summary>
        /// Two bits wide, so the solenoid count taken from bits 6 and 7 of sample byte 12 ranges 0
        /// to 3; the one-bit masks above each keep a single flag.
        /// </summary>
        private const uint SOLENOIDFIREDCOUNT_MASK = 3u;
        private const uint BATTERYVOLTAGE_MASK = 255u;

        // Dive sample data block offsets
        private const uint DIVE_SAMPLE_IDENTIFIER_OFFSET = 0u;
        /// <summary>
        /// Positions inside one 32-byte dive sample record, counted from the type byte at 0.
        /// Two-byte fields are big-endian, the 1ST byte being the high one: depth bytes 0x01,0x2C
        /// give 300.
        /// </summary>
        private const uint DEPTH_1ST_BYTE_OFFSET = 1u;
        private const uint DEPTH_2ND_BYTE_OFFSET = 2u;
        private const uint NEXTSTOPDEPTH_1ST_BYTE_OFFSET = 3u;
        private const uint NEXTSTOPDEPTH_2ND_BYTE_OFFSET = 4u;
        private const uint TIMETOSURFACE_1ST_BYTE_OFFSET = 5u;
        private const uint TIMETOSURFACE_2ND_BYTE_OFFSET = 6u;
        /// <summary>
        /// Single-byte fields in hundredths: parseDiveSample multiplies the average PPO2 byte by
        /// 0.01, so 98 becomes 0.98.
        /// </summary>
        private const uint AVERAGEPPO2_OFFSET = 7u;
        private const uint CURRENTGASO2PERCENT_OFFSET = 8u;
        private const uint CURRENTGASHEPERCENT_OFFSET = 9u;
        /// <summary>
        /// Byte 10 is shared: parseDiveSample stores it as the no-deco limit when the next stop
        /// depth is 0 and as the next stop time otherwise.
        /// </summary>
        private const uint CURRENTNODECOLIMIT_OFFSET = 10u;
        /// <summary>
        /// Byte 12 is a bit field. Bits 0-4 and 6-7 hold gas switch needed, external PPO2, setpoint
        /// type, circuit switch type, circuit mode and solenoid count.
        /// </summary>
        private const uint GAS_OFFSET = 12u;
        private const uint SENSOR1MILLIVOLTS_OFFSET = 13u;
        private const uint WATERTEMPERATURE_OFFSET = 14u;
        private const uint SENSOR2MILLIVOLTS_OFFSET = 15u;
        private const uint SENSOR3MILLIVOLTS_OFFSET = 16u;
        /// <summary>
        /// Battery voltage spans 17 (high) and 18 (low) and is divided by 100 in parseDiveSample,
        /// so 0x01,0x72 reads as 3.70.
        /// </summary>
        private const uint BATTERYVOLTAGE_OFFSET_MSB = 17u;
        private const uint BATTERYVOLTAGE_OFFSET_LSB = 18u;
        private const uint CURRENTPPO2SETPOINT_OFFSET = 19u;
        /// <summary>
        /// The sensor word at 20-21 and the one at 28-29 share a layout. parseDiveSample splits
        /// each into its top four bits and its low twelve bits, and the word for sensor 1 comes
        /// before the one for sensor 0 in the record.
        /// </summary>
        private const uint WAI_SENSOR_1_1ST_BYTE_OFFSET = 20u;
        private const uint WAI_SENSOR_1_2ND_BYTE_OFFSET = 21u;
        private const uint WAI_GAS_TIME_REMAIN_SENSOR_OFFSET = 22u;
        private const uint WAI_SENSOR_0_1ST_BYTE_OFFSET = 28u;
        private const uint WAI_SENSOR_0_2ND_BYTE_OFFSET = 29u;
        /// <summary>
        /// Constants are listed by field, not by position, so offsets 23-27 appear here between the
        /// sensor offsets 22 and 28.
        /// </summary>
        private const uint CENTRALNERVOUSSYSTEMPERCENTAGE_OFFSET = 23u;
        private const uint DECOCEILING_OFFSET = 24u;
        private const uint GF99_OFFSET = 25u;
        private const uint ATPLUSFIVE_1ST_BYTE_OFFSET = 26u;
        private const uint ATPLUSFIVE_2ND_BYTE_OFFSET = 27u;
        /// <summary>
        /// Bytes 30-31 form a 16-bit value that parseDiveSample keeps in hundredths as SAC and also
        /// passes to DiveLogUtil.ParseSacMessage.
        /// </summary>
        private const uint RESPIRATORY_MINUTE_VOLUME_1ST_BYTE_OFFSET = 30u;
        private const uint RESPIRATORY_MINUTE_VOLUME_2ND_BYTE_OFFSET = 31u;

        // Footer offsets
        private const uint FOOTER_OPENING_0_OFFSET = 0u;
        /// <summary>
        /// These step by PNF_RECORD_SIZE: FOOTER_OPENING_n_OFFSET is n times 32, so 224 is the
        /// start of the eighth 32-byte slot.
        /// </summary>
        private const uint FOOTER_OPENING_1_OFFSET = 32u;
        private const uint FOOTER_OPENING_2_OFFSET = 64u;
        private const uint FOOTER_OPENING_3_OFFSET = 96u;
        private const uint FOOTER_OPENING_4_OFFSET = 128u;
        private const uint FOOTER_OPENING_5_OFFSET = 160u;
        private const uint FOOTER_OPENING_6_OFFSET = 192u;
        private const uint FOOTER_OPENING_7_OFFSET = 224u;
        private const uint FOOTER_RECORD_TYPE_OPENING_OFFSET = 0u;
        /// <summary>
        /// Footer positions index one closing record from its type byte at 0, so data fields start
        /// at 1 or later; the dive number sits at 2-3, high byte first.
        /// </summary>
        private const uint FOOTER_DIVE_NUMBER_OFFSET_1ST_BYTE = 2u;
        private const uint FOOTER_DIVE_NUMBER_OFFSET_2ND_BYTE = 3u;
        private const uint FOOTER_MAX_DIVE_DEPTH_1ST_BYTE = 4u;
        private const uint FOOTER_MAX_DIVE_DEPTH_2ND_BYTE = 5u;
        /// <summary>
        /// Dive time spans three bytes. parseClosingRecord0 uses only the low four bits of the
        /// first one, giving a 20-bit count of seconds.
        /// </summary>
        private const uint FOOTER_DIVE_TIME_OFFSET_1ST_BYTE = 6u;
        private const uint FOOTER_DIVE_TIME_OFFSET_2ND_BYTE = 7u;
        private const uint FOOTER_DIVE_TIME_OFFSET_3RD_BYTE = 8u;
        private const uint FOOTER_INTERNAL_BATTERY_VOLTAGE_OFFSET = 9u;
        private const uint FOOTER_CNS_PERCENT_OFFSET_1ST_BYTE = 10u;
        private const uint FOOTER_CNS_PERCENT_OFFSET_2ND_BYTE = 11u;
        private const uint FOOTER_TIME_STAMP_OFFSET_1ST_BYTE = 12u;
        private const uint FOOTER_TIME_STAMP_OFFSET_2ND_BYTE = 13u;
        private const uint FOOTER_TIME_STAMP_OFFSET_3RD_BYTE = 14u;
        private const uint FOOTER_TIME_STAMP_OFFSET_4TH_BYTE = 15u;
        private const uint FOOTER_O2_SENSOR_STATUS_OFFSET = 16u;
        private const uint FOOTER_LOW_PPO2_SET_POINT_OFFSET = 17u;
        private const uint FOOTER_HIGH_PPO2_SET_POINT_OFFSET = 18u;
        private const uint FOOTER_FIRMWARE_VERSION_OFFSET = 19u;
        private const uint FOOTER_OC_GAS_0_O2PERCENT_OFFSET = 20u;
        private const uint FOOTER_OC_GAS_1_O2PERCENT_OFFSET = 21u;
        private const uint FOOTER_OC_GAS_2_O2PERCENT_OFFSET = 22u;
        private const uint FOOTER_OC_GAS_3_O2PERCENT_OFFSET = 23u;
        private const uint FOOTER_OC_GAS_4_O2PERCENT_OFFSET = 24u;
        private const uint FOOTER_CC_GAS_0_O2PERCENT_OFFSET = 25u;
        private const uint FOOTER_CC_GAS_1_O2PERCENT_OFFSET = 26u;
        private const uint FOOTER_CC_GAS_2_O2PERCENT_OFFSET = 27u;
        private const uint FOOTER_CC_GAS_3_O2PERCENT_OFFSET = 28u;
        private const uint FOOTER_CC_GAS_4_O2PERCENT_OFFSET = 29u;
        private const uint FOOTER_OC_GAS_0_HEPERCENT_OFFSET = 30u;
        private const uint FOOTER_OC_GAS_1_HEPERCENT_OFFSET = 31u;
        /// <summary>
        /// Numbering restarts at 1 here because these fields sit in the next closing record, whose
        /// byte 0 is again its type byte.
        /// </summary>
        private const uint FOOTER_OC_GAS_2_HEPERCENT_OFFSET = 1u;
        private const uint FOOTER_OC_GAS_3_HEPERCENT_OFFSET = 2u;
        private const uint FOOTER_OC_GAS_4_HEPERCENT_OFFSET = 3u;
        private const uint FOOTER_CC_GAS_0_HEPERCENT_OFFSET = 4u;
        private const uint FOOTER_CC_GAS_1_HEPERCENT_OFFSET = 5u;
        private const uint FOOTER_CC_GAS_2_HEPERCENT_OFFSET = 6u;
        private const uint FOOTER_CC_GAS_3_HEPERCENT_OFFSET = 7u;
        private const uint FOOTER_CC_GAS_4_HEPERCENT_OFFSET = 8u;
        private const uint FOOTER_SWITCH_UP_SETTING_OFFSET = 9u;
        private const uint FOOTER_SWITCH_UP_DEPTH_OFFSET = 10u;
        private const uint FOOTER_SWITCH_DOWN_SETTING_OFFSET = 11u;
        private const uint FOOTER_SWITCH_DOWN_DEPTH_OFFSET = 12u;
        private const uint FOOTER_O2_SENSOR_MODE_OFFSET = 13u;
        private const uint FOOTER_GRADIENT_FACTOR_LOW = 14u;
        private const uint FOOTER_GRADIENT_FACTOR_HIGH = 15u;
        private const uint FOOTER_SURFACE_PRESSURE_1ST_BYTE_OFFSET = 16u;
        private const uint FOOTER_SURFACE_PRESSURE_2ND_BYTE_OFFSET = 17u;
        /// <summary>
        /// Another restart: error flags and acknowledgements fill closing record 2 as four 4-byte
        /// fields at 1-4, 5-8, 9-12 and 13-16.
        /// </summary>
        private const uint FOOTER_ERROR_FLAGS_0_1ST_BYTE_OFFSET = 1u;
        private const uint FOOTER_ERROR_FLAGS_0_2ND_BYTE_OFFSET = 2u;
        private const uint FOOTER_ERROR_FLAGS_0_3RD_BYTE_OFFSET = 3u;
        private const uint FOOTER_ERROR_FLAGS_0_4TH_BYTE_OFFSET = 4u;
        private const uint FOOTER_ERROR_FLAGS_1_1ST_BYTE_OFFSET = 5u;
        private const uint FOOTER_ERROR_FLAGS_1_2ND_BYTE_OFFSET = 6u;
        private const uint FOOTER_ERROR_FLAGS_1_3RD_BYTE_OFFSET = 7u;
        private const uint FOOTER_ERROR_FLAGS_1_4TH_BYTE_OFFSET = 8u;
        private const uint FOOTER_ERROR_ACKS_0_1ST_BYTE_OFFSET = 9u;
        private const uint FOOTER_ERROR_ACKS_0_2ND_BYTE_OFFSET = 10u;
        private const uint FOOTER_ERROR_ACKS_0_3RD_BYTE_OFFSET = 11u;
        private const uint FOOTER_ERROR_ACKS_0_4TH_BYTE_OFFSET = 12u;
        private const uint FOOTER_ERROR_ACKS_1_1ST_BYTE_OFFSET = 13u;
        private const uint FOOTER_ERROR_ACKS_1_2ND_BYTE_OFFSET = 14u;
        private const uint FOOTER_ERROR_ACKS_1_3RD_BYTE_OFFSET = 15u;
        private const uint FOOTER_ERROR_ACKS_1_4TH_BYTE_OFFSET = 16u;
        private const uint FOOTER_DECO_MODEL = 18u;
        private const uint FOOTER_VPMB_CONSERVATISM = 19u;
        private const uint FOOTER_SOLENOID_DEPTH_COMPENSATION = 20u;
        private const uint FOOTER_OCSC_MINIMUM_PPO2 = 21u;
        private const uint FOOTER_OCSC_MAXIMUM_PPO2 = 22u;
        private const uint FOOTER_OCSC_DECO_PPO2 = 23u;
        private const uint FOOTER_CC_MINIMUM_PPO2 = 24u;
        private const uint FOOTER_CC_MAXIMUM_PPO2 = 25u;
        private const uint FOOTER_SENSOR_DISPLAY = 26u;
        private const uint FOOTER_DECO_VIOLATED_MESSAGE = 27u;
        private const uint FOOTER_LAST_STOP_DEPTH = 28u;
        /// <summary>
        /// End dive delay is a 16-bit big-endian value across bytes 29 and 30.
        /// </summary>
        private const uint FOOTER_END_DIVE_DELAY_1ST_BYTE_OFFSET = 29u;
        private const uint FOOTER_END_DIVE_DELAY_2ND_BYTE_OFFSET = 30u;
        private const uint FOOTER_CLOCK_FORMAT = 31u;
        /// <summary>
        /// Closing record 3 begins here; its fields run from position 1 to 31.
        /// </summary>
        private const uint FOOTER_TITLE_COLOUR = 1u;
        private const uint FOOTER_SHOW_PPO2_IN_OC_MODE = 2u;
        private const uint FOOTER_SALINITY_1ST_BYTE_OFFSET = 3u;
        private const uint FOOTER_SALINITY_2ND_BYTE_OFFSET = 4u;
        private const uint FOOTER_GFS_VALUE = 5u;
        private const uint FOOTER_CALIBRATION_STATUS = 6u;
        private const uint FOOTER_SENSOR_1_CALIBRATION_VALUE_1ST_BYTE_OFFSET = 7u;
        private const uint FOOTER_SENSOR_1_CALIBRATION_VALUE_2ND_BYTE_OFFSET = 8u;
        private const uint FOOTER_SENSOR_2_CALIBRATION_VALUE_1ST_BYTE_OFFSET = 9u;
        private const uint FOOTER_SENSOR_2_CALIBRATION_VALUE_2ND_BYTE_OFFSET = 10u;
        private const uint FOOTER_SENSOR_3_CALIBRATION_VALUE_1ST_BYTE_OFFSET = 11u;
        private const uint FOOTER_SENSOR_3_CALIBRATION_VALUE_2ND_BYTE_OFFSET = 12u;
        private const uint FOOTER_SENSOR_1_ADC_OFFSET = 13u;
        private const uint FOOTER_SENSOR_2_ADC_OFFSET = 14u;
        private const uint FOOTER_SENSOR_3_ADC_OFFSET = 15u;
        private const uint FOOTER_RMS_TEMP_ENABLED = 16u;
        private const uint FOOTER_RMS_WARMUP_FLAGS = 17u;
        private const uint FOOTER_RMS_READY_FLAGS = 18u;
        private const uint FOOTER_RMS_SCRUBBER_STATE = 19u;
        private const uint FOOTER_CURRENT_RCT_IN_MINUTES_1ST_BYTE_OFFSET = 20u;
        private const uint FOOTER_CURRENT_RCT_IN_MINUTES_2ND_BYTE_OFFSET = 21u;
        private const uint FOOTER_CURRENT_RST_IN_MINUTES_1ST_BYTE_OFFSET = 22u;
        private const uint FOOTER_CURRENT_RST_IN_MINUTES_2ND_BYTE_OFFSET = 23u;
        private const uint FOOTER_MINIMUM_RCT_IN_MINUTES_1ST_BYTE_OFFSET = 24u;
        private const uint FOOTER_MINIMUM_RCT_IN_MINUTES_2ND_BYTE_OFFSET = 25u;
        private const uint FOOTER_DIVE_TIME_RCT_IN_MINUTES_1ST_BYTE_OFFSET = 26u;
        private const uint FOOTER_DIVE_TIME_RCT_IN_MINUTES_2ND_BYTE_OFFSET = 27u;
        private const uint FOOTER_MINIMUM_RST_IN_MINUTES_1ST_BYTE_OFFSET = 28u;
        private const uint FOOTER_MINIMUM_RST_IN_MINUTES_2ND_BYTE_OFFSET = 29u;
        private const uint FOOTER_DIVE_TIME_RST_IN_MINUTES_1ST_BYTE_OFFSET = 30u;
        private const uint FOOTER_DIVE_TIME_RST_IN_MINUTES_2ND_BYTE_OFFSET = 31u;
        /// <summary>
        /// Closing record 4 begins here; its two-byte battery, weight, level and gas state fields
        /// are each read high byte first.
        /// </summary>
        private const uint FOOTER_O2_DECOMPRESSION_MODE = 1u;
        private const uint FOOTER_REVO_CO2_TEMP_GENDER = 2u;
        private const uint FOOTER_CO2_TEMP_WEIGHT_1ST_BYTE_OFFSET = 3u;
        private const uint FOOTER_CO2_TEMP_WEIGHT_2ND_BYTE_OFFSET = 4u;
        private const uint FOOTER_BATTERY_VOLTAGE_1ST_BYTE_OFFSET = 5u;
        private const uint FOOTER_BATTERY_VOLTAGE_2ND_BYTE_OFFSET = 6u;
        private const uint FOOTER_BATTERY_GUAGE_AVAILABLE = 7u;
        private const uint FOOTER_BATTERY_PERCENTAGE = 8u;
        private const uint FOOTER_BATTERY_TYPE = 9u;
        private const uint FOOTER_BATTERY_TYPE_SETTING = 10u;
        private const uint FOOTER_BATTERY_WARNING_LEVEL_1ST_BYTE_OFFSET = 11u;
        private const uint FOOTER_BATTERY_WARNING_LEVEL_2ND_BYTE_OFFSET = 12u;
        private const uint FOOTER_BATTERY_CRITICAL_LEVEL_1ST_BYTE_OFFSET = 13u;
        private const uint FOOTER_BATTERY_CRITICAL_LEVEL_2ND_BYTE_OFFSET = 14u;
        private const uint FOOTER_HSI_TRIM_LOCATION_SETTING = 15u;
        private const uint FOOTER_LOG_VERSION = 16u;
        private const uint FOOTER_GAS_STATE_1ST_BYTE_OFFSET = 17u;
        private const uint FOOTER_GAS_STATE_2ND_BYTE_OFFSET = 18u;
        private const uint FOOTER_CURRENT_TEMPERATURE_UNITS = 19u;
        private const uint FOOTER_ERROR_FLAGS_2_1ST_BYTE_OFFSET = 20u;
        private const uint FOOTER_ERROR_FLAGS_2_2ND_BYTE_OFFSET = 21u;
        private const uint FOOTER_ERROR_FLAGS_2_3RD_BYTE_OFFSET = 22u;
        private const uint FOOTER_ERROR_FLAGS_2_4TH_BYTE_OFFSET = 23u;
        private const uint FOOTER_ERROR_ACKS_2_1ST_BYTE_OFFSET = 24u;
        private const uint FOOTER_ERROR_ACKS_2_2ND_BYTE_OFFSET = 25u;
        private const uint FOOTER_ERROR_ACKS_2_3RD_BYTE_OFFSET = 26u;
        private const uint FOOTER_ERROR_ACKS_2_4TH_BYTE_OFFSET = 27u;
        private const uint FOOTER_AI_MODE = 28u;
        private const uint FOOTER_GTR_MODE = 29u;
        private const uint FOOTER_AI_UNIT = 30u;
        private const uint FOOTER_UNUSED = 31u;
        /// <summary>
        /// Closing record 5 holds two tank blocks of nine bytes, the first at 1-9 and the second at
        /// 10-18. Each block is a three-byte serial followed by three 16-bit values.
        /// </summary>
        private const uint FOOTER_AI_T1_SERIAL_NUMBER_1ST_BYTE_OFFSET = 1u;
        private const uint FOOTER_AI_T1_SERIAL_NUMBER_2ND_BYTE_OFFSET = 2u;
        private const uint FOOTER_AI_T1_SERIAL_NUMBER_3RD_BYTE_OFFSET = 3u;
        private const uint FOOTER_AI_T1_TANK_SIZE_1ST_BYTE_OFFSET = 4u;
        private const uint FOOTER_AI_T1_TANK_SIZE_2ND_BYTE_OFFSET = 5u;
        private const uint FOOTER_AI_T1_MAX_PRESSURE_1ST_BYTE_OFFSET = 6u;
        private const uint FOOTER_AI_T1_MAX_PRESSURE_2ND_BYTE_OFFSET = 7u;
        private const uint FOOTER_AI_T1_RESERVE_PRESSURE_1ST_BYTE_OFFSET = 8u;
        private const uint FOOTER_AI_T1_RESERVE_PRESSURE_2ND_BYTE_OFFSET = 9u;
        private const uint FOOTER_AI_T2_SERIAL_NUMBER_1ST_BYTE_OFFSET = 10u;
        private const uint FOOTER_AI_T2_SERIAL_NUMBER_2ND_BYTE_OFFSET = 11u;
        private const uint FOOTER_AI_T2_SERIAL_NUMBER_3RD_BYTE_OFFSET = 12u;
        private const uint FOOTER_AI_T2_TANK_SIZE_1ST_BYTE_OFFSET = 13u;
        private const uint FOOTER_AI_T2_TANK_SIZE_2ND_BYTE_OFFSET = 14u;
        private const uint FOOTER_AI_T2_MAX_PRESSURE_1ST_BYTE_OFFSET = 15u;
        private const uint FOOTER_AI_T2_MAX_PRESSURE_2ND_BYTE_OFFSET = 16u;
        private const uint FOOTER_AI_T2_RESERVE_PRESSURE_1ST_BYTE_OFFSET = 17u;
        private const uint FOOTER_AI_T2_RESERVE_PRESSURE_2ND_BYTE_OFFSET = 18u;

        // Header offsets
        private const int HEADER_DIVE_NUMBER_OFFSET_1ST_BYTE = 2;
        /// <summary>
        /// Header positions index one opening record from its type byte at 0. Names for opening
        /// record 0 begin with the dive number at 2-3, high byte first.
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
        /// <summary>
        /// Numbering restarts at 1 because the remaining helium percentages and the settings after
        /// them sit in opening record 1.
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
        // Serial number offsets
        private const int HEADER_SERIAL_NUMBER_1ST_BYTE_OFFSET = 18;
        /// <summary>
        /// Bytes 18-21 of opening record 1 hold the computer serial, combined big-endian in
        /// parseOpeningRecord1.
        /// </summary>
        private const int HEADER_SERIAL_NUMBER_2ND_BYTE_OFFSET = 19;
        private const int HEADER_SERIAL_NUMBER_3RD_BYTE_OFFSET = 20;
        private const int HEADER_SERIAL_NUMBER_4TH_BYTE_OFFSET = 21;

        /// <summary>
        /// Opening record 2 begins here: two error-flag fields and two acknowledgement fields of
        /// four bytes each, 1-4, 5-8, 9-12 and 13-16.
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
        /// Opening record 3 begins here, from title colour at 1 to the dive-time RST pair at 30-31.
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
        /// Opening record 4 begins here; the same positions are reused by the FOOTER_ constants for
        /// closing record 4.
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
        /// Opening record 5 begins here, with two nine-byte tank blocks at 1-9 and 10-18.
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

        // Final log offsets
        private const int FINAL_LOG_RECORD_ID_1 = 0;
        /// <summary>
        /// Positions in the 128-byte final record; only bytes 0 to 15 are named and read. The four
        /// serial bytes are combined little-endian, unlike the big-endian header fields.
        /// </summary>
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

        private const string HEXADECIMAL_FORMAT = "X";  // String formatter for converting values from DEC to HEX

        private const uint DIVE_NUMBER_VALID = 255u;
        private const uint SELECTIVE_LOG_DATA_LENGTH = 32u;
        /// <summary>
        /// Four 32-byte slots. GetDiveLogs advances by this amount after parsing a final record so
        /// its inner bytes are not read as type bytes.
        /// </summary>
        private const uint FINAL_RECORD_LENGTH = 128u;
        private const uint INFO_EVENTS_LENGTH = 2560u;
        private const int RECORD_TIME_INCREMENT = 10;
        private const uint O2_SENSOR_1_MASK = 1u;
        private const uint O2_SENSOR_2_MASK = 2u;
        private const uint O2_SENSOR_3_MASK = 4u;
        private const uint PREDATOR_FRMT_6_SELECTIVE_BATTERYVOLTAGE_1ST_BYTE_OFFSET = 16u;
        private const uint PREDATOR_FRMT_6_SELECTIVE_BATTERYVOLTAGE_2ND_BYTE_OFFSET = 17u;
        private const uint PREDATOR_FRMT_6_CIRCUIT_MASK = 1u;
        /// <summary>
        /// Every slot except the final record is 32 bytes; GetDiveLogs uses this as its step for
        /// all other branches.
        /// </summary>
        private const uint PNF_RECORD_SIZE = 32u;
        #endregion

        #region IDiveLogParentMethods
        /// <summary>
        /// Walks the buffer from offset 0. The type byte at each slot picks a parser, which reads
        /// fields at fixed positions relative to that slot, and the offset then moves 32 bytes, or
        /// 128 for a final record. Header and footer fields accumulate in one DiveLog, samples
        /// accumulate in a local list, and metadata is applied last so it wins over values read
        /// from the bytes. An empty buffer yields one DiveLog with no records, only constructed
        /// defaults plus metadata.
        /// </summary>
        public List<DiveLog> GetDiveLogs(RawDiveLog rawDiveLog)
        {
            // A null rawDiveLog throws NullReferenceException here, before the metadata checks
            // run.
            IDiveLogMetaData metaData = rawDiveLog.MetaData;
            byte[] diveLogBytes = rawDiveLog.DiveLogBytes;

            if (metaData == null) { throw new ArgumentNullException("metaData"); }
            // The comparison is on the exact runtime type, so a subclass of PNFv8MetaData is
            // rejected with ArgumentException as well.
            if (metaData.GetType() != typeof(PNFv8MetaData))
            {
                throw new ArgumentException("PNFv8 parser expects a PNFv8Metadata, but was handed a " + metaData.GetType());
            }


            PNFv8MetaData parsedMetaData = (PNFv8MetaData)metaData;
            
            // Product starts at -1 as a marker; applyMetaData fills it from the hardware type only
            // while it still holds -1.
            DiveLog diveLog = new DiveLog()
            {
                DiveLogHeader = new DiveLogHeader(),
                FinalLog = new FinalLog() 
                { 
                    Product = -1
                },
                DiveLogFooter = new DiveLogFooter()
            };
            // Note: PNF logs don't specify sample rate, so a default is configured.
            diveLog.DiveLogHeader.SampleRateMs = 10000;
            // Offsets are absolute positions in diveLogBytes. Every branch moves by a whole slot,
            // so an unknown or corrupt type byte skips that slot without shifting where later
            // slots start.
            uint offset = 0;
            List<DiveLogRecord> diveLogRecords = new List<DiveLogRecord>();
            // Every branch advances offset by at least 32, so the loop ends once offset reaches or
            // passes the length. Parsers index up to offset + 31 without a length check, so a
            // short last slot carrying a parsed type throws IndexOutOfRangeException. A null
            // DiveLogBytes throws NullReferenceException on Length.
            while (offset < diveLogBytes.Length)
            {
                uint headerType = diveLogBytes[offset];

                switch (headerType)
                {
                    case LOG_RECORD_TYPE_OPENING_0:
                        // Parsers return the DiveLog they were given, so diveLog stays one object
                        // throughout. A repeated opening record of the same type overwrites the
                        // fields the earlier one set.
                        diveLog = parseOpeningRecord0(diveLogBytes, offset, diveLog);

                        // Move the offset ahead 32 bytes, the length of the record
                        offset += PNF_RECORD_SIZE;
                        break;
                    case LOG_RECORD_TYPE_OPENING_1:
                        diveLog = parseOpeningRecord1(diveLogBytes, offset, diveLog);

                        // Move the offset ahead 32 bytes, the length of the record
                        offset += PNF_RECORD_SIZE;
                        break;
                    case LOG_RECORD_TYPE_OPENING_2:
                        diveLog = parseOpeningRecord2(diveLogBytes, offset, diveLog);

                        // Move the offset ahead 32 bytes, the length of the record
                        offset += PNF_RECORD_SIZE;
                        break;
                    case LOG_RECORD_TYPE_OPENING_3:
                        diveLog = parseOpeningRecord3(diveLogBytes, offset, diveLog);

                        // Move the offset ahead 32 bytes, the length of the record
                        offset += PNF_RECORD_SIZE;
                        break;
                    case LOG_RECORD_TYPE_OPENING_4:
                        diveLog = parseOpeningRecord4(diveLogBytes, offset, diveLog);

                        // Move the offset ahead 32 bytes, the length of the record
                        offset += PNF_RECORD_SIZE;
                        break;
                    case LOG_RECORD_TYPE_OPENING_5:
                        diveLog = parseOpeningRecord5(diveLogBytes, offset, diveLog);

                        // Move the offset ahead 32 bytes, the length of the record
                        offset += PNF_RECORD_SIZE;
                        break;
                    case LOG_RECORD_TYPE_DIVE_SAMPLE:
                        // the dive samples don't have a timetick; they are taken 10 seconds apart.
                        int diveSampleInterval = 10;
                        // Time is the number of samples already collected times 10 seconds, so the
                        // first sample is at 0, the second at 10 and the fifth at 40. Records of
                        // other types between samples add no time, matching the 10000 ms
                        // SampleRateMs set above.
                        diveLogRecords.Add(parseDiveSample(diveLogBytes, offset, diveLogRecords.Count * diveSampleInterval));
                        // Move the offset ahead 32 bytes, the length of the record
                        offset += PNF_RECORD_SIZE;
                        break;
                    case LOG_RECORD_TYPE_CLOSING_0:
                        diveLog = parseClosingRecord0(diveLogBytes, offset, diveLog);
                        offset += PNF_RECORD_SIZE;
                        break;
                    case LOG_RECORD_TYPE_CLOSING_1:
                        diveLog = parseClosingRecord1(diveLogBytes, offset, diveLog);
                        offset += PNF_RECORD_SIZE;
                        break;
                    case LOG_RECORD_TYPE_CLOSING_2:
                        diveLog = parseClosingRecord2(diveLogBytes, offset, diveLog);
                        offset += PNF_RECORD_SIZE;
                        break;
                    case LOG_RECORD_TYPE_CLOSING_3:
                        diveLog = parseClosingRecord3(diveLogBytes, offset, diveLog);
                        offset += PNF_RECORD_SIZE;
                        break;
                    case LOG_RECORD_TYPE_CLOSING_4:
                        diveLog = parseClosingRecord4(diveLogBytes, offset, diveLog);
                        offset += PNF_RECORD_SIZE;
                        break;
                    case LOG_RECORD_TYPE_CLOSING_5:
                        diveLog = parseClosingRecord5(diveLogBytes, offset, diveLog);
                        offset += PNF_RECORD_SIZE;
                        break;
                    case LOG_RECORD_TYPE_FINAL_LOG_BYTE_1:
                        // A slot starting with 255 is a final record only when the next byte is
                        // 253. If the 255 is the buffer's last byte, reading offset + 1 throws
                        // IndexOutOfRangeException.
                        if (diveLogBytes[offset + 1] == LOG_RECORD_TYPE_FINAL_LOG_BYTE_2)
                        {
                            diveLog = parseFinalLog(diveLogBytes, offset, diveLog);
                            // The final record covers four slots, so the offset skips all 128
                            // bytes at once.
                            offset += FINAL_RECORD_LENGTH;
                        }
                        else
                        {
                            // Without the 253 the slot is handled like an unknown type.
                            offset += PNF_RECORD_SIZE;
                        }
                        break;
                    default:
                        // Records without parsed content (events, validity maps, tissues, ...) are skipped
                        offset += PNF_RECORD_SIZE;
                        break;
                }
            }
            // Samples stay in buffer order, which is also their time order because each time is
            // derived from the list count.
            diveLog.DiveLogRecords = diveLogRecords;
            // Apply overlapping meta-data
            diveLog = applyMetaData(diveLog, parsedMetaData);

            // The result holds exactly one DiveLog; the whole buffer is treated as a single dive.
            return new List<DiveLog>() { diveLog };
        }
        #endregion

        /// <summary>
        /// Runs after all records are parsed so metadata replaces values read from the bytes.
        /// Serial number, dive number and database version are overwritten, and product is filled
        /// only as a fallback. Both timestamps are moved so the header equals DiveStartTime while
        /// the footer keeps its distance from the header.
        /// </summary>
        private DiveLog applyMetaData(DiveLog diveLog, PNFv8MetaData metaData)
        {
            // Replaces any serial stored by opening record 1 or by a final record.
            diveLog.FinalLog.ComputerSerialNum = metaData.SerialNumber;
            // Replaces the dive number read from bytes 2-3 of opening record 0.
            diveLog.DiveLogHeader.DiveNumber = (int)metaData.DiveNumber;
            

            // The helper maps the metadata hardware type to a product number; a result of -1 is
            // treated as no match and leaves Product as it is.
            int product = Assets.Scripts.Extensions.FinalLogExtensions.GetProductFromHardwareType(metaData.HardwareType);
            // Product is still -1 only when no final record was parsed, because parseFinalLog
            // installs a new FinalLog whose Product is a byte from 0 to 255. A final record in the
            // buffer therefore wins over the hardware type.
            if (diveLog.FinalLog.Product == -1 && product != -1)
            {
                // only populate product if not already found in data by another parser.
                diveLog.FinalLog.Product = product;
            }

            // Unsigned gap between footer and header timestamps: header 5000 and footer 8600 give
            // 3600. If the footer is the smaller value, the subtraction wraps modulo 2^32 in the
            // default unchecked context. Adding it back below wraps the same way, so the footer
            // ends up DiveStartTime minus that gap.
            uint offset = diveLog.DiveLogFooter.Timestamp - diveLog.DiveLogHeader.Timestamp;
            diveLog.DiveLogHeader.Timestamp = metaData.DiveStartTime;
            // With a start time of 20000 and a gap of 3600, the footer becomes 23600.
            diveLog.DiveLogFooter.Timestamp = metaData.DiveStartTime + offset;

            // DbVersion comes only from metadata; no record in the bytes sets it.
            diveLog.DbVersion = metaData.DbVersion;


            return diveLog;
        }

        #region parseOpeningRecord
        /// <summary>
        /// Fills the first block of header fields from opening record 0: dive number, gradient
        /// factors, surface time, unit system, battery, CNS, start timestamp, sensor status,
        /// setpoints, firmware byte and the first gas percentages. Positions are literal byte
        /// indexes from the record's type byte, and multi-byte values are big-endian.
        /// </summary>
        private DiveLog parseOpeningRecord0(byte[] logData, uint offset, DiveLog diveLog)
        {
            var diveLogHeader = diveLog.DiveLogHeader;
            

            // Bytes 0x01,0x2C give 300; applyMetaData later overwrites this with the metadata dive
            // number.
            diveLogHeader.DiveNumber = Convert.ToInt32((logData[offset + 2] << 8) | (logData[offset + 3]));
            
            diveLogHeader.GradientFactorLow = logData[offset + 4];
            diveLogHeader.GradientFactorHigh = logData[offset + 5];

            // 16-bit big-endian and unscaled: bytes 0x00,0x5A give 90.
            diveLogHeader.SurfaceTime = Convert.ToInt32((logData[offset + 6] << 8) | (logData[offset + 7]));

            // Stored raw. parseOpeningRecord4 copies this value into DiveSampleUnitSystem for most
            // modes, so that copy only sees it when this record comes first in the buffer.
            diveLogHeader.DepthUnitSystem = logData[offset + 8];

            // One byte in tenths of a volt: 37 gives 3.7.
            diveLogHeader.InternalBatteryVoltage = logData[offset + 9] * 0.1f;
            // Two-byte big-endian integer kept unscaled.
            diveLogHeader.CnsPercent = Convert.ToInt32((logData[offset + 10] << 8) | (logData[offset + 11]));

            // 32-bit big-endian. The top byte shifted by 24 can land in the int sign bit, and the
            // uint cast keeps the bits, so 0x80,0x00,0x00,0x10 yields 2147483664. applyMetaData
            // uses this value only to compute the footer gap before replacing it.
            diveLogHeader.Timestamp = (uint)((logData[offset + 12] << 24) | (logData[offset + 13] << 16) | (logData[offset + 14] << 8) | logData[offset + 15]);
             
            // Byte 16 holds one bit per sensor: 0x05 sets sensors 1 and 3 true and sensor 2 false,
            // and bits above bit 2 are ignored.
            diveLogHeader.O2Sensor1Status = Convert.ToBoolean((logData[offset + 16] >> 0) & ((uint)1 << 0));
            diveLogHeader.O2Sensor2Status = Convert.ToBoolean((logData[offset + 16] >> 1) & ((uint)1 << 0));
            diveLogHeader.O2Sensor3Status = Convert.ToBoolean((logData[offset + 16] >> 2) & ((uint)1 << 0));

            // Setpoints are stored in hundredths: 130 gives 1.3.
            diveLogHeader.LowPPO2Setpoint = logData[offset + 17] / 100.0;
            diveLogHeader.HighPPO2Setpoint = logData[offset + 18] / 100.0;

            diveLogHeader.FirmwareVersion = logData[offset + 19];
            // SoftwareVersion mirrors the firmware byte, but a later final record replaces the
            // whole FinalLog and with it this value.
            diveLog.FinalLog.SoftwareVersion = (int)diveLogHeader.FirmwareVersion;

            // Five open-circuit and then five closed-circuit oxygen percentages occupy bytes
            // 20-29, one byte each.
            diveLogHeader.OcGas0O2Percent = logData[offset + 20];
            diveLogHeader.OcGas1O2Percent = logData[offset + 21];
            diveLogHeader.OcGas2O2Percent = logData[offset + 22];
            diveLogHeader.OcGas3O2Percent = logData[offset + 23];
            diveLogHeader.OcGas4O2Percent = logData[offset + 24];

            diveLogHeader.CcGas0O2Percent = logData[offset + 25];
            diveLogHeader.CcGas1O2Percent = logData[offset + 26];
            diveLogHeader.CcGas2O2Percent = logData[offset + 27];
            diveLogHeader.CcGas3O2Percent = logData[offset + 28];
            diveLogHeader.CcGas4O2Percent = logData[offset + 29];

            // Only two helium percentages fit in this record; gases 2-4 and the closed-circuit
            // helium values continue at the start of opening record 1.
            diveLogHeader.OcGas0HePercent = logData[offset + 30];
            diveLogHeader.OcGas1HePercent = logData[offset + 31];
            // Storing the local back keeps the result correct whether DiveLogHeader is a class or
            // a struct.
            diveLog.DiveLogHeader = diveLogHeader;
            return diveLog;
        }

        /// <summary>
        /// Continues the header from opening record 1: the remaining helium percentages, gas switch
        /// settings, sensor mode, surface pressure and the computer serial number. The header's
        /// gradient factors come from opening record 0, not from this record.
        /// </summary>
        private DiveLog parseOpeningRecord1(byte[] logData, uint offset, DiveLog diveLog)
        {
            var diveLogHeader = diveLog.DiveLogHeader;

            // Helium for open-circuit gases 2-4 sits at bytes 1-3, picking up where opening record
            // 0 stopped at gas 1.
            diveLogHeader.OcGas2HePercent = logData[offset + 1];
            diveLogHeader.OcGas3HePercent = logData[offset + 2];
            diveLogHeader.OcGas4HePercent = logData[offset + 3];

            diveLogHeader.CcGas0HePercent = logData[offset + 4];
            diveLogHeader.CcGas1HePercent = logData[offset + 5];
            diveLogHeader.CcGas2HePercent = logData[offset + 6];
            diveLogHeader.CcGas3HePercent = logData[offset + 7];
            diveLogHeader.CcGas4HePercent = logData[offset + 8];
            
            // Switch settings and depths are single raw bytes with no scaling.
            diveLogHeader.SwitchUpSetting = logData[offset + 9];
            diveLogHeader.SwitchUpDepth = logData[offset + 10];
            diveLogHeader.SwitchDownSetting = logData[offset + 11];
            diveLogHeader.SwitchDownDepth = logData[offset + 12];
            diveLogHeader.O2SensorMode = logData[offset + 13];

            // 16-bit big-endian and unscaled: 0x03,0xF5 gives 1013.
            diveLogHeader.SurfacePressure = Convert.ToInt32((logData[offset + 16] << 8) | (logData[offset + 17]));

            // Bytes 18-21 form a big-endian serial: 0x00,0x01,0x02,0x03 gives 66051. The uint
            // casts keep a top byte of 0x80 or more from going negative. A final record replaces
            // this value, and applyMetaData overwrites it in any case.
            diveLog.FinalLog.ComputerSerialNum = Convert.ToUInt32(((uint)logData[offset + 18] << 24) | ((uint)logData[offset + 19] << 16) | ((uint)logData[offset + 20] << 8) | (logData[offset + 21]));
            diveLog.DiveLogHeader = diveLogHeader;
            return diveLog;
        }

        /// <summary>
        /// Reads opening record 2: four 32-bit error and acknowledgement fields, then deco and PPO2
        /// limit settings and display options. Each 32-bit field becomes a list of booleans built
        /// from four DiveLogUtil.getErrorCodes calls, one per byte.
        /// </summary>
        private DiveLog parseOpeningRecord2(byte[] logData, uint offset, DiveLog diveLog)
        {
            var diveLogHeader = diveLog.DiveLogHeader;

            diveLogHeader.ErrorFlags0 = new List<bool>();
            // The bytes are handled first to fourth and their results appended in that order, so
            // the list follows byte order 1, 2, 3, 4. A fresh list is made each time, so a
            // repeated record replaces the flags rather than extending them.
            diveLogHeader.ErrorFlags0.AddRange(DiveLogUtil.getErrorCodes(logData, offset + HEADER_ERROR_FLAGS_0_1ST_BYTE_OFFSET));
            diveLogHeader.ErrorFlags0.AddRange(DiveLogUtil.getErrorCodes(logData, offset + HEADER_ERROR_FLAGS_0_2ND_BYTE_OFFSET));
            diveLogHeader.ErrorFlags0.AddRange(DiveLogUtil.getErrorCodes(logData, offset + HEADER_ERROR_FLAGS_0_3RD_BYTE_OFFSET));
            diveLogHeader.ErrorFlags0.AddRange(DiveLogUtil.getErrorCodes(logData, offset + HEADER_ERROR_FLAGS_0_4TH_BYTE_OFFSET));

            diveLogHeader.ErrorFlags1 = new List<bool>();
            diveLogHeader.ErrorFlags1.AddRange(DiveLogUtil.getErrorCodes(logData, offset + HEADER_ERROR_FLAGS_1_1ST_BYTE_OFFSET));
            diveLogHeader.ErrorFlags1.AddRange(DiveLogUtil.getErrorCodes(logData, offset + HEADER_ERROR_FLAGS_1_2ND_BYTE_OFFSET));
            diveLogHeader.ErrorFlags1.AddRange(DiveLogUtil.getErrorCodes(logData, offset + HEADER_ERROR_FLAGS_1_3RD_BYTE_OFFSET));
            diveLogHeader.ErrorFlags1.AddRange(DiveLogUtil.getErrorCodes(logData, offset + HEADER_ERROR_FLAGS_1_4TH_BYTE_OFFSET));

            diveLogHeader.ErrorAcks0 = new List<bool>();
            diveLogHeader.ErrorAcks0.AddRange(DiveLogUtil.getErrorCodes(logData, offset + HEADER_ERROR_ACKS_0_1ST_BYTE_OFFSET));
            diveLogHeader.ErrorAcks0.AddRange(DiveLogUtil.getErrorCodes(logData, offset + HEADER_ERROR_ACKS_0_2ND_BYTE_OFFSET));
            diveLogHeader.ErrorAcks0.AddRange(DiveLogUtil.getErrorCodes(logData, offset + HEADER_ERROR_ACKS_0_3RD_BYTE_OFFSET));
            diveLogHeader.ErrorAcks0.AddRange(DiveLogUtil.getErrorCodes(logData, offset + HEADER_ERROR_ACKS_0_4TH_BYTE_OFFSET));

            diveLogHeader.ErrorAcks1 = new List<bool>();
            diveLogHeader.ErrorAcks1.AddRange(DiveLogUtil.getErrorCodes(logData, offset + HEADER_ERROR_ACKS_1_1ST_BYTE_OFFSET));
            diveLogHeader.ErrorAcks1.AddRange(DiveLogUtil.getErrorCodes(logData, offset + HEADER_ERROR_ACKS_1_2ND_BYTE_OFFSET));
            diveLogHeader.ErrorAcks1.AddRange(DiveLogUtil.getErrorCodes(logData, offset + HEADER_ERROR_ACKS_1_3RD_BYTE_OFFSET));
            diveLogHeader.ErrorAcks1.AddRange(DiveLogUtil.getErrorCodes(logData, offset + HEADER_ERROR_ACKS_1_4TH_BYTE_OFFSET));

            // Deco model and conservatism are raw codes kept as single bytes.
            diveLogHeader.DecoModel = logData[offset + HEADER_DECO_MODEL];
            diveLogHeader.VpmbConservatism = logData[offset + HEADER_VPMB_CONSERVATISM];
            // Any nonzero byte counts as true; only 0 is false.
            diveLogHeader.SolenoidDepthCompensation = logData[offset + HEADER_SOLENOID_DEPTH_COMPENSATION] != 0 ? true : false;

            // PPO2 limits are in hundredths: 16 gives 0.16 and 160 gives 1.6.
            diveLogHeader.OcMinimumPPO2 = logData[offset + HEADER_OCSC_MINIMUM_PPO2] / 100.0;
            diveLogHeader.OcMaximumPPO2 = logData[offset + HEADER_OCSC_MAXIMUM_PPO2] / 100.0;
            diveLogHeader.OcDecoPPO2 = logData[offset + HEADER_OCSC_DECO_PPO2] / 100.0;

            diveLogHeader.CcMinimumPPO2 = logData[offset + HEADER_CC_MINIMUM_PPO2] / 100.0;
            diveLogHeader.CcMaximumPPO2 = logData[offset + HEADER_CC_MAXIMUM_PPO2] / 100.0;

            diveLogHeader.SensorDisplay = logData[offset + HEADER_SENSOR_DISPLAY];

            diveLogHeader.DecoViolatedDisplayed = logData[offset + HEADER_DECO_VIOLATED_MESSAGE] != 0 ? true : false;
            
            diveLogHeader.LastStopDepth = logData[offset + HEADER_LAST_STOP_DEPTH];

            // Bytes 29-30, big-endian: 0x00,0x3C gives 60.
            diveLogHeader.EndDiveDelay = Convert.ToInt32((logData[offset + HEADER_END_DIVE_DELAY_1ST_BYTE_OFFSET] << 8) | (logData[offset + HEADER_END_DIVE_DELAY_2ND_BYTE_OFFSET]));

            diveLogHeader.ClockFormat = logData[offset + HEADER_CLOCK_FORMAT];
            diveLog.DiveLogHeader = diveLogHeader;
            return diveLog;
        }

        /// <summary>
        /// Reads opening record 3: display options, salinity, sensor calibration state and values,
        /// ADC offsets and the Co2Temp fields. All two-byte values are big-endian and unscaled.
        /// </summary>
        private DiveLog parseOpeningRecord3(byte[] logData, uint offset, DiveLog diveLog)
        {
            var diveLogHeader = diveLog.DiveLogHeader;
           
            diveLogHeader.TitleColor = logData[offset + HEADER_TITLE_COLOUR];

            diveLogHeader.ShowOCOnlyPPO2 = logData[offset + HEADER_SHOW_PPO2_IN_OC_MODE] != 0 ? true : false;

            // Salinity is a 16-bit value across bytes 3 and 4.
            diveLogHeader.Salinity = Convert.ToInt32((logData[offset + HEADER_SALINITY_1ST_BYTE_OFFSET] << 8) | (logData[offset + HEADER_SALINITY_2ND_BYTE_OFFSET]));

            diveLogHeader.Gfs = logData[offset + HEADER_GFS_VALUE];

            // Byte 6 holds one calibration bit per sensor, bit 0 for sensor 1 through bit 2 for
            // sensor 3, so 0x03 marks sensors 1 and 2 as calibrated.
            diveLogHeader.Sensor1Calibrated = Convert.ToBoolean((((logData[offset + HEADER_CALIBRATION_STATUS]) >> 0) & ((uint)1 << 0)));
            diveLogHeader.Sensor2Calibrated = Convert.ToBoolean((((logData[offset + HEADER_CALIBRATION_STATUS]) >> 1) & ((uint)1 << 0)));
            diveLogHeader.Sensor3Calibrated = Convert.ToBoolean((((logData[offset + HEADER_CALIBRATION_STATUS]) >> 2) & ((uint)1 << 0)));

            // Each calibration value spans two bytes, high byte first: 0x07,0xD0 gives 2000.
            diveLogHeader.Sensor1CalibrationValue = Convert.ToInt32((logData[offset + HEADER_SENSOR_1_CALIBRATION_VALUE_1ST_BYTE_OFFSET] << 8) | (logData[offset + HEADER_SENSOR_1_CALIBRATION_VALUE_2ND_BYTE_OFFSET]));
            diveLogHeader.Sensor2CalibrationValue = Convert.ToInt32((logData[offset + HEADER_SENSOR_2_CALIBRATION_VALUE_1ST_BYTE_OFFSET] << 8) | (logData[offset + HEADER_SENSOR_2_CALIBRATION_VALUE_2ND_BYTE_OFFSET]));
            diveLogHeader.Sensor3CalibrationValue = Convert.ToInt32((logData[offset + HEADER_SENSOR_3_CALIBRATION_VALUE_1ST_BYTE_OFFSET] << 8) | (logData[offset + HEADER_SENSOR_3_CALIBRATION_VALUE_2ND_BYTE_OFFSET]));

            // ADC offsets are single bytes read as unsigned 0-255.
            diveLogHeader.Sensor1ADCOffset = logData[offset + HEADER_SENSOR_1_ADC_OFFSET];
            diveLogHeader.Sensor2ADCOffset = logData[offset + HEADER_SENSOR_2_ADC_OFFSET];
            diveLogHeader.Sensor3ADCOffset = logData[offset + HEADER_SENSOR_3_ADC_OFFSET];

            diveLogHeader.Co2TempEnabled = logData[offset + HEADER_RMS_TEMP_ENABLED];
            diveLogHeader.Co2TempWarmupFlags = logData[offset + HEADER_RMS_WARMUP_FLAGS];
            diveLogHeader.Co2TempReadyFlags = logData[offset + HEADER_RMS_READY_FLAGS];

            diveLogHeader.Co2TempScrubberState = logData[offset + HEADER_RMS_SCRUBBER_STATE];

            // The six Co2Temp durations fill bytes 20-31 in pairs: bytes 0x01,0x2C give 300.
            diveLogHeader.Co2TempCurrentRct = Convert.ToInt32((logData[offset + HEADER_CURRENT_RCT_IN_MINUTES_1ST_BYTE_OFFSET] << 8) | (logData[offset + HEADER_CURRENT_RCT_IN_MINUTES_2ND_BYTE_OFFSET]));
            diveLogHeader.Co2TempCurrentRst = Convert.ToInt32((logData[offset + HEADER_CURRENT_RST_IN_MINUTES_1ST_BYTE_OFFSET] << 8) | (logData[offset + HEADER_CURRENT_RST_IN_MINUTES_2ND_BYTE_OFFSET]));
            diveLogHeader.Co2TempMinimumRct = Convert.ToInt32((logData[offset + HEADER_MINIMUM_RCT_IN_MINUTES_1ST_BYTE_OFFSET] << 8) | (logData[offset + HEADER_MINIMUM_RCT_IN_MINUTES_2ND_BYTE_OFFSET]));
            diveLogHeader.Co2TempMinimumRctDiveMinutes = Convert.ToInt32((logData[offset + HEADER_DIVE_TIME_RCT_IN_MINUTES_1ST_BYTE_OFFSET] << 8) | (logData[offset + HEADER_DIVE_TIME_RCT_IN_MINUTES_2ND_BYTE_OFFSET]));
            diveLogHeader.Co2TempMinimumRst = Convert.ToInt32((logData[offset + HEADER_MINIMUM_RST_IN_MINUTES_1ST_BYTE_OFFSET] << 8) | (logData[offset + HEADER_MINIMUM_RST_IN_MINUTES_2ND_BYTE_OFFSET]));
            diveLogHeader.Co2TempMinimumRstDiveMinutes = Convert.ToInt32((logData[offset + HEADER_DIVE_TIME_RST_IN_MINUTES_1ST_BYTE_OFFSET] << 8) | (logData[offset + HEADER_DIVE_TIME_RST_IN_MINUTES_2ND_BYTE_OFFSET]));
            diveLog.DiveLogHeader = diveLogHeader;
            return diveLog;
        }

        /// <summary>
        /// Reads opening record 4: mode, battery details, log version, gas state, a third error and
        /// acknowledgement pair and AI settings. It then derives the unit system that samples are
        /// shown in.
        /// </summary>
        private DiveLog parseOpeningRecord4(byte[] logData, uint offset, DiveLog diveLog)
        {
            var diveLogHeader = diveLog.DiveLogHeader;

            // Mode is tested again at the end of this method to choose DiveSampleUnitSystem.
            diveLogHeader.Mode = logData[offset + HEADER_O2_DECOMPRESSION_MODE];
            diveLogHeader.Co2TempGender = logData[offset + HEADER_REVO_CO2_TEMP_GENDER];
            diveLogHeader.Co2TempWeight = Convert.ToInt32((logData[offset + HEADER_CO2_TEMP_WEIGHT_1ST_BYTE_OFFSET] << 8) | logData[offset + HEADER_CO2_TEMP_WEIGHT_2ND_BYTE_OFFSET]);

            // Two bytes in hundredths of a volt: 0x01,0x7C is 380, which times 0.01 gives 3.80
            // before passing through UnitFormatter.Round2DecimalPlaces.
            diveLogHeader.InternalBatteryVoltage_d100 = UnitFormatter.Round2DecimalPlaces(((logData[offset + HEADER_BATTERY_VOLTAGE_1ST_BYTE_OFFSET] << 8) | logData[offset + HEADER_BATTERY_VOLTAGE_2ND_BYTE_OFFSET]) * 0.01f);

            // Any nonzero byte means a gauge is available.
            diveLogHeader.BatteryGuageAvailable = logData[offset + HEADER_BATTERY_GUAGE_AVAILABLE] != 0;
            diveLogHeader.BatteryPercentage = logData[offset + HEADER_BATTERY_PERCENTAGE];
            diveLogHeader.BatteryType = logData[offset + HEADER_BATTERY_TYPE];
            diveLogHeader.BatterySetting = logData[offset + HEADER_BATTERY_TYPE_SETTING];

            // Warning and critical levels are 16-bit big-endian values, left unscaled.
            diveLogHeader.BatteryWarningLevel = Convert.ToInt32((logData[offset + HEADER_BATTERY_WARNING_LEVEL_1ST_BYTE_OFFSET] << 8) | logData[offset + HEADER_BATTERY_WARNING_LEVEL_2ND_BYTE_OFFSET]);
            diveLogHeader.BatteryCriticalLevel = Convert.ToInt32((logData[offset + HEADER_BATTERY_CRITICAL_LEVEL_1ST_BYTE_OFFSET] << 8) | logData[offset + HEADER_BATTERY_CRITICAL_LEVEL_2ND_BYTE_OFFSET]);

            diveLogHeader.HSI_Trim_Location = logData[offset + HEADER_HSI_TRIM_LOCATION_SETTING];
            diveLogHeader.LogVersion = logData[offset + HEADER_LOG_VERSION];
            // Copied into FinalLog, but a later final record replaces FinalLog and with it this
            // LogVersion.
            diveLog.FinalLog.LogVersion = diveLogHeader.LogVersion;

            // Gas state is 16-bit big-endian across bytes 17 and 18.
            diveLogHeader.GasState = Convert.ToInt32((logData[offset + HEADER_GAS_STATE_1ST_BYTE_OFFSET] << 8) | logData[offset + HEADER_GAS_STATE_2ND_BYTE_OFFSET]);
            diveLogHeader.TempUnitSystem = logData[offset + HEADER_CURRENT_TEMPERATURE_UNITS];

            // Same four-byte pattern as ErrorFlags0 in opening record 2, at bytes 20-23 here, with
            // the acknowledgements at 24-27.
            diveLogHeader.ErrorFlags2 = new List<bool>();
            diveLogHeader.ErrorFlags2.AddRange(DiveLogUtil.getErrorCodes(logData, offset + HEADER_ERROR_FLAGS_2_1ST_BYTE_OFFSET));
            diveLogHeader.ErrorFlags2.AddRange(DiveLogUtil.getErrorCodes(logData, offset + HEADER_ERROR_FLAGS_2_2ND_BYTE_OFFSET));
            diveLogHeader.ErrorFlags2.AddRange(DiveLogUtil.getErrorCodes(logData, offset + HEADER_ERROR_FLAGS_2_3RD_BYTE_OFFSET));
            diveLogHeader.ErrorFlags2.AddRange(DiveLogUtil.getErrorCodes(logData, offset + HEADER_ERROR_FLAGS_2_4TH_BYTE_OFFSET));

            diveLogHeader.ErrorAcks2 = new List<bool>();
            diveLogHeader.ErrorAcks2.AddRange(DiveLogUtil.getErrorCodes(logData, offset + HEADER_ERROR_ACKS_2_1ST_BYTE_OFFSET));
            diveLogHeader.ErrorAcks2.AddRange(DiveLogUtil.getErrorCodes(logData, offset + HEADER_ERROR_ACKS_2_2ND_BYTE_OFFSET));
            diveLogHeader.ErrorAcks2.AddRange(DiveLogUtil.getErrorCodes(logData, offset + HEADER_ERROR_ACKS_2_3RD_BYTE_OFFSET));
            diveLogHeader.ErrorAcks2.AddRange(DiveLogUtil.getErrorCodes(logData, offset + HEADER_ERROR_ACKS_2_4TH_BYTE_OFFSET));

            diveLogHeader.AI_Mode = logData[offset + HEADER_AI_MODE];
            diveLogHeader.GTR_Mode = logData[offset + HEADER_GTR_MODE];
            diveLogHeader.AI_Unit = logData[offset + HEADER_AI_UNIT];
            // Mode 7 sets the sample unit system to 2; any other mode copies DepthUnitSystem from
            // opening record 0. If this record comes before record 0, the copy sees whatever
            // DepthUnitSystem held at that point.
            diveLogHeader.DiveSampleUnitSystem = diveLogHeader.Mode == 7 ? 2 : diveLogHeader.DepthUnitSystem;

            diveLog.DiveLogHeader = diveLogHeader;
            return diveLog;

        }
        /// <summary>
        /// Reads opening record 5: two tank blocks, each a three-byte serial shown as hex text plus
        /// tank size, maximum pressure and reserve pressure as 16-bit big-endian numbers.
        /// </summary>
        private DiveLog parseOpeningRecord5(byte[] logData, uint offset, DiveLog diveLog)
        {
            var diveLogHeader = diveLog.DiveLogHeader;

            // Each byte is formatted with "X", uppercase hex without zero padding, and the three
            // parts are joined. Bytes 0x0A,0x05,0x1F give "A51F" because 0x05 prints as "5".
            diveLogHeader.AI_T1_SerialNumber = logData[offset + HEADER_AI_T1_SERIAL_NUMBER_1ST_BYTE_OFFSET].ToString(HEXADECIMAL_FORMAT) + 
                logData[offset + HEADER_AI_T1_SERIAL_NUMBER_2ND_BYTE_OFFSET].ToString("X") + 
                logData[offset + HEADER_AI_T1_SERIAL_NUMBER_3RD_BYTE_OFFSET].ToString("X");
            // Tank size and pressures are unscaled 16-bit values: 0x0B,0xB8 gives 3000.
            diveLogHeader.AI_T1_TankSize = Convert.ToInt32((logData[offset + HEADER_AI_T1_TANK_SIZE_1ST_BYTE_OFFSET] << 8) | (logData[offset + HEADER_AI_T1_TANK_SIZE_2ND_BYTE_OFFSET]));
            diveLogHeader.AI_T1_MaxPressure = Convert.ToInt32((logData[offset + HEADER_AI_T1_MAX_PRESSURE_1ST_BYTE_OFFSET] << 8) | (logData[offset + HEADER_AI_T1_MAX_PRESSURE_2ND_BYTE_OFFSET]));
            diveLogHeader.AI_T1_ReservePressure = Convert.ToInt32((logData[offset + HEADER_AI_T1_RESERVE_PRESSURE_1ST_BYTE_OFFSET] << 8) | (logData[offset + HEADER_AI_T1_RESERVE_PRESSURE_2ND_BYTE_OFFSET]));

            diveLogHeader.AI_T2_SerialNumber = logData[offset + HEADER_AI_T2_SERIAL_NUMBER_1ST_BYTE_OFFSET].ToString("X") +
                logData[offset + HEADER_AI_T2_SERIAL_NUMBER_2ND_BYTE_OFFSET].ToString("X") +
                logData[offset + HEADER_AI_T2_SERIAL_NUMBER_3RD_BYTE_OFFSET].ToString("X");
            diveLogHeader.AI_T2_TankSize = Convert.ToInt32((logData[offset + HEADER_AI_T2_TANK_SIZE_1ST_BYTE_OFFSET] << 8) | (logData[offset + HEADER_AI_T2_TANK_SIZE_2ND_BYTE_OFFSET]));
            diveLogHeader.AI_T2_MaxPressure = Convert.ToInt32((logData[offset + HEADER_AI_T2_MAX_PRESSURE_1ST_BYTE_OFFSET] << 8) | (logData[offset + HEADER_AI_T2_MAX_PRESSURE_2ND_BYTE_OFFSET]));
            diveLogHeader.AI_T2_ReservePressure = Convert.ToInt32((logData[offset + HEADER_AI_T2_RESERVE_PRESSURE_1ST_BYTE_OFFSET] << 8) | (logData[offset + HEADER_AI_T2_RESERVE_PRESSURE_2ND_BYTE_OFFSET]));

            diveLog.DiveLogHeader = diveLogHeader;
            return diveLog;
        }
        #endregion

        #region parseDive
        /// <summary>
        /// Builds one DiveLogRecord from a 32-byte sample record, taking its time from the caller
        /// because the record carries none. Two-byte fields are big-endian, several single bytes
        /// are scaled, and byte 12 is unpacked bit by bit. The tank, gas time and SAC words go to
        /// DiveLogUtil parsers, and their raw values are kept as well.
        /// </summary>
        private DiveLogRecord parseDiveSample(byte[] logData, uint offset, int time)
        {
            var diveLogRecord = new DiveLogRecord();
            diveLogRecord.Time = time;
            // Every sample gets identifier 0; byte 0 of the record is the type byte, not an
            // identifier.
            diveLogRecord.DiveSampleIdentifier = 0;
            // depth is stored in tenths
            diveLogRecord.Depth = (Convert.ToInt32((logData[offset + DEPTH_1ST_BYTE_OFFSET] << 8) | (logData[offset + DEPTH_2ND_BYTE_OFFSET]))* .1f);

            // Unscaled, unlike depth; a value of 0 here decides how byte 10 is read below.
            diveLogRecord.NextStopDepth = Convert.ToInt32((logData[offset + 3] << 8) | (logData[offset + 4]));

            // Time to surface is 16-bit big-endian across bytes 5 and 6.
            diveLogRecord.TimeToSurface = Convert.ToInt32((logData[offset + 5] << 8) | (logData[offset + 6]));

            // Hundredths: 98 gives 0.98.
            diveLogRecord.AveragePPO2 = logData[offset + 7] * 0.01f;

            diveLogRecord.CurrentGasO2Percent = logData[offset + 8];
            diveLogRecord.CurrentGasHePercent = logData[offset + 9];

            // Byte 12 packs six fields. For 0xC5, binary 11000101: gas switch needed is true,
            // external PPO2 0, setpoint type 1, circuit switch type 0, circuit mode 0 and solenoid
            // count 3. Bit 5 is not read.
            diveLogRecord.GasSwitchNeeded = Convert.ToBoolean((logData[offset + 12] >> 0) & ((uint)1 << 0));
            diveLogRecord.ExternalPPO2 = (logData[offset + 12] >> 1 & 1);
            diveLogRecord.SetPointType = (logData[offset + 12] >> 2) & 1;
            diveLogRecord.SolenoidFiredCount = (logData[offset + 12] >> 6) & 3;

            diveLogRecord.WaterTemperature = logData[offset + 14];

            // Circuit switch type is bit 3 and circuit mode bit 4 of the same byte 12.
            diveLogRecord.CircuitSwitchType = Convert.ToInt32((logData[offset + 12] >> 3) & 1);
            diveLogRecord.CircuitSwitchType = (logData[offset + 12] >> 3) & 1;
            diveLogRecord.CircuitMode = (logData[offset + 12] >> 4) & 1;

            // Sensor millivolts are single bytes at 13, 15 and 16, with water temperature at 14
            // between them; values run 0-255.
            diveLogRecord.Sensor1Millivolts = logData[offset + SENSOR1MILLIVOLTS_OFFSET];
            diveLogRecord.Sensor2Millivolts = logData[offset + SENSOR2MILLIVOLTS_OFFSET];
            diveLogRecord.Sensor3Millivolts = logData[offset + SENSOR3MILLIVOLTS_OFFSET];

            // With no next stop, byte 10 is the no-deco limit; otherwise it is the next stop time.
            // Only one of the two properties is set per sample, so the other keeps its default.
            if (diveLogRecord.NextStopDepth == 0)
            {
                diveLogRecord.CurrentNoDecoLimit = logData[offset + 10];
            }
            else
            {
                diveLogRecord.NextStopTime = logData[offset + 10];
            }

            // The sensor word at 28-29 is split into its top four bits and its low twelve bits.
            // For 0x35DC the low bits are 0x5DC, 1500, so pressure is 3000. The battery value is
            // masked but not shifted, giving 0x3000, 12288.
            int tank_message_0 = Convert.ToInt32((logData[offset + 28] << 8) | (logData[offset + 29]));
            diveLogRecord.sensor0_data = DiveLogUtil.ParseTankMessage(tank_message_0);
            diveLogRecord.WAISensor0Battery = tank_message_0 & 0xF000; // Isolate the high nibble (battery level)
            diveLogRecord.WAISensor0Pressure = (tank_message_0 & 0xFFF) * 2; // Isolate the low 12 bits and convert to pressure in PSI (LSB=2psi)

            // Gas time is a single byte, kept raw and also decoded by
            // DiveLogUtil.ParseGasTimeMessage.
            int gas_time = Convert.ToInt32((logData[offset + WAI_GAS_TIME_REMAIN_SENSOR_OFFSET]));
            diveLogRecord.gasTimeData = DiveLogUtil.ParseGasTimeMessage(gas_time);
            diveLogRecord.WAISensorGasTimeRemaining = gas_time;

            // sensor packet
            int tank_message_1 = Convert.ToInt32((logData[offset + WAI_SENSOR_1_1ST_BYTE_OFFSET] << 8) | (logData[offset + WAI_SENSOR_1_2ND_BYTE_OFFSET]));
            // The second sensor word sits at 20-21, ahead of sensor 0 in the record, and is split
            // the same way.
            diveLogRecord.sensor1_data = DiveLogUtil.ParseTankMessage(tank_message_1);
            diveLogRecord.WAISensor1Battery = tank_message_1 & 0xF000; // Isolate the high nibble (battery level)
            diveLogRecord.WAISensor1Pressure = (tank_message_1 & 0xFFF) * 2; // Isolate the low 12 bits and convert to pressure in PSI (LSB=2psi) 

            // sensor packet
            int sac_message = Convert.ToInt32((logData[offset + RESPIRATORY_MINUTE_VOLUME_1ST_BYTE_OFFSET] << 8) | (logData[offset + RESPIRATORY_MINUTE_VOLUME_2ND_BYTE_OFFSET]));
            // The 16-bit word at 30-31 is decoded by ParseSacMessage and also kept in hundredths:
            // 0x00,0xC8 is 200, so SAC is 2.0.
            diveLogRecord.sac_data = DiveLogUtil.ParseSacMessage(sac_message);
            diveLogRecord.SAC = sac_message * 0.01f;

            // Stored as the raw byte, unlike the header setpoints, which are divided by 100.
            diveLogRecord.CurrentPPO2SetPoint = logData[offset + 19];

            // CNS, deco ceiling and GF99 are single raw bytes at 23-25.
            diveLogRecord.CentralNervousSystemPercentage = logData[offset + 23];
            diveLogRecord.DecoCeiling = logData[offset + 24];
            diveLogRecord.Gf99 = logData[offset + 25];

            // Bytes 26-27, big-endian and unscaled.
            diveLogRecord.AtPlusFive = Convert.ToInt32((logData[offset + 26] << 8) | (logData[offset + 27]));

            // battery voltage at 10mV
            diveLogRecord.BatteryVoltage = ((logData[offset + BATTERYVOLTAGE_OFFSET_MSB] << 8) | (logData[offset + BATTERYVOLTAGE_OFFSET_LSB])) / 100f;

            // The battery voltage above is a 16-bit value over 100: 0x01,0x72 is 370, giving 3.70.
            return diveLogRecord;
        }
        #endregion

        #region parseClosingRecord
        /// <summary>
        /// Fills the footer from closing record 0, which for most fields uses the byte layout of
        /// opening record 0. Bytes 4-8 here hold maximum depth and dive time, where the opening
        /// record has gradient factors, surface time and unit system.
        /// </summary>
        private DiveLog parseClosingRecord0(byte[] logData, uint offset, DiveLog diveLog)
        {
            var diveLogFooter = diveLog.DiveLogFooter;

            diveLogFooter.DiveNumber = 0;

            // Tenths, like sample depth: 0x01,0xF4 is 500, so 50.0.
            diveLogFooter.MaxDiveDepth = Convert.ToInt32((logData[offset + 4] << 8) | (logData[offset + 5])) * 0.1f;

            // A 20-bit count: the low nibble of byte 6 supplies the top four bits, followed by
            // bytes 7 and 8. Bytes 0x00,0x0E,0x10 give 3600 seconds, and a byte 6 of 0xF1
            // contributes only its 1, adding 65536.
            diveLogFooter.DiveTimeInSeconds = Convert.ToInt32((logData[offset + 8] & 255)  | ((logData[offset + 7] & 255) << 8) | ((logData[offset + 6] & 15) << 16));
            diveLogFooter.InternalBatteryVoltage = logData[offset + 9] * 0.1f;
            diveLogFooter.CnsPercent = Convert.ToInt32((logData[offset + 10] << 8) | (logData[offset + 11]));

            // Read like the header timestamp; applyMetaData uses the gap between the two to
            // reposition this one.
            diveLogFooter.Timestamp = (uint)((logData[offset + 12] << 24) | (logData[offset + 13] << 16) | (logData[offset + 14] << 8) | logData[offset + 15]);

            diveLogFooter.O2Sensor1Status = Convert.ToBoolean((logData[offset + 16] >> 0) & ((uint)1 << 0));
            diveLogFooter.O2Sensor2Status = Convert.ToBoolean((logData[offset + 16] >> 1) & ((uint)1 << 0));
            diveLogFooter.O2Sensor3Status = Convert.ToBoolean((logData[offset + 16] >> 2) & ((uint)1 << 0));

            // Setpoints are in hundredths, as in the header.
            diveLogFooter.LowPPO2Setpoint = logData[offset + 17] / 100.0;
            diveLogFooter.HighPPO2Setpoint = logData[offset + 18] / 100.0;

            // Firmware version is not used for a closing record
            diveLogFooter.FirmwareVersion = "";

            // Gas percentages use the same positions as opening record 0, bytes 20-31.
            diveLogFooter.OcGas0O2Percent = logData[offset + 20];
            diveLogFooter.OcGas1O2Percent = logData[offset + 21];
            diveLogFooter.OcGas2O2Percent = logData[offset + 22];
            diveLogFooter.OcGas3O2Percent = logData[offset + 23];
            diveLogFooter.OcGas4O2Percent = logData[offset + 24];

            diveLogFooter.CcGas0O2Percent = logData[offset + 25];
            diveLogFooter.CcGas1O2Percent = logData[offset + 26];
            diveLogFooter.CcGas2O2Percent = logData[offset + 27];
            diveLogFooter.CcGas3O2Percent = logData[offset + 28];
            diveLogFooter.CcGas4O2Percent = logData[offset + 29];

            diveLogFooter.OcGas0HePercent = logData[offset + 30];
            diveLogFooter.OcGas1HePercent = logData[offset + 31];
            diveLog.DiveLogFooter = diveLogFooter;
            return diveLog;
        }

        /// <summary>
        /// Closing record 1 matches opening record 1 for bytes 1-13 and 16-17, and also reads the
        /// gradient factors from bytes 14 and 15 into the footer.
        /// </summary>
        private DiveLog parseClosingRecord1(byte[] logData, uint offset, DiveLog diveLog)
        {
            var diveLogFooter = diveLog.DiveLogFooter;

            diveLogFooter.OcGas2HePercent = logData[offset + 1];
            diveLogFooter.OcGas3HePercent = logData[offset + 2];
            diveLogFooter.OcGas4HePercent = logData[offset + 3];

            diveLogFooter.CcGas0HePercent = logData[offset + 4];
            diveLogFooter.CcGas1HePercent = logData[offset + 5];
            diveLogFooter.CcGas2HePercent = logData[offset + 6];
            diveLogFooter.CcGas3HePercent = logData[offset + 7];
            diveLogFooter.CcGas4HePercent = logData[offset + 8];

            diveLogFooter.SwitchUpSetting = logData[offset + 9];
            diveLogFooter.SwitchUpDepth = logData[offset + 10];
            diveLogFooter.SwitchDownSetting = logData[offset + 11];
            diveLogFooter.SwitchDownDepth = logData[offset + 12];
            diveLogFooter.O2SensorMode = logData[offset + 13];
            diveLogFooter.GradientFactorLow = logData[offset + 14];
            diveLogFooter.GradientFactorHigh = logData[offset + 15];

            // 16-bit big-endian and unscaled.
            diveLogFooter.SurfacePressure = Convert.ToInt32((logData[offset + 16] << 8) | (logData[offset + 17]));
            diveLog.DiveLogFooter = diveLogFooter;
            return diveLog;
        }

        /// <summary>
        /// Closing record 2 shares opening record 2's layout, so the HEADER_ offsets serve the
        /// footer too. Each error field is again built from four getErrorCodes calls in byte order.
        /// </summary>
        private DiveLog parseClosingRecord2(byte[] logData, uint offset, DiveLog diveLog)
        {
            var diveLogFooter = diveLog.DiveLogFooter;

            diveLogFooter.ErrorFlags0 = new List<bool>();
            diveLogFooter.ErrorFlags0.AddRange(DiveLogUtil.getErrorCodes(logData, offset + HEADER_ERROR_FLAGS_0_1ST_BYTE_OFFSET));
            diveLogFooter.ErrorFlags0.AddRange(DiveLogUtil.getErrorCodes(logData, offset + HEADER_ERROR_FLAGS_0_2ND_BYTE_OFFSET));
            diveLogFooter.ErrorFlags0.AddRange(DiveLogUtil.getErrorCodes(logData, offset + HEADER_ERROR_FLAGS_0_3RD_BYTE_OFFSET));
            diveLogFooter.ErrorFlags0.AddRange(DiveLogUtil.getErrorCodes(logData, offset + HEADER_ERROR_FLAGS_0_4TH_BYTE_OFFSET));

            diveLogFooter.ErrorFlags1 = new List<bool>();
            diveLogFooter.ErrorFlags1.AddRange(DiveLogUtil.getErrorCodes(logData, offset + HEADER_ERROR_FLAGS_1_1ST_BYTE_OFFSET));
            diveLogFooter.ErrorFlags1.AddRange(DiveLogUtil.getErrorCodes(logData, offset + HEADER_ERROR_FLAGS_1_2ND_BYTE_OFFSET));
            diveLogFooter.ErrorFlags1.AddRange(DiveLogUtil.getErrorCodes(logData, offset + HEADER_ERROR_FLAGS_1_3RD_BYTE_OFFSET));
            diveLogFooter.ErrorFlags1.AddRange(DiveLogUtil.getErrorCodes(logData, offset + HEADER_ERROR_FLAGS_1_4TH_BYTE_OFFSET));

            diveLogFooter.ErrorAcks0 = new List<bool>();
            diveLogFooter.ErrorAcks0.AddRange(DiveLogUtil.getErrorCodes(logData, offset + HEADER_ERROR_ACKS_0_1ST_BYTE_OFFSET));
            diveLogFooter.ErrorAcks0.AddRange(DiveLogUtil.getErrorCodes(logData, offset + HEADER_ERROR_ACKS_0_2ND_BYTE_OFFSET));
            diveLogFooter.ErrorAcks0.AddRange(DiveLogUtil.getErrorCodes(logData, offset + HEADER_ERROR_ACKS_0_3RD_BYTE_OFFSET));
            diveLogFooter.ErrorAcks0.AddRange(DiveLogUtil.getErrorCodes(logData, offset + HEADER_ERROR_ACKS_0_4TH_BYTE_OFFSET));

            diveLogFooter.ErrorAcks1 = new List<bool>();
            diveLogFooter.ErrorAcks1.AddRange(DiveLogUtil.getErrorCodes(logData, offset + HEADER_ERROR_ACKS_1_1ST_BYTE_OFFSET));
            diveLogFooter.ErrorAcks1.AddRange(DiveLogUtil.getErrorCodes(logData, offset + HEADER_ERROR_ACKS_1_2ND_BYTE_OFFSET));
            diveLogFooter.ErrorAcks1.AddRange(DiveLogUtil.getErrorCodes(logData, offset + HEADER_ERROR_ACKS_1_3RD_BYTE_OFFSET));
            diveLogFooter.ErrorAcks1.AddRange(DiveLogUtil.getErrorCodes(logData, offset + HEADER_ERROR_ACKS_1_4TH_BYTE_OFFSET));

            diveLogFooter.DecoModel = logData[offset + HEADER_DECO_MODEL];
            diveLogFooter.VpmbConservatism = 0;
            // Byte 20, the same position as HEADER_SOLENOID_DEPTH_COMPENSATION; any nonzero value
            // is true.
            diveLogFooter.SolenoidDepthCompensation = logData[offset + 20] != 0 ? true : false;

            // PPO2 limits are in hundredths, as in the header.
            diveLogFooter.OcMinimumPPO2 = logData[offset + HEADER_OCSC_MINIMUM_PPO2] / 100.0;
            diveLogFooter.OcMaximumPPO2 = logData[offset + HEADER_OCSC_MAXIMUM_PPO2] / 100.0;
            diveLogFooter.OcDecoPPO2 = logData[offset + HEADER_OCSC_DECO_PPO2] / 100.0;

            diveLogFooter.CcMinimumPPO2 = logData[offset + HEADER_CC_MINIMUM_PPO2] / 100.0;
            diveLogFooter.CcMaximumPPO2 = logData[offset + HEADER_CC_MAXIMUM_PPO2] / 100.0;

            diveLogFooter.SensorDisplay = logData[offset + HEADER_SENSOR_DISPLAY];

            diveLogFooter.DecoViolatedDisplayed = logData[offset + HEADER_DECO_VIOLATED_MESSAGE] != 0 ? true : false;

            diveLogFooter.LastStopDepth = logData[offset + HEADER_LAST_STOP_DEPTH];

            // Bytes 29-30 big-endian, matching the header's end dive delay.
            diveLogFooter.EndDiveDelay = Convert.ToInt32((logData[offset + 29] << 8) | (logData[offset + 30]));

            diveLogFooter.ClockFormat = logData[offset + HEADER_CLOCK_FORMAT];
            diveLog.DiveLogFooter = diveLogFooter;
            return diveLog;
        }

        /// <summary>
        /// Closing record 3 mirrors opening record 3, using literal byte positions that equal the
        /// HEADER_ constants.
        /// </summary>
        private DiveLog parseClosingRecord3(byte[] logData, uint offset, DiveLog diveLog)
        {
            var diveLogFooter = diveLog.DiveLogFooter;

            diveLogFooter.TitleColor = logData[offset + 1];

            diveLogFooter.ShowOCOnlyPPO2 = logData[offset + 2] != 0 ? true : false;

            diveLogFooter.Salinity = Convert.ToInt32((logData[offset + 3] << 8) | (logData[offset + 4]));

            diveLogFooter.Gfs = logData[offset + 5];

            // Calibration bits come from byte 6, bit 0 for sensor 1 to bit 2 for sensor 3.
            diveLogFooter.Sensor1Calibrated = Convert.ToBoolean((((logData[offset + HEADER_CALIBRATION_STATUS]) >> 0) & ((uint)1 << 0)));
            diveLogFooter.Sensor2Calibrated = Convert.ToBoolean((((logData[offset + HEADER_CALIBRATION_STATUS]) >> 1) & ((uint)1 << 0)));
            diveLogFooter.Sensor3Calibrated = Convert.ToBoolean((((logData[offset + HEADER_CALIBRATION_STATUS]) >> 2) & ((uint)1 << 0)));

            // Calibration values are two bytes each, high byte first.
            diveLogFooter.Sensor1CalibrationValue = Convert.ToInt32((logData[offset + 7] << 8) | (logData[offset + 8]));
            diveLogFooter.Sensor2CalibrationValue = Convert.ToInt32((logData[offset + 9] << 8) | (logData[offset + 10]));
            diveLogFooter.Sensor3CalibrationValue = Convert.ToInt32((logData[offset + 11] << 8) | (logData[offset + 12]));

            diveLogFooter.Sensor1ADCOffset = logData[offset + 13];
            diveLogFooter.Sensor2ADCOffset = logData[offset + 14];
            diveLogFooter.Sensor3ADCOffset = logData[offset + 15];

            diveLogFooter.Co2TempEnabled = logData[offset + 16];
            diveLogFooter.Co2TempWarmupFlags = logData[offset + 17];
            diveLogFooter.Co2TempReadyFlags = logData[offset + 18];
            diveLogFooter.Co2TempScrubberState = logData[offset + 19];

            // Co2Temp durations come in pairs across bytes 20-31, each big-endian.
            diveLogFooter.Co2TempCurrentRct = Convert.ToInt32((logData[offset + 20] << 8) | (logData[offset + 21]));
            diveLogFooter.Co2TempCurrentRst = Convert.ToInt32((logData[offset + 22] << 8) | (logData[offset + 23]));
            diveLogFooter.Co2TempMinimumRct = Convert.ToInt32((logData[offset + 24] << 8) | (logData[offset + 25]));
            diveLogFooter.Co2TempMinimumRctDiveMinutes = Convert.ToInt32((logData[offset + 26] << 8) | (logData[offset + 27]));
            diveLogFooter.Co2TempMinimumRst = Convert.ToInt32((logData[offset + 28] << 8) | (logData[offset + 29]));
            diveLogFooter.Co2TempMinimumRstDiveMinutes = Convert.ToInt32((logData[offset + 30] << 8) | (logData[offset + 31]));
            diveLog.DiveLogFooter = diveLogFooter;
            return diveLog;
        } 

        /// <summary>
        /// Closing record 4 uses the FOOTER_ constants, whose values match the HEADER_ ones for
        /// opening record 4. Unlike parseOpeningRecord4, it neither copies LogVersion to FinalLog
        /// nor sets a sample unit system.
        /// </summary>
        private DiveLog parseClosingRecord4(byte[] logData, uint offset, DiveLog diveLog)
        {
            var diveLogFooter = diveLog.DiveLogFooter;
            diveLogFooter.Mode = logData[offset + FOOTER_O2_DECOMPRESSION_MODE];
            diveLogFooter.Co2TempGender = logData[offset + FOOTER_REVO_CO2_TEMP_GENDER];
            diveLogFooter.Co2TempWeight = Convert.ToInt32((logData[offset + FOOTER_CO2_TEMP_WEIGHT_1ST_BYTE_OFFSET] << 8) | logData[offset + FOOTER_CO2_TEMP_WEIGHT_2ND_BYTE_OFFSET]);

            // Hundredths of a volt: 0x01,0x68 is 360, giving 3.60.
            diveLogFooter.InternalBatteryVoltage_d100 = UnitFormatter.Round2DecimalPlaces(((logData[offset + FOOTER_BATTERY_VOLTAGE_1ST_BYTE_OFFSET] << 8) | logData[offset + FOOTER_BATTERY_VOLTAGE_2ND_BYTE_OFFSET]) * 0.01f);

            diveLogFooter.BatteryGuageAvailable = logData[offset + FOOTER_BATTERY_GUAGE_AVAILABLE] != 0;
            diveLogFooter.BatteryPercentage = logData[offset + FOOTER_BATTERY_PERCENTAGE];
            diveLogFooter.BatteryType = logData[offset + FOOTER_BATTERY_TYPE];
            diveLogFooter.BatterySetting = logData[offset + FOOTER_BATTERY_TYPE_SETTING];

            diveLogFooter.BatteryWarningLevel = Convert.ToInt32((logData[offset + FOOTER_BATTERY_WARNING_LEVEL_1ST_BYTE_OFFSET] << 8) | logData[offset + FOOTER_BATTERY_WARNING_LEVEL_2ND_BYTE_OFFSET]);
            diveLogFooter.BatteryCriticalLevel = Convert.ToInt32((logData[offset + FOOTER_BATTERY_CRITICAL_LEVEL_1ST_BYTE_OFFSET] << 8) | logData[offset + FOOTER_BATTERY_CRITICAL_LEVEL_2ND_BYTE_OFFSET]);

            diveLogFooter.HSI_Trim_Location = logData[offset + FOOTER_HSI_TRIM_LOCATION_SETTING];
            diveLogFooter.LogVersion = logData[offset + FOOTER_LOG_VERSION];


            diveLogFooter.GasState = Convert.ToInt32((logData[offset + FOOTER_GAS_STATE_1ST_BYTE_OFFSET] << 8) | logData[offset + FOOTER_GAS_STATE_2ND_BYTE_OFFSET]);
            diveLogFooter.TempUnitSystem = logData[offset + FOOTER_CURRENT_TEMPERATURE_UNITS];

            // Error flags and acknowledgements 2 follow the same four-call pattern, at bytes 20-23
            // and 24-27.
            diveLogFooter.ErrorFlags2 = new List<bool>();
            diveLogFooter.ErrorFlags2.AddRange(DiveLogUtil.getErrorCodes(logData, offset + FOOTER_ERROR_FLAGS_2_1ST_BYTE_OFFSET));
            diveLogFooter.ErrorFlags2.AddRange(DiveLogUtil.getErrorCodes(logData, offset + FOOTER_ERROR_FLAGS_2_2ND_BYTE_OFFSET));
            diveLogFooter.ErrorFlags2.AddRange(DiveLogUtil.getErrorCodes(logData, offset + FOOTER_ERROR_FLAGS_2_3RD_BYTE_OFFSET));
            diveLogFooter.ErrorFlags2.AddRange(DiveLogUtil.getErrorCodes(logData, offset + FOOTER_ERROR_FLAGS_2_4TH_BYTE_OFFSET));

            diveLogFooter.ErrorAcks2 = new List<bool>();
            diveLogFooter.ErrorAcks2.AddRange(DiveLogUtil.getErrorCodes(logData, offset + FOOTER_ERROR_ACKS_2_1ST_BYTE_OFFSET));
            diveLogFooter.ErrorAcks2.AddRange(DiveLogUtil.getErrorCodes(logData, offset + FOOTER_ERROR_ACKS_2_2ND_BYTE_OFFSET));
            diveLogFooter.ErrorAcks2.AddRange(DiveLogUtil.getErrorCodes(logData, offset + FOOTER_ERROR_ACKS_2_3RD_BYTE_OFFSET));
            diveLogFooter.ErrorAcks2.AddRange(DiveLogUtil.getErrorCodes(logData, offset + FOOTER_ERROR_ACKS_2_4TH_BYTE_OFFSET));

            diveLogFooter.AI_Mode = logData[offset + FOOTER_AI_MODE];
            diveLogFooter.GTR_Mode = logData[offset + FOOTER_GTR_MODE];
            diveLogFooter.AI_Unit = logData[offset + FOOTER_AI_UNIT];

            diveLog.DiveLogFooter = diveLogFooter;
            return diveLog;
        }

        /// <summary>
        /// Closing record 5 mirrors opening record 5, with two tank blocks at bytes 1-9 and 10-18.
        /// </summary>
        private DiveLog parseClosingRecord5(byte[] logData, uint offset, DiveLog diveLog)
        {
            var diveLogFooter = diveLog.DiveLogFooter;

            // Unpadded hex per byte, as in the header: 0x12,0x00,0x34 gives "12034".
            diveLogFooter.AI_T1_SerialNumber = 
                logData[offset + FOOTER_AI_T1_SERIAL_NUMBER_1ST_BYTE_OFFSET].ToString("X") +  
               logData[offset + FOOTER_AI_T1_SERIAL_NUMBER_2ND_BYTE_OFFSET].ToString("X") +  
              logData[offset + FOOTER_AI_T1_SERIAL_NUMBER_3RD_BYTE_OFFSET].ToString("X");  

            // Tank size and pressures are unscaled 16-bit big-endian values.
            diveLogFooter.AI_T1_TankSize = Convert.ToInt32((logData[offset + FOOTER_AI_T1_TANK_SIZE_1ST_BYTE_OFFSET] << 8) | (logData[offset + FOOTER_AI_T1_TANK_SIZE_2ND_BYTE_OFFSET]));

            diveLogFooter.AI_T1_MaxPressure = Convert.ToInt32((logData[offset + FOOTER_AI_T1_MAX_PRESSURE_1ST_BYTE_OFFSET] << 8) | (logData[offset + FOOTER_AI_T1_MAX_PRESSURE_2ND_BYTE_OFFSET]));
            diveLogFooter.AI_T1_ReservePressure = Convert.ToInt32((logData[offset + FOOTER_AI_T1_RESERVE_PRESSURE_1ST_BYTE_OFFSET] << 8) | (logData[offset + FOOTER_AI_T1_RESERVE_PRESSURE_2ND_BYTE_OFFSET]));

            diveLogFooter.AI_T2_SerialNumber = 
                logData[offset + FOOTER_AI_T2_SERIAL_NUMBER_1ST_BYTE_OFFSET].ToString("X") +
                logData[offset + FOOTER_AI_T2_SERIAL_NUMBER_2ND_BYTE_OFFSET].ToString("X") +
                logData[offset + FOOTER_AI_T2_SERIAL_NUMBER_3RD_BYTE_OFFSET].ToString("X");

            diveLogFooter.AI_T2_TankSize = Convert.ToInt32((logData[offset + FOOTER_AI_T2_TANK_SIZE_1ST_BYTE_OFFSET] << 8) | (logData[offset + FOOTER_AI_T2_TANK_SIZE_2ND_BYTE_OFFSET]));
            diveLogFooter.AI_T2_MaxPressure = Convert.ToInt32((logData[offset + FOOTER_AI_T2_MAX_PRESSURE_1ST_BYTE_OFFSET] << 8) | (logData[offset + FOOTER_AI_T2_MAX_PRESSURE_2ND_BYTE_OFFSET]));
            diveLogFooter.AI_T2_ReservePressure = Convert.ToInt32((logData[offset + FOOTER_AI_T2_RESERVE_PRESSURE_1ST_BYTE_OFFSET] << 8) | (logData[offset + FOOTER_AI_T2_RESERVE_PRESSURE_2ND_BYTE_OFFSET]));
            diveLog.DiveLogFooter = diveLogFooter;
            return diveLog;
        }
        #endregion

        #region parseFinalLog
        /// <summary>
        /// Reads the first 16 bytes of the 128-byte final record into a brand-new FinalLog and
        /// installs it. Values set earlier on FinalLog are dropped with the old object: software
        /// version, serial, log version and the -1 product marker.
        /// </summary>
        private DiveLog parseFinalLog(byte[] logData, uint offset, DiveLog diveLog)
        {
            FinalLog finalLog = new FinalLog();
           
            // The serial bytes are little-endian here, lowest byte at position 2:
            // 0x78,0x56,0x34,0x12 gives 0x12345678, which is 305419896.
            finalLog.ComputerSerialNum = Convert.ToUInt32(((uint)logData[offset + FINAL_LOG_SERIAL_4] << 24) | ((uint)logData[offset + FINAL_LOG_SERIAL_3] << 16) | ((uint)logData[offset + FINAL_LOG_SERIAL_2] << 8) | logData[offset + FINAL_LOG_SERIAL_1]);
            // A 24-bit big-endian address from bytes 6-8: 0x01,0x00,0x00 gives 65536.
            finalLog.NextEEPROMAddress = Convert.ToUInt32(((uint)logData[offset + 6] << 16) | ((uint)logData[offset + 7] << 8) | logData[offset + 8]);
            finalLog.LogChecksum = logData[offset + FINAL_LOG_CHECKSUM];
            finalLog.SoftwareVersion = logData[offset + FINAL_LOG_SOFTWARE_VERSION];
            finalLog.ComputerModel = logData[offset + FINAL_LOG_COMPUTER_MODEL];
            finalLog.LogVersion = logData[offset + FINAL_LOG_LOG_VERSION];
            // Any byte from 0 to 255 replaces the -1 marker, which stops applyMetaData from
            // filling Product.
            finalLog.Product = logData[offset + FINAL_LOG_PRODUCT];
            // Feature bits are 16-bit big-endian from bytes 14-15.
            finalLog.Features = Convert.ToInt32(((uint)logData[offset + FINAL_LOG_FEATURES_1] << 8) | (uint)logData[offset + FINAL_LOG_FEATURES_2]);
            diveLog.FinalLog = finalLog;
            return diveLog;
        }
        #endregion
    }
}
