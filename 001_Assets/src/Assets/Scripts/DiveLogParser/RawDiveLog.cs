using Assets.Scripts.DiveLogParser.Metadata;

namespace Assets.Scripts.DiveLogParser
{
    /// <summary>
    /// Log bytes as read from a dive computer or file, with what is known about them from outside.
    /// </summary>
    public class RawDiveLog
    {
        public byte[] DiveLogBytes;
        public IDiveLogMetaData MetaData;
    }
}
