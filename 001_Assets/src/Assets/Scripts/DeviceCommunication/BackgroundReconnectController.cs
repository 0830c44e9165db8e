using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Assets.Scripts.DeviceCommunication.Application.AOBT;
using Assets.Scripts.DeviceCommunication.Connection;
using Assets.Scripts.DeviceCommunication.Discovery;

namespace Assets.Scripts.DeviceCommunication
{
    /// <summary>
    /// Keeps the bonded AOBT dive computers linked: lists the bonded devices, connects in the
    /// background to those that speak AOBT, and holds each connected one by device id until it
    /// disconnects. Every change to a bonded device is raised by OnBondedAOBTDeviceUpdated.
    /// </summary>
    public class BackgroundReconnectController
    {
        /// <summary>
        /// The protocol of AOBT dive computers.
        /// </summary>
        public const int AOBT_PROTOCOL = 2;

        private readonly IDeviceDiscoverer _deviceDiscoverer;
        private readonly IDeviceConnector _deviceConnector;
        private readonly Dictionary<string, BondedAOBTDevice> _bondedDevices = new Dictionary<string, BondedAOBTDevice>();

        /// <summary>
        /// The AOBT devices connected now, by device id.
        /// </summary>
        public Dictionary<string, ConnectedAOBTDevice> connectedLinkedDevices { get; } = new Dictionary<string, ConnectedAOBTDevice>();

        public event EventHandler<BondedAOBTDevice> OnBondedAOBTDeviceUpdated;

        public BackgroundReconnectController(IDeviceDiscoverer deviceDiscoverer, IDeviceConnector deviceConnector)
        {
            _deviceDiscoverer = deviceDiscoverer;
            _deviceConnector = deviceConnector;
            _deviceConnector.DiveComputerConnectResult += OnConnectResult;
        }

        /// <summary>
        /// Lists the bonded devices, then connects each one that is not connected and offers the
        /// AOBT protocol.
        /// </summary>
        public async Task ReconnectBondedDevicesAsync()
        {
            var bonded = await _deviceDiscoverer.GetBondedDevicesAsync();
            if (!bonded.Success)
            {
                LogManager.Trace("Could not list the bonded devices: " + bonded.ErrorMessage, LogManager.LOGLEVEL.ERROR);
                return;
            }

            foreach (var device in bonded.BondedDevices)
            {
                var bondedDevice = Bonded(device.Id);
                bondedDevice.Name = device.Name;
                bondedDevice.ConnectionType = device.ConnectionType;
                bondedDevice.Connected = connectedLinkedDevices.ContainsKey(device.Id);
                OnBondedAOBTDeviceUpdated?.Invoke(this, bondedDevice);
            }

            foreach (var device in bonded.BondedDevices)
            {
                if (connectedLinkedDevices.ContainsKey(device.Id)) continue;
                var protocols = await _deviceConnector.GetAvailableConnectionProtocols(device.Id, device.ConnectionType);
                if (protocols.Success && protocols.ConnectionProtocols != null && protocols.ConnectionProtocols.Contains(AOBT_PROTOCOL))
                {
                    _deviceConnector.ConnectToDevice(device.Id, device.ConnectionType);
                }
            }
        }

        private BondedAOBTDevice Bonded(string deviceId)
        {
            if (!_bondedDevices.TryGetValue(deviceId, out var bondedDevice))
            {
                bondedDevice = new BondedAOBTDevice() { Id = deviceId };
                _bondedDevices[deviceId] = bondedDevice;
            }
            return bondedDevice;
        }

        /// <summary>
        /// Every AOBT connection, the user's too, is held until its device disconnects. The
        /// connected device itself is shown by whoever handles the connect result; only its
        /// disconnect is raised here. The device is not asked anything, as its automatic
        /// communication is using the link.
        /// </summary>
        private void OnConnectResult(object sender, ConnectToDiveComputerResult result)
        {
            if (!result.Success || !(result.ConnectedDevice is ConnectedAOBTDevice aobtDevice)) return;

            connectedLinkedDevices[aobtDevice.DeviceId] = aobtDevice;
            var bondedDevice = Bonded(aobtDevice.DeviceId);
            bondedDevice.ConnectionType = aobtDevice.ConnectionType;
            bondedDevice.Connected = true;
            bondedDevice.LastSeen = DateTime.Now;

            aobtDevice.Communicator.OnDisconnected += (o, disconnect) =>
            {
                connectedLinkedDevices.Remove(aobtDevice.DeviceId);
                bondedDevice.Connected = false;
                bondedDevice.LastSeen = DateTime.Now;
                OnBondedAOBTDeviceUpdated?.Invoke(this, bondedDevice);
            };
        }
    }
}
