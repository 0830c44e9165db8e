/*
 * Wires the device-connection screen together: Initialize builds the one-time connected panel, one
 * of two AOBT connected panel controllers and the scanning panel, then subscribes to connector and
 * background-reconnect events. Choosing a linked device in the scanning panel either starts a new
 * connection or, if the background reconnect controller already holds that device, shows it
 * straight away in the AOBT panel. Each connect result is routed by protocol: protocol 2 devices
 * get progress handlers and start automatic communication, other devices open the one-time panel,
 * and failures go back to the scanning panel. Initialize must run before Open, Close or any event,
 * since all of them use the fields it sets.
 */
using Assets.Scripts.DeviceCommunication;
using Assets.Scripts.DeviceCommunication.Application;
using Assets.Scripts.DeviceCommunication.Application.AOBT;
using Assets.Scripts.DeviceCommunication.Connection;
using Assets.Scripts.DeviceCommunication.Discovery;
using Assets.Scripts.Persistence.LocalCache;
using Assets.Scripts.UDS;
using Assets.Scripts.UI.DeviceCommunication.ConnectPanelParent;
using Assets.Scripts.UI.DeviceCommunication.ScanningPanel;
using Assets.Scripts.UI.DeviceCommunication.ScanningPanel.LinkedDevicesList;
using TELRELOR_CONSOLE_SCHEMA;
using UnityEngine;

namespace Assets.Scripts.UI.DeviceCommunication
{
    public class DeviceCommunicationViewController
    {

        private ScanningPanel.ScanningPanelController _scanningPanelController;
        private ConnectedPanelController _connectedPanelController;
        private IAOBTConnectedPanelController _aobtConnectedPanelController;
        private ConnectPanelParent.ConnectPanelParentView _connectPanelParentView;

        private BackgroundReconnectController _backgroundReconnectController;

        private IDeviceConnector _deviceConnector;
        private IDeviceDiscoverer _deviceDiscoverer;
        /// <summary>
        /// Set by the first Open so that only that call opens the scanning panel; later calls only
        /// reopen the parent view.
        /// </summary>
        private bool _everOpened;

        public void Initialize(ConnectedPanelView connectedPanelView,
            AOBTConnectedPanelView aobtConnectedPanelView,
            AOBTConnectedDebugPanelView aobtConnectedDebugPanelView,
            ScanningPanelView scanningPanelView,
            ConnectPanelParentView connectPanelParentView,
            ILocalCache localcache,
            BackgroundReconnectController bgreconnector,
            IDeviceConnector deviceConnector,
            IDeviceDiscoverer deviceDiscoverer,
            bool debugPanelEnabled)
        {
            _deviceConnector = deviceConnector;
            _deviceDiscoverer = deviceDiscoverer;

            _backgroundReconnectController = bgreconnector;
            _connectPanelParentView = connectPanelParentView;

            _connectedPanelController = new ConnectedPanelController();
            _connectedPanelController.Initialize(localcache, OnDisconnectClicked, connectedPanelView);

            // The flag chooses which implementation fills _aobtConnectedPanelController; only the
            // debug version is given the local cache, and the view for the other version goes
            // unused.
            if (debugPanelEnabled)
            {
                AOBTConnectedDebugPanelController newAobtDebugController = new AOBTConnectedDebugPanelController();
                newAobtDebugController.Initialize(localcache, OnDisconnectClicked, aobtConnectedDebugPanelView);
                _aobtConnectedPanelController = newAobtDebugController;
            }
            else
            {
                AOBTConnectedPanelController aobtConnectedPanelController = new AOBTConnectedPanelController();
                aobtConnectedPanelController.Initialize(OnDisconnectClicked, aobtConnectedPanelView);
                _aobtConnectedPanelController = aobtConnectedPanelController;
            }

          

            _scanningPanelController = new ScanningPanelController();
            // Selection callback: a device already in bgreconnector.connectedLinkedDevices needs
            // no new connection, so scanning closes and the AOBT panel shows the device held
            // there.
            _scanningPanelController.Initialize(scanningPanelView, _deviceDiscoverer, _deviceConnector, async (LinkedDeviceModel model) => {

				if (!bgreconnector.connectedLinkedDevices.ContainsKey(model.deviceId))
				{
					_deviceConnector.ConnectToDevice(model.deviceId, model.ConnectionType);
				}
				else
				{
					_scanningPanelController.Close();
                    _aobtConnectedPanelController.DisplayConnectedLinkedDevice(bgreconnector.connectedLinkedDevices[model.deviceId]);
				}
            });

            _deviceConnector.DiveComputerConnectResult += async(sender, result) =>
            {
                if (result.Success)
                {
                    if(result.ConnectedDevice.ConnectionProtocol == 2)
                    {
                        
                        // Protocol 2 results are handled as ConnectedAOBTDevice; the handlers
                        // below are attached before StartAutomaticCommunication so they are in
                        // place once communication begins.
                        ConnectedAOBTDevice aobtDevice = result.ConnectedDevice as ConnectedAOBTDevice;

						aobtDevice.Communicator.OnProgress += (object o, TransferProgressEventArgs transferArgs) =>
						{
                        };

						aobtDevice.Communicator.OnDivesProgress +=
							(object p, DivesProgress args) =>
							{
                                LogManager.Trace("Got a dives progress!", LogManager.LOGLEVEL.ERROR);
                                // Dive progress is repackaged for the scanning panel with fixed
                                // first and last arguments, e.g. PercentOfTotalComplete 40 becomes
                                // (1, 40, 100); the AOBT panel gets the raw args.
                                _scanningPanelController.OnTransferProgress(aobtDevice, new TransferProgressEventArgs(1, args.PercentOfTotalComplete, 100));
								_aobtConnectedPanelController.OnLogDownloadProgress(args);
							};

						aobtDevice.Communicator.OnFirmwareProgress +=
						  (object p, FirmwareProgress args) =>
						  {
                              _scanningPanelController.OnTransferProgress(aobtDevice, new TransferProgressEventArgs(1, args.PercentComplete, 100));
							  _aobtConnectedPanelController.OnFirmwareProgress(args);
						  };

						aobtDevice.Communicator.StartAutomaticCommunication();

						
						_scanningPanelController.OnDeviceConnected(aobtDevice);
					}
					else
					{
                        // Any other protocol is treated as a one-time device and opens the
                        // standard connected panel instead of the AOBT one.
                        _scanningPanelController.OnDeviceConnected(result.ConnectedDevice as ConnectedOneTimeDevice);
						_connectedPanelController.Open(result.ConnectedDevice as ConnectedOneTimeDevice);
					}

				}
                else
                {
                    // The whole failed result is serialized to JSON so every field appears in the
                    // log.
                    LogManager.Trace("Connect failed: " + Newtonsoft.Json.JsonConvert.SerializeObject(result), LogManager.LOGLEVEL.ERROR);
                    _scanningPanelController.OnConnectFailed(result);
                }
            };

            // Bond updates from the background reconnect controller pass straight to the scanning
            // panel.
            _backgroundReconnectController.OnBondedAOBTDeviceUpdated += (object sender, BondedAOBTDevice device) =>
            {
                LogManager.Trace("Bonded Device Updated: " + device.Name + " ");
                _scanningPanelController.OnBondedAOBTDeviceUpdated(device);
            };
            
        }

        public void Open()
        {
            _connectPanelParentView.Open();

            if (!_everOpened)
            {
                _everOpened = true;
                _scanningPanelController.Open();
            }
        }

        public void Close()
        {
            _connectPanelParentView.Close();
        }

        /// <summary>
        /// Both connected panels receive this as their disconnect callback; it closes both
        /// whichever one sent it, then reopens scanning and tells it the device is gone.
        /// </summary>
        private void OnDisconnectClicked(string deviceId)
        {
            Debug.Log("Disconnect sent successfully.");
            _connectedPanelController.Close();
            _aobtConnectedPanelController.Close();

            _scanningPanelController.Open();
            _scanningPanelController.OnDeviceDisconnected(deviceId);
        }
    }
}
