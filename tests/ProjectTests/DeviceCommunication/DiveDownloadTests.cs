/*
 * Drives the AOBT communicator and the one-time connected panel against SimulatedComputerLink and
 * checks what lands in the shared dive store: automatic communication downloads every listed dive
 * once and a second connection downloads none, and the panel downloads only the checked dives and
 * then lists only the rest. Its static helpers are shared with ComputerInfoTests: RunUntil
 * advances the frame loop in simulated time, Field reads private UI fields and Store returns the
 * process-wide store.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using Assets.Scripts.DeviceCommunication.Application;
using Assets.Scripts.DeviceCommunication.Application.AOBT;
using Assets.Scripts.DeviceCommunication.Helpers.Communicators;
using Assets.Scripts.Persistence.LocalCache;
using Assets.Scripts.Persistence.LocalCache.SyncV2;
using Assets.Scripts.UI.DeviceCommunication;
using MaterialUI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace ProjectTests.DeviceCommunication
{
    /// <summary>
    /// Downloading dives from the simulated dive computer (its image holds dives 1-3, serial
    /// 3A5C19F2) into the user's store, through the AOBT communicator and the connected panels.
    /// </summary>
    [Collection("Engine")]
    public class DiveDownloadTests
    {
        /// <summary>
        /// Every downloaded dive must carry this serial; the info dialog shows it as
        /// Serial:3A5C19F2.
        /// </summary>
        public const uint Serial = 0x3A5C19F2;

        public DiveDownloadTests()
        {
            Environment.SetEnvironmentVariable("TORDEFEN_PERSISTENT_DATA_PATH", ConsoleProcess.TempFolder());
            Environment.SetEnvironmentVariable("TORDEFEN_CLOUD_URL", null);
            FrameLoop.Reset();
        }

        /// <summary>
        /// The cast assumes the static instance is a LocalCacheToSyncableAdaptor; each call reads
        /// the static anew.
        /// </summary>
        public static LocalCacheToSyncableAdaptor Store()
        {
            return (LocalCacheToSyncableAdaptor)LocalCacheToSyncableAdaptor.SyncableInstance;
        }

        /// <summary>Runs frames until the condition holds (or fails after 20 s).</summary>
        public static void RunUntil(Func<bool> condition)
        {
            // Each pass ticks 0.1 s of frame time but sleeps only 5 ms, so frame-driven timers run
            // ahead of wall time, while the 20 s limit is real time. A condition that already
            // holds returns before any tick.
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(20), "timed out");
                FrameLoop.Tick(0.1f);
                Thread.Sleep(5);
            }
        }

        public static T Field<T>(object component, string name)
        {
            // GetField returns null for an unknown name, so a mistyped name ends in a
            // NullReferenceException.
            return (T)component.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(component);
        }

        [Fact]
        public void AutoSyncDownloadsTheDivesTheStoreLacksAndASecondRunNone()
        {
            var link = new SimulatedComputerLink();
            // The communicator and its Bluetooth communicator both wrap the same link.
            var communicator = new AOBTCommunicator(link, new BluetoothCommunicator(link), Store());
            var progress = new List<int>();
            communicator.OnDivesProgress += (sender, p) => progress.Add(p.PercentOfTotalComplete);
            communicator.StartAutomaticCommunication();
            // Both parts are needed: Downloading is also false before the download starts, and 100
            // alone could arrive before the flag clears.
            RunUntil(() => !communicator.CurrentDivesProgress.Downloading && progress.Contains(100));

            var dives = Store().GetDiveLogList().OrderBy(d => d.DiveLogHeader.Timestamp).ToList();
            Assert.Equal(new[] { "1", "2", "3" }, dives.Select(d => d.GetDiveNumber()));
            Assert.All(dives, d => Assert.Equal(Serial, d.GetSerialNumber()));
            // Precision 1 compares to one decimal place.
            Assert.Equal(30.5f, dives[1].DiveLogFooter.MaxDiveDepth, 1);
            // .Result blocks the test thread until the info call completes.
            Assert.Equal("Perdix", (communicator.GetConnectedComputerInfo().Result).ModelName);

            // A new connection: the manifest is read again, every dive is in the store already.
            var again = new AOBTCommunicator(link, new BluetoothCommunicator(link), Store());
            var moreProgress = 0;
            again.OnDivesProgress += (sender, p) => moreProgress++;
            var sent = link.Sent;
            again.StartAutomaticCommunication();
            // Idle detection: more than eight new sends since the snapshot and none in the last
            // half second mean the exchange has settled.
            RunUntil(() => link.Sent > sent + 8 && DateTime.Now - link.LastSent > TimeSpan.FromSeconds(0.5));
            Assert.Equal(0, moreProgress);
            Assert.Equal(3, Store().GetDiveLogList().Count);
        }

        [Fact]
        public void OneTimePanelListsTheManifestAndDownloadsTheCheckedDives()
        {
            var link = new SimulatedComputerLink();
            var view = new GameObject("Connected").AddComponent<ConnectedPanelView>();
            var controller = new ConnectedPanelController();
            string disconnected = null;
            controller.Initialize(Store(), id => disconnected = id, view);
            // ConnectionType 2 is the same value SimulatedComputerLink reports; the device id
            // comes back through the disconnect callback.
            controller.Open(new ConnectedOneTimeDevice { DeviceId = "E4A1B2C3D4F5", ConnectionType = 2, ConnectionProtocol = 1, Communicator = new BluetoothCommunicator(link) });
            // Checking for null first avoids calling StartsWith on text not yet set.
            RunUntil(() => Field<Text>(view, "ConnectedText").text != null && Field<Text>(view, "ConnectedText").text.StartsWith("Connected"));
            Assert.Equal("Connected to Perdix (0C-0D) Bluetooth LE", Field<Text>(view, "ConnectedText").text);

            Field<Button>(view, "DownloadDivesButton").onClick.Invoke();
            RunUntil(() => DialogManager.showing.OfType<DialogCheckboxList>().Any());
            var list = DialogManager.showing.OfType<DialogCheckboxList>().Single();
            Assert.Equal(3, list.options.Length);
            Assert.StartsWith("Dive #2 ", list.options[1]);
            // Checks the second and third options, which the assertion below expects to be dives 2
            // and 3.
            list.OnItemClick(1);
            list.OnItemClick(2);
            list.AffirmativeButtonClicked();
            RunUntil(() => Field<Text>(view, "OptionText").text == "Command Success.");

            var dives = Store().GetDiveLogList().OrderBy(d => d.DiveLogHeader.Timestamp).ToList();
            Assert.Equal(new[] { "2", "3" }, dives.Select(d => d.GetDiveNumber()));
            Assert.Equal(Serial, dives[0].GetSerialNumber());
            // Dive 2, the earlier of the two by timestamp, is expected to have nine displayable
            // records.
            Assert.Equal(9, Store().GetDisplayableDiveLogRecords(dives[0].DiveID).Count);

            // Listing again marks those two as downloaded: only dive 1 is offered.
            Field<Button>(view, "DownloadDivesButton").onClick.Invoke();
            // The earlier dialog may still be showing, so only dialogs other than it are counted.
            RunUntil(() => DialogManager.showing.OfType<DialogCheckboxList>().Count(d => d != list) == 1);
            Assert.StartsWith("Dive #1 ", DialogManager.showing.OfType<DialogCheckboxList>().Last().options.Single());

            Field<Button>(view, "GetInfoButton").onClick.Invoke();
            RunUntil(() => DialogManager.showing.OfType<DialogAlert>().Any());
            Assert.Equal("Perdix\nBluetooth LE\nSerial:3A5C19F2\nFW V92 English\nFWID 0C-0D", DialogManager.showing.OfType<DialogAlert>().Single().bodyText.text);

            // Disconnecting passes the device id to the callback given in Initialize.
            Field<Button>(view, "DisconnectButton").onClick.Invoke();
            RunUntil(() => disconnected != null);
            Assert.Equal("E4A1B2C3D4F5", disconnected);
        }
    }
}
