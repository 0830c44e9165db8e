using Assets.Scripts.DeviceCommunication.Helpers;

namespace Assets.Scripts.DeviceCommunication.Application
{
    /// <summary>
    /// A dive computer call's value; Data keeps its default when Success is false.
    /// </summary>
    public class DiveComputerResponse<T> : IResponseDTO
    {
        public bool Success { get; set; }
        public int ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
        public T Data { get; set; }
    }

    /// <summary>
    /// Raised when a connected dive computer goes away.
    /// </summary>
    public class DisconnectResult : IResponseDTO
    {
        public bool Success { get; set; }
        public int ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
    }

    /// <summary>
    /// A device connected for one session of DiveCAN commands (the one-time panel).
    /// </summary>
    public class ConnectedOneTimeDevice : IConnectedDevice
    {
        public string DeviceId { get; set; }
        public int ConnectionType { get; set; }
        public int ConnectionProtocol { get; set; }
        public IDiveComputerCommunicator Communicator { get; set; }
    }
}
