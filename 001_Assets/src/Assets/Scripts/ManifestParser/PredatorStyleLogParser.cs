/*
 * Turns a raw dive-computer memory dump into a list of DiveLog objects, each with a header,
 * ten-second sample records and a footer. All of them share one FinalLog read from the last 128
 * bytes of the dump. GetDiveLogs walks the byte array as a ring starting at offset zero. An
 * opening block (first two bytes 0xFFFF) starts a new log and is parsed into its header. Non-empty
 * rows met while inside a log become records, and a closing block (0xFFFE) whose dive number
 * matches the header's completes the log. Multi-byte fields are big-endian, and the log version
 * and DiveLogUtil.isSelectiveDive decide which optional fields are read and where.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Assets.Scripts.DiveLogParser.Utility;
using Assets.Scripts.DiveLogParser;

namespace Assets.Scripts.ManifestParser {
	/// <summary>
	/// Implements IDiveLogParser with no instance fields, so every call works only on the bytes it
	/// is given and all scan state lives in locals of GetDiveLogs.
	/// </summary>
	public class PredatorStyleLogParser: IDiveLogParser {
		#region Constants

		// Locations for the low byte of a log packet checksum. Low byte will always be 0xFF.
		private const uint CHECKSUM_MASK 		= 0xFF;
		/// <summary>
		/// Acts as a marker byte: a block whose two dive-number bytes are both 0xFF is not accepted
		/// as an opening or closing block, and a row whose first byte is 0xFF is not parsed as a
		/// sample.
		/// </summary>
		private const uint DIVE_NUMBER_VALID 	= 0xFF;

		/// <summary>
		/// A row is 16 bytes; isEmptyRow tests exactly this many bytes, and non-selective dumps
		/// advance by one row per step.
		/// </summary>
		private const uint LOG_DATA_ROW_LENGTH = 16;
		private const uint SELECTIVE_LOG_DATA_LENGTH = (LOG_DATA_ROW_LENGTH * 2);
		/// <summary>
		/// GetFinalLog reads the final record starting this many bytes before the end of the array,
		/// e.g. offset 3968 in a 4096-byte array.
		/// </summary>
		private const uint FINAL_RECORD_LENGTH = 128;
		/// <summary>
		/// 160 rows of 16 bytes, i.e. 2560 bytes, taken off the scan limit in GetDiveLogs for
		/// version 4 and later non-selective dumps.
		/// </summary>
		private const uint INFO_EVENTS_LENGTH = (160 * LOG_DATA_ROW_LENGTH); // information events

		/// <summary>
		/// After an opening or closing block is handled the parser skips the whole block, eight
		/// 16-byte rows, so rows inside it are never read as samples.
		/// </summary>
		private const uint LOG_OPENING_BLOCK_LENGTH = 128;
		private const uint LOG_CLOSING_BLOCK_LENGTH = 128;

		/// <summary>
		/// A record's time is its index in the dive times this value, so the fourth record (index
		/// 3) gets 30; this matches the 10000 ms SampleRateMs set on the header.
		/// </summary>
		private const int RECORD_TIME_INCREMENT = 10; //in seconds

		/// <summary>
		/// Compared against the first two bytes of the final record, read big-endian, to decide
		/// whether GetFinalLog fills in any fields.
		/// </summary>
		private const uint FINAL_RECORD_ID = 0xFFFD;
		private const uint INFO_EVENT_ID = 0xFFFC;

		/// <summary>
		/// Compared against the first two bytes of a block, read big-endian, by the opening and
		/// closing block checks.
		/// </summary>
		private const uint DIVE_LOG_PREDATOR_STYLE_OPENING_ID = 0xFFFF;
		private const uint DIVE_LOG_PREDATOR_STYLE_CLOSING_ID = 0xFFFE;

		#region Header parse constants
		/// <summary>
		/// Bits 0, 1 and 2 of the status byte at offset 16; each one becomes a separate boolean in
		/// the header and footer.
		/// </summary>
		private const uint O2_SENSOR_1_MASK = 0x01;
		private const uint O2_SENSOR_2_MASK = 0x02;
		private const uint O2_SENSOR_3_MASK = 0x04;

		/// <summary>
		/// Offsets from the start of an opening block; the header builder uses some of these names
		/// and writes others as literal numbers with the same values.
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
		private const int HEADER_OC_GAS_2_HEPERCENT_OFFSET = 32;
		private const int HEADER_OC_GAS_3_HEPERCENT_OFFSET = 33;
		private const int HEADER_OC_GAS_4_HEPERCENT_OFFSET = 34;
		private const int HEADER_CC_GAS_0_HEPERCENT_OFFSET = 35;
		private const int HEADER_CC_GAS_1_HEPERCENT_OFFSET = 36;
		private const int HEADER_CC_GAS_2_HEPERCENT_OFFSET = 37;
		private const int HEADER_CC_GAS_3_HEPERCENT_OFFSET = 38;
		private const int HEADER_CC_GAS_4_HEPERCENT_OFFSET = 39;
		private const int HEADER_SWITCH_UP_SETTING_OFFSET = 40;
		private const int HEADER_SWITCH_UP_DEPTH_OFFSET = 41;
		private const int HEADER_SWITCH_DOWN_SETTING_OFFSET = 42;
		private const int HEADER_SWITCH_DOWN_DEPTH_OFFSET = 43;
		private const int HEADER_O2_SENSOR_MODE_OFFSET = 44;
		/// <summary>
		/// Resolve to bytes 47 and 48, read only for version 5 and later.
		/// </summary>
		private const int HEADER_SURFACE_PRESSURE_1ST_BYTE_OFFSET = HEADER_O2_SENSOR_MODE_OFFSET + 3;
		private const int HEADER_SURFACE_PRESSURE_2ND_BYTE_OFFSET = HEADER_O2_SENSOR_MODE_OFFSET + 4;
		private const int HEADER_ERROR_FLAGS_OFFSET = 49;
		private const int HEADER_ERROR_ACKNOWLEDGEs_OFFSET = 58;
		private const int HEADER_CURRENT_EVENT_LOG_NUMBER_OFFSET = 66;
		private const int HEADER_DECO_MODEL_OFFSET = 67;
		private const int HEADER_VPMD_CONSERVATISM_OFFSET = 68;
		private const int HEADER_SOLENOID_DEPTH_COMPENSATION_OFFSET = 69;
		private const int HEADER_OC_MINIMUM_PPO2_OFFSET = 70;
		private const int HEADER_OC_MAXIMUM_PPO2_OFFSET = 71;
		private const int HEADER_OC_DECO_PPO2_OFFSET = 72;
		private const int HEADER_CC_MINIMUM_PPO2_OFFSET = 73;
		private const int HEADER_CC_MAXIMUM_PPO2_OFFSET = 74;
		private const int HEADER_SENSOR_DISPLAY_OFFSET = 75;
		private const int HEADER_DECO_VIOLATED_DISPLAY_OFFSET = 76;
		private const int HEADER_LAST_STOP_DEPTH_OFFSET = 77;
		private const int HEADER_END_DIVE_DELAY_1ST_BYTE_OFFSET = 78;
		private const int HEADER_END_DIVE_DELAY_2ND_BYTE_OFFSET = 79;
		private const int HEADER_CLOCK_FORMAT_OFFSET = 80;
		private const int HEADER_TITLE_COLOUR_OFFSET = 81;
		private const int HEADER_SHOW_OC_ONLY_PPO2_OFFSET = 82;
		private const int HEADER_SALINITY_1ST_BYTE_OFFSET = 83;
		private const int HEADER_SALINITY_2ND_BYTE_OFFSET = 84;
		private const int HEADER_GFS_OFFSET = 85;
		private const int HEADER_SENSORS_CALIBRATED_OFFSET = 86;
		private const int HEADER_SENSOR_1_CALIBRATION_VALUE_1ST_BYTE_OFFSET = 87;
		private const int HEADER_SENSOR_1_CALIBRATION_VALUE_2ND_BYTE_OFFSET = 88;
		private const int HEADER_SENSOR_2_CALIBRATION_VALUE_1ST_BYTE_OFFSET = 89;
		private const int HEADER_SENSOR_2_CALIBRATION_VALUE_2ND_BYTE_OFFSET = 90;
		private const int HEADER_SENSOR_3_CALIBRATION_VALUE_1ST_BYTE_OFFSET = 91;
		private const int HEADER_SENSOR_3_CALIBRATION_VALUE_2ND_BYTE_OFFSET = 92;
		private const int HEADER_1ADC_OFFSET = 93;
		private const int HEADER_2ADC_OFFSET = 94;
		private const int HEADER_3ADC_OFFSET = 95;
		private const int HEADER_CO2_TEMP_ENABLED_OFFSET = 96;
		private const int HEADER_CO2_TEMP_WARMUP_FLAGS_OFFSET = 97;
		private const int HEADER_CO2_TEMP_READY_FLAGS_OFFSET = 98;
		private const int HEADER_CO2_TEMP_SCRUBBER_STATE_OFFSET = 99;
		private const int HEADER_CO2_TEMP_CURRENT_RCT_1ST_BYTE_OFFSET = 100;
		private const int HEADER_CO2_TEMP_CURRENT_RCT_2ND_BYTE_OFFSET = HEADER_CO2_TEMP_CURRENT_RCT_1ST_BYTE_OFFSET + 1;
		private const int HEADER_CO2_TEMP_CURRENT_RST_1ST_BYTE_OFFSET = 102;
		private const int HEADER_CO2_TEMP_CURRENT_RST_2ND_BYTE_OFFSET = HEADER_CO2_TEMP_CURRENT_RST_1ST_BYTE_OFFSET + 1;
		private const int HEADER_CO2_TEMP_MINIMUM_RCT_1ST_BYTE_OFFSET = 104;
		private const int HEADER_CO2_TEMP_MINIMUM_RCT_2ND_BYTE_OFFSET = HEADER_CO2_TEMP_MINIMUM_RCT_1ST_BYTE_OFFSET + 1;
		private const int HEADER_CO2_TEMP_MINIMUM_RCT_DIVE_MINUTES_1ST_BYTE_OFFSET = 106;
		private const int HEADER_CO2_TEMP_MINIMUM_RCT_DIVE_MINUTES_2ND_BYTE_OFFSET = HEADER_CO2_TEMP_MINIMUM_RCT_DIVE_MINUTES_1ST_BYTE_OFFSET + 1;
		private const int HEADER_CO2_TEMP_MIMIMUM_RST_1ST_BYTE_OFFSET = 108;
		private const int HEADER_CO2_TEMP_MIMIMUM_RST_2ND_BYTE_OFFSET = HEADER_CO2_TEMP_MIMIMUM_RST_1ST_BYTE_OFFSET + 1;
		/// <summary>
		/// Both lie inside the 128-byte opening block; Mode here is later overwritten by each
		/// sample record in GetDiveLogs.
		/// </summary>
		private const int HEADER_MODE_OFFSET = 112;
		private const int HEADER_BATTERY_TYPE_OFFSET = 120;
		#endregion Header parse constants

		#region Footer parse constants
		/// <summary>
		/// Offsets from the start of a closing block; the footer builder reads several fields
		/// through the HEADER_ constants instead, which have the same values at those positions.
		/// </summary>
		private const uint FOOTER_MAXDIVEDEPTH_1ST_BYTE_OFFSET = 4;
		private const uint FOOTER_MAXDIVEDEPTH_2ND_BYTE_OFFSET = FOOTER_MAXDIVEDEPTH_1ST_BYTE_OFFSET + 1;
		private const uint FOOTER_DIVETIME_1ST_BYTE_OFFSET = 6;
		private const uint FOOTER_DIVETIME_2ND_BYTE_OFFSET = FOOTER_DIVETIME_1ST_BYTE_OFFSET + 1;
		private const uint FOOTER_INTERNALBATTERYVOLTAGE_OFFSET = 9;
		private const uint FOOTER_CNSPERCENT_1ST_BYTE_OFFSET = 10;
		private const uint FOOTER_CNSPERCENT_2ND_BYTE_OFFSET = FOOTER_CNSPERCENT_1ST_BYTE_OFFSET + 1;
		private const uint FOOTER_TIMESTAMP_1ST_BYTE_OFFSET = 12;
		private const uint FOOTER_TIMESTAMP_2ND_BYTE_OFFSET = FOOTER_TIMESTAMP_1ST_BYTE_OFFSET + 1;
		private const uint FOOTER_TIMESTAMP_3RD_BYTE_OFFSET = FOOTER_TIMESTAMP_1ST_BYTE_OFFSET + 2;
		private const uint FOOTER_TIMESTAMP_4TH_BYTE_OFFSET = FOOTER_TIMESTAMP_1ST_BYTE_OFFSET + 3;
		private const uint FOOTER_O2SENSOR_STATUS_OFFSET = 16;
		private const uint FOOTER_LOWPPO2SETPOINT_OFFSET = 17;
		private const uint FOOTER_HIGHPPO2SETPOINT_OFFSET = 18;
		private const uint FOOTER_OCGAS0O2PERCENT_OFFSET = 20;
		private const uint FOOTER_OCGAS1O2PERCENT_OFFSET = 21;
		private const uint FOOTER_OCGAS2O2PERCENT_OFFSET = 22;
		private const uint FOOTER_OCGAS3O2PERCENT_OFFSET = 23;
		private const uint FOOTER_OCGAS4O2PERCENT_OFFSET = 24;
		private const uint FOOTER_CCGAS0O2PERCENT_OFFSET = 25;
		private const uint FOOTER_CCGAS1O2PERCENT_OFFSET = 26;
		private const uint FOOTER_CCGAS2O2PERCENT_OFFSET = 27;
		private const uint FOOTER_CCGAS3O2PERCENT_OFFSET = 28;
		private const uint FOOTER_CCGAS4O2PERCENT_OFFSET = 29;
		private const uint FOOTER_OCGAS0HEPERCENT_OFFSET = 30;
		private const uint FOOTER_OCGAS1HEPERCENT_OFFSET = 31;
		private const uint FOOTER_OCGAS2HEPERCENT_OFFSET = 32;
		private const uint FOOTER_OCGAS3HEPERCENT_OFFSET = 33;
		private const uint FOOTER_OCGAS4HEPERCENT_OFFSET = 34;
		private const uint FOOTER_CCGAS0HEPERCENT_OFFSET = 35;
		private const uint FOOTER_CCGAS1HEPERCENT_OFFSET = 36;
		private const uint FOOTER_CCGAS2HEPERCENT_OFFSET = 37;
		private const uint FOOTER_CCGAS3HEPERCENT_OFFSET = 38;
		private const uint FOOTER_CCGAS4HEPERCENT_OFFSET = 39;
		private const uint FOOTER_SWITCHUPSETTING_OFFSET = 40;
		private const uint FOOTER_SWITCHUPDEPTH_OFFSET = 41;
		private const uint FOOTER_SWITCHDOWNSETTING_OFFSET = 42;
		private const uint FOOTER_SWITCHDOWNDEPTH_OFFSET = 43;
		private const uint FOOTER_O2SENSORMODE_OFFSET = 44;
		/// <summary>
		/// Both this and FOOTER_GRADIENT_FACTOR_LOW_OFFSET are byte 45, so the footer's
		/// SurfacePressure (version 4 and later) and GradientFactorLow come from the same byte, and
		/// editing one constant does not move the other.
		/// </summary>
		private const uint FOOTER_SURFACEPRESSURE_OFFSET = 45;
		private const uint FOOTER_GRADIENT_FACTOR_LOW_OFFSET = 45;
		private const uint FOOTER_GRADIENT_FACTOR_HIGH_OFFSET = 46;
		private const uint FOOTER_CURRENTEVENTLOGNUMBER_OFFSET = 66;
		/// <summary>
		/// Bytes 67 and 68; the footer reads average depth through HEADER_DECO_MODEL_OFFSET and
		/// HEADER_VPMD_CONSERVATISM_OFFSET, which hold the same two numbers.
		/// </summary>
		private const uint FOOTER_AVERAGEDIVEDEPTH_1ST_BYTE_OFFSET = 67;
		private const uint FOOTER_AVERAGEDIVEDEPTH_2ND_BYTE_OFFSET = FOOTER_AVERAGEDIVEDEPTH_1ST_BYTE_OFFSET + 1;
		private const uint FOOTER_ERRORFLAGS_OFFSET = 49;
		private const uint FOOTER_ERRORACKS_OFFSET = 58;
		private const uint FOOTER_GFS_OFFSET = 85;
		private const uint FOOTER_SENSORCALIBRATED_OFFSET = 86;
		private const uint FOOTER_SENSOR1CALIBRATIONVALUE_1ST_BYTE_OFFSET = 87;
		private const uint FOOTER_SENSOR1CALIBRATIONVALUE_2ND_BYTE_OFFSET = FOOTER_SENSOR1CALIBRATIONVALUE_1ST_BYTE_OFFSET + 1;
		private const uint FOOTER_SENSOR2CALIBRATIONVALUE_1ST_BYTE_OFFSET = 89;
		private const uint FOOTER_SENSOR2CALIBRATIONVALUE_2ND_BYTE_OFFSET = FOOTER_SENSOR2CALIBRATIONVALUE_1ST_BYTE_OFFSET + 1;
		private const uint FOOTER_SENSOR3CALIBRATIONVALUE_1ST_BYTE_OFFSET = 91;
		private const uint FOOTER_SENSOR3CALIBRATIONVALUE_2ND_BYTE_OFFSET = FOOTER_SENSOR3CALIBRATIONVALUE_1ST_BYTE_OFFSET + 1;
		private const uint FOOTER_SENSOR1ADCOFFSET_OFFSET = 93;
		private const uint FOOTER_SENSOR2ADCOFFSET_OFFSET = 94;
		private const uint FOOTER_SENSOR3ADCOFFSET_OFFSET = 95;
		private const uint FOOTER_CO2TEMPENABLED_OFFSET = 96;
		private const uint FOOTER_CO2TEMPWARMUPFLAGS_OFFSET = 97;
		private const uint FOOTER_CO2TEMPREADYFLAGS_OFFSET = 98;
		private const uint FOOTER_CO2TEMPSCRUBBERSTATE_OFFSET = 99;
		private const uint FOOTER_CO2TEMPCURRENTRCT_1ST_BYTE_OFFSET = 100;
		private const uint FOOTER_CO2TEMPCURRENTRCT_2ND_BYTE_OFFSET = FOOTER_CO2TEMPCURRENTRCT_1ST_BYTE_OFFSET + 1;
		private const uint FOOTER_CO2TEMPCURRENTRST_1ST_BYTE_OFFSET = 102;
		private const uint FOOTER_CO2TEMPCURRENTRST_2ND_BYTE_OFFSET = FOOTER_CO2TEMPCURRENTRST_1ST_BYTE_OFFSET + 1;
		private const uint FOOTER_CO2TEMPMINIMUMRCT_1ST_BYTE_OFFSET = 104;
		private const uint FOOTER_CO2TEMPMINIMUMRCT_2ND_BYTE_OFFSET = FOOTER_CO2TEMPMINIMUMRCT_1ST_BYTE_OFFSET + 1;
		private const uint FOOTER_CO2TEMPMINIMUMRCTDIVEMINUTES_1ST_BYTE_OFFSET = 106;
		private const uint FOOTER_CO2TEMPMINIMUMRCTDIVEMINUTES_2ND_BYTE_OFFSET = FOOTER_CO2TEMPMINIMUMRCTDIVEMINUTES_1ST_BYTE_OFFSET + 1;
		private const uint FOOTER_CO2TEMPMINIMUMRST_1ST_BYTE_OFFSET = 108;
		private const uint FOOTER_CO2TEMPMINIMUMRST_2ND_BYTE_OFFSET = FOOTER_CO2TEMPMINIMUMRST_1ST_BYTE_OFFSET + 1;
		private const uint FOOTER_CO2TEMPMINIMUMRSTDIVEMINUTES_1ST_BYTE_OFFSET = 110;
		private const uint FOOTER_CO2TEMPMINIMUMRSTDIVEMINUTES_2ND_BYTE_OFFSET = FOOTER_CO2TEMPMINIMUMRSTDIVEMINUTES_1ST_BYTE_OFFSET + 1;
		private const uint FOOTER_MODE_OFFSET = 112;
		#endregion Footer parse constants

		#region Log row offsets

		/// <summary>
		/// Offsets within a sample row.
		/// </summary>
		private const uint LOGRECORD_4_CIRCUITMODE_OFFSET = 12;

		/// <summary>
		/// Before version 5 byte 9 holds the next stop time and byte 10 the no-deco limit; from
		/// version 5 on, byte 9 serves one or the other depending on next stop depth.
		/// </summary>
		private const uint LOGRECORD_5_NEXTSTOPTIME_OFFSET = 9;
		private const uint LOGRECORD_5_CURRENTNODECOLIMIT = 10;

		#endregion

		#region Predator style constants
		/// <summary>
		/// Masks applied after byte 11 of a row is shifted right, so each one- or two-bit field
		/// lands in the low bits; 0x03 gives the solenoid count a range of 0 to 3.
		/// </summary>
		private const uint PREDATOR_FRMT_6_CIRCUIT_MASK = 0x01;
		private const uint PREDATOR_FRMT_6_GASSWITCH_MASK = 0x01;
		private const uint PREDATOR_FRMT_6_SETPOINTTYPE_MASK = 0x01;
		private const uint PREDATOR_FRMT_6_EXTERNALPPO2_MASK = 0x01;
		private const uint PREDATOR_FRMT_6_SOLENOIDFIREDCOUNT_MASK = 0x03;
		private const uint PREDATOR_FRMT_6_BATTERYVOLTAGE_MASK = 0xFF;
		/// <summary>
		/// Offsets within one sample step; the ones at 16 and above lie past the first 16-byte row
		/// and are only read for selective dumps, whose step is 32 bytes.
		/// </summary>
		private const uint PREDATOR_FRMT_6_DEPTH_1ST_BYTE_OFFSET = 0;
		private const uint PREDATOR_FRMT_6_DEPTH_2ND_BYTE_OFFSET = PREDATOR_FRMT_6_DEPTH_1ST_BYTE_OFFSET + 1;
		private const uint PREDATOR_FRMT_6_NEXTSTOPDEPTH_1ST_BYTE_OFFSET = 2;
		private const uint PREDATOR_FRMT_6_NEXTSTOPDEPTH_2ND_BYTE_OFFSET = 3;
		private const uint PREDATOR_FRMT_6_TIMETOSURFACE_1ST_BYTE_OFFSET = 4;
		private const uint PREDATOR_FRMT_6_TIMETOSURFACE_2ND_BYTE_OFFSET = PREDATOR_FRMT_6_TIMETOSURFACE_1ST_BYTE_OFFSET + 1;
		private const uint PREDATOR_FRMT_6_AVERAGEPPO2_OFFSET = 6;
		private const uint PREDATOR_FRMT_6_CURRENTGASO2PERCENT_OFFSET = 7;
		private const uint PREDATOR_FRMT_6_CURRENTGASHEPERCENT_OFFSET = 8;
		private const uint PREDATOR_FRMT_6_CURRENTNODECOLIMIT_OFFSET = 9;
		private const uint PREDATOR_FRMT_6_BATTERYVOLTAGE_OFFSET = 10;
		private const uint PREDATOR_FRMT_6_GAS_OFFSET = 11;
		private const uint PREDATOR_FRMT_6_WATERTEMPERATURE_OFFSET = 13;
		private const uint PREDATOR_FRMT_6_SENSOR1MILLIVOLTS_OFFSET = 12;
		private const uint PREDATOR_FRMT_6_SENSOR2MILLIVOLTS_OFFSET = 14;
		private const uint PREDATOR_FRMT_6_SENSOR3MILLIVOLTS_OFFSET = 15;
		private const uint PREDATOR_FRMT_6_CURRENTPPO2SETPOINT_OFFSET = 18;
		private const uint PREDATOR_FRMT_6_BACKLIGHTCURRENT_OFFSET = 19;
		private const uint PREDATOR_FRMT_6_LIGHTLEVELREADING_1ST_BYTE_OFFSET = 20;
		private const uint PREDATOR_FRMT_6_LIGHTLEVELREADING_2ND_BYTE_OFFSET = PREDATOR_FRMT_6_LIGHTLEVELREADING_1ST_BYTE_OFFSET + 1;
		private const uint PREDATOR_FRMT_6_CENTRALNERVOUSSYSTEMPERCENTAGE_OFFSET = 22;
		private const uint PREDATOR_FRMT_6_DECOCEILING_OFFSET = 23;
		private const uint PREDATOR_FRMT_6_GF99_OFFSET = 24;
		private const uint PREDATOR_FRMT_6_ATPLUSFIVE_1ST_BYTE_OFFSET = 25;
		private const uint PREDATOR_FRMT_6_ATPLUSFIVE_2ND_BYTE_OFFSET = PREDATOR_FRMT_6_ATPLUSFIVE_1ST_BYTE_OFFSET + 1;

		//Selective style offsets...
		private const uint PREDATOR_FRMT_6_SELECTIVE_BATTERYVOLTAGE_1ST_BYTE_OFFSET = PREDATOR_FRMT_6_BATTERYVOLTAGE_OFFSET + 6;
		/// <summary>
		/// Resolve to bytes 16 and 17 of a selective sample step.
		/// </summary>
		private const uint PREDATOR_FRMT_6_SELECTIVE_BATTERYVOLTAGE_2ND_BYTE_OFFSET = PREDATOR_FRMT_6_BATTERYVOLTAGE_OFFSET + 7;

		//Version 6 and up
		private const uint PREDATOR_FRMT_7_WAI_SENSOR_0_1ST_BYTE_OFFSET = PREDATOR_FRMT_6_ATPLUSFIVE_2ND_BYTE_OFFSET + 1;
		/// <summary>
		/// Derived from byte 26: sensor 0 at 27 and 28, sensor 1 at 19 and 20, gas time at 21,
		/// respiratory minute volume at 29 and 30.
		/// </summary>
		private const uint PREDATOR_FRMT_7_WAI_SENSOR_0_2ND_BYTE_OFFSET = PREDATOR_FRMT_7_WAI_SENSOR_0_1ST_BYTE_OFFSET + 1;
		private const uint PREDATOR_FRMT_7_WAI_SENSOR_1_1ST_BYTE_OFFSET = PREDATOR_FRMT_6_ATPLUSFIVE_2ND_BYTE_OFFSET - 7;
		private const uint PREDATOR_FRMT_7_WAI_SENSOR_1_2ND_BYTE_OFFSET = PREDATOR_FRMT_7_WAI_SENSOR_1_1ST_BYTE_OFFSET + 1;
		private const uint PREDATOR_FRMT_7_WAI_GAS_TIME_OFFSET = PREDATOR_FRMT_6_ATPLUSFIVE_2ND_BYTE_OFFSET - 5;
		private const uint PREDATOR_FRMT_7_RESPIRATORY_MINUTE_VOLUME_1ST_BYTE_OFFSET = PREDATOR_FRMT_6_ATPLUSFIVE_2ND_BYTE_OFFSET + 3;
		private const uint PREDATOR_FRMT_7_RESPIRATORY_MINUTE_VOLUME_2ND_BYTE_OFFSET = PREDATOR_FRMT_7_RESPIRATORY_MINUTE_VOLUME_1ST_BYTE_OFFSET + 1;

		#endregion

		#region Final log constants

		/// <summary>
		/// Offsets from the start of the final record, i.e. from 128 bytes before the end of the
		/// array.
		/// </summary>
		private const int FINALLOG_COMPUTERSERIALNUM_1ST_BYTE_OFFSET = 2;
		private const int FINALLOG_COMPUTERSERIALNUM_2ND_BYTE_OFFSET = FINALLOG_COMPUTERSERIALNUM_1ST_BYTE_OFFSET + 1;
		private const int FINALLOG_COMPUTERSERIALNUM_3RD_BYTE_OFFSET = FINALLOG_COMPUTERSERIALNUM_1ST_BYTE_OFFSET + 2;
		private const int FINALLOG_COMPUTERSERIALNUM_4TH_BYTE_OFFSET = FINALLOG_COMPUTERSERIALNUM_1ST_BYTE_OFFSET + 3;
		private const int FINALLOG_NEXTEEPROMADDRESS_1ST_BYTE_OFFSET = 6;
		private const int FINALLOG_NEXTEEPROMADDRESS_2ND_BYTE_OFFSET = FINALLOG_NEXTEEPROMADDRESS_1ST_BYTE_OFFSET + 1;
		private const int FINALLOG_NEXTEEPROMADDRESS_3RD_BYTE_OFFSET = FINALLOG_NEXTEEPROMADDRESS_1ST_BYTE_OFFSET + 2;
		private const int FINALLOG_LOGCHECKSUM_OFFSET = 9;
		private const int FINALLOG_SOFTWAREVERSION_OFFSET = 10;
		private const int FINALLOG_COMPUTERMODEL_OFFSET = 11;
		private const int FINALLOG_FEATURES_1ST_BYTE_OFFSET = 14;
		private const int FINALLOG_FEATURES_2ND_BYTE_OFFSET = FINALLOG_FEATURES_1ST_BYTE_OFFSET + 1;

		#endregion

		#endregion Constants

		#region Methods

		/// <summary>
		/// Returns true when the two bytes at offset read big-endian as 0xFFFF and the two
		/// dive-number bytes after them are not both 0xFF. Any read past the array end is caught,
		/// traced and reported as false.
		/// </summary>
		private bool isPredatorStyleOpeningBlock(byte[] logData, uint offset) {
			if (offset + 3 > logData.Length) {
				return false;
			}
			try {
				if (logData != null &&
					Convert.ToUInt32((logData[offset] << 8) | logData[offset + 1]) == DIVE_LOG_PREDATOR_STYLE_OPENING_ID) {
					// A block whose dive number is 0xFFFF is rejected, so only numbered blocks
					// start a log.
					if (logData[offset + 2] != DIVE_NUMBER_VALID || logData[offset + 3] != DIVE_NUMBER_VALID) {//dive number valid is FF
						return true;
					}
				}
			}
			catch (Exception e) {
				LogManager.Trace("Error in: isOpeningBlock - "+e.Message);
			}
			return false;
		}

		/// <summary>
		/// Same test as the opening check but for 0xFFFE, so the two checks can never both be true
		/// at one offset.
		/// </summary>
		private bool isPredatorStyleClosingBlock(byte[] logData, uint offset) {
			if (offset + 3 > logData.Length) {
				return false;
			}
			try {
				if (logData != null && 
					Convert.ToUInt32((logData[offset] << 8) | logData[offset+1]) == DIVE_LOG_PREDATOR_STYLE_CLOSING_ID) {
					if (logData[offset + 2] != DIVE_NUMBER_VALID || logData[offset + 3] != DIVE_NUMBER_VALID) {
						return true;
					}
				}
			}
			catch(Exception e) {
				LogManager.Trace("Error in: isClosingBlock - "+e.Message);
			}
			return false;
		}

		/// <summary>
		/// True only when all 16 bytes of the row at offset are zero; a row that runs past the
		/// array end throws inside the try, is traced and counts as not empty.
		/// </summary>
		private bool isEmptyRow(byte[] logData, uint offset) {
			try {
				if (logData != null && 
					logData[offset + 0] == 0 && logData[offset + 1] == 0 && logData[offset + 2] == 0 && logData[offset + 3] == 0 && 
					logData[offset + 4] == 0 && logData[offset + 5] == 0 && logData[offset + 6] == 0 && logData[offset + 7] == 0 && 
					logData[offset + 8] == 0 && logData[offset + 9] == 0 && logData[offset + 10] == 0 && logData[offset + 11] == 0 &&
					logData[offset + 12] == 0 && logData[offset + 13] == 0 && logData[offset + 14] == 0 && logData[offset + 15] == 0) {
					return true;
				}
			}
			catch (Exception e) {
				LogManager.Trace("Error in: isEmptyRow - " + e.Message);
			}
			return false;
		}

		/// <summary>
		/// Get DiveLog from a RawDiveLog
		/// </summary>
		public List<DiveLog> GetDiveLogs(RawDiveLog rawDiveLog) {
			// Returns only logs whose closing block was found and matched; logs whose closing
			// block is missing or carries another dive number are dropped.
			byte[] logData = rawDiveLog.DiveLogBytes;
			LogManager.Trace("-=-=-=-=-=-=-=-=-=-=-=-=-=-=|| GetDiveLogs (Predator Style) ||=-=-=-=-=-=-=-=-=-=-=-=-=-=-");
			// Read once here and passed to the header, footer and record builders so that all of
			// them branch on the same version.
			int logVersion = DiveLogUtil.GetLogVersion(logData);
			uint currParseOffset = 0;
			// Stays -1 until the first opening block is found; it then marks the point where the
			// ring scan stops.
			int firstOpeningOffset = -1;

			#region Get the final log
			// The scan limit defaults to 131072 (1024*128); only arrays longer than 131200 bytes
			// use Length minus 10, e.g. 199990 for a 200000-byte dump.
			uint MaxOffset = 1024 * 128;
			if (logData.Length > 131200) {
				MaxOffset= (uint)(logData.Length - 10);
			}

			// For version 4 and later non-selective dumps the limit drops by 2560, e.g. from
			// 131072 to 128512, so trailing event rows are never scanned.
			if (logVersion >= 4 && !DiveLogUtil.isSelectiveDive(logData)) {
				MaxOffset -= INFO_EVENTS_LENGTH;	// Ignore the last possible event data at the end of the log file
			}
			#endregion Get the final log

			// Log structure: openingBlock + sampleBlocks + info + closingBlock
			List<DiveLog> diveLogs = new List<DiveLog>();
			// Starts as a non-null DiveLog with no header, so a closing block met before any
			// opening block goes to the null-header branch below instead of matching.
			DiveLog currDiveLog = new DiveLog();
			List<DiveLogRecord> records = new List<DiveLogRecord>();
			// Final tank info
			FinalLog finalLog = GetFinalLog(logData);
			// Gates sample parsing: rows are only turned into records between an opening block and
			// the next closing block.
			bool isInLogData = false;
			// Step size for plain rows: 32 bytes for selective dumps and 16 otherwise, taken from
			// header constants with those values. Since block skips of 128 are multiples of both,
			// offsets stay on step boundaries from zero onwards.
			uint offsetIncrement = (uint)(DiveLogUtil.isSelectiveDive(logData) ? HEADER_OC_GAS_2_HEPERCENT_OFFSET : HEADER_O2_SENSOR_STATUS_OFFSET);

			// The memory is treated as a ring. The loop ends only when the parse offset comes back
			// exactly to the first opening block found. Until then firstOpeningOffset is -1, which
			// no uint offset equals, so only the MaxOffset check can end the scan. Every step must
			// keep offsets on row boundaries, or the loop never meets that block again.
			while (currParseOffset != firstOpeningOffset) {

				// Tested first, so a row that looks like an opening block is never parsed as a
				// sample.
				if (this.isPredatorStyleOpeningBlock(logData, currParseOffset)) {
					// Appending nearest dive record data to the previous one
					if (firstOpeningOffset == -1) {                            
						// Only the first opening block found is recorded; later ones leave it
						// unchanged.
						firstOpeningOffset = (int)currParseOffset;
					}

					// A fresh log and record list replace the current ones; if the previous log
					// had no matching closing block yet, it is abandoned here.
					currDiveLog = new DiveLog();
					records = new List<DiveLogRecord>();
					// Every log gets the same FinalLog instance, built once before the loop.
					currDiveLog.FinalLog = finalLog;

					currDiveLog.DiveLogHeader = this.createPredatorStyleDiveLogHeader(logData, currParseOffset, logVersion);

					isInLogData = true;
					// Skips the whole opening block so its 128 bytes are not reread as rows.
					currParseOffset += LOG_OPENING_BLOCK_LENGTH;
				}
				else if (currDiveLog != null && this.isPredatorStyleClosingBlock(logData, currParseOffset)) {
					// Closing Block has been found...
					int diveNumber = Convert.ToInt32((logData[currParseOffset + 2] << 8) | logData[currParseOffset + 3]);

					// No header yet means a closing block with no opening: only one step is taken.
					if (currDiveLog.DiveLogHeader == null) {
						currParseOffset += offsetIncrement;
					}
					else {
						// The header's dive number must equal the closing block's; on a mismatch
						// the data is discarded but the log still counts as closed.
						if (currDiveLog.DiveLogHeader.DiveNumber == diveNumber) {
							// The footer takes its temperature unit from the header, so the header
							// must be parsed first.
							currDiveLog.DiveLogFooter = this.createPredatorStyleDiveLogFooter(logData, currParseOffset, logVersion, currDiveLog.DiveLogHeader.TempUnitSystem);//Parse the footer data...
							currDiveLog.DiveLogRecords = records;
							diveLogs.Add(currDiveLog);
						}

						// Rows after the closing block are skipped until the next opening block.
						isInLogData = false;
						currParseOffset += LOG_CLOSING_BLOCK_LENGTH;	// closing dive block	
					}
				}
				// Start log sample data parsing
				else if (isInLogData && logData[currParseOffset] != DIVE_NUMBER_VALID && !isEmptyRow(logData, currParseOffset)) {
					// Reached only inside a log, for rows whose first byte is not 0xFF and which
					// are not all zero.
					DiveLogRecord rec = this.predatorStyleDiveLogRecord(logData, currParseOffset, logVersion);
					// Uses the count before adding, so the first record is at 0 s and the second
					// at 10 s.
					rec.Time = records.Count * RECORD_TIME_INCREMENT;
					records.Add(rec);
					currParseOffset += offsetIncrement;
					// Each record overwrites the header Mode, so the last record's mode is the one
					// kept, including over the byte read from the header for version 5 and later.
					currDiveLog.DiveLogHeader.Mode = getDiveMode(rec.CircuitMode, rec.CircuitSwitchType);//Gets the opening dive mode...
				}
				else {
					// Any other row, such as empty rows or rows outside a log, is stepped over.
					currParseOffset += offsetIncrement;
				}

				// Reaching the limit with no opening block seen ends the scan with an empty list.
				// Otherwise the scan wraps to zero and carries on until it meets the first opening
				// block again, so a dive that wraps past the end is completed on the second pass.
				if(currParseOffset >= MaxOffset) {
					if(firstOpeningOffset == -1) {
						break;
					}
					//restart at the beginning
					currParseOffset = 0;
				}
			}

			// Logs appear in the order their closing blocks were met, starting from the first
			// opening block.
			return diveLogs;
		}

		/// <summary>
		/// Switch type 1 takes priority over circuit mode: (mode 1, switch 1) gives 4, (mode 1,
		/// switch 0) gives 1, (mode 0, switch 0) gives 5.
		/// </summary>
		private static int getDiveMode(int circuitMode, int circuitSwitchType) {
			int diveMode = 5; //OC Mode is the default...
			if (circuitMode == 1) {
				diveMode = 1; //Basic CC...
			}
			if (circuitSwitchType == 1) {
				diveMode = 4; //VPM Mode...
			}
			return diveMode;
		}

		/// <summary>
		/// Create header from log data for Predator style log.
		/// </summary>
		private DiveLogHeader createPredatorStyleDiveLogHeader(byte[] logData, uint offset, int logVersion) {
			// Reads the header fields from the opening block at offset; the fields read for every
			// version lie in bytes 2 to 44, and later fields depend on version and on the
			// selective flag.
			DiveLogHeader header = new DiveLogHeader();
			header.LogVersion = logVersion;
			// Matches the ten-second RECORD_TIME_INCREMENT used for record times.
			header.SampleRateMs = 10000;

			// Big-endian 16-bit: bytes 0x01 and 0x2C give 300, which GetDiveLogs compares against
			// the closing block's number.
			header.DiveNumber = Convert.ToInt32((logData[offset + 2] << 8) | logData[offset + 3]);
			header.GradientFactorLow = logData[offset + 4];
			header.GradientFactorHigh = logData[offset + 5];
			header.SurfaceTime = Convert.ToInt32((logData[offset + 6] << 8) | logData[offset + 7]); // 6&7 surface time hrs, minutes
			header.DepthUnitSystem = logData[offset + 8];
			// Derived from the depth unit byte rather than read from the block.
			header.TempUnitSystem = this.decideTempUnitSystem(header.DepthUnitSystem);
			// One tenth of a volt per unit: byte 40 gives 4.0; the _d100 field gets the same value
			// unchanged.
			header.InternalBatteryVoltage = logData[offset + 9] * 0.1f;
			header.InternalBatteryVoltage_d100 = header.InternalBatteryVoltage;
			header.CnsPercent = Convert.ToInt32((logData[offset + 10] << 8) | logData[offset + 11]);
			// The 24-bit shift of a byte at 0x80 or more makes the int negative; the cast to uint
			// keeps the bit pattern, giving the full 32-bit value.
			header.Timestamp = (uint)((logData[offset + 12] << 24) | (logData[offset + 13] << 16) | (logData[offset + 14] << 8) | logData[offset + 15]);
			header.O2Sensor1Status = Convert.ToBoolean(logData[offset + 16] & O2_SENSOR_1_MASK); // 16
			header.O2Sensor2Status = Convert.ToBoolean(logData[offset + 16] & O2_SENSOR_2_MASK);
			header.O2Sensor3Status = Convert.ToBoolean(logData[offset + 16] & O2_SENSOR_3_MASK);
			// Stored in hundredths: byte 130 gives 1.30.
			header.LowPPO2Setpoint = logData[offset + 17] / 100.0f; // 17
			header.HighPPO2Setpoint = logData[offset + 18] / 100.0f; // 18
			header.FirmwareVersion = logData[offset + 19];
			header.OcGas0O2Percent = logData[offset + 20]; // 20
			header.OcGas1O2Percent = logData[offset + 21]; // 21
			header.OcGas2O2Percent = logData[offset + 22]; // 22
			header.OcGas3O2Percent = logData[offset + 23]; // 23
			header.OcGas4O2Percent = logData[offset + 24]; // 24
			header.CcGas0O2Percent = logData[offset + 25]; // 25
			header.CcGas1O2Percent = logData[offset + 26]; // 26
			header.CcGas2O2Percent = logData[offset + 27]; // 27
			header.CcGas3O2Percent = logData[offset + 28]; // 28
			header.CcGas4O2Percent = logData[offset + 29]; // 29
			header.OcGas0HePercent = logData[offset + 30]; // 30
			header.OcGas1HePercent = logData[offset + 31]; // 31
			header.OcGas2HePercent = logData[offset + 32]; // 32
			header.OcGas3HePercent = logData[offset + 33]; // 33
			header.OcGas4HePercent = logData[offset + 34]; // 34
			header.CcGas0HePercent = logData[offset + 35]; // 35
			header.CcGas1HePercent = logData[offset + 36]; // 36
			header.CcGas2HePercent = logData[offset + 37]; // 37
			header.CcGas3HePercent = logData[offset + 38]; // 38
			header.CcGas4HePercent = logData[offset + 39]; // 39
			header.SwitchUpSetting = logData[offset + 40]; // 40
			header.SwitchUpDepth = logData[offset + 41]; // 41
			header.SwitchDownSetting = logData[offset + 42]; // 42
			header.SwitchDownDepth = logData[offset + 43]; // 43
			header.O2SensorMode = logData[offset + 44]; // 44
			// Fields from byte 47 onwards are only read for version 5 and later, so older headers
			// keep their defaults for them.
			if (logVersion >= 5) {
				header.SurfacePressure = Convert.ToInt32((logData[offset + HEADER_SURFACE_PRESSURE_1ST_BYTE_OFFSET] << 8) | logData[offset + HEADER_SURFACE_PRESSURE_2ND_BYTE_OFFSET]);
				header.ErrorFlags0 = new List<bool>();
				// Error flags at byte 49 and acknowledgements at byte 58 are read through the
				// footer constants, which hold the same positions as the header ones.
				header.ErrorFlags0.AddRange(DiveLogUtil.getErrorCodes(logData, offset + FOOTER_ERRORFLAGS_OFFSET));
				header.ErrorAcks0 = new List<bool>();
				header.ErrorAcks0.AddRange(DiveLogUtil.getErrorCodes(logData, offset + FOOTER_ERRORACKS_OFFSET));
				header.CurrentEventLogNumber = logData[offset + HEADER_CURRENT_EVENT_LOG_NUMBER_OFFSET];
				header.DecoModel = logData[offset + HEADER_DECO_MODEL_OFFSET];
				header.VpmbConservatism = logData[offset + HEADER_VPMD_CONSERVATISM_OFFSET];
				// Any nonzero byte counts as true.
				header.SolenoidDepthCompensation = (logData[offset + HEADER_SOLENOID_DEPTH_COMPENSATION_OFFSET] == 0 ? false : true);
				header.OcMinimumPPO2 = logData[offset + HEADER_OC_MINIMUM_PPO2_OFFSET] / 100.0f;
				header.OcMaximumPPO2 = logData[offset + HEADER_OC_MAXIMUM_PPO2_OFFSET] / 100.0f;
				header.OcDecoPPO2 = logData[offset + HEADER_OC_DECO_PPO2_OFFSET] / 100.0f;
				header.CcMinimumPPO2 = logData[offset + HEADER_CC_MINIMUM_PPO2_OFFSET] / 100.0f;
				header.CcMaximumPPO2 = logData[offset + HEADER_CC_MAXIMUM_PPO2_OFFSET] / 100.0f;
				header.SensorDisplay = logData[offset + HEADER_SENSOR_DISPLAY_OFFSET];
				header.DecoViolatedDisplayed = (logData[offset + HEADER_DECO_VIOLATED_DISPLAY_OFFSET] == 0 ? false : true);
				header.LastStopDepth = logData[offset + HEADER_LAST_STOP_DEPTH_OFFSET];
				header.EndDiveDelay = Convert.ToInt32((logData[offset + HEADER_END_DIVE_DELAY_1ST_BYTE_OFFSET] << 8) | logData[offset + HEADER_END_DIVE_DELAY_2ND_BYTE_OFFSET]);
				header.ClockFormat = logData[offset + HEADER_CLOCK_FORMAT_OFFSET];
				header.TitleColor = logData[offset + HEADER_TITLE_COLOUR_OFFSET];
				header.ShowOCOnlyPPO2 = (logData[offset + HEADER_SHOW_OC_ONLY_PPO2_OFFSET] == 0 ? false : true);
				header.Salinity = Convert.ToInt32((logData[offset + HEADER_SALINITY_1ST_BYTE_OFFSET] << 8) | logData[offset + HEADER_SALINITY_2ND_BYTE_OFFSET]);
						
				// Calibration data (bytes 85 to 95) is only read for selective dumps.
				if (DiveLogUtil.isSelectiveDive(logData)) {
					header.Gfs = logData[offset + HEADER_GFS_OFFSET];
					header.Sensor1Calibrated = Convert.ToBoolean(logData[offset + HEADER_SENSORS_CALIBRATED_OFFSET] & 0x01);
					header.Sensor2Calibrated = Convert.ToBoolean(logData[offset + HEADER_SENSORS_CALIBRATED_OFFSET] & 0x02);
					header.Sensor3Calibrated = Convert.ToBoolean(logData[offset + HEADER_SENSORS_CALIBRATED_OFFSET] & 0x04);
					header.Sensor1CalibrationValue = Convert.ToInt32((logData[offset + HEADER_SENSOR_1_CALIBRATION_VALUE_1ST_BYTE_OFFSET] << 8) | logData[offset + HEADER_SENSOR_1_CALIBRATION_VALUE_2ND_BYTE_OFFSET]);
					header.Sensor2CalibrationValue = Convert.ToInt32((logData[offset + HEADER_SENSOR_2_CALIBRATION_VALUE_1ST_BYTE_OFFSET] << 8) | logData[offset + HEADER_SENSOR_2_CALIBRATION_VALUE_2ND_BYTE_OFFSET]);
					header.Sensor3CalibrationValue = Convert.ToInt32((logData[offset + HEADER_SENSOR_3_CALIBRATION_VALUE_1ST_BYTE_OFFSET] << 8) | logData[offset + HEADER_SENSOR_3_CALIBRATION_VALUE_2ND_BYTE_OFFSET]);
					header.Sensor1ADCOffset = logData[offset + HEADER_1ADC_OFFSET];
					header.Sensor2ADCOffset = logData[offset + HEADER_2ADC_OFFSET];
					header.Sensor3ADCOffset = logData[offset + HEADER_3ADC_OFFSET];
				}
				header.Co2TempEnabled = logData[offset + HEADER_CO2_TEMP_ENABLED_OFFSET];
				header.Co2TempWarmupFlags = logData[offset + HEADER_CO2_TEMP_WARMUP_FLAGS_OFFSET];
				header.Co2TempReadyFlags = logData[offset + HEADER_CO2_TEMP_READY_FLAGS_OFFSET];
				header.Co2TempScrubberState = logData[offset + HEADER_CO2_TEMP_SCRUBBER_STATE_OFFSET];
				header.Co2TempCurrentRct = Convert.ToInt32((logData[offset + HEADER_CO2_TEMP_CURRENT_RCT_1ST_BYTE_OFFSET] << 8) | logData[offset + HEADER_CO2_TEMP_CURRENT_RCT_2ND_BYTE_OFFSET]);
				header.Co2TempCurrentRst = Convert.ToInt32((logData[offset + HEADER_CO2_TEMP_CURRENT_RST_1ST_BYTE_OFFSET] << 8) | logData[offset + HEADER_CO2_TEMP_CURRENT_RST_2ND_BYTE_OFFSET]);
				header.Co2TempMinimumRct = Convert.ToInt32((logData[offset + HEADER_CO2_TEMP_MINIMUM_RCT_1ST_BYTE_OFFSET] << 8) | logData[offset + HEADER_CO2_TEMP_MINIMUM_RCT_2ND_BYTE_OFFSET]);
				header.Co2TempMinimumRctDiveMinutes = Convert.ToInt32((logData[offset + HEADER_CO2_TEMP_MINIMUM_RCT_DIVE_MINUTES_1ST_BYTE_OFFSET] << 8) | logData[offset + HEADER_CO2_TEMP_MINIMUM_RCT_DIVE_MINUTES_2ND_BYTE_OFFSET]);
				header.Co2TempMinimumRst = Convert.ToInt32((logData[offset + HEADER_CO2_TEMP_MIMIMUM_RST_1ST_BYTE_OFFSET] << 8) | logData[offset + HEADER_CO2_TEMP_MIMIMUM_RST_2ND_BYTE_OFFSET]);
				// Reads bytes 110 and 111, the two bytes after the minimum RST value.
				header.Co2TempMinimumRstDiveMinutes = Convert.ToInt32((logData[offset + (HEADER_CO2_TEMP_MIMIMUM_RST_2ND_BYTE_OFFSET+1)] << 8) | logData[offset + (HEADER_CO2_TEMP_MIMIMUM_RST_2ND_BYTE_OFFSET+2)]);
				// Later overwritten by each sample record in GetDiveLogs.
				header.Mode = logData[offset + HEADER_MODE_OFFSET];
				header.BatteryType = logData[offset + HEADER_BATTERY_TYPE_OFFSET];
			}
			// Samples use the same unit system as the depth setting.
			header.DiveSampleUnitSystem = header.DepthUnitSystem;
			return header;
		}

		/// <summary>
		/// Depth unit 1 maps to 3 and every other value, including 0, maps to 2.
		/// </summary>
		private int decideTempUnitSystem(int depthUnitSystem) {
			if (depthUnitSystem == 1) {
				return 3;
			}
			return 2;
		}

		/// <summary>
		/// Create footer from log data for Predator style log.
		/// </summary>
		private DiveLogFooter createPredatorStyleDiveLogFooter(byte[] logData, uint offset, int logVersion, int TempUnitSystem) {
			// Reads the footer from the closing block at offset; the core fields are read for
			// every version, and further fields are added for version 4 and for version 5.
			DiveLogFooter footer = new DiveLogFooter();
			footer.LogVersion = logVersion;

			footer.MaxDiveDepth = Convert.ToInt32((logData[offset + 4] << 8) | logData[offset + 5]);
			// Stored as minutes and converted: 45 gives 2700 seconds.
			footer.DiveTimeInSeconds = Convert.ToInt32((logData[offset + 6] << 8) | logData[offset + 7]) * 60;
			footer.InternalBatteryVoltage = logData[offset + 9] * 0.1f;
			footer.CnsPercent = Convert.ToInt32((logData[offset + 10] << 8) | logData[offset + 11]);
			footer.InternalBatteryVoltage_d100 = footer.InternalBatteryVoltage;
			// Uses the header offsets 12 to 15, which are the same positions as the footer
			// timestamp constants.
			footer.Timestamp = (uint)((logData[offset + HEADER_TIME_STAMP_OFFSET_1ST_BYTE] << 24) | (logData[offset + HEADER_TIME_STAMP_OFFSET_2ND_BYTE] << 16) | (logData[offset + HEADER_TIME_STAMP_OFFSET_3RD_BYTE] << 8) | logData[offset + HEADER_TIME_STAMP_OFFSET_4TH_BYTE]);
			footer.O2Sensor1Status = Convert.ToBoolean(logData[offset + HEADER_O2_SENSOR_STATUS_OFFSET] & O2_SENSOR_1_MASK);
			footer.O2Sensor2Status = Convert.ToBoolean(logData[offset + HEADER_O2_SENSOR_STATUS_OFFSET] & O2_SENSOR_2_MASK);
			footer.O2Sensor3Status = Convert.ToBoolean(logData[offset + HEADER_O2_SENSOR_STATUS_OFFSET] & O2_SENSOR_3_MASK);
			footer.LowPPO2Setpoint = logData[offset + HEADER_LOW_PPO2_SET_POINT_OFFSET] / 100.0f;
			footer.HighPPO2Setpoint = logData[offset + HEADER_HIGH_PPO2_SET_POINT_OFFSET] / 100.0f;
			footer.OcGas0O2Percent = logData[offset + HEADER_OC_GAS_0_O2PERCENT_OFFSET];
			footer.OcGas1O2Percent = logData[offset + HEADER_OC_GAS_1_O2PERCENT_OFFSET];
			footer.OcGas2O2Percent = logData[offset + HEADER_OC_GAS_2_O2PERCENT_OFFSET];
			footer.OcGas3O2Percent = logData[offset + HEADER_OC_GAS_3_O2PERCENT_OFFSET];
			footer.OcGas4O2Percent = logData[offset + HEADER_OC_GAS_4_O2PERCENT_OFFSET];
			footer.CcGas0O2Percent = logData[offset + HEADER_CC_GAS_0_O2PERCENT_OFFSET];
			footer.CcGas1O2Percent = logData[offset + HEADER_CC_GAS_1_O2PERCENT_OFFSET];
			footer.CcGas2O2Percent = logData[offset + HEADER_CC_GAS_2_O2PERCENT_OFFSET];
			footer.CcGas3O2Percent = logData[offset + HEADER_CC_GAS_3_O2PERCENT_OFFSET];
			footer.CcGas4O2Percent = logData[offset + HEADER_CC_GAS_4_O2PERCENT_OFFSET];
			footer.OcGas0HePercent = logData[offset + HEADER_OC_GAS_0_HEPERCENT_OFFSET];
			footer.OcGas1HePercent = logData[offset + HEADER_OC_GAS_1_HEPERCENT_OFFSET];
			footer.OcGas2HePercent = logData[offset + HEADER_OC_GAS_2_HEPERCENT_OFFSET];
			footer.OcGas3HePercent = logData[offset + HEADER_OC_GAS_3_HEPERCENT_OFFSET];
			footer.OcGas4HePercent = logData[offset + HEADER_OC_GAS_4_HEPERCENT_OFFSET];
			footer.CcGas0HePercent = logData[offset + HEADER_CC_GAS_0_HEPERCENT_OFFSET];
			footer.CcGas1HePercent = logData[offset + HEADER_CC_GAS_1_HEPERCENT_OFFSET];
			footer.CcGas2HePercent = logData[offset + HEADER_CC_GAS_2_HEPERCENT_OFFSET];
			footer.CcGas3HePercent = logData[offset + HEADER_CC_GAS_3_HEPERCENT_OFFSET];
			footer.CcGas4HePercent = logData[offset + HEADER_CC_GAS_4_HEPERCENT_OFFSET];
			footer.SwitchUpSetting = logData[offset + HEADER_SWITCH_UP_SETTING_OFFSET];
			footer.SwitchUpDepth = logData[offset + HEADER_SWITCH_UP_DEPTH_OFFSET];
			footer.SwitchDownSetting = logData[offset + HEADER_SWITCH_DOWN_SETTING_OFFSET];
			footer.SwitchDownDepth = logData[offset + HEADER_SWITCH_DOWN_DEPTH_OFFSET];
			footer.O2SensorMode = logData[offset + HEADER_O2_SENSOR_MODE_OFFSET];
			// Bytes 45 and 46 of the closing block.
			footer.GradientFactorLow = logData[offset + FOOTER_GRADIENT_FACTOR_LOW_OFFSET];
			footer.GradientFactorHigh = logData[offset + FOOTER_GRADIENT_FACTOR_HIGH_OFFSET];
			// Surface pressure, event log number, average depth and error flags exist only from
			// version 4 on.
			if (logVersion >= 4) {
				// Read as a single byte here, while the header reads surface pressure as two bytes
				// at 47 and 48.
				footer.SurfacePressure = logData[offset + FOOTER_SURFACEPRESSURE_OFFSET];
				footer.CurrentEventLogNumber = logData[offset + HEADER_CURRENT_EVENT_LOG_NUMBER_OFFSET];
				// Bytes 67 and 68 big-endian: 0x00 and 0xC8 give 200.
				footer.AverageDiveDepth = Convert.ToInt32((logData[offset + HEADER_DECO_MODEL_OFFSET] << 8) | logData[offset + HEADER_VPMD_CONSERVATISM_OFFSET]);
				footer.ErrorFlags0 = new List<bool>();
				footer.ErrorFlags0.AddRange(DiveLogUtil.getErrorCodes(logData, offset + FOOTER_ERRORFLAGS_OFFSET));
				footer.ErrorAcks0 = new List<bool>();
				footer.ErrorAcks0.AddRange(DiveLogUtil.getErrorCodes(logData, offset + FOOTER_ERRORACKS_OFFSET));
			}
			// CO2 and calibration fields are only read from version 5 on, with calibration also
			// needing a selective dump.
			if (logVersion >= 5) {
				if (DiveLogUtil.isSelectiveDive(logData)) {
					footer.Gfs = logData[offset + FOOTER_GFS_OFFSET];
					footer.Sensor1Calibrated = Convert.ToBoolean(logData[offset + FOOTER_SENSORCALIBRATED_OFFSET] & 0x01);
					footer.Sensor2Calibrated = Convert.ToBoolean(logData[offset + FOOTER_SENSORCALIBRATED_OFFSET] & 0x02);
					footer.Sensor3Calibrated = Convert.ToBoolean(logData[offset + FOOTER_SENSORCALIBRATED_OFFSET] & 0x04);
					footer.Sensor1CalibrationValue = Convert.ToInt32((logData[offset + FOOTER_SENSOR1CALIBRATIONVALUE_1ST_BYTE_OFFSET] << 8) | logData[offset + FOOTER_SENSOR1CALIBRATIONVALUE_2ND_BYTE_OFFSET]);
					footer.Sensor2CalibrationValue = Convert.ToInt32((logData[offset + FOOTER_SENSOR2CALIBRATIONVALUE_1ST_BYTE_OFFSET] << 8) | logData[offset + FOOTER_SENSOR2CALIBRATIONVALUE_2ND_BYTE_OFFSET]);
					footer.Sensor3CalibrationValue = Convert.ToInt32((logData[offset + FOOTER_SENSOR3CALIBRATIONVALUE_1ST_BYTE_OFFSET] << 8) | logData[offset + FOOTER_SENSOR3CALIBRATIONVALUE_2ND_BYTE_OFFSET]);
					footer.Sensor1ADCOffset = logData[offset + FOOTER_SENSOR1ADCOFFSET_OFFSET];
					footer.Sensor2ADCOffset = logData[offset + FOOTER_SENSOR2ADCOFFSET_OFFSET];
					footer.Sensor3ADCOffset = logData[offset + FOOTER_SENSOR3ADCOFFSET_OFFSET];
				}
				footer.Co2TempEnabled = logData[offset + FOOTER_CO2TEMPENABLED_OFFSET];
				footer.Co2TempWarmupFlags = logData[offset + FOOTER_CO2TEMPWARMUPFLAGS_OFFSET];
				footer.Co2TempReadyFlags = logData[offset + FOOTER_CO2TEMPREADYFLAGS_OFFSET];
				footer.Co2TempScrubberState = logData[offset + FOOTER_CO2TEMPSCRUBBERSTATE_OFFSET];
				footer.Co2TempCurrentRct = Convert.ToInt32((logData[offset + FOOTER_CO2TEMPCURRENTRCT_1ST_BYTE_OFFSET] << 8) | logData[offset + FOOTER_CO2TEMPCURRENTRCT_2ND_BYTE_OFFSET]);
				footer.Co2TempCurrentRst = Convert.ToInt32((logData[offset + FOOTER_CO2TEMPCURRENTRST_1ST_BYTE_OFFSET] << 8) | logData[offset + FOOTER_CO2TEMPCURRENTRST_2ND_BYTE_OFFSET]);
				footer.Co2TempMinimumRct = Convert.ToInt32((logData[offset + FOOTER_CO2TEMPMINIMUMRCT_1ST_BYTE_OFFSET] << 8) | logData[offset + FOOTER_CO2TEMPMINIMUMRCT_2ND_BYTE_OFFSET]);
				footer.Co2TempMinimumRctDiveMinutes = Convert.ToInt32((logData[offset + FOOTER_CO2TEMPMINIMUMRCTDIVEMINUTES_1ST_BYTE_OFFSET] << 8) | logData[offset + FOOTER_CO2TEMPMINIMUMRCTDIVEMINUTES_2ND_BYTE_OFFSET]);
				footer.Co2TempMinimumRst = Convert.ToInt32((logData[offset + FOOTER_CO2TEMPMINIMUMRST_1ST_BYTE_OFFSET] << 8) | logData[offset + FOOTER_CO2TEMPMINIMUMRST_2ND_BYTE_OFFSET]);
				footer.Co2TempMinimumRstDiveMinutes = Convert.ToInt32((logData[offset + FOOTER_CO2TEMPMINIMUMRSTDIVEMINUTES_1ST_BYTE_OFFSET] << 8) | logData[offset + FOOTER_CO2TEMPMINIMUMRSTDIVEMINUTES_2ND_BYTE_OFFSET]);
			}
			// Read for every version, unlike the header, which reads Mode only from version 5.
			footer.Mode = logData[offset + FOOTER_MODE_OFFSET];
			// Passed in from the header because the closing block does not carry it.
			footer.TempUnitSystem = TempUnitSystem;
			footer.FirmwareVersion = "";
			return footer;
		}

		/// <summary>
		/// Build DiveLogRecord instance from log data.
		/// </summary>
		private DiveLogRecord predatorStyleDiveLogRecord(byte[] logData, uint offset, int logVersion) {
			// Decodes one sample step at offset; bytes 0 to 15 are read for every version, and
			// selective dumps also read bytes 16 to 30.
			DiveLogRecord record = new DiveLogRecord();
			// Tenths of a unit: bytes 0x01 and 0xF4 give 500, so depth 50.0.
			record.Depth = Convert.ToInt32((logData[offset + 0] << 8) | logData[offset + 1]) * 0.1f; // 0 & 1
			record.NextStopDepth = Convert.ToInt32((logData[offset + 2] << 8) | logData[offset + 3]); // 2 & 3
			record.TimeToSurface = Convert.ToInt32((logData[offset + 4] << 8) | logData[offset + 5]); // 4 & 5
			// Hundredths: byte 130 gives 1.30.
			record.AveragePPO2 = logData[offset + 6] * 0.01f;// 6          
			record.CurrentGasO2Percent = logData[offset + 7]; // 7
			record.CurrentGasHePercent = logData[offset + 8]; // 8
			// Byte 11 packs flags: bit 0 gas switch, bit 1 external PPO2, bit 2 setpoint type,
			// bits 6 and 7 solenoid count. For 0xC5 these give true, 0, 1 and 3.
			record.GasSwitchNeeded = Convert.ToBoolean(logData[offset + 11] & PREDATOR_FRMT_6_GASSWITCH_MASK); // 11                        
			record.ExternalPPO2 = (int)(logData[offset + 11] >> 1 & PREDATOR_FRMT_6_EXTERNALPPO2_MASK);
			record.SetPointType = (int)(logData[offset + 11] >> 2 & PREDATOR_FRMT_6_SETPOINTTYPE_MASK);
			record.SolenoidFiredCount = (int)(logData[offset + 11] >> 6 & PREDATOR_FRMT_6_SOLENOIDFIREDCOUNT_MASK);
			// Byte 13 of the row, the same position as PREDATOR_FRMT_6_WATERTEMPERATURE_OFFSET.
			record.WaterTemperature = logData[offset + FOOTER_TIMESTAMP_2ND_BYTE_OFFSET];//Pos TP
			
			record.sensor0_data = "";
			record.sensor1_data = "";
			record.gasTimeData = "";
			record.sac_data = "";

			// Bit 3 of byte 11, set for every version; for version 4 and later it is set again
			// below from the same bit.
			record.CircuitSwitchType = Convert.ToInt32(logData[offset + PREDATOR_FRMT_6_GAS_OFFSET] >> 3 & PREDATOR_FRMT_6_CIRCUIT_MASK);

			// Before version 4 the whole of byte 12 is the circuit mode; from version 4 on, byte
			// 12 holds sensor 1 millivolts and the mode moves to bit 4 of byte 11.
			if (logVersion < 4) {
				record.CircuitMode = logData[offset + FOOTER_TIMESTAMP_1ST_BYTE_OFFSET];
			}
			else {
				record.CircuitSwitchType = (int)(logData[offset + PREDATOR_FRMT_6_GAS_OFFSET] >> 3 & PREDATOR_FRMT_6_CIRCUIT_MASK);
				// For byte 11 = 0x18 both switch type and circuit mode are 1, which getDiveMode
				// turns into 4.
				record.CircuitMode = (int)(logData[offset + PREDATOR_FRMT_6_GAS_OFFSET] >> 4 & PREDATOR_FRMT_6_CIRCUIT_MASK);
				record.Sensor1Millivolts = logData[offset + FOOTER_TIMESTAMP_1ST_BYTE_OFFSET];
				record.Sensor2Millivolts = logData[offset + FOOTER_TIMESTAMP_3RD_BYTE_OFFSET];
				record.Sensor3Millivolts = logData[offset + FOOTER_TIMESTAMP_4TH_BYTE_OFFSET];
			}

			// Before version 5 both next stop time and no-deco limit are always read.
			if (logVersion < 5) {
				record.NextStopTime = logData[offset + LOGRECORD_5_NEXTSTOPTIME_OFFSET];
				record.CurrentNoDecoLimit = logData[offset + LOGRECORD_5_CURRENTNODECOLIMIT];
			} else {
				// From version 5 on, byte 9 is read as the no-deco limit when there is no next
				// stop and as the next stop time otherwise, so only one of the two is set.
				if (record.NextStopDepth == 0) {
					// No deco if next stop depth is 0
					record.CurrentNoDecoLimit = logData[offset + PREDATOR_FRMT_6_CURRENTNODECOLIMIT_OFFSET];
				}
				else {
					record.NextStopTime = logData[offset + LOGRECORD_5_NEXTSTOPTIME_OFFSET];
				}
				// Adds 255 to the byte before dividing by 100: byte 100 gives 3.55. Selective
				// dumps replace this value below.
				record.BatteryVoltage = (logData[offset + PREDATOR_FRMT_6_BATTERYVOLTAGE_OFFSET] + PREDATOR_FRMT_6_BATTERYVOLTAGE_MASK) / 100.0f;
				// Decode Selective data under certain criteria...
				if (DiveLogUtil.isSelectiveDive(logData)) {
					// Selective version 5 and later fields come from bytes 18 to 26, read through
					// header constants that hold those positions.
					record.CurrentPPO2SetPoint = logData[(int)offset + HEADER_HIGH_PPO2_SET_POINT_OFFSET];
					if (logVersion > 6) {
						// Bytes 27 and 28 form a 16-bit word: the top four bits are kept in place
						// as battery, and the low twelve bits are doubled as pressure. For 0x30FA,
						// battery is 0x3000 and pressure is 500.
						int wai_0_hi = Convert.ToInt32((logData[(int)offset + HEADER_CC_GAS_2_O2PERCENT_OFFSET] << 8) | logData[(int)offset + HEADER_CC_GAS_3_O2PERCENT_OFFSET]);
						record.sensor0_data = DiveLogUtil.ParseTankMessage(wai_0_hi);
						record.WAISensor0Battery = wai_0_hi & (0xF << 12);
						record.WAISensor0Pressure = (wai_0_hi & 0xFFF) << 1;

						// Byte 21 holds the gas time remaining, stored raw and also turned into
						// text.
						int gasTime = Convert.ToInt32(logData[(int)offset + HEADER_OC_GAS_1_O2PERCENT_OFFSET]);
						record.gasTimeData = DiveLogUtil.ParseGasTimeMessage(gasTime);
						record.WAISensorGasTimeRemaining = gasTime;
						
						// Bytes 19 and 20 carry sensor 1, split the same way as sensor 0.
						int wai_1_hi = Convert.ToInt32((logData[(int)offset + HEADER_FIRMWARE_VERSION_OFFSET] << 8) | logData[(int)offset + HEADER_OC_GAS_0_O2PERCENT_OFFSET]);
						record.sensor1_data = DiveLogUtil.ParseTankMessage(wai_1_hi);
						record.WAISensor1Battery = wai_1_hi & (0xF << 12);
						record.WAISensor1Pressure = ((wai_1_hi & 0xFFF) << 1);
					}
					else {
						// Versions 5 and 6 use bytes 19 to 21 for backlight and light level
						// instead of the sensor data.
						record.BacklightCurrent = logData[(int)offset + HEADER_FIRMWARE_VERSION_OFFSET];
						record.LightLevelReading = Convert.ToInt32((logData[(int)offset + HEADER_OC_GAS_0_O2PERCENT_OFFSET] << 8) | logData[(int)offset + HEADER_OC_GAS_1_O2PERCENT_OFFSET]);
					}
					// Bytes 22 to 26: CNS, deco ceiling, GF99 and a 16-bit AtPlusFive value.
					record.CentralNervousSystemPercentage = logData[(int)offset + HEADER_OC_GAS_2_O2PERCENT_OFFSET];
					record.DecoCeiling = logData[(int)offset + HEADER_OC_GAS_3_O2PERCENT_OFFSET];
					record.Gf99 = logData[(int)offset + HEADER_OC_GAS_4_O2PERCENT_OFFSET];
					record.AtPlusFive = Convert.ToInt32((logData[(int)offset + HEADER_CC_GAS_0_O2PERCENT_OFFSET] << 8) | logData[(int)offset + HEADER_CC_GAS_1_O2PERCENT_OFFSET]);
				}
			}

			// Selective Stuff...
			if (DiveLogUtil.isSelectiveDive(logData)) {
				// Applies to selective dumps of any version and replaces the value set above:
				// bytes 16 and 17, e.g. 0x01 and 0x9A, give 410, so 4.10.
				record.BatteryVoltage = ((logData[(int)offset + PREDATOR_FRMT_6_SELECTIVE_BATTERYVOLTAGE_1ST_BYTE_OFFSET] << 8) | logData[(int)offset + PREDATOR_FRMT_6_SELECTIVE_BATTERYVOLTAGE_2ND_BYTE_OFFSET]) / 100.0f;
			}

			if (logVersion > 6) {
				// For version 7 and later, selective or not, bytes 29 and 30 form the SAC in
				// hundredths: 0x04 and 0xB0 give 1200, so 12.0.
				int sacData = Convert.ToInt32((logData[(int)offset + HEADER_CC_GAS_4_O2PERCENT_OFFSET] << 8) | (logData[(int)offset + HEADER_OC_GAS_0_HEPERCENT_OFFSET]));
				record.sac_data = DiveLogUtil.ParseSacMessage(sacData);
				record.SAC = sacData*0.01f;
			}
			return record;
		}

		/// <summary>
		/// Returns a default FinalLog unless the record starting 128 bytes before the end begins
		/// with 0xFFFD, in which case its fields are filled in.
		/// </summary>
		public FinalLog GetFinalLog(byte[] logData) {
			FinalLog finalLog = new FinalLog();

			long offset = logData.Length - FINAL_RECORD_LENGTH;
			if (logData != null && 
				Convert.ToUInt32((logData[offset] << 8) | logData[offset+1]) == FINAL_RECORD_ID) {
				int logVersion = DiveLogUtil.GetLogVersion(logData);

				finalLog = new FinalLog();
				// Bytes 2 to 5 big-endian; a top byte of 0x80 or more makes the int negative, and
				// the uint cast restores the full value.
				int serialNum = (logData[offset + 2] << 24) | (logData[offset + 3] << 16) | (logData[offset + 4] << 8) | (logData[offset + 5]);
				finalLog.ComputerSerialNum = (uint)serialNum;
				// A 24-bit big-endian address from bytes 6 to 8.
				finalLog.NextEEPROMAddress = Convert.ToUInt32((logData[offset + 6] << 16) | (logData[offset + 7] << 8) | (logData[offset + 8]));
				finalLog.LogChecksum = logData[offset + 9];
				finalLog.SoftwareVersion = logData[offset + 10];
				finalLog.ComputerModel = logData[offset + 11];
				finalLog.LogVersion = logVersion;
				finalLog.Product = DiveLogUtil.GetProduct(logData);
				// Bytes 14 and 15 big-endian.
				finalLog.Features = Convert.ToInt32((logData[offset + 14] << 8) | (logData[offset + 15]));
			}
			return finalLog;
		}

		#endregion Methods
	}
}
