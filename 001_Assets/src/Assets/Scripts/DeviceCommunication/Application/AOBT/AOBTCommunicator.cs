/*
 * Runs one session with a connected dive computer. It first reads the device's identity into a
 * cache and may set its clock. It then pages through the log manifest, downloads only the logs not
 * already in the local cache, and finally fetches the newest server firmware for the device's
 * language and uploads it block by block over the AOBT transport. Classic commands are forwarded
 * unchanged to a legacy communicator, while firmware-target, download-state and block messages go
 * through AOBTTransport on the same data link. Two shared progress objects are updated both by
 * this class's loops and by the legacy communicator's OnProgress events, and are republished
 * through OnDivesProgress and OnFirmwareProgress. The identity cache must be filled before log
 * download or firmware install, because both read the serial, firmware ID code and language from
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Assets.Scripts.DataManagers;
using Assets.Scripts.DeviceCommunication.Application.AOBT.Messages;
using Assets.Scripts.DeviceCommunication.Application.AOBT.Messages.Exec;
using Assets.Scripts.DeviceCommunication.Application.AOBT.Messages.Firmware;
using Assets.Scripts.DeviceCommunication.Application.AOBT.Transport;
using Assets.Scripts.DeviceCommunication.DataLink;
using Assets.Scripts.DeviceCommunication.Helpers;
using Assets.Scripts.DiveLogParser.Utility;
using Assets.Scripts.DiveLogParser.Variable_Classes;
using Assets.Scripts.Extensions;
using Assets.Scripts.Persistence.LocalCache;
using Assets.Scripts.UDS;
using Assets.Scripts.UI.DeviceCommunication;
using Assets.Scripts.Utility;
using Assets.Scripts.Utility.UIMapping;
using Assets.Scripts.ManifestParser.Utility;
using UnityEngine;

namespace Assets.Scripts.DeviceCommunication.Application.AOBT
{
    /// <summary>
    /// Serves both interfaces from one instance: the legacy command set is delegated, and the AOBT
    /// firmware-download protocol is implemented here.
    /// </summary>
    public class AOBTCommunicator : IDiveComputerCommunicator, IAOBTCommunicator
    {
        /// <summary>
        /// Data link that carries every AOBT transport message sent here; its disconnect event is
        /// the only place the kernel flag is cleared.
        /// </summary>
        private readonly IDiveComputerDataLink _deviceConnection;
        /// <summary>
        /// Read to skip dives already stored for this serial and written with each parsed log after
        /// download.
        /// </summary>
        private ILocalCache _localCache;

        /// <summary>
        /// Target of every forwarding method below and the source of the upload and download
        /// progress callbacks wired in the constructor.
        /// </summary>
        private IDiveComputerCommunicator _legacyCommunicator { get; }

        public IDiveComputerCommunicator LegacyCommunicator
        {
            get { return _legacyCommunicator; }
        }

        /// <summary>
        /// Null until CacheComputerInfo runs; GetConnectedComputerInfo fills it on demand, and
        /// StartAutomaticCommunication overwrites it on each run.
        /// </summary>
        private ConnectedComputerInfoDto _connectedComputerInfoCache;

        private bool _already_cached;

        /// <summary>
        /// Gates StartAutomaticCommunication; the disconnect handler sets it false and nothing in
        /// this class sets it back to true.
        /// </summary>
        private bool _kernelEnabled;
        
        /// <summary>
        /// Null until a firmware step creates it; while null, legacy upload progress events are
        /// ignored.
        /// </summary>
        private FirmwareProgress _firmwareUpdateState;

        /// <summary>
        /// Null until a batch of dive downloads starts; legacy download progress is ignored while
        /// null or while the total is zero.
        /// </summary>
        private DivesProgress _divesDownloadState;

        public FirmwareProgress CurrentFirmwareProgress
        {
            // When no firmware step has run yet, a fresh CHECKING placeholder is returned on each
            // read and is not stored.
            get { return _firmwareUpdateState??new FirmwareProgress{Status = FirmwareProgressStatus.CHECKING}; }
        }
        public DivesProgress CurrentDivesProgress
        {
            // Placeholder with Downloading false when no batch has started; it is built anew on
            // each read.
            get { return _divesDownloadState ?? new DivesProgress{Downloading = false}; }
        }

        public AOBTCommunicator(IDiveComputerDataLink deviceConnection, IDiveComputerCommunicator legacyCommunicator,
            ILocalCache localCache, bool enableKernel = true)
        {
            _kernelEnabled = enableKernel;
            _localCache = localCache;

            _legacyCommunicator = legacyCommunicator;
            _deviceConnection = deviceConnection;
            // On disconnect, automatic communication is disabled and listeners get a
            // DisconnectResult.
            _deviceConnection.OnDeviceDisconnected += (sender, deviceId) =>
            {
                _kernelEnabled = false;
                OnDisconnected?.Invoke(this, new DisconnectResult());
            };
            // Translates the legacy communicator's byte-level progress into the firmware or dive
            // progress objects, depending on direction.
            _legacyCommunicator.OnProgress += (sender, args) =>
            {
                if (args.Direction == TransferProgressEventArgs.TransferDirection.UPLOAD)
                {
                    if (_firmwareUpdateState == null)return;
                    // Worked example: Complete 50 of Total 200 gives 0.25 × 100 = 25 percent; the
                    // float casts keep the division from truncating to zero.
                    _firmwareUpdateState.PercentComplete = (int)(((float)args.Complete / (float)args.Total) * 100);
                    // The status stays UPLOADING until Complete equals Total, and then becomes
                    // READY_TO_INSTALL.
                    _firmwareUpdateState.Status = (args.Complete != args.Total)
                        ? FirmwareProgressStatus.UPLOADING
                        : FirmwareProgressStatus.READY_TO_INSTALL;

                    OnFirmwareProgress?.Invoke(this,_firmwareUpdateState);
                }

                if (args.Direction == TransferProgressEventArgs.TransferDirection.DOWNLOAD && _divesDownloadState!=null
                                                                && _divesDownloadState.TotalDivestoDownload>0)
                {
                    // Blends finished dives with the fraction of the current one. For example,
                    // CurrentDive 2 of 4 with 50 of 100 bytes gives ((1 + 0.5) / 4) × 100 = 37.5,
                    // which is truncated to 37.
                    _divesDownloadState.PercentOfTotalComplete= 
                        (int)((((_divesDownloadState.CurrentDive-1) + (((float)args.Complete) / (float)args.Total))/ (float)_divesDownloadState.TotalDivestoDownload)*100);
                    OnDivesProgress?.Invoke(this,_divesDownloadState);
                }
            };
        }

        /// <summary>
        /// Queries serial, optional firmware ID code, firmware version and language one after
        /// another. Each result is ANDed into success, so a single failure marks the DTO
        /// unsuccessful, but the DTO is still built with fallbacks: an empty serial, version -1,
        /// "Language Unknown" and the initial ID code.
        /// </summary>
        async Task CacheComputerInfo()
        {
            var fwIdCode = "xx-xx";
            var success = true;
            var serialResult = await GetSerialNumberAsync();
            success &= ComplainIfError("Serial Number", serialResult);
            // The ID code query runs only when the legacy side supports it; otherwise fwIdCode
            // keeps its initial value and success is not lowered.
            if (SupportsCommand(nameof(GetFWIDCodeAsync)))
            {
                var fwidResult = await GetFWIDCodeAsync();
                success &= ComplainIfError("FWIDCode", fwidResult);
                if (fwidResult.Success)
                {
                    fwIdCode = fwidResult.Data;
                }
            }
            var firmwareVersionResult = await GetCurrentFirmwareVersionAsync();
            success &= ComplainIfError("Firmware Version", firmwareVersionResult);

            var firmwareLanguageResult = await GetCurrentFirmwareLanguageAsync();
            success &= ComplainIfError("Fimrware Language", firmwareLanguageResult);

            // The model name is derived from the ID code, so an unsupported or failed ID query
            // yields the model name of the initial value.
            var modelName = fwIdCode.ModelName();
            var connectionMode = Discovery.ConnectionType.Stringify(_deviceConnection.ConnectionType);
            var firmwareLanguage = firmwareLanguageResult.Success
                ? FirmwareLanguage.FromInt(firmwareLanguageResult.Data)
                : "Language Unknown";

            var connectedComputerInfo = new ConnectedComputerInfoDto
            {
                ModelName = modelName,
                ConnectionMode = connectionMode,
                Serial = serialResult.Success ? serialResult.Data : "",
                FirmwareVersion = firmwareVersionResult.Success ? firmwareVersionResult.Data : -1,
                FirmwareLanguage = firmwareLanguage,
                FirmwareIdCode = fwIdCode,
                Success = success
            };
            this._connectedComputerInfoCache = connectedComputerInfo;
        }

        /// <summary>
        /// Logs the failed response as JSON and returns Success, so callers can accumulate results
        /// with &amp;=.
        /// </summary>
        private bool ComplainIfError(string actionName, IResponseDTO response)
        {
            if (!response.Success)
            {
                LogManager.Trace($"Error getting {actionName} Language: " + response.ToJson());
            }

            return response.Success;
        }

        /// <summary>
        /// The method is async void, so the caller cannot await it or catch its exceptions. Order
        /// matters: identity first, then time, manifests, logs and firmware.
        /// </summary>
        public async void StartAutomaticCommunication()
        {

            if (_kernelEnabled)
            {
                // Refreshes the identity cache on each run; the serial and firmware ID used below
                // come from it.
                await CacheComputerInfo();
                if (Settings.AutoUpdateTimeEnabled)
                    await UpdateTime();
                // Manifest pages are accumulated in _manifestCache across calls, so a later run
                // can return records already gathered.
                var logManifests = await downloadAllManifests();

                // We only want to download one dive at a time, so we need to filter down in advance
                var logsToDownload = logManifests.Where(manifest =>
                                                 !WasDownloadedPreviously(manifest, _connectedComputerInfoCache.Serial, _localCache)).ToList();

                // When every manifest is already cached, no progress object is created and the
                // legacy download callbacks stay ignored.
                if (logsToDownload.Count() > 0)
                {
                    LogManager.Trace("Sending dives progress!", LogManager.LOGLEVEL.ERROR);
                    // CurrentDive starts at 1 because the progress formula subtracts one to count
                    // finished dives.
                    _divesDownloadState = new DivesProgress()
                    {
                        CurrentDive = 1,
                        TotalDivestoDownload = logsToDownload.Count(),
                        PercentOfTotalComplete = 0,
                        Downloading = true
                    };
                    OnDivesProgress?.Invoke(this, _divesDownloadState);
                    // The serial and firmware ID are passed explicitly; the serial is parsed as
                    // hexadecimal downstream.
                    await DownloadLogs(logsToDownload.ToList(), _connectedComputerInfoCache.Serial, _connectedComputerInfoCache.FirmwareIdCode);
                }
                else
                {
                    LogManager.Trace("No dives to download!");
                }

                LogManager.Trace("checking for Firmware!");
                // Awaits Unity's end-of-frame instruction before the firmware check starts.
                await new WaitForEndOfFrame();
                // The result is discarded here; callers see the outcome through OnFirmwareProgress
                // and CurrentFirmwareProgress.
                await InstallLatestFirmware();
            }
        }

        /// <summary>
        /// Sends the local DateTime.Now only when the legacy side reports support for
        /// SendSetTimeAsync; otherwise it only logs.
        /// </summary>
        private async Task UpdateTime()
        {
            LogManager.Trace($"SendSetTime is supported? {SupportsCommand(nameof(SendSetTimeAsync))}");
            if (SupportsCommand(nameof(SendSetTimeAsync)))
            {
                var result = await SendSetTimeAsync(System.DateTime.Now);
                LogManager.Trace("Update time result: " + result.ToJson());
            }
        }

        /// <summary>
        /// Error codes 1, 2 and 3 come from this method (no list, no language match, byte download
        /// failed). Later failures come from InstallFirmwareIfNeeded.
        /// </summary>
        public async Task<DiveComputerResponse<FirmwareDownloadInformation>> InstallLatestFirmware()
        {
            var serverFirmwaresByDiveComputer = await FirmwareHelper.GetFirmwareListForDiveComputer(_connectedComputerInfoCache.FirmwareIdCode, false);
            if (!serverFirmwaresByDiveComputer.Success || serverFirmwaresByDiveComputer.FirmwareInformationList == null)
            {
                LogManager.Trace("Could not download firmware list: " + serverFirmwaresByDiveComputer.ToJson());
                return new DiveComputerResponse<FirmwareDownloadInformation>()
                {
                    Success = false,
                    ErrorCode = 1,
                    ErrorMessage = "Could not download firmware list: " + serverFirmwaresByDiveComputer.ToJson()
                };
            }
            else
            {
                LogManager.Trace($"Downloading info for {serverFirmwaresByDiveComputer.FirmwareInformationList.Count} firmwares.");
                // The language match is case-insensitive. The highest version number is taken.
                var latestFirmwareInformation = serverFirmwaresByDiveComputer.FirmwareInformationList
                    .Where(info => info.Language.ToLowerInvariant().Equals(_connectedComputerInfoCache.FirmwareLanguage.ToLowerInvariant()))
                    .OrderByDescending(info => FirmwareVersionToInt(info.Version))
                    .FirstOrDefault();
                // Null when the list is empty or no entry's language equals the cached language,
                // including the "Language Unknown" fallback unless the server lists it.
                if (latestFirmwareInformation == null)
                {
                    LogManager.Trace("Could not find any firmware for this combination "
                                         + _connectedComputerInfoCache.FirmwareIdCode
                                         + ", " + _connectedComputerInfoCache.FirmwareLanguage);
                    return new DiveComputerResponse<FirmwareDownloadInformation>()
                    {
                        Success = false,
                        ErrorCode = 2,
                        ErrorMessage = "Could not find any firmware for this combination "
                                       + _connectedComputerInfoCache.FirmwareIdCode + ", "
                                       + _connectedComputerInfoCache.FirmwareLanguage
                    };
                }
                else
                {
                    // The whole image is fetched into memory before any device traffic starts.
                    var firmwareBytesResponse =
                        await FirmwareHelper.GetFirmwareBytes(latestFirmwareInformation.Uri.ToString());
                    if (!firmwareBytesResponse.Success)
                    {
                        LogManager.Trace(
                            $"Could not download firmware from {latestFirmwareInformation.Uri}");
                        return new DiveComputerResponse<FirmwareDownloadInformation>()
                        {
                            Success = false,
                            ErrorCode = 3,
                            ErrorMessage = $"Could not download firmware from {latestFirmwareInformation.Uri}"
                        };
                    }

                    // Passes target byte 3 directly instead of using the two-argument overload's
                    // constant.
                    return await InstallFirmwareIfNeeded(latestFirmwareInformation, firmwareBytesResponse.FirmwareBytes, 3); 
                }
            }
        }

        /// <summary>
        /// Download all logs from the dive computer, plus cache them, all the while updating progress.
        /// </summary>
        private async Task DownloadLogs(List<ManifestRecord> manifests, string serialNumber, string fwId)
        {
            // Counts every manifest processed, successful or not, so failed dives still advance
            // the progress.
            var currentDiveCount = 0;
            foreach (var manifestRecord in manifests)
            {
                // Reads just this dive's region, using the address and size from its manifest
                // record.
                var diveLogParse = await GetSelectivePNFLogAsync(manifestRecord.OpeningRecordAddress,
                    manifestRecord.MemorySize);
                if (diveLogParse.Success)
                {
                    // The serial text is parsed as base 16 (for example "1A" becomes 26). The dive
                    // number and the Unix start time come from the manifest record.
                    var diveLogs = DiveLogUtil.ParseRawDiveLog(diveLogParse.Data,
                            Convert.ToUInt32(serialNumber, 16), fwId.ModelName(),
                            (int) manifestRecord.DiveNumber,
                            manifestRecord.StartTime.FromUnixTime(), fwId, 48);

                    LogManager.Trace($"Gonna add some logs!! {diveLogs.Count()}", LogManager.LOGLEVEL.ERROR);
                    // Yields once before writing the parsed logs into the cache.
                    await new WaitForUpdate();
                    foreach (var log in diveLogs)
                    {
                        // AddOrUpdate means a dive downloaded again replaces its earlier entry
                        // instead of being duplicated.
                        _localCache.AddOrUpdate(log);
                    }
                    LogManager.Trace($"added the logs. {diveLogs.Count()}");
                }
                else
                {
                    LogManager.Trace("Oh no, no dive! " + diveLogParse.ErrorCode, LogManager.LOGLEVEL.ERROR);
                }

                // Let's recalculate the progress
                currentDiveCount++;
                // Worked example with 3 manifests: after the first, CurrentDive goes to 2 and the
                // percentage is 33; after the second, 3 and 66; after the third, 3 < 3 is false,
                // so it is set to 100 and Downloading becomes false.
                if (_divesDownloadState.CurrentDive < manifests.Count())
                {
                    _divesDownloadState.CurrentDive++;
                    LogManager.Trace($"Progress : {currentDiveCount} / {manifests.Count()}");
                    _divesDownloadState.PercentOfTotalComplete = (int)((float)currentDiveCount / (float)manifests.Count() * 100);
                }
                else
                {
                    LogManager.Trace($"Progress : {currentDiveCount} / {manifests.Count()}");
                    _divesDownloadState.PercentOfTotalComplete = 100;
                    _divesDownloadState.Downloading = false;


                }
                // Raised once per manifest, including failed ones.
                OnDivesProgress?.Invoke(this, _divesDownloadState);
            }
        }

        /// <summary>
        /// A dive counts as present when a non-null cached log has the manifest's start timestamp
        /// and the same numeric serial. The whole cache list is scanned for each manifest checked.
        /// </summary>
        private static bool WasDownloadedPreviously(ManifestRecord manifestRecord, string serialNumber, ILocalCache localCache)
        {
            foreach (var t in localCache.GetDiveLogList(null))
            {
                Debug.Log($"[{t.GetSerialNumber()}]");
            }

            Debug.Log("[" + serialNumber + "]");
            // The serial must be hexadecimal text; Convert.ToUInt32 with base 16 throws on
            // anything else.
            uint serialNumInt = Convert.ToUInt32(serialNumber, 16);
            Debug.Log(serialNumInt);
            return localCache.GetDiveLogList(null).Any(log => log != null
                                                          && log.DiveLogHeader.Timestamp == manifestRecord.StartTime
                                                          && log.GetSerialNumber() == serialNumInt);
        }

        /// <summary>
        /// Commands are identified by method name, for example nameof(SendSetTimeAsync) gives
        /// "SendSetTimeAsync", and the legacy communicator decides support.
        /// </summary>
        public bool SupportsCommand(string nameOfCommand)
        {
            return _legacyCommunicator.SupportsCommand(nameOfCommand);
        }

        /// <summary>
        /// This and the following methods through GetPredatorLogsAsync hand the call and its task
        /// straight to the legacy communicator without changing arguments or results.
        /// </summary>
        public Task<DiveComputerResponse<string>> GetSerialNumberAsync()
        {
            return _legacyCommunicator.GetSerialNumberAsync();
        }

        public Task<DiveComputerResponse<string>> GetFWIDCodeAsync()
        {
            return _legacyCommunicator.GetFWIDCodeAsync();
        }

        public Task<DiveComputerResponse<bool>> SendGracefulDisconnectAsync()
        {
            return _legacyCommunicator.SendGracefulDisconnectAsync();
        }

        public Task<DiveComputerResponse<byte[]>> GetManifestAsync()
        {
            return _legacyCommunicator.GetManifestAsync();
        }

        public Task<DiveComputerResponse<byte[]>> GetSelectivePredatorLogAsync(uint address, uint size)
        {
            return _legacyCommunicator.GetSelectivePredatorLogAsync(address, size);
        }

        public Task<DiveComputerResponse<byte[]>> GetSelectivePNFLogAsync(uint address, uint size)
        {
            return _legacyCommunicator.GetSelectivePNFLogAsync(address, size);
        }

        public Task<DiveComputerResponse<byte[]>> GetSelectiveDiagnosticLogAsync(uint address, uint size)
        {
            return _legacyCommunicator.GetSelectiveDiagnosticLogAsync(address, size);
        }

        public Task<DiveComputerResponse<string>> GetModelNameAsync()
        {
            return _legacyCommunicator.GetModelNameAsync();
        }

        public Task<DiveComputerResponse<bool>> GetMultiLanguageFirmwareSupportedAsync()
        {
            return _legacyCommunicator.GetMultiLanguageFirmwareSupportedAsync();
        }

        public Task<DiveComputerResponse<int>> GetCurrentFirmwareVersionAsync()
        {
            return _legacyCommunicator.GetCurrentFirmwareVersionAsync();
        }

        public Task<DiveComputerResponse<int>> GetCurrentFirmwareLanguageAsync()
        {
            return _legacyCommunicator.GetCurrentFirmwareLanguageAsync();
        }

        public Task<DiveComputerResponse<bool>> SendUpdateStartupTextAsync(string line1, string line2)
        {
            return _legacyCommunicator.SendUpdateStartupTextAsync(line1, line2);
        }

        public Task<DiveComputerResponse<bool>> SendRevertStartupImageAsync()
        {
            return _legacyCommunicator.SendRevertStartupImageAsync();
        }

        public Task<DiveComputerResponse<bool>> SendStartupImageAsync(byte[] imageBytes)
        {
            return _legacyCommunicator.SendStartupImageAsync(imageBytes);
        }

        public Task<DiveComputerResponse<bool>> SendFirmwareUpdateAsync(byte[] firmwareBytes)
        {
            return _legacyCommunicator.SendFirmwareUpdateAsync(firmwareBytes);
        }

        public Task<DiveComputerResponse<bool>> SendSpeedBoostAsync()
        {
            return _legacyCommunicator.SendSpeedBoostAsync();
        }

        public Task<DiveComputerResponse<bool>> SendSetTimeAsync(DateTime dateTime)
        {
            return _legacyCommunicator.SendSetTimeAsync(dateTime);
        }

        public Task<DiveComputerResponse<bool>> SendEnableAiAsync()
        {
            return _legacyCommunicator.SendEnableAiAsync();
        }
        public Task<DiveComputerResponse<byte[]>> GetPredatorLogsAsync(bool compressed = true)
        {
            return _legacyCommunicator.GetPredatorLogsAsync(compressed);
        }

        /// <summary>
        /// Each AOBT query below sends one message on the data link, logs the raw response as JSON
        /// and converts it with wrapInDiveComputerResponse.
        /// </summary>
        public async Task<DiveComputerResponse<MessageProtocolVersionResponse>> QueryHandlerProtocolVersionAsync()
        {
            var aobtResponse = await AOBTTransport.SendQueryProtocolVersion(_deviceConnection);
            Debug.LogError("AOBT message response: " + Newtonsoft.Json.JsonConvert.SerializeObject(aobtResponse));
            return wrapInDiveComputerResponse(aobtResponse);
        }

        public async Task<DiveComputerResponse<HandlerEnumerationMessage>> QueryAvailableHandlersAsync()
        {
            var aobtResponse = await AOBTTransport.SendQueryAvailableHandlers(_deviceConnection);
            Debug.LogError("AOBT message response: " + Newtonsoft.Json.JsonConvert.SerializeObject(aobtResponse));
            return wrapInDiveComputerResponse(aobtResponse);
        }

        public async Task<DiveComputerResponse<MessageProtocolVersionResponse>> DebugMalformedExecMessageAsync()
        {
            var aobtResponse = await AOBTTransport.DebugMalformedExec(_deviceConnection);
            Debug.LogError("AOBT message response: " + Newtonsoft.Json.JsonConvert.SerializeObject(aobtResponse));
            return wrapInDiveComputerResponse(aobtResponse);
        }

        public async Task<DiveComputerResponse<FirmwareTargetsMessage>> QueryFirmwareTargetsAsync()
        {
            Debug.LogError("Sending AOBT request");
            var aobtResponse = await AOBTTransport.SendQueryFirmwareTargets(_deviceConnection);
            Debug.LogError("AOBT message response: " + Newtonsoft.Json.JsonConvert.SerializeObject(aobtResponse));
            return wrapInDiveComputerResponse(aobtResponse);
        }

        public async Task<DiveComputerResponse<FirmwareDownloadInformation>> QueryFirmwareDownloadInformationAsync()
        {
            var aobtResponse = await AOBTTransport.QueryFirmwareDownloadInformationAsync(_deviceConnection);
            Debug.LogError("AOBT message response: " + Newtonsoft.Json.JsonConvert.SerializeObject(aobtResponse));
            return wrapInDiveComputerResponse(aobtResponse);
        }

        public async Task<DiveComputerResponse<PrepForDataDownloadReply>> DebugPrepForDataDownloadAsync()
        {
            // By the parameter order used in PrepFirmwareUpdateIfNeeded, these are the target, the
            // version byte and the size in bytes (131072 = 128 × 1024).
            var aobtResponse = await AOBTTransport.PrepForDataDownload(2, 23, 131072, this._deviceConnection);
            Debug.LogError("AOBT message response: " + Newtonsoft.Json.JsonConvert.SerializeObject(aobtResponse));
            return wrapInDiveComputerResponse(aobtResponse);
        }

        public async Task<DiveComputerResponse<BlockDownloadAcknowledge>> DebugSendDataBlockAsync(int packetSize,
            int blockSize)
        {
            // Fills one block of blockSize random bytes; the transport sends it in packets of up
            // to packetSize bytes.
            var random = new System.Random();
            var blockData = new byte[blockSize];
            random.NextBytes(blockData);
            var aobtResponse = await AOBTTransport.DataBlockPacket(packetSize, blockData.ToList(), _deviceConnection);
            Debug.LogError("AOBT message response: " + Newtonsoft.Json.JsonConvert.SerializeObject(aobtResponse));
            return wrapInDiveComputerResponse(aobtResponse);
        }

        /// <summary>
        /// Delegates to the debug variant, so the prep always uses its fixed target, version and
        /// size.
        /// </summary>
        public Task<DiveComputerResponse<PrepForDataDownloadReply>> PrepForDataDownloadAsync()
        {
            return DebugPrepForDataDownloadAsync();
        }

        /// <summary>
        /// One block of test data in the block and packet sizes the device asks for.
        /// </summary>
        public async Task<DiveComputerResponse<BlockDownloadAcknowledge>> SendDataBlockAsync()
        {
            // Asks the device for its block and packet sizes so the test block matches what it
            // expects.
            var information = await AOBTTransport.QueryFirmwareDownloadInformationAsync(_deviceConnection);
            if (!information.Success)
            {
                return new DiveComputerResponse<BlockDownloadAcknowledge>().PropagateErrorFrom(information);
            }
            // Passes the device's maximum packet payload and block size, in that order.
            return await DebugSendDataBlockAsync(information.Response.MaxPacketPayloadSize, information.Response.BlockSize);
        }

        public async Task<DiveComputerResponse<DataDownloadResetAcknowledge>> ResetDataDownload()
        {
            var aobtResponse = await AOBTTransport.DataDownloadResetAsync(this._deviceConnection);
            Debug.LogError("AOBT message response: " + Newtonsoft.Json.JsonConvert.SerializeObject(aobtResponse));
            return wrapInDiveComputerResponse(aobtResponse);
        }


        /// <summary>
        /// For both processors, as InstallLatestFirmware installs.
        /// </summary>
        public Task<DiveComputerResponse<FirmwareDownloadInformation>> InstallFirmwareIfNeeded(
            FirmwareInformation newestApplicableFirmware, byte[] firmwareBytes)
        {
            // Same flow as the three-argument overload, with the target set to the both-CPUs
            // constant.
            return InstallFirmwareIfNeeded(newestApplicableFirmware, firmwareBytes, Constants.Targets.FIRMWARE_TARGET_BOTH_CPUS);
        }

        /// <summary>
        /// Install firmware if there's a version mismatch or a firmware download is in progress.
        /// </summary>
        public async Task<DiveComputerResponse<FirmwareDownloadInformation>> InstallFirmwareIfNeeded(
            FirmwareInformation newestApplicableFirmware, byte[] firmwareBytes, byte firmwareTarget)
        {
            // get targets and firmware download info
            var firmwareTargetsResponse = await AOBTTransport.SendQueryFirmwareTargets(_deviceConnection);
            // Without the target list the version comparison cannot run, so the error is
            // propagated.
            if (!firmwareTargetsResponse.Success)
            {
                LogManager.Trace(
                    $"Failed to get Firmware targets: {firmwareTargetsResponse.ErrorCode}: {firmwareTargetsResponse.ErrorMessage}");
                return new DiveComputerResponse<FirmwareDownloadInformation>()
                .PropagateErrorFrom(firmwareTargetsResponse);
            }

            // The current download state decides whether to reset, prep, resume or report that the
            // image is ready.
            var inProgressUpdateInformation =
                await AOBTTransport.QueryFirmwareDownloadInformationAsync(_deviceConnection);
            if (!inProgressUpdateInformation.Success)
            {
                LogManager.Trace("Could not get download information!", LogManager.LOGLEVEL.ERROR);
                return this.wrapInDiveComputerResponse(inProgressUpdateInformation);
            }

            // A null firmware description skips the update and goes straight to the
            // ready-or-no-update branch.
            if (newestApplicableFirmware != null && this.FirmwareUpdateIsNeeded(
                    firmwareTargetsResponse.Response.Targets,
                    inProgressUpdateInformation.Response, newestApplicableFirmware))
            {
                LogManager.Trace("Firmware update is needed!");
                // The reset runs first so that a download of another version is cleared before the
                // prep checks for Idle. Each step may replace the info with a fresh device query.
                var firmwareDownloadInformation =
                    await ResetFirmwareUpdateIfNeeded(inProgressUpdateInformation.Response,
                        newestApplicableFirmware);
                firmwareDownloadInformation = await PrepFirmwareUpdateIfNeeded(firmwareDownloadInformation,
                    newestApplicableFirmware, (uint) firmwareBytes.Length, firmwareTarget);
                // A failed query after the reset or the prep leaves no download information.
                if (firmwareDownloadInformation == null)
                {
                    LogManager.Trace("Could not get download information!", LogManager.LOGLEVEL.ERROR);
                    return new DiveComputerResponse<FirmwareDownloadInformation>
                        {Success = false, ErrorCode = -1, ErrorMessage = "Could not get download information!"};
                }
                // Only the Prepared state leads to uploading; any other state is returned as
                // success with the latest info.
                if (firmwareDownloadInformation.Status == (byte) DownloadState.Prepared)
                {
                    var resumeFirmwareResult =
                        await ResumeFirmwareDownload(firmwareDownloadInformation, firmwareBytes);
                    // Upload errors carry the ErrorCode and message of the failing query or of the
                    // final status check.
                    if (!resumeFirmwareResult.Success)
                    {
                        return new DiveComputerResponse<FirmwareDownloadInformation>().PropagateErrorFrom(
                            resumeFirmwareResult);
                    }
                }
                else
                {
                    return new DiveComputerResponse<FirmwareDownloadInformation>
                        {Success = true, Data = firmwareDownloadInformation};
                }
            }
            else
            {
                // No upload is needed here; a finished download still reports READY_TO_INSTALL
                // with the device's downloading version.
                if (inProgressUpdateInformation.Response.Status == (byte) DownloadState.FirmwareDownloaded)
                {
                    _firmwareUpdateState = new FirmwareProgress()
                    {
                        Status = FirmwareProgressStatus.READY_TO_INSTALL,
                        PercentComplete = 100,
                        Version = inProgressUpdateInformation.Response.DownloadingFirmwareVersion
                    };
                }
                else
                {
                    _firmwareUpdateState = new FirmwareProgress()
                    {
                        Status = FirmwareProgressStatus.NO_UPDATE_NEEDED,
                        PercentComplete = 100,
                        Version = -1
                    };
                }
                LogManager.Trace("Did not need fw update!", LogManager.LOGLEVEL.WARNING);
            }

            // This returns the info queried before any reset, prep or upload, not the state after
            // them.
            return this.wrapInDiveComputerResponse(inProgressUpdateInformation);
        }

        /// <summary>
        /// Uploads from the device's NextBlockOffset. On success, the next offset and block size
        /// come from the device's acknowledgement. On a failure, download info is queried again and
        /// the loop continues only if the device is still Prepared.
        /// </summary>
        private async Task<IResponseDTO> ResumeFirmwareDownload(FirmwareDownloadInformation firmwareDownloadInformation,
            byte[] firmwareBytes)
        {
            LogManager.Trace($"Resuming Dl of a total of {firmwareBytes.Length} bytes!");
            var errors = 0;
            var offset = firmwareDownloadInformation.NextBlockOffset;
            // Packets are capped at 200 bytes after each successful block. After a failure, the
            // device's own maximum payload is used for the retry.
            var throttlesize = 200;
            var maxPacketSize = throttlesize;
            var blockSizeToSend = firmwareDownloadInformation.BlockSize;
            // Progress starts from the resume point: an offset of 4096 into a 16384-byte image
            // gives 25 percent.
            _firmwareUpdateState = new FirmwareProgress()
            {
                Status = FirmwareProgressStatus.UPLOADING,
                PercentComplete = (int)((((float)offset) / firmwareBytes.Length) * 100),
                Version = firmwareDownloadInformation.DownloadingFirmwareVersion
            };
            OnFirmwareProgress?.Invoke(this, _firmwareUpdateState);
            bool isLastBlock;
            do
            {
                // This is decided from the offset before sending. The loop ends once this block
                // is sent, unless the device stays Prepared after a failure and takes it again.
                isLastBlock = offset + blockSizeToSend >= firmwareBytes.Length;
                LogManager.Trace($"Next Offset address: {offset}");
                // try to send block
                var result = await SendNextFirmwareBlock(offset, blockSizeToSend, maxPacketSize, firmwareBytes);
                // if failed, requery firmware download info
                if (result.Success==false || (result.Response.DataBlockOffset == offset && result.Response.Status!=(byte)DownloadState.FirmwareDownloaded))
                {
                    LogManager.Trace("Error: " + Newtonsoft.Json.JsonConvert.SerializeObject(result, Newtonsoft.Json.Formatting.Indented), LogManager.LOGLEVEL.ERROR);
                    errors++;

                    // The device's reported offset, block size and packet size replace local
                    // values, and clearing isLastBlock forces another pass.
                    var firmwareDownloadInformationResult =
                        await AOBTTransport.QueryFirmwareDownloadInformationAsync(this._deviceConnection);
                    if (firmwareDownloadInformationResult.Success &&
                        firmwareDownloadInformationResult.Response.Status == (byte) DownloadState.Prepared)
                    {
                        blockSizeToSend = firmwareDownloadInformationResult.Response.BlockSize;
                        offset = firmwareDownloadInformationResult.Response.NextBlockOffset;
                        maxPacketSize = firmwareDownloadInformationResult.Response.MaxPacketPayloadSize;
                        isLastBlock = false;
                    }
                    else
                    {
                        return firmwareDownloadInformationResult;
                        // if second attempt failed, DC is in some other state or not connected. Download has failed.
                    }
                }
                // if success, continue loop. 
                else
                {
                    // The acknowledged offset is the next block's start, so the device drives the
                    // position.
                    blockSizeToSend = result.Response.BlockSize;
                    offset = result.Response.DataBlockOffset;
                    maxPacketSize = throttlesize;
                    _firmwareUpdateState = new FirmwareProgress()
                    {
                        Status = FirmwareProgressStatus.UPLOADING,
                        PercentComplete = (int)((((float)offset) / firmwareBytes.Length) * 100),
                        Version = firmwareDownloadInformation.DownloadingFirmwareVersion
                    };
                    OnFirmwareProgress?.Invoke(this, _firmwareUpdateState);
                }
            } while (errors < 5 && !isLastBlock);

            LogManager.Trace("I think we're done!!");
            // Only the device's final state decides success; the loop ending does not by itself
            // mean the image is complete.
            var finalResult = await AOBTTransport.QueryFirmwareDownloadInformationAsync(this._deviceConnection);
            if (finalResult.Success && finalResult.Response.Status == (byte)DownloadState.FirmwareDownloaded)
            {
                _firmwareUpdateState = new FirmwareProgress()
                {
                    PercentComplete = 100,
                    Status = FirmwareProgressStatus.READY_TO_INSTALL,
                    Version = firmwareDownloadInformation.DownloadingFirmwareVersion
                };
                OnFirmwareProgress?.Invoke(this, _firmwareUpdateState);
                LogManager.Trace("We're done!!");
                return finalResult;
            }
            LogManager.Trace("Not done! Oh well...");
            LogManager.Trace(finalResult.ToJson());
            return finalResult;
        }

        /// <summary>
        /// Clamps the block to the bytes remaining. For a length of 10000, start 8192 and block
        /// 4096, it sends 1808 bytes.
        /// </summary>
        private async Task<AOBTResponse<BlockDownloadAcknowledge>> SendNextFirmwareBlock(uint start,
            int blockSize, int maxPacketSize, byte[] firmwareBytes)
        {
            LogManager.Trace("Sending fw Block!");
            var amountLeft = firmwareBytes.Length - start;
            var blockSizeTemp = (uint)blockSize;
            if (blockSizeTemp > amountLeft)
            {
                blockSizeTemp = (uint)amountLeft;
            }

            LogManager.Trace($"Sending fw Block of {blockSizeTemp} bytes!");

            var blockData = firmwareBytes.ToList().GetRange((int)start, (int)(blockSizeTemp));
            // The transport splits the block into packets of at most maxPacketSize bytes and
            // returns the device's acknowledgement.
            var aobtResponse = await AOBTTransport.DataBlockPacket(maxPacketSize, blockData, _deviceConnection);
            LogManager.Trace(aobtResponse.ToJson(Newtonsoft.Json.Formatting.Indented));
            return aobtResponse;
        }

        /// <summary>
        /// Check if firmware prep is needed and call prep if needed.
        /// Returns a new, updated firmwareDownloadInformation
        /// </summary>
        private async Task<FirmwareDownloadInformation> PrepFirmwareUpdateIfNeeded(FirmwareDownloadInformation firmwareDownloadInformation, FirmwareInformation firmwareUpdateMeta, uint firmwareSize, byte firmwareTarget)
        {
            // Prep is sent only from Idle. Any other state, or none, is passed through unchanged.
            if (firmwareDownloadInformation?.Status == (byte) DownloadState.Idle)
            {
                LogManager.Trace("Firmware prep is needed!");

                // The version is narrowed with a byte cast, which keeps only the low 8 bits in an
                // unchecked context; for example 300 becomes 44.
                var prepForFirmwareDlResult = await AOBTTransport.PrepForDataDownload(
                    firmwareTarget,
                    (byte) FirmwareVersionToInt(firmwareUpdateMeta.Version), firmwareSize,
                    this._deviceConnection);
                // The prep result is not inspected; the state returned comes only from the
                // follow-up query.
                var firmwareDownloadInformationResult =
                    await AOBTTransport.QueryFirmwareDownloadInformationAsync(this._deviceConnection);

                var newFirmwareDownloadInformation = firmwareDownloadInformationResult.Response;
                return newFirmwareDownloadInformation;
            }
            else
            {
                LogManager.Trace("Firmware prep is not needed!");
                return firmwareDownloadInformation;
            }
        }

        /// <summary>
        /// Resets the device's download only when the version it is downloading differs from the
        /// server version, then queries the fresh state.
        /// </summary>
        private async Task<FirmwareDownloadInformation> ResetFirmwareUpdateIfNeeded(
            FirmwareDownloadInformation firmwareDownloadInformation, FirmwareInformation firmwareUpdateMeta)
        {
            if (firmwareDownloadInformation.DownloadingFirmwareVersion
                != FirmwareVersionToInt(firmwareUpdateMeta.Version))
            {
                LogManager.Trace("Firmware reset is needed!");

                await AOBTTransport.DataDownloadResetAsync(this._deviceConnection);
                var firmwareDownloadInformationResponse =
                    await AOBTTransport.QueryFirmwareDownloadInformationAsync(this._deviceConnection);
                var newFirmwareDownloadInformation = firmwareDownloadInformationResponse.Response;
                return newFirmwareDownloadInformation;
            }

            LogManager.Trace("Firmware reset is not needed!");
            return firmwareDownloadInformation;
        }

        /// <summary>
        /// Checks firmware target ID 1 only. For example, with server version "25" (25) and a
        /// device major of 24: a download at 25 already FirmwareDownloaded gives false, while a
        /// download at 0 gives true.
        /// </summary>
        public bool FirmwareUpdateIsNeeded(List<FirmwareTargetDescription> targets,
            FirmwareDownloadInformation downloadInformation, FirmwareInformation firmwareUpdateMetaData)
        {
            // If no AOBT firmware target found, we can't install AOBT firmware
            var firmwareTargetDescription = targets.FirstOrDefault(description => description.FirmwareTargetId == 1);
            if (firmwareTargetDescription == null) return false;
            var serverFwVersion = FirmwareVersionToInt(firmwareUpdateMetaData.Version);
            if(firmwareTargetDescription.FirmwareVersionMajor >= serverFwVersion) return false;
            // A download of a newer version than the server offers is left alone.
            if (downloadInformation.DownloadingFirmwareVersion > serverFwVersion) return false;
            // If there's a dl in progress that's finished, no need.
            if (downloadInformation.DownloadingFirmwareVersion == serverFwVersion
                && downloadInformation.Status == (byte) DownloadState.FirmwareDownloaded)
            {
                return false;
            }

            return true;
        }

        public async Task<SimpleAOBTMessage> ApplyFirmwareUpdate()
        {
            // The transport's Response is returned without checking Success.
            var result = await AOBTTransport.SendApplyFirmwareUpdate(this._deviceConnection);
            return result.Response;
        }

        /// <summary>
        /// Copies the error fields on failure or the payload on success into the dive-computer
        /// response shape.
        /// </summary>
        private DiveComputerResponse<T> wrapInDiveComputerResponse<T>(AOBTResponse<T> response)
        {
            if (response.Success == false)
            {
                return new DiveComputerResponse<T>()
                {
                    Success = false,
                    ErrorCode = response.ErrorCode,
                    ErrorMessage = response.ErrorMessage
                };
            }
            return new DiveComputerResponse<T>()
            {
                Success = true,
                Data = response.Response
            };
        }

        /// <summary>
        /// Strips every non-digit and parses the rest, so "v1.2.3" gives 123. An empty result,
        /// "beta", or digits beyond the int range all give 0.
        /// </summary>
        public static int FirmwareVersionToInt(string input)
        {
            string output = System.Text.RegularExpressions.Regex.Replace(input, "[^0-9]", "");
            int result = 0;
            return int.TryParse(output, out result) ? result : 0; // returns 0 if nothing could be parsed
        }

        /// <summary>
        /// Reuses the cached identity once present; otherwise runs the full set of queries first.
        /// </summary>
        public async Task<ConnectedComputerInfoDto> GetConnectedComputerInfo()
        {
            if (this._connectedComputerInfoCache != null)
            {
                return this._connectedComputerInfoCache;
            }

            await this.CacheComputerInfo();

            return this._connectedComputerInfoCache;
        }

        /// <summary>
        /// Manifest records accumulate across calls; the flag goes false once a short page arrives.
        /// </summary>
        private List<ManifestRecord> _manifestCache = new List<ManifestRecord>();
        private bool _moreManifestsToDownload = true;
        /// <summary>
        /// Requests manifest pages until one holds fewer than 48 records. After that, calls return
        /// the stored list without querying. On a fetch or parse error, the records gathered so far
        /// are returned and the flag stays true, so a later call keeps requesting.
        /// </summary>
        private async Task<List<ManifestRecord>> downloadAllManifests()
        {
            while(_moreManifestsToDownload)
            {
                var manifestResult = await GetManifestAsync();
                if (!manifestResult.Success)
                {
                    LogManager.Trace("Could not download Manifest: " + manifestResult.ToJson());
                    return _manifestCache;
                }
                else
                {
                    var manifestParser = new DiveLogParser.Utility.ManifestParser(manifestResult.Data);
                    var parsedManifestResult = manifestParser.GetManifestRecords();
                    if (parsedManifestResult.ResultCode != 0)
                    {
                        Debug.Log($"Couldn't Parse the manifests! {parsedManifestResult.ResultCode}");
                        return _manifestCache;
                    }
                    else
                    {
                        _manifestCache.AddRange(parsedManifestResult.ManifestRecords);
                    }
                    // A full page of 48 records means more may follow, so another page is
                    // requested.
                    _moreManifestsToDownload = parsedManifestResult.ManifestRecords.Length == 48;
                }
            }
            return _manifestCache;
        }

        public event EventHandler<DisconnectResult> OnDisconnected;
        /// <summary>
        /// Raised by the download loop and by the legacy download-progress handler.
        /// </summary>
        public event EventHandler<DivesProgress> OnDivesProgress;
        /// <summary>
        /// Raised by the upload loop and by the legacy upload-progress handler.
        /// </summary>
        public event EventHandler<FirmwareProgress> OnFirmwareProgress;
        public event EventHandler<TransferProgressEventArgs> OnProgress;
    }
}
