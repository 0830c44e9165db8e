/*
 * Runs firmware updates between a cloud stub process that serves a folder of firmware files and a
 * simulated dive computer reached through SimulatedComputerLink. The constructor points persistent
 * data at a new folder, resets the frame loop, writes three firmware files, starts the stub with
 * that folder and exports the address it prints in TORDEFEN_CLOUD_URL. Dispose clears that
 * variable and stops the process. Tests step tasks and panels with RunUntil and Store, both
 * imported from DiveDownloadTests. They read private view widgets with Field and compare the bytes
 * the simulated computer received, installed or holds in memory against the file's bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Scripts.DeviceCommunication.Application;
using Assets.Scripts.DeviceCommunication.Application.AOBT;
using Assets.Scripts.DeviceCommunication.Helpers.Communicators;
using Assets.Scripts.UI.DeviceCommunication;
using DiveComputerSimulator;
using MaterialUI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static ProjectTests.DeviceCommunication.DiveDownloadTests;

namespace ProjectTests.DeviceCommunication
{
    /// <summary>
    /// Firmware updates with the list and file from the cloud stand-in's firmware server: AOBT
    /// install (after the automatic sync) and the one-time panel's DiveCAN download.
    /// </summary>
    [Collection("Engine")]
    public sealed class FirmwareTests : IDisposable
    {
        private readonly ConsoleProcess _cloud;
        /// <summary>
        /// The 3000 bytes follow i*7+3 truncated to a byte (i=0 gives 3, i=1 gives 10, i=37 gives
        /// 262, kept as 6), so a block placed at the wrong offset breaks the comparisons.
        /// </summary>
        private readonly byte[] _firmware = Enumerable.Range(0, 3000).Select(i => (byte)(i * 7 + 3)).ToArray();

        public FirmwareTests()
        {
            Environment.SetEnvironmentVariable("TORDEFEN_PERSISTENT_DATA_PATH", ConsoleProcess.TempFolder());
            FrameLoop.Reset();
            var folder = ConsoleProcess.TempFolder();
            // Only V93 of 0C-0D holds the real payload. V90 and the 0E-0E V94 are ten zero bytes
            // each, there to be listed and passed over.
            File.WriteAllBytes(Path.Combine(folder, "0C-0D_English_V93.aes"), _firmware);
            File.WriteAllBytes(Path.Combine(folder, "0C-0D_English_V90.aes"), new byte[10]);
            File.WriteAllBytes(Path.Combine(folder, "0E-0E_English_V94.aes"), new byte[10]);
            _cloud = new ConsoleProcess("stubs/Cloud", "TordefenCloud", folder, "--firmware", folder);
            // The stub prints its address after "listening on ", and everything from "http" onward
            // is taken as the cloud URL.
            var listening = _cloud.WaitFor("listening on ");
            Environment.SetEnvironmentVariable("TORDEFEN_CLOUD_URL", listening.Substring(listening.IndexOf("http")));
        }

        public void Dispose()
        {
            // Cleared so later tests in the collection do not reach the stopped stub.
            Environment.SetEnvironmentVariable("TORDEFEN_CLOUD_URL", null);
            _cloud.Dispose();
        }

        [Fact]
        public void AobtSyncInstallsTheLatestFirmwareWithProgressAndApplyInstallsIt()
        {
            var link = new SimulatedComputerLink();
            var communicator = new AOBTCommunicator(link, new BluetoothCommunicator(link), Store());
            var view = new GameObject("AOBT").AddComponent<AOBTConnectedPanelView>();
            var panel = new AOBTConnectedPanelController();
            panel.Initialize(id => { }, view);
            var progress = new List<FirmwareProgress>();
            // Each progress report is recorded and also forwarded to the panel, so both the values
            // and the panel text can be checked.
            communicator.OnFirmwareProgress += (sender, p) => { progress.Add(p); panel.OnFirmwareProgress(p); };
            communicator.OnDivesProgress += (sender, p) => panel.OnLogDownloadProgress(p);
            // Automatic communication first downloads the computer's dives and then uploads the
            // newest firmware. The wait ends once it reports READY_TO_INSTALL.
            communicator.StartAutomaticCommunication();
            RunUntil(() => progress.Any(p => p.Status == FirmwareProgressStatus.READY_TO_INSTALL));

            Assert.Equal(_firmware, link.Computer.ReceivedFirmware);
            var uploading = progress.Where(p => p.Status == FirmwareProgressStatus.UPLOADING).Select(p => p.PercentComplete).ToList();
            // The four steps fit three blocks of up to 1024 bytes: 1024/3000 gives 34 percent,
            // 2048/3000 gives 68, and the end gives 100.
            Assert.Equal(new[] { 0, 34, 68, 100 }, uploading);
            // Version 93 is chosen over V90 as the latest for this computer.
            Assert.Equal(93, progress.Last().Version);
            RunUntil(() => Field<Text>(view, "OptionText").text.Contains("Upload of v93 complete."));
            Assert.StartsWith("All dives have been downloaded.", Field<Text>(view, "OptionText").text);
            // The automatic run also stored the simulated computer's three dives.
            Assert.Equal(3, Store().GetDiveLogList().Count);

            // Shown on the panel: the languages the server offers for this computer, its firmware.
            panel.DisplayConnectedLinkedDevice(new ConnectedAOBTDevice { DeviceId = "E4A1B2C3D4F5", ConnectionType = 2, ConnectionProtocol = 2, Communicator = communicator });
            RunUntil(() => view.LanguageDropDown.options.Count > 0);
            // Two English entries, one for each 0C-0D file (V90 and V93). The 0E-0E file does not
            // match this computer.
            Assert.Equal(new[] { "English", "English" }, view.LanguageDropDown.options.Select(o => o.text));
            // The computer still runs 92, because the upload so far is only received and not
            // installed.
            Assert.Equal("Current FW: 92\nFW ID: 0C-0D", Field<Text>(view, "AdvancedStatusText").text);
            Assert.Contains("Upload of v93 complete.", Field<Text>(view, "OptionText").text);

            var information = communicator.QueryFirmwareDownloadInformationAsync();
            RunUntil(() => information.IsCompleted);
            // Before apply, the computer reports the image as downloaded.
            Assert.Equal((byte)DownloadState.FirmwareDownloaded, information.Result.Data.Status);
            var apply = communicator.ApplyFirmwareUpdate();
            RunUntil(() => apply.IsCompleted);
            Assert.Equal(20, apply.Result.MessageId);
            // Apply installs exactly the bytes that were uploaded.
            Assert.Equal(_firmware, link.Computer.InstalledFirmware);
            var version = communicator.GetCurrentFirmwareVersionAsync();
            RunUntil(() => version.IsCompleted);
            // The new version reads back as 0x93, the same digits as v93.
            Assert.Equal(0x93, version.Result.Data);
        }

        [Fact]
        public void BlocksTheDeviceDropsAreSentAgainFromTheOffsetItReports()
        {
            var link = new SimulatedComputerLink();
            // One damaged block makes the computer drop the next block it receives and report the
            // offset to resend from.
            link.Computer.DamagedBlocks = 1;
            var communicator = new AOBTCommunicator(link, new BluetoothCommunicator(link), Store(), false);
            var progress = new List<FirmwareProgress>();
            // The last block is dropped too: the one sent after 68 percent.
            communicator.OnFirmwareProgress += (sender, p) => { progress.Add(p); if (p.PercentComplete == 68) link.Computer.DamagedBlocks = 1; };
            // The computer's info is queried first, then InstallLatestFirmware uploads.
            var info = communicator.GetConnectedComputerInfo();
            RunUntil(() => info.IsCompleted);
            var install = communicator.InstallLatestFirmware();
            RunUntil(() => install.IsCompleted);

            Assert.True(install.Result.Success, install.Result.ErrorMessage);
            // Both drops, the first block and the re-armed last one, were used up and resent.
            Assert.Equal(0, link.Computer.DamagedBlocks);
            Assert.Equal(_firmware, link.Computer.ReceivedFirmware);
            // Resent blocks add no extra progress steps: the percentages match those of the upload
            // without drops.
            Assert.Equal(new[] { 0, 34, 68, 100 }, progress.Where(p => p.Status == FirmwareProgressStatus.UPLOADING).Select(p => p.PercentComplete));
            Assert.Equal(FirmwareProgressStatus.READY_TO_INSTALL, progress.Last().Status);
        }

        [Fact]
        public void OneTimePanelDownloadsTheChosenFirmwareIntoTheComputersMemory()
        {
            var link = new SimulatedComputerLink();
            var view = new GameObject("Connected").AddComponent<ConnectedPanelView>();
            var controller = new ConnectedPanelController();
            string disconnected = null;
            // The panel calls this back with the device id once it disconnects after the transfer,
            // and the test waits on that.
            controller.Initialize(Store(), id => disconnected = id, view);
            controller.Open(new ConnectedOneTimeDevice { DeviceId = "1A2B3C4D5E6F", ConnectionType = 1, ConnectionProtocol = 1, Communicator = new BluetoothCommunicator(link) });
            // A text that is still null counts as empty until the panel shows it is connected.
            RunUntil(() => (Field<Text>(view, "ConnectedText").text ?? "").StartsWith("Connected"));

            Field<Button>(view, "UpdateFirmwareButton").onClick.Invoke();
            RunUntil(() => DialogManager.showing.OfType<DialogRadioList>().Any());
            var versions = DialogManager.showing.OfType<DialogRadioList>().Single();
            // Only 0C-0D files are offered, in ascending version order.
            Assert.Equal(new[] { "English (V90)", "English (V93)" }, versions.options);
            // Index 1 picks English V93, the 3000-byte file.
            versions.OnItemClick(1);
            versions.AffirmativeButtonClicked();
            RunUntil(() => disconnected != null);

            Assert.Equal(ConnectedPanelView.FIRMWARE_TRANSFER_SUCCESS, DialogManager.showing.OfType<DialogAlert>().Last().bodyText.text);
            // The chosen file sits in the computer's memory starting at FIRMWARE_ADDRESS.
            Assert.Equal(_firmware, link.Computer.Memory.Skip((int)SimulatedDiveComputer.FIRMWARE_ADDRESS).Take(_firmware.Length));
        }
    }
}
