/*
 * Connects a device-discovery service and a device connector to a scanning panel view. Initialize
 * gives the view callbacks for picking a device, picking a linked device and turning scanning on
 * or off, and subscribes to discovery events that become view models for the view. Other code
 * calls the public On... methods with connection, bonding, disconnection, failure and
 * transfer-progress events, and each is turned into a view call. Initialize must run before Open
 * or any handler, because every member uses the fields it sets. Scanning starts by itself only on
 * the first Open.
 */
using Assets.Scripts.DeviceCommunication.Application;
using Assets.Scripts.DeviceCommunication.Application.AOBT;
using Assets.Scripts.DeviceCommunication.Connection;
using Assets.Scripts.DeviceCommunication.Discovery;
using Assets.Scripts.UDS;
using Assets.Scripts.UI.DeviceCommunication.ScanningPanel.LinkedDevicesList;
using Assets.Scripts.UI.Helpers;
using MaterialUI;
using Assets.Scripts.ManifestParser.Utility;
using System;
using UnityEngine;
using Assets.Scripts.Extensions;

namespace Assets.Scripts.UI.DeviceCommunication.ScanningPanel
{
    public class ScanningPanelController
    {
        /// <summary>
        /// Set on the first Open so that opening the panel again does not restart scanning.
        /// </summary>
        private bool _everOpened = false;
        private IDeviceDiscoverer _deviceDiscoverer;
        private IDeviceConnector _deviceConnector;
        private ScanningPanelView _scanningPanelView;
        private Action<LinkedDeviceModel> _onLinkedDeviceSelectedAction;

        public void Initialize(ScanningPanelView scanningPanelView, IDeviceDiscoverer deviceDiscoverer, IDeviceConnector deviceConnector, Action<LinkedDeviceModel> OnLinkedDeviceSelectedAction)
        {
            _deviceConnector = deviceConnector;
            _deviceDiscoverer = deviceDiscoverer;
            _onLinkedDeviceSelectedAction = OnLinkedDeviceSelectedAction;
            _scanningPanelView = scanningPanelView;
            // The view calls these four callbacks when the user picks a discovered device, picks a
            // linked device, or turns scanning on or off.
            _scanningPanelView.Initialize(OnDeviceSelected, OnLinkedDeviceSelected, EnableScan, DisableScan);

            // The lambdas drop the sender and pass only the device on. They are anonymous, so each
            // call to Initialize adds another set of subscriptions.
            _deviceDiscoverer.DeviceDiscovered += (object sender, DiscoveredDevice device) => OnDeviceDiscovered(device);
            _deviceDiscoverer.DeviceUpdated += (object sender, DiscoveredDevice device) => OnDeviceUpdated(device);
            _deviceDiscoverer.DeviceRemoved += (object sender, DiscoveredDevice device) => OnDeviceRemoved(device);
            _deviceDiscoverer.ScanFinished += (object sender, ScanFinishedEventArgs args) => OnScanFinished(args);
        }

        private void OnDeviceSelected(DiscoveredDeviceModel deviceData)
        {
            // Nothing is awaited or read back here. Success or failure reaches the view only when
            // OnDeviceConnected or OnConnectFailed is called.
            _deviceConnector.ConnectToDevice(deviceData.deviceId, deviceData.ConnectionType);
        }

        private void OnLinkedDeviceSelected(LinkedDeviceModel linkedDeviceModel)
        {
            _onLinkedDeviceSelectedAction(linkedDeviceModel);
        }

        /// <summary>
        /// The view shows the disabled state at once, before the stop call is awaited. Because the
        /// method is async void, callers cannot await it or catch its exceptions.
        /// </summary>
        private async void DisableScan()
        {
            _scanningPanelView.ShowScanDisabled();
            await _deviceDiscoverer.StopScanForDevicesAsync();
        }

        /// <summary>
        /// Like DisableScan, this updates the view first and then starts the scan without the
        /// caller waiting.
        /// </summary>
        private async void EnableScan()
        {
            _scanningPanelView.ShowScanEnabled();
            await _deviceDiscoverer.ScanForDevicesAsync(PermissionNeeds.DISCOVERY_PERIPHERAL_WITH_BONDING);
        }

        public void Open()
        {
            _scanningPanelView.Open();
            // The view opens on every call, but only the first call starts a scan. Later opens
            // leave scanning as it was.
            if (_everOpened) return;
            
            _everOpened = true;
            EnableScan();
        }

        public void OnDeviceDiscovered(DiscoveredDevice device)
        {
            // A default vector image is used when the helper singleton is absent. Otherwise the
            // helper looks up an image by the advertised device name.
            var imageData = new ImageData(new VectorImageData());
            if (SWDiveComputerImageHelper.Instance != null)
            {
                imageData = SWDiveComputerImageHelper.Instance.GetImageData(device.Name);
            }
            _scanningPanelView.AddDiscoveredDevice(new DiscoveredDeviceModel()
            {
                deviceId = device.Id,
                diveComputerText = device.Name,
                ConnectionType = device.ConnectionType,
                imageData = imageData,
                SignalStrength = device.SignalStrength
            });
        }

        public async void OnDeviceUpdated(DiscoveredDevice device)
        {
            // The update waits until the end of the frame. OnDeviceRemoved runs at once, so a
            // removal that arrives in the same frame as an update is applied before that update.
            await new WaitForEndOfFrame();
            var imageData = new ImageData(new VectorImageData());
            if (SWDiveComputerImageHelper.Instance != null)
            {
                imageData = SWDiveComputerImageHelper.Instance.GetImageData(device.Name);
            }
            _scanningPanelView.UpdateDiscoveredDevice(new DiscoveredDeviceModel()
            {
                deviceId = device.Id,
                diveComputerText = device.Name,
                ConnectionType = device.ConnectionType,
                imageData = imageData,
                SignalStrength = device.SignalStrength
            });
        }

        public void OnDeviceRemoved(DiscoveredDevice device)
        {
            // Only deviceId is filled in, so the view has nothing else to find the entry by.
            _scanningPanelView.RemoveDiscoveredDevice(new DiscoveredDeviceModel() { deviceId = device.Id });
        }

        public void OnDeviceConnected(ConnectedOneTimeDevice oneTimeDevice)
        {
            // The scan stop is started but not awaited. The device is then marked connected and
            // the panel closes.
            DisableScan();
            _scanningPanelView.ShowDeviceConnected(oneTimeDevice.DeviceId);
            _scanningPanelView.ShowScanDisabled();
            _scanningPanelView.Close();
        }

        public async void OnDeviceConnected(ConnectedAOBTDevice aobtDevice)
        {
            LogManager.Trace("Connected to AOBT device. Gonna show on scanning panel: " + aobtDevice.ToJson(), LogManager.LOGLEVEL.ERROR);
            // The model name comes from the device itself, not from the discovery data. The image
            // lookup gets the raw name, while the display text turns a null name into an empty
            // string.
            var connectedComputerInfo = await aobtDevice.Communicator.GetConnectedComputerInfo();
            var imageData = new ImageData(new VectorImageData());
            if (SWDiveComputerImageHelper.Instance != null)
            {
                imageData = SWDiveComputerImageHelper.Instance.GetImageData(connectedComputerInfo.ModelName);
            }
            // LastSeen is the local time of the connection. Progress starts as DISABLED because no
            // transfer is running yet.
            var linkedDeviceModel = new LinkedDeviceModel()
            {
                deviceId = aobtDevice.DeviceId,
                diveComputerText = connectedComputerInfo.ModelName ?? "",
                ConnectionType = aobtDevice.ConnectionType,
                imageData = imageData,
                FirmwareInfo = connectedComputerInfo.FirmwareIdCode,
                LastSeen = System.DateTime.Now,
                Connected = true,
                ProgressStatus = ProgressStatus.DISABLED
            };
            _scanningPanelView.AOBTDeviceConnected(linkedDeviceModel);
        }

        public void OnBondedAOBTDeviceUpdated(BondedAOBTDevice device)
        {
            // For a bonded device, the name and image both come from the firmware id.
            var modelName = device.FWID.ModelName();
            var imageData = new ImageData(new VectorImageData());
            if (SWDiveComputerImageHelper.Instance != null)
            {
                imageData = SWDiveComputerImageHelper.Instance.GetImageData(modelName);
            }
            var linkedDeviceModel = new LinkedDeviceModel()
            {
                deviceId = device.Id,
                diveComputerText = modelName,
                ConnectionType = device.ConnectionType,
                LastSeen = device.LastSeen,
                imageData = imageData,
                Connected = device.Connected,
                FirmwareInfo = device.FWID,
                ProgressStatus = ProgressStatus.NO_CHANGE
            };
            _scanningPanelView.AOBTDeviceUpdated(linkedDeviceModel);
        }

        public void Close()
        {
            _scanningPanelView.Close();
        }

        public void OnDeviceDisconnected(string deviceId)
        {
            _scanningPanelView.DeviceDisconnected(deviceId);
        }

        /// <summary>
        /// The event arguments are not read. Any finish, however it came about, only switches the
        /// view to the disabled state and does not restart the scan.
        /// </summary>
        public void OnScanFinished(ScanFinishedEventArgs args)
        {
            _scanningPanelView.ShowScanDisabled();
        }

        public void OnConnectFailed(ConnectToDiveComputerResult result)
        {
            // The result goes to the view unchanged.
            _scanningPanelView.ShowOneTimeConnectFailed(result);
        }

        /// <summary>
        /// The model carries only the id, the status and the progress pair. All other fields keep
        /// their defaults.
        /// </summary>
        public void OnTransferProgress(ConnectedAOBTDevice device, TransferProgressEventArgs transferProgress)
        {
            // Progress is passed as (complete, total); for example 30 of 120 becomes (30, 120),
            // and the view works out the fraction. Any direction other than DOWNLOAD is shown as
            // UPLOADING.
            _scanningPanelView.OnTransferProgress(new LinkedDeviceModel()
            {
                deviceId = device.DeviceId,
                ProgressStatus = transferProgress.Direction == TransferProgressEventArgs.TransferDirection.DOWNLOAD ? ProgressStatus.DOWNLOADING : ProgressStatus.UPLOADING,
                Progress = new Tuple<float, float>(transferProgress.Complete, transferProgress.Total)
            });
        }
    }
}
