/*
 * Drives the connect tab's view controller over the platform's discoverer, connector and
 * background reconnect controller, then steps the engine's frame loop until the scanning panel's
 * lists reach an expected state. Each test sets its environment variables first, because
 * OpenConnectTab is what builds the platform; the mock test shows that the discoverer is chosen
 * from that setting. The panel's private lists and toggle are read by reflection, so renaming
 * those fields in ScanningPanelView breaks these tests. Dispose shuts the platform down and clears
 * the variables that tests change.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Assets.Scripts.DeviceCommunication;
using Assets.Scripts.DeviceCommunication.Discovery.Mock;
using Assets.Scripts.Persistence.LocalCache.SyncV2;
using Assets.Scripts.UI.DeviceCommunication;
using Assets.Scripts.UI.DeviceCommunication.ConnectPanelParent;
using Assets.Scripts.UI.DeviceCommunication.ScanningPanel;
using Assets.Scripts.UI.DeviceCommunication.ScanningPanel.DeviceList;
using Assets.Scripts.UI.DeviceCommunication.ScanningPanel.LinkedDevicesList;
using ProjectTests.Cloud;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace ProjectTests.DeviceLayer
{
    /// <summary>
    /// The connect tab as the app joins it (DeviceCommunicationViewController over the platform's
    /// discoverer and connector), with the real TELRELOR console started by the daemon from beside
    /// the test program, on the simulated radio.
    /// </summary>
    [Collection("Engine")]
    public class ConnectTabTests : IDisposable
    {
        /// <summary>
        /// Device ids from the BluetoothDevices.csv set in the constructor; a full scan lists all
        /// four, and only the two BONDED ones appear as linked after a reconnect.
        /// </summary>
        private const string LE = "E4A1B2C3D4F5";
        private const string BONDED_LE = "C0FFEE123456";
        private const string CLASSIC = "1A2B3C4D5E6F";
        private const string BONDED_CLASSIC = "5E6F1A2B3C4D";

        /// <summary>
        /// Stays null until OpenConnectTab runs, which is why Dispose uses a null-conditional call.
        /// </summary>
        private DeviceCommunicationPlatform _platform;
        private ScanningPanelView _scanning;
        private ConnectedPanelView _connectedPanel;
        private AOBTConnectedPanelView _aobtPanel;

        public ConnectTabTests()
        {
            Environment.SetEnvironmentVariable("TORDEFEN_PERSISTENT_DATA_PATH", ConsoleProcess.TempFolder());
            Environment.SetEnvironmentVariable("TORDEFEN_BLUETOOTH_DEVICES", Path.Combine(AppContext.BaseDirectory, "BluetoothDevices.csv"));
            // Clearing the mock setting here and in Dispose keeps the mock test's file from
            // switching later tests onto the mock discoverer.
            Environment.SetEnvironmentVariable(DeviceCommunicationPlatform.MOCK_DIVE_COMPUTERS_SETTING, null);
            FrameLoop.Reset();
            // An EventProcessor object is put in the scene before any panel is built.
            new GameObject("Events").AddComponent<EventProcessor>();
        }

        public void Dispose()
        {
            // Only a test that opened the tab has a platform to shut down.
            _platform?.Shutdown();
            Environment.SetEnvironmentVariable(DeviceCommunicationPlatform.MOCK_DIVE_COMPUTERS_SETTING, null);
            // Restores the default device list that
            // AFailedConnectShowsTheConsolesMessageOnTheDevicesRow replaces.
            Environment.SetEnvironmentVariable("TORDEFEN_BLUETOOTH_DEVICES", null);
        }

        /// <summary>The connect tab opened as the app opens it: scanning starts.</summary>
        private void OpenConnectTab()
        {
            // The engine's thread: the scripts' async void work is not the test runner's to await.
            SynchronizationContext.SetSynchronizationContext(null);
            // The same store instance goes to the platform and to the controller; tests later read
            // it back to count synced dives.
            var localCache = LocalCacheToSyncableAdaptor.SyncableInstance;
            _platform = new DeviceCommunicationPlatform(localCache);
            _scanning = new GameObject("Scanning").AddComponent<ScanningPanelView>();
            _connectedPanel = new GameObject("Connected").AddComponent<ConnectedPanelView>();
            _aobtPanel = new GameObject("AOBT").AddComponent<AOBTConnectedPanelView>();
            // Both connected panels start hidden so a test can tell which one a connect opened by
            // waiting on activeSelf.
            _connectedPanel.gameObject.SetActive(false);
            _aobtPanel.gameObject.SetActive(false);
            var controller = new DeviceCommunicationViewController();
            // The controller is given the platform's own reconnect controller, connector and
            // discoverer, so scans and clicks run through the platform under test.
            controller.Initialize(_connectedPanel, _aobtPanel, new GameObject("Debug").AddComponent<AOBTConnectedDebugPanelView>(),
                _scanning, new GameObject("Connect").AddComponent<ConnectPanelParentView>(), localCache,
                _platform.BackgroundReconnectController, _platform.DeviceConnector, _platform.DeviceDiscoverer, false);
            // Opening starts a scan at once; the first test asserts the scan toggle is on straight
            // after this call.
            controller.Open();
        }

        private static T Field<T>(object owner, string name)
        {
            // GetField returns null for a missing or renamed field, so a wrong name fails here
            // with a NullReferenceException, not with a clear message.
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        /// <summary>
        /// Read on every access, so each use sees the panel's current list object.
        /// </summary>
        private BTDeviceSimpleList Discovered => Field<BTDeviceSimpleList>(_scanning, "discoveredDeviceList");
        private BTDeviceSimpleList Linked => Field<BTDeviceSimpleList>(_scanning, "linkedDeviceList");
        private Toggle ScanToggle => Field<Toggle>(_scanning, "scanToggle");

        /// <summary>Runs frames (each about a frame's time) until the condition holds.</summary>
        private static void RunUntil(Func<bool> condition, string what, int timeoutMs = 30000)
        {
            var deadline = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            // The condition is checked before any tick, so one that already holds returns at once
            // without running a frame.
            while (!condition())
            {
                // The deadline is wall-clock time, 30 s by default; game time advanced by ticks
                // does not count towards it.
                if (DateTime.UtcNow > deadline) throw new TimeoutException("Waited for " + what);
                FrameLoop.Tick(0.02f);
                // The sleep gives background work on other threads real time to progress between
                // frames.
                Thread.Sleep(20);
            }
        }

        private static string Shown(BTDeviceSimpleList list, string deviceId)
        {
            // Null while the device has no row, so callers test the state with ?. and == true
            // until the row exists.
            return list.Items.TryGetValue(deviceId, out var row) ? row.DiscoveredDeviceModel.DeviceState : null;
        }

        [Fact]
        public void ScanListsTheRadiosDevicesUntilItFinishesAndTheBondedOnesAreListedAsLinked()
        {
            OpenConnectTab();
            Assert.True(ScanToggle.isOn);
            RunUntil(() => !ScanToggle.isOn, "the scan to finish");

            // ToDictionary throws on a repeated deviceId, so a device listed twice fails the test
            // here.
            var found = Discovered.Items.Values.Select(row => row.DiscoveredDeviceModel).ToDictionary(d => d.deviceId);
            Assert.Equal(new[] { BONDED_CLASSIC, BONDED_LE, CLASSIC, LE }.OrderBy(id => id), found.Keys.OrderBy(id => id));
            Assert.Equal("Tordefen LE", found[LE].diveComputerText);
            Assert.Equal(2, found[LE].ConnectionType);
            Assert.Equal("Tordefen Classic", found[CLASSIC].diveComputerText);
            Assert.Equal(1, found[CLASSIC].ConnectionType);

            // Toggling starts a new scan with an empty list.
            ScanToggle.isOn = true;
            // The list is emptied synchronously when the toggle is set, before any frame runs.
            Assert.Empty(Discovered.Items);
            // Waiting for the toggle alone could pass before the rows are back, so the count of
            // four is checked too.
            RunUntil(() => !ScanToggle.isOn && Discovered.Items.Count == 4, "the second scan");

            // Bonded devices reach the linked list only through this reconnect; its rows can
            // appear frames after the task completes, hence the second wait.
            var reconnect = _platform.BackgroundReconnectController.ReconnectBondedDevicesAsync();
            RunUntil(() => reconnect.IsCompleted, "the reconnect");
            RunUntil(() => Linked.Items.Count == 2, "the bonded devices");
            Assert.Equal(new[] { BONDED_CLASSIC, BONDED_LE }.OrderBy(id => id), Linked.Items.Keys.OrderBy(id => id));
        }

        [Fact]
        public void MockDiscovererListsItsCompatibleDevicesAndItsBondedOnes()
        {
            // Three compatible devices, one of them with ConnectionType 3, plus one bonded device.
            var mockFile = Path.Combine(ConsoleProcess.TempFolder(), "mock.json");
            File.WriteAllText(mockFile, "{\"DiveComputers\":[" +
                "{\"ConnectionId\":\"MOCK-LE\",\"Description\":\"Mock LE\",\"ConnectionType\":2,\"ConnectionProtocol\":2}," +
                "{\"ConnectionId\":\"MOCK-CLASSIC\",\"Description\":\"Mock Classic\",\"ConnectionType\":1,\"ConnectionProtocol\":1}," +
                "{\"ConnectionId\":\"MOCK-IRDA\",\"Description\":\"Mock IrDA\",\"ConnectionType\":3,\"ConnectionProtocol\":1}]," +
                "\"BondedDiveComputers\":[{\"ConnectionId\":\"MOCK-BONDED\",\"Description\":\"Mock Bonded\",\"ConnectionType\":2,\"ConnectionProtocol\":2}]}");
            // Set before OpenConnectTab so the platform built there picks MockDeviceDiscoverer.
            Environment.SetEnvironmentVariable(DeviceCommunicationPlatform.MOCK_DIVE_COMPUTERS_SETTING, mockFile);

            OpenConnectTab();
            Assert.IsType<MockDeviceDiscoverer>(_platform.DeviceDiscoverer);
            RunUntil(() => !ScanToggle.isOn, "the mock scan to finish");
            // A don't-care scan finds classic and low energy devices, not the others.
            Assert.Equal(new[] { "MOCK-CLASSIC", "MOCK-LE" }, Discovered.Items.Keys.OrderBy(id => id));
            Assert.Equal("Mock LE", Discovered.Items["MOCK-LE"].DiscoveredDeviceModel.diveComputerText);
            // The updates that follow the discovery carry the falling signal strengths.
            Assert.Equal(-33, Discovered.Items["MOCK-LE"].DiscoveredDeviceModel.SignalStrength);

            var reconnect = _platform.BackgroundReconnectController.ReconnectBondedDevicesAsync();
            RunUntil(() => reconnect.IsCompleted, "the reconnect");
            RunUntil(() => Linked.Items.ContainsKey("MOCK-BONDED"), "the mock bonded device");
        }

        [Fact]
        public void ClickingADeviceConnectsThroughTheDaemonClassicToTheOneTimePanelLowEnergyToALinkedAOBTDevice()
        {
            OpenConnectTab();
            RunUntil(() => !ScanToggle.isOn && Discovered.Items.Count == 4, "the scan");

            // The row's click handler runs with null event data, as the app's pointer data is not
            // needed.
            Discovered.Items[CLASSIC].OnPointerClick(null);
            RunUntil(() => _connectedPanel.gameObject.activeSelf, "the one-time panel");
            // The classic row's state text turns to "Connected" while the one-time panel shows.
            Assert.Equal("Connected", Shown(Discovered, CLASSIC));

            // The scanning panel is reopened before the next row is clicked.
            _scanning.Open();
            Discovered.Items[LE].OnPointerClick(null);
            // The row may show the automatic sync's download progress by the time it is listed.
            RunUntil(() => Linked.Items.TryGetValue(LE, out var listed) && ((LinkedDeviceModel)listed.DiscoveredDeviceModel).Connected, "the linked AOBT device");
            // A low energy connect ends in the reconnect controller's linked set and leaves the
            // AOBT panel hidden; that panel opens only from the linked row below.
            Assert.True(_platform.BackgroundReconnectController.connectedLinkedDevices.ContainsKey(LE));
            Assert.False(_aobtPanel.gameObject.activeSelf);
            // The row's info and the automatic sync's dives come over the one link at once.
            var row = (LinkedDeviceModel)Linked.Items[LE].DiscoveredDeviceModel;
            Assert.Equal(("Perdix", "0C-0D"), (row.diveComputerText, row.FirmwareInfo));
            // The count is read through the adaptor the platform was given, so it sees the dives
            // the automatic sync stored.
            RunUntil(() => ((LocalCacheToSyncableAdaptor)LocalCacheToSyncableAdaptor.SyncableInstance).GetDiveLogList().Count == 3, "the synced dives");

            // A linked device that is connected opens its AOBT panel without connecting again; the
            // panel lists the firmware that the cloud's firmware server offers.
            using (new CloudStandIn())
            {
                Linked.Items[LE].OnPointerClick(null);
                RunUntil(() => _aobtPanel.gameObject.activeSelf, "the AOBT panel");
                Assert.False(_scanning.gameObject.activeSelf);
            }
        }

        [Fact]
        public void AFailedConnectShowsTheConsolesMessageOnTheDevicesRow()
        {
            // This file replaces the default list, so the scan finds only this one device.
            var devices = Path.Combine(ConsoleProcess.TempFolder(), "devices.csv");
            // A classic device is paired with PIN 0000 on connect; this one wants another PIN.
            File.WriteAllLines(devices, new[] { "7A1B2C3D4E5F,Tordefen Locked Classic,classic,526084,4321,false" });
            Environment.SetEnvironmentVariable("TORDEFEN_BLUETOOTH_DEVICES", devices);

            OpenConnectTab();
            RunUntil(() => !ScanToggle.isOn && Discovered.Items.Count == 1, "the scan");
            Discovered.Items["7A1B2C3D4E5F"].OnPointerClick(null);
            // Shown is null until the row exists; ?. with == true keeps the condition false until
            // then.
            RunUntil(() => Shown(Discovered, "7A1B2C3D4E5F")?.StartsWith("Could not connect: ") == true, "the failure");
            Assert.False(_connectedPanel.gameObject.activeSelf);
            // The row shows more than the prefix, so the console's own message text follows it.
            Assert.True(Shown(Discovered, "7A1B2C3D4E5F").Length > "Could not connect: ".Length);
        }
    }
}
