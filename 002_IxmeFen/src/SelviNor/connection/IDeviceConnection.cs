using System;

namespace IxmeFen.SelviNor.connection
{
    /// <summary>
    /// A link to one dive computer that carries whole messages both ways.
    /// </summary>
    public interface IDeviceConnection
    {
        event EventHandler DeviceConnected;
        event EventHandler DeviceDisconnected;
        event EventHandler<DataReceivedEventArgs> DataReceived;

        int DeviceTransportProtocol { get; }

        void Connect(string deviceid);
        void Send(byte[] data);
        void Disconnect();
        void UnPair(string deviceid);
    }
}
