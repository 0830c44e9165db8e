/*
 * Connects a panel view for a connected dive computer to that device's communicator and to the
 * firmware download helpers. Initialize must run first: it stores the disconnect callback and
 * gives the view one handler per button or selector. DisplayConnectedLinkedDevice then stores the
 * device, reads its computer info, builds a panel model and shows it. The firmware handlers rely
 * on the device and computer info that DisplayConnectedLinkedDevice stores; they download or read
 * firmware bytes, pass them to the communicator and report the outcome in the view. The latest
 * dive and firmware progress are kept in fields, so each progress update redraws the status with
 * both values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Assets.Scripts.DataManagers;
using Assets.Scripts.DeviceCommunication;
using Assets.Scripts.DeviceCommunication.Application;
using Assets.Scripts.DeviceCommunication.Application.AOBT;
using Assets.Scripts.DeviceCommunication.Discovery;
using Assets.Scripts.DeviceCommunication.Helpers;
using Assets.Scripts.DiveLogParser.Variable_Classes;
using MaterialUI;
using Newtonsoft.Json;
using Assets.Scripts.ManifestParser.Utility;
using UnityEngine;

namespace Assets.Scripts.UI.DeviceCommunication
{
    /// <summary>
    /// The handlers dereference _connectedDevice and _connectedComputerInfo, so they throw until
    /// DisplayConnectedLinkedDevice has set them.
    /// </summary>
    public class AOBTConnectedPanelController : IAOBTConnectedPanelController
    {
        /// <summary>
        /// The backing view component
        /// </summary>
        private AOBTConnectedPanelView _connectedPanelView;

        /// <summary>
        /// The information relevant to the currently connected dive computer.
        /// </summary>
        private ConnectedAOBTDevice _connectedDevice;

        /// <summary>
        /// Information on the connected computer
        /// </summary>
        private ConnectedComputerInfoDto _connectedComputerInfo;

        /// <summary>
        /// Both start as empty instances, so the first update of either kind still has a non-null
        /// counterpart to pass to the view.
        /// </summary>
        DivesProgress _divesProgress = new DivesProgress();
        FirmwareProgress _firmwareProgress = new FirmwareProgress();

        /// <summary>
        /// Replaced with a new empty list each time a device is displayed.
        /// </summary>
        private List<ManifestRecord> _manifestCache;

        /// <summary>
        /// Receives the device's DeviceId when the user disconnects and after a successful firmware
        /// update.
        /// </summary>
        private Action<string> _onDeviceDisconnected;

        /// <summary>
        /// The initializer
        /// </summary>
        /// <param name="onDeviceDisconnected"></param>
        /// <param name="connectedPanelView"></param>
        public void Initialize(Action<string> onDeviceDisconnected, AOBTConnectedPanelView connectedPanelView)
        {
            _onDeviceDisconnected = onDeviceDisconnected;
            _connectedPanelView = connectedPanelView;

            // With a null view the method returns before wiring, so no view handlers are
            // registered.
            if (_connectedPanelView == null)
            {
                Debug.LogError("WTF view is null");

                return;
            }

            // The handlers are passed by position, so their order must match the parameters of the
            // view's Initialize.
            _connectedPanelView.Initialize(OnViewDivesClicked,
                                           OnDeviceDisconnectClicked,
                                           OnFirmwareUpdateSelectedAction,
                                           OnFirmwareLanguageSelected,
                                           OnGetInfoButtonClicked,
                                           OnDeviceUnlinkClicked,
                                           OnUpdateFirmwareClicked);
        }

        private void OnViewDivesClicked()
        {
            DialogManager.ShowAlert("You want to see the dives from this computer, and I totally support that. I want to work with you to provide the best experience for everyone, and part of that zeal is to ensure that everyone -  developers, end users, managers and everyone - gets to play.  Whelp, I've got another meeting to get to, so we should maybe wrap this up. I know we're all busy as hell, and I thank you for your time.  ",
                "Unimplemented",
                MaterialIconHelper.GetIcon(MaterialIconEnum.HELP));
        }

        /// <summary>
        /// Tells the user how to unpair the Teric. 
        /// </summary>
        private void OnDeviceUnlinkClicked()
        {
            DialogManager.ShowAlert("In order to unlink Teric, first remove the pairing from the phone's settings, then remove the bonded device from the Teric's bluetooth menu.",
                                    "Unlink this Teric",
                                    MaterialIconHelper.GetIcon(MaterialIconEnum.LEAK_REMOVE));
        }

        /// <summary>
        /// When a user selects a new language for the firmware, download that firmware and install it if needed
        /// </summary>
        /// <param name="languageString">language</param>
        private async void OnFirmwareLanguageSelected(string languageString)
        {
            // The firmware ID comes from _connectedComputerInfo, which exists only after
            // DisplayConnectedLinkedDevice has finished reading it.
            var firmwareInformationResponse = await FirmwareHelper.GetFirmwareListForDiveComputer(_connectedComputerInfo.FirmwareIdCode, false);

            if (!firmwareInformationResponse.Success)
            {
                DialogManager.ShowAlert($"The correct firmware cannot be found. Please ensure you are connected to the Internet. \nError code {firmwareInformationResponse.ErrorCode}",
                                        "Error Selecting Firmware",
                                        MaterialIconHelper.GetIcon(MaterialIconEnum.ERROR));
                return;
            }

            // The match uses string Equals, so it is exact and case-sensitive: "english" does not
            // match "English". This check also keeps the First call below from throwing.
            if (!firmwareInformationResponse.FirmwareInformationList.Any(fwinfo => fwinfo.Language.Equals(languageString)))
            {
                DialogManager.ShowAlert("The correct firmware cannot be found. Please ensure you are connected to the Internet.",
                                        "Error Selecting Firmware",
                                        MaterialIconHelper.GetIcon(MaterialIconEnum.ERROR));
                return;
            }

            // If several entries share the language, the first one in list order is used.
            var info = firmwareInformationResponse.FirmwareInformationList.First(fwInfo => fwInfo.Language.Equals(languageString));

            var desiredFirmware = await FirmwareHelper.GetFirmwareBytes(info.Uri.ToString());

            if (!desiredFirmware.Success)
            {
                DialogManager.ShowAlert("The correct firmware cannot be downloaded. Please ensure you are connected to the Internet.",
                                        "Error Downloading Firmware",
                                        MaterialIconHelper.GetIcon(MaterialIconEnum.ERROR));
                return;
            }

            // The communicator decides whether to install, and its result is not shown to the user
            // here.
            await _connectedDevice.Communicator.InstallFirmwareIfNeeded(info, desiredFirmware.FirmwareBytes);
        }

        private void OnGetInfoButtonClicked()
        {
            _connectedPanelView.DisplayComputerInfo(_connectedComputerInfo);
        }

        private async void OnFirmwareUpdateSelectedAction(FirmwareInformation firmwareInformation)
        {
            // On failure the download result itself is handed to DisplayResult as the error
            // report.
            var iso = await FirmwareHelper.GetFirmwareBytes(firmwareInformation.Uri.ToString());

            if (!iso.Success)
            {
                //iso failed, abort with error message
                _connectedPanelView.DisplayResult(iso);

                return;
            }

            //iso passed, send to aobt impl.

            _connectedPanelView.ShowLoadingDialog(0, 0);

            var result = await _connectedDevice.Communicator.SendFirmwareUpdateAsync(iso.FirmwareBytes);

            _connectedPanelView.HideLoadingDialog();

            if (!result.Success)
            {
                Debug.Log($"Firmware update Failed :{result.ErrorCode} {result.ErrorMessage}");
                _connectedPanelView.DisplayResult(result);

                return;
            }

            Debug.Log($"Firmware update process completed. Disconnecting.");

            _connectedPanelView.DisplaySuccessfulFirmwareResult(firmwareInformation);

            // After a successful update the session ends through the same callback the disconnect
            // button uses.
            _onDeviceDisconnected?.Invoke(_connectedDevice.DeviceId);
        }


        /// <summary>
        ///     Triggered when the user clicks to disconnect the currently connected device
        /// </summary>
        private async void OnDeviceDisconnectClicked()
        {
            // Unlike the firmware path, there is no null-conditional call here, so Initialize must
            // have supplied a callback.
            _onDeviceDisconnected.Invoke(_connectedDevice.DeviceId);
        }

        /// <summary>
        ///     Get a few things, initialize
        /// </summary>
        /// <param name="connectedDevice">The details of the device</param>
        public async void DisplayConnectedLinkedDevice(ConnectedAOBTDevice connectedDevice)
        {
            // Waits until the end of the current Unity frame before touching the device or the
            // view.
            await new WaitForEndOfFrame();

            Debug.Log("DisplayConnectedDevice ");

            _manifestCache = new List<ManifestRecord>();

            _connectedDevice = connectedDevice;

            // Communicator progress events go straight to the view, not through
            // OnLogDownloadProgress or OnFirmwareProgress.
            _connectedDevice.Communicator.OnProgress += _connectedPanelView.OnProgress;

            // The model needs this info first, since the name, firmware ID, language and version
            // all come from it.
            _connectedComputerInfo = await connectedDevice.Communicator.GetConnectedComputerInfo();

            // The progress objects are read from the communicator once, at the moment the model is
            // built.
            var model = new AOBTConnectedPanelModel()
            {
                DiveComputerName = _connectedComputerInfo.FirmwareIdCode.ModelName(),
                FWID = _connectedComputerInfo.FirmwareIdCode,
                ConnectionMode = ConnectionType.Stringify(_connectedDevice.ConnectionType),
                FirmwareProgress = _connectedDevice.Communicator.CurrentFirmwareProgress,
                DivesProgress = _connectedDevice.Communicator.CurrentDivesProgress,
                FirmwareLanguage = _connectedComputerInfo.FirmwareLanguage,
                FirmwareVersion = _connectedComputerInfo.FirmwareVersion,
                FirmwareReleaseNotesURL = "https://downloads.example/release-notes/Release-Notes-TERIC-V16.pdf",
                ManualURL = "https://downloads.example/manuals/Teric_Operating_Instructions_metric.pdf"
            };


            // The language options are the Language of every entry, in list order, with duplicates
            // kept because no Distinct is applied.
            var firmwareList = await FirmwareHelper.GetFirmwareListForDiveComputer(_connectedComputerInfo.FirmwareIdCode, false);
            model.FirmwareLanguageOptions = firmwareList.FirmwareInformationList.Select(fw => fw.Language).ToList();

            await _connectedPanelView.DisplayConnectedDiveComputer(model);

            // To handle the case of the user disconnecting their DC manually
            _connectedDevice.Communicator.OnDisconnected += (o, result) =>
            {
                Debug.Log("Disconnected from dc.");
            };
        }

        /// <summary>
        /// Test stuff.
        /// </summary>
        private async void OnFirmwareUpdateClicked()
        {
            // The relative path uses backslash separators and is appended to Unity's streaming
            // assets folder.
            var path = Application.streamingAssetsPath + "\\TestData\\firmware\\Micro_Fake_0F10.aes";

            LogManager.Trace("Gonna send this firmware: " + path);

            var iso = File.ReadAllBytes(path);

            // A fixed firmware description is sent with the file bytes instead of one taken from
            // the firmware list.
            var result = await _connectedDevice.Communicator.InstallFirmwareIfNeeded(new FirmwareInformation()
            {
                Version = "v26",
                Language = "English",
                HardwareType = "1F-0A"
            }, iso);

            // The whole install result is shown as indented JSON text.
            _connectedPanelView.DisplayText(JsonConvert.SerializeObject(result, Formatting.Indented));

        }

        /// <summary>
        /// Stores the newest dive progress and redraws with the last stored firmware progress;
        /// OnFirmwareProgress does the mirror image.
        /// </summary>
        public async void OnLogDownloadProgress(DivesProgress progress)
        {
            _divesProgress = progress;
            await _connectedPanelView.UpdateStatusMessage(_divesProgress, _firmwareProgress);
        }

        public async void OnFirmwareProgress(FirmwareProgress firmwareProgress)
        {
            _firmwareProgress = firmwareProgress;
            await _connectedPanelView.UpdateStatusMessage(_divesProgress, _firmwareProgress);
        }

        /// <summary>
        /// Installs the firmware file at the given path. 
        /// </summary>
        /// <param name="path"></param>
        private async void OnUpdateFirmwareClicked(string path)
        {
            // ReadAllBytes loads the entire file, and a missing or unreadable path throws inside
            // this async void handler.
            var iso = File.ReadAllBytes(path);

            // Uses the same fixed hardware type and language as OnFirmwareUpdateClicked; only the
            // version string differs.
            var result = await _connectedDevice.Communicator.InstallFirmwareIfNeeded(new FirmwareInformation()
            {
                HardwareType = "1F-0A",
                Language = "English",
                Version = $"v{17}"
            }, iso);

            _connectedPanelView.DisplayText(JsonConvert.SerializeObject(result, Formatting.Indented));
        }

        public void Close()
        {
            // Closing is delegated to the view, and the device subscriptions made in
            // DisplayConnectedLinkedDevice are left in place.
            _connectedPanelView.Close();
        }


    }
}
