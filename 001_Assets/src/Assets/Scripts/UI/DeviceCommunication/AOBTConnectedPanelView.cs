/*
 * Drives the Unity panel shown while a dive computer is connected. It switches between a status
 * subpanel and an advanced subpanel, writes dive and firmware progress text, and passes button
 * presses to callbacks supplied by the caller. Initialize wires the listeners and stores the
 * callbacks. DisplayConnectedDiveComputer then fills in the links, firmware details, image, status
 * text and language dropdown. Other methods open alert, checkbox-list, radio-list and progress
 * dialogs through DialogManager; OnProgress feeds the progress dialog, and a flag lets the
 * dropdown be reset without prompting again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Assets.Scripts.DataManagers;
using Assets.Scripts.DeviceCommunication.Helpers;
using Assets.Scripts.DiveLogParser.Utility;
using Assets.Scripts.DiveLogParser.Variable_Classes;
using Assets.Scripts.UDS;
using Assets.Scripts.UI.Helpers;
using Assets.Scripts.Utility;
using MaterialUI;
using SimpleFileBrowser;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using WaitFrameExtenions = global::IEnumeratorAwaitExtensions;

namespace Assets.Scripts.UI.DeviceCommunication
{
    /// <summary>
    /// MonoBehaviour whose serialized button, text, image and panel references are set in the Unity
    /// inspector, not in code.
    /// </summary>
    public class AOBTConnectedPanelView : MonoBehaviour
    {
        [Header("Panels")]
        [SerializeField] private GameObject AdvancedPanel;
        [SerializeField] private GameObject StatusPanel;
        [Header("Status Panel")]
        [SerializeField] Button EnableAiButton;
        [SerializeField] Button StatusBackButton;
        [SerializeField] Button AdvancedBackButton;
        [SerializeField] Button GetInfoButton;
        [SerializeField] Button ViewDivesButton;
        [SerializeField] Button UpdateFirmwareButton;
        [SerializeField] Text OptionText;
        [SerializeField] Image DiveComputerImage;

        [Header("Advanced Panel")]
        [SerializeField] Text AdvancedStatusText;
        [SerializeField] Button ReleaseNotesButton;
        [SerializeField] Button ManualButton;
        [SerializeField] Button UnlinkButton;
        [SerializeField] Button AdvancedOptionsButton;

        /// <summary>
        /// After DisplayConnectedDiveComputer runs, option index 0 is the installed firmware
        /// language, and the cancel path in onFirmwareLanguageSelected resets the dropdown to that
        /// index.
        /// </summary>
        public Dropdown LanguageDropDown;

        public const string OK_STRING = "OK";
        public const string CANCEL_STRING = "CANCEL";
        public const string SELECT_DIVES_STRING = "Select Dives";
        public const string LOADING_STRING = "Loading";
        public const string TRANSFER_IN_PROGRESS_STRING = "Transfer In Progress";
        public const string NO_UPDATE_FOUND = "There are currently no firmware updates for your dive computer. Please try again later.";
        public const string FIRMWARE_TRANSFER_SUCCESS = "The firmware was successfully transferred. Please wait for your dive computer to finish the update.";
        public const string FIRMWARE_TRANSFER_SUCCESS_TITLE = "Firmware Transfer Success";
        public const string NO_FIRMWARE_TITLE_STRING = "No Firmware Updates Available";
        public const string TO_STRING_FORMAT = "MM-dd-yyyy";
        public const string DIVE_NUMBER_STRING = "Dive #";

        private DialogCheckboxList _manifestListDialog;

        /// <summary>
        /// At most one progress dialog is tracked, because ShowLoadingDialog hides the previous one
        /// before replacing this reference.
        /// </summary>
        private DialogProgress _loadingDialog;

        private Action _onEnableAiButtonClicked;
        private Action _onCloseButtonClicked;
        private Action<List<ManifestRecord>> _onDownloadSelectedDivesAction;
        private Action<FirmwareInformation> _onFirmwareUpdateSelectedAction;
        private Action _onGetInfoButtonClicked;
        private Action<string> _onUpdateFirmwareAction;

        private ManifestCheckboxListVo _manifestCheckboxList;
        private string _releaseNotesUrl;
        private int _firmwareVersion;
        /// <summary>
        /// Set from the model in DisplayConnectedDiveComputer and used there to move the installed
        /// language to the front of the dropdown.
        /// </summary>
        private string _firmwareLanguage;
        private string _manualURL;
        /// <summary>
        /// True only while the cancel handler resets the dropdown value, so the value-change
        /// listener ignores that programmatic change.
        /// </summary>
        private bool _languageDropDownDisabled;

        /// <summary>
        /// Each call adds another set of listeners to the buttons and dropdown and removes none.
        /// The lambdas read the stored fields at click time, so values set later by
        /// DisplayConnectedDiveComputer are the ones used.
        /// </summary>
        public void Initialize(
            Action onViewDivesClicked,
            Action onCloseButtonClicked,
            Action<FirmwareInformation> onFirmwareUpdateSelectedAction,
            Action<string> onFirmwareLanguageSelectedAction,
            Action onGetInfoAction,
            Action onUnlinkButtonSelectedAction,
            Action<string> onUpdateFirmwareClicked)
        {
            // The language callback is stored under this field and later receives the chosen
            // language name once the user confirms the install. onUpdateFirmwareClicked is used
            // only by the file browser below.
            _onUpdateFirmwareAction = onFirmwareLanguageSelectedAction;
            _onCloseButtonClicked = onCloseButtonClicked;
            _onFirmwareUpdateSelectedAction = onFirmwareUpdateSelectedAction;
            StatusBackButton.onClick.AddListener(() =>
            {
                _onCloseButtonClicked();
            });
            // The back and advanced-options buttons are mirror images, so exactly one of the two
            // subpanels is active after either is pressed.
            AdvancedBackButton.onClick.AddListener(() =>
            {
                AdvancedPanel.SetActive(false);
                StatusPanel.SetActive(true);
            });
            AdvancedOptionsButton.onClick.AddListener(() =>
            {
                AdvancedPanel.SetActive(true);
                StatusPanel.SetActive(false);
            });
            ReleaseNotesButton.onClick.AddListener(() =>
            {
                OpenURL(_releaseNotesUrl);
            });
            ManualButton.onClick.AddListener(() =>
            {
                OpenURL(_manualURL);
            });
            UnlinkButton.onClick.AddListener(() =>
            {
                onUnlinkButtonSelectedAction.Invoke();
            });
            GetInfoButton.onClick.AddListener(() =>
            {
                onGetInfoAction();
            });
            LanguageDropDown.onValueChanged.AddListener((value) =>
            {
                // The listener receives an option index, and its display text is passed on, so the
                // callback sees a language name rather than a position.
                onFirmwareLanguageSelected(LanguageDropDown.options[value].text);
            });
            ViewDivesButton.onClick.AddListener(() =>
            {
                onViewDivesClicked();
            });
            UpdateFirmwareButton.onClick.AddListener(() =>
            {
                // The path chosen in the file browser goes straight to the update callback.
                // Cancelling only writes a trace line.
                FileBrowser.ShowLoadDialog((path) =>
                {
                    LogManager.Trace("Selected " + path);
                    onUpdateFirmwareClicked(path);
                }, () =>
                {
                    LogManager.Trace("Cancelled");
                }, false, null, "Load", "Select");
            });
        }

        /// <summary>
        /// Asks the user to confirm the language change. Confirming shows a second notice and then
        /// invokes the stored callback with the language name. Cancelling puts the dropdown back on
        /// index 0, the installed language. Assigning LanguageDropDown.value raises onValueChanged
        /// again, so the flag is set around that assignment. Without it, the reset would reopen
        /// this prompt for the installed language.
        /// </summary>
        private void onFirmwareLanguageSelected(string languageString)
        {
            if (_languageDropDownDisabled)
            {
                return;
            }
            DialogManager.ShowAlert(
                "You selected " + languageString +
                ".In order to install this language, a firmware update is needed. Do you wish to continue?",
                () =>
                {
                    DialogManager.ShowAlert(
                        "Installing the latest " + languageString + " firmware.",
                        "Firmware Update",
                        MaterialIconHelper.GetIcon(MaterialIconEnum.UPDATE)
                    );
                    _onUpdateFirmwareAction(languageString);
                },
                "Install",
                "Install " + languageString,
                MaterialIconHelper.GetIcon(MaterialIconEnum.INFO),
                async () =>
                {
                    _languageDropDownDisabled = true;
                    // Awaits the end of the frame through the IEnumerator await extensions before
                    // the value is changed.
                    await new WaitForEndOfFrame();
                    LanguageDropDown.value = 0;
                    _languageDropDownDisabled = false;
                },
                "Cancel");
        }

        private void SetButtonsEnabled(bool value)
        {
        }

        /// <summary>
        /// Stores the model's links and firmware details, activates the panel and sets the image.
        /// It then awaits the status text and writes the advanced text. Last, it rebuilds the
        /// language options with every entry equal to the installed language first and the rest in
        /// their original order. For example, options English, French, German with French installed
        /// become French, English, German. If the installed language is not in the list, the order
        /// is unchanged.
        /// </summary>
        public async Task DisplayConnectedDiveComputer(AOBTConnectedPanelModel cpm)
        {
            _manualURL = cpm.ManualURL;
            _releaseNotesUrl = cpm.FirmwareReleaseNotesURL;
            _firmwareVersion = cpm.FirmwareVersion;
            _firmwareLanguage = cpm.FirmwareLanguage;
            gameObject.SetActive(true);
            SetButtonsEnabled(true);
            DiveComputerImage.SetImage(SWDiveComputerImageHelper.Instance.GetImageData(cpm.DiveComputerName));
            
            await UpdateStatusMessage(cpm.DivesProgress, cpm.FirmwareProgress);
            
            UpdateAdvancedMessage(cpm);
            
            LanguageDropDown.ClearOptions();
            var options = cpm.FirmwareLanguageOptions.Where(lang => lang.Equals(_firmwareLanguage)).ToList();
            options.AddRange(cpm.FirmwareLanguageOptions.Where(lang => !lang.Equals(_firmwareLanguage)));
            LanguageDropDown.AddOptions(options);
        }

        private void UpdateAdvancedMessage(AOBTConnectedPanelModel cpm)
        {
            // The version is written in hexadecimal with no padding, so 26 shows as "1A".
            string advancedInfoText = "Current FW: " + cpm.FirmwareVersion.ToString("X") + "\n";
            advancedInfoText += "FW ID: " + cpm.FWID;
            AdvancedStatusText.text = advancedInfoText;
        }

        public void DisplayResult(IResponseDTO response)
        {
            if (response.Success)
            {
                OptionText.text = "Command Success.";
            }
            else
            {
                // On failure the response's error code is shown in place of the success text.
                OptionText.text = String.Format("Command Failed: {0}", response.ErrorCode);
            }
            SetButtonsEnabled(true);
        }

        /// <summary>
        /// Declared async void, so callers cannot await it. The text is written only after the
        /// current frame ends.
        /// </summary>
        public async void DisplayText(string text)
        {
            await new WaitForEndOfFrame();
            OptionText.text = text;
            SetButtonsEnabled(true);
        }

        private void OpenURL(string url)
        {
            // Without a connection the link is not opened, and the alert includes the URL so the
            // user can see it.
            if (!InternetVerifier.IsInternetOn())
            {
                DialogManager.ShowAlert("You need to be connected to the internet to open this link: "+url, "No Network Detected");
                return;
            }
            Application.OpenURL(url);
        }

        /// <summary>
        /// Entries marked as downloaded earlier are dropped. localManifestRecords and the displayed
        /// strings are built with the same filter over the same order, so checkbox i matches
        /// localManifestRecords[i]. The emptiness check uses the unfiltered list, so if every
        /// record was downloaded earlier the dialog still opens with no entries. An empty input
        /// only logs.
        /// </summary>
        public void DisplayManifest(List<ManifestRecordDto> manifestRecords)
        {
            if (manifestRecords.Count > 0)
            {
                List<ManifestRecordDto> localManifestRecords = new List<ManifestRecordDto>();
                localManifestRecords.AddRange(manifestRecords.Where(dto => !dto.DownloadedPreviously));
                _manifestCheckboxList =
                    new ManifestCheckboxListVo(localManifestRecords);

                IEnumerable<string> manifestCheckboxStrings = manifestRecords
                    .Where(dto => !dto.DownloadedPreviously)
                    .Select(dto => dto.ManifestRecord)
                    .Select(GetManifestCheckboxDisplayString);
                _manifestListDialog = DialogManager.ShowCheckboxList(
                    manifestCheckboxStrings.ToArray(),
                    (selectedIndices) =>
                    {
                        OnDivesToDownloadSelected(selectedIndices, localManifestRecords);
                    },
                    OK_STRING,
                    SELECT_DIVES_STRING,
                    MaterialIconHelper.GetIcon(MaterialIconEnum.PLAYLIST_ADD),
                    () =>
                    {
                        SetButtonsEnabled(true);
                    },
                    CANCEL_STRING,
                    ShowDownloadedDives);
            }
            else
            {
                Debug.Log("manifestRecords array was empty in OnManifestDownloadComplete in ImportDesktopWindowUI");
            }
        }

        /// <summary>
        /// Builds a label of the form "Dive #&lt;number&gt; &lt;MM-dd-yyyy date&gt; &lt;depth&gt;
        /// (&lt;duration&gt;)". The start time is treated as Unix time, and the depth is formatted
        /// in the record's own unit system.
        /// </summary>
        public string GetManifestCheckboxDisplayString(ManifestRecord manifestRecord)
        {
            uint diveNumber = manifestRecord.DiveNumber;
            string datetime = DiveLogUtil.FromUnixTime(manifestRecord.StartTime).ToString(TO_STRING_FORMAT);
            string maxDepthString = UnitFormatter.AutomaticConverterString(manifestRecord.MaxDepth, (int) manifestRecord.UnitSystem);
            return $"{DIVE_NUMBER_STRING}{diveNumber} {datetime} {maxDepthString} ({UnitFormatter.FriendlyTimeFromSeconds((int)manifestRecord.DiveTimeInSeconds)})";
        }

        private void OnDivesToDownloadSelected(bool[] selectedIndices, List<ManifestRecordDto> manifestRecords)
        {
            // Keeps only the records whose position is flagged true. For example, flags true,
            // false, true select records 0 and 2. selectedIndices must be at least as long as the
            // list, or the index lookup throws.
            List<ManifestRecord> selectedDivesToDownload = manifestRecords.Select((dto) => dto.ManifestRecord)
                .Where((t, i) => selectedIndices[i])
                .ToList();

            // The null-conditional call means nothing happens when no download callback is set.
            _onDownloadSelectedDivesAction?.Invoke(selectedDivesToDownload);
        }

        private void ShowDownloadedDives()
        {

        }

        /// <summary>
        /// An empty list shows a "no updates" alert and returns without a picker. Otherwise each
        /// entry is labelled as language plus upper-cased version, so a version "1a" in English
        /// shows as "English (1A)". The chosen index is mapped back into the same list for the
        /// callback.
        /// </summary>
        public void DisplayFirmwareList(List<FirmwareInformation> firmwareInformationList, String modelName, String currentLanguage, String currentVersion)
        {
            if (firmwareInformationList.Count == 0)
            {
                DialogManager.ShowAlert(NO_UPDATE_FOUND,
                    NO_FIRMWARE_TITLE_STRING,
                    MaterialIconHelper.GetIcon(MaterialIconEnum.INFO));
                SetButtonsEnabled(true);
                return;
            }

            DialogManager.ShowRadioList(firmwareInformationList.Select((firmwareInformation) =>
                        firmwareInformation.Language + " (" + firmwareInformation.Version.ToUpperInvariant() + ")")
                    .ToArray(),
                (selectedIndex) => { _onFirmwareUpdateSelectedAction?.Invoke(firmwareInformationList[selectedIndex]); },
                () =>
                {
                    SetButtonsEnabled(true);
                });
            SetButtonsEnabled(true);
        }

        /// <summary>
        /// Waits for the end of the frame and then rebuilds the whole status text from both
        /// progress objects. The first line reports dive download state, and the second comes from
        /// the firmware status.
        /// </summary>
        internal async Task UpdateStatusMessage(DivesProgress divesProgress, FirmwareProgress firmwareProgress)
        {
            await new WaitForEndOfFrame();
            string message = string.Empty;
            if (divesProgress.Downloading)
            {
                // With dive 3 of 10 at 30 percent this reads "Downloading dive 3/10 (30%)".
                message += $"Downloading dive {divesProgress.CurrentDive}/{divesProgress.TotalDivestoDownload} ({divesProgress.PercentOfTotalComplete}%)\n";
            }
            else
            {
                message += "All dives have been downloaded.\n";
            }

            switch (firmwareProgress.Status)
            {
                case FirmwareProgressStatus.CHECKING:
                    message += "Checking for latest firmware...\n";
                    break;
                case FirmwareProgressStatus.NO_UPDATE_NEEDED:
                    message += "Firmware is up to date.\n";
                    break;
                case FirmwareProgressStatus.READY_TO_INSTALL:
                    message += $"Upload of v{firmwareProgress.Version} complete.\n Check your Teric to complete the installation.\n";
                    break;
                case FirmwareProgressStatus.UPLOADING:
                    message += $"Uploading v{firmwareProgress.Version} ({firmwareProgress.PercentComplete}%)\n";
                    break;
                default:
                    // Unlike the other cases, this text has no trailing newline.
                    message += "Firmware status unknown.";
                    break;
            }
            OptionText.text = message;
        }

        public void HideLoadingDialog()
        {
            // Acts only when a dialog exists and is active. Before hiding, the indicator is reset
            // to zero and set to indeterminate.
            if (_loadingDialog != null && _loadingDialog.isActiveAndEnabled)
            {
                _loadingDialog.progressIndicator.SetProgress(0);
                _loadingDialog.progressIndicator.StartIndeterminate();
                _loadingDialog.Hide();
                SetButtonsEnabled(true);
            }
        }

        /// <summary>
        /// Closes any open progress dialog first, then opens a new one. currentItem is zero-based
        /// but shown one-based, so 0 of 5 reads "Loading: 1/5". A totalItems of zero or less shows
        /// plain "Loading". Closing the dialog routes back through HideLoadingDialog.
        /// </summary>
        public void ShowLoadingDialog(int currentItem, int totalItems)
        {
            HideLoadingDialog();
            string subtitle = LOADING_STRING;
            if (totalItems > 0)
            {
                subtitle = $"{LOADING_STRING}: {currentItem+1}/{totalItems}";
            }
            _loadingDialog = DialogManager.ShowProgressLinear(
                TRANSFER_IN_PROGRESS_STRING,
                subtitle,
                MaterialIconHelper.GetIcon(MaterialIconEnum.HOURGLASS_EMPTY),
                false,
                OnCloseProgressDialogAction);
        }

        private void OnCloseProgressDialogAction()
        {
            HideLoadingDialog();
        }

        /// <summary>
        /// Uses the standard event-handler signature so it can be attached to a transfer progress
        /// event. Updates are ignored when no progress dialog is showing.
        /// </summary>
        public void OnProgress(object sender, TransferProgressEventArgs args)
        {
            if (_loadingDialog != null && _loadingDialog.isActiveAndEnabled)
            {
                float progress = 0;
                // A zero total would divide by zero, so progress stays 0 unless both counts are
                // positive. For example, 512 of 2048 gives 0.25.
                if (args.Total > 0 && args.Complete > 0)
                {
                    progress = (float)args.Complete / (float)args.Total;
                }
                _loadingDialog.progressIndicator.SetProgress(progress);
            }
        }

        public void Close()
        {
            // Only deactivates the panel. Stored callbacks, listeners and fields are kept for the
            // next display.
            this.gameObject.SetActive(false);
        }

        public void DisplaySuccessfulFirmwareResult(FirmwareInformation firmwareInformation)
        {
            DialogManager.ShowAlert(FIRMWARE_TRANSFER_SUCCESS,
                FIRMWARE_TRANSFER_SUCCESS_TITLE,
                MaterialIconHelper.GetIcon(MaterialIconEnum.INFO));
            SetButtonsEnabled(true);
        }

        public void DisplayComputerInfo(ConnectedComputerInfoDto computerInfo)
        {
            // The firmware version is shown in hexadecimal padded to two digits, so 5 shows as
            // "05" and 26 as "1A".
            DialogManager.ShowAlert($"{computerInfo.ModelName}\n{computerInfo.ConnectionMode}\nSerial:{computerInfo.Serial}\nFW V{computerInfo.FirmwareVersion:X2} {computerInfo.FirmwareLanguage}\nFWID {computerInfo.FirmwareIdCode}",
                "Computer Info", 
                MaterialIconHelper.GetIcon(MaterialIconEnum.INFO));
            SetButtonsEnabled(true);
        }
    }

    /// <summary>
    /// Read by UpdateStatusMessage. Downloading decides whether the counts are shown or the
    /// all-downloaded line is.
    /// </summary>
    public class DivesProgress
    {
        public int CurrentDive { get; set; }
        public int TotalDivestoDownload { get; set; }
        public int PercentOfTotalComplete { get; set; }
        public bool Downloading { get; set; }
    }
    
    /// <summary>
    /// Version and PercentComplete appear in the status text only for the uploading and
    /// ready-to-install states.
    /// </summary>
    public class FirmwareProgress
    {
        public int Version { get; set; }
        public int PercentComplete { get; set; }
        public FirmwareProgressStatus Status { get; set; }
    }
    
    /// <summary>
    /// Filled by the caller and shown by DisplayComputerInfo, which does not display Success.
    /// </summary>
    public class ConnectedComputerInfoDto
    {
        public string ModelName { get; set; }
        public string ConnectionMode { get; set; }
        public string Serial { get; set; }
        public int FirmwareVersion { get; set; }
        public string FirmwareLanguage { get; set; }
        public string FirmwareIdCode { get; set; }

        public bool Success { get; set; }
    }
}
