/*
 * Pairs a connected device's id, connection type and protocol codes with the AOBTCommunicator
 * nested in BluetoothCommunicator, reached through the static import.
 */
using static Assets.Scripts.DeviceCommunication.Helpers.Communicators.BluetoothCommunicator;

namespace Assets.Scripts.DeviceCommunication.Application.AOBT
{
    public class ConnectedAOBTDevice : IConnectedDevice
    {
        public string DeviceId { get; set; }
        public int ConnectionType { get; set; }
        public int ConnectionProtocol { get; set; }
        public AOBTCommunicator Communicator { get; set; }
    }
}
