/*
 * Simulates device discovery from two lists of mock dive computers supplied by the caller. A scan
 * first raises DeviceDiscovered at once for each computer whose connection type the helper judges
 * compatible with the requested scan type. It then replays the same computers as DeviceUpdated
 * events, half a second apart, raises ScanFinished, and returns only after a further wait. Bonded
 * devices come straight from the second list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Assets.Scripts.DeviceCommunication.Application;
using Assets.Scripts.DeviceCommunication.Application.Mock;
using Assets.Scripts.DeviceCommunication.Helpers;
using Assets.Scripts.DeviceCommunication.PlatformHelpers.Windows10;
using Assets.Scripts.DeviceCommunication.TELRELORTestCore.Batch;
using TELRELOR_CONSOLE_SCHEMA;
using UnityEngine;

namespace Assets.Scripts.DeviceCommunication.Discovery.Mock
{
    public class MockDeviceDiscoverer : IDeviceDiscoverer
    {
        /// <summary>
        /// Held by reference, so changes the caller makes to these lists show up in later scans and
        /// bonded queries.
        /// </summary>
        private List<MockDiveComputer> _mockComputers;
        private List<MockDiveComputer> _mockBondedComputers;

        public event EventHandler<DiscoveredDevice> DeviceDiscovered;
        public event EventHandler<DiscoveredDevice> DeviceRemoved;
        public event EventHandler<DiscoveredDevice> DeviceUpdated;
        public event EventHandler<ScanFinishedEventArgs> ScanFinished;

        public MockDeviceDiscoverer(List<MockDiveComputer> mockComputers, List<MockDiveComputer> mockBondedComputers)
        {
            _mockComputers = mockComputers;
            _mockBondedComputers = mockBondedComputers;
        }
        public async Task<RequestAvailableScanTypesResult> GetAvailableScanTypesAsync()
        {
            // Offers three scan types, listed in the order 1, 3, 2.
            return new RequestAvailableScanTypesResult()
            {
                AvailableScanTypes = new List<int>()
                {
                    1,
                    3,
                    2,
                },
                Success = true
            };
        }

        public async Task<ScanForDevicesResult> ScanForDevicesAsync(int preferredScanType)
        {
            // Each discovered device reports a signal 5 weaker than the one before it. With three
            // compatible computers, the first pass reports -30, -35 and -40.
            int signalStrength = -30;
            // The filter is lazy and is evaluated again for the second pass, so each pass sees the
            // list as it is at that moment.
            foreach (var cmp in _mockComputers.Where(x =>
                MockHelpers.AreCompatibleBtProtocols(x.ConnectionType, preferredScanType)))
            {
                DeviceDiscovered?.Invoke(this, new DiscoveredDevice()
                {
                    Bonded = false,
                    ConnectionType = cmp.ConnectionType,
                    Connected = true,
                    Id = cmp.ConnectionId,
                    Name = cmp.Description,
                    SignalStrength = signalStrength
                });

                signalStrength = signalStrength - 5;
            }

            // The update pass starts 3 lower than discovery. For three computers it reports -33,
            // -38 and -43, each after a half-second wait, taking about 1.5 seconds in all.
            signalStrength = -33;
            foreach (var cmp in _mockComputers.Where(x =>
                MockHelpers.AreCompatibleBtProtocols(x.ConnectionType, preferredScanType)))
            {
                await new WaitForSeconds(0.5f);
                DeviceUpdated?.Invoke(this, new DiscoveredDevice()
                {
                    Bonded = false,
                    ConnectionType = cmp.ConnectionType,
                    Connected = true,
                    Id = cmp.ConnectionId,
                    Name = cmp.Description,
                    SignalStrength = signalStrength
                });
                signalStrength = signalStrength - 5;
            }


            ScanFinished?.Invoke(this, new ScanFinishedEventArgs());
            // ScanFinished fires before this three-second wait, so a caller awaiting the task
            // receives its result about three seconds after the event.
            await new WaitForSeconds(3);
            return new ScanForDevicesResult()
            {
                InitiatedScanType = preferredScanType,
                Success = true
            };
        }

        public async Task<StopScanForDevicesResult> StopScanForDevicesAsync()
        {
            // Raises ScanFinished even when no scan is running, and does not cut short a scan
            // already in progress.
            ScanFinished?.Invoke(this, new ScanFinishedEventArgs());

            return new StopScanForDevicesResult()
            {
                Success = true
            };
        }

        public async Task<GetBondedDevicesResult> GetBondedDevicesAsync()
        {
            return new GetBondedDevicesResult()
            {
                Success = true,
                BondedDevices =
                    _mockBondedComputers.Select(computer => new DiscoveredDevice()
                        {
                            Bonded = true,
                            ConnectionType = computer.ConnectionType,
                            Connected = false,
                            Id = computer.ConnectionId,
                            Name = computer.Description,
                            SignalStrength = -90
                        }
                    ).ToArray()
            };
        }
    }
}
