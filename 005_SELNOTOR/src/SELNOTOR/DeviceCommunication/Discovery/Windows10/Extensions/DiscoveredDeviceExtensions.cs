/*
 * Builds a DiscoveredDevice from a Windows DeviceInformation enumeration result by reading its AEP
 * protocol id. Bluetooth Classic and LE results are looked up through the matching Bluetooth
 * device API to fill in the hardware address, connection state and signal strength. A missing,
 * null or unrecognised protocol, or a failed lookup, yields a device marked Invalid that carries
 * only the enumeration id, name and pairing state. The receiver is never read, so each call
 * returns a new object.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using TELRELOR_CONSOLE_SCHEMA.DeviceCommunication.Discovery;
using Windows.Devices.Bluetooth;
using Windows.Devices.Enumeration;

namespace SELNOTOR.DeviceCommunication.Discovery.Windows10.Extensions
{
    public static class DiscoveredDeviceExtensions
    {
        /// <summary>
        /// Parsed with Guid.Parse and compared with the ProtocolId property to choose between
        /// Classic and LE handling.
        /// </summary>
        private const string BT_CLASSIC_PROTOCOL_ID = "e0cbf06c-cd8b-4647-bb8a-263b43f0f974";
        private const string BT_LE_PROTOCOL_ID = "bb7bb05e-5972-42b5-94fc-76eaa7084d49";

        public static async Task<DiscoveredDevice> FromDeviceInformation(this DiscoveredDevice discoveredDevice, DeviceInformation deviceInformation)
        {
            // Only logs; the same test is repeated below to choose the return value.
            if (!deviceInformation.Properties.ContainsKey("System.Devices.AepService.ProtocolId"))
            {
                Debug.WriteLine("No protocol found??!?");
            }

            if (!deviceInformation.Properties.ContainsKey("System.Devices.AepService.ProtocolId") ||
                deviceInformation.Properties["System.Devices.AepService.ProtocolId"] == null)
                return new DiscoveredDevice
                {
                    Id = deviceInformation.Id,
                    Name = deviceInformation.Name,
                    Bonded = deviceInformation.Pairing.IsPaired,
                    ConnectionType = (int)DiscoveredDeviceType.Invalid
                };
            var protocol = deviceInformation.Properties["System.Devices.AepService.ProtocolId"];

            // Stays 0 when the property is absent or null; the unboxing cast needs the value to be
            // a boxed int.
            var signalStrength = 0;
            if (deviceInformation.Properties.ContainsKey("System.Devices.Aep.SignalStrength") &&
                deviceInformation.Properties["System.Devices.Aep.SignalStrength"] != null)
            {
                signalStrength = (int)deviceInformation.Properties["System.Devices.Aep.SignalStrength"];
            }

            // The unboxing cast expects ProtocolId to hold a Guid; this runs outside the try, so a
            // bad cast is not caught here.
            if ((Guid)protocol == Guid.Parse(BT_CLASSIC_PROTOCOL_ID))
            {
                 try
                {
                    // If the lookup returns null, reading BluetoothAddress throws inside the try,
                    // so that case also ends in the Invalid fallback.
                    var device = await BluetoothDevice.FromIdAsync(deviceInformation.Id);
                    return new DiscoveredDevice
                    {
                        Id = device.BluetoothAddress.ToString("X"),
                        Name = deviceInformation.Name,
                        Bonded = deviceInformation.Pairing.IsPaired,
                        Connected = device.ConnectionStatus == BluetoothConnectionStatus.Connected,
                        ConnectionType = 1 /* BT Classic */,
                        SignalStrength = signalStrength
                    };
                }
                catch (Exception ex)
                {
                    var error = ex;
                    // Has the same shape as the other Invalid results, so callers see only one
                    // failure form whatever the cause.
                    var fakeDevice = new DiscoveredDevice
                    {
                        Id = deviceInformation.Id,
                        Name = deviceInformation.Name,
                        Bonded = deviceInformation.Pairing.IsPaired,
                        ConnectionType = (int)DiscoveredDeviceType.Invalid
                    };
                    return fakeDevice;
                }
            }

            if ((Guid)protocol == Guid.Parse(BT_LE_PROTOCOL_ID))
            {
                try
                {
                    // Same as the Classic branch, but it uses the LE device API and ConnectionType
                    // 2.
                    var device = await BluetoothLEDevice.FromIdAsync(deviceInformation.Id);
                    return new DiscoveredDevice
                    {
                        Id = device.BluetoothAddress.ToString("X"),
                        Name = deviceInformation.Name,
                        Bonded = deviceInformation.Pairing.IsPaired,
                        Connected = device.ConnectionStatus == BluetoothConnectionStatus.Connected,
                        ConnectionType = 2 /* BLE */,
                        SignalStrength = signalStrength
                    };
                }
                catch (Exception ex)
                {
                    var error = ex;
                    var fakeDevice = new DiscoveredDevice
                    {
                        Id = deviceInformation.Id,
                        Name = deviceInformation.Name,
                        Bonded = deviceInformation.Pairing.IsPaired,
                        ConnectionType = (int)DiscoveredDeviceType.Invalid
                    };
                    return fakeDevice;
                }
            }

            protocol = null;

            // Any other protocol GUID also ends here as Invalid, with no signal strength or
            // connection state.
            return new DiscoveredDevice
            {
                Id = deviceInformation.Id,
                Name = deviceInformation.Name,
                Bonded = deviceInformation.Pairing.IsPaired,
                ConnectionType = (int)DiscoveredDeviceType.Invalid
            };
        }
    }
}
