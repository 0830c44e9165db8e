using System;

namespace IxmeFen
{
    /// <summary>
    /// Bytes received from the dive computer link.
    /// </summary>
    public class DataReceivedEventArgs : EventArgs
    {
        public byte[] Data { get; }

        public DataReceivedEventArgs(byte[] data)
        {
            Data = data;
        }
    }
}
