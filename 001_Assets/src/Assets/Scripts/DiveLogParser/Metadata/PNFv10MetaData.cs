/*
 * Keeps a V10 log's dive number, hardware type, start and end times and database version in one
 * string-keyed dictionary. Each value is exposed through a read-only property that looks it up and
 * casts it back.
 */
using System.Collections.Generic;

namespace Assets.Scripts.DiveLogParser.Metadata {
	public class PNFv10MetaData : IDiveLogMetaData {

		public const string DIVE_NUMBER_KEY   = "DIVE_NUMBER_KEY";
		public const string HARDWARE_TYPE_KEY = "HARDWARE_TYPE_KEY";
		public const string DIVE_START_TIME   = "DIVE_START_TIME";
		public const string DIVE_END_TIME     = "DIVE_END_TIME";
		public const string DB_VERSION        = "DB_VERSION";

		/// <summary>
		/// The setter is public, so callers can swap the dictionary. A getter then throws
		/// KeyNotFoundException if its key is missing, or InvalidCastException if the value is not
		/// a boxed uint.
		/// </summary>
		public Dictionary<string, object> metadata { get; set; }

		public PNFv10MetaData(uint   diveNumber, 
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
