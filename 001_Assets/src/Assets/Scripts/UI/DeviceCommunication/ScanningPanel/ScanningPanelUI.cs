/*
 * Runs a scan panel whose toggle starts and stops scanning and whose list mirrors device discovery
 * events. Initialize stores the start, stop and selection callbacks and gives the list an empty
 * model set. The first OnEnable then clears the list, turns the toggle on and fires the start
 * callback. Discovery, update and removal events become DiscoveredDeviceModel entries, with
 * additions and updates deferred to the end of the frame. Connection events rewrite the status
 * text of the list's current selected item, and OnScanFinished turns the toggle off.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.DeviceCommunication.Application;
using Assets.Scripts.DeviceCommunication.Discovery;
using Assets.Scripts.UI.DeviceCommunication.ScanningPanel.DeviceList;
using Assets.Scripts.UI.Helpers;
using MaterialUI;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.DeviceCommunication.ScanningPanel
{
    public class ScanningPanelUI : MonoBehaviour
    {
        [SerializeField]
        private Toggle toggle;

        [SerializeField]
        private GameObject progressIndicator;

        [SerializeField]
        private BTDeviceSimpleList DetectedDeviceList;

        /// <summary>
        /// Filled by Initialize; each callback is invoked with ?. so calls made before Initialize
        /// simply do nothing.
        /// </summary>
        private Action _onStartScanAction;

        private Action _onStopScanAction;

        private Action<DiscoveredDeviceModel> _onDeviceSelectedAction;

        /// <summary>
        /// Set on the first enable, so reopening the panel later keeps the existing list and does
        /// not start another scan.
        /// </summary>
        private bool _everEnabled;

        public void Initialize(Action<DiscoveredDeviceModel> onDeviceSelected, Action onStartScanAction,
            Action onStopScanAction)
        {
            _onStartScanAction = onStartScanAction;
            _onStopScanAction = onStopScanAction;
            _onDeviceSelectedAction = onDeviceSelected;
            // The list starts empty and receives the selection callback, so picking an entry
            // reports that device's model.
            DetectedDeviceList.Initialize(new List<DiscoveredDeviceModel>(), _onDeviceSelectedAction);
        }

        public void Open()
        {
            gameObject.SetActive(true);
        }

        public void StartScan()
        {
            // Clearing first keeps results from an earlier scan out of the new one.
            DetectedDeviceList.Clear();
            toggle.isOn = true;
        }

        public void OnEnable()
        {
            if (_everEnabled) return;
            
            _everEnabled = true;
            
            StartScan();
            
            _onStartScanAction?.Invoke();
        }

        public void StopScan()
        {
            toggle.isOn = false;
        }

        public void OnToggleChanged()
        {
            Debug.Log($"Toggle was changed to {toggle.isOn}");
            // The progress indicator is shown only while the toggle is on.
            progressIndicator?.SetActive(toggle.isOn);

            if (toggle.isOn)
            {
                StartScan();
                _onStartScanAction?.Invoke();
            }
            else
            {
                _onStopScanAction?.Invoke();
            }
        }

        public async void OnDeviceDiscovered(DiscoveredDevice device)
        {
            // The list change is pushed back to the end of the current frame.
            await new WaitForEndOfFrame();
            
            var imageData = new ImageData(new VectorImageData());
            // Without the image helper instance, the entry keeps a blank vector image.
            if (SWDiveComputerImageHelper.Instance != null)
            {
                imageData = SWDiveComputerImageHelper.Instance.GetImageData(device.Name);
            }
            DetectedDeviceList.AddItemToList(new DiscoveredDeviceModel()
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
            await new WaitForEndOfFrame();
            
            var imageData = new ImageData(new VectorImageData());
            if (SWDiveComputerImageHelper.Instance != null)
            {
                imageData = SWDiveComputerImageHelper.Instance.GetImageData(device.Name);
            }
            DetectedDeviceList.UpdateItem(new DiscoveredDeviceModel()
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
            // Only deviceId is set on this model; its other fields keep their defaults.
            DetectedDeviceList.Remove(new DiscoveredDeviceModel {deviceId = device.Id});
        }

        public void OnDeviceConnected(ConnectedOneTimeDevice oneTimeDevice)
        {
            // The label reads "Connected (" followed by the stringified connection type and ")".
            DetectedDeviceList.currentSelectedItem.DeviceState.text = "Connected (" + ConnectionType.Stringify(oneTimeDevice.ConnectionType) + ")";
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }

        public void OnDeviceDisconnected()
        {
            DetectedDeviceList.currentSelectedItem.DeviceState.text = "Disconnected";
        }

        public async void OnScanFinished(ScanFinishedEventArgs args)
        {
            await new WaitForEndOfFrame();
            // Turning the toggle off after the frame ends puts the panel back in its idle state.
            StopScan();
        }
    }
}
