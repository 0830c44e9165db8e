/*
 * Implements discovery on Windows by sending commands to a shared daemon object and awaiting its
 * replies. Each query builds a command with a fixed name and sends it. It then passes the returned
 * receipt, with a two-second timeout, to the daemon to await the typed response. Device and scan
 * events arrive from the daemon independently of these request calls.
 */
using System;
using System.Threading.Tasks;
using Assets.Scripts.DeviceCommunication.PlatformHelpers.Windows10;
using TELRELOR_CONSOLE_SCHEMA;
using TELRELOR_CONSOLE_SCHEMA.Commands;
using UnityEngine;

namespace Assets.Scripts.DeviceCommunication.Discovery.Windows
{
    /// <summary>
    /// Forwards discovery requests to the TELRELORDaemon as named commands and re-raises the daemon's
    /// device events as this adaptor's own.
    /// </summary>
    public class Windows10DeviceDiscovererAdaptor : IDeviceDiscoverer
    {
        private TELRELORDaemon _daemon;
        public event EventHandler<DiscoveredDevice> DeviceDiscovered;
        public event EventHandler<DiscoveredDevice> DeviceRemoved;
        public event EventHandler<DiscoveredDevice> DeviceUpdated;
        public event EventHandler<ScanFinishedEventArgs> ScanFinished;
        /// <summary>
        /// Timeout in milliseconds, handed to every ExpectResponse call in this class.
        /// </summary>
        public const int STANDARD_TIMEOUT_MS = 2000;
        public Windows10DeviceDiscovererAdaptor(TELRELORDaemon daemon)
        {
            _daemon = daemon;
            
            // Subscribed once per adaptor in the constructor. Events are re-raised with the
            // daemon's own sender rather than this adaptor as sender.
            _daemon.DeviceDiscovered += ((sender, device) =>
            {
                DeviceDiscovered?.Invoke(sender, device);
            });
            _daemon.DeviceRemoved += ((sender, device) =>
            {
                DeviceRemoved?.Invoke(sender, device);
            });
            _daemon.DeviceUpdated += ((sender, device) =>
            {
                DeviceUpdated?.Invoke(sender, device);
            });
            _daemon.ScanFinished += ((sender, args) =>
            {
                ScanFinished?.Invoke(sender, args);
            });
        }
        public async Task<RequestAvailableScanTypesResult> GetAvailableScanTypesAsync()
        {
            var requestCommand = new Command()
            {
                CommandName = "scantypes"
            };

            // The receipt from SendCommand is handed to ExpectResponse together with the timeout.
            // Each query keeps these two calls paired in this order.
            var receipt = _daemon.SendCommand(requestCommand);

            return await _daemon.ExpectResponse<RequestAvailableScanTypesResult>(STANDARD_TIMEOUT_MS, receipt);
        }

        public async Task<ScanForDevicesResult> ScanForDevicesAsync(int preferredScanType)
        {
            // ScanCommand carries the requested scan type as ConnectionType, and the daemon's
            // reply is returned as the scan result.
            var requestCommand = new ScanCommand()
            {
                CommandName = "scan",
                ConnectionType = preferredScanType
            };

            var receipt = _daemon.SendCommand(requestCommand);

            return await _daemon.ExpectResponse<ScanForDevicesResult>(STANDARD_TIMEOUT_MS, receipt);
        }

        public async Task<StopScanForDevicesResult> StopScanForDevicesAsync()
        {
            var requestCommand = new Command()
            {
                CommandName = "stopscan"
            };

            var receipt = _daemon.SendCommand(requestCommand);            
            // This half-second pause comes before waiting for the reply begins, so it adds 500 ms
            // ahead of the 2000 ms timeout for a stop request.
            await Task.Delay(500);
            return await _daemon.ExpectResponse<StopScanForDevicesResult>(STANDARD_TIMEOUT_MS, receipt);
        }

        public async Task<GetBondedDevicesResult> GetBondedDevicesAsync()
        {
            var requestCommand = new Command()
            {
                CommandName = "bondeddevices"
            };

            var receipt = _daemon.SendCommand(requestCommand);

            // Like the other queries, the bonded-device list comes entirely from the daemon's
            // typed reply.
            return await _daemon.ExpectResponse<GetBondedDevicesResult>(STANDARD_TIMEOUT_MS, receipt);
        }
    }
}
