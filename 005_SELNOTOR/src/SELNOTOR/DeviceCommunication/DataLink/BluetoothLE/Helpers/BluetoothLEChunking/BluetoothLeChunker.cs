/*
 * Splits a byte array into packets no longer than the MTU, in send order. Each packet starts with
 * a two-byte header holding the total packet count and the packet's zero-based index, then carries
 * up to MTU minus two payload bytes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace SELNOTOR.DeviceCommunication.DataLink.BluetoothLE.Helpers.BluetoothLEChunking
{
    public static class BluetoothLeChunker
    {
        public const int HEADER_FRAMES_LENGTH = 2;
        public const int DEFAULT_MTU_BYTES = 20;

        public static List<byte[]> ChunkData(byte[] data, int mtuBytes = DEFAULT_MTU_BYTES)
        {
            // Payload room per packet is mtuBytes minus the header. For example, 45 bytes at the
            // default MTU of 20 gives 18 bytes each and Ceiling(2.5) = 3 packets. Empty data still
            // yields one packet.
            int chunkCount = data.Length <= mtuBytes - HEADER_FRAMES_LENGTH
                    ? 1
                    : (int)Math.Ceiling(data.Length / (float)(mtuBytes - HEADER_FRAMES_LENGTH));
            var chunkIndex = 0;
            var dataPackets = new List<byte[]>();
            for (var i = 0; i < chunkCount; i++)
            {
                // Break into chunks
                var chunkLength = mtuBytes - HEADER_FRAMES_LENGTH;
                var chunkStart = i * chunkLength;
                // Every packet but the last is full. In the 45-byte example the last chunk starts
                // at 36 and holds 9 bytes, making an 11-byte packet; empty data gives a 2-byte,
                // header-only packet.
                var packetLength = Math.Min(chunkLength, data.Length - chunkStart) + HEADER_FRAMES_LENGTH;
                if (packetLength <= 0)
                {
                    Debug.WriteLine("this probaby wont work.");
                }
                var bytesToSend = new byte[packetLength];
                Array.Copy(data, chunkStart, bytesToSend, HEADER_FRAMES_LENGTH,
                    Math.Min(chunkLength, data.Length - chunkStart));
                // The byte casts keep only the low 8 bits of the count and index.
                bytesToSend[0] = (byte)chunkCount;
                bytesToSend[1] = (byte)chunkIndex;
                chunkIndex += 1;
                dataPackets.Add(bytesToSend);
            }

            return dataPackets;
        }
    }
}
