using IxmeFen.SelviNor.connection;
using System;

namespace IxmeFen
{
    /// <summary>
    /// Turns text command lines into dive computer messages over a device connection.
    /// </summary>
    public interface IDeviceTransport
    {
        event EventHandler CommandComplete;

        IDeviceConnection deviceConnection { set; }

        void SendCommand(string commandLine);
    }
}
