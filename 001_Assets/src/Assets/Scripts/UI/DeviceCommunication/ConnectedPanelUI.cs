/*
 * Runs the Unity panel shown while a dive computer is connected. Initialize wires its buttons to
 * callbacks from the caller, and the panel shows the device's name, image and firmware ID and
 * reports command results. Downloaded manifests are narrowed to dives not downloaded before and
 * offered in a checkbox dialog, and the selection is mapped back to ManifestRecord objects for the
 * stored download callback. Transfer progress goes to one linear progress dialog held in a field,
 * replaced by ShowLoadingDialog and advanced by OnProgress. Firmware choices appear in a radio
 * list, and the chosen entry goes to the stored firmware callback.
 */
using Assets.Scripts.DataManagers;
using Assets.Scripts.DeviceCommunication;
using Assets.Scripts.DeviceCommunication.Helpers;
using Assets.Scripts.DiveLogParser.Utility;
using Assets.Scripts.DiveLogParser.Variable_Classes;
using Assets.Scripts.UDS;
using Assets.Scripts.UI.Helpers;
using Assets.Scripts.Utility;
using MaterialUI;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.DeviceCommunication
{
    public class ConnectedPanelUI : MonoBehaviour
    {
        [Header("Buttons")]
        [SerializeField]
        private Button DownloadDivesButton = null;
        [SerializeField]
        private Button UpdateFirmwareButton = null;
        [SerializeField]
        private Button EnableAiButton = null;
        [SerializeField]
        private Button DisconnectButton = null;
        [SerializeField]
        private Button AdvancedOptionsButton = null;

        [Header("Display")]
        [SerializeField]
        private Text ConnectedText = null;
        [SerializeField]
        private Text OptionText = null;
        [SerializeField]
        private Image DiveComputerImage = null;


        /// <summary>
        /// Rebuilt on every DisplayManifest call from the not-yet-downloaded records only.
        /// </summary>
        private ManifestCheckboxListVo _manifestCheckboxList;
        /// <summary>
        /// Set only by Initialize and invoked with a null check, so a selection made before
        /// Initialize reaches no callback.
        /// </summary>
        private Action<List<ManifestRecord>> _onDownloadSelectedDivesAction;
        private Action<FirmwareInformation> _onFirmwareUpdateSelectedAction;

        public const string OK_STRING = "OK";
        public const string CANCEL_STRING = "CANCEL";
        public const string SELECT_DIVES_STRING = "Select Dives";
        public const string TO_STRING_FORMAT = "MM-dd-yyyy";
        public const string DIVE_NUMBER_STRING = "Dive #";
        public const string LOADING_STRING = "Loading";
        public const string TRANSFER_IN_PROGRESS_STRING = "Transfer In Progress";
        public const string NO_UPDATE_FOUND = "There are currently no firmware updates for your dive computer. Please try again later.";
        public const string NO_FIRMWARE_TITLE_STRING = "No Firmware Updates Available";

        private DialogCheckboxList _manifestListDialog;
        /// <summary>
        /// Only one progress dialog is tracked at a time; ShowLoadingDialog hides the current one
        /// before storing the new one.
        /// </summary>
        private DialogProgress _loadingDialog;

        /// <summary>
        /// Listeners are added, not replaced, so each call adds another set of handlers to every
        /// button.
        /// </summary>
        public void Initialize(Action onDownloadDivesButtonClicked, Action onUpdateFirmwareButtonClicked, Action onEnableAiButtonClicked, Action onDisconnectButtonClicked, 
            Action<List<ManifestRecord>> onDownloadSelectedDivesAction, Action<FirmwareInformation> onFirmwareUpdateSelectedAction)
        {
            DownloadDivesButton.onClick.AddListener(() => { onDownloadDivesButtonClicked(); });
            UpdateFirmwareButton.onClick.AddListener(() => { onUpdateFirmwareButtonClicked(); });
            EnableAiButton.onClick.AddListener(() => { onEnableAiButtonClicked(); });
            // The disconnect callback is deferred until the end of the current frame, so the rest
            // of that frame's click handling finishes first.
            DisconnectButton.onClick.AddListener(async () => 
            {
                await new WaitForEndOfFrame();
                Debug.Log("Totes calling disconnect ");
                onDisconnectButtonClicked();
            });
            AdvancedOptionsButton.onClick.AddListener(() => { });

            _onDownloadSelectedDivesAction = onDownloadSelectedDivesAction;
            _onFirmwareUpdateSelectedAction = onFirmwareUpdateSelectedAction;
        }

        /// <summary>
        /// Only the Button components are toggled, not their game objects, so the buttons stay
        /// visible. DisconnectButton is left out and stays usable.
        /// </summary>
        private void setButtonsEnabled(bool value)
        {
            DownloadDivesButton.enabled = value;
            UpdateFirmwareButton.enabled = value;
            EnableAiButton.enabled = value;
            AdvancedOptionsButton.enabled = value;
        }

        public void DisplayConnectedDiveComputer(ConnectedPanelModel cpm)
        {
            // When the device does not support it, the Enable AI button's whole game object is
            // hidden rather than just disabled.
            EnableAiButton.gameObject.SetActive(cpm.EnableAiEnabled);
            DiveComputerImage.SetImage(new SWDiveComputerImageHelper().GetImageData(cpm.DiveComputerName));
            // Produces text of the form "Connected to <name> (<FWID>) <mode>".
            ConnectedText.text = "Connected to " + cpm.DiveComputerName + " (" + cpm.FWID + ") " + cpm.ConnectionMode;
        }

        public void Open()
        {
            gameObject.SetActive(true);
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Success shows a fixed message, and failure shows the response's ErrorCode; either way
        /// the buttons are enabled again afterwards.
        /// </summary>
        public void DisplayResult(IResponseDTO response)
        {
            if (response.Success)
            {
                OptionText.text = "Command Success.";
            }
            else
            {
                OptionText.text = $"Command Failed: {response.ErrorCode}";
            }
            setButtonsEnabled(true);
        }

        public void DisplayManifest(List<ManifestRecordDto> manifestRecords)
        {
            // An empty list only logs. If every record was downloaded before, the dialog still
            // opens with no entries.
            if (manifestRecords.Count > 0)
            {
                var newDives = new List<ManifestRecordDto>();
                newDives.AddRange(manifestRecords.Where(dto => !dto.DownloadedPreviously));
                _manifestCheckboxList = new ManifestCheckboxListVo(newDives);
                // Checkbox positions follow the order of newDives, which the callback captures so
                // that OnDivesToDownloadSelected can map each index back to its record. Cancel
                // runs an empty action.
                _manifestListDialog =
                    DialogManager.ShowCheckboxList(_manifestCheckboxList.GetCheckboxListStrings(),
                        (selectedIndices) => OnDivesToDownloadSelected(selectedIndices, newDives), OK_STRING, SELECT_DIVES_STRING, MaterialIconHelper.GetIcon(MaterialIconEnum.PLAYLIST_ADD), () => { }, CANCEL_STRING,
                        ShowDownloadedDives);
            }
            else
            {
                Debug.Log(
                    "manifestRecords array was empty in OnManifestDownloadComplete in ImportDesktopWindowUI");
            }
        }

        public string GetManifestCheckboxDisplayString(ManifestRecord manifestRecord)
        {
            var diveNumber = manifestRecord.DiveNumber;
            // StartTime is treated as Unix time and formatted with TO_STRING_FORMAT.
            var date = DiveLogUtil.FromUnixTime(manifestRecord.StartTime).ToString(TO_STRING_FORMAT);
            var depth = UnitFormatter.AutomaticConverterString((float)manifestRecord.MaxDepth, (int)manifestRecord.UnitSystem, 1);
            // For dive 12 this gives "Dive #12 <date> <depth> (<duration>)".
            return $"{DIVE_NUMBER_STRING}{diveNumber} {date} {depth} ({UnitFormatter.FriendlyTimeFromSeconds((int)manifestRecord.DiveTimeInSeconds)})";
        }

        private void ShowDownloadedDives()
        {
        }

        private void OnDivesToDownloadSelected(bool[] selectedIndices, List<ManifestRecordDto> manifestRecords)
        {
            // The indexed Where keeps the record at position i only when selectedIndices[i] is
            // true. The flag array must be at least as long as the record list.
            var selectedDives = manifestRecords.Select(dto => dto.ManifestRecord).Where((t, i) => selectedIndices[i]).ToList();
            _onDownloadSelectedDivesAction?.Invoke(selectedDives);
        }

        public void HideLoadingDialog()
        {
            // This is a no-op when no dialog was shown yet or the current one is already inactive.
            if (_loadingDialog == null || !_loadingDialog.isActiveAndEnabled)
            {
                return;
            }
            // The indicator is reset to zero and set to indeterminate before the dialog is hidden.
            _loadingDialog.progressIndicator.SetProgress(0, false);
            _loadingDialog.progressIndicator.StartIndeterminate();
            _loadingDialog.Hide();
        }

        public void ShowLoadingDialog(int currentItem, int totalItems)
        {
            // Any previous dialog is hidden first, so repeated calls leave only the newest dialog
            // tracked.
            HideLoadingDialog();
            var titleString = LOADING_STRING;
            if (totalItems > 0)
            {
                // currentItem is zero-based, so currentItem 0 with totalItems 3 shows "Loading:
                // 1/3". When totalItems is zero or negative, only "Loading" is shown.
                titleString = $"{LOADING_STRING}: {currentItem + 1}/{totalItems}";
            }

            _loadingDialog =
                DialogManager.ShowProgressLinear(TRANSFER_IN_PROGRESS_STRING, titleString,
                    MaterialIconHelper.GetIcon(MaterialIconEnum.HOURGLASS_EMPTY), false, OnCloseProgressDialogAction);
        }

        /// <summary>
        /// Closing the dialog goes through HideLoadingDialog, so the indicator reset also happens
        /// on a user close.
        /// </summary>
        private void OnCloseProgressDialogAction() {
            HideLoadingDialog();

        }

        public void OnProgress(object sender, TransferProgressEventArgs args)
        {
            // Progress events that arrive with no active dialog are ignored.
            if (_loadingDialog == null || !_loadingDialog.isActiveAndEnabled)
            {
                return;
            }
            var value = 0.0F;
            // Guards the division so that a zero Total leaves the bar at 0. For example, Complete
            // 25 of Total 100 gives 0.25.
            if (args.Total > 0 && args.Complete > 0)
            {
                value = ((float)args.Complete / args.Total);
            }

            _loadingDialog.progressIndicator.SetProgress(value, false);
        }

        /// <summary>
        /// Displays radio list for firmware language/version selection, or an alert if none available.
        /// </summary>
        /// <param name="firmwareInformationList">The GetFirmwareInformation list</param>
        /// <param name="modelName">The dive computer model name</param>
        /// <param name="currentLanguage">The dive computer current language</param>
        /// <param name="currentVersion">The dive computer current version</param>
        public void DisplayFirmwareList(List<FirmwareInformation> firmwareInformationList, string modelName, string currentLanguage, string currentVersion)
        {
            // An empty list shows an informational alert instead of a list and returns.
            if (firmwareInformationList.Count == 0)
            {
                DialogManager.ShowAlert(NO_UPDATE_FOUND, NO_FIRMWARE_TITLE_STRING, MaterialIconHelper.GetIcon(MaterialIconEnum.INFO));
                return;
            }

            // Each entry reads "<Language> (<VERSION>)" with the version upper-cased. The position
            // of each entry matches its index in firmwareInformationList, which is how the
            // selected index is mapped back.
            var firmwareDisplayList = firmwareInformationList.Select(firmwareInformation => $"{firmwareInformation.Language} ({firmwareInformation.Version.ToUpperInvariant()})").ToArray();
            DialogManager.ShowRadioList(firmwareDisplayList.ToArray(), (selectedIndex) =>
            {
                _onFirmwareUpdateSelectedAction?.Invoke(firmwareInformationList[selectedIndex]);
            }, OK_STRING);
        }
    }
}
