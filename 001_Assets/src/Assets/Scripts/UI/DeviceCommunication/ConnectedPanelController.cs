/*
 * Runs the panel for a connected dive computer. It turns the view's button callbacks into async
 * handlers that query the device communicator, download and parse dive logs into the local cache,
 * and send firmware updates. Initialize must run before Open, and Open must run before any handler
 * fires, because Open stores the device the handlers use and subscribes the view to progress
 * events. Handlers share three pieces of state: the connected device, the manifest list filled
 * page by page, and the local cache. The local cache both receives parsed logs and decides which
 * manifest records are flagged as already downloaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.DataManagers;
using Assets.Scripts.DeviceCommunication.Application;
using Assets.Scripts.DeviceCommunication.Discovery;
using Assets.Scripts.DeviceCommunication.Helpers;
using Assets.Scripts.DiveLogParser.Utility;
using Assets.Scripts.DiveLogParser.Variable_Classes;
using Assets.Scripts.Extensions;
using Assets.Scripts.Persistence.LocalCache;
using Assets.Scripts.Utility.UIMapping;
using Assets.Scripts.ManifestParser.Utility;
using UnityEngine;

namespace Assets.Scripts.UI.DeviceCommunication
{
	public class ConnectedPanelController
	{
		/// <summary>
		/// Open resets this to an empty list for each device. Later download clicks reuse it, so
		/// the device is read only once per connection unless a fetch or parse fails and clears it.
		/// </summary>
		private List<ManifestRecord> _manifestCache;
		private Action<string> _onDeviceDisconnected;
		private ConnectedPanelView _connectedPanelView;
		private ILocalCache _localCache;
		private ConnectedOneTimeDevice _connectedOneTimeOtcDevice;
		/// <summary>
		/// Stores the dependencies and hands the view seven handlers. Their positions must match
		/// the parameter order of the view's Initialize.
		/// </summary>
		public void Initialize(ILocalCache localCache, Action<string> onDeviceDisconnected, ConnectedPanelView connectedPanelView)
		{
			_localCache = localCache;
			_onDeviceDisconnected = onDeviceDisconnected;
			_connectedPanelView = connectedPanelView;
			_connectedPanelView.Initialize(
				OnDownloadDivesClicked,
				OnUpdateFirmwareClicked,
				OnEnableAiClicked,
				OnGetInfoButtonClicked,
				OnDeviceDisconnectClicked,
				OnDownloadSelectedDivesClicked,
				OnFirmwareUpdateSelectedAction);
		}

		/// <summary>
		/// Queries the firmware id (when supported), serial, firmware version and language one
		/// after another. The Success flags are not checked, so each Data value is used as
		/// returned.
		/// </summary>
		private async void OnGetInfoButtonClicked()
		{
			string firmwareIdCode;
			if (_connectedOneTimeOtcDevice.Communicator.SupportsCommand(nameof(_connectedOneTimeOtcDevice.Communicator.GetFWIDCodeAsync)))
			{
				var firmwareResult = await _connectedOneTimeOtcDevice.Communicator.GetFWIDCodeAsync();
				firmwareIdCode = firmwareResult.Data;

			}
			else
			{
				// Fallback id used when the device lacks the command; the model name is then
				// derived from this placeholder.
				firmwareIdCode = "xx-xx";
			}

			var modelName = firmwareIdCode.ModelName();
			var connectionMode = ConnectionType.Stringify(_connectedOneTimeOtcDevice.ConnectionType);
			var serialResult = await _connectedOneTimeOtcDevice.Communicator.GetSerialNumberAsync();
			var serial = serialResult.Data;
			var fwVersionResult = await _connectedOneTimeOtcDevice.Communicator.GetCurrentFirmwareVersionAsync();
			var fwVersion = fwVersionResult.Data;
			var languageResult = await _connectedOneTimeOtcDevice.Communicator.GetCurrentFirmwareLanguageAsync();
			var language = FirmwareLanguage.FromInt(languageResult.Data);
			var connectedComputerInfo = new ConnectedComputerInfoDto
			{
				ModelName = modelName,
				ConnectionMode = connectionMode,
				Serial = serial,
				FirmwareVersion = fwVersion,
				FirmwareLanguage = language,
				FirmwareIdCode = firmwareIdCode,
			};
			_connectedPanelView.DisplayComputerInfo(connectedComputerInfo);
		}

		/// <summary>
		/// The firmware image is fetched from the chosen entry's URI first, so a failed fetch
		/// returns before the device is contacted. During the send, the loading dialog is updated
		/// through the OnProgress subscription made in Open.
		/// </summary>
		private async void OnFirmwareUpdateSelectedAction(FirmwareInformation firmwareInformation)
		{
			var firmwareBytesResult = await FirmwareHelper.GetFirmwareBytes(firmwareInformation.Uri.ToString());

			if (!firmwareBytesResult.Success)
			{
				_connectedPanelView.DisplayResult(firmwareBytesResult);
				return;
			}

			_connectedPanelView.ShowLoadingDialog(0, 0);

			var firmwareResponse = await _connectedOneTimeOtcDevice.Communicator.SendFirmwareUpdateAsync(firmwareBytesResult.FirmwareBytes);

			_connectedPanelView.HideLoadingDialog();

			if (!firmwareResponse.Success)
			{
				Debug.Log($"Firmware update Failed :{firmwareResponse.ErrorCode} {firmwareResponse.ErrorMessage}");
				_connectedPanelView.DisplayResult(firmwareResponse);
			}
			else
			{
				Debug.Log("Firmware update process completed. Disconnecting.");

				_connectedPanelView.DisplaySuccessfulFirmwareResult(firmwareInformation);

				// A successful update ends the session by reporting the device id, through a
				// null-conditional call.
				_onDeviceDisconnected?.Invoke(_connectedOneTimeOtcDevice.DeviceId);
			}
		}

		/// <summary>
		/// Downloads only the records the user picked, one request per record. The first branch is
		/// used whenever both selective commands are supported.
		/// </summary>
		private async void OnDownloadSelectedDivesClicked(List<ManifestRecord> manifestRecords)
		{
			var loadedDives = 0;
			var allLoaded = true;

			//Do a get serial number
			var serialResult = await _connectedOneTimeOtcDevice.Communicator.GetSerialNumberAsync();
			// The serial text is read as hexadecimal, so a reply of "1A2B" gives 6699.
			var serialNumber = uint.Parse(serialResult.Data, System.Globalization.NumberStyles.HexNumber);
			
			var hwIdResult = await _connectedOneTimeOtcDevice.Communicator.GetFWIDCodeAsync();

			if (_connectedOneTimeOtcDevice.Communicator.SupportsCommand(nameof(_connectedOneTimeOtcDevice.Communicator.GetSelectivePNFLogAsync)))
			{
				foreach (var manifestRecord in manifestRecords)
				{
					// Post-increment makes the dialog show 0 of N for the first record and N-1 of
					// N for the last, before it is hidden after the loop.
					_connectedPanelView.ShowLoadingDialog(loadedDives++, manifestRecords.Count);

					var diveResult = await _connectedOneTimeOtcDevice.Communicator.GetSelectivePNFLogAsync(manifestRecord.OpeningRecordAddress, manifestRecord.MemorySize);

					if (diveResult.Success)
					{
						// The record's address and size select the bytes to read, and its dive
						// number and start time label the result. One raw block can yield several
						// logs, and each is added or updated in the cache.
						var diveLogs = DiveLogUtil.ParseRawDiveLog(diveResult.Data, serialNumber, hwIdResult.Data.ModelName(), (int)manifestRecord.DiveNumber, DiveLogUtil.FromUnixTime(manifestRecord.StartTime), hwIdResult.Data, 0x30);
						foreach (var diveLog in diveLogs)
						{
							_localCache.AddOrUpdate(diveLog);
						}
					}
					else
					{
						Debug.LogError($"Oh no, no dive! {diveResult.ErrorCode}");
						// A failed dive is reported but the loop continues with the remaining
						// records; the success result at the end is then not shown.
						allLoaded = false;
						_connectedPanelView.DisplayResult(diveResult);
					}
				}
				_connectedPanelView.HideLoadingDialog();

				if (allLoaded)
				{
					_connectedPanelView.DisplayResult(new DiveComputerResponse<bool>() { Success = true });
				}
			}
			else if (_connectedOneTimeOtcDevice.Communicator.SupportsCommand(nameof(_connectedOneTimeOtcDevice.Communicator.GetSelectivePredatorLogAsync)))
			{
				// Mirrors the branch above but keeps no allLoaded flag, so after the loop only
				// failures are shown.
				foreach (var manifestRecord in manifestRecords)
				{
					_connectedPanelView.ShowLoadingDialog(loadedDives++, manifestRecords.Count);

					var diveResult = await _connectedOneTimeOtcDevice.Communicator.GetSelectivePredatorLogAsync(manifestRecord.OpeningRecordAddress, manifestRecord.MemorySize);

					if (diveResult.Success)
					{
						var diveLogs = DiveLogUtil.ParseRawDiveLog(diveResult.Data, serialNumber, hwIdResult.Data.ModelName(), (int)manifestRecord.DiveNumber, DiveLogUtil.FromUnixTime(manifestRecord.StartTime), hwIdResult.Data, 0x30);
						foreach(var diveLog in diveLogs)
						{
							_localCache.AddOrUpdate(diveLog);
						}
					}
					else
					{
						Debug.LogError($"Oh no, no dive! {diveResult.ErrorCode}");
						_connectedPanelView.DisplayResult(diveResult);
					}
				}
				_connectedPanelView.HideLoadingDialog();
			}
			else
			{
				// Reached only when neither selective command is supported; nothing is shown in
				// the view.
				Debug.LogError("What are you doing wih manifests if you can't download them?");
			}
		}

		/// <summary>
		/// Awaits the device's disconnect reply before reporting the id, so the owner is notified
		/// only after the command completes.
		/// </summary>
		private async void OnDeviceDisconnectClicked()
		{
			Debug.Log("Totes calling disconnect ");
			await _connectedOneTimeOtcDevice.Communicator.SendGracefulDisconnectAsync();
			_onDeviceDisconnected.Invoke(_connectedOneTimeOtcDevice.DeviceId);
		}

		/// <summary>
		/// Waits for the end of the frame before touching the device, then stores it and clears the
		/// manifest list. The firmware id stays at the placeholder unless the command is supported
		/// and succeeds.
		/// </summary>
		public async void Open(ConnectedOneTimeDevice oneTimeDevice)
		{
			await new WaitForEndOfFrame();

			Debug.Log($"DisplayConnectedDevice ");
			_manifestCache = new List<ManifestRecord>();
			_connectedOneTimeOtcDevice = oneTimeDevice;

			_connectedOneTimeOtcDevice.Communicator.OnProgress += _connectedPanelView.OnProgress;

			var firmwareIdCode = "xx-xx";
			if (oneTimeDevice.Communicator.SupportsCommand(nameof(oneTimeDevice.Communicator.GetFWIDCodeAsync)))
			{
				var firmwareResult = await _connectedOneTimeOtcDevice.Communicator.GetFWIDCodeAsync();
				if (firmwareResult.Success)
				{
					firmwareIdCode = firmwareResult.Data;
				}
			}

			// The AI flag reflects whether the communicator supports SendEnableAiAsync, and the
			// name and FWID come from the id resolved above.
			_connectedPanelView.DisplayConnectedDiveComputer(new ConnectedPanelModel
			{
				EnableAiEnabled = _connectedOneTimeOtcDevice.Communicator.SupportsCommand(nameof(_connectedOneTimeOtcDevice.Communicator.SendEnableAiAsync)),
				DiveComputerName = firmwareIdCode.ModelName(),
				FWID = firmwareIdCode,
				ConnectionMode = ConnectionType.Stringify(_connectedOneTimeOtcDevice.ConnectionType),
			});

			// This subscription only logs. Reporting the disconnect to the owner happens in the
			// disconnect and firmware handlers.
			_connectedOneTimeOtcDevice.Communicator.OnDisconnected += (o, result) =>
			{
				Debug.Log("Disconnected from dc.");
			};
		}

		private async void OnEnableAiClicked()
		{
			var result = await _connectedOneTimeOtcDevice.Communicator.SendEnableAiAsync();
			_connectedPanelView.DisplayResult(result);
		}

		/// <summary>
		/// Uses the device's firmware id to fetch the list of available firmware. A failed lookup
		/// shows its result and stops before the list is displayed.
		/// </summary>
		private async void OnUpdateFirmwareClicked()
		{
			var firmwareIdResult = await _connectedOneTimeOtcDevice.Communicator.GetFWIDCodeAsync();
			var firmwareList = await FirmwareHelper.GetFirmwareListForDiveComputer(firmwareIdResult.Data, false);

			if (!firmwareList.Success)
			{
				_connectedPanelView.DisplayResult(firmwareList);
				return;
			}

			_connectedPanelView.DisplayFirmwareList(firmwareList.FirmwareInformationList, firmwareIdResult.Data.ModelName(), "dunno", "dunno");
		}

		/// <summary>
		/// Devices with a manifest command get a list to choose from. Other devices download all
		/// logs in one request.
		/// </summary>
		private async void OnDownloadDivesClicked()
		{
			if (_connectedOneTimeOtcDevice.Communicator.SupportsCommand(nameof(_connectedOneTimeOtcDevice.Communicator.GetManifestAsync)))
			{
				await new WaitForSeconds(1f);

				//Do a get serial number
				var serialResult = await _connectedOneTimeOtcDevice.Communicator.GetSerialNumberAsync();

				// A non-empty cached list is shown again without re-reading manifests. Only the
				// serial is fetched fresh, to mark records already in the local cache.
				if (_manifestCache != null && _manifestCache.Count > 0)
				{
					_connectedPanelView.DisplayManifest(PackageManifestsForDisplay(_manifestCache, serialResult.Data));
				}
				else
				{
					//Get the manifests for this computer.
					_connectedPanelView.ShowLoadingDialog(0, 0);
					var notFinished = true;
					// Each request returns one page, and paging continues only while a page holds
					// exactly 48 records. For 100 dives the pages hold 48, 48 and 4, so the loop
					// stops after the third with 100 records cached.
					while (notFinished)
					{
						var manifestResult = await _connectedOneTimeOtcDevice.Communicator.GetManifestAsync();

						if (!manifestResult.Success)
						{
							_connectedPanelView.HideLoadingDialog();
							_manifestCache.Clear();
							_connectedPanelView.DisplayResult(manifestResult);
							// Early return: the loading dialog is hidden and records from earlier
							// pages are dropped from the cache.
							return;
						}
						else
						{
							var parser = new DiveLogParser.Utility.ManifestParser(manifestResult.Data);
							var manifestParserResult = parser.GetManifestRecords();

							// Returning here hides the loading dialog and drops any pages
							// already added, so the next click refetches the full list.
							if (manifestParserResult.ResultCode != ResultCode.Ok)
							{
								Debug.Log($"Couldn't Parse the manifests! {manifestParserResult.ResultCode}");
								_connectedPanelView.HideLoadingDialog();
								_manifestCache.Clear();
								return;
							}
							else
							{
								_manifestCache.AddRange(manifestParserResult.ManifestRecords);
								// A page shorter than 48, including an empty one, ends the loop.
								notFinished = manifestParserResult.ManifestRecords.Length == 48;
							}
						}
					}
					_connectedPanelView.HideLoadingDialog();
					_connectedPanelView.DisplayManifest(PackageManifestsForDisplay(_manifestCache, serialResult.Data));
				}
			}
			else
			{
				//Else get me the pred logs, man!
				var serialResult = await _connectedOneTimeOtcDevice.Communicator.GetSerialNumberAsync();
				var serialNumber = uint.Parse(serialResult.Data, System.Globalization.NumberStyles.HexNumber);
				// With no manifest, there is no dive number or start time, so -1 and
				// DateTime.MinValue are passed instead.
				const int diveNumber = -1;
				var hwIdResult = await _connectedOneTimeOtcDevice.Communicator.GetFWIDCodeAsync();

				if (_connectedOneTimeOtcDevice.Communicator.SupportsCommand(nameof(_connectedOneTimeOtcDevice.Communicator.GetPredatorLogsAsync)))
				{
					_connectedPanelView.ShowLoadingDialog(0, 0);
					var diveResult = await _connectedOneTimeOtcDevice.Communicator.GetPredatorLogsAsync(true);
					_connectedPanelView.HideLoadingDialog();

					if (diveResult.Success)
					{
						Debug.Log("Got some pred logs!");
						// Unlike the selective path, the sixth argument is the model name rather
						// than the raw id, and the last argument is 0x10.
						var diveLogs = DiveLogUtil.ParseRawDiveLog(diveResult.Data, serialNumber, hwIdResult.Data.ModelName(), diveNumber, DateTime.MinValue, hwIdResult.Data.ModelName(), 0x10);

						foreach (var diveLog in diveLogs)
						{
							_localCache.AddOrUpdate(diveLog);
						}
					}

					// Shown whether the download succeeded or failed; parsing and caching happen
					// only on success.
					_connectedPanelView.DisplayResult(diveResult);
				}
				else
				{
					Debug.LogError("What? You can't download _any_ logs? What is this madness?");
					// The view receives a synthetic failure with code 800, because there is no
					// device response to show.
					_connectedPanelView.DisplayResult(new DiveComputerResponse<bool>() { Success = false, ErrorCode = 800, ErrorMessage = "No log downloading method available." });
				}
			}
		}



		/// <summary>
		/// Builds one display item per record with its downloaded flag. Each item scans the whole
		/// cached log list, so cost grows with records times cached logs.
		/// </summary>
		private List<ManifestRecordDto> PackageManifestsForDisplay(IEnumerable<ManifestRecord> manifestRecords, string serialNumberResult) => manifestRecords.Select(record => new ManifestRecordDto
		{
			ManifestRecord = record,
			DownloadedPreviously = WasDownloadedPreviously(record, serialNumberResult, _localCache),
			FileName = record.FileLocation,
		}).ToList();

		/// <summary>
		/// A record counts as downloaded when a cached log's header timestamp equals the record's
		/// start time and the log's serial equals the device serial read as hex. For example,
		/// "00001F40" becomes 8000. Null log entries are skipped.
		/// </summary>
		private static bool WasDownloadedPreviously(ManifestRecord manifestRecord, string serialNumber, ILocalCache localCache)
		{
			// This loop only logs each cached serial and does not affect the result.
			foreach (var diveLog in localCache.GetDiveLogList(null))
			{
				Debug.Log($"[{diveLog.GetSerialNumber()}]");
			}
			Debug.Log($"[{serialNumber}]");
			var serialNumInt = Convert.ToUInt32(serialNumber, 16);
			Debug.Log(serialNumInt);
			return localCache.GetDiveLogList(null).Any(log => log != null && log.DiveLogHeader.Timestamp == manifestRecord.StartTime && log.GetSerialNumber() == serialNumInt);
		}

		/// <summary>
		/// Only the view is closed here.
		/// </summary>
		public void Close()
		{
			_connectedPanelView.Close();
		}
	}

	/// <summary>
	/// Built in Open and passed to DisplayConnectedDiveComputer. It holds the model name, firmware
	/// id, connection mode and whether the device supports the enable-AI command.
	/// </summary>
	public class ConnectedPanelModel
	{
		public bool EnableAiEnabled { get; set; }
		public string DiveComputerName { get; set; }
		public string FWID { get; set; }
		public string ConnectionMode { get; set; }
	}
}
