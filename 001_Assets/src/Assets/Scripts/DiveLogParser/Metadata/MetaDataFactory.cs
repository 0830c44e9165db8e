/*
 * Builds the metadata object that matches a log type from the log's filename, a database version
 * and an optional hardware type. MakeMetaData switches on the type string. For PNF versions it
 * asks DiveLogUtil to read the dive number and start date out of the filename, plus the serial
 * number for V7 and V8 only. It then hands these to the per-version maker. Each maker converts the
 * start DateTime to a uint Unix timestamp with the ToUnixTimeStamp extension and stores an end
 * time of 0. The selective type gets an empty metadata object instead.
 */
using System;

using Assets.Scripts.DiveLogParser.Decider;
using Assets.Scripts.DiveLogParser.Utility;
using Assets.Scripts.Extensions;


namespace Assets.Scripts.DiveLogParser.Metadata {
	
	/**
	* The MetadataFactory is responsible for taking in key data points to
	* return a packed metadata object that is generally interface agnostic.
	*/
	public class MetadataFactory {

		/// <summary>
		/// The type normally comes from the discriminator. The filename is passed to DiveLogUtil
		/// once per value it needs, so up to three times. dbVersion and hardwareType are stored
		/// unchanged, and hardwareType is an empty string when the caller leaves it out.
		/// </summary>
		public static IDiveLogMetaData MakeMetaData(RawDiveLogType rawDiveLogType, 
													string         filename,
													uint           dbVersion,
													string         hardwareType = "") {

			switch(rawDiveLogType.Type) {

			// V7 and V8 are the only metadata types with a serial-number entry, so only these two
			// branches read a serial number from the filename.
			case RawDiveLogType.PNF_V7:
				return MakePNF7MetaData(DiveLogUtil.GetDiveNumberFromFilename(filename),
										DiveLogUtil.GetSerialNumberFromFileName(filename),
										DiveLogUtil.GetDiveDateTimeFromFilename(filename),
										dbVersion,
                                        hardwareType);

			case RawDiveLogType.PNF_V8:
				return MakePNF8MetaData(DiveLogUtil.GetDiveNumberFromFilename(filename),
										DiveLogUtil.GetSerialNumberFromFileName(filename),
                                        DiveLogUtil.GetDiveDateTimeFromFilename(filename),
                                        dbVersion,
                                        hardwareType);

			// From V9 on the metadata has no serial-number entry, so the filename is read for the
			// dive number and the start time only.
			case RawDiveLogType.PNF_V9:
				return MakePNF9MetaData(DiveLogUtil.GetDiveNumberFromFilename(filename),
                                        DiveLogUtil.GetDiveDateTimeFromFilename(filename),
                                        dbVersion,
                                        hardwareType);

			case RawDiveLogType.PNF_V10:
				return MakePNF10MetaData(DiveLogUtil.GetDiveNumberFromFilename(filename),
                                         DiveLogUtil.GetDiveDateTimeFromFilename(filename),
                                         dbVersion,
                                         hardwareType);

			case RawDiveLogType.PNF_V11:
				return MakePNF11MetaData(DiveLogUtil.GetDiveNumberFromFilename(filename),
                                         DiveLogUtil.GetDiveDateTimeFromFilename(filename),
                                         dbVersion,
                                         hardwareType);


			case RawDiveLogType.PNF_V12:
				return MakePNF12MetaData(DiveLogUtil.GetDiveNumberFromFilename(filename),
                                         DiveLogUtil.GetDiveDateTimeFromFilename(filename),
                                         dbVersion,
                                         hardwareType);

			// SELECTIVE logs and any unknown type string get a SelectiveMetaData whose metadata
			// dictionary is not assigned, so it stays null. The filename, dbVersion and
			// hardwareType are ignored on this path.
			case RawDiveLogType.SELECTIVE:
				return new SelectiveMetaData();

			default:
				return new SelectiveMetaData();
			}
		}

		public static IDiveLogMetaData MakePNF7MetaData(uint     diveNumber, 
														uint     serialNumber, 
														DateTime diveStartTime, 
														uint     dbVersion,
														string   hardwareType = "") {

			// The end time is stored as 0. The factory only has the start time taken from the
			// filename, so a later step that knows the end must replace that value.
			return new PNFv7MetaData(diveNumber, 
									 serialNumber,
									 hardwareType, 
									 diveStartTime.ToUnixTimeStamp(), 
									 0, 
									 dbVersion);
		}

		public static IDiveLogMetaData MakePNF8MetaData(uint     diveNumber, 
														uint     serialNumber, 
														DateTime diveStartTime, 
														uint     dbVersion,
														string   hardwareType = "") {

			return new PNFv8MetaData(diveNumber, 
									 serialNumber,
									 hardwareType, 
									 diveStartTime.ToUnixTimeStamp(), 
									 0, 
									 dbVersion);
		}


		public static IDiveLogMetaData MakePNF9MetaData(uint     diveNumber, 
														DateTime diveStartTime, 
														uint     dbVersion,
														string   hardwareType = "") {

			// The timestamp is kept as a uint because the metadata getters unbox with a (uint)
			// cast, which throws InvalidCastException for a boxed value of any other numeric type.
			uint diveStartTimeUnixTs = diveStartTime.ToUnixTimeStamp();
			return new PNFv9MetaData(diveNumber, 
									 hardwareType, 
									 diveStartTimeUnixTs, 
									 0, 
									 dbVersion);
		}


		public static IDiveLogMetaData MakePNF10MetaData(uint	  diveNumber, 
														 DateTime diveStartTime, 
														 uint     dbVersion,
														 string   hardwareType = "") {

			uint diveStartTimeUnixTs = diveStartTime.ToUnixTimeStamp();
			return new PNFv10MetaData(diveNumber, 
									  hardwareType, 
									  diveStartTimeUnixTs, 
									  0, 
									  dbVersion);
		}


		public static IDiveLogMetaData MakePNF11MetaData(uint     diveNumber, 
														 DateTime diveStartTime, 
														 uint     dbVersion,
														 string   hardwareType = "") {

			uint diveStartTimeUnixTs = diveStartTime.ToUnixTimeStamp();
			return new PNFv11MetaData(diveNumber, 
									  hardwareType, 
									  diveStartTimeUnixTs, 
									  0, 
									  dbVersion);
		}


		public static IDiveLogMetaData MakePNF12MetaData(uint     diveNumber, 
                                                         DateTime diveStartTime, 
                                                         uint     dbVersion,
                                                         string   hardwareType = "") {

			uint diveStartTimeUnixTs = diveStartTime.ToUnixTimeStamp();
			return new PNFv12MetaData(diveNumber, 
									  hardwareType, 
									  diveStartTimeUnixTs, 
									  0, 
									  dbVersion);
		}

	}
}
