using System.Threading.Tasks;
using TELRELOR.DeviceCommunication.Discovery;

namespace TELRELOR.DeviceCommunication.Connection
{
    /// <summary>
    /// Addresses are passed as strings; the data links report addresses as uppercase hex.
    /// </summary>
    public interface IDeviceConnector
    {
        /// <summary>
        /// Request that the implementation attempt to connect to a device at the given address and connection type 
        /// </summary>
        Task<ConnectToDiveComputerResult> ConnectToDeviceAsync(string address, int connectionType);

        /// <summary>
        /// Request that the implementation attempt to connect to a device at the given address using ConnectToDeviceAsync
        /// Returns protocol queried along with ConnectToDeviceAsync response
        /// </summary>
        Task<QueryConnectionProtocolResult> GetAvailableConnectionProtocols(string addressString, int connectionType);
    }
}
