using System;

namespace DiveCANNetwork.UDS
{
    /// <summary>
    /// A UDS (ISO 14229) message: the service id in byte 0, then the service's parameters. Each
    /// request and response class builds its DataGram through here and parses one back with Parse.
    /// </summary>
    public abstract class UDSMessage
    {
        public byte[] DataGram { get; protected set; }

        protected static byte[] Build(int serviceId, byte[] head, byte[] tail)
        {
            head = head ?? new byte[0];
            tail = tail ?? new byte[0];
            byte[] dataGram = new byte[1 + head.Length + tail.Length];
            dataGram[0] = (byte)serviceId;
            head.CopyTo(dataGram, 1);
            tail.CopyTo(dataGram, 1 + head.Length);
            return dataGram;
        }

        /// <summary>
        /// True when the bytes carry the given service id and at least minLength bytes in all.
        /// </summary>
        protected static bool Fits(byte[] data, int serviceId, int minLength)
        {
            return data != null && data.Length >= minLength && data[0] == serviceId;
        }

        protected static byte[] Tail(byte[] data, int start)
        {
            byte[] tail = new byte[data.Length - start];
            Array.Copy(data, start, tail, 0, tail.Length);
            return tail;
        }

        protected static byte[] BigEndian(uint value, int length)
        {
            byte[] bytes = new byte[length];
            for (int i = length - 1; i >= 0; i--, value >>= 8)
            {
                bytes[i] = (byte)value;
            }
            return bytes;
        }

        protected static uint ReadBigEndian(byte[] data, int start, int length)
        {
            uint value = 0;
            for (int i = 0; i < length; i++)
            {
                value = (value << 8) | data[start + i];
            }
            return value;
        }
    }
}
