using System;
using System.Collections.Generic;
using System.IO;
using Assets.Scripts.DeviceCommunication.Application.Mock;
using Assets.Scripts.DeviceCommunication.Connection;
using Assets.Scripts.DeviceCommunication.Connection.Windows;
using Assets.Scripts.DeviceCommunication.Discovery;
using Assets.Scripts.DeviceCommunication.Discovery.Mock;
using Assets.Scripts.DeviceCommunication.Discovery.Windows;
using Assets.Scripts.DeviceCommunication.PlatformHelpers.Windows10;
using Assets.Scripts.Persistence.LocalCache;
using Assets.Scripts.UI.DeviceCommunication;
using Assets.Scripts.UI.DeviceCommunication.ConnectPanelParent;
using Assets.Scripts.UI.DeviceCommunication.ScanningPanel;
using Newtonsoft.Json;

namespace Assets.Scripts.DeviceCommunication
{
    /// <summary>
    /// The device layer of the desktop app: one TELRELORDaemon (the console in JSON mode) with the
    /// Windows discoverer and connector over it, and the background reconnect of bonded devices.
    /// When the mock setting names a file, its dive computers are discovered in place of the radio's.
    /// </summary>
    public class DeviceCommunicationPlatform
    {
        /// <summary>
        /// The environment variable that names a JSON file of mock dive computers:
        /// {"DiveComputers":[...], "BondedDiveComputers":[...]}, each with ConnectionId,
        /// Description, ConnectionType and ConnectionProtocol.
        /// </summary>
        public const string MOCK_DIVE_COMPUTERS_SETTING = "TORDEFEN_MOCK_DIVE_COMPUTERS";

        private class MockDiveComputers
        {
            public List<MockDiveComputer> DiveComputers { get; set; } = new List<MockDiveComputer>();
            public List<MockDiveComputer> BondedDiveComputers { get; set; } = new List<MockDiveComputer>();
        }

        public TELRELORDaemon Daemon { get; }
        public IDeviceDiscoverer DeviceDiscoverer { get; }
        public IDeviceConnector DeviceConnector { get; }
        public BackgroundReconnectController BackgroundReconnectController { get; }

        public DeviceCommunicationPlatform(ILocalCache localCache)
        {
            Daemon = new TELRELORDaemon();
            DeviceConnector = new Windows10DeviceConnectorAdaptor(Daemon, localCache);

            var mockFile = Environment.GetEnvironmentVariable(MOCK_DIVE_COMPUTERS_SETTING);
            if (string.IsNullOrEmpty(mockFile))
            {
                DeviceDiscoverer = new Windows10DeviceDiscovererAdaptor(Daemon);
            }
            else
            {
                var mock = JsonConvert.DeserializeObject<MockDiveComputers>(File.ReadAllText(mockFile));
                DeviceDiscoverer = new MockDeviceDiscoverer(mock.DiveComputers, mock.BondedDiveComputers);
            }

            BackgroundReconnectController = new BackgroundReconnectController(DeviceDiscoverer, DeviceConnector);
        }

        /// <summary>
        /// The connect tab's view controller over these pieces; the bonded devices are listed (and
        /// the AOBT ones reconnected) from the start.
        /// </summary>
        public DeviceCommunicationViewController CreateViewController(ConnectedPanelView connectedPanelView,
            AOBTConnectedPanelView aobtConnectedPanelView, AOBTConnectedDebugPanelView aobtConnectedDebugPanelView,
            ScanningPanelView scanningPanelView, ConnectPanelParentView connectPanelParentView, ILocalCache localCache)
        {
            // The panels hold the texts they write and the device lists with their row template, as
            // their prefabs do; each row a copy of the template with its texts.
            UIObjects.Children(connectedPanelView, "ConnectedText", "OptionText");
            UIObjects.Children(aobtConnectedPanelView, "OptionText", "AdvancedStatusText");
            foreach (var list in UIObjects.Children(scanningPanelView, "discoveredDeviceList", "linkedDeviceList"))
            {
                var row = UIObjects.Children(list, "itemContainer", "itemPrefab")[1];
                UIObjects.Children(row, "m_DiveComputerName", "_mItem", "_mDeviceState", "SignalStrength");
                row.gameObject.SetActive(false);
            }
            // The connect tab's frame holds its panels, which show and hide with it.
            foreach (var panel in new UnityEngine.Component[] { connectedPanelView, aobtConnectedPanelView, aobtConnectedDebugPanelView, scanningPanelView })
            {
                panel.transform.SetParent(connectPanelParentView.transform, false);
            }
            var viewController = new DeviceCommunicationViewController();
            viewController.Initialize(connectedPanelView, aobtConnectedPanelView, aobtConnectedDebugPanelView, scanningPanelView,
                connectPanelParentView, localCache, BackgroundReconnectController, DeviceConnector, DeviceDiscoverer, Settings.DebugMode);
            _ = BackgroundReconnectController.ReconnectBondedDevicesAsync();
            return viewController;
        }

        /// <summary>
        /// Ends the console; the app calls this as it quits.
        /// </summary>
        public void Shutdown()
        {
            Daemon.Stop();
        }
    }
}
