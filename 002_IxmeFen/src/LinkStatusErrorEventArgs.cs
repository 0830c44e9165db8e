using System;

namespace IxmeFen
{
    /// <summary>
    /// A link error line in the form "code,text", e.g. "55,Command format not recognized.".
    /// </summary>
    public class LinkStatusErrorEventArgs : EventArgs
    {
        public string Status { get; }

        public LinkStatusErrorEventArgs(string status)
        {
            Status = status;
        }
    }
}
