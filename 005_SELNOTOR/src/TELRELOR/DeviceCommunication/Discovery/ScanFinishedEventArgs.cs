using System;

namespace TELRELOR.DeviceCommunication.Discovery
{
    /// <summary>
    /// Raised once a scan has ended; it carries no data.
    /// </summary>
    public class ScanFinishedEventArgs : EventArgs
    {
    }
}
