// Stand-in for Windows.Devices.Enumeration.DeviceInformation: a device of the simulated radio as
// the enumeration API shows it, with the requested properties the radio knows.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.Radio;

namespace Windows.Devices.Enumeration
{
    public class DeviceInformation
    {
        private readonly SimulatedDevice _device;

        internal DeviceInformation(SimulatedDevice device, IEnumerable<string> additionalProperties)
        {
            _device = device;
            Pairing = new DeviceInformationPairing(device);
            // The radio does not measure signal strength, so that property is present but null.
            var known = new Dictionary<string, object>
            {
                { "System.Devices.AepService.ProtocolId", device.ProtocolId },
                { "System.Devices.Aep.SignalStrength", null },
            };
            Properties = (additionalProperties ?? Enumerable.Empty<string>()).Where(known.ContainsKey).ToDictionary(name => name, name => known[name]);
        }

        public string Id => _device.Id;
        public string Name => _device.Name;
        /// <summary>
        /// Always true in this stub, where the Windows Runtime reports whether the device is
        /// enabled.
        /// </summary>
        public bool IsEnabled => true;
        public IReadOnlyDictionary<string, object> Properties { get; }
        public DeviceInformationPairing Pairing { get; }

        public static DeviceWatcher CreateWatcher(string aqsFilter, IEnumerable<string> additionalProperties)
        {
            return new DeviceWatcher(aqsFilter, additionalProperties);
        }

        public static Task<DeviceInformationCollection> FindAllAsync()
        {
            return FindAllAsync(null, null);
        }

        public static Task<DeviceInformationCollection> FindAllAsync(string aqsFilter)
        {
            return FindAllAsync(aqsFilter, null);
        }

        public static Task<DeviceInformationCollection> FindAllAsync(string aqsFilter, IEnumerable<string> additionalProperties)
        {
            return Task.FromResult(new DeviceInformationCollection(Find(aqsFilter, additionalProperties).ToList()));
        }

        /// <summary>
        /// Null when no device has this id.
        /// </summary>
        public static Task<DeviceInformation> CreateFromIdAsync(string deviceId, IEnumerable<string> additionalProperties, DeviceInformationKind kind)
        {
            // The kind argument is ignored here, while the Windows Runtime uses it to decide what
            // kind of object the id names.
            var device = SimulatedRadio.FindById(deviceId);
            return Task.FromResult(device == null ? null : new DeviceInformation(device, additionalProperties));
        }

        internal static IEnumerable<DeviceInformation> Find(string aqsFilter, IEnumerable<string> additionalProperties)
        {
            return SimulatedRadio.Devices.Where(device => Aqs.Matches(aqsFilter, device))
                                 .Select(device => new DeviceInformation(device, additionalProperties));
        }
    }
}
