/*
 * Discovers Bluetooth devices on Windows through the platform's BluetoothAdapter, DeviceWatcher
 * and DeviceInformation APIs, and reports outcomes as result objects carrying integer codes.
 * Callers can ask which scan types the default adapter supports, start a scan of a requested or
 * best available type, stop it, or list paired devices. Scans run on one watcher held in a shared
 * field, and each new scan replaces it. The watcher's callbacks turn each DeviceInformation into a
 * DiscoveredDevice and raise the matching public event. Once the first enumeration pass ends, the
 * watcher stops itself, which raises OnScanFinished.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TELRELOR.DeviceCommunication.Discovery;
using TELRELOR_CONSOLE_SCHEMA.DeviceCommunication.Discovery;
using static SELNOTOR.DeviceCommunication.Discovery.Windows10.Extensions.DiscoveredDeviceExtensions;
using Windows.Devices.Bluetooth;
using Windows.Devices.Enumeration;

namespace SELNOTOR.DeviceCommunication.Discovery.Windows10
{
    public class Windows10DeviceDiscoverer : IDeviceDiscoverer
    {
        /// <summary>
        /// These events are raised from inside the watcher's handlers. The sender passed on is the
        /// watcher, not this object.
        /// </summary>
        public event EventHandler<DiscoveredDevice> OnDeviceDiscovered;
        public event EventHandler<DiscoveredDevice> OnDeviceRemoved;
        public event EventHandler<DiscoveredDevice> OnDeviceUpdated;
        public event EventHandler<ScanFinishedEventArgs> OnScanFinished;

        /// <summary>
        /// Only one watcher is tracked at a time. Starting any scan stops a running one and
        /// overwrites this field, and StopScanForDevicesAsync acts on whatever the field holds.
        /// </summary>
        private DeviceWatcher _bluetoothDeviceWatcher;

        public async Task<RequestAvailableScanTypesResult> GetAvailableScanTypesAsync()
        {
            // Scan types are collected as their integer values, which is how the result carries
            // them.
            var response = new List<int>(); 
            
            var adapter = await BluetoothAdapter.GetDefaultAsync();
            if (adapter == null)
            {
                return new RequestAvailableScanTypesResult
                {
                    ErrorCode = (int) ErrorCode.NoAvailableAdapter,
                    ErrorMessage = "No available Bluetooth Adapter",
                    Success = false
                };
            }

            // Classic needs classic support, Le needs the central role, and Dual needs both. An
            // adapter with both yields Classic, Le and Dual; one with only the central role yields
            // just Le. BestEffort is never listed here.
            if (adapter.IsClassicSupported) response.Add((int) ScanType.Classic);
            if (adapter.IsCentralRoleSupported) response.Add((int) ScanType.Le);
            if (adapter.IsClassicSupported && adapter.IsCentralRoleSupported) response.Add((int) ScanType.Dual);

            return new RequestAvailableScanTypesResult
            {
                Success = true,
                AvailableScanTypes = response
            };
        }

        /// <summary>
        /// The method returns as soon as a watcher is started. Devices arrive later through the
        /// events, not through this result.
        /// </summary>
        public async Task<ScanForDevicesResult> ScanForDevicesAsync(int preferredScanningType)
        {
            var adapter = await BluetoothAdapter.GetDefaultAsync();
            if (adapter == null)
            {
                return new ScanForDevicesResult
                {
                    ErrorCode = (int) ErrorCode.NoAvailableAdapter,
                    ErrorMessage = "No available Bluetooth Adapter",
                    Success = false
                };
            }
            
            // The integer is matched against the ScanType values. Each branch checks the adapter's
            // capabilities before starting a watcher, so an unsupported type fails without
            // disturbing any running scan.
            switch (preferredScanningType)
            {
                case (int) ScanType.Classic:
                    if (!adapter.IsClassicSupported)
                    {
                        return new ScanForDevicesResult
                        {
                            ErrorCode = (int) ErrorCode.Unsupported,
                            ErrorMessage = "Bluetooth Classic not supported",
                            Success = false
                        };
                    }
                    StartBluetoothClassicWatcher();
                    return new ScanForDevicesResult
                    {
                        InitiatedScanType = (int) ScanType.Classic,
                        Success = true,
                    };
                case (int) ScanType.Le:
                    if (!adapter.IsCentralRoleSupported)
                    {
                        return new ScanForDevicesResult
                        {
                            ErrorCode = (int) ErrorCode.Unsupported,
                            ErrorMessage = "Bluetooth Low Energy not supported",
                            Success = false
                        };
                    }
                    StartBluetoothLeWatcher();
                    return new ScanForDevicesResult
                    {
                        InitiatedScanType = (int)ScanType.Le,
                        Success = true,
                    };
                case (int) ScanType.Dual:
                    if (!adapter.IsClassicSupported || !adapter.IsCentralRoleSupported)
                    {
                        return new ScanForDevicesResult
                        {
                            ErrorCode = (int) ErrorCode.Unsupported,
                            ErrorMessage = "Dual Mode scanning not supported",
                            Success = false
                        };
                    }
                    StartBluetoothDualWatcher();
                    return new ScanForDevicesResult
                    {
                        InitiatedScanType = (int)ScanType.Dual,
                        Success = true,
                    };
                // BestEffort tries Dual first, then Le, then Classic. For example, an adapter with
                // classic support but no central role starts the classic watcher and reports
                // Classic as the initiated type.
                case (int) ScanType.BestEffort:
                    if (adapter.IsClassicSupported && adapter.IsCentralRoleSupported)
                    {
                        StartBluetoothDualWatcher();
                        return new ScanForDevicesResult
                        {
                            InitiatedScanType = (int) ScanType.Dual,
                            Success = true,
                        };
                    } 
                    else if (adapter.IsCentralRoleSupported)
                    {
                        StartBluetoothLeWatcher();
                        return new ScanForDevicesResult
                        {
                            InitiatedScanType = (int)ScanType.Le,
                            Success = true,
                        };
                    }
                    else if (adapter.IsClassicSupported)
                    {
                        StartBluetoothClassicWatcher();
                        return new ScanForDevicesResult
                        {
                            InitiatedScanType = (int) ScanType.Classic,
                            Success = true,
                        };
                    }
                    return new ScanForDevicesResult
                    {
                        ErrorCode = (int) ErrorCode.Unsupported,
                        ErrorMessage = "No scanning mode supported",
                        Success = false
                    };
                // Unknown is reported with the generic Error code rather than Unsupported.
                case (int) ScanType.Unknown:
                    return new ScanForDevicesResult
                    {
                        ErrorCode = (int) ErrorCode.Error,
                        ErrorMessage = "Unknown error",
                        Success = false,
                    };
                // Any other value, such as 42, fails with Unsupported, and the message includes
                // the number.
                default:
                    return new ScanForDevicesResult
                    {
                        ErrorCode = (int) ErrorCode.Unsupported,
                        ErrorMessage = $"Unsupported scan type: {preferredScanningType}",
                        Success = false,
                    };
            }
        }

        /// <summary>
        /// Only a watcher in the Started state can be stopped. After the automatic stop at
        /// enumeration end, or while the watcher is stopping, this returns a failure. The method
        /// contains no await, so its task is already complete when returned.
        /// </summary>
        public async Task<StopScanForDevicesResult> StopScanForDevicesAsync()
        {
            if (_bluetoothDeviceWatcher == null || _bluetoothDeviceWatcher.Status != DeviceWatcherStatus.Started)
            {
                return new StopScanForDevicesResult
                {
                    Success = false,
                    ErrorMessage = "Cannot stop: Scan not in progress",
                    ErrorCode = (int) ErrorCode.Unsupported,
                };
            }
            
            // Stopping moves the watcher through Stopping to Stopped. The Stopped handler then
            // raises OnScanFinished, so the finish event comes after this method returns.
            _bluetoothDeviceWatcher.Stop();
            return new StopScanForDevicesResult
            {
                Success = true,
            };
        }
        
        // Bluetooth LE
        private void StartBluetoothLeWatcher()
        {
            // The selector matches only LE devices that are disconnected, so devices already
            // connected are not reported.
            StartBluetoothDeviceWatcher(new List<string>
            {
                BluetoothLEDevice.GetDeviceSelectorFromConnectionStatus(BluetoothConnectionStatus.Disconnected)
            });
        }

        // Bluetooth Classic
        private void StartBluetoothClassicWatcher()
        {
            StartBluetoothDeviceWatcher(new List<string>
            {
                BluetoothDevice.GetDeviceSelectorFromConnectionStatus(BluetoothConnectionStatus.Disconnected)
            });
        }

        // Dual Mode
        private void StartBluetoothDualWatcher()
        {
            // Both selectors are joined with OR by buildAQSFilter, so one watcher reports LE and
            // classic devices together.
            StartBluetoothDeviceWatcher(new List<string>
            {
                BluetoothLEDevice.GetDeviceSelectorFromConnectionStatus(BluetoothConnectionStatus.Disconnected),
                BluetoothDevice.GetDeviceSelectorFromConnectionStatus(BluetoothConnectionStatus.Disconnected)
            });
        }

        private void StartBluetoothDeviceWatcher(List<string> AQSFilters)
        {
            // A running watcher is stopped before being replaced. One in any other state, such as
            // EnumerationCompleted, is simply dropped.
            if (_bluetoothDeviceWatcher != null && _bluetoothDeviceWatcher.Status == DeviceWatcherStatus.Started)
            {
                _bluetoothDeviceWatcher.Stop();
            }

            // These extra properties are requested so the DiscoveredDevice conversion can read
            // them. The same list is reused when Removed and Updated re-fetch a device.
            var additionalProps = new List<string>
            {
                "System.Devices.AepService.ProtocolId",
                "System.Devices.Aep.SignalStrength"
            };
            _bluetoothDeviceWatcher =
                DeviceInformation.CreateWatcher(buildAQSFilter(AQSFilters), additionalProps);
            // Stopping after the first pass makes each scan a single sweep, not continuous
            // monitoring. The lambda reads the field, so it checks whichever watcher is current
            // when it runs, not necessarily the sender.
            _bluetoothDeviceWatcher.EnumerationCompleted += (sender, args) =>
            {
                if (_bluetoothDeviceWatcher.Status == DeviceWatcherStatus.EnumerationCompleted)
                    _bluetoothDeviceWatcher.Stop();
            };
            // OnScanFinished fires for both a manual stop and the automatic stop after
            // enumeration.
            _bluetoothDeviceWatcher.Stopped += (sender, args) =>
            {
                OnScanFinished?.Invoke(sender, new ScanFinishedEventArgs());
            };
            // The handler is an async lambda, so the event fires only after the conversion has
            // finished.
            _bluetoothDeviceWatcher.Added += async (sender, args) =>
            {
                OnDeviceDiscovered?.Invoke(sender, await new DiscoveredDevice().FromDeviceInformation(args));
            };
            // Removed and Updated arguments carry only an Id and Kind. The full DeviceInformation
            // is looked up again by Id, with the same properties, before being converted.
            _bluetoothDeviceWatcher.Removed += async (sender, args) =>
            {
                OnDeviceRemoved?.Invoke(sender,
                    await new DiscoveredDevice().FromDeviceInformation(
                        await DeviceInformation.CreateFromIdAsync(args.Id, additionalProps, args.Kind))
                );
            };
            _bluetoothDeviceWatcher.Updated += async (sender, args) =>
            {
                OnDeviceUpdated?.Invoke(sender,
                    await new DiscoveredDevice().FromDeviceInformation(
                        await DeviceInformation.CreateFromIdAsync(args.Id, additionalProps, args.Kind))
                );
            };

            // All handlers are attached before Start so that no early notification is missed.
            _bluetoothDeviceWatcher.Start();
        }

        /// <summary>
        /// Joins selectors with OR, wrapping each one in parentheses. For example, ["A","B","C"]
        /// gives "(A) OR (B) OR (C)". A single selector is returned unchanged without parentheses,
        /// and an empty list gives an empty string.
        /// </summary>
        private string buildAQSFilter(List<string> aqsFilters)
        {
            if (aqsFilters.Count == 0) return string.Empty;
            if (aqsFilters.Count == 1) return aqsFilters[0];

            var combinedAqsFilter = $"({aqsFilters[0]})";
            for (var i = 1; i < aqsFilters.Count; i++)
            {
                combinedAqsFilter += $" OR ({aqsFilters[i]})";
            }

            return combinedAqsFilter;
        }

        /// <summary>
        /// Queries paired LE and classic devices in a single FindAllAsync call instead of using a
        /// watcher. It neither touches the shared watcher nor raises any event.
        /// </summary>
        public async Task<List<DiscoveredDevice>> GetBondedDevicesAsync()
        {
            var protocolAqsFilter = buildAQSFilter(new List<string>
            {
                BluetoothLEDevice.GetDeviceSelectorFromPairingState(true),
                BluetoothDevice.GetDeviceSelectorFromPairingState(true)
            });
            var additionalProps = new List<string>
            {
                "System.Devices.AepService.ProtocolId",
                "System.Devices.Aep.SignalStrength"
            };
            var deviceInformationList = await DeviceInformation.FindAllAsync(protocolAqsFilter, additionalProps);

            var result = new List<DiscoveredDevice>();
            // Conversions are awaited one at a time, so the result keeps the order of the
            // platform's list.
            foreach (var di in deviceInformationList)
            {
                var discoveredDevice = await new DiscoveredDevice().FromDeviceInformation(di);
                // The pairing-state selectors only match paired devices, so every entry is marked
                // as bonded.
                discoveredDevice.Bonded = true;
                result.Add(discoveredDevice);
            }

            return result;
        }
    }
}
