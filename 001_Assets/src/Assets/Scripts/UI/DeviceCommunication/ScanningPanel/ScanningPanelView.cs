using System;
using System.Collections.Generic;
using Assets.Scripts.DeviceCommunication.Connection;
using Assets.Scripts.UI.DeviceCommunication.ScanningPanel.DeviceList;
using Assets.Scripts.UI.DeviceCommunication.ScanningPanel.LinkedDevicesList;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.DeviceCommunication.ScanningPanel
{
    /// <summary>
    /// The connect tab's scanning panel: the scan toggle with its progress indicator, the devices
    /// the scan finds and the linked (bonded) devices, each in a BTDeviceSimpleList. A click on a
    /// row hands its model to the controller; the rows show the connection state.
    /// </summary>
    public class ScanningPanelView : MonoBehaviour
    {
        private const string CONNECTED_STRING = "Connected";
        private const string DISCONNECTED_STRING = "Disconnected";
        private const string CONNECT_FAILED_STRING = "Could not connect: ";
        private const string LAST_SEEN_STRING = "Last seen ";

        [SerializeField]
        private Toggle scanToggle;

        [SerializeField]
        private GameObject progressIndicator;

        [SerializeField]
        private BTDeviceSimpleList discoveredDeviceList;

        [SerializeField]
        private BTDeviceSimpleList linkedDeviceList;

        private Action<DiscoveredDeviceModel> _onDeviceSelected;
        private Action<LinkedDeviceModel> _onLinkedDeviceSelected;
        private Action _enableScan;
        private Action _disableScan;

        /// <summary>
        /// Set while the panel moves the toggle itself, so only the user's changes start or stop a
        /// scan.
        /// </summary>
        private bool _showingScanState;

        public void Initialize(Action<DiscoveredDeviceModel> onDeviceSelected, Action<LinkedDeviceModel> onLinkedDeviceSelected, Action enableScan, Action disableScan)
        {
            _onDeviceSelected = onDeviceSelected;
            _onLinkedDeviceSelected = onLinkedDeviceSelected;
            _enableScan = enableScan;
            _disableScan = disableScan;
            scanToggle.onValueChanged.AddListener(OnScanToggleChanged);
            discoveredDeviceList.Initialize(new List<DiscoveredDeviceModel>(), OnDiscoveredRowClicked);
            linkedDeviceList.Initialize(new List<DiscoveredDeviceModel>(), OnLinkedRowClicked);
        }

        public void Open()
        {
            gameObject.SetActive(true);
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// A new scan starts with an empty list.
        /// </summary>
        public void ShowScanEnabled()
        {
            discoveredDeviceList.Clear();
            ShowScanState(true);
        }

        public void ShowScanDisabled()
        {
            ShowScanState(false);
        }

        public void AddDiscoveredDevice(DiscoveredDeviceModel device)
        {
            discoveredDeviceList.AddItemToList(device);
        }

        public void UpdateDiscoveredDevice(DiscoveredDeviceModel device)
        {
            // The row keeps the state it shows (Connecting, Connected ...).
            if (discoveredDeviceList.Items.TryGetValue(device.deviceId, out var row))
            {
                device.DeviceState = row.DiscoveredDeviceModel.DeviceState;
            }
            discoveredDeviceList.UpdateItem(device);
        }

        public void RemoveDiscoveredDevice(DiscoveredDeviceModel device)
        {
            discoveredDeviceList.Remove(device);
        }

        public void ShowDeviceConnected(string deviceId)
        {
            ShowState(discoveredDeviceList, deviceId, CONNECTED_STRING);
        }

        /// <summary>
        /// The failure's message goes on the row of the device that could not be connected.
        /// </summary>
        public void ShowOneTimeConnectFailed(ConnectToDiveComputerResult result)
        {
            var state = CONNECT_FAILED_STRING + result.ErrorMessage;
            if (result.DeviceId == null || !ShowState(discoveredDeviceList, result.DeviceId, state))
            {
                ShowState(linkedDeviceList, result.DeviceId, state);
            }
        }

        public void DeviceDisconnected(string deviceId)
        {
            ShowState(discoveredDeviceList, deviceId, DISCONNECTED_STRING);
            if (linkedDeviceList.Items.TryGetValue(deviceId, out var row))
            {
                ((LinkedDeviceModel)row.DiscoveredDeviceModel).Connected = false;
                ShowState(linkedDeviceList, deviceId, DISCONNECTED_STRING);
            }
        }

        public void AOBTDeviceConnected(LinkedDeviceModel device)
        {
            AOBTDeviceUpdated(device);
        }

        /// <summary>
        /// Shows a linked device as connected or when it was last seen. NO_CHANGE keeps the
        /// transfer the row shows. Linked devices are reported from the device's own work, off the
        /// frame loop, so the row changes at the end of the frame.
        /// </summary>
        public async void AOBTDeviceUpdated(LinkedDeviceModel device)
        {
            await new WaitForEndOfFrame();
            if (device.ProgressStatus == ProgressStatus.NO_CHANGE && linkedDeviceList.Items.TryGetValue(device.deviceId, out var row))
            {
                var shown = (LinkedDeviceModel)row.DiscoveredDeviceModel;
                device.ProgressStatus = shown.ProgressStatus;
                device.Progress = shown.Progress;
            }
            device.DeviceState = LinkedState(device);
            linkedDeviceList.AddItemToList(device);
        }

        /// <summary>
        /// A transfer's progress on a linked device's row, e.g. "Downloading 25%"; like the linked
        /// devices, at the end of the frame.
        /// </summary>
        public async void OnTransferProgress(LinkedDeviceModel progress)
        {
            await new WaitForEndOfFrame();
            if (!linkedDeviceList.Items.TryGetValue(progress.deviceId, out var row)) return;
            var device = (LinkedDeviceModel)row.DiscoveredDeviceModel;
            device.ProgressStatus = progress.ProgressStatus;
            device.Progress = progress.Progress;
            device.DeviceState = LinkedState(device);
            linkedDeviceList.UpdateItem(device);
        }

        private static string LinkedState(LinkedDeviceModel device)
        {
            if (device.Progress != null && device.Progress.Item2 > 0
                && (device.ProgressStatus == ProgressStatus.DOWNLOADING || device.ProgressStatus == ProgressStatus.UPLOADING))
            {
                var percent = (int)(device.Progress.Item1 / device.Progress.Item2 * 100);
                return (device.ProgressStatus == ProgressStatus.DOWNLOADING ? "Downloading " : "Uploading ") + percent + "%";
            }
            return device.Connected ? CONNECTED_STRING : LAST_SEEN_STRING + device.LastSeen.ToString("g");
        }

        private void ShowScanState(bool scanning)
        {
            _showingScanState = true;
            scanToggle.isOn = scanning;
            _showingScanState = false;
            progressIndicator.SetActive(scanning);
        }

        private void OnScanToggleChanged(bool isOn)
        {
            if (_showingScanState) return;
            if (isOn)
            {
                _enableScan?.Invoke();
            }
            else
            {
                _disableScan?.Invoke();
            }
        }

        private static bool ShowState(BTDeviceSimpleList list, string deviceId, string state)
        {
            if (deviceId == null || !list.Items.TryGetValue(deviceId, out var row)) return false;
            row.DiscoveredDeviceModel.DeviceState = state;
            list.UpdateItem(row.DiscoveredDeviceModel);
            return true;
        }

        private void OnDiscoveredRowClicked(DiscoveredDeviceModel device)
        {
            _onDeviceSelected?.Invoke(device);
        }

        private void OnLinkedRowClicked(DiscoveredDeviceModel device)
        {
            _onLinkedDeviceSelected?.Invoke((LinkedDeviceModel)device);
        }
    }
}
