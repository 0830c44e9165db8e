// Stand-in for Windows.Devices.Enumeration.DeviceInformationPairing: the bonding of a simulated
// device.
using System.Threading.Tasks;
using Windows.Radio;

namespace Windows.Devices.Enumeration
{
    /// <summary>
    /// Lacks CanPair, ProtectionLevel and PairAsync of the Windows Runtime class.
    /// </summary>
    public class DeviceInformationPairing
    {
        private readonly SimulatedDevice _device;

        internal DeviceInformationPairing(SimulatedDevice device)
        {
            _device = device;
            Custom = new DeviceInformationCustomPairing(device);
        }

        public bool IsPaired => _device.Bonded;
        public DeviceInformationCustomPairing Custom { get; }

        public Task<DeviceUnpairingResult> UnpairAsync()
        {
            var status = _device.Bonded ? DeviceUnpairingResultStatus.Unpaired : DeviceUnpairingResultStatus.AlreadyUnpaired;
            _device.Bonded = false;
            return Task.FromResult(new DeviceUnpairingResult(status));
        }
    }
}
