/*
 * Identifies a connected device by its ID together with integer connection type and protocol
 * codes.
 */
namespace Assets.Scripts.DeviceCommunication.Application
{
    public interface IConnectedDevice
    {
        string DeviceId { get; set; }
        int ConnectionType { get; set; }
        int ConnectionProtocol { get; set; }
    }
}
