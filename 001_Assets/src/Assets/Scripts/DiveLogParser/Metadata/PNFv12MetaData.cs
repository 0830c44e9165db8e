/*
 * Keeps a V12 log's dive number, hardware type, start and end times and database version in a
 * string-keyed dictionary. Each value is read back through a property that does a lookup and a
 * cast.
 */
using System.Collections.Generic;

namespace Assets.Scripts.DiveLogParser.Metadata {
    public class PNFv12MetaData : IDiveLogMetaData {
		public const string DIVE_NUMBER_KEY     = "DIVE_NUMBER_KEY";
		public const string HARDWARE_TYPE_KEY   = "HARDWARE_TYPE_KEY";
		public const string DIVE_START_TIME     = "DIVE_START_TIME";
		public const string DIVE_END_TIME       = "DIVE_END_TIME";
		public const string DB_VERSION          = "DB_VERSION";

		public Dictionary<string, object> metadata { get; set; }

		public PNFv12MetaData(uint   diveNumber, 
							  string hardwareType, 
							  uint   diveStartTime, 
							  uint   diveEndTime, 
							  uint   dbVersion) {

			// The key strings are identical to those of the V9 to V11 classes, so code reading the
			// dictionary directly sees the same layout for all of these versions.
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
