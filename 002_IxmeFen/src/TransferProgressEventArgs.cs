using System;

namespace IxmeFen
{
    /// <summary>
    /// Progress of a memory transfer: Complete of Total bytes, in one direction (-1 from the dive
    /// computer, 1 to it).
    /// </summary>
    public class TransferProgressEventArgs : EventArgs
    {
        public enum TransferDirection
        {
            DOWNLOAD = -1,
            UPLOAD = 1
        }

        public TransferDirection Direction { get; }
        public int Complete { get; }
        public int Total { get; }

        public TransferProgressEventArgs(int direction, int complete, int total)
        {
            Direction = (TransferDirection)direction;
            Complete = complete;
            Total = total;
        }
    }
}
