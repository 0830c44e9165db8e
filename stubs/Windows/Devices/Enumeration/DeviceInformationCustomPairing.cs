// Stand-in for Windows.Devices.Enumeration.DeviceInformationCustomPairing: pairing with a simulated
// device asks the PairingRequested handlers for its PIN and bonds when the PIN they accept matches.
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Radio;

namespace Windows.Devices.Enumeration
{
    public class DeviceInformationCustomPairing
    {
        private readonly SimulatedDevice _device;

        internal DeviceInformationCustomPairing(SimulatedDevice device)
        {
            _device = device;
        }

        public event TypedEventHandler<DeviceInformationCustomPairing, DevicePairingRequestedEventArgs> PairingRequested;

        /// <summary>
        /// Runs on a worker thread, as the handlers may wait for the user.
        /// </summary>
        public Task<DevicePairingResult> PairAsync(DevicePairingKinds pairingKindsSupported, DevicePairingProtectionLevel minProtectionLevel)
        {
            return Task.Run(() =>
            {
                if (_device.Bonded) return new DevicePairingResult(DevicePairingResultStatus.AlreadyPaired);
                var request = new DevicePairingRequestedEventArgs(DevicePairingKinds.ProvidePin);
                PairingRequested?.Invoke(this, request);
                if (request.AcceptedPin == null || request.AcceptedPin != _device.Pin)
                    return new DevicePairingResult(DevicePairingResultStatus.AuthenticationFailure);
                _device.Bonded = true;
                return new DevicePairingResult(DevicePairingResultStatus.Paired);
            });
        }
    }
}
