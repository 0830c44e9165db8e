using System;

namespace Assets.Scripts.DiveLogParser.Variable_Classes
{
    /// <summary>
    /// A tag the diver set during the dive: a 32-byte info event record (byte 0 0x30) of the tag
    /// kind (byte 1 0x26). Bytes 2-5 hold the time in Unix seconds (UTC, big-endian, as the log's
    /// other timestamps), byte 6 the tag type, bytes 7-10 the compass heading in degrees
    /// (big-endian, 0xFFFFFFFF when none was taken); the rest is unused.
    /// </summary>
    public class TagInfoEvent
    {
        public const int TimeStampOffset = 2;
        public const int TagTypeOffset = 6;
        public const int CompassHeadingOffset = 7;

        public DateTime TimeStamp;
        public int TagType;
        /// <summary>
        /// uint.MaxValue when no heading was recorded.
        /// </summary>
        public uint CompassHeading;

        public static TagInfoEvent ParseTagInfoEvent(byte[] rawBytes)
        {
            return new TagInfoEvent
            {
                TimeStamp = DateTimeOffset.FromUnixTimeSeconds(ReadUInt32(rawBytes, TimeStampOffset)).DateTime,
                TagType = rawBytes[TagTypeOffset],
                CompassHeading = ReadUInt32(rawBytes, CompassHeadingOffset)
            };
        }

        /// <summary>
        /// The log names no tag types, so a tag is shown by its number, e.g. "Tag 2".
        /// </summary>
        public static string TagTypeToFriendlyName(int tagType)
        {
            return "Tag " + tagType;
        }

        private static uint ReadUInt32(byte[] bytes, int offset)
        {
            return (uint) (bytes[offset] << 24 | bytes[offset + 1] << 16 | bytes[offset + 2] << 8 | bytes[offset + 3]);
        }
    }
}
