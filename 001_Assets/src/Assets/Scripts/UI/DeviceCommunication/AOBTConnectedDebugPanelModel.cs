/*
 * Drives a debug panel for a connected dive computer: a host calls Initialize once with button
 * callbacks and two selection callbacks, then pushes state in through the Display, loading and
 * progress methods. Dive download works in two steps: DisplayManifest keeps only records not
 * downloaded before and shows them as checkboxes, then OnDivesToDownloadSelected maps the checked
 * indices back onto that same filtered list and hands the ManifestRecords to the stored download
 * callback. Firmware choice goes the same way through a radio list. One loading dialog at a time
 * is held in a shared field that the show, hide and progress methods all read.
 */
using Assets.Scripts.DataManagers;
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
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.DeviceCommunication {
    /// <summary>
    /// Plain settable container for a computer's name, FWID, connection mode text and whether the
    /// AI option applies; it holds no logic.
    /// </summary>
    public class AOBTConnectedDebugPanelModel
    {
        public bool EnableAiEnabled { get; set; }
        public String DiveComputerName { get; set; }

        public string FWID { get; set; }

        public string ConnectionMode { get; set; }


    }

    /// <summary>
    /// The serialized buttons, texts and image are assigned in the Unity Inspector; each method
    /// assumes they are set.
    /// </summary>
    public class AOBTConnectedDebugPanelUI : MonoBehaviour
    {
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

        /// <summary>
        /// Kept so the checkbox strings stay built from the same filtered list that selection
        /// indices are later mapped onto.
        /// </summary>
        private ManifestCheckboxListVo _manifestCheckboxList;
        private Action<List<ManifestRecord>> _onDownloadSelectedDivesAction;
        private Action<FirmwareInformation> _onFirmwareUpdateSelectedAction;

        public const string OK_STRING = "OK";
        public const string CANCEL_STRING = "CANCEL";
        public const string SELECT_DIVES_STRING = "Select Dives";
        /// <summary>
        /// Month-day-year with two-digit month and day and a four-digit year, used for the manifest
        /// start date.
        /// </summary>
        public const string TO_STRING_FORMAT = "MM-dd-yyyy";
        public const string DIVE_NUMBER_STRING = "Dive #";
        public const string LOADING_STRING = "Loading";
        public const string TRANSFER_IN_PROGRESS_STRING = "Transfer In Progress";
        public const string NO_UPDATE_FOUND = "There are currently no firmware updates for your dive computer. Please try again later.";
        public const string NO_FIRMWARE_TITLE_STRING = "No Firmware Updates Available";

        private DialogCheckboxList _manifestListDialog;
        private DialogProgress _loadingDialog;

        /// <summary>
        /// Each call adds listeners rather than replacing them, so calling this twice makes each
        /// button fire its callback twice; the two selection callbacks are stored here and stay
        /// null until it runs.
        /// </summary>
        public void Initialize(Action onDownloadDivesButtonClicked, Action onUpdateFirmwareButtonClicked, Action onEnableAiButtonClicked, 
            Action onDisconnectButtonClicked, Action<List<ManifestRecord>> onDownloadSelectedDivesAction, Action<FirmwareInformation> onFirmwareUpdateSelectedAction)
        {
            DownloadDivesButton.onClick.AddListener(() => { onDownloadDivesButtonClicked.Invoke(); });
            UpdateFirmwareButton.onClick.AddListener(() => { onUpdateFirmwareButtonClicked.Invoke(); });
            EnableAiButton.onClick.AddListener(() => { onEnableAiButtonClicked.Invoke(); });
            DisconnectButton.onClick.AddListener(async() => {
                //We need to wait until end of frame to remove the ui, otherwise the WebRequest call we make at the end of 
                //the commands disconnect call returns false and thinks the transfer has timed out. 
                await new WaitForEndOfFrame();

                Debug.Log("Totes calling disconnect ");
                onDisconnectButtonClicked.Invoke();
            });
            AdvancedOptionsButton.onClick.AddListener(() => { return; });

            _onDownloadSelectedDivesAction = onDownloadSelectedDivesAction;
            _onFirmwareUpdateSelectedAction = onFirmwareUpdateSelectedAction;
        }

        /// <summary>
        /// Switches the Button components on or off without hiding them; DisconnectButton is left
        /// out, so disconnect stays available. In this class it is only called with true, from
        /// DisplayResult.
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
            // Hides the AI button entirely when the model says the option does not apply.
            EnableAiButton.gameObject.SetActive(cpm.EnableAiEnabled);
            DiveComputerImage.SetImage(new SWDiveComputerImageHelper().GetImageData(cpm.DiveComputerName));

            // For name "X", FWID "Y" and mode "BLE" this reads "Connected to X (Y) BLE".
            ConnectedText.text = "Connected to "+cpm.DiveComputerName+ " ("+cpm.FWID+ ") " + cpm.ConnectionMode;
        }

        /// <summary>
        /// Open and Close toggle the whole GameObject, so every child button and text shows or
        /// hides with it.
        /// </summary>
        public void Open()
        {
            gameObject.SetActive(true);
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }

        //Display Success or failure for each of our commands. 

        public void DisplayResult(IResponseDTO response)
        {
            // Buttons are turned back on for success and failure alike, so a failed command never
            // leaves the panel locked.
            if(response.Success)
            
                OptionText.text = "Command Success.";
            else
                OptionText.text = $"Command Failed: {response.ErrorCode}";
            setButtonsEnabled(true);
        }

        public void DisplayManifest(List<ManifestRecordDto> manifestRecords)
        {
            // An empty manifest opens no dialog and only logs; a manifest whose records were all
            // downloaded before still opens the dialog, with no entries.
            if (manifestRecords.Count > 0)
            {
                var freshDivesList = new List<ManifestRecordDto>();
                freshDivesList.AddRange(manifestRecords.Where(dto => !dto.DownloadedPreviously));
                _manifestCheckboxList =
                    new ManifestCheckboxListVo(freshDivesList);
                _manifestListDialog = DialogManager.ShowCheckboxList(
                    _manifestCheckboxList.GetCheckboxListStrings(),
                    (selectedIndices) =>
                    {
                        // The lambda captures freshDivesList, so index i in the result always
                        // refers to the i-th string shown.
                        OnDivesToDownloadSelected(selectedIndices, freshDivesList);
                    },
                    OK_STRING,
                    SELECT_DIVES_STRING,
                    MaterialIconHelper.GetIcon(MaterialIconEnum.PLAYLIST_ADD),
                    () =>
                    {
                    },
                    CANCEL_STRING,
                    ShowDownloadedDives);
            }
            else
            {
                Debug.Log($"manifestRecords array was empty in OnManifestDownloadComplete in ImportDesktopWindowUI");
            }
        }

        /// <summary>
        /// For dive number 12 this yields "Dive #12 " followed by the start date, the depth
        /// formatted by UnitFormatter in the record's unit system, and the dive time in brackets;
        /// StartTime is read as Unix time.
        /// </summary>
        public string GetManifestCheckboxDisplayString(ManifestRecord manifestRecord)
        {
            uint diveNumber = manifestRecord.DiveNumber;
            string startTimeStamp = DiveLogUtil.FromUnixTime(manifestRecord.StartTime).ToString(TO_STRING_FORMAT);
            string maxDepth = UnitFormatter.AutomaticConverterString((float)manifestRecord.MaxDepth, (int)manifestRecord.UnitSystem, 1);
            return $"{DIVE_NUMBER_STRING}{diveNumber} {startTimeStamp} {maxDepth} ({UnitFormatter.FriendlyTimeFromSeconds((int)manifestRecord.DiveTimeInSeconds)})";
        }

        void ShowDownloadedDives()
        {
        }

        private void OnDivesToDownloadSelected(bool[] selectedIndices, List<ManifestRecordDto> manifestRecords)
        {
            // The indexed Where keeps record i when selectedIndices[i] is true: three records with
            // [true, false, true] give the first and third.
            List<ManifestRecord> checkboxSelectedRecords = manifestRecords.Where((t, i) => selectedIndices[i]).Select(dto => dto.ManifestRecord).ToList();
            _onDownloadSelectedDivesAction?.Invoke(checkboxSelectedRecords);
        }

        public void HideLoadingDialog()
        {
            // Does nothing when no dialog exists or it is already hidden.
            if (_loadingDialog == null || !_loadingDialog.isActiveAndEnabled)
                return;
            // Resets the indicator to zero and back to indeterminate before hiding, so it does not
            // keep the last fraction shown.
            _loadingDialog.progressIndicator.SetProgress(0, false);
            _loadingDialog.progressIndicator.StartIndeterminate();
            _loadingDialog.Hide();
        }
        public void ShowLoadingDialog(int currentItem, int totalItems)
        {
            // Hiding first keeps only one progress dialog referenced by _loadingDialog.
            HideLoadingDialog();
            string countDisplay = LOADING_STRING;
            if (totalItems > 0)
            {
                // currentItem is zero-based: currentItem 2 of 5 shows "Loading: 3/5"; a total of
                // zero or less shows just "Loading".
                countDisplay = $"{LOADING_STRING}: {currentItem + 1}/{totalItems}";
            }

            _loadingDialog = DialogManager.ShowProgressLinear(
                TRANSFER_IN_PROGRESS_STRING,
                countDisplay,
                MaterialIconHelper.GetIcon(MaterialIconEnum.HOURGLASS_EMPTY),
                false,
                OnCloseProgressDialogAction);
        }

        /// <summary>
        /// Closing from the dialog takes the same reset-and-hide path as closing from code.
        /// </summary>
        private void OnCloseProgressDialogAction()
        {
            HideLoadingDialog();
        }

        public void OnProgress(object sender, TransferProgressEventArgs args)
        {
            // Progress events that arrive with no visible dialog are dropped.
            if (_loadingDialog == null || !_loadingDialog.isActiveAndEnabled)
                return;
            float value = 0f;
            {
                // Casting to float gives a fraction: 30 of 120 gives 0.25; a zero Total or
                // Complete leaves 0 and never divides by zero.
                if (args.Total > 0 && args.Complete > 0)
                    value = (float)(args.Complete) / args.Total;
            }
            _loadingDialog.progressIndicator.SetProgress(value, false);
        }

        public void DisplayFirmwareList(List<FirmwareInformation> firmwareInformationList, string modelName, string currentLanguage, string currentVersion)
        {
            // An empty list shows an information alert instead of a chooser.
            if (firmwareInformationList.Count == 0)
            {
                DialogManager.ShowAlert(NO_UPDATE_FOUND, NO_FIRMWARE_TITLE_STRING, MaterialIconHelper.GetIcon(MaterialIconEnum.INFO));
            }
            else
            {
                DialogManager.ShowRadioList(
                    firmwareInformationList.Select(firmwareInformation => $"{firmwareInformation.Language} ({firmwareInformation.Version.ToUpperInvariant()})").ToArray().ToArray(),
                    (selectedIndex) => { _onFirmwareUpdateSelectedAction?.Invoke(firmwareInformationList[selectedIndex]); },
                    OK_STRING);
            }
        }
    }
}
