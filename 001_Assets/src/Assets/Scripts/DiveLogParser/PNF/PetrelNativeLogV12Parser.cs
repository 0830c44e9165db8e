/*
 * Decodes one raw dive log byte array and its PNFv12 metadata into a single DiveLog. GetDiveLogs
 * walks the buffer in 32-byte steps and dispatches on each step's first byte. Opening records fill
 * the DiveLogHeader and closing records fill the DiveLogFooter. A two-byte marker starts a
 * 128-byte final record that replaces FinalLog, and dive, freedive and all other record types
 * become DiveLogRecord entries in buffer order. One DiveLog object is passed through every parse
 * method, and a running sample count gives each sample its time, so record order matters: samples
 * use the SampleRateMs and AI_Mode the header holds when they are reached. Metadata is applied
 * last and overrides the dive number and shifts both timestamps.
 */
using Assets.Scripts.DiveLogParser.Metadata;
using Assets.Scripts.DiveLogParser.Utility;
using System;
using System.Collections.Generic;


namespace Assets.Scripts.DiveLogParser.PNF
{
    /// <summary>
    /// The class has no instance fields, only constants. All working state lives in locals of
    /// GetDiveLogs and in the DiveLog it threads through the private parse methods, so each call
    /// starts from fresh objects.
    /// </summary>
    public class PetrelNativeLogV12Parser : IDiveLogParser
    {
        #region RECORD TYPES

        /// <summary>
        /// Type byte found at offset 0 of a 32-byte dive sample record. GetDiveLogs turns each one
        /// into exactly one DiveLogRecord and advances the sample count by one.
        /// </summary>
        public const uint LOG_RECORD_TYPE_DIVE_SAMPLE = 0x01;
        /// <summary>
        /// Serves both as the type byte of a freedive record and as the marker byte at the start of
        /// each of its 8-byte sub-samples. parseFreeDiveSample stops at the first sub-sample that
        /// does not begin with this value.
        /// </summary>
        const uint LOG_RECORD_TYPE_FREEDIVE_SAMPLE = 0x02;

        /// <summary>
        /// Opening records 0x10 to 0x16 each have their own parser that writes into DiveLogHeader.
        /// The switch has no case for 0x17, so an opening record 7 falls to the default branch and
        /// is kept as a raw unknown record.
        /// </summary>
        const uint LOG_RECORD_TYPE_OPENING_0 = 0x10;
        const uint LOG_RECORD_TYPE_OPENING_1 = 0x11;
        const uint LOG_RECORD_TYPE_OPENING_2 = 0x12;
        const uint LOG_RECORD_TYPE_OPENING_3 = 0x13;
        const uint LOG_RECORD_TYPE_OPENING_4 = 0x14;
        const uint LOG_RECORD_TYPE_OPENING_5 = 0x15;
        const uint LOG_RECORD_TYPE_OPENING_6 = 0x16;
        const uint LOG_RECORD_TYPE_OPENING_7 = 0x17;

        /// <summary>
        /// Closing records 0x20 to 0x26 are decoded into DiveLogFooter by parseClosingRecord0 to 6.
        /// The switch has no case for 0x27, so it takes the default branch like any other unmatched
        /// byte.
        /// </summary>
        public const uint LOG_RECORD_TYPE_CLOSING_0 = 0x20;
        const uint LOG_RECORD_TYPE_CLOSING_1 = 0x21;
        const uint LOG_RECORD_TYPE_CLOSING_2 = 0x22;
        const uint LOG_RECORD_TYPE_CLOSING_3 = 0x23;
        const uint LOG_RECORD_TYPE_CLOSING_4 = 0x24;
        const uint LOG_RECORD_TYPE_CLOSING_5 = 0x25;
        const uint LOG_RECORD_TYPE_CLOSING_6 = 0x26;
        const uint LOG_RECORD_TYPE_CLOSING_7 = 0x27;

        /// <summary>
        /// INFO_EVENT, DIVECAN_EVENT and BUTTON_PUSH appear as case labels in GetDiveLogs but share
        /// the default branch, so each becomes a raw 32-byte unknown record. SURFACE_PPO2 has no
        /// label at all and ends up the same way.
        /// </summary>
        const uint LOG_RECORD_TYPE_INFO_EVENT = 0x30;
        const uint LOG_RECORD_TYPE_DIVECAN_EVENT = 0x40;
        const uint LOG_RECORD_TYPE_BUTTON_PUSH = 0x50;
        const uint LOG_RECORD_TYPE_SURFACE_PPO2 = 0x60;

        /// <summary>
        /// The tissue record types have no case in the switch, so these records also reach the
        /// default branch and are stored as raw bytes.
        /// </summary>
        const uint LOG_RECORD_TYPE_TISSUES_0 = 0x70;
        const uint LOG_RECORD_TYPE_TISSUES_1 = 0x71;
        const uint LOG_RECORD_TYPE_TISSUES_4 = 0x74;

        /// <summary>
        /// The 0x80, 0x87 and 0x88 validity map types are listed beside the default label. Their
        /// bytes are copied verbatim into an unknown record and are not interpreted.
        /// </summary>
        const uint LOG_RECORD_TYPE_OPENING_0_VALIDITY_MAP = 0x80;
        const uint LOG_RECORD_TYPE_OPENING_7_VALIDITY_MAP = 0x87;

        const uint LOG_RECORD_TYPE_DIVE_SAMPLE_VALIDITY_MAP = 0x88;

        /// <summary>
        /// The final record is recognised only when 0xFF at a record start is followed by 0xFD. A
        /// lone 0xFF is skipped without producing any record, and the loop moves on by the normal
        /// 32 bytes.
        /// </summary>
        const uint LOG_RECORD_TYPE_FINAL_LOG_BYTE_1 = 0xFF;
        const uint LOG_RECORD_TYPE_FINAL_LOG_BYTE_2 = 0xFD;
        #endregion

        #region BIT MASKS
        /// <summary>
        /// In parseDiveSample, byte 12 of a dive sample is shifted right before this mask is
        /// applied. A shift of 3 gives the circuit switch type and a shift of 4 gives the circuit
        /// mode, so each result is 0 or 1.
        /// </summary>
        const uint CIRCUIT_MASK = 0x01; // used for filtering log file selective bit 5 
        /// <summary>
        /// Gas switch needed is bit 0 of byte 12, tested with this mask and no shift. Any odd byte
        /// value sets it to true.
        /// </summary>
        const uint GASSWITCH_MASK = 0x01; // used for filtering log file selective bit 0
        /// <summary>
        /// After a right shift of 2, this isolates bit 2 of byte 12 as the setpoint type, 0 or 1.
        /// </summary>
        const uint SETPOINTTYPE_MASK = 0x01; // used for filtering log file selective bit 2 
        /// <summary>
        /// After a right shift of 1, this isolates bit 1 of byte 12 as the external PPO2 flag,
        /// stored as 0 or 1.
        /// </summary>
        const uint EXTERNALPPO2_MASK = 0x01; // used for filtering log file selective bit 1 
        /// <summary>
        /// Two-bit mask applied after a shift of 6, so the solenoid fired count reads bits 6 and 7
        /// of byte 12 and ranges from 0 to 3.
        /// </summary>
        const uint SOLENOIDFIREDCOUNT_MASK = 0x03; // used for filtering log file selective bit 6-7 
        const uint BATTERYVOLTAGE_MASK = 0xff;

        #endregion

        #region DIVE SAMPLE RECORD

        /// <summary>
        /// Byte offsets inside a 32-byte dive sample record, where offset 0 is the type byte. For a
        /// pair marked 1ST and 2ND, the first byte is the high one, so a pair is read big-endian.
        /// The meaning of bytes 20 to 22 and 28 to 31 depends on the header AI mode.
        /// </summary>
        const uint DIVE_SAMPLE_IDENTIFIER_OFFSET = 0u;
        /// <summary>
        /// Depth is a 16-bit big-endian value in tenths. parseDiveSample multiplies it by 0.1, so
        /// 0x01, 0xF4 (500) gives 50.0.
        /// </summary>
        const uint DEPTH_1ST_BYTE_OFFSET = 1u;
        const uint DEPTH_2ND_BYTE_OFFSET = 2u;
        /// <summary>
        /// The next stop depth is kept unscaled. Whether it is zero decides how byte 10 is
        /// interpreted.
        /// </summary>
        const uint NEXTSTOPDEPTH_1ST_BYTE_OFFSET = 3u;
        const uint NEXTSTOPDEPTH_2ND_BYTE_OFFSET = 4u;
        const uint TIMETOSURFACE_1ST_BYTE_OFFSET = 5u;
        const uint TIMETOSURFACE_2ND_BYTE_OFFSET = 6u;
        /// <summary>
        /// Average PPO2 is one byte in hundredths, so 98 gives 0.98. The setpoint at offset 19 is
        /// stored as the raw byte with no scaling.
        /// </summary>
        const uint AVERAGEPPO2_OFFSET = 7u;
        const uint CURRENTGASO2PERCENT_OFFSET = 8u;
        const uint CURRENTGASHEPERCENT_OFFSET = 9u;
        /// <summary>
        /// Byte 10 is shared. It becomes CurrentNoDecoLimit when the next stop depth is 0, and
        /// NextStopTime otherwise.
        /// </summary>
        const uint CURRENTNODECOLIMIT_OFFSET = 10u;
        const uint BATTERY_PERCENT_REMAINING_OFFSET = 11u;
        /// <summary>
        /// Byte 12 is a bit field rather than a gas number. Bits 0 to 4 and bits 6 to 7 are decoded
        /// separately with the masks above, and bit 5 is not read.
        /// </summary>
        const uint GAS_OFFSET = 12u;
        /// <summary>
        /// Sensor millivolt readings sit at offsets 13, 15 and 16, around the water temperature
        /// byte at 14. Each is a single unscaled byte.
        /// </summary>
        const uint SENSOR1MILLIVOLTS_OFFSET = 13u;
        const uint WATERTEMPERATURE_OFFSET = 14u;
        const uint SENSOR2MILLIVOLTS_OFFSET = 15u;
        const uint SENSOR3MILLIVOLTS_OFFSET = 16u;
        /// <summary>
        /// Battery voltage is a 16-bit big-endian value in hundredths of a volt. 0x01, 0x72 (370)
        /// is divided by 100 to give 3.7.
        /// </summary>
        const uint BATTERYVOLTAGE_OFFSET_MSB = 17u;
        const uint BATTERYVOLTAGE_OFFSET_LSB = 18u;

        const uint CURRENTPPO2SETPOINT_OFFSET = 19u;

        // HP DIL Offset
        const uint WAI_SENSOR_1_1ST_BYTE_OFFSET = 20u;
        /// <summary>
        /// In AI mode 4, bytes 20 and 21 are read as the HP diluent pressure. In any other mode
        /// they are sensor 1's tank message, with the battery nibble in the top four bits and half
        /// the pressure in the low twelve.
        /// </summary>
        const uint WAI_SENSOR_1_2ND_BYTE_OFFSET = 21u;
        // HP DIL does not use the gas time value
        const uint WAI_GAS_TIME_REMAIN_SENSOR_OFFSET = 22u;
        // HP O2 Offset
        const uint WAI_SENSOR_0_1ST_BYTE_OFFSET = 28u;
        /// <summary>
        /// Bytes 28 and 29 follow the same rule: they give the HP O2 pressure in AI mode 4, and
        /// sensor 0's tank message otherwise.
        /// </summary>
        const uint WAI_SENSOR_0_2ND_BYTE_OFFSET = 29u;

        /// <summary>
        /// Offsets 23 to 27 sit between the AI fields and are read in every mode. Only AtPlusFive
        /// spans two bytes.
        /// </summary>
        const uint CENTRALNERVOUSSYSTEMPERCENTAGE_OFFSET = 23u;
        const uint DECOCEILING_OFFSET = 24u;
        const uint GF99_OFFSET = 25u;
        const uint ATPLUSFIVE_1ST_BYTE_OFFSET = 26u;
        const uint ATPLUSFIVE_2ND_BYTE_OFFSET = 27u;

        /// <summary>
        /// Bytes 30 and 31 are read only outside AI mode 4, as a 16-bit value in hundredths. 1500
        /// becomes an SAC of 15.0.
        /// </summary>
        const uint RESPIRATORY_MINUTE_VOLUME_1ST_BYTE_OFFSET = 30;
        const uint RESPIRATORY_MINUTE_VOLUME_2ND_BYTE_OFFSET = 31;

        #endregion

        #region CLOSING RECORD 0
        /// <summary>
        /// Offsets within closing record 0, whose byte 0 is the 0x20 type byte. The layout lines up
        /// with opening record 0 for most fields, but the footer parser decodes a maximum depth and
        /// dive time where the header has gradient factors, surface time and unit system.
        /// </summary>
        const uint FOOTER_DIVE_NUMBER_OFFSET_1ST_BYTE = 2;
        const uint FOOTER_DIVE_NUMBER_OFFSET_2ND_BYTE = 3;
        const uint FOOTER_MAX_DIVE_DEPTH_1ST_BYTE = 4;
        const uint FOOTER_MAX_DIVE_DEPTH_2ND_BYTE = 5;
        /// <summary>
        /// Dive time spans three bytes, but only the low nibble of the first byte is kept. The
        /// largest value that can be read is 0xFFFFF, or 1048575 seconds.
        /// </summary>
        const uint FOOTER_DIVE_TIME_OFFSET_1ST_BYTE = 6;
        const uint FOOTER_DIVE_TIME_OFFSET_2ND_BYTE = 7;
        const uint FOOTER_DIVE_TIME_OFFSET_3RD_BYTE = 8;
        const uint FOOTER_INTERNAL_BATTERY_VOLTAGE_OFFSET = 9;
        const uint FOOTER_CNS_PERCENT_OFFSET_1ST_BYTE = 10;
        const uint FOOTER_CNS_PERCENT_OFFSET_2ND_BYTE = 11;
        /// <summary>
        /// The footer timestamp is a big-endian 32-bit value. applyMetaData subtracts the header
        /// timestamp from it to get the logged dive length.
        /// </summary>
        const uint FOOTER_TIME_STAMP_OFFSET_1ST_BYTE = 12;
        const uint FOOTER_TIME_STAMP_OFFSET_2ND_BYTE = 13;
        const uint FOOTER_TIME_STAMP_OFFSET_3RD_BYTE = 14;
        const uint FOOTER_TIME_STAMP_OFFSET_4TH_BYTE = 15;
        const uint FOOTER_O2_SENSOR_STATUS_OFFSET = 16;
        const uint FOOTER_LOW_PPO2_SET_POINT_OFFSET = 17;
        const uint FOOTER_HIGH_PPO2_SET_POINT_OFFSET = 18;
        const uint FOOTER_FIRMWARE_VERSION_OFFSET = 19;
        const uint FOOTER_OC_GAS_0_O2PERCENT_OFFSET = 20;
        const uint FOOTER_OC_GAS_1_O2PERCENT_OFFSET = 21;
        const uint FOOTER_OC_GAS_2_O2PERCENT_OFFSET = 22;
        const uint FOOTER_OC_GAS_3_O2PERCENT_OFFSET = 23;
        const uint FOOTER_OC_GAS_4_O2PERCENT_OFFSET = 24;
        const uint FOOTER_CC_GAS_0_O2PERCENT_OFFSET = 25;
        const uint FOOTER_CC_GAS_1_O2PERCENT_OFFSET = 26;
        const uint FOOTER_CC_GAS_2_O2PERCENT_OFFSET = 27;
        const uint FOOTER_CC_GAS_3_O2PERCENT_OFFSET = 28;
        const uint FOOTER_CC_GAS_4_O2PERCENT_OFFSET = 29;
        const uint FOOTER_OC_GAS_0_HEPERCENT_OFFSET = 30;
        const uint FOOTER_OC_GAS_1_HEPERCENT_OFFSET = 31;
        #endregion
        #region CLOSING RECORD 1
        /// <summary>
        /// From closing record 1 onward, offsets start at 1 because byte 0 of every record is its
        /// type byte.
        /// </summary>
        const uint FOOTER_OC_GAS_2_HEPERCENT_OFFSET = 1;
        const uint FOOTER_OC_GAS_3_HEPERCENT_OFFSET = 2;
        const uint FOOTER_OC_GAS_4_HEPERCENT_OFFSET = 3;
        const uint FOOTER_CC_GAS_0_HEPERCENT_OFFSET = 4;
        const uint FOOTER_CC_GAS_1_HEPERCENT_OFFSET = 5;
        const uint FOOTER_CC_GAS_2_HEPERCENT_OFFSET = 6;
        const uint FOOTER_CC_GAS_3_HEPERCENT_OFFSET = 7;
        const uint FOOTER_CC_GAS_4_HEPERCENT_OFFSET = 8;
        const uint FOOTER_SWITCH_UP_SETTING_OFFSET = 9;
        const uint FOOTER_SWITCH_UP_DEPTH_OFFSET = 10;
        const uint FOOTER_SWITCH_DOWN_SETTING_OFFSET = 11;
        const uint FOOTER_SWITCH_DOWN_DEPTH_OFFSET = 12;
        const uint FOOTER_O2_SENSOR_MODE_OFFSET = 13;
        const uint FOOTER_GRADIENT_FACTOR_LOW = 14;
        const uint FOOTER_GRADIENT_FACTOR_HIGH = 15;
        const uint FOOTER_SURFACE_PRESSURE_1ST_BYTE_OFFSET = 16;
        const uint FOOTER_SURFACE_PRESSURE_2ND_BYTE_OFFSET = 17;
        const uint FOOTER_SERIAL_BYTE_1 = 18;
        const uint FOOTER_SERIAL_BYTE_2 = 19;
        const uint FOOTER_SERIAL_BYTE_3 = 20;
        const uint FOOTER_SERIAL_BYTE_4 = 21;
        /// <summary>
        /// The four rate fields are cast to short when decoded, so each byte pair is a signed
        /// 16-bit value.
        /// </summary>
        const uint FOOTER_MAX_DESCENT_RATE_BYTE_1 = 22;
        const uint FOOTER_MAX_DESCENT_RATE_BYTE_2 = 23;
        const uint FOOTER_AVG_DESCENT_RATE_BYTE_1 = 24;
        const uint FOOTER_AVG_DESCENT_RATE_BYTE_2 = 25;
        const uint FOOTER_MAX_ASCENT_RATE_BYTE_1 = 26;
        const uint FOOTER_MAX_ASCENT_RATE_BYTE_2 = 27;
        const uint FOOTER_AVG_ASCENT_RATE_BYTE_1 = 28;
        const uint FOOTER_AVG_ASCENT_RATE_BYTE_2 = 29;
        #endregion
        #region CLOSING RECORD 2
        /// <summary>
        /// Each error flag and ack group is four consecutive bytes. Every byte is handed separately
        /// to DiveLogUtil.getErrorCodes, and the results are appended in byte order.
        /// </summary>
        const uint FOOTER_ERROR_FLAGS_0_1ST_BYTE_OFFSET = 1;
        const uint FOOTER_ERROR_FLAGS_0_2ND_BYTE_OFFSET = 2;
        const uint FOOTER_ERROR_FLAGS_0_3RD_BYTE_OFFSET = 3;
        const uint FOOTER_ERROR_FLAGS_0_4TH_BYTE_OFFSET = 4;
        const uint FOOTER_ERROR_FLAGS_1_1ST_BYTE_OFFSET = 5;
        const uint FOOTER_ERROR_FLAGS_1_2ND_BYTE_OFFSET = 6;
        const uint FOOTER_ERROR_FLAGS_1_3RD_BYTE_OFFSET = 7;
        const uint FOOTER_ERROR_FLAGS_1_4TH_BYTE_OFFSET = 8;
        const uint FOOTER_ERROR_ACKS_0_1ST_BYTE_OFFSET = 9;
        const uint FOOTER_ERROR_ACKS_0_2ND_BYTE_OFFSET = 10;
        const uint FOOTER_ERROR_ACKS_0_3RD_BYTE_OFFSET = 11;
        const uint FOOTER_ERROR_ACKS_0_4TH_BYTE_OFFSET = 12;
        const uint FOOTER_ERROR_ACKS_1_1ST_BYTE_OFFSET = 13;
        const uint FOOTER_ERROR_ACKS_1_2ND_BYTE_OFFSET = 14;
        const uint FOOTER_ERROR_ACKS_1_3RD_BYTE_OFFSET = 15;
        const uint FOOTER_ERROR_ACKS_1_4TH_BYTE_OFFSET = 16;
        const uint FOOTER_DECO_MODEL = 18;
        const uint FOOTER_VPMB_CONSERVATISM = 19;
        const uint FOOTER_SOLENOID_DEPTH_COMPENSATION = 20;
        const uint FOOTER_OCSC_MINIMUM_PPO2 = 21;
        const uint FOOTER_OCSC_MAXIMUM_PPO2 = 22;
        const uint FOOTER_OCSC_DECO_PPO2 = 23;
        const uint FOOTER_CC_MINIMUM_PPO2 = 24;
        const uint FOOTER_CC_MAXIMUM_PPO2 = 25;
        const uint FOOTER_SENSOR_DISPLAY = 26;
        const uint FOOTER_DECO_VIOLATED_MESSAGE = 27;
        const uint FOOTER_LAST_STOP_DEPTH = 28;
        const uint FOOTER_END_DIVE_DELAY_1ST_BYTE_OFFSET = 29;
        const uint FOOTER_END_DIVE_DELAY_2ND_BYTE_OFFSET = 30;
        const uint FOOTER_CLOCK_FORMAT = 31;
        #endregion
        #region CLOSING RECORD 3
        /// <summary>
        /// Closing record 3 uses the same offsets as opening record 3. parseClosingRecord3 decodes
        /// it field for field into the footer.
        /// </summary>
        const uint FOOTER_TITLE_COLOUR = 1;
        const uint FOOTER_SHOW_PPO2_IN_OC_MODE = 2;
        const uint FOOTER_SALINITY_1ST_BYTE_OFFSET = 3;
        const uint FOOTER_SALINITY_2ND_BYTE_OFFSET = 4;
        const uint FOOTER_GFS_VALUE = 5;
        const uint FOOTER_CALIBRATION_STATUS = 6;
        const uint FOOTER_SENSOR_1_CALIBRATION_VALUE_1ST_BYTE_OFFSET = 7;
        const uint FOOTER_SENSOR_1_CALIBRATION_VALUE_2ND_BYTE_OFFSET = 8;
        const uint FOOTER_SENSOR_2_CALIBRATION_VALUE_1ST_BYTE_OFFSET = 9;
        const uint FOOTER_SENSOR_2_CALIBRATION_VALUE_2ND_BYTE_OFFSET = 10;
        const uint FOOTER_SENSOR_3_CALIBRATION_VALUE_1ST_BYTE_OFFSET = 11;
        const uint FOOTER_SENSOR_3_CALIBRATION_VALUE_2ND_BYTE_OFFSET = 12;
        const uint FOOTER_SENSOR_1_ADC_OFFSET = 13;
        const uint FOOTER_SENSOR_2_ADC_OFFSET = 14;
        const uint FOOTER_SENSOR_3_ADC_OFFSET = 15;
        const uint FOOTER_RMS_TEMP_ENABLED = 16;
        const uint FOOTER_RMS_WARMUP_FLAGS = 17;
        const uint FOOTER_RMS_READY_FLAGS = 18;
        const uint FOOTER_RMS_SCRUBBER_STATE = 19;
        const uint FOOTER_CURRENT_RCT_IN_MINUTES_1ST_BYTE_OFFSET = 20;
        const uint FOOTER_CURRENT_RCT_IN_MINUTES_2ND_BYTE_OFFSET = 21;
        const uint FOOTER_CURRENT_RST_IN_MINUTES_1ST_BYTE_OFFSET = 22;
        const uint FOOTER_CURRENT_RST_IN_MINUTES_2ND_BYTE_OFFSET = 23;
        const uint FOOTER_MINIMUM_RCT_IN_MINUTES_1ST_BYTE_OFFSET = 24;
        const uint FOOTER_MINIMUM_RCT_IN_MINUTES_2ND_BYTE_OFFSET = 25;
        const uint FOOTER_DIVE_TIME_RCT_IN_MINUTES_1ST_BYTE_OFFSET = 26;
        const uint FOOTER_DIVE_TIME_RCT_IN_MINUTES_2ND_BYTE_OFFSET = 27;
        const uint FOOTER_MINIMUM_RST_IN_MINUTES_1ST_BYTE_OFFSET = 28;
        const uint FOOTER_MINIMUM_RST_IN_MINUTES_2ND_BYTE_OFFSET = 29;
        const uint FOOTER_DIVE_TIME_RST_IN_MINUTES_1ST_BYTE_OFFSET = 30;
        const uint FOOTER_DIVE_TIME_RST_IN_MINUTES_2ND_BYTE_OFFSET = 31;
        #endregion
        #region CLOSING RECORD 4
        /// <summary>
        /// Closing record 4 mirrors opening record 4, but the footer version decodes no unit-system
        /// derivation.
        /// </summary>
        const uint FOOTER_O2_DECOMPRESSION_MODE = 1;
        const uint FOOTER_REVO_CO2_TEMP_GENDER = 2;
        const uint FOOTER_CO2_TEMP_WEIGHT_1ST_BYTE_OFFSET = 3;
        const uint FOOTER_CO2_TEMP_WEIGHT_2ND_BYTE_OFFSET = 4;
        const uint FOOTER_BATTERY_VOLTAGE_1ST_BYTE_OFFSET = 5;
        const uint FOOTER_BATTERY_VOLTAGE_2ND_BYTE_OFFSET = 6;
        const uint FOOTER_BATTERY_GUAGE_AVAILABLE = 7;
        const uint FOOTER_BATTERY_PERCENTAGE = 8;
        const uint FOOTER_BATTERY_TYPE = 9;
        const uint FOOTER_BATTERY_TYPE_SETTING = 10;
        const uint FOOTER_BATTERY_WARNING_LEVEL_1ST_BYTE_OFFSET = 11;
        const uint FOOTER_BATTERY_WARNING_LEVEL_2ND_BYTE_OFFSET = 12;
        const uint FOOTER_BATTERY_CRITICAL_LEVEL_1ST_BYTE_OFFSET = 13;
        const uint FOOTER_BATTERY_CRITICAL_LEVEL_2ND_BYTE_OFFSET = 14;
        const uint FOOTER_HSI_TRIM_LOCATION_SETTING = 15;
        const uint FOOTER_LOG_VERSION = 16;
        const uint FOOTER_GAS_STATE_1ST_BYTE_OFFSET = 17;
        const uint FOOTER_GAS_STATE_2ND_BYTE_OFFSET = 18;
        const uint FOOTER_CURRENT_TEMPERATURE_UNITS = 19;
        const uint FOOTER_ERROR_FLAGS_2_1ST_BYTE_OFFSET = 20;
        const uint FOOTER_ERROR_FLAGS_2_2ND_BYTE_OFFSET = 21;
        const uint FOOTER_ERROR_FLAGS_2_3RD_BYTE_OFFSET = 22;
        const uint FOOTER_ERROR_FLAGS_2_4TH_BYTE_OFFSET = 23;
        const uint FOOTER_ERROR_ACKS_2_1ST_BYTE_OFFSET = 24;
        const uint FOOTER_ERROR_ACKS_2_2ND_BYTE_OFFSET = 25;
        const uint FOOTER_ERROR_ACKS_2_3RD_BYTE_OFFSET = 26;
        const uint FOOTER_ERROR_ACKS_2_4TH_BYTE_OFFSET = 27;
        const uint FOOTER_AI_MODE = 28;
        const uint FOOTER_GTR_MODE = 29;
        const uint FOOTER_AI_UNIT = 30;
        /// <summary>
        /// Byte 31 is read through this constant twice: from closing record 4 into
        /// DiveLogFooter.Oem and from closing record 5 into DiveLogFooter.Language.
        /// </summary>
        const uint FOOTER_UNUSED = 31;
        #endregion
        #region CLOSING RECORD 5
        /// <summary>
        /// Each tank serial number is three bytes. Each byte is formatted as unpadded hex and the
        /// results are concatenated.
        /// </summary>
        const uint FOOTER_AI_T1_SERIAL_NUMBER_1ST_BYTE_OFFSET = 1;
        const uint FOOTER_AI_T1_SERIAL_NUMBER_2ND_BYTE_OFFSET = 2;
        const uint FOOTER_AI_T1_SERIAL_NUMBER_3RD_BYTE_OFFSET = 3;
        const uint FOOTER_AI_T1_TANK_SIZE_1ST_BYTE_OFFSET = 4;
        const uint FOOTER_AI_T1_TANK_SIZE_2ND_BYTE_OFFSET = 5;
        const uint FOOTER_AI_T1_MAX_PRESSURE_1ST_BYTE_OFFSET = 6;
        const uint FOOTER_AI_T1_MAX_PRESSURE_2ND_BYTE_OFFSET = 7;
        const uint FOOTER_AI_T1_RESERVE_PRESSURE_1ST_BYTE_OFFSET = 8;
        const uint FOOTER_AI_T1_RESERVE_PRESSURE_2ND_BYTE_OFFSET = 9;
        const uint FOOTER_AI_T2_SERIAL_NUMBER_1ST_BYTE_OFFSET = 10;
        const uint FOOTER_AI_T2_SERIAL_NUMBER_2ND_BYTE_OFFSET = 11;
        const uint FOOTER_AI_T2_SERIAL_NUMBER_3RD_BYTE_OFFSET = 12;
        const uint FOOTER_AI_T2_TANK_SIZE_1ST_BYTE_OFFSET = 13;
        const uint FOOTER_AI_T2_TANK_SIZE_2ND_BYTE_OFFSET = 14;
        const uint FOOTER_AI_T2_MAX_PRESSURE_1ST_BYTE_OFFSET = 15;
        const uint FOOTER_AI_T2_MAX_PRESSURE_2ND_BYTE_OFFSET = 16;
        const uint FOOTER_AI_T2_RESERVE_PRESSURE_1ST_BYTE_OFFSET = 17;
        const uint FOOTER_AI_T2_RESERVE_PRESSURE_2ND_BYTE_OFFSET = 18;
        #endregion
        #region CLOSING RECORD 6
        /// <summary>
        /// Closing record 6 has the same offsets as opening record 6 and is decoded the same way
        /// into the footer.
        /// </summary>
        const uint FOOTER_TOTAL_STACK_TIME_IN_SECONDS_OFFSET_BYTE_1 = 1;
        const uint FOOTER_TOTAL_STACK_TIME_IN_SECONDS_OFFSET_BYTE_2 = 2;
        const uint FOOTER_REMAINING_STACK_TIME_IN_SECONDS_OFFSET_BYTE_1 = 3;
        const uint FOOTER_REMAINING_STACK_TIME_IN_SECONDS_OFFSET_BYTE_2 = 4;
        const uint FOOTER_OC_REC_SUBMODE_OFFSET = 5;
        const uint FOOTER_TOTAL_ON_TIME_OFFSET_BYTE_1 = 6;
        const uint FOOTER_TOTAL_ON_TIME_OFFSET_BYTE_2 = 7;
        const uint FOOTER_TOTAL_ON_TIME_OFFSET_BYTE_3 = 8;
        const uint FOOTER_TOTAL_ON_TIME_OFFSET_BYTE_4 = 9;
        const uint FOOTER_DEPTH_ALERT_ENABLED_OFFSET = 10;
        const uint FOOTER_DEPTH_ALERT_VALUE_OFFSET_BYTE_1 = 11;
        const uint FOOTER_DEPTH_ALERT_VALUE_OFFSET_BYTE_2 = 12;
        const uint FOOTER_TIME_ALERT_ENABLED_OFFSET = 13;
        const uint FOOTER_TIME_ALERT_VALUE_IN_MINUTES_OFFSET_BYTE_1 = 14;
        const uint FOOTER_TIME_ALERT_VALUE_IN_MINUTES_OFFSET_BYTE_2 = 15;
        const uint FOOTER_LOW_NDL_ENABLED_OFFSET = 16;
        const uint FOOTER_LOW_NDL_VALUE_IN_MINUTES_OFFSET_BYTE_1 = 17;
        const uint FOOTER_LOW_NDL_VALUE_IN_MINUTES_OFFSET_BYTE_2 = 18;
        #endregion

        #region HEADER RECORD 0
        /// <summary>
        /// Offsets within opening record 0, whose byte 0 is the 0x10 type byte. They are declared
        /// as int while the footer offsets are uint, but both are added to the uint record offset
        /// to index the same array.
        /// </summary>
        const int HEADER_DIVE_NUMBER_OFFSET_1ST_BYTE = 2;
        const int HEADER_DIVE_NUMBER_OFFSET_2ND_BYTE = 3;
        const int HEADER_GRADIENT_FACTOR_LOW_OFFSET = 4;
        const int HEADER_GRADIENT_FACTOR_HIGH_OFFSET = 5;
        /// <summary>
        /// Surface time is a 16-bit big-endian value and is stored unscaled.
        /// </summary>
        const int HEADER_SURFACE_TIME_OFFSET_1ST_BYTE = 6;
        const int HEADER_SURFACE_TIME_OFFSET_2ND_BYTE = 7;
        /// <summary>
        /// This unit system byte becomes DepthUnitSystem. Opening record 4 copies it into
        /// DiveSampleUnitSystem, and GetDiveLogs passes it to the freedive parser as the
        /// temperature unit.
        /// </summary>
        const int HEADER_UNIT_SYSTEM_OFFSET = 8;
        const int HEADER_INTERNAL_BATTERY_VOLTAGE_OFFSET = 9;
        const int HEADER_CNS_PERCENT_OFFSET_1ST_BYTE = 10;
        const int HEADER_CNS_PERCENT_OFFSET_2ND_BYTE = 11;
        const int HEADER_TIME_STAMP_OFFSET_1ST_BYTE = 12;
        const int HEADER_TIME_STAMP_OFFSET_2ND_BYTE = 13;
        const int HEADER_TIME_STAMP_OFFSET_3RD_BYTE = 14;
        const int HEADER_TIME_STAMP_OFFSET_4TH_BYTE = 15;
        const int HEADER_O2_SENSOR_STATUS_OFFSET = 16;
        const int HEADER_LOW_PPO2_SET_POINT_OFFSET = 17;
        const int HEADER_HIGH_PPO2_SET_POINT_OFFSET = 18;
        const int HEADER_FIRMWARE_VERSION_OFFSET = 19;
        const int HEADER_OC_GAS_0_O2PERCENT_OFFSET = 20;
        const int HEADER_OC_GAS_1_O2PERCENT_OFFSET = 21;
        const int HEADER_OC_GAS_2_O2PERCENT_OFFSET = 22;
        const int HEADER_OC_GAS_3_O2PERCENT_OFFSET = 23;
        const int HEADER_OC_GAS_4_O2PERCENT_OFFSET = 24;
        const int HEADER_CC_GAS_0_O2PERCENT_OFFSET = 25;
        const int HEADER_CC_GAS_1_O2PERCENT_OFFSET = 26;
        const int HEADER_CC_GAS_2_O2PERCENT_OFFSET = 27;
        const int HEADER_CC_GAS_3_O2PERCENT_OFFSET = 28;
        const int HEADER_CC_GAS_4_O2PERCENT_OFFSET = 29;
        const int HEADER_OC_GAS_0_HEPERCENT_OFFSET = 30;
        const int HEADER_OC_GAS_1_HEPERCENT_OFFSET = 31;
        #endregion

        #region HEADER RECORD 1
        /// <summary>
        /// Offsets within opening record 1; byte 0 is the type byte, so fields start at offset 1.
        /// </summary>
        const int HEADER_OC_GAS_2_HEPERCENT_OFFSET = 1;
        const int HEADER_OC_GAS_3_HEPERCENT_OFFSET = 2;
        const int HEADER_OC_GAS_4_HEPERCENT_OFFSET = 3;
        const int HEADER_CC_GAS_0_HEPERCENT_OFFSET = 4;
        const int HEADER_CC_GAS_1_HEPERCENT_OFFSET = 5;
        const int HEADER_CC_GAS_2_HEPERCENT_OFFSET = 6;
        const int HEADER_CC_GAS_3_HEPERCENT_OFFSET = 7;
        const int HEADER_CC_GAS_4_HEPERCENT_OFFSET = 8;
        const int HEADER_SWITCH_UP_SETTING_OFFSET = 9;
        const int HEADER_SWITCH_UP_DEPTH_OFFSET = 10;
        const int HEADER_SWITCH_DOWN_SETTING_OFFSET = 11;
        const int HEADER_SWITCH_DOWN_DEPTH_OFFSET = 12;
        const int HEADER_O2_SENSOR_MODE_OFFSET = 13;
        const int HEADER_GRADIENT_FACTOR_LOW = 14;
        const int HEADER_GRADIENT_FACTOR_HIGH = 15;
        const int HEADER_SURFACE_PRESSURE_1ST_BYTE_OFFSET = 16;
        const int HEADER_SURFACE_PRESSURE_2ND_BYTE_OFFSET = 17;
        /// <summary>
        /// The header serial number is read big-endian, with offset 18 as the most significant
        /// byte. The final record stores its serial in the opposite byte order.
        /// </summary>
        const int HEADER_SERIAL_NUMBER_1ST_BYTE_OFFSET = 18;
        const int HEADER_SERIAL_NUMBER_2ND_BYTE_OFFSET = 19;
        const int HEADER_SERIAL_NUMBER_3RD_BYTE_OFFSET = 20;
        const int HEADER_SERIAL_NUMBER_4TH_BYTE_OFFSET = 21;
        /// <summary>
        /// The dive auto-increment value occupies the last two bytes of opening record 1, read as
        /// 16-bit big-endian.
        /// </summary>
        const int DIVE_AUTO_INC_VALUE_1ST_BYTE_OFFSET = 30;
        const int DIVE_AUTO_INC_VALUE_2ND_BYTE_OFFSET = 31;
        const int SERIALNUM_2ND_BYTE_OFFSET = 19;
        const int SERIALNUM_3RD_BYTE_OFFSET = 20;
        const int SERIALNUM_4TH_BYTE_OFFSET = 21;
        #endregion

        #region HEADER RECORD 2
        /// <summary>
        /// Offsets within opening record 2. Four 4-byte groups hold error flags 0 and 1 and error
        /// acks 0 and 1, with scalar settings from offset 17 onward.
        /// </summary>
        const int HEADER_ERROR_FLAGS_0_1ST_BYTE_OFFSET = 1;
        const int HEADER_ERROR_FLAGS_0_2ND_BYTE_OFFSET = 2;
        const int HEADER_ERROR_FLAGS_0_3RD_BYTE_OFFSET = 3;
        const int HEADER_ERROR_FLAGS_0_4TH_BYTE_OFFSET = 4;
        const int HEADER_ERROR_FLAGS_1_1ST_BYTE_OFFSET = 5;
        const int HEADER_ERROR_FLAGS_1_2ND_BYTE_OFFSET = 6;
        const int HEADER_ERROR_FLAGS_1_3RD_BYTE_OFFSET = 7;
        const int HEADER_ERROR_FLAGS_1_4TH_BYTE_OFFSET = 8;
        const int HEADER_ERROR_ACKS_0_1ST_BYTE_OFFSET = 9;
        const int HEADER_ERROR_ACKS_0_2ND_BYTE_OFFSET = 10;
        const int HEADER_ERROR_ACKS_0_3RD_BYTE_OFFSET = 11;
        const int HEADER_ERROR_ACKS_0_4TH_BYTE_OFFSET = 12;
        const int HEADER_ERROR_ACKS_1_1ST_BYTE_OFFSET = 13;
        const int HEADER_ERROR_ACKS_1_2ND_BYTE_OFFSET = 14;
        const int HEADER_ERROR_ACKS_1_3RD_BYTE_OFFSET = 15;
        const int HEADER_ERROR_ACKS_1_4TH_BYTE_OFFSET = 16;
        /// <summary>
        /// Product version has no footer counterpart. Closing record 2 does not read offset 17.
        /// </summary>
        const int PRODUCT_VERSION_OFFSET = 17;
        const int HEADER_DECO_MODEL = 18;
        const int HEADER_VPMB_CONSERVATISM = 19;
        const int HEADER_SOLENOID_DEPTH_COMPENSATION = 20;
        const int HEADER_OCSC_MINIMUM_PPO2 = 21;
        const int HEADER_OCSC_MAXIMUM_PPO2 = 22;
        const int HEADER_OCSC_DECO_PPO2 = 23;
        const int HEADER_CC_MINIMUM_PPO2 = 24;
        const int HEADER_CC_MAXIMUM_PPO2 = 25;
        const int HEADER_SENSOR_DISPLAY = 26;
        const int HEADER_DECO_VIOLATED_MESSAGE = 27;
        const int HEADER_LAST_STOP_DEPTH = 28;
        const int HEADER_END_DIVE_DELAY_1ST_BYTE_OFFSET = 29;
        const int HEADER_END_DIVE_DELAY_2ND_BYTE_OFFSET = 30;
        const int HEADER_CLOCK_FORMAT = 31;
        #endregion

        #region HEADER RECORD 3
        /// <summary>
        /// Offsets within opening record 3. Byte 6 is a bit field whose bits 0 to 2 mark sensors 1
        /// to 3 as calibrated.
        /// </summary>
        const int HEADER_TITLE_COLOUR = 1;
        const int HEADER_SHOW_PPO2_IN_OC_MODE = 2;
        const int HEADER_SALINITY_1ST_BYTE_OFFSET = 3;
        const int HEADER_SALINITY_2ND_BYTE_OFFSET = 4;
        const int HEADER_GFS_VALUE = 5;
        const int HEADER_CALIBRATION_STATUS = 6;
        const int HEADER_SENSOR_1_CALIBRATION_VALUE_1ST_BYTE_OFFSET = 7;
        const int HEADER_SENSOR_1_CALIBRATION_VALUE_2ND_BYTE_OFFSET = 8;
        const int HEADER_SENSOR_2_CALIBRATION_VALUE_1ST_BYTE_OFFSET = 9;
        const int HEADER_SENSOR_2_CALIBRATION_VALUE_2ND_BYTE_OFFSET = 10;
        const int HEADER_SENSOR_3_CALIBRATION_VALUE_1ST_BYTE_OFFSET = 11;
        const int HEADER_SENSOR_3_CALIBRATION_VALUE_2ND_BYTE_OFFSET = 12;
        const int HEADER_SENSOR_1_ADC_OFFSET = 13;
        const int HEADER_SENSOR_2_ADC_OFFSET = 14;
        const int HEADER_SENSOR_3_ADC_OFFSET = 15;
        const int HEADER_RMS_TEMP_ENABLED = 16;
        const int HEADER_RMS_WARMUP_FLAGS = 17;
        const int HEADER_RMS_READY_FLAGS = 18;
        const int HEADER_RMS_SCRUBBER_STATE = 19;
        const int HEADER_CURRENT_RCT_IN_MINUTES_1ST_BYTE_OFFSET = 20;
        const int HEADER_CURRENT_RCT_IN_MINUTES_2ND_BYTE_OFFSET = 21;
        const int HEADER_CURRENT_RST_IN_MINUTES_1ST_BYTE_OFFSET = 22;
        const int HEADER_CURRENT_RST_IN_MINUTES_2ND_BYTE_OFFSET = 23;
        const int HEADER_MINIMUM_RCT_IN_MINUTES_1ST_BYTE_OFFSET = 24;
        const int HEADER_MINIMUM_RCT_IN_MINUTES_2ND_BYTE_OFFSET = 25;
        const int HEADER_DIVE_TIME_RCT_IN_MINUTES_1ST_BYTE_OFFSET = 26;
        const int HEADER_DIVE_TIME_RCT_IN_MINUTES_2ND_BYTE_OFFSET = 27;
        const int HEADER_MINIMUM_RST_IN_MINUTES_1ST_BYTE_OFFSET = 28;
        const int HEADER_MINIMUM_RST_IN_MINUTES_2ND_BYTE_OFFSET = 29;
        const int HEADER_DIVE_TIME_RST_IN_MINUTES_1ST_BYTE_OFFSET = 30;
        const int HEADER_DIVE_TIME_RST_IN_MINUTES_2ND_BYTE_OFFSET = 31;
        #endregion

        #region HEADER RECORD 4
        /// <summary>
        /// Offsets within opening record 4. The byte at offset 1 becomes Mode, and a value of 7
        /// switches DiveSampleUnitSystem to 2.
        /// </summary>
        const int HEADER_O2_DECOMPRESSION_MODE = 1;
        const int HEADER_REVO_CO2_TEMP_GENDER = 2;
        const int HEADER_CO2_TEMP_WEIGHT_1ST_BYTE_OFFSET = 3;
        const int HEADER_CO2_TEMP_WEIGHT_2ND_BYTE_OFFSET = 4;
        const int HEADER_BATTERY_VOLTAGE_1ST_BYTE_OFFSET = 5;
        const int HEADER_BATTERY_VOLTAGE_2ND_BYTE_OFFSET = 6;
        const int HEADER_BATTERY_GUAGE_AVAILABLE = 7;
        const int HEADER_BATTERY_PERCENTAGE = 8;
        const int HEADER_BATTERY_TYPE = 9;
        const int HEADER_BATTERY_TYPE_SETTING = 10;
        const int HEADER_BATTERY_WARNING_LEVEL_1ST_BYTE_OFFSET = 11;
        const int HEADER_BATTERY_WARNING_LEVEL_2ND_BYTE_OFFSET = 12;
        const int HEADER_BATTERY_CRITICAL_LEVEL_1ST_BYTE_OFFSET = 13;
        const int HEADER_BATTERY_CRITICAL_LEVEL_2ND_BYTE_OFFSET = 14;
        const int HEADER_HSI_TRIM_LOCATION_SETTING = 15;
        const int HEADER_LOG_VERSION = 16;
        const int HEADER_GAS_STATE_1ST_BYTE_OFFSET = 17;
        const int HEADER_GAS_STATE_2ND_BYTE_OFFSET = 18;
        const int HEADER_CURRENT_TEMPERATURE_UNITS = 19;
        const int HEADER_ERROR_FLAGS_2_1ST_BYTE_OFFSET = 20;
        const int HEADER_ERROR_FLAGS_2_2ND_BYTE_OFFSET = 21;
        const int HEADER_ERROR_FLAGS_2_3RD_BYTE_OFFSET = 22;
        const int HEADER_ERROR_FLAGS_2_4TH_BYTE_OFFSET = 23;
        const int HEADER_ERROR_ACKS_2_1ST_BYTE_OFFSET = 24;
        const int HEADER_ERROR_ACKS_2_2ND_BYTE_OFFSET = 25;
        const int HEADER_ERROR_ACKS_2_3RD_BYTE_OFFSET = 26;
        const int HEADER_ERROR_ACKS_2_4TH_BYTE_OFFSET = 27;
        /// <summary>
        /// The AI mode read from offset 28 is passed to every later dive sample. A value of 4
        /// selects the HP pressure layout, and any other value selects the tank-message layout.
        /// </summary>
        const int HEADER_AI_MODE = 28;
        const int HEADER_GTR_MODE = 29;
        const int HEADER_AI_UNIT = 30;
        const int HEADER_OEM = 31;
        #endregion

        #region HEADER RECORD 5
        /// <summary>
        /// Offsets within opening record 5. Besides the two tank descriptions, this record carries
        /// the sample rate, the time zone, daylight saving and language.
        /// </summary>
        const int HEADER_AI_T1_SERIAL_NUMBER_1ST_BYTE_OFFSET = 1;
        const int HEADER_AI_T1_SERIAL_NUMBER_2ND_BYTE_OFFSET = 2;
        const int HEADER_AI_T1_SERIAL_NUMBER_3RD_BYTE_OFFSET = 3;
        const int HEADER_AI_T1_TANK_SIZE_1ST_BYTE_OFFSET = 4;
        const int HEADER_AI_T1_TANK_SIZE_2ND_BYTE_OFFSET = 5;
        const int HEADER_AI_T1_MAX_PRESSURE_1ST_BYTE_OFFSET = 6;
        const int HEADER_AI_T1_MAX_PRESSURE_2ND_BYTE_OFFSET = 7;
        const int HEADER_AI_T1_RESERVE_PRESSURE_1ST_BYTE_OFFSET = 8;
        const int HEADER_AI_T1_RESERVE_PRESSURE_2ND_BYTE_OFFSET = 9;
        const int HEADER_AI_T2_SERIAL_NUMBER_1ST_BYTE_OFFSET = 10;
        const int HEADER_AI_T2_SERIAL_NUMBER_2ND_BYTE_OFFSET = 11;
        const int HEADER_AI_T2_SERIAL_NUMBER_3RD_BYTE_OFFSET = 12;
        const int HEADER_AI_T2_TANK_SIZE_1ST_BYTE_OFFSET = 13;
        const int HEADER_AI_T2_TANK_SIZE_2ND_BYTE_OFFSET = 14;
        const int HEADER_AI_T2_MAX_PRESSURE_1ST_BYTE_OFFSET = 15;
        const int HEADER_AI_T2_MAX_PRESSURE_2ND_BYTE_OFFSET = 16;
        const int HEADER_AI_T2_RESERVE_PRESSURE_1ST_BYTE_OFFSET = 17;
        const int HEADER_AI_T2_RESERVE_PRESSURE_2ND_BYTE_OFFSET = 18;
        /// <summary>
        /// The sample interval in milliseconds, read as 16-bit big-endian. GetDiveLogs multiplies
        /// it by the running sample count to time each sample.
        /// </summary>
        const uint SAMPLE_RATE_OFFSET_1ST_BYTE = 23;
        const uint SAMPLE_RATE_OFFSET_2ND_BYTE = 24;

        /// <summary>
        /// The time zone offset is four bytes assembled into a signed int. A first byte of 0x80 or
        /// above therefore gives a negative number of minutes.
        /// </summary>
        const uint TIME_ZONE_OFFSET_BYTE_1 = 26;
        const uint TIME_ZONE_OFFSET_BYTE_2 = 27;
        const uint TIME_ZONE_OFFSET_BYTE_3 = 28;
        const uint TIME_ZONE_OFFSET_BYTE_4 = 29;
        const uint DAYLIGHT_SAVINGS = 30;
        const uint HEADER_LANGUAGE = 31;
        #endregion

        #region HEADER RECORD 6
        /// <summary>
        /// Offsets within opening record 6. Total on time is 32-bit, and the alert values are
        /// 16-bit big-endian.
        /// </summary>
        const uint TOTAL_STACK_TIME_IN_SECONDS_OFFSET_BYTE_1 = 1;
        const uint TOTAL_STACK_TIME_IN_SECONDS_OFFSET_BYTE_2 = 2;
        const uint REMAINING_STACK_TIME_IN_SECONDS_OFFSET_BYTE_1 = 3;
        const uint REMAINING_STACK_TIME_IN_SECONDS_OFFSET_BYTE_2 = 4;
        const uint OC_REC_SUBMODE_OFFSET = 5;
        const uint TOTAL_ON_TIME_OFFSET_BYTE_1 = 6;
        const uint TOTAL_ON_TIME_OFFSET_BYTE_2 = 7;
        const uint TOTAL_ON_TIME_OFFSET_BYTE_3 = 8;
        const uint TOTAL_ON_TIME_OFFSET_BYTE_4 = 9;
        const int DEPTH_ALERT_ENABLED_OFFSET = 10;
        const int DEPTH_ALERT_VALUE_OFFSET_BYTE_1 = 11;
        const int DEPTH_ALERT_VALUE_OFFSET_BYTE_2 = 12;
        const int TIME_ALERT_ENABLED_OFFSET = 13;
        const int TIME_ALERT_VALUE_IN_MINUTES_OFFSET_BYTE_1 = 14;
        const int TIME_ALERT_VALUE_IN_MINUTES_OFFSET_BYTE_2 = 15;
        const int LOW_NDL_ENABLED_OFFSET = 16;
        const int LOW_NDL_VALUE_IN_MINUTES_OFFSET_BYTE_1 = 17;
        const int LOW_NDL_VALUE_IN_MINUTES_OFFSET_BYTE_2 = 18;
        #endregion
        #region FINAL LOG RECORD
        /// <summary>
        /// Offsets within the 128-byte final record, which starts with the 0xFF, 0xFD marker at
        /// offsets 0 and 1. Only offsets 2 to 15 are decoded.
        /// </summary>
        const int FINAL_LOG_RECORD_ID_1 = 0;
        const int FINAL_LOG_RECORD_ID_2 = 1;
        /// <summary>
        /// The final record serial is read least significant byte first. The byte at offset 2 is
        /// the lowest and the byte at offset 5 the highest.
        /// </summary>
        const int FINAL_LOG_SERIAL_1 = 2;
        const int FINAL_LOG_SERIAL_2 = 3;
        const int FINAL_LOG_SERIAL_3 = 4;
        const int FINAL_LOG_SERIAL_4 = 5;
        /// <summary>
        /// The next EEPROM address is a 24-bit big-endian value spread over three bytes.
        /// </summary>
        const int FINAL_LOG_NEXT_EEPROM_ADDRESS_1 = 6;
        const int FINAL_LOG_NEXT_EEPROM_ADDRESS_2 = 7;
        const int FINAL_LOG_NEXT_EEPROM_ADDRESS_3 = 8;
        const int FINAL_LOG_CHECKSUM = 9;
        const int FINAL_LOG_SOFTWARE_VERSION = 10;
        const int FINAL_LOG_COMPUTER_MODEL = 11;
        const int FINAL_LOG_LOG_VERSION = 12;
        const int FINAL_LOG_PRODUCT = 13;
        /// <summary>
        /// Features is a 16-bit big-endian value from offsets 14 and 15.
        /// </summary>
        const int FINAL_LOG_FEATURES_1 = 14;
        const int FINAL_LOG_FEATURES_2 = 15;
        #endregion

        /// <summary>
        /// The "X" format gives uppercase hex with no zero padding, so 0x0A becomes "A" and 0xFF
        /// becomes "FF". A three-byte serial can therefore be three to six characters long.
        /// </summary>
        private const string HEXADECIMAL_FORMAT = "X";

        private const uint DIVE_NUMBER_VALID = 255;
        private const uint SELECTIVE_LOG_DATA_LENGTH = 32;
        /// <summary>
        /// The final record spans four loop strides. GetDiveLogs adds 128 - 32 = 96 to the offset,
        /// and the loop increment supplies the other 32.
        /// </summary>
        private const uint FINAL_RECORD_LENGTH = 128;



        private const uint INFO_EVENTS_LENGTH = 2560;
        private const int RECORD_TIME_INCREMENT = 10;

        // Bitmask to use in decoding the O2 Sensor statuses as they're stored in a single byte
        const uint O2_SENSOR_1_MASK = 0b00000001;
        const uint O2_SENSOR_2_MASK = 0b00000010;
        const uint O2_SENSOR_3_MASK = 0b00000100;

        private const uint PREDATOR_FRMT_6_SELECTIVE_BATTERYVOLTAGE_1ST_BYTE_OFFSET = 16;
        private const uint PREDATOR_FRMT_6_SELECTIVE_BATTERYVOLTAGE_2ND_BYTE_OFFSET = 17;
        private const uint PREDATOR_FRMT_6_CIRCUIT_MASK = 0b00000001;

        /// <summary>
        /// This is the loop stride in GetDiveLogs, the number of bytes copied into an unknown
        /// record, and the divisor that gives four 8-byte freedive sub-samples per record.
        /// </summary>
        private const uint PNF_RECORD_SIZE = 32u;

        /// <summary>
        /// Builds exactly one DiveLog from the raw bytes and returns it in a one-element list.
        /// Opening, closing and final records update the shared header, footer and final-log
        /// objects. Samples and all unmatched record types are appended to one record list in
        /// buffer order, and metadata is applied once after the loop.
        /// </summary>
        public List<DiveLog> GetDiveLogs(RawDiveLog rawDiveLog)
        {
            // Only the metadata is validated. A null rawDiveLog or a null byte array fails when
            // first dereferenced rather than with an argument exception.
            var metaData = rawDiveLog.MetaData;

            if (metaData == null)
            {
                throw new ArgumentNullException(nameof(metaData));
            }
            else if (metaData.GetType() != typeof(PNFv12MetaData))
            {
                // The check compares exact runtime types, so even a subclass of PNFv12MetaData is
                // rejected. The cast in applyMetaData relies on this check having passed.
                throw new ArgumentException(
                    "PNFv12 parser expects a PNFv12Metadata, but was handed a " + metaData.GetType());
            }

            // For 32-byte records, each parse method reads at fixed offsets up to 31 past the
            // record start. The array is therefore expected to hold whole records, and a shorter
            // tail makes an index read or the raw copy throw.
            byte[] logData = rawDiveLog.DiveLogBytes;

            // Product is set to -1 on the starting FinalLog. It keeps that value only if no final
            // record is found, because parseFinalLog replaces the whole FinalLog object.
            DiveLog diveLog = new DiveLog
            {
                DiveLogHeader = new DiveLogHeader(),
                FinalLog = new FinalLog() { Product = -1},
                DiveLogFooter = new DiveLogFooter()
            };

            // The list receives only sample records and raw unknown records. diveSampleCount
            // counts samples alone, so unknown records placed between samples do not shift the
            // sample times.
            List<DiveLogRecord> records = new List<DiveLogRecord>();
            int diveSampleCount = 0;
            // All event records are 32 bytes wide
            uint logDataLength = (uint)logData.Length;

            // Every iteration advances by one 32-byte record. The final-log branch adds its extra
            // 96 bytes itself.
            for (uint logOffset = 0; logOffset < logDataLength; logOffset += PNF_RECORD_SIZE)
            {
                // The type byte is the first byte of each 32-byte step. Header, footer and final
                // records change the DiveLog, and all other records add entries to the list.
                switch ((uint)logData[logOffset])
                {
                    case LOG_RECORD_TYPE_OPENING_0:
                        // Each opening parser changes the same DiveLog instance and returns it.
                        // Assigning the result keeps that one object as the shared state for the
                        // rest of the loop.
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
                    case LOG_RECORD_TYPE_OPENING_6:
                        diveLog = parseOpeningRecord6(logData, logOffset, diveLog);
                        break;
                    // Sample time is the sample's index times SampleRateMs, so opening record 5
                    // must come before the first sample. Otherwise SampleRateMs is still 0 and
                    // every sample gets time 0. For example, with SampleRateMs = 10000, the fourth
                    // sample (index 3) gets time 30000. Only dive samples advance this index, so
                    // event and unknown records in the same list do not shift later sample
                    // times. AI_Mode is likewise read from the
                    // header at this point, so opening record 4 must be parsed first.
                    case (byte)LOG_RECORD_TYPE_DIVE_SAMPLE:
                        // Postfix increment means the first sample uses index 0 and so gets time
                        // 0. AI_Mode is passed by value, so a later opening record 4 cannot change
                        // samples already parsed.
                        records.Add(parseDiveSample(
                            logData,
                            logOffset,
                            (diveSampleCount++ * diveLog.DiveLogHeader.SampleRateMs),
                            diveLog.DiveLogHeader.AI_Mode
                        ));
                        break;
                    // One freedive record packs up to four 8-byte samples. The start time uses
                    // the sample count before they are added, and each inner sample adds one more
                    // interval on top of it. The argument passed as the temperature unit is
                    // DepthUnitSystem from opening record 0.
                    case LOG_RECORD_TYPE_FREEDIVE_SAMPLE:
                        // The list size is saved before adding so the number of freedive
                        // sub-samples actually decoded can be measured afterwards.
                        var recordsBefore = records.Count;
                        records.AddRange(
                            parseFreeDiveSample(
                                logData,
                                logOffset,
                                diveSampleCount * diveLog.DiveLogHeader.SampleRateMs,
                                diveLog.DiveLogHeader.SampleRateMs,
                                diveLog.DiveLogHeader.DepthUnitSystem
                            )
                        );
                        // The count grows by the number of sub-samples decoded, which can be fewer
                        // than four. For example, with 5 prior samples, a 2000 ms rate and three
                        // valid sub-samples, times 10000, 12000 and 14000 are assigned and the
                        // count becomes 8.
                        diveSampleCount += records.Count - recordsBefore;
                        break;
                    case LOG_RECORD_TYPE_CLOSING_0:
                        // Each closing parser fills DiveLogFooter in place. If a record type
                        // repeats, a later one overwrites the fields of an earlier one.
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
                    case LOG_RECORD_TYPE_CLOSING_6:
                        diveLog = parseClosingRecord6(logData, logOffset, diveLog);
                        break;
                    case LOG_RECORD_TYPE_FINAL_LOG_BYTE_1:
                        // Reading logOffset + 1 needs at least one byte after the 0xFF. The second
                        // marker byte decides whether the next 128 bytes are a final record.
                        if (logData[logOffset + 1] == LOG_RECORD_TYPE_FINAL_LOG_BYTE_2)
                        {
                            diveLog = parseFinalLog(logData, logOffset, diveLog);
                            // Moving 96 bytes here, plus the loop's 32, puts the next read 128
                            // bytes after the marker. Without this jump, the remaining three
                            // strides of the final record would be dispatched as ordinary records.
                            logOffset += FINAL_RECORD_LENGTH - PNF_RECORD_SIZE;
                            // continue still runs the for loop's increment, which supplies the
                            // last 32 bytes of the jump.
                            continue;
                        }
                        // If the second byte is not 0xFD, the record is dropped without adding
                        // anything to the list.
                        break;
                    // A zero type byte adds no record and does not change the sample count.
                    case 0:
                        break;
                    case LOG_RECORD_TYPE_INFO_EVENT:
                    case LOG_RECORD_TYPE_DIVECAN_EVENT:
                    case LOG_RECORD_TYPE_BUTTON_PUSH:
                    case LOG_RECORD_TYPE_OPENING_0_VALIDITY_MAP:
                    case LOG_RECORD_TYPE_DIVE_SAMPLE_VALIDITY_MAP:
                    case LOG_RECORD_TYPE_OPENING_7_VALIDITY_MAP:
                    // Any type byte not handled above, including the named event and validity map
                    // types, is kept as a DiveLogRecord that holds only a copy of its 32 raw
                    // bytes.
                    default:
                        // This record is not applicable
                        // Goes into the default case which generates an "Unknown" record type
                        // until we approve one of these records needs to be processed.
                        records.Add(parseUnknownRecord(logData,
                            logOffset,
                            PNF_RECORD_SIZE));
                        break;
                }
            }

            // The header and footer are built in place during the loop, but the record list is
            // attached only once, here.
            diveLog.DiveLogRecords = records;

            // Metadata is applied after parsing so that its dive number and start time override
            // the values decoded from the opening and closing records.
            diveLog = applyMetaData(diveLog, (PNFv12MetaData)metaData);

            // The result always holds exactly one DiveLog, even when the buffer contains no
            // recognised records.
            return new List<DiveLog>() { diveLog };
        }
        /// <summary>
        /// Overrides decoded values with values from the metadata. The dive number is always
        /// replaced. The timestamps are moved only when a non-zero start time is given, keeping the
        /// footer-minus-header gap unchanged.
        /// </summary>
        private DiveLog applyMetaData(DiveLog diveLog, PNFv12MetaData metaData)
        {
            // This runs before the DiveStartTime check, so the header dive number always comes
            // from the metadata, even if the method returns early.
            diveLog.DiveLogHeader.DiveNumber = (int)metaData.DiveNumber;

            // Calculate the dive time allowing for any RTC issues such as non set or jumps of +/- N years
            //  by calculating the dive time from the log then adjust the timestamps.
            uint calculatedDiveTime = diveLog.DiveLogFooter.Timestamp - diveLog.DiveLogHeader.Timestamp;
            // With no start time in the metadata, both decoded timestamps are left as they are and
            // DbVersion is not copied.
            if (metaData.DiveStartTime == 0)
            {
                return diveLog;
            }

            diveLog.DiveLogHeader.Timestamp = metaData.DiveStartTime;
            // With header 1000 and footer 4600 the gap is 3600, and a start time of 50000 gives a
            // footer of 53600. If the footer is earlier than the header, the uint difference
            // wraps, and the addition wraps back: header 5000, footer 4000 and start 50000 give a
            // footer of 49000.
            diveLog.DiveLogFooter.Timestamp = diveLog.DiveLogHeader.Timestamp + calculatedDiveTime;

            // DbVersion is set only when a non-zero start time is present.
            diveLog.DbVersion = metaData.DbVersion;

            return diveLog;
        }

        /// <summary>
        /// Decodes opening record 0: dive number, gradient factors, surface time, unit system, CNS,
        /// start timestamp, sensor status, setpoints, firmware and gas mixes. It also copies the
        /// firmware version into FinalLog, where a later final record would replace it.
        /// </summary>
        private DiveLog parseOpeningRecord0(byte[] logData, uint offset, DiveLog diveLog)
        {
            DiveLogHeader diveLogHeader = diveLog.DiveLogHeader;

            // Big-endian 16-bit read. Bytes 0x01, 0x2C give a dive number of 300, which
            // applyMetaData later overwrites.
            diveLogHeader.DiveNumber = Convert.ToInt32(
                logData[offset + HEADER_DIVE_NUMBER_OFFSET_1ST_BYTE] << 8 |
                logData[offset + HEADER_DIVE_NUMBER_OFFSET_2ND_BYTE]
            );

            diveLogHeader.GradientFactorLow = logData[offset + HEADER_GRADIENT_FACTOR_LOW_OFFSET];
            diveLogHeader.GradientFactorHigh = logData[offset + HEADER_GRADIENT_FACTOR_HIGH_OFFSET];

            diveLogHeader.SurfaceTime = Convert.ToInt32(
                logData[offset + HEADER_SURFACE_TIME_OFFSET_1ST_BYTE] << 8 |
                logData[offset + HEADER_SURFACE_TIME_OFFSET_2ND_BYTE]
            );

            // This byte is copied into DiveSampleUnitSystem in opening record 4 and passed to the
            // freedive parser. Record 0 must therefore come before both for them to see it.
            diveLogHeader.DepthUnitSystem = logData[offset + HEADER_UNIT_SYSTEM_OFFSET];
            // The internal battery voltage is stored in tenths, so 37 becomes 3.7.
            diveLogHeader.InternalBatteryVoltage = logData[offset + HEADER_INTERNAL_BATTERY_VOLTAGE_OFFSET] * 0.1f;

            diveLogHeader.CnsPercent = Convert.ToInt32(
                logData[offset + HEADER_CNS_PERCENT_OFFSET_1ST_BYTE] << 8 |
                logData[offset + HEADER_CNS_PERCENT_OFFSET_2ND_BYTE]
            );

            // Each byte is cast to uint before shifting, so a first byte of 0x80 or more sets the
            // top bit of an unsigned value without going negative.
            diveLogHeader.Timestamp =
                ((uint)logData[offset + HEADER_TIME_STAMP_OFFSET_1ST_BYTE] << 24) |
                ((uint)logData[offset + HEADER_TIME_STAMP_OFFSET_2ND_BYTE] << 16) |
                ((uint)logData[offset + HEADER_TIME_STAMP_OFFSET_3RD_BYTE] << 8) |
                logData[offset + HEADER_TIME_STAMP_OFFSET_4TH_BYTE];

            // Bits 0, 1 and 2 of the one status byte map to sensors 1, 2 and 3. A byte of 0b101
            // marks sensors 1 and 3 as true.
            diveLogHeader.O2Sensor1Status = Convert.ToBoolean(logData[offset + HEADER_O2_SENSOR_STATUS_OFFSET] & O2_SENSOR_1_MASK);
            diveLogHeader.O2Sensor2Status = Convert.ToBoolean(logData[offset + HEADER_O2_SENSOR_STATUS_OFFSET] & O2_SENSOR_2_MASK);
            diveLogHeader.O2Sensor3Status = Convert.ToBoolean(logData[offset + HEADER_O2_SENSOR_STATUS_OFFSET] & O2_SENSOR_3_MASK);

            // Setpoints are stored in hundredths, so 130 becomes 1.3.
            diveLogHeader.LowPPO2Setpoint = logData[offset + HEADER_LOW_PPO2_SET_POINT_OFFSET] / 100.0;
            diveLogHeader.HighPPO2Setpoint = logData[offset + HEADER_HIGH_PPO2_SET_POINT_OFFSET] / 100.0;
            diveLogHeader.FirmwareVersion = logData[offset + HEADER_FIRMWARE_VERSION_OFFSET];
            // FinalLog.SoftwareVersion is seeded from the firmware version. It survives only if no
            // final record is parsed after this record.
            diveLog.FinalLog.SoftwareVersion = (int)diveLogHeader.FirmwareVersion;

            // Gas mix percentages are single unscaled bytes. The helium values for gases beyond OC
            // gas 1 are in opening record 1.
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
        /// Decodes opening record 1: the remaining helium percentages, switch settings, sensor
        /// mode, surface pressure, computer serial number and dive auto-increment value.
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

            // The switch settings and depths are raw single bytes with no scaling.
            diveLog.DiveLogHeader.SwitchUpSetting = logData[offset + HEADER_SWITCH_UP_SETTING_OFFSET];
            diveLog.DiveLogHeader.SwitchUpDepth = logData[offset + HEADER_SWITCH_UP_DEPTH_OFFSET];
            diveLog.DiveLogHeader.SwitchDownSetting = logData[offset + HEADER_SWITCH_DOWN_SETTING_OFFSET];
            diveLog.DiveLogHeader.SwitchDownDepth = logData[offset + HEADER_SWITCH_DOWN_DEPTH_OFFSET];

            diveLog.DiveLogHeader.O2SensorMode = logData[offset + HEADER_O2_SENSOR_MODE_OFFSET];

            // Surface pressure is 16-bit big-endian and stored unscaled.
            diveLog.DiveLogHeader.SurfacePressure = Convert.ToInt32(
                logData[offset + HEADER_SURFACE_PRESSURE_1ST_BYTE_OFFSET] << 8 |
                logData[offset + HEADER_SURFACE_PRESSURE_2ND_BYTE_OFFSET]
            );

            // The int shifts put the first byte in bits 24 to 31. The cast to uint keeps those
            // bits when the first byte is 0x80 or more.
            diveLog.DiveLogHeader.ComputerSerialNumber =
                (uint)(
                    logData[offset + HEADER_SERIAL_NUMBER_1ST_BYTE_OFFSET] << 24 |
                    logData[offset + HEADER_SERIAL_NUMBER_2ND_BYTE_OFFSET] << 16 |
                    logData[offset + HEADER_SERIAL_NUMBER_3RD_BYTE_OFFSET] << 8 |
                    logData[offset + HEADER_SERIAL_NUMBER_4TH_BYTE_OFFSET]
                );

            // The auto-increment value comes from offsets 30 and 31, read as 16-bit big-endian.
            diveLog.DiveLogHeader.DiveAutoIncValue = Convert.ToInt32(
                logData[offset + DIVE_AUTO_INC_VALUE_1ST_BYTE_OFFSET] << 8 |
                logData[offset + DIVE_AUTO_INC_VALUE_2ND_BYTE_OFFSET]
            );

            return diveLog;
        }

        /// <summary>
        /// Decodes opening record 2: error flag and ack groups 0 and 1, followed by deco model and
        /// PPO2 settings. Each list is created anew, so a repeated record 2 replaces the lists
        /// rather than extending them.
        /// </summary>
        private DiveLog parseOpeningRecord2(byte[] logData, uint offset, DiveLog diveLog)
        {
            diveLog.DiveLogHeader.ErrorFlags0 = new List<bool>();
            // getErrorCodes is called once per byte, so ErrorFlags0 holds the first byte's results
            // followed by those of the next three bytes in order.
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

            // Product version, deco model and VPM-B conservatism are stored as raw bytes.
            diveLog.DiveLogHeader.ProductVersion = logData[offset + PRODUCT_VERSION_OFFSET];
            diveLog.DiveLogHeader.DecoModel = logData[offset + HEADER_DECO_MODEL];
            diveLog.DiveLogHeader.VpmbConservatism = logData[offset + HEADER_VPMB_CONSERVATISM];
            // Single-byte flags are true for any non-zero value.
            diveLog.DiveLogHeader.SolenoidDepthCompensation = logData[offset + HEADER_SOLENOID_DEPTH_COMPENSATION] != 0;
            // PPO2 limits are in hundredths, so 160 becomes 1.6.
            diveLog.DiveLogHeader.OcMinimumPPO2 = logData[offset + HEADER_OCSC_MINIMUM_PPO2] / 100.0;
            diveLog.DiveLogHeader.OcMaximumPPO2 = logData[offset + HEADER_OCSC_MAXIMUM_PPO2] / 100.0;
            diveLog.DiveLogHeader.OcDecoPPO2 = logData[offset + HEADER_OCSC_DECO_PPO2] / 100.0;
            diveLog.DiveLogHeader.CcMinimumPPO2 = logData[offset + HEADER_CC_MINIMUM_PPO2] / 100.0;
            diveLog.DiveLogHeader.CcMaximumPPO2 = logData[offset + HEADER_CC_MAXIMUM_PPO2] / 100.0;
            diveLog.DiveLogHeader.SensorDisplay = logData[offset + HEADER_SENSOR_DISPLAY];
            diveLog.DiveLogHeader.DecoViolatedDisplayed = logData[offset + HEADER_DECO_VIOLATED_MESSAGE] != 0;
            diveLog.DiveLogHeader.LastStopDepth = logData[offset + HEADER_LAST_STOP_DEPTH];
            // End dive delay is 16-bit big-endian and unscaled.
            diveLog.DiveLogHeader.EndDiveDelay = Convert.ToInt32(
                logData[offset + HEADER_END_DIVE_DELAY_1ST_BYTE_OFFSET] << 8 |
                logData[offset + HEADER_END_DIVE_DELAY_2ND_BYTE_OFFSET]
            );

            diveLog.DiveLogHeader.ClockFormat = logData[offset + HEADER_CLOCK_FORMAT];

            return diveLog;
        }

        /// <summary>
        /// Decodes opening record 3: display settings, salinity, sensor calibration, ADC offsets
        /// and CO2 and temperature monitor values, most of them as raw bytes or big-endian 16-bit
        /// values.
        /// </summary>
        private DiveLog parseOpeningRecord3(byte[] logData, uint offset, DiveLog diveLog)
        {
            diveLog.DiveLogHeader.TitleColor = logData[offset + HEADER_TITLE_COLOUR];
            diveLog.DiveLogHeader.ShowOCOnlyPPO2 = logData[offset + HEADER_SHOW_PPO2_IN_OC_MODE] != 0;
            diveLog.DiveLogHeader.Salinity = Convert.ToInt32(
                logData[offset + HEADER_SALINITY_1ST_BYTE_OFFSET] << 8 |
                logData[offset + HEADER_SALINITY_2ND_BYTE_OFFSET]
            );
            diveLog.DiveLogHeader.Gfs = logData[offset + HEADER_GFS_VALUE];
            // The calibration status byte carries one bit per sensor: bit 0 for sensor 1, bit 1
            // for sensor 2 and bit 2 for sensor 3.
            diveLog.DiveLogHeader.Sensor1Calibrated = Convert.ToBoolean(logData[offset + HEADER_CALIBRATION_STATUS] & 0b00000001);
            diveLog.DiveLogHeader.Sensor2Calibrated = Convert.ToBoolean(logData[offset + HEADER_CALIBRATION_STATUS] & 0b00000010);
            diveLog.DiveLogHeader.Sensor3Calibrated = Convert.ToBoolean(logData[offset + HEADER_CALIBRATION_STATUS] & 0b00000100);
            // Calibration values are 16-bit big-endian and kept unscaled.
            diveLog.DiveLogHeader.Sensor1CalibrationValue = Convert.ToInt32(
                logData[offset + HEADER_SENSOR_1_CALIBRATION_VALUE_1ST_BYTE_OFFSET] << 8 |
                logData[offset + HEADER_SENSOR_1_CALIBRATION_VALUE_2ND_BYTE_OFFSET]
            );

            diveLog.DiveLogHeader.Sensor2CalibrationValue = Convert.ToInt32(
                logData[offset + HEADER_SENSOR_2_CALIBRATION_VALUE_1ST_BYTE_OFFSET] << 8 |
                logData[offset + HEADER_SENSOR_2_CALIBRATION_VALUE_2ND_BYTE_OFFSET]
            );

            diveLog.DiveLogHeader.Sensor3CalibrationValue = Convert.ToInt32(
                logData[offset + HEADER_SENSOR_3_CALIBRATION_VALUE_1ST_BYTE_OFFSET] << 8 |
                logData[offset + HEADER_SENSOR_3_CALIBRATION_VALUE_2ND_BYTE_OFFSET]
            );

            // ADC offsets are single raw bytes at offsets 13, 14 and 15.
            diveLog.DiveLogHeader.Sensor1ADCOffset = logData[offset + HEADER_SENSOR_1_ADC_OFFSET];
            diveLog.DiveLogHeader.Sensor2ADCOffset = logData[offset + HEADER_SENSOR_2_ADC_OFFSET];
            diveLog.DiveLogHeader.Sensor3ADCOffset = logData[offset + HEADER_SENSOR_3_ADC_OFFSET];

            diveLog.DiveLogHeader.Co2TempEnabled = logData[offset + HEADER_RMS_TEMP_ENABLED];
            diveLog.DiveLogHeader.Co2TempWarmupFlags = logData[offset + HEADER_RMS_WARMUP_FLAGS];
            diveLog.DiveLogHeader.Co2TempReadyFlags = logData[offset + HEADER_RMS_READY_FLAGS];
            diveLog.DiveLogHeader.Co2TempScrubberState = logData[offset + HEADER_RMS_SCRUBBER_STATE];
            // The RCT and RST values are 16-bit big-endian minute counts kept as read, including
            // the minimum values and the dive minutes at which they occurred.
            diveLog.DiveLogHeader.Co2TempCurrentRct = Convert.ToInt32(
                logData[offset + HEADER_CURRENT_RCT_IN_MINUTES_1ST_BYTE_OFFSET] << 8 |
                logData[offset + HEADER_CURRENT_RCT_IN_MINUTES_2ND_BYTE_OFFSET]
            );

            diveLog.DiveLogHeader.Co2TempCurrentRst = Convert.ToInt32(
                logData[offset + HEADER_CURRENT_RST_IN_MINUTES_1ST_BYTE_OFFSET] << 8 |
                logData[offset + HEADER_CURRENT_RST_IN_MINUTES_2ND_BYTE_OFFSET]
            );

            diveLog.DiveLogHeader.Co2TempMinimumRct = Convert.ToInt32(
                logData[offset + HEADER_MINIMUM_RCT_IN_MINUTES_1ST_BYTE_OFFSET] << 8 |
                logData[offset + HEADER_MINIMUM_RCT_IN_MINUTES_2ND_BYTE_OFFSET]
            );

            diveLog.DiveLogHeader.Co2TempMinimumRctDiveMinutes = Convert.ToInt32(
                logData[offset + HEADER_DIVE_TIME_RCT_IN_MINUTES_1ST_BYTE_OFFSET] << 8 |
                logData[offset + HEADER_DIVE_TIME_RCT_IN_MINUTES_2ND_BYTE_OFFSET]
            );

            diveLog.DiveLogHeader.Co2TempMinimumRst = Convert.ToInt32(
                logData[offset + HEADER_MINIMUM_RST_IN_MINUTES_1ST_BYTE_OFFSET] << 8 |
                logData[offset + HEADER_MINIMUM_RST_IN_MINUTES_2ND_BYTE_OFFSET]
            );

            diveLog.DiveLogHeader.Co2TempMinimumRstDiveMinutes = Convert.ToInt32(
                logData[offset + HEADER_DIVE_TIME_RST_IN_MINUTES_1ST_BYTE_OFFSET] << 8 |
                logData[offset + HEADER_DIVE_TIME_RST_IN_MINUTES_2ND_BYTE_OFFSET]
            );

            return diveLog;
        }

        /// <summary>
        /// Decodes opening record 4: mode, CO2 and temperature settings, battery data, log version,
        /// error group 2, AI settings and OEM byte. It then derives DiveSampleUnitSystem from Mode
        /// and the unit system set by record 0.
        /// </summary>
        private DiveLog parseOpeningRecord4(byte[] logData, uint offset, DiveLog diveLog)
        {
            // Mode is read here and checked at the end of this method to choose the sample unit
            // system.
            diveLog.DiveLogHeader.Mode = logData[offset + HEADER_O2_DECOMPRESSION_MODE];
            diveLog.DiveLogHeader.Co2TempGender = logData[offset + HEADER_REVO_CO2_TEMP_GENDER];
            diveLog.DiveLogHeader.Co2TempWeight = Convert.ToInt32(
                logData[offset + HEADER_CO2_TEMP_WEIGHT_1ST_BYTE_OFFSET] << 8 |
                logData[offset + HEADER_CO2_TEMP_WEIGHT_2ND_BYTE_OFFSET]
            );

            // The voltage is 16-bit big-endian in hundredths and is rounded to two decimals. Bytes
            // 0x01, 0x72 give 370, which becomes 3.70.
            diveLog.DiveLogHeader.InternalBatteryVoltage_d100 =
                Assets.Scripts.Utility.UnitFormatter.Round2DecimalPlaces((
                    logData[offset + HEADER_BATTERY_VOLTAGE_1ST_BYTE_OFFSET] << 8 |
                    logData[offset + HEADER_BATTERY_VOLTAGE_2ND_BYTE_OFFSET]
                ) * 0.01f);

            diveLog.DiveLogHeader.BatteryGuageAvailable = logData[offset + HEADER_BATTERY_GUAGE_AVAILABLE] != 0;
            diveLog.DiveLogHeader.BatteryPercentage = logData[offset + HEADER_BATTERY_PERCENTAGE];
            diveLog.DiveLogHeader.BatteryType = logData[offset + HEADER_BATTERY_TYPE];
            diveLog.DiveLogHeader.BatterySetting = logData[offset + HEADER_BATTERY_TYPE_SETTING];

            diveLog.DiveLogHeader.BatteryWarningLevel = Convert.ToInt32(
                logData[offset + HEADER_BATTERY_WARNING_LEVEL_1ST_BYTE_OFFSET] << 8 |
                logData[offset + HEADER_BATTERY_WARNING_LEVEL_2ND_BYTE_OFFSET]
            );

            diveLog.DiveLogHeader.BatteryCriticalLevel = Convert.ToInt32(
               logData[offset + HEADER_BATTERY_CRITICAL_LEVEL_1ST_BYTE_OFFSET] << 8 |
               logData[offset + HEADER_BATTERY_CRITICAL_LEVEL_2ND_BYTE_OFFSET]
            );

            diveLog.DiveLogHeader.HSI_Trim_Location = logData[offset + HEADER_HSI_TRIM_LOCATION_SETTING];
            // The log version is also copied into FinalLog. A final record parsed later replaces
            // it with its own value.
            diveLog.DiveLogHeader.LogVersion = logData[offset + HEADER_LOG_VERSION];
            diveLog.FinalLog.LogVersion = diveLog.DiveLogHeader.LogVersion;

            diveLog.DiveLogHeader.GasState = Convert.ToInt32(
                logData[offset + HEADER_GAS_STATE_1ST_BYTE_OFFSET] << 8 |
                logData[offset + HEADER_GAS_STATE_2ND_BYTE_OFFSET]
            );

            diveLog.DiveLogHeader.TempUnitSystem = logData[offset + HEADER_CURRENT_TEMPERATURE_UNITS];

            // Error group 2 is built the same way as groups 0 and 1: a fresh list filled from four
            // consecutive bytes.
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
            // Dive samples read this value when they are reached, so samples that come before
            // record 4 use whatever AI_Mode the header already had.
            diveLog.DiveLogHeader.AI_Mode = logData[offset + HEADER_AI_MODE];
            diveLog.DiveLogHeader.GTR_Mode = logData[offset + HEADER_GTR_MODE];
            diveLog.DiveLogHeader.AI_Unit = logData[offset + HEADER_AI_UNIT];
            // The OEM value comes from the last byte of the record.
            diveLog.DiveLogHeader.Oem = logData[offset + HEADER_OEM];
            // A Mode of 7 forces the sample unit system to 2. Any other mode copies
            // DepthUnitSystem, which holds the value from opening record 0 only if that record
            // came first.
            diveLog.DiveLogHeader.DiveSampleUnitSystem = diveLog.DiveLogHeader.Mode == 7
                ? 2
                : diveLog.DiveLogHeader.DepthUnitSystem;
            return diveLog;
        }

        /// <summary>
        /// Decodes opening record 5: two tank descriptions, the sample interval, time zone,
        /// daylight saving and language. The sample interval must be set before any sample is
        /// timed.
        /// </summary>
        private DiveLog parseOpeningRecord5(byte[] logData, uint offset, DiveLog diveLog)
        {
            // Three bytes formatted as unpadded hex: 0x01, 0x0A, 0xFF give "1AFF".
            diveLog.DiveLogHeader.AI_T1_SerialNumber =
                logData[offset + HEADER_AI_T1_SERIAL_NUMBER_1ST_BYTE_OFFSET].ToString(HEXADECIMAL_FORMAT) +
                logData[offset + HEADER_AI_T1_SERIAL_NUMBER_2ND_BYTE_OFFSET].ToString(HEXADECIMAL_FORMAT) +
                logData[offset + HEADER_AI_T1_SERIAL_NUMBER_3RD_BYTE_OFFSET].ToString(HEXADECIMAL_FORMAT);
            // Tank size, maximum pressure and reserve pressure are 16-bit big-endian values stored
            // unscaled.
            diveLog.DiveLogHeader.AI_T1_TankSize = Convert.ToInt32(
                logData[offset + HEADER_AI_T1_TANK_SIZE_1ST_BYTE_OFFSET] << 8 |
                logData[offset + HEADER_AI_T1_TANK_SIZE_2ND_BYTE_OFFSET]);
            diveLog.DiveLogHeader.AI_T1_MaxPressure = Convert.ToInt32(
                logData[offset + HEADER_AI_T1_MAX_PRESSURE_1ST_BYTE_OFFSET] << 8 |
                logData[offset + HEADER_AI_T1_MAX_PRESSURE_2ND_BYTE_OFFSET]);
            diveLog.DiveLogHeader.AI_T1_ReservePressure = Convert.ToInt32(
                logData[offset + HEADER_AI_T1_RESERVE_PRESSURE_1ST_BYTE_OFFSET] << 8 |
                logData[offset + HEADER_AI_T1_RESERVE_PRESSURE_2ND_BYTE_OFFSET]);
            diveLog.DiveLogHeader.AI_T2_SerialNumber =
                logData[offset + HEADER_AI_T2_SERIAL_NUMBER_1ST_BYTE_OFFSET].ToString(HEXADECIMAL_FORMAT) +
                logData[offset + HEADER_AI_T2_SERIAL_NUMBER_2ND_BYTE_OFFSET].ToString(HEXADECIMAL_FORMAT) +
                logData[offset + HEADER_AI_T2_SERIAL_NUMBER_3RD_BYTE_OFFSET].ToString(HEXADECIMAL_FORMAT);
            diveLog.DiveLogHeader.AI_T2_TankSize = Convert.ToInt32(
                logData[offset + HEADER_AI_T2_TANK_SIZE_1ST_BYTE_OFFSET] << 8 |
                logData[offset + HEADER_AI_T2_TANK_SIZE_2ND_BYTE_OFFSET]);
            diveLog.DiveLogHeader.AI_T2_MaxPressure = Convert.ToInt32(
                logData[offset + HEADER_AI_T2_MAX_PRESSURE_1ST_BYTE_OFFSET] << 8 |
                logData[offset + HEADER_AI_T2_MAX_PRESSURE_2ND_BYTE_OFFSET]);
            diveLog.DiveLogHeader.AI_T2_ReservePressure = Convert.ToInt32(
                logData[offset + HEADER_AI_T2_RESERVE_PRESSURE_1ST_BYTE_OFFSET] << 8 |
                logData[offset + HEADER_AI_T2_RESERVE_PRESSURE_2ND_BYTE_OFFSET]);

            // Sample interval in milliseconds. GetDiveLogs multiplies it by the sample index for
            // dive samples and passes it as the step between freedive sub-samples.
            diveLog.DiveLogHeader.SampleRateMs = Convert.ToInt32(
                logData[offset + SAMPLE_RATE_OFFSET_1ST_BYTE] << 8 |
                logData[offset + SAMPLE_RATE_OFFSET_2ND_BYTE]);

            // The shifts happen in int, so the top byte lands in the sign bit. Bytes 0xFF, 0xFF,
            // 0xFF, 0xC4 give -60 minutes.
            diveLog.DiveLogHeader.TimeZoneOffsetInMinutes = (logData[offset + TIME_ZONE_OFFSET_BYTE_1] << 24 |
                                                             logData[offset + TIME_ZONE_OFFSET_BYTE_2] << 16 |
                                                             logData[offset + TIME_ZONE_OFFSET_BYTE_3] << 8 |
                                                             logData[offset + TIME_ZONE_OFFSET_BYTE_4]);
            // Daylight saving is true for any non-zero byte.
            diveLog.DiveLogHeader.DayLightSavings = logData[offset + DAYLIGHT_SAVINGS] > 0;

            diveLog.DiveLogHeader.Language = logData[offset + HEADER_LANGUAGE];

            return diveLog;
        }

        /// <summary>
        /// Decodes opening record 6: stack times, OC recreational submode, total on time and the
        /// depth, time and low NDL alert settings.
        /// </summary>
        private DiveLog parseOpeningRecord6(byte[] logData, uint offset, DiveLog diveLog)
        {
            diveLog.DiveLogHeader.TotalStackTimeInSeconds = Convert.ToInt32(
                logData[offset + TOTAL_STACK_TIME_IN_SECONDS_OFFSET_BYTE_1] << 8 |
                logData[offset + TOTAL_STACK_TIME_IN_SECONDS_OFFSET_BYTE_2]);
            diveLog.DiveLogHeader.RemainingStackTimeInSeconds = Convert.ToInt32(
                logData[offset + REMAINING_STACK_TIME_IN_SECONDS_OFFSET_BYTE_1] << 8 |
                logData[offset + REMAINING_STACK_TIME_IN_SECONDS_OFFSET_BYTE_2]);

            diveLog.DiveLogHeader.OCRecSubMode = Convert.ToInt32(logData[offset + OC_REC_SUBMODE_OFFSET]);

            // Total on time spans four bytes assembled in int. A first byte of 0x80 or more
            // therefore produces a negative result.
            diveLog.DiveLogHeader.TotalOnTimeInSeconds = Convert.ToInt32(
                logData[offset + TOTAL_ON_TIME_OFFSET_BYTE_1] << 24 |
                logData[offset + TOTAL_ON_TIME_OFFSET_BYTE_2] << 16 |
                logData[offset + TOTAL_ON_TIME_OFFSET_BYTE_3] << 8 |
                logData[offset + TOTAL_ON_TIME_OFFSET_BYTE_4]);

            diveLog.DiveLogHeader.DepthAlertEnabled = Convert.ToInt32(logData[offset + DEPTH_ALERT_ENABLED_OFFSET]);
            // The depth alert value is 16-bit in tenths, so 0x01, 0x2C (300) becomes 30.0.
            diveLog.DiveLogHeader.DepthAlertValue =
                Convert.ToInt32(
                    logData[offset + DEPTH_ALERT_VALUE_OFFSET_BYTE_1] << 8 |
                    logData[offset + DEPTH_ALERT_VALUE_OFFSET_BYTE_2]) *
                0.1f;

            // The alert enabled values are stored as their raw byte values, not converted to bool.
            diveLog.DiveLogHeader.TimeAlertEnabled = Convert.ToInt32(logData[offset + TIME_ALERT_ENABLED_OFFSET]);
            diveLog.DiveLogHeader.TimeAlertValueInMinutes = Convert.ToInt32(
                logData[offset + TIME_ALERT_VALUE_IN_MINUTES_OFFSET_BYTE_1] << 8 |
                logData[offset + TIME_ALERT_VALUE_IN_MINUTES_OFFSET_BYTE_2]);
            diveLog.DiveLogHeader.LowNdlAlertEnabled = Convert.ToInt32(logData[offset + LOW_NDL_ENABLED_OFFSET]);
            diveLog.DiveLogHeader.LowNdlAlertValueInMinutes = Convert.ToInt32(
                logData[offset + LOW_NDL_VALUE_IN_MINUTES_OFFSET_BYTE_1] << 8 |
                logData[offset + LOW_NDL_VALUE_IN_MINUTES_OFFSET_BYTE_2]);

            return diveLog;
        }

        /// <summary>
        /// Turns one 32-byte dive sample into a DiveLogRecord. Depth, PPO2 and voltage are scaled,
        /// the byte 12 bit field is unpacked, and byte 10 is interpreted using the next stop depth.
        /// The AI bytes are interpreted according to headerAiMode. The time comes from the caller
        /// and is not read from the record.
        /// </summary>
        private DiveLogRecord parseDiveSample(byte[] logData, uint offset, int time, int headerAiMode)
        {
            DiveLogRecord logRecord = new DiveLogRecord();

            // The time comes from GetDiveLogs: sample index times the header sample interval.
            logRecord.Time = time;
            logRecord.DiveSampleIdentifier = (int)DIVE_SAMPLE_IDENTIFIER_OFFSET;

            // Depth is in tenths, so 0x01, 0xF4 (500) becomes 50.0.
            logRecord.Depth =
                Convert.ToInt32(
                    logData[offset + DEPTH_1ST_BYTE_OFFSET] << 8 |
                    logData[offset + DEPTH_2ND_BYTE_OFFSET]) *
                0.1f;

            // Stored unscaled. It is checked below to decide what byte 10 means.
            logRecord.NextStopDepth = Convert.ToInt32(
                logData[offset + NEXTSTOPDEPTH_1ST_BYTE_OFFSET] << 8 |
                logData[offset + NEXTSTOPDEPTH_2ND_BYTE_OFFSET]);

            logRecord.TimeToSurface = Convert.ToInt32(
                logData[offset + TIMETOSURFACE_1ST_BYTE_OFFSET] << 8 |
                logData[offset + TIMETOSURFACE_2ND_BYTE_OFFSET]);
            // Average PPO2 is in hundredths, so 98 becomes 0.98.
            logRecord.AveragePPO2 = logData[offset + AVERAGEPPO2_OFFSET] * 0.01f;
            logRecord.CurrentGasO2Percent = logData[offset + CURRENTGASO2PERCENT_OFFSET];

            logRecord.CurrentGasHePercent = logData[offset + CURRENTGASHEPERCENT_OFFSET];
            // Worked decode of a byte 12 value of 0xD5 (1101 0101): bit 0 set gives
            // GasSwitchNeeded true, bit 1 clear gives ExternalPPO2 0, and bit 2 set gives
            // SetPointType 1. Bit 3 clear gives CircuitSwitchType 0, bit 4 set gives CircuitMode
            // 1, and bits 6 and 7 set give a SolenoidFiredCount of 3.
            logRecord.GasSwitchNeeded = Convert.ToBoolean(logData[offset + GAS_OFFSET] & GASSWITCH_MASK);

            logRecord.ExternalPPO2 =
                (int)((logData[offset + GAS_OFFSET] >> 1) & EXTERNALPPO2_MASK);

            logRecord.SetPointType =
                (int)((logData[offset + GAS_OFFSET] >> 2) & SETPOINTTYPE_MASK);

            // The two-bit mask after a shift of 6 limits the count to the range 0 to 3.
            logRecord.SolenoidFiredCount =
                (int)((logData[offset + GAS_OFFSET] >> 6) & SOLENOIDFIREDCOUNT_MASK);

            // Water temperature is copied as the raw byte, with no unit conversion, unlike the
            // freedive parser.
            logRecord.WaterTemperature = logData[offset + WATERTEMPERATURE_OFFSET];
            logRecord.CircuitSwitchType = Convert.ToInt32((logData[offset + GAS_OFFSET] >> 3) & CIRCUIT_MASK);

            logRecord.CircuitSwitchType =
                (int)((logData[offset + GAS_OFFSET] >> 3) & CIRCUIT_MASK);
            // Circuit mode is bit 4, using the same single-bit mask as the circuit switch type at
            // bit 3.
            logRecord.CircuitMode =
                (int)((logData[offset + GAS_OFFSET] >> 4) & CIRCUIT_MASK);

            // Sensor millivolts come from offsets 13, 15 and 16 as unscaled bytes.
            logRecord.Sensor1Millivolts = logData[offset + SENSOR1MILLIVOLTS_OFFSET];
            logRecord.Sensor2Millivolts = logData[offset + SENSOR2MILLIVOLTS_OFFSET];
            logRecord.Sensor3Millivolts = logData[offset + SENSOR3MILLIVOLTS_OFFSET];

            // With NextStopDepth 0 and byte 10 = 45, CurrentNoDecoLimit is 45 and NextStopTime is
            // left unset. With any non-zero stop depth the same 45 goes to NextStopTime instead.
            if (logRecord.NextStopDepth == 0) // No DECO
            {
                logRecord.CurrentNoDecoLimit = logData[offset + CURRENTNODECOLIMIT_OFFSET];
            }
            else // In DECO
            {
                logRecord.NextStopTime = logData[offset + CURRENTNODECOLIMIT_OFFSET];
            }

            // The battery percentage is the raw byte at offset 11.
            logRecord.BatteryPercentRemaining = Convert.ToInt32(logData[offset + BATTERY_PERCENT_REMAINING_OFFSET]);

            // The AI mode passed from the header selects between two readings of bytes 20 to 31.
            // Each branch sets only its own fields, so the other branch's fields keep their
            // defaults.
            if (headerAiMode == 4)
            {
                // In AI mode 4, bytes 20 and 21 are read as a plain 16-bit pressure, with no
                // nibble split and no scaling.
                logRecord.HpDilPressure = Convert.ToInt32(
                    logData[offset + WAI_SENSOR_1_1ST_BYTE_OFFSET] << 8 |
                    logData[offset + WAI_SENSOR_1_2ND_BYTE_OFFSET]);

                logRecord.HpO2Pressure = Convert.ToInt32(
                    logData[offset + WAI_SENSOR_0_1ST_BYTE_OFFSET] << 8 |
                    logData[offset + WAI_SENSOR_0_2ND_BYTE_OFFSET]);
            }
            else
            {
                // The gas time byte is stored both as the raw value and as the object returned by
                // DiveLogUtil.ParseGasTimeMessage.
                int gasTimeData = Convert.ToInt32(logData[offset + WAI_GAS_TIME_REMAIN_SENSOR_OFFSET]);
                logRecord.gasTimeData = DiveLogUtil.ParseGasTimeMessage(gasTimeData);
                logRecord.WAISensorGasTimeRemaining = gasTimeData;

                // For a word of 0x30FA, the battery value is 0x30FA & 0xF000 = 0x3000 (12288, not
                // shifted down) and the pressure is 0x0FA = 250, doubled to 500.
                int sensor0Data = Convert.ToInt32(
                    logData[offset + WAI_SENSOR_0_1ST_BYTE_OFFSET] << 8 |
                    logData[offset + WAI_SENSOR_0_2ND_BYTE_OFFSET]);
                logRecord.sensor0_data = DiveLogUtil.ParseTankMessage(sensor0Data);
                logRecord.WAISensor0Battery = sensor0Data & 0xF000;
                logRecord.WAISensor0Pressure = (sensor0Data & 0x0FFF) * 2;

                // Sensor 1 is split the same way as sensor 0, but from bytes 20 and 21.
                int sensor1Data = Convert.ToInt32(
                    logData[offset + WAI_SENSOR_1_1ST_BYTE_OFFSET] << 8 |
                    logData[offset + WAI_SENSOR_1_2ND_BYTE_OFFSET]);
                logRecord.sensor1_data = DiveLogUtil.ParseTankMessage(sensor1Data);
                logRecord.WAISensor1Battery = sensor1Data & 0xF000;
                logRecord.WAISensor1Pressure = (sensor1Data & 0x0FFF) * 2;

                // The SAC word is in hundredths: 0x05, 0xDC (1500) becomes 15.0. The raw word is
                // also passed to DiveLogUtil.ParseSacMessage.
                int sacData = Convert.ToInt32(
                    logData[offset + RESPIRATORY_MINUTE_VOLUME_1ST_BYTE_OFFSET] << 8 |
                    logData[offset + RESPIRATORY_MINUTE_VOLUME_2ND_BYTE_OFFSET]);
                logRecord.sac_data = DiveLogUtil.ParseSacMessage(sacData);
                logRecord.SAC = sacData * 0.01f;
            }

            // The setpoint is kept as the raw byte, unlike AveragePPO2, which is scaled by 0.01.
            logRecord.CurrentPPO2SetPoint = logData[offset + CURRENTPPO2SETPOINT_OFFSET];

            // CNS, deco ceiling and GF99 are single unscaled bytes at offsets 23, 24 and 25.
            logRecord.CentralNervousSystemPercentage = logData[offset + CENTRALNERVOUSSYSTEMPERCENTAGE_OFFSET];
            logRecord.DecoCeiling = logData[offset + DECOCEILING_OFFSET];
            logRecord.Gf99 = logData[offset + GF99_OFFSET];
            // AtPlusFive is 16-bit big-endian from offsets 26 and 27.
            logRecord.AtPlusFive = Convert.ToInt32(
                logData[offset + ATPLUSFIVE_1ST_BYTE_OFFSET] << 8 |
                logData[offset + ATPLUSFIVE_2ND_BYTE_OFFSET]);

            // The two bytes combine as an int and are divided by 100.0f, so 0x01, 0x72 (370) gives
            // 3.7 with no integer truncation.
            logRecord.BatteryVoltage =
                (logData[offset + BATTERYVOLTAGE_OFFSET_MSB] << 8 |
                 logData[offset + BATTERYVOLTAGE_OFFSET_LSB]) / 100.0f;

            return logRecord;
        }
        /// <summary>
        /// Unpacks one 32-byte freedive record into up to four records, each built from an 8-byte
        /// sub-sample that starts with the 0x02 marker. Sub-sample i is timed at startingTime + i *
        /// sampleRate. The last argument picks the unit the temperature is converted to.
        /// </summary>
        private IEnumerable<DiveLogRecord> parseFreeDiveSample(
            byte[] logData,
            uint startingOffset,
            int startingTime,
            int sampleRate,
            int headingTemperatureUnit)
        {
            List<DiveLogRecord> logRecords = new List<DiveLogRecord>();
            // Each freedive record is eight bytes wide
            uint freediveRecordWidth = 8;
            // The offset starts at the record's own type byte, which GetDiveLogs has already
            // matched as 0x02, so the first sub-sample always passes the marker check.
            uint offset = startingOffset;
            // 32 / 8 gives at most four sub-samples per record.
            for (int iRecord = 0;
                iRecord < (PNF_RECORD_SIZE / freediveRecordWidth);
                iRecord++)
            {
                // If any byte is not a freedive flag, break
                if (logData[offset] != LOG_RECORD_TYPE_FREEDIVE_SAMPLE)
                {
                    // Decoding stops at the first sub-sample without the marker. A later
                    // sub-sample that does have it is not read.
                    break;
                }

                DiveLogRecord logRecord = new DiveLogRecord();

                // With startingTime 10000 and sampleRate 2000, sub-samples 0, 1 and 2 get times
                // 10000, 12000 and 14000.
                logRecord.Time = startingTime + iRecord * sampleRate;
                // Freedive depth is the raw 16-bit big-endian value, without the 0.1 scaling
                // applied to dive sample depth.
                logRecord.Depth =
                    Convert.ToInt32(
                        logData[offset + 1] << 8 |
                        logData[offset + 2]);
                // The temperature is read in tenths of a degree Celsius and converted to the unit
                // derived from the header's unit system. The int cast then truncates toward zero,
                // so a converted 21.5 becomes 21.
                int temperature = (int)Assets.Scripts.Utility.UnitConverter.ConvertTemperature(
                    Convert.ToInt32(logData[offset + 3] << 8 | logData[offset + 4]) / 10f,
                    Settings.TemperatureUnits.Celcius,
                    Settings.ToTemperatureUnits((Settings.LengthUnits)headingTemperatureUnit));
                logRecord.WaterTemperature = temperature;
                // The cast to short makes the rate signed before it is divided by 10: 0xFF, 0xF6
                // is -10, which becomes -1.0.
                logRecord.AscentRate = (short)(logData[offset + 5] << 8 | logData[offset + 6]) / 10f;
                // Battery voltage is one byte in tenths, so 38 becomes 3.8.
                logRecord.BatteryVoltage = logData[offset + 7] / 10f;

                logRecords.Add(logRecord);
                // The offset moves to the next 8-byte sub-sample within the same 32-byte record.
                offset += freediveRecordWidth;
            }

            return logRecords;
        }

        /// <summary>
        /// Decodes closing record 0 into the footer: maximum depth, dive time, battery, CNS, end
        /// timestamp, sensor status, setpoints and gas mixes.
        /// </summary>
        private DiveLog parseClosingRecord0(byte[] logData, uint offset, DiveLog diveLog)
        {
            // The footer dive number is set to 0 rather than decoded. The header dive number is
            // the one that applyMetaData overwrites.
            diveLog.DiveLogFooter.DiveNumber = 0;
            // Maximum depth is in tenths, so 0x01, 0xF4 becomes 50.0.
            diveLog.DiveLogFooter.MaxDiveDepth = Convert.ToInt32(
                logData[offset + FOOTER_MAX_DIVE_DEPTH_1ST_BYTE] << 8 |
                logData[offset + FOOTER_MAX_DIVE_DEPTH_2ND_BYTE]) *
                0.1f;

            // Bytes 0x00, 0x0E, 0x10 give 0x000E10 = 3600 seconds. A first byte of 0xF0 would be
            // masked to 0, so only its low nibble counts.
            diveLog.DiveLogFooter.DiveTimeInSeconds =
                Convert.ToInt32((logData[offset + FOOTER_DIVE_TIME_OFFSET_1ST_BYTE] & 0x0000F) << 16 |
                (logData[offset + FOOTER_DIVE_TIME_OFFSET_2ND_BYTE] & 0x000FF) << 8 |
                logData[offset + FOOTER_DIVE_TIME_OFFSET_3RD_BYTE] & 0x000FF);


            // The internal battery voltage is one byte in tenths, as in opening record 0.
            diveLog.DiveLogFooter.InternalBatteryVoltage = logData[offset + FOOTER_INTERNAL_BATTERY_VOLTAGE_OFFSET] * 0.1f;

            diveLog.DiveLogFooter.CnsPercent = Convert.ToInt32(
                logData[offset + FOOTER_CNS_PERCENT_OFFSET_1ST_BYTE] << 8 |
                logData[offset + FOOTER_CNS_PERCENT_OFFSET_2ND_BYTE]
            );

            // The end timestamp is assembled with uint casts like the header's. It is read
            // together with the header timestamp in applyMetaData.
            diveLog.DiveLogFooter.Timestamp =
                ((uint)logData[offset + FOOTER_TIME_STAMP_OFFSET_1ST_BYTE] << 24) |
                ((uint)logData[offset + FOOTER_TIME_STAMP_OFFSET_2ND_BYTE] << 16) |
                ((uint)logData[offset + FOOTER_TIME_STAMP_OFFSET_3RD_BYTE] << 8) |
                logData[offset + FOOTER_TIME_STAMP_OFFSET_4TH_BYTE];

            // Sensor status uses the same three bit masks as opening record 0.
            diveLog.DiveLogFooter.O2Sensor1Status =
                Convert.ToBoolean(logData[offset + FOOTER_O2_SENSOR_STATUS_OFFSET] & O2_SENSOR_1_MASK);
            diveLog.DiveLogFooter.O2Sensor2Status =
                Convert.ToBoolean(logData[offset + FOOTER_O2_SENSOR_STATUS_OFFSET] & O2_SENSOR_2_MASK);
            diveLog.DiveLogFooter.O2Sensor3Status =
                Convert.ToBoolean(logData[offset + FOOTER_O2_SENSOR_STATUS_OFFSET] & O2_SENSOR_3_MASK);

            // Setpoints are in hundredths, as in the header.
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
        /// Decodes closing record 1: the remaining helium percentages, switch settings, sensor
        /// mode, gradient factors, surface pressure and the four signed descent and ascent rates.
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
            // Surface pressure is 16-bit big-endian, as in the header.
            diveLog.DiveLogFooter.SurfacePressure = Convert.ToInt32(
                logData[offset + FOOTER_SURFACE_PRESSURE_1ST_BYTE_OFFSET] << 8 |
                logData[offset + FOOTER_SURFACE_PRESSURE_2ND_BYTE_OFFSET]
            );

            // The short cast makes each rate signed: bytes 0xFF, 0x38 give -200 rather than 65336.
            diveLog.DiveLogFooter.MaxDescentMbarPerMinute = (short)(logData[offset + FOOTER_MAX_DESCENT_RATE_BYTE_1] << 8 |
                logData[offset + FOOTER_MAX_DESCENT_RATE_BYTE_2]);

            diveLog.DiveLogFooter.AverageDescentMbarPerMinute = (short)(logData[offset + FOOTER_AVG_DESCENT_RATE_BYTE_1] << 8 |
                logData[offset + FOOTER_AVG_DESCENT_RATE_BYTE_2]);

            diveLog.DiveLogFooter.MaxAscentMbarPerMinute = (short)(logData[offset + FOOTER_MAX_ASCENT_RATE_BYTE_1] << 8 |
                logData[offset + FOOTER_MAX_ASCENT_RATE_BYTE_2]);

            diveLog.DiveLogFooter.AverageAscentMbarPerMinute = (short)(logData[offset + FOOTER_AVG_ASCENT_RATE_BYTE_1] << 8 |
                logData[offset + FOOTER_AVG_ASCENT_RATE_BYTE_2]);

            return diveLog;
        }

        /// <summary>
        /// Decodes closing record 2: error flag and ack groups 0 and 1, then deco and PPO2
        /// settings. Each list is replaced on every call, matching opening record 2.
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
            // End dive delay is 16-bit big-endian.
            diveLog.DiveLogFooter.EndDiveDelay = Convert.ToInt32(
                logData[offset + FOOTER_END_DIVE_DELAY_1ST_BYTE_OFFSET] << 8 |
                logData[offset + FOOTER_END_DIVE_DELAY_2ND_BYTE_OFFSET]
            );

            diveLog.DiveLogFooter.ClockFormat = logData[offset + FOOTER_CLOCK_FORMAT];

            return diveLog;
        }

        /// <summary>
        /// Decodes closing record 3 into the footer with the same field rules as opening record 3.
        /// </summary>
        private DiveLog parseClosingRecord3(byte[] logData, uint offset, DiveLog diveLog)
        {
            diveLog.DiveLogFooter.TitleColor = logData[offset + FOOTER_TITLE_COLOUR];
            diveLog.DiveLogFooter.ShowOCOnlyPPO2 = logData[offset + FOOTER_SHOW_PPO2_IN_OC_MODE] != 0;
            diveLog.DiveLogFooter.Salinity = Convert.ToInt32(
                logData[offset + FOOTER_SALINITY_1ST_BYTE_OFFSET] << 8 |
                logData[offset + FOOTER_SALINITY_2ND_BYTE_OFFSET]
            );
            diveLog.DiveLogFooter.Gfs = logData[offset + FOOTER_GFS_VALUE];
            // Bits 0 to 2 of the calibration status byte mark sensors 1 to 3.
            diveLog.DiveLogFooter.Sensor1Calibrated = Convert.ToBoolean(logData[offset + FOOTER_CALIBRATION_STATUS] & 0b00000001);
            diveLog.DiveLogFooter.Sensor2Calibrated = Convert.ToBoolean(logData[offset + FOOTER_CALIBRATION_STATUS] & 0b00000010);
            diveLog.DiveLogFooter.Sensor3Calibrated = Convert.ToBoolean(logData[offset + FOOTER_CALIBRATION_STATUS] & 0b00000100);
            diveLog.DiveLogFooter.Sensor1CalibrationValue = Convert.ToInt32(
                logData[offset + FOOTER_SENSOR_1_CALIBRATION_VALUE_1ST_BYTE_OFFSET] << 8 |
                logData[offset + FOOTER_SENSOR_1_CALIBRATION_VALUE_2ND_BYTE_OFFSET]
            );

            diveLog.DiveLogFooter.Sensor2CalibrationValue = Convert.ToInt32(
                logData[offset + FOOTER_SENSOR_2_CALIBRATION_VALUE_1ST_BYTE_OFFSET] << 8 |
                logData[offset + FOOTER_SENSOR_2_CALIBRATION_VALUE_2ND_BYTE_OFFSET]
            );

            diveLog.DiveLogFooter.Sensor3CalibrationValue = Convert.ToInt32(
                logData[offset + FOOTER_SENSOR_3_CALIBRATION_VALUE_1ST_BYTE_OFFSET] << 8 |
                logData[offset + FOOTER_SENSOR_3_CALIBRATION_VALUE_2ND_BYTE_OFFSET]
            );

            diveLog.DiveLogFooter.Sensor1ADCOffset = logData[offset + FOOTER_SENSOR_1_ADC_OFFSET];
            diveLog.DiveLogFooter.Sensor2ADCOffset = logData[offset + FOOTER_SENSOR_2_ADC_OFFSET];
            diveLog.DiveLogFooter.Sensor3ADCOffset = logData[offset + FOOTER_SENSOR_3_ADC_OFFSET];

            diveLog.DiveLogFooter.Co2TempEnabled = logData[offset + FOOTER_RMS_TEMP_ENABLED];
            diveLog.DiveLogFooter.Co2TempWarmupFlags = logData[offset + FOOTER_RMS_WARMUP_FLAGS];
            diveLog.DiveLogFooter.Co2TempReadyFlags = logData[offset + FOOTER_RMS_READY_FLAGS];
            diveLog.DiveLogFooter.Co2TempScrubberState = logData[offset + FOOTER_RMS_SCRUBBER_STATE];
            // The RCT and RST values are 16-bit big-endian minute counts.
            diveLog.DiveLogFooter.Co2TempCurrentRct = Convert.ToInt32(
                logData[offset + FOOTER_CURRENT_RCT_IN_MINUTES_1ST_BYTE_OFFSET] << 8 |
                logData[offset + FOOTER_CURRENT_RCT_IN_MINUTES_2ND_BYTE_OFFSET]
            );

            diveLog.DiveLogFooter.Co2TempCurrentRst = Convert.ToInt32(
                logData[offset + FOOTER_CURRENT_RST_IN_MINUTES_1ST_BYTE_OFFSET] << 8 |
                logData[offset + FOOTER_CURRENT_RST_IN_MINUTES_2ND_BYTE_OFFSET]
            );

            diveLog.DiveLogFooter.Co2TempMinimumRct = Convert.ToInt32(
                logData[offset + FOOTER_MINIMUM_RCT_IN_MINUTES_1ST_BYTE_OFFSET] << 8 |
                logData[offset + FOOTER_MINIMUM_RCT_IN_MINUTES_2ND_BYTE_OFFSET]
            );

            diveLog.DiveLogFooter.Co2TempMinimumRctDiveMinutes = Convert.ToInt32(
                logData[offset + FOOTER_DIVE_TIME_RCT_IN_MINUTES_1ST_BYTE_OFFSET] << 8 |
                logData[offset + FOOTER_DIVE_TIME_RCT_IN_MINUTES_2ND_BYTE_OFFSET]
            );

            diveLog.DiveLogFooter.Co2TempMinimumRst = Convert.ToInt32(
                logData[offset + FOOTER_MINIMUM_RST_IN_MINUTES_1ST_BYTE_OFFSET] << 8 |
                logData[offset + FOOTER_MINIMUM_RST_IN_MINUTES_2ND_BYTE_OFFSET]
            );

            diveLog.DiveLogFooter.Co2TempMinimumRstDiveMinutes = Convert.ToInt32(
                logData[offset + FOOTER_DIVE_TIME_RST_IN_MINUTES_1ST_BYTE_OFFSET] << 8 |
                logData[offset + FOOTER_DIVE_TIME_RST_IN_MINUTES_2ND_BYTE_OFFSET]
            );

            return diveLog;
        }

        /// <summary>
        /// Decodes closing record 4 into the footer with the same layout as opening record 4, but
        /// without deriving a sample unit system.
        /// </summary>
        private DiveLog parseClosingRecord4(byte[] logData, uint offset, DiveLog diveLog)
        {
            diveLog.DiveLogFooter.Mode = logData[offset + FOOTER_O2_DECOMPRESSION_MODE];
            diveLog.DiveLogFooter.Co2TempGender = logData[offset + FOOTER_REVO_CO2_TEMP_GENDER];
            diveLog.DiveLogFooter.Co2TempWeight = Convert.ToInt32(
                logData[offset + FOOTER_CO2_TEMP_WEIGHT_1ST_BYTE_OFFSET] << 8 |
                logData[offset + FOOTER_CO2_TEMP_WEIGHT_2ND_BYTE_OFFSET]
            );

            // Battery voltage is in hundredths and rounded to two decimals, as in the header.
            diveLog.DiveLogFooter.InternalBatteryVoltage_d100 =
                Assets.Scripts.Utility.UnitFormatter.Round2DecimalPlaces((
                    logData[offset + FOOTER_BATTERY_VOLTAGE_1ST_BYTE_OFFSET] << 8 |
                    logData[offset + FOOTER_BATTERY_VOLTAGE_2ND_BYTE_OFFSET]
                ) * 0.01f);

            diveLog.DiveLogFooter.BatteryGuageAvailable = logData[offset + FOOTER_BATTERY_GUAGE_AVAILABLE] != 0;
            diveLog.DiveLogFooter.BatteryPercentage = logData[offset + FOOTER_BATTERY_PERCENTAGE];
            diveLog.DiveLogFooter.BatteryType = logData[offset + FOOTER_BATTERY_TYPE];
            diveLog.DiveLogFooter.BatterySetting = logData[offset + FOOTER_BATTERY_TYPE_SETTING];

            diveLog.DiveLogFooter.BatteryWarningLevel = Convert.ToInt32(
                logData[offset + FOOTER_BATTERY_WARNING_LEVEL_1ST_BYTE_OFFSET] << 8 |
                logData[offset + FOOTER_BATTERY_WARNING_LEVEL_2ND_BYTE_OFFSET]
            );

            diveLog.DiveLogFooter.BatteryCriticalLevel = Convert.ToInt32(
               logData[offset + FOOTER_BATTERY_CRITICAL_LEVEL_1ST_BYTE_OFFSET] << 8 |
               logData[offset + FOOTER_BATTERY_CRITICAL_LEVEL_2ND_BYTE_OFFSET]
            );

            diveLog.DiveLogFooter.HSI_Trim_Location = logData[offset + FOOTER_HSI_TRIM_LOCATION_SETTING];
            // Unlike the header parser, this does not copy the log version into FinalLog.
            diveLog.DiveLogFooter.LogVersion = logData[offset + FOOTER_LOG_VERSION];

            diveLog.DiveLogFooter.GasState = Convert.ToInt32(
                logData[offset + FOOTER_GAS_STATE_1ST_BYTE_OFFSET] << 8 |
                logData[offset + FOOTER_GAS_STATE_2ND_BYTE_OFFSET]
            );

            diveLog.DiveLogFooter.TempUnitSystem = logData[offset + FOOTER_CURRENT_TEMPERATURE_UNITS];

            // Error group 2 is rebuilt from four bytes, as in opening record 4.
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
            // Oem is read from byte 31, the last byte of the record.
            diveLog.DiveLogFooter.Oem = logData[offset + FOOTER_UNUSED];

            return diveLog;
        }

        /// <summary>
        /// Decodes closing record 5: the two tank descriptions, then language from byte 31.
        /// </summary>
        private DiveLog parseClosingRecord5(byte[] logData, uint offset, DiveLog diveLog)
        {
            // Same unpadded hex concatenation as the header, so 0x01, 0x0A, 0xFF gives "1AFF".
            diveLog.DiveLogFooter.AI_T1_SerialNumber =
                logData[offset + FOOTER_AI_T1_SERIAL_NUMBER_1ST_BYTE_OFFSET].ToString(HEXADECIMAL_FORMAT) +
                logData[offset + FOOTER_AI_T1_SERIAL_NUMBER_2ND_BYTE_OFFSET].ToString(HEXADECIMAL_FORMAT) +
                logData[offset + FOOTER_AI_T1_SERIAL_NUMBER_3RD_BYTE_OFFSET].ToString(HEXADECIMAL_FORMAT);
            diveLog.DiveLogFooter.AI_T1_TankSize = Convert.ToInt32(
                logData[offset + FOOTER_AI_T1_TANK_SIZE_1ST_BYTE_OFFSET] << 8 |
                logData[offset + FOOTER_AI_T1_TANK_SIZE_2ND_BYTE_OFFSET]);
            diveLog.DiveLogFooter.AI_T1_MaxPressure = Convert.ToInt32(
                logData[offset + FOOTER_AI_T1_MAX_PRESSURE_1ST_BYTE_OFFSET] << 8 |
                logData[offset + FOOTER_AI_T1_MAX_PRESSURE_2ND_BYTE_OFFSET]);
            diveLog.DiveLogFooter.AI_T1_ReservePressure = Convert.ToInt32(
                logData[offset + FOOTER_AI_T1_RESERVE_PRESSURE_1ST_BYTE_OFFSET] << 8 |
                logData[offset + FOOTER_AI_T1_RESERVE_PRESSURE_2ND_BYTE_OFFSET]);
            diveLog.DiveLogFooter.AI_T2_SerialNumber =
                logData[offset + FOOTER_AI_T2_SERIAL_NUMBER_1ST_BYTE_OFFSET].ToString(HEXADECIMAL_FORMAT) +
                logData[offset + FOOTER_AI_T2_SERIAL_NUMBER_2ND_BYTE_OFFSET].ToString(HEXADECIMAL_FORMAT) +
                logData[offset + FOOTER_AI_T2_SERIAL_NUMBER_3RD_BYTE_OFFSET].ToString(HEXADECIMAL_FORMAT);
            diveLog.DiveLogFooter.AI_T2_TankSize = Convert.ToInt32(
                logData[offset + FOOTER_AI_T2_TANK_SIZE_1ST_BYTE_OFFSET] << 8 |
                logData[offset + FOOTER_AI_T2_TANK_SIZE_2ND_BYTE_OFFSET]);
            diveLog.DiveLogFooter.AI_T2_MaxPressure = Convert.ToInt32(
                logData[offset + FOOTER_AI_T2_MAX_PRESSURE_1ST_BYTE_OFFSET] << 8 |
                logData[offset + FOOTER_AI_T2_MAX_PRESSURE_2ND_BYTE_OFFSET]);
            diveLog.DiveLogFooter.AI_T2_ReservePressure = Convert.ToInt32(
                logData[offset + FOOTER_AI_T2_RESERVE_PRESSURE_1ST_BYTE_OFFSET] << 8 |
                logData[offset + FOOTER_AI_T2_RESERVE_PRESSURE_2ND_BYTE_OFFSET]);

            // Language is read from byte 31 of closing record 5.
            diveLog.DiveLogFooter.Language = logData[offset + FOOTER_UNUSED];
            return diveLog;
        }

        /// <summary>
        /// Decodes closing record 6 into the footer with the same rules as opening record 6.
        /// </summary>
        private DiveLog parseClosingRecord6(byte[] logData, uint offset, DiveLog diveLog)
        {
            diveLog.DiveLogFooter.TotalStackTimeInSeconds = Convert.ToInt32(
                logData[offset + FOOTER_TOTAL_STACK_TIME_IN_SECONDS_OFFSET_BYTE_1] << 8 |
                logData[offset + FOOTER_TOTAL_STACK_TIME_IN_SECONDS_OFFSET_BYTE_2]);
            diveLog.DiveLogFooter.RemainingStackTimeInSeconds = Convert.ToInt32(
                logData[offset + FOOTER_REMAINING_STACK_TIME_IN_SECONDS_OFFSET_BYTE_1] << 8 |
                logData[offset + FOOTER_REMAINING_STACK_TIME_IN_SECONDS_OFFSET_BYTE_2]);

            diveLog.DiveLogFooter.OCRecSubMode = Convert.ToInt32(logData[offset + FOOTER_OC_REC_SUBMODE_OFFSET]);

            // Total on time is assembled in int from four bytes, as in the header, so a first byte
            // of 0x80 or above gives a negative value.
            diveLog.DiveLogFooter.TotalOnTimeInSeconds = Convert.ToInt32(
                logData[offset + FOOTER_TOTAL_ON_TIME_OFFSET_BYTE_1] << 24 |
                logData[offset + FOOTER_TOTAL_ON_TIME_OFFSET_BYTE_2] << 16 |
                logData[offset + FOOTER_TOTAL_ON_TIME_OFFSET_BYTE_3] << 8 |
                logData[offset + FOOTER_TOTAL_ON_TIME_OFFSET_BYTE_4]);

            diveLog.DiveLogFooter.DepthAlertEnabled = Convert.ToInt32(logData[offset + FOOTER_DEPTH_ALERT_ENABLED_OFFSET]);
            // The depth alert value is in tenths: 300 becomes 30.0.
            diveLog.DiveLogFooter.DepthAlertValue =
                Convert.ToInt32(
                    logData[offset + FOOTER_DEPTH_ALERT_VALUE_OFFSET_BYTE_1] << 8 |
                    logData[offset + FOOTER_DEPTH_ALERT_VALUE_OFFSET_BYTE_2]) *
                0.1f;

            diveLog.DiveLogFooter.TimeAlertEnabled = Convert.ToInt32(logData[offset + FOOTER_TIME_ALERT_ENABLED_OFFSET]);
            diveLog.DiveLogFooter.TimeAlertValueInMinutes = Convert.ToInt32(
                logData[offset + FOOTER_TIME_ALERT_VALUE_IN_MINUTES_OFFSET_BYTE_1] << 8 |
                logData[offset + FOOTER_TIME_ALERT_VALUE_IN_MINUTES_OFFSET_BYTE_2]);
            diveLog.DiveLogFooter.LowNdlAlertEnabled = Convert.ToInt32(logData[offset + FOOTER_LOW_NDL_ENABLED_OFFSET]);
            diveLog.DiveLogFooter.LowNdlAlertValueInMinutes = Convert.ToInt32(
                logData[offset + FOOTER_LOW_NDL_VALUE_IN_MINUTES_OFFSET_BYTE_1] << 8 |
                logData[offset + FOOTER_LOW_NDL_VALUE_IN_MINUTES_OFFSET_BYTE_2]);

            return diveLog;
        }

        /// <summary>
        /// Builds a new FinalLog from offsets 2 to 15 of the final record. The next EEPROM address
        /// is 24-bit big-endian: 0x01, 0x00, 0x20 give 65568. Checksum, software version, model,
        /// log version and product are single raw bytes, and features is 16-bit big-endian.
        /// </summary>
        private DiveLog parseFinalLog(byte[] logData, uint offset, DiveLog diveLog)
        {
            // The serial is built in reverse byte order: bytes 0x78, 0x56, 0x34, 0x12 at offsets 2
            // to 5 give 0x12345678.
            FinalLog finalLog = new FinalLog
            {
                ComputerSerialNum = Convert.ToUInt32(
                    ((uint)logData[offset + FINAL_LOG_SERIAL_4]) << 24 |
                    ((uint)logData[offset + FINAL_LOG_SERIAL_3]) << 16 |
                    ((uint)logData[offset + FINAL_LOG_SERIAL_2]) << 8 |
                    logData[offset + FINAL_LOG_SERIAL_1]
                ),
                NextEEPROMAddress = Convert.ToUInt32(
                    ((uint)logData[offset + FINAL_LOG_NEXT_EEPROM_ADDRESS_1]) << 16 |
                    ((uint)logData[offset + FINAL_LOG_NEXT_EEPROM_ADDRESS_2]) << 8 |
                    logData[offset + FINAL_LOG_NEXT_EEPROM_ADDRESS_3]
                ),
                LogChecksum = logData[offset + FINAL_LOG_CHECKSUM],
                SoftwareVersion = logData[offset + FINAL_LOG_SOFTWARE_VERSION],
                ComputerModel = logData[offset + FINAL_LOG_COMPUTER_MODEL],
                LogVersion = logData[offset + FINAL_LOG_LOG_VERSION],
                Product = logData[offset + FINAL_LOG_PRODUCT],
                Features = Convert.ToInt32(
                    ((uint)logData[offset + FINAL_LOG_FEATURES_1]) << 8 |
                    logData[offset + FINAL_LOG_FEATURES_2]
                )
            };

            // The previous FinalLog is discarded entirely, including the Product of -1 and any
            // values copied from opening records 0 and 4. Opening records parsed after this point
            // write into the new object instead.
            diveLog.FinalLog = finalLog;
            return diveLog;
        }

        /// <summary>
        /// Keeps a record the parser does not interpret as a DiveLogRecord holding only a copy of
        /// its bytes. All other fields stay at their defaults.
        /// </summary>
        private DiveLogRecord parseUnknownRecord(byte[] logData, uint offset, uint recordSize)
        {
            DiveLogRecord diveLogRecord = new DiveLogRecord();

            diveLogRecord.RawBytes = new byte[recordSize];
            // The bytes are copied rather than referenced, so the record does not share storage
            // with the log buffer. The copy throws if fewer than recordSize bytes remain after
            // offset.
            Array.Copy(logData, offset, diveLogRecord.RawBytes, 0, recordSize);
            return diveLogRecord;
        }
    }

}
