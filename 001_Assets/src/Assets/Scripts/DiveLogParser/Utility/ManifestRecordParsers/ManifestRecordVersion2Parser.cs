using System;

/**
 * The Log Manifest - Version 2 (8x 32 byte sections, a whole block)
 * The manifest contains among other things, the dive number, the dives' start & end times, some limits and
 * the indexes of the "opening" and "closing" data records for the dive.
 * 
 * The manifest is always at the start of every dive log.
 * 
 * All multi-byte numbers are ordered most significant to least significant from left to right.
 * 
 * 
 * Complete Manifest Record:
 * ---------------------------------------------------------------
 * Field	 		   Type     Start   End 	0-Indexed(start-end)
 * ---------------------------------------------------------------
 * Block Type ID	   byte		0	  1		 0-1
 * Dive Number		   word		2	  3  	 2-3
 * Start Time		   quad		4	  7 	 4-7
 * End Time			   quad		8	  11  	 8-11
 * Dive Time		   quad		12	  15	 12-15
 * Max Depth		   word		16	  17	 16-17
 * Auto Inc. Value	   word		18	  19	 18-19
 * Opening Record Adr.	 quad	 20	  23	 20-23
 * Closing Record Adr.	 quad	 24	  27	 24-27
 * Unit System		   byte	 28	  28	 28-28
 * Temperature		   byte	 29	  29	 29-29
 * Mode                byte  30    30     30-30
 * version             byte  31    31     31-31
 * */

namespace Assets.Scripts.DiveLogParser.Utility.ManifestRecordParsers
{
	/// <summary>
	/// This class reads only the version 2 layout; the manifest's own version byte sits at offset
	/// 31.
	/// </summary>
	public class ManifestRecordVersion2Parser : IManifestRecordParser
	{
		// Manifest offsets
		public const uint MANIFEST_DIVE_NUMBER_OFFSET = 2;
		/// <summary>
		/// Each offset must match the 32-byte layout in the header comment: words take 2 bytes and
		/// quads take 4, so every offset equals the previous offset plus the previous field's
		/// width.
		/// </summary>
		public const uint MANIFEST_START_TIME_OFFSET = 4;
		public const uint MANIFEST_END_TIME_OFFSET = 8;
		public const uint MANIFEST_DIVE_TIME_OFFSET = 12;
		public const uint MANIFEST_MAX_DEPTH_OFFSET = 16;
		public const uint MANIFEST_AUTO_INC_VALUE_OFFSET = 18;
		public const uint MANIFEST_OPENING_RECORD_ADDRESS_OFFSET = 20;
		public const uint MANIFEST_CLOSING_RECORD_ADDRESS_OFFSET = 24;
		public const uint MANIFEST_UNIT_SYSTEM_OFFSET = 28;
		public const uint MANIFEST_TEMPERATURE_OFFSET = 29;
        public const uint MANIFEST_MODE_OFFSET = 30;
        public const uint MANIFEST_VERSION_OFFSET = 31;

        /// <summary>
        /// This value is declared here but is not read anywhere in this parser.
        /// </summary>
        public const uint BLOCK_DIVE_SAMPLE = 10;

        /**
		 * Returns a ManifestRecord object based on the data found in the manifestRecordBytes array.
		 * If the manifestRecordBytes is null, an exception is thrown.
		 */
        public Variable_Classes.ManifestRecord GetManifestRecord(byte[] manifestRecordBytes)
		{
			// A null array is rejected up front with ArgumentNullException. A non-null array
			// shorter than 32 bytes is not checked here, so the single-byte reads below would
			// throw IndexOutOfRangeException.
			if (manifestRecordBytes == null)
			{
				throw new System.ArgumentNullException("manifestRecordBytes", "manifestRecordBytes bytes are null. they shouldn't be.");
			}

			// Begin parsing data and setting attributes
			Variable_Classes.ManifestRecord tMan = new Variable_Classes.ManifestRecord();
            tMan.DiveNumber = ParsingUtil.ParseWord(manifestRecordBytes, MANIFEST_DIVE_NUMBER_OFFSET);
            tMan.StartTime = ParsingUtil.ParseQuad(manifestRecordBytes, MANIFEST_START_TIME_OFFSET);
            tMan.EndTime = ParsingUtil.ParseQuad(manifestRecordBytes, MANIFEST_END_TIME_OFFSET);
            tMan.DiveTimeInSeconds = ParsingUtil.ParseQuad(manifestRecordBytes, MANIFEST_DIVE_TIME_OFFSET);
            // Max depth is stored as a word in tenths of a unit, so dividing by 10.0 gives one
            // decimal place: a raw value of 345 becomes 34.5. The unit comes from the unit system
            // byte, not from this division.
            tMan.MaxDepth = (double)ParsingUtil.ParseWord(manifestRecordBytes, MANIFEST_MAX_DEPTH_OFFSET) / 10.0;  // WORD
            tMan.AutoIncrementValue = ParsingUtil.ParseWord(manifestRecordBytes, MANIFEST_AUTO_INC_VALUE_OFFSET);
            tMan.OpeningRecordAddress = ParsingUtil.ParseQuad(manifestRecordBytes, MANIFEST_OPENING_RECORD_ADDRESS_OFFSET);
            tMan.ClosingRecordAddress = ParsingUtil.ParseQuad(manifestRecordBytes, MANIFEST_CLOSING_RECORD_ADDRESS_OFFSET);
            // Unit system, temperature, mode and version are single bytes read directly, so each
            // holds 0 to 255 with no conversion applied here.
            tMan.UnitSystem = manifestRecordBytes[MANIFEST_UNIT_SYSTEM_OFFSET];
            tMan.Temperature = manifestRecordBytes[MANIFEST_TEMPERATURE_OFFSET];
            tMan.Mode = manifestRecordBytes[MANIFEST_MODE_OFFSET];
            tMan.Version = manifestRecordBytes[MANIFEST_VERSION_OFFSET];
            
			return tMan;
		}   
	}
}
