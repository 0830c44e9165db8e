/*
 * Drives the on-screen panel for a connected dive computer. Initialize stores the caller's
 * callbacks and wires the buttons to them. Each action button disables the action buttons before
 * its callback runs, and the Display and Hide methods re-enable them once a result, dialog or
 * error comes back. Dive download goes through DisplayManifest: a checkbox dialog of dives not yet
 * downloaded, whose ticked indices are mapped back to records for the download callback. Firmware
 * choice uses a radio list, and transfers show a progress dialog that OnProgress updates and
 * HideLoadingDialog closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.DataManagers;
using Assets.Scripts.DeviceCommunication.Helpers;
using Assets.Scripts.DiveLogParser.Utility;
using Assets.Scripts.DiveLogParser.Variable_Classes;
using Assets.Scripts.UDS;
using Assets.Scripts.UI.Helpers;
using Assets.Scripts.Utility;
using MaterialUI;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Assets.Scripts.UI.DeviceCommunication
{
	public class ConnectedPanelView : MonoBehaviour
	{
		/// <summary>
		/// Must run before the buttons do anything. AddListener appends, so calling this again
		/// registers a second set of listeners.
		/// </summary>
		public void Initialize(
			Action onDownloadDivesButtonClicked,
			Action onUpdateFirmwareButtonClicked,
			Action onEnableAiButtonClicked,
			Action onGetInfoButtonClicked,
			Action onDeviceDisconnectClicked,
			Action<List<ManifestRecord>> onDownloadSelectedDivesAction,
			Action<FirmwareInformation> onFirmwareUpdateSelectedAction)
		{
			_onDownloadDivesButtonClicked = onDownloadDivesButtonClicked;
			_onUpdateFirmwareButtonClicked = onUpdateFirmwareButtonClicked;
			_onEnableAiButtonClicked = onEnableAiButtonClicked;
			_onGetInfoButtonClicked = onGetInfoButtonClicked;
			_onDeviceDisconnectClicked = onDeviceDisconnectClicked;
			_onDownloadSelectedDivesAction = onDownloadSelectedDivesAction;
			_onFirmwareUpdateSelectedAction = onFirmwareUpdateSelectedAction;

			DownloadDivesButton.onClick.AddListener(() =>
			{
				// Disabling first stops a second click from starting another command while this
				// one runs. A later Display or Hide call turns the buttons back on.
				SetButtonsEnabled(false);
				_onDownloadDivesButtonClicked();
			});

			UpdateFirmwareButton.onClick.AddListener(() =>
			{
				SetButtonsEnabled(false);
				_onUpdateFirmwareButtonClicked();
			});

			EnableAiButton.onClick.AddListener(() =>
			{
				SetButtonsEnabled(false);
				_onEnableAiButtonClicked();
			});

			GetInfoButton.onClick.AddListener(() =>
			{
				SetButtonsEnabled(false);
				_onGetInfoButtonClicked();
			});

			AdvancedOptionsButton.onClick.AddListener(() =>
			{
			});

			// This is the only button that does not pass through SetButtonsEnabled, so it stays
			// clickable while a command is running.
			DisconnectButton.onClick.AddListener(async () =>
			{
				_onDeviceDisconnectClicked();
			});
		}

		/// <summary>
		/// Toggles the Button component's enabled flag on the five action buttons. The disconnect
		/// button is left out.
		/// </summary>
		private void SetButtonsEnabled(bool value)
		{
			DownloadDivesButton.enabled = value;
			UpdateFirmwareButton.enabled = value;
			EnableAiButton.enabled = value;
			AdvancedOptionsButton.enabled = value;
			GetInfoButton.enabled = value;
		}
		public void DisplayConnectedDiveComputer(ConnectedPanelModel cpm)
		{
			gameObject.SetActive(true);
			SetButtonsEnabled(true);
			// The enable-AI button is hidden rather than just disabled when the model says the
			// feature is unavailable.
			EnableAiButton.gameObject.SetActive(cpm.EnableAiEnabled);
			DiveComputerImage.SetImage(SWDiveComputerImageHelper.Instance.GetImageData(cpm.DiveComputerName));
			// The result reads like "Connected to <name> (<FWID>) <mode>", and the option line is
			// cleared of any earlier command result.
			ConnectedText.text = "Connected to " + cpm.DiveComputerName + " (" + cpm.FWID + ") " + cpm.ConnectionMode;
			OptionText.text = string.Empty;
		}

		public void DisplayResult(IResponseDTO response)
		{
			if (response.Success)
			{
				OptionText.text = "Command Success.";
			}
			else
			{
				// A failed response shows its ErrorCode in the option line. Both branches then
				// re-enable the buttons.
				OptionText.text = string.Format("Command Failed: {0}", response.ErrorCode);
			}

			SetButtonsEnabled(true);
		}

		public void DisplayManifest(List<ManifestRecordDto> manifestRecords)
		{
			if (manifestRecords.Count > 0)
			{
				// Both this list and the display strings below apply the same filter in the same
				// order, so checkbox i refers to freshDiveManifestRecords[i]. For example, with
				// records [A (downloaded), B, C], the dialog shows [B, C].
				var freshDiveManifestRecords = new List<ManifestRecordDto>();
				freshDiveManifestRecords.AddRange(manifestRecords.Where(dto => dto.DownloadedPreviously == false));
				_manifestCheckboxList = new ManifestCheckboxListVo(freshDiveManifestRecords);

				var manifestCheckboxDisplayStrings = manifestRecords.Where(dto => dto.DownloadedPreviously == false).Select(dto => dto.ManifestRecord).Select(GetManifestCheckboxDisplayString);
				// Cancelling the dialog re-enables the buttons. Confirming passes the ticked
				// indices on through OnDivesToDownloadSelected instead.
				_manifestListDialog = DialogManager.ShowCheckboxList(
					manifestCheckboxDisplayStrings.ToArray(),
					selectedIndices => OnDivesToDownloadSelected(selectedIndices, freshDiveManifestRecords),
					OK_STRING,
					SELECT_DIVES_STRING,
					MaterialIconHelper.GetIcon(MaterialIconEnum.PLAYLIST_ADD),
					() => { SetButtonsEnabled(true); },
					CANCEL_STRING,
					ShowDownloadedDives);
			}
			else
			{
				// With no manifest records there is no dialog to wait for, so the buttons are
				// re-enabled right away.
				Debug.Log("manifestRecords array was empty in OnManifestDownloadComplete in ImportDesktopWindowUI");
				SetButtonsEnabled(true);
			}
		}

		/// <summary>
		/// Builds "Dive #&lt;number&gt; &lt;start date as MM-dd-yyyy&gt; &lt;max depth in the
		/// record's unit system&gt; (&lt;friendly duration&gt;)". The duration in seconds is cast
		/// to int before formatting.
		/// </summary>
		public string GetManifestCheckboxDisplayString(ManifestRecord manifestRecord)
		{
			uint diveNumber = manifestRecord.DiveNumber;
			string startTime = DiveLogUtil.FromUnixTime(manifestRecord.StartTime).ToString(TO_STRING_FORMAT);
			string depth = UnitFormatter.AutomaticConverterString(manifestRecord.MaxDepth, manifestRecord.UnitSystem);
			return $"{DIVE_NUMBER_STRING}{diveNumber} {startTime} {depth} ({UnitFormatter.FriendlyTimeFromSeconds((int)manifestRecord.DiveTimeInSeconds)})";
		}

		private void OnDivesToDownloadSelected(bool[] selectedIndices, List<ManifestRecordDto> manifestRecords)
		{
			// The indexed Where keeps record i only when selectedIndices[i] is true. Continuing
			// the example, [B, C] with [false, true] yields [C]. The array needs at least as many
			// entries as there are records.
			List<ManifestRecord> selectedDives = manifestRecords.Select(dto => dto.ManifestRecord).Where((t, i) => selectedIndices[i]).ToList();
			_onDownloadSelectedDivesAction?.Invoke(selectedDives);
		}

		private void ShowDownloadedDives()
		{
		}

		public void DisplayFirmwareList(List<FirmwareInformation> firmwareInformationList, string modelName, string currentLanguage, string currentVersion)
		{
			if (firmwareInformationList.Count == 0)
			{
				DialogManager.ShowAlert(NO_UPDATE_FOUND, NO_FIRMWARE_TITLE_STRING, MaterialIconHelper.GetIcon(MaterialIconEnum.INFO));
				SetButtonsEnabled(true);
			}
			else
			{
				// Each entry reads "<Language> (<VERSION>)". The chosen index is looked up in the
				// same list that was passed in.
				DialogManager.ShowRadioList(
					firmwareInformationList
						.Select(firmwareInformation => firmwareInformation.Language + " (" + firmwareInformation.Version.ToUpperInvariant() + ")")
						.ToArray()
						.ToArray(),
					selectedIndex => _onFirmwareUpdateSelectedAction?.Invoke(firmwareInformationList[selectedIndex]),
					() => { SetButtonsEnabled(true); });
				// The buttons are re-enabled as soon as the list appears, not only when it is
				// dismissed.
				SetButtonsEnabled(true);
			}
		}

		public void HideLoadingDialog()
		{
			// Returns early when no dialog exists or it is already hidden. In that case the
			// buttons are not touched.
			if (_loadingDialog == null || !_loadingDialog.isActiveAndEnabled)
			{
				return;
			}

			// Puts the indicator back to zero and indeterminate mode before hiding the dialog.
			_loadingDialog.progressIndicator.SetProgress(0);
			_loadingDialog.progressIndicator.StartIndeterminate();
			_loadingDialog.Hide();
			SetButtonsEnabled(true);
		}

		public void ShowLoadingDialog(int currentItem, int totalItems)
		{
			// Any visible dialog is hidden first, so _loadingDialog only ever tracks the newest
			// one.
			HideLoadingDialog();
			var message = LOADING_STRING;
			// currentItem is zero-based. For example, 0 of 3 shows "Loading: 1/3", while a total
			// of 0 shows just "Loading".
			if (totalItems > 0)
			{
				message = $"{LOADING_STRING}: {currentItem+1}/{totalItems}";
			}

			_loadingDialog = DialogManager.ShowProgressLinear(TRANSFER_IN_PROGRESS_STRING,
				message,
				MaterialIconHelper.GetIcon(MaterialIconEnum.HOURGLASS_EMPTY),
				false,
				OnCloseProgressDialogAction);
		}

		/// <summary>
		/// Closing the dialog takes the normal hide path, so the buttons get re-enabled.
		/// </summary>
		private void OnCloseProgressDialogAction()
		{
			HideLoadingDialog();
		}

		/// <summary>
		/// Progress events that arrive while no dialog is visible are ignored.
		/// </summary>
		public void OnProgress(object sender, TransferProgressEventArgs args)
		{
			if (_loadingDialog == null || !_loadingDialog.isActiveAndEnabled)
			{
				return;
			}

			float progress = 0;
			// The guard avoids dividing by zero. For example, Complete 512 of Total 2048 gives
			// 0.25, and a zero Total leaves the bar at 0.
			if (args.Total > 0 && args.Complete > 0)
			{
				progress = (float) args.Complete / (float) args.Total;
			}

			_loadingDialog.progressIndicator.SetProgress(progress);
		}

		public void Close()
		{
			// Only deactivates the panel. Stored callbacks and listeners are kept.
			gameObject.SetActive(false);
		}

		public void DisplaySuccessfulFirmwareResult(FirmwareInformation firmwareInformation)
		{
			DialogManager.ShowAlert(FIRMWARE_TRANSFER_SUCCESS, FIRMWARE_TRANSFER_SUCCESS_TITLE, MaterialIconHelper.GetIcon(MaterialIconEnum.INFO));
			SetButtonsEnabled(true);
		}

		public void DisplayComputerInfo(ConnectedComputerInfoDto computerInfo)
		{
			// The firmware version is printed as two-digit uppercase hex, so a value of 10 shows
			// as "0A".
			DialogManager.ShowAlert(
				$"{computerInfo.ModelName}\n{computerInfo.ConnectionMode}\nSerial:{computerInfo.Serial}\nFW V{computerInfo.FirmwareVersion:X2} {computerInfo.FirmwareLanguage}\nFWID {computerInfo.FirmwareIdCode}", 
				"Computer Info", 
				MaterialIconHelper.GetIcon(MaterialIconEnum.INFO));
			SetButtonsEnabled(true);
		}
		#region Serialized Fields
		[Header("Buttons")]
		[SerializeField] private Button DownloadDivesButton;
		[SerializeField] private Button UpdateFirmwareButton;
		[SerializeField] private Button EnableAiButton;
		[SerializeField] private Button GetInfoButton;
		[SerializeField] private Button DisconnectButton;
		[SerializeField] private Button AdvancedOptionsButton;

		[Header("Display")]
		[SerializeField] private Text ConnectedText;
		[SerializeField] private Text OptionText;
		[SerializeField] private Image DiveComputerImage;
		#endregion Serialized Fields

		private ManifestCheckboxListVo _manifestCheckboxList = null;

		#region Constants
		public const string OK_STRING = "OK";
		public const string CANCEL_STRING = "CANCEL";
		public const string SELECT_DIVES_STRING = "Select Dives";
		public const string LOADING_STRING = "Loading";
		public const string TRANSFER_IN_PROGRESS_STRING = "Transfer In Progress";
		public const string NO_UPDATE_FOUND = "There are currently no firmware updates for your dive computer. Please try again later.";
		public const string FIRMWARE_TRANSFER_SUCCESS = "The firmware was successfully transferred. Please wait for your dive computer to finish the update.";
		public const string FIRMWARE_TRANSFER_SUCCESS_TITLE = "Firmware Transfer Success";
		public const string NO_FIRMWARE_TITLE_STRING = "No Firmware Updates Available";
		#endregion Constants

		/// <summary>
		/// To String Format
		/// </summary>
		public const string TO_STRING_FORMAT = "MM-dd-yyyy";
		public const string DIVE_NUMBER_STRING = "Dive #";
		private DialogCheckboxList _manifestListDialog = null;
		/// <summary>
		/// Null until ShowLoadingDialog first runs. OnProgress and HideLoadingDialog check it
		/// before use.
		/// </summary>
		private DialogProgress _loadingDialog = null;

		private Action _onDownloadDivesButtonClicked;
		private Action _onUpdateFirmwareButtonClicked;
		private Action _onEnableAiButtonClicked;
		private Action _onDeviceDisconnectClicked;
		private Action<List<ManifestRecord>> _onDownloadSelectedDivesAction;
		private Action<FirmwareInformation> _onFirmwareUpdateSelectedAction;
		private Action _onGetInfoButtonClicked;
	}
}
