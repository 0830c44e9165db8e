/*
 * Keeps a V9 log's dive number, hardware type, start and end times and database version in one
 * string-keyed dictionary. Read-only properties look each value up and cast it back.
 */
using System.Collections.Generic;

namespace Assets.Scripts.DiveLogParser.Metadata {
	public class PNFv9MetaData : IDiveLogMetaData {

		public const string DIVE_NUMBER_KEY   = "DIVE_NUMBER_KEY";
		public const string HARDWARE_TYPE_KEY = "HARDWARE_TYPE_KEY";
		public const string DIVE_START_TIME   = "DIVE_START_TIME";
		public const string DIVE_END_TIME     = "DIVE_END_TIME";
		public const string DB_VERSION        = "DB_VERSION";

		/// <summary>
		/// This is the first metadata version with no serial-number key. Replacing the dictionary
		/// is allowed, but each getter still needs its key to hold a boxed uint, or a string for
		/// the hardware type.
		/// </summary>
		public Dictionary<string, object> metadata { get; set; }
	
		public PNFv9MetaData(uint   diveNumber, 
							 string hardwareType, 
							 uint   diveStartTime, 
							 uint   diveEndTime, 
							 uint   dbVersion) {

			metadata = new Dictionary<string, object>
			{ 
				{ DIVE_NUMBER_KEY,   diveNumber   },
				{ HARDWARE_TYPE_KEY, hardwareType },
				{ DIVE_START_TIME,   diveStartTime},
				{ DIVE_END_TIME,     diveEndTime  },
				{ DB_VERSION,		 dbVersion    }
			};
		}

		public uint DiveNumber {
			get{ return (uint)metadata[DIVE_NUMBER_KEY]; }
		}

		public string HardwareType{
			get{ return (string)metadata[HARDWARE_TYPE_KEY]; }
		}

		public uint DiveStartTime {
			get{ return (uint)metadata[DIVE_START_TIME]; }
		}

		public uint DiveEndTime {
			get{ return (uint)metadata[DIVE_END_TIME]; }
		}

		public uint DbVersion {
			get{ return (uint)metadata[DB_VERSION]; }
		}
	}
}
