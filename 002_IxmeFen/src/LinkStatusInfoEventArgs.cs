using System;

namespace IxmeFen
{
    /// <summary>
    /// A link status line in the form "code,text", e.g. "120,Connected to [000000001A2B]".
    /// </summary>
    public class LinkStatusInfoEventArgs : EventArgs
    {
        public string Status { get; }

        public LinkStatusInfoEventArgs(string status)
        {
            Status = status;
        }
    }
}
