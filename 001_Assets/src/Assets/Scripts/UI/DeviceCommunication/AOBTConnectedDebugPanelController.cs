/*
 * Runs a debug panel for a connected AOBT dive computer. The view's buttons are bound to handler
 * methods that call the device communicator and show each reply, often as indented JSON. The
 * handlers also download the dive manifest and dive logs into the local cache and push firmware
 * images to the device. Initialize must run first so the view and cache are set, and
 * DisplayConnectedLinkedDevice must run next so the device and an empty manifest cache exist
 * before any button handler runs. The handlers share _connectedDevice, _manifestCache and
 * _localCache.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Assets.Scripts.DataManagers;
using Assets.Scripts.DeviceCommunication.Application;
using Assets.Scripts.DeviceCommunication.Application.AOBT;
using Assets.Scripts.DeviceCommunication.Application.AOBT.Messages.Exec;
using Assets.Scripts.DeviceCommunication.Application.AOBT.Messages.Firmware;
using Assets.Scripts.DeviceCommunication.Discovery;
using Assets.Scripts.DeviceCommunication.Helpers;
using Assets.Scripts.DiveLogParser.Utility;
using Assets.Scripts.DiveLogParser.Variable_Classes;
using Assets.Scripts.Extensions;
using Assets.Scripts.Persistence.LocalCache;
using Assets.Scripts.UDS;
using Assets.Scripts.Utility;
using Newtonsoft.Json;
using Assets.Scripts.ManifestParser.Utility;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.UI.DeviceCommunication {
    /// <summary>
    /// Acts as the controller half of the panel: the view raises button callbacks, and the
    /// controller turns them into communicator calls and sends the results back to the view.
    /// </summary>
    public class AOBTConnectedDebugPanelController : IAOBTConnectedPanelController {
        /// <summary>
        /// Holds the manifest records gathered across GetManifestAsync pages for the current
        /// device; DisplayConnectedLinkedDevice resets it to an empty list, and
        /// OnDownloadDivesClicked fills it and reuses it on later clicks.
        /// </summary>
        private List<ManifestRecord> _manifestCache;
        /// <summary>
        /// Called with the device id to hand disconnection back to the owner, both on user request
        /// and after a successful firmware update.
        /// </summary>
        private System.Action<string> _onDeviceDisconnected;
        private AOBTConnectedDebugPanelView _connectedPanelView;
        /// <summary>
        /// Set by DisplayConnectedLinkedDevice; every handler reads its Communicator, so handlers
        /// depend on that call having happened.
        /// </summary>
        private ConnectedAOBTDevice _connectedDevice;
        /// <summary>
        /// Receives parsed dive logs and is searched to mark manifest entries as already
        /// downloaded.
        /// </summary>
        private ILocalCache _localCache;

        /// <summary>
        /// Stores the collaborators and binds the view's buttons; when the view is null it logs an
        /// error and returns with nothing bound.
        /// </summary>
        public void Initialize(ILocalCache localCache, System.Action<string> onDeviceDisconnected,
            AOBTConnectedDebugPanelView connectedPanelView) {
            _localCache = localCache;
            _onDeviceDisconnected = onDeviceDisconnected;
            _connectedPanelView = connectedPanelView;


            if (_connectedPanelView == null) {
                Debug.LogError("WTF view is null");
                return;
            }
            
            // The view receives the parameterless actions as a list followed by separately typed
            // callbacks, so the position of each action in the list is what links it to its button
            // on the view side.
            _connectedPanelView.Initialize(new List<System.Action> {
                    OnQueryProtocolVersionClicked,
                    OnQueryHandlersClicked,
                    OnMalformedMsgClicked,
                    OnFWIDClicked,
                    OnQueryTargetsClicked,
                    OnQueryInfoClicked,
                    OnPrepClicked,
                    OnResetDataDownloadClicked,
                    OnDownloadDivesClicked,
                    OnApplyFirmwareClicked
                },
                OnNRFFirmwareClicked,
                OnSTFirmwareClicked,
                OnFullFirmwareClicked,
                OnSendDataBlockClicked,
                onGetInfoButtonClicked, 
                OnEnableAiClicked,
                OnDeviceDisconnectClicked,
                OnDownloadSelectedDivesClicked,
                OnFirmwareUpdateSelectedAction);
        }
        
        /// <summary>
        /// Downloads dives in one of two ways: a manifest-based listing when the device supports
        /// GetManifestAsync, or a bulk predator log download that goes straight into the local
        /// cache.
        /// </summary>
        private async void OnDownloadDivesClicked() {
            if (_connectedDevice.Communicator.SupportsCommand("GetManifestAsync")) {
                // Waits one second before the serial number query on the manifest path.
                await new WaitForSeconds(1f);
                var serialResponse = await _connectedDevice.Communicator.GetSerialNumberAsync();
                // A manifest cache that is already filled is shown again without asking the
                // device, so a second click costs only the serial query.
                if (_manifestCache != null && _manifestCache.Count > 0) {
                    _connectedPanelView.DisplayManifest(PackageManifestsForDisplay(_manifestCache, serialResponse.Data));
                    return;
                }

                _connectedPanelView.ShowLoadingDialog(0,0);
                // Pages through the manifest: each GetManifestAsync call returns one page, the
                // records are added to the cache, and looping stops at the first page holding
                // fewer than 48 records. For example, pages of 48, 48 and 10 give 106 records
                // after three requests.
                while (true) {
                    var communicationResult = await _connectedDevice.Communicator.GetManifestAsync();
                    // A failed page ends the download and shows the error; records from earlier
                    // pages stay in the cache.
                    if (!communicationResult.Success) {
                        _connectedPanelView.DisplayResult(communicationResult);
                        return;
                    }

                    // A page that cannot be parsed is only logged, and the method returns without
                    // showing the manifest.
                    var parseResult = new DiveLogParser.Utility.ManifestParser(communicationResult.Data).GetManifestRecords();
                    if (parseResult.ResultCode != ResultCode.SUCCESS) {
                        Debug.Log($"Couldn't Parse the manifests! {parseResult.ResultCode}");
                        return;
                    }
                    
                    _manifestCache.AddRange(parseResult.ManifestRecords);
                    // A page of exactly 48 records is taken as full, so another page is requested;
                    // a last page of exactly 48 records therefore leads to one more request.
                    var pageWasFull = parseResult.ManifestRecords.Length == 48;
                    if (pageWasFull) {
                        continue;
                    }
                    // Check if we downloaded previously!
                    _connectedPanelView.HideLoadingDialog();
                    // Each record is paired with the device serial so the view can flag entries
                    // already present in the local cache.
                    _connectedPanelView.DisplayManifest(PackageManifestsForDisplay(_manifestCache, serialResponse.Data));
                    
                    break;
                }
            } else {


                // Fallback path with no manifest support: the whole log set is downloaded and
                // parsed in one pass.
                var serialResponse = await _connectedDevice.Communicator.GetSerialNumberAsync();
                // The serial is read as hexadecimal, so "1A2B" becomes 6699; a non-hex reply makes
                // uint.Parse throw.
                var serialInt = uint.Parse(serialResponse.Data, NumberStyles.HexNumber);
                // The dive number is not known on this path and is passed as -1.
                var diveNumber = -1;
                // The firmware id string supplies the model name for the parsed logs.
                var fwidResponse = await _connectedDevice.Communicator.GetFWIDCodeAsync();
                var hwId = fwidResponse.Data;
                if (_connectedDevice.Communicator.SupportsCommand("GetPredatorLogsAsync")) {
                    _connectedPanelView.ShowLoadingDialog(0,0);
                    var predResult = await _connectedDevice.Communicator.GetPredatorLogsAsync(true);
                    _connectedPanelView.HideLoadingDialog();
                    if (predResult.Success) {
                        Debug.Log("Got some pred logs!");
                        // No manifest exists on this path, so the start time is DateTime.MinValue
                        // and the dive number is -1; each parsed log is stored or replaced in the
                        // cache.
                        var logList = DiveLogUtil.ParseRawDiveLog(predResult.Data, serialInt,
                            hwId.ModelName(), diveNumber, System.DateTime.MinValue, hwId.ModelName(), 16);
                        foreach (var dl in logList) {
                            _localCache.AddOrUpdate(dl);
                        }
                    }

                    // The raw response is shown whether it succeeded or not, so failures reach the
                    // user as well.
                    _connectedPanelView.DisplayResult(predResult);
                }
                else {
                    Debug.LogError("What? You can't download _any_ logs? What is this madness?");
                    // Reports error code 800 through the same result display when neither download
                    // command is supported.
                    _connectedPanelView.DisplayResult(new DiveComputerResponse<bool> {
                        Success = false,
                        ErrorCode = 800,
                        ErrorMessage = "No log downloading method available."
                    });
                    return;
                }
            }
        }

        /// <summary>
        /// Gathers model, connection type, serial, firmware version and language, one awaited
        /// request at a time, and shows them together in the info view.
        /// </summary>
        private async void onGetInfoButtonClicked() {
            // When the device lacks GetFWIDCodeAsync, the fixed string "xx-xx" is used, and the
            // model name is derived from that string.
            var fwIdCode = _connectedDevice.Communicator.SupportsCommand("GetFWIDCodeAsync")
                ? (await _connectedDevice.Communicator.GetFWIDCodeAsync()).Data
                : "xx-xx";
            var modelName = fwIdCode.ModelName();
            var connectionMode = ConnectionType.Stringify(_connectedDevice.ConnectionType);
            var serial = (await _connectedDevice.Communicator.GetSerialNumberAsync()).Data;
            var fwVersion = (await _connectedDevice.Communicator.GetCurrentFirmwareVersionAsync()).Data;
            // The numeric language code from the device is mapped to its display value through
            // FirmwareLanguage.FromInt.
            var fwLanguage =
                Utility.UIMapping.FirmwareLanguage.FromInt(
                    (await _connectedDevice.Communicator.GetCurrentFirmwareLanguageAsync()).Data);
            
            var connectedComputerInfo = new ConnectedComputerInfoDto {
                ModelName = modelName,
                ConnectionMode = connectionMode,
                Serial = serial,
                FirmwareVersion = fwVersion,
                FirmwareLanguage = fwLanguage,
                FirmwareIdCode =  fwIdCode
            };
            
            _connectedPanelView.DisplayComputerInfo(connectedComputerInfo);
        }
        
        /// <summary>
        /// Downloads the chosen firmware from its URI, sends it to the device, and on success
        /// reports the result and asks the owner to disconnect.
        /// </summary>
        private async void OnFirmwareUpdateSelectedAction(FirmwareInformation firmwareInformation) {
            var firmwareResponse =
                await FirmwareHelper.GetFirmwareBytes(firmwareInformation.Uri.ToString());
            // A failed download is shown and nothing is sent to the device.
            if (!firmwareResponse.Success) {
                _connectedPanelView.DisplayResult(firmwareResponse);
                return;
            }

            // The loading dialog covers only the transfer to the device; progress comes from the
            // OnProgress hookup made in DisplayConnectedLinkedDevice.
            _connectedPanelView.ShowLoadingDialog(0, 0);
            var firmwareUpdateResult =
                await _connectedDevice.Communicator.SendFirmwareUpdateAsync(firmwareResponse.FirmwareBytes);
            _connectedPanelView.HideLoadingDialog();
            
            // On failure the device stays connected and the error is logged and shown.
            if (!firmwareUpdateResult.Success) {
                Debug.Log($"Firmware update Failed :{firmwareUpdateResult.ErrorCode} {firmwareUpdateResult.ErrorMessage}");
                _connectedPanelView.DisplayResult(firmwareUpdateResult);
                return;
            }

            Debug.Log("Firmware update process completed. Disconnecting.");
            _connectedPanelView.DisplaySuccessfulFirmwareResult(firmwareInformation);
            // After a successful update the owner is told to disconnect this device, using the
            // null-conditional call so a missing callback is skipped.
            _onDeviceDisconnected?.Invoke(_connectedDevice.DeviceId);
        }

        /// <summary>
        /// Downloads only the dives the user picked from the manifest, one request per record,
        /// using each record's start address and size. PNF selective download is preferred over
        /// predator selective download.
        /// </summary>
        private async void OnDownloadSelectedDivesClicked(List<ManifestRecord> manifestRecords) {
            var counter = 0;
            var serialNumberResponse = await _connectedDevice.Communicator.GetSerialNumberAsync();
            // Parsed as hexadecimal, like the serial on the bulk path, so every stored log carries
            // the same numeric serial.
            var serialNumber = uint.Parse(serialNumberResponse.Data, NumberStyles.HexNumber);
            var hwIdResponse = await _connectedDevice.Communicator.GetFWIDCodeAsync();
            var hwId = hwIdResponse.Data;
            if (_connectedDevice.Communicator.SupportsCommand("GetSelectivePNFLogAsync")) {
                foreach (var manifestRecord in manifestRecords) {
                    // The counter is read before it is incremented, so three records show progress
                    // 0/3, 1/3, then 2/3.
                    _connectedPanelView.ShowLoadingDialog(counter++, manifestRecords.Count);
                    var communicationResult =
                        await _connectedDevice.Communicator.GetSelectivePNFLogAsync(
                            manifestRecord.OpeningRecordAddress, manifestRecord.MemorySize);
                    if (communicationResult.Success) {
                        // Unlike the bulk path, the manifest supplies the real dive number and
                        // start time; the start time is converted from Unix time.
                        var divelogs = DiveLogUtil.ParseRawDiveLog(communicationResult.Data, serialNumber,
                            hwId.ModelName(),
                            (int) manifestRecord.DiveNumber, DiveLogUtil.FromUnixTime(manifestRecord.StartTime), hwId,
                            48);
                        foreach (var diveLog in divelogs) {
                            _localCache.AddOrUpdate(diveLog);
                        }
                    } else {
                        // A failed dive is logged and shown, and the loop then moves on to the
                        // next record instead of stopping.
                        Debug.LogError($"Oh no, no dive! {communicationResult.ErrorCode}");
                        _connectedPanelView.DisplayResult(communicationResult);
                    }
                }

                _connectedPanelView.HideLoadingDialog();
                // After the PNF loop a success result is shown, even if some dives failed earlier.
                _connectedPanelView.DisplayResult(new DiveComputerResponse<bool>() {Success = true});
            } else if (_connectedDevice.Communicator.SupportsCommand("GetSelectivePredatorLogAsync")) {
                foreach (var manifestRecord in manifestRecords) {
                    _connectedPanelView.ShowLoadingDialog(counter++, manifestRecords.Count);
                    var communicationResult =
                        await _connectedDevice.Communicator.GetSelectivePredatorLogAsync(
                            manifestRecord.OpeningRecordAddress, manifestRecord.MemorySize);
                    if (communicationResult.Success) {
                        var divelogs = DiveLogUtil.ParseRawDiveLog(communicationResult.Data, serialNumber,
                            hwId.ModelName(),
                            (int) manifestRecord.DiveNumber, DiveLogUtil.FromUnixTime(manifestRecord.StartTime), hwId,
                            48);
                        foreach (var diveLog in divelogs) {
                            _localCache.AddOrUpdate(diveLog);
                        }
                    } else {
                        Debug.LogError($"Oh no, no dive! {communicationResult.ErrorCode}");
                        _connectedPanelView.DisplayResult(communicationResult);
                    }
                }

                _connectedPanelView.HideLoadingDialog();
            }
            else {
                // With neither selective command supported, nothing is downloaded and only an
                // error is logged.
                Debug.LogError("What are you doing wih manifests if you can't download them?");
                return;
            }
        }

        /// <summary>
        /// Hands the device id to the owner's disconnect callback directly, without a null check.
        /// </summary>
        private async void OnDeviceDisconnectClicked() {
            _onDeviceDisconnected.Invoke(_connectedDevice.DeviceId);
        }

        /// <summary>
        /// Binds the panel to a newly connected device: it fetches computer info, waits one frame,
        /// resets the manifest cache, stores the device, subscribes to its progress and disconnect
        /// events, and shows the header model.
        /// </summary>
        public async void DisplayConnectedLinkedDevice(ConnectedAOBTDevice connectedDevice) {
            // The info is fetched before _connectedDevice is assigned, so during this await the
            // handlers still see the previous device, or null.
            _connectedComputerInfo = await connectedDevice.Communicator.GetConnectedComputerInfo();
            await new WaitForEndOfFrame();

            Debug.Log("DisplayConnectedDevice ");
            // A fresh empty list per device, so manifests from an earlier device are not reused.
            _manifestCache = new List<ManifestRecord>();
            _connectedDevice = connectedDevice;

            // Progress events from the communicator go straight to the view, which drives the
            // loading dialog during long transfers.
            _connectedDevice.Communicator.OnProgress += _connectedPanelView.OnProgress;

            _connectedPanelView.DisplayConnectedDiveComputer(new AOBTConnectedPanelModel {
                DiveComputerName =
                    _connectedComputerInfo.FirmwareIdCode.ModelName(),
                FWID = _connectedComputerInfo.FirmwareIdCode,
                ConnectionMode = ConnectionType.Stringify(_connectedDevice.ConnectionType)
            });

            // The disconnect handler only logs; it does not tell the owner or clear any state.
            _connectedDevice.Communicator.OnDisconnected += ((o, result) => {
                Debug.Log("Disconnected from dc.");
            });
        }

        /// <summary>
        /// Filled by DisplayConnectedLinkedDevice; its firmware id code supplies the model name and
        /// FWID for the panel header.
        /// </summary>
        private ConnectedComputerInfoDto _connectedComputerInfo;

        private async void OnEnableAiClicked() {
            _connectedPanelView.DisplayResult(await _connectedDevice.Communicator.SendEnableAiAsync());
        }

        /// <summary>
        /// The query handlers in this block each send one request and show the full response
        /// object, success flag and error fields included, as indented JSON.
        /// </summary>
        private async void OnQueryProtocolVersionClicked() {
            DiveComputerResponse<MessageProtocolVersionResponse> result =
                await _connectedDevice.Communicator.QueryHandlerProtocolVersionAsync();
            _connectedPanelView.DisplayText(JsonConvert.SerializeObject(result, Formatting.Indented));
        }

        private async void OnQueryHandlersClicked() {
            DiveComputerResponse<HandlerEnumerationMessage> result =
                await _connectedDevice.Communicator.QueryAvailableHandlersAsync();
            _connectedPanelView.DisplayText(JsonConvert.SerializeObject(result, Formatting.Indented));
        }

        private async void OnMalformedMsgClicked() {
            DiveComputerResponse<MessageProtocolVersionResponse> result =
                await _connectedDevice.Communicator.DebugMalformedExecMessageAsync();
            _connectedPanelView.DisplayText(JsonConvert.SerializeObject(result, Formatting.Indented));
        }

        private async void OnFWIDClicked() {
            DiveComputerResponse<string> result = await _connectedDevice.Communicator.GetFWIDCodeAsync();
            _connectedPanelView.DisplayText(JsonConvert.SerializeObject(result, Formatting.Indented));
        }

        private async void OnQueryTargetsClicked() {
            DiveComputerResponse<FirmwareTargetsMessage> result =
                await _connectedDevice.Communicator.QueryFirmwareTargetsAsync();
            _connectedPanelView.DisplayText(JsonConvert.SerializeObject(result, Formatting.Indented));
        }

        private async void OnQueryInfoClicked() {
            DiveComputerResponse<FirmwareDownloadInformation> result =
                await _connectedDevice.Communicator.QueryFirmwareDownloadInformationAsync();
            _connectedPanelView.DisplayText(JsonConvert.SerializeObject(result, Formatting.Indented));
        }

        private async void OnPrepClicked() {
            DiveComputerResponse<PrepForDataDownloadReply> result =
                await _connectedDevice.Communicator.DebugPrepForDataDownloadAsync();
            _connectedPanelView.DisplayText(JsonConvert.SerializeObject(result, Formatting.Indented));
        }

        /// <summary>
        /// Packet and block sizes come from the view's inputs and are passed to the device
        /// unchanged.
        /// </summary>
        private async void OnSendDataBlockClicked(int packetSize, int blockSize) {
            DiveComputerResponse<BlockDownloadAcknowledge> result =
                await _connectedDevice.Communicator.DebugSendDataBlockAsync(packetSize, blockSize);
            _connectedPanelView.DisplayText(JsonConvert.SerializeObject(result, Formatting.Indented));
        }

        private async void OnResetDataDownloadClicked() {
            DiveComputerResponse<DataDownloadResetAcknowledge> result =
                await _connectedDevice.Communicator.ResetDataDownload();
            _connectedPanelView.DisplayText(JsonConvert.SerializeObject(result, Formatting.Indented));
        }

        /// <summary>
        /// Asks the device to apply an update that was already sent; the reply is shown as JSON.
        /// </summary>
        private async void OnApplyFirmwareClicked() {
            var result =
                await _connectedDevice.Communicator.ApplyFirmwareUpdate();
            _connectedPanelView.DisplayText(JsonConvert.SerializeObject(result, Formatting.Indented));
        }

        /// <summary>
        /// Reads a firmware image from a local file and installs it with fixed hardware type,
        /// language and version values; the last argument separates this button from the ST and
        /// full-image buttons.
        /// </summary>
        private async void OnNRFFirmwareClicked(string path) {
            LogManager.Trace("GetFirmwareBytes url: " + path);
            // File.ReadAllBytes throws if the path is missing or unreadable, and nothing catches
            // it here.
            byte[] firmwareBytes = File.ReadAllBytes(path);
            var result = await _connectedDevice.Communicator.InstallFirmwareIfNeeded(
                new FirmwareInformation {HardwareType = "1F-0A", Language = "English", Version = "v18"},
                firmwareBytes, 2);

            _connectedPanelView.DisplayText(JsonConvert.SerializeObject(result, Formatting.Indented));
        }

        private async void OnSTFirmwareClicked(string path) {
            byte[] firmwareBytes = File.ReadAllBytes(path);
            var result = await _connectedDevice.Communicator.InstallFirmwareIfNeeded(
                new FirmwareInformation {HardwareType = "1F-0A", Language = "English", Version = "v17"},
                firmwareBytes, 1);

            _connectedPanelView.DisplayText(JsonConvert.SerializeObject(result, Formatting.Indented));
        }

        private async void OnFullFirmwareClicked(string path) {
            byte[] firmwareBytes = File.ReadAllBytes(path);
            var result = await _connectedDevice.Communicator.InstallFirmwareIfNeeded(
                new FirmwareInformation {
                    HardwareType = "1F-0A",
                    Language = "English",
                    Version = "v17"
                },
                firmwareBytes, 3);

            _connectedPanelView.DisplayText(JsonConvert.SerializeObject(result, Formatting.Indented));
        }

        /// <summary>
        /// Sends a firmware image read from the streaming assets folder through the same transfer
        /// call used for downloaded firmware, with a path built using backslash separators.
        /// </summary>
        private async void OnLegacyFirmwareUpdateClicked() {
            var firmwarePath = Application.streamingAssetsPath + "\\firmware\\Teric_v16_EN_1F1A.aes";
            LogManager.Trace($"Gonna send this firmware: {firmwarePath}");
            var firmwareBytes = File.ReadAllBytes(firmwarePath);
            var result = await _connectedDevice.Communicator.SendFirmwareUpdateAsync(firmwareBytes);
            _connectedPanelView.DisplayText(JsonConvert.SerializeObject(result, Formatting.Indented));
        }

        /// <summary>
        /// Wraps each manifest record with its file location and a flag saying whether a matching
        /// log is already in the local cache.
        /// </summary>
        private List<ManifestRecordDto> PackageManifestsForDisplay(IEnumerable<ManifestRecord> manifestRecords,
            string serialNumberResult) {
            return manifestRecords.Select(record => new ManifestRecordDto() {
                ManifestRecord = record,
                DownloadedPreviously = WasDownloadedPreviously(record, serialNumberResult, _localCache),
                FileName = record.FileLocation
            }).ToList();
        }

        /// <summary>
        /// A record counts as downloaded when a non-null cached log has a header timestamp equal to
        /// the record's start time and the same numeric serial.
        /// </summary>
        private static bool WasDownloadedPreviously(ManifestRecord manifestRecord, string serialNumber,
            ILocalCache localCache) {
            // Logs every cached serial and then the device serial, so mismatches can be compared
            // in the console.
            foreach (var diveLog in localCache.GetDiveLogList()) {
                Debug.Log($"[{diveLog.GetSerialNumber()}]");
            }

            Debug.Log($"[{serialNumber}]");
            // The hex serial is converted once per record, so "00FF" becomes 255, and is compared
            // with each log's numeric serial.
            var serialNumInt = System.Convert.ToUInt32(serialNumber, 16);
            Debug.Log(serialNumInt);
            return
                localCache
                    .GetDiveLogList()
                    .Any(log => {
                        // Any returns at the first match; a cache with no logs gives false, so
                        // every record shows as not downloaded.
                        return log != null && log.DiveLogHeader.Timestamp == manifestRecord.StartTime &&
                               log.GetSerialNumber() == serialNumInt;
                    });
        }

        /// <summary>
        /// Closes only the view; event subscriptions on the communicator are not removed here.
        /// </summary>
        public void Close() {
            _connectedPanelView.Close();
        }

        /// <summary>
        /// Both progress callbacks have empty bodies, so progress reaches the view only through the
        /// OnProgress subscription.
        /// </summary>
        public void OnFirmwareProgress(FirmwareProgress args) {
        }

        public void OnLogDownloadProgress(DivesProgress args) {
        }
    }
}
