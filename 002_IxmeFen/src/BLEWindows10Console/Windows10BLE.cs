/*
 * Finds the dive computer over Bluetooth low energy, turns on notifications on its characteristic
 * and writes frames to it. Every outcome of SetupBluetooth is reported only through events:
 * OnSubscribe on success, OnError on failure, ConnectAsClassicInstead when the address is a
 * classic device. Write uses the characteristic that a successful setup stores, so it belongs
 * after OnSubscribe.
 */
using DeviceEnumeration;
using IxmeFen;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Devices.Enumeration;
using Windows.Foundation;

namespace BLEWindows10Console
{
    public class Windows10BLE : IWindows10BLE
    {
        public static readonly Guid DIVE_COMPUTER_SERVICE = new Guid("FE25C237-0ECE-443C-B0AA-E02033E7029D");
        public static readonly Guid DIVE_COMPUTER_CHARACTERISTIC = new Guid("27B7570B-359E-45A3-91BB-CF7E70049BD2");

        public event EventHandler<SubscribeEventArgs> OnSubscribe;
        public event EventHandler OnDisconnect;
        public event EventHandler<LinkStatusErrorEventArgs> OnError;
        public event TypedEventHandler<GattCharacteristic, GattValueChangedEventArgs> ValueChanged;
        public event EventHandler<string> ConnectAsClassicInstead;

        /// <summary>
        /// The devices found by the last setup.
        /// </summary>
        public ObservableCollection<DeviceInformationDisplay> ResultCollection { get; set; }

        private BluetoothLEDevice _device;
        private GattCharacteristic _characteristic;

        /// <summary>
        /// This is async void, so callers cannot await it or catch its exceptions; they learn the
        /// result from the events alone.
        /// </summary>
        public async void SetupBluetooth(ulong address)
        {
            if (address == 0)
            {
                DeviceInformationCollection found = await DeviceInformation.FindAllAsync(GattDeviceService.GetDeviceSelectorFromUuid(DIVE_COMPUTER_SERVICE));
                foreach (DeviceInformation item in found)
                {
                    ResultCollection?.Add(new DeviceInformationDisplay(item));
                }
                // Each match is listed in ResultCollection when one is set, but only the first is
                // opened.
                _device = found.Count > 0 ? await BluetoothLEDevice.FromIdAsync(found[0].Id) : null;
            }
            else
            {
                _device = await BluetoothLEDevice.FromBluetoothAddressAsync(address);
                // Null means no low energy device has this address, so a classic device is looked
                // up next.
                if (_device == null)
                {
                    BluetoothDevice classic = await BluetoothDevice.FromBluetoothAddressAsync(address);
                    if (classic != null)
                    {
                        ResultCollection?.Add(new DeviceInformationDisplay(classic.DeviceInformation));
                        ConnectAsClassicInstead?.Invoke(this, classic.DeviceInformation.Id);
                        // Returning here skips the error below, so a handoff to classic raises no
                        // OnError.
                        return;
                    }
                }
            }
            // Reached when the scan matched nothing, or when no device of either kind has the
            // address.
            if (_device == null)
            {
                OnError?.Invoke(this, new LinkStatusErrorEventArgs("175,Scan found no dive computers."));
                return;
            }

            // Uncached makes the services come from the device itself, not from the system's
            // cache.
            GattDeviceService service = (await _device.GetGattServicesAsync(BluetoothCacheMode.Uncached)).Services.FirstOrDefault(s => s.Uuid == DIVE_COMPUTER_SERVICE);
            _characteristic = service == null ? null : (await service.GetCharacteristicsForUuidAsync(DIVE_COMPUTER_CHARACTERISTIC, BluetoothCacheMode.Uncached)).Characteristics.FirstOrDefault();
            // A missing service, a missing characteristic or a refused notify subscription all
            // give the same error.
            if (_characteristic == null || await _characteristic.WriteClientCharacteristicConfigurationDescriptorAsync(GattClientCharacteristicConfigurationDescriptorValue.Notify) != GattCommunicationStatus.Success)
            {
                OnError?.Invoke(this, new LinkStatusErrorEventArgs("160,Connect to dive computer failed."));
                return;
            }
            // Without the notify subscription above, this event would never fire.
            _characteristic.ValueChanged += (sender, args) => ValueChanged?.Invoke(sender, args);
            _device.ConnectionStatusChanged += (sender, args) =>
            {
                if (sender.ConnectionStatus == BluetoothConnectionStatus.Disconnected)
                {
                    OnDisconnect?.Invoke(this, EventArgs.Empty);
                }
            };
            // With address 0 this is the found device's own address, not 0.
            OnSubscribe?.Invoke(this, new SubscribeEventArgs(_device.BluetoothAddress));
        }

        public async Task Write(byte[] data)
        {
            // The device sends no acknowledgement, so a completed task does not show the frame
            // arrived.
            await _characteristic.WriteValueAsync(data.AsBuffer(), GattWriteOption.WriteWithoutResponse);
        }

        /// <summary>
        /// Removes the bond of a paired device; an unpaired one is left as it is.
        /// </summary>
        public static async Task UnpairIfNeeded(DeviceInformation device)
        {
            if (device.Pairing.IsPaired)
            {
                await device.Pairing.UnpairAsync();
            }
        }
    }
}
