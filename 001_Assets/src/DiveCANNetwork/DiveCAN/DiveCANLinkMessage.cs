using System;

namespace DiveCANNetwork.DiveCAN
{
    /// <summary>
    /// One DiveCAN link frame, carried inside a SLIP frame. Layout of DataGram: byte 0 source
    /// address, byte 1 target address, bytes 2-3 the length of what follows them (message type
    /// plus data, little-endian), byte 4 the message type, then the data.
    /// </summary>
    public class DiveCANLinkMessage
    {
        public const int MESSAGE_TYPE_UDS = 0;
        private const int HEADER_LENGTH = 5;

        public int SourceAddress { get; private set; }
        public int TargetAddress { get; private set; }
        public int MessageType { get; private set; }
        public byte[] Data { get; private set; }
        public byte[] DataGram { get; private set; }

        public DiveCANLinkMessage(int sourceAddress, int targetAddress, int messageType, byte[] data)
        {
            SourceAddress = sourceAddress;
            TargetAddress = targetAddress;
            MessageType = messageType;
            Data = data ?? new byte[0];
            int length = Data.Length + 1;
            DataGram = new byte[HEADER_LENGTH + Data.Length];
            DataGram[0] = (byte)sourceAddress;
            DataGram[1] = (byte)targetAddress;
            DataGram[2] = (byte)length;
            DataGram[3] = (byte)(length >> 8);
            DataGram[4] = (byte)messageType;
            Data.CopyTo(DataGram, HEADER_LENGTH);
        }

        /// <summary>
        /// Returns null when the bytes are shorter than the header or the length field does not
        /// match the bytes that follow it.
        /// </summary>
        public static DiveCANLinkMessage Parse(byte[] dataGram)
        {
            if (dataGram == null || dataGram.Length < HEADER_LENGTH || dataGram[2] + (dataGram[3] << 8) != dataGram.Length - 4)
            {
                return null;
            }
            byte[] data = new byte[dataGram.Length - HEADER_LENGTH];
            Array.Copy(dataGram, HEADER_LENGTH, data, 0, data.Length);
            return new DiveCANLinkMessage(dataGram[0], dataGram[1], dataGram[4], data);
        }
    }
}
