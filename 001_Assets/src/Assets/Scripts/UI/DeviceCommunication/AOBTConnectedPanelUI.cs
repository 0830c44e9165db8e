/*
 * Drives a Unity panel shown while a dive computer is connected. Its buttons forward clicks to
 * callbacks passed to Initialize, and its header shows the computer's image, name, FWID and
 * connection mode. It uses MaterialUI's DialogManager to let the user pick dives from a manifest,
 * show transfer progress and choose a firmware update. Initialize must run first, because it
 * stores the actions that later receive the chosen manifest records or firmware. The current
 * progress dialog is kept in _loadingDialog, which ShowLoadingDialog, OnProgress and
 * HideLoadingDialog all share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.DiveLogParser.Utility;
using Assets.Scripts.DiveLogParser.Variable_Classes;
using Assets.Scripts.DataManagers;
using Assets.Scripts.DeviceCommunication.Helpers;
using Assets.Scripts.UDS;
using Assets.Scripts.UI.Helpers;
using Assets.Scripts.Utility;
using MaterialUI;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.DeviceCommunication
{
    public class AOBTConnectedPanelUI : MonoBehaviour
    {
        #region Inspector Member Variables

        [Header("Buttons")]
        [SerializeField]
        private Button DownloadDivesButton;
        [SerializeField]
        private Button UpdateFirmwareButton;
        [SerializeField]
        private Button EnableAiButton;
        [SerializeField]
        private Button DisconnectButton;
        [SerializeField]
        private Button AdvancedOptionsButton;
        
        [Header("Display")]
        [SerializeField]
        private Text ConnectedText;
        [SerializeField]
        private Text OptionText;
        [SerializeField]
        private Image DiveComputerImage;

        #endregion // Inspector Member Variables

        #region Public Member Methods

        private ManifestCheckboxListVo _manifestCheckboxList;
        private Action<List<ManifestRecord>> _onDownloadSelectedDivesAction;
        private Action<FirmwareInformation> _onFirmwareUpdateSelectedAction;

        /// <summary>
        /// Listeners are added to the buttons' onClick events, not replaced, so each call adds
        /// another set of handlers. The two selection actions are stored for the manifest and
        /// firmware dialogs to call later.
        /// </summary>
        public void Initialize(Action onDownloadDivesButtonClicked, Action onUpdateFirmwareButtonClicked, Action onEnableAiButtonClicked, Action onDisconnectButtonClicked, Action<List<ManifestRecord>> onDownloadSelectedDivesAction, Action<FirmwareInformation> onFirmwareUpdateSelectedAction)
        {
            DownloadDivesButton.onClick.AddListener(() => onDownloadDivesButtonClicked());
            UpdateFirmwareButton.onClick.AddListener(() => onUpdateFirmwareButtonClicked());
            EnableAiButton.onClick.AddListener(() => onEnableAiButtonClicked());
            // The handler is async and awaits WaitForEndOfFrame, so the disconnect callback runs
            // after the current frame ends rather than inside the click dispatch.
            DisconnectButton.onClick.AddListener(async () =>
            {
                await new WaitForEndOfFrame(); // https://forum.unity.com/threads/can-i-perform-rebuildlayout-on-furthest-parent.524926/#post-4263822
                Debug.Log("Totes calling disconnect ");
                onDisconnectButtonClicked();
            });
            AdvancedOptionsButton.onClick.AddListener(() =>
            {
            });
            _onDownloadSelectedDivesAction = onDownloadSelectedDivesAction;
            _onFirmwareUpdateSelectedAction = onFirmwareUpdateSelectedAction;
        }

        /// <summary>
        /// Sets the Button components' enabled flag and leaves the GameObjects active, so the
        /// buttons stay visible. DisconnectButton is not included, so it is never disabled here.
        /// </summary>
        private void setButtonsEnabled(bool value)
        {
            DownloadDivesButton.enabled = value;
            UpdateFirmwareButton.enabled = value;
            EnableAiButton.enabled = value;
            AdvancedOptionsButton.enabled = value;
        }

        public void DisplayConnectedDiveComputer(AOBTConnectedPanelModel cpm)
        {
            // When the model reports EnableAiEnabled as false, the Enable AI button is hidden
            // rather than just disabled.
            EnableAiButton.gameObject.SetActive(cpm.EnableAiEnabled);
            DiveComputerImage.SetImage(new SWDiveComputerImageHelper().GetImageData(cpm.DiveComputerName));
            ConnectedText.text = $"Connected to {cpm.DiveComputerName} ({cpm.FWID}) {cpm.ConnectionMode}";
        }

        public void Open()
        {
            gameObject.SetActive(true);
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }
        
        public void DisplayResult(IResponseDTO response)
        {
            // Shows either a success message or the response's ErrorCode, then turns the action
            // buttons back on.
            OptionText.text = response.Success ? "Command Success." : $"Command Failed: {response.ErrorCode}";
            setButtonsEnabled(true);
        }
        #endregion //Public member methods

        #region Manifest

        public void DisplayManifest(List<ManifestRecordDto> manifestRecords)
        {
            // An empty manifest only writes a log entry, and no dialog opens.
            if (manifestRecords.Count > 0)
            {
                List<ManifestRecordDto> downloadableManifestRecords = new List<ManifestRecordDto>();
                // Records already downloaded are dropped. The checkbox indices refer to this
                // filtered list, so the same list is passed on to OnDivesToDownloadSelected. If
                // every record was downloaded before, the dialog still opens, with no entries.
                downloadableManifestRecords.AddRange(manifestRecords.Where(dto => !dto.DownloadedPreviously));
                _manifestCheckboxList = new ManifestCheckboxListVo(downloadableManifestRecords);
                // The dialog is kept in _manifestListDialog. The cancel action does nothing, and
                // ShowDownloadedDives is passed as the dialog's extra callback.
                _manifestListDialog = DialogManager.ShowCheckboxList(_manifestCheckboxList.GetCheckboxListStrings(), selectedIndices =>
                {
                    OnDivesToDownloadSelected(selectedIndices, downloadableManifestRecords);
                }, OK_STRING, SELECT_DIVES_STRING, MaterialIconHelper.GetIcon(MaterialIconEnum.PLAYLIST_ADD), () =>
                {
                }, CANCEL_STRING, ShowDownloadedDives);
            }
            else
            {
                Debug.Log("manifestRecords array was empty in OnManifestDownloadComplete in ImportDesktopWindowUI");
            }
        }
        
        /// <summary>
        /// Builds one checkbox line. StartTime is read as Unix time and formatted MM-dd-yyyy, max
        /// depth is formatted in the record's UnitSystem with 1 decimal place, and the dive time is
        /// cast to whole seconds before being made readable.
        /// </summary>
        public string GetManifestCheckboxDisplayString(ManifestRecord manifestRecord)
        {
            var diveNumber = manifestRecord.DiveNumber;
            var diveDate = DiveLogUtil.FromUnixTime(manifestRecord.StartTime).ToString(TO_STRING_FORMAT);
            var formattedMaxDepth = UnitFormatter.AutomaticConverterString(manifestRecord.MaxDepth, (int)manifestRecord.UnitSystem, 1);
            return $"{DIVE_NUMBER_STRING}{diveNumber} {diveDate} {formattedMaxDepth} ({UnitFormatter.FriendlyTimeFromSeconds((int) manifestRecord.DiveTimeInSeconds)})";
        }

        private void ShowDownloadedDives()
        {
        }

        private void OnDivesToDownloadSelected(bool[] selectedIndices, List<ManifestRecordDto> manifestRecords)
        {
            // The index in Where is the position in the projected list, which matches the checkbox
            // order. For records [A,B,C] with selections [true,false,true], the result is [A,C].
            List<ManifestRecord> manifestRecordsToDownload = manifestRecords.Select(dto => dto.ManifestRecord).Where((t, i) => selectedIndices[i]).ToList();
            _onDownloadSelectedDivesAction?.Invoke(manifestRecordsToDownload);
        }
        
        #endregion //Manifest
        #region Loading

        public void HideLoadingDialog()
        {
            // Returns early when there is no dialog or it is already inactive, so repeated calls
            // do no harm.
            if (_loadingDialog == null || !_loadingDialog.isActiveAndEnabled)
            {
                return;
            }
            // Resets the progress bar to 0 and returns it to indeterminate mode before hiding the
            // dialog.
            _loadingDialog.progressIndicator.SetProgress(0f, false);
            _loadingDialog.progressIndicator.StartIndeterminate();
            _loadingDialog.Hide();
        }

        public void ShowLoadingDialog(int currentItem, int totalItems)
        {
            // Any previous dialog is hidden first, because a new progress dialog is created on
            // each call.
            HideLoadingDialog();
            var dialogMessage = LOADING_STRING;
            if (totalItems > 0)
            {
                // currentItem is zero-based, so currentItem 0 with totalItems 5 shows "Loading:
                // 1/5". When totalItems is 0 or less, the message is just "Loading".
                dialogMessage = $"{LOADING_STRING}: {currentItem + 1}/{totalItems}";
            }

            // The close callback only hides the dialog, through HideLoadingDialog.
            _loadingDialog = DialogManager.ShowProgressLinear(TRANSFER_IN_PROGRESS_STRING, dialogMessage, MaterialIconHelper.GetIcon(MaterialIconEnum.HOURGLASS_EMPTY), false, OnCloseProgressDialogAction);
        }

        private void OnCloseProgressDialogAction()
        {
            HideLoadingDialog();
        }

        public void OnProgress(object sender, TransferProgressEventArgs args)
        {
            // Progress events that arrive while no dialog is showing are ignored.
            if (_loadingDialog == null || !_loadingDialog.isActiveAndEnabled)
            {
                return;
            }

            var progress = 0f;
            // The guard avoids dividing by zero. For Complete 30 and Total 120, progress is 0.25.
            // The value is not clamped, so Complete greater than Total gives more than 1.
            if (args.Total > 0 && args.Complete > 0)
            {
                progress = (float) args.Complete / args.Total;
            }
            _loadingDialog.progressIndicator.SetProgress(progress, false);
        }

        #endregion //Loading

        #region Firmware

        /// <summary>
        /// Display a list of all the firmware updates available for the connected dive computer
        /// </summary>
        /// <param name="firmwareInformationList">The FirmwareInformation list for the connected dive computer</param>
        public void DisplayFirmwareList(List<FirmwareInformation> firmwareInformationList, string modelName, string currentLanguage, string currentVersion)
        {
            // An empty list shows an information alert and returns, so no radio list is opened.
            if (firmwareInformationList.Count == 0)
            {
                DialogManager.ShowAlert(
                    NO_UPDATE_FOUND,
                    NO_FIRMWARE_TITLE_STRING,
                    MaterialIconHelper.GetIcon(MaterialIconEnum.INFO));
                return;
            }

            // Each entry reads "Language (VERSION)", with the version in upper case. The selected
            // index maps straight back to firmwareInformationList, so the order of the list must
            // not change while the dialog is open.
            DialogManager.ShowRadioList(
                firmwareInformationList
                    .Select(firmwareInformation => $"{firmwareInformation.Language} ({firmwareInformation.Version.ToUpperInvariant()})")
                    .ToArray(),
                selectedIndex => { _onFirmwareUpdateSelectedAction?.Invoke(firmwareInformationList[selectedIndex]);
                }, OK_STRING);
        }

        #endregion //Firmware

        #region Constants
        /// <summary>
        /// These are the user-facing texts for the dialogs and the checkbox lines. TO_STRING_FORMAT
        /// sets the dive date layout.
        /// </summary>
        public const string OK_STRING = "OK";
        public const string CANCEL_STRING = "CANCEL";
        public const string SELECT_DIVES_STRING = "Select Dives";
        public const string TO_STRING_FORMAT = "MM-dd-yyyy";
        public const string DIVE_NUMBER_STRING = "Dive #";
        private DialogCheckboxList _manifestListDialog;

        public const string LOADING_STRING = "Loading";
        public const string TRANSFER_IN_PROGRESS_STRING = "Transfer In Progress";
        public const string NO_UPDATE_FOUND                 = "There are currently no firmware updates for your dive computer. Please try again later.";
        public const string NO_FIRMWARE_TITLE_STRING        = "No Firmware Updates Available";
        /// <summary>
        /// Holds the progress dialog currently in use, or null before the first ShowLoadingDialog
        /// call.
        /// </summary>
        private DialogProgress _loadingDialog;
        #endregion //constants
    }
}
