/*
 * Keeps a V8 log's dive number, serial number, hardware type, start and end times and database
 * version in a string-keyed dictionary. Read-only properties read them back by key with a cast.
 */
using System.Collections.Generic;

namespace Assets.Scripts.DiveLogParser.Metadata {
	public class PNFv8MetaData : IDiveLogMetaData {

		public const string DIVE_NUMBER_KEY   = "DIVE_NUMBER_KEY";
		public const string SERIAL_NUMBER_KEY = "SERIAL_NUMBER_KEY";
		public const string HARDWARE_TYPE_KEY = "HARDWARE_TYPE_KEY";
		public const string DIVE_START_TIME   = "DIVE_START_TIME";
		public const string DIVE_END_TIME     = "DIVE_END_TIME";
		public const string DB_VERSION        = "DB_VERSION";

		/// <summary>
		/// Because the setter is public, the dictionary can be replaced. A getter then throws
		/// KeyNotFoundException on a missing key or InvalidCastException when the stored type
		/// differs.
		/// </summary>
		public Dictionary<string, object> metadata { get; set; }

		public PNFv8MetaData(uint   diveNumber, 
							 uint   serialNumber, 
							 string hardwareType, 
							 uint   diveStartTime, 
							 uint   diveEndTime, 
							 uint   dbVersion) {

			metadata = new Dictionary<string, object>
			{ 
				{ DIVE_NUMBER_KEY,   diveNumber   },
				{ SERIAL_NUMBER_KEY, serialNumber },
				{ HARDWARE_TYPE_KEY, hardwareType },
				{ DIVE_START_TIME,   diveStartTime},
				{ DIVE_END_TIME,     diveEndTime  },
				{ DB_VERSION,		 dbVersion    }
			};
		}

		public uint DiveNumber {
			get{ return (uint)metadata[DIVE_NUMBER_KEY]; }
		}

		/// <summary>
		/// The same serial-number key as in V7 metadata. The factory reads its value from the
		/// filename.
		/// </summary>
		public uint SerialNumber{
			get{ return (uint)metadata[SERIAL_NUMBER_KEY]; }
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
