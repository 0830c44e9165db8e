using System;


namespace Assets.Scripts.DiveLogParser.Decider {

	/**
	 * The raw log is inspected byte by byte instead of being deserialized 
	 * as a whole. A log can be dumped to .txt for inspection like this: 
	 *   xxd my_log.raw my_log.txt
	 */

	/**
	 * The descriminator inspects the log and internally decides what kind of log 
	 * it is then responds with the right type for the parsers .
	 */
	public class RawDiveLogDescriminator {

		public const byte PNF_FIRST_BYTE  = 0x10; 
		public const byte PNF_SECOND_BYTE = 0xFF; 
		public const uint PNF_VERSION_OFFSET = 0x90;

		public static RawDiveLogType WhatKindIsThis(byte[] rawLogBytes) {

			if (rawLogBytes == null) {
				throw new ArgumentNullException("Descriminator can't decide if there is no data to decide with!");
			}


			/* Look for the offset at which the log structures start. The FIRST_BYTE 
			 * and SECOND_BYTE delineate the start of the dive log structure. */
			int offset = getPnfLogOffset(rawLogBytes);

			// With no marker found, the log is treated as the selective kind.
			if (offset < 0) {
				return new RawDiveLogType{ Type = RawDiveLogType.SELECTIVE };
			}


			return fromPNFVersion(offset, rawLogBytes);
		}

		/* Never know when the first structure will be. */
		private static int getPnfLogOffset(byte[] rawLog) {
			// Markers are only checked at multiples of 32, and the first match wins. The i + 1
			// bound keeps the second-byte read inside the array, and logs shorter than 2 bytes
			// return -1.
			for (int i = 0; i + 1 < rawLog.Length; i+= 32) {

				if (rawLog[i ] == PNF_FIRST_BYTE && 
					rawLog[i + 1] == PNF_SECOND_BYTE) { return i; }
			}

			return -1; /* Invalid */
		}

		private static RawDiveLogType fromPNFVersion(int offset, byte[] logdata) {

			// The version byte sits 0x90 (144) bytes after the marker. For example, a marker at 32
			// means byte 176 is read.
			byte version = logdata[offset + PNF_VERSION_OFFSET];
			switch(version) {

			case 0x07:
				return new RawDiveLogType { Type = RawDiveLogType.PNF_V7 };

			case 0x08:
				return new RawDiveLogType { Type = RawDiveLogType.PNF_V8 };

			case 0x09:
				return new RawDiveLogType { Type = RawDiveLogType.PNF_V9 };

			case 0x0A:
				return new RawDiveLogType { Type = RawDiveLogType.PNF_V10 };

			case 0x0B:
				return new RawDiveLogType { Type = RawDiveLogType.PNF_V11 };
			
			case 0x0C:
				return new RawDiveLogType { Type = RawDiveLogType.PNF_V12 };

			// Values above 0x0C map to V12 (e.g. 0x0D), and anything below 0x07 maps to V7 (e.g.
			// 0x05).
			default:
				/* Newer unknown versions use the most recent format, 
				 * anything older falls back to PNFv7. */
				if (version > 0x0C) {
					return new RawDiveLogType { Type = RawDiveLogType.PNF_V12 };				
				}


				return new RawDiveLogType { Type = RawDiveLogType.PNF_V7 };
			}
		}
	}
}
