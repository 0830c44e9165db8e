/*
 * Connects the app's device platform to the simulated dive computer and drives the AOBT debug
 * panel through its buttons, checking the text each reply leaves in the panel, the info dialog,
 * the enable-AI reply and two rounds of the dive download dialog. It reuses RunUntil, Field and
 * Store from DiveDownloadTests, so frame ticking, private-field access and the shared dive store
 * behave the same in both classes. Press relies on a sentinel in the option text: a reply counts
 * as seen only once the panel replaces it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Scripts.DeviceCommunication;
using Assets.Scripts.DeviceCommunication.Application;
using Assets.Scripts.DeviceCommunication.Connection;
using Assets.Scripts.DeviceCommunication.Application.AOBT;
using Assets.Scripts.DeviceCommunication.DataLink;
using Assets.Scripts.DeviceCommunication.Helpers.Communicators;
using Assets.Scripts.UI.DeviceCommunication;
using MaterialUI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static ProjectTests.DeviceCommunication.DiveDownloadTests;

namespace ProjectTests.DeviceCommunication
{
    /// <summary>
    /// Computer info, enable AI and the AOBT debug panel's buttons against the simulated computer.
    /// </summary>
    [Collection("Engine")]
    public class ComputerInfoTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own empty data folder,
        /// no cloud address and a fresh frame loop.
        /// </summary>
        public ComputerInfoTests()
        {
            Environment.SetEnvironmentVariable("TORDEFEN_PERSISTENT_DATA_PATH", ConsoleProcess.TempFolder());
            Environment.SetEnvironmentVariable("TORDEFEN_CLOUD_URL", null);
            FrameLoop.Reset();
        }

        /// <summary>The AOBT debug panel as the scene lays it out: ten debug buttons.</summary>
        public static (AOBTConnectedDebugPanelView, List<Button>) DebugPanel(ConnectedAOBTDevice device)
        {
            var view = new GameObject("Debug").AddComponent<AOBTConnectedDebugPanelView>();
            var buttons = Enumerable.Range(0, 10).Select(i => new GameObject("Debug" + i).AddComponent<Button>()).ToList();
            // The panel reads its buttons from this private list; the indexes used later follow
            // the order built here.
            view.GetType().GetField("DebugButtons", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(view, buttons);
            var controller = new AOBTConnectedDebugPanelController();
            // The disconnect callback is a no-op; this test only reads the panel.
            controller.Initialize(Store(), id => { }, view);
            controller.DisplayConnectedLinkedDevice(device);
            // The text can be null before the first update, hence the empty-string fallback.
            RunUntil(() => (Field<Text>(view, "ConnectedText").text ?? "").StartsWith("Connected"));
            return (view, buttons);
        }

        /// <summary>
        /// Precondition: the reply text must differ from "pressed", or RunUntil fails after 20 s.
        /// </summary>
        private static string Press(AOBTConnectedDebugPanelView view, Button button)
        {
            Field<Text>(view, "OptionText").text = "pressed";
            button.onClick.Invoke();
            RunUntil(() => Field<Text>(view, "OptionText").text != "pressed");
            return Field<Text>(view, "OptionText").text;
        }

        [Fact]
        public void DebugPanelShowsTheDevicesRepliesItsInfoAndDownloadsTheDivesItLists()
        {
            // The app's own connection: the TELRELOR console daemon on the simulated radio.
            var platform = new DeviceCommunicationPlatform(Store());
            try
            {
                ConnectToDiveComputerResult connected = null;
                // Subscribed before connecting, so a result raised during ConnectToDevice is not
                // missed.
                platform.DeviceConnector.DiveComputerConnectResult += (sender, result) => connected = result;
                platform.DeviceConnector.ConnectToDevice("E4A1B2C3D4F5", 2);
                RunUntil(() => connected != null);
                Assert.True(connected.Success, connected.ErrorMessage);
                // IsType both asserts and casts, so a different device type fails here rather than
                // inside the panel.
                UseDebugPanel(Assert.IsType<ConnectedAOBTDevice>(connected.ConnectedDevice));
            }
            finally
            {
                platform.Shutdown();
            }
        }

        private static void UseDebugPanel(ConnectedAOBTDevice device)
        {
            var (view, buttons) = DebugPanel(device);
            Assert.Equal("Connected to Perdix (0C-0D) Bluetooth LE", Field<Text>(view, "ConnectedText").text);

            Assert.Contains("\"MessageProtocolVersion\": 1", Press(view, buttons[0]));
            var handlers = Press(view, buttons[1]);
            Assert.Contains("\"Success\": true", handlers);
            Assert.Contains("\"HandlerId\": 3", handlers);
            Assert.Contains("Received Error: 3 in response to handler message 02:09", Press(view, buttons[2]));
            Assert.Contains("\"Data\": \"0C-0D\"", Press(view, buttons[3]));
            Assert.Contains("\"FirmwareVersionMajor\": 92", Press(view, buttons[4]));
            Assert.Contains("\"Status\": 0", Press(view, buttons[5]));

            // The alert's body lists model, link, serial, firmware and firmware id on separate
            // lines.
            Field<Button>(view, "GetInfoButton").onClick.Invoke();
            RunUntil(() => DialogManager.showing.OfType<DialogAlert>().Any());
            Assert.Equal("Perdix\nBluetooth LE\nSerial:3A5C19F2\nFW V92 English\nFWID 0C-0D", DialogManager.showing.OfType<DialogAlert>().Last().bodyText.text);

            // This model has no AI to enable: the command answers "not supported".
            Assert.Equal("Command Failed: 800", Press(view, Field<Button>(view, "EnableAiButton")));

            // With dive 1 in the store only dives 2 and 3 are offered; checking the first gets dive 2.
            buttons[8].onClick.Invoke();
            RunUntil(() => DialogManager.showing.OfType<DialogCheckboxList>().Any());
            // Single also asserts that exactly one checkbox dialog is open.
            var all = DialogManager.showing.OfType<DialogCheckboxList>().Single();
            all.OnItemClick(0);
            all.AffirmativeButtonClicked();
            RunUntil(() => Store().GetDiveLogList().Count == 1);
            Assert.Equal("1", Store().GetDiveLogList().Single().GetDiveNumber());

            buttons[8].onClick.Invoke();
            // The first dialog may still be listed, so the wait only ends on a different one; Last
            // then takes that newest one.
            RunUntil(() => DialogManager.showing.OfType<DialogCheckboxList>().Any(d => d != all));
            var fresh = DialogManager.showing.OfType<DialogCheckboxList>().Last();
            // Two options remain after the first round's download.
            Assert.Equal(2, fresh.options.Length);
            fresh.OnItemClick(0);
            fresh.AffirmativeButtonClicked();
            RunUntil(() => Store().GetDiveLogList().Count == 2);
            // Sorted because the store's own order is not asserted.
            Assert.Equal(new[] { "1", "2" }, Store().GetDiveLogList().Select(d => d.GetDiveNumber()).OrderBy(n => n));
        }
    }
}
