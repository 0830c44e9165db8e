/*
 * Builds a debug panel for a connected dive computer and sends every user action back to the
 * caller through callbacks handed to Initialize. Initialize must run first: it stores the
 * callbacks and wires the buttons, file pickers and sliders that use them. After that the caller
 * pushes results into the Display* methods, which update labels or open MaterialUI dialogs. During
 * a transfer, ShowLoadingDialog, OnProgress and HideLoadingDialog share the one tracked progress
 * dialog. Dive and firmware selections are passed back as records taken from the lists that built
 * each dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SimpleFileBrowser;
using Assets.Scripts.DataManagers;
using Assets.Scripts.DeviceCommunication.Helpers;
using Assets.Scripts.DiveLogParser.Utility;
using Assets.Scripts.DiveLogParser.Variable_Classes;
using Assets.Scripts.UDS;
using Assets.Scripts.UI.Helpers;
using Assets.Scripts.Utility;
using MaterialUI;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.DeviceCommunication
{
    /// <summary>
    /// MonoBehaviour whose serialized fields are set in the Unity inspector; Initialize adds
    /// listeners to them, so it should run only once per instance or the handlers stack up.
    /// </summary>
    public class AOBTConnectedDebugPanelView : MonoBehaviour
    {
        /// <summary>
        /// The two sliders set the arguments the send-data-block callback gets; each Text label
        /// shows its slider's current value.
        /// </summary>
        [Header("Packet Sliders")]
        [SerializeField] private Slider PacketSizeSlider;
        [SerializeField] private Slider BlockSizeSlider;
        [SerializeField] private Text PacketSize;
        [SerializeField] private Text BlockSize;

        [Header("Buttons")]
        [SerializeField] private Button BackButton;
        [SerializeField] private Button EnableAiButton;
        [SerializeField] private Button SendDataBlockButton;
        [SerializeField] private Button DisconnectButton;
        [SerializeField] private Button GetInfoButton;
        [SerializeField] private Button NRFFirmwareUpdateButton;
        [SerializeField] private Button STFirmwareUpdateButton;
        [SerializeField] private Button FullFirmwareUpdateButton;
        /// <summary>
        /// DebugButtons[i] runs the action at the same index in the list given to Initialize, so
        /// that list needs at least as many entries as there are buttons.
        /// </summary>
        [SerializeField] private List<Button> DebugButtons;
        [SerializeField] private Button AdvancedOptionsButton;

        [Header("Display")]
        [SerializeField] private Text ConnectedText;
        [SerializeField] private Text OptionText;
        [SerializeField] private Image DiveComputerImage;

        /// <summary>
        /// Built from the dives not yet downloaded each time a manifest is shown; this file only
        /// writes it.
        /// </summary>
        private ManifestCheckboxListVo _manifestCheckboxList;

        public const string OK_STRING = "OK";
        public const string CANCEL_STRING = "CANCEL";
        public const string SELECT_DIVES_STRING = "Select Dives";
        public const string LOADING_STRING = "Loading";
        public const string TRANSFER_IN_PROGRESS_STRING = "Transfer In Progress";
        public const string NO_UPDATE_FOUND = "There are currently no firmware updates for your dive computer. Please try again later.";
        public const string FIRMWARE_TRANSFER_SUCCESS = "The firmware was successfully transferred. Please wait for your dive computer to finish the update.";
        public const string FIRMWARE_TRANSFER_SUCCESS_TITLE = "Firmware Transfer Success";
        public const string NO_FIRMWARE_TITLE_STRING = "No Firmware Updates Available";

        /// <summary>
        /// Month-day-year pattern for the manifest row dates.
        /// </summary>
        public const string TO_STRING_FORMAT = "MM-dd-yyyy";
        public const string DIVE_NUMBER_STRING = "Dive #";

        private DialogCheckboxList _manifestListDialog;
        private DialogProgress _loadingDialog;

        /// <summary>
        /// Callbacks stored by Initialize and read when a button or dialog fires; they stay null
        /// until then.
        /// </summary>
        private Action<int, int> _sendDataBlockClicked = null;
        private List<Action> _debugButtonActions = null;
        private Action _onEnableAiButtonClicked = null;
        private Action _onDeviceDisconnectClicked = null;
        private Action<List<ManifestRecord> > _onDownloadSelectedDivesAction = null;
        private Action<FirmwareInformation> _onFirmwareUpdateSelectedAction = null;
        private Action _onGetInfoButtonClicked = null;

        /// <summary>
        /// Default packet size for a data block; the inspector keeps it in 1 to 255 until the
        /// slider moves it.
        /// </summary>
        [SerializeField, Range(1, 255)] 
        private int _dataBlockPacketSize = 20;
        /// <summary>
        /// Default block size; the inspector keeps it in 0 to 2048 until the slider moves it.
        /// </summary>
        [SerializeField, Range(0, 2048)]
        private int _dataBlockBlockSize = 2048;

        /// <summary>
        /// Stores the callbacks and wires each control to its callback. The three firmware path
        /// callbacks are never kept in fields; only the listeners that use them capture them.
        /// </summary>
        public void Initialize(
            List<Action> debugButtonActions, 
            Action<string> onNRFFirmwareSelectedAction, 
            Action<string> onSTFirmwareSelectedAction, 
            Action<string> onFullFirmwareUpdateSelectedAction, 
            Action<int, int> sendDataBlockAction,
            Action onGetInfoButtonClicked,
            Action onEnableAiButtonClicked,
            Action onDeviceDisconnectClicked,
            Action< List<ManifestRecord> > onDownloadSelectedDivesAction, 
            Action< FirmwareInformation > onFirmwareUpdateSelectedAction
        )
        {
            this._sendDataBlockClicked = sendDataBlockAction;
            this._debugButtonActions = debugButtonActions;
            this._onEnableAiButtonClicked = onEnableAiButtonClicked;
            this._onDeviceDisconnectClicked = onDeviceDisconnectClicked;
            this._onDownloadSelectedDivesAction = onDownloadSelectedDivesAction;
            this._onFirmwareUpdateSelectedAction = onFirmwareUpdateSelectedAction;
            this._onGetInfoButtonClicked = onGetInfoButtonClicked;

            for (int i = 0; i < DebugButtons.Count; i++)
            {
                // C# for loops share one i across all iterations, so without this copy every
                // listener would see the final i (DebugButtons.Count) and index past the end of
                // the list.
                int i1 = i;
                DebugButtons[i].onClick.AddListener(() =>
                {
                    SetButtonsEnabled(false);
                    _debugButtonActions[i1]();
                });
            }

            // The ?. lets a scene leave an optional button unassigned. The plain DebugButtons loop
            // above has no such guard, so that list must be assigned.
            NRFFirmwareUpdateButton?.onClick.AddListener(() =>
            {
                // Opens a single-file picker with "Load" as the title and "Select" as the button.
                // Only a confirmed selection reaches the callback; a cancel is only traced.
                FileBrowser.ShowLoadDialog(
                    
                    (path) =>
                {             
                    LogManager.Trace($"Selected {path}");
                    onNRFFirmwareSelectedAction(path);
                },     
                ()=>{
                    LogManager.Trace($"Cancelled");
                }, 
                false, 
                null, 
                "Load", 
                "Select");

            });

            // Same picker flow as above, but the chosen path goes to the ST firmware callback.
            STFirmwareUpdateButton?.onClick.AddListener(() =>
            {
                FileBrowser.ShowLoadDialog(
                
                (path) =>
                {             
                    LogManager.Trace($"Selected {path}");
                    onSTFirmwareSelectedAction(path);
                },     
                ()=>{
                    LogManager.Trace($"Cancelled");
                }, 
                false, 
                null, 
                "Load", 
                "Select");

            });

            // Same picker flow again, with the path passed to the full-update callback.
            FullFirmwareUpdateButton?.onClick.AddListener(() =>
            {
                FileBrowser.ShowLoadDialog(
                
                (path) =>
                {             
                    LogManager.Trace($"Selected {path}");
                    onFullFirmwareUpdateSelectedAction(path);
                },     
                ()=>{
                    LogManager.Trace($"Cancelled");
                }, 
                false, 
                null, 
                "Load", 
                "Select");

            });

            SendDataBlockButton?.onClick.AddListener(() =>
            {
                // Sends the values last set by the sliders, or the serialized defaults if a slider
                // never moved.
                this._sendDataBlockClicked(_dataBlockPacketSize, _dataBlockBlockSize);
            });

            EnableAiButton?.onClick.AddListener(() =>
            {
                SetButtonsEnabled(false);
                _onEnableAiButtonClicked();
            });

            AdvancedOptionsButton?.onClick.AddListener(() =>
            {
            });

            DisconnectButton?.onClick.AddListener(async () =>
            {
                _onDeviceDisconnectClicked();
            });

            GetInfoButton?.onClick.AddListener(async () => 
            {
                _onGetInfoButtonClicked();
            });

            // Unity sliders report floats; the (int) cast truncates, so 37.0 becomes 37 and a
            // non-whole value such as 12.7 would become 12.
            BlockSizeSlider?.onValueChanged.AddListener((float value)=> {

                if(BlockSize == null)
                {
                    LogManager.Trace("BlockSize lbel is null! WTF!");
                    return;
                }

                // The label is updated before the field; if the label is missing, the early return
                // leaves the block size unchanged.
                BlockSize.text = value.ToString();
                this._dataBlockBlockSize = (int)value;
            });
            
            PacketSizeSlider?.onValueChanged.AddListener((float value)=> {
                // Same pattern as the block slider: without the label, the packet size stays at
                // its previous value.
                if(PacketSize == null)
                {
                    LogManager.Trace("PacketSize lbel is null! WTF!");
                    return;
                }
                PacketSize.text = value.ToString();
                this._dataBlockPacketSize = (int)value;
            });

        }

        private void SetButtonsEnabled(bool value)
        {
        }

        /// <summary>
        /// Activates the panel and shows the model image and a line such as "Connected to
        /// &lt;name&gt; (&lt;FWID&gt;) &lt;mode&gt;". It also clears any earlier result text so an
        /// old message does not carry over to the new connection.
        /// </summary>
        public void DisplayConnectedDiveComputer(AOBTConnectedPanelModel cpm)
        {
            this.gameObject.SetActive(true);
            this.SetButtonsEnabled(true);

            // The enable-AI button only appears when the model says the feature is available.
            EnableAiButton.gameObject.SetActive(cpm.EnableAiEnabled);

            this.DiveComputerImage.SetImage(SWDiveComputerImageHelper.Instance.GetImageData(cpm.DiveComputerName));
            this.ConnectedText.text = "Connected to " +cpm.DiveComputerName+" ("+cpm.FWID+") "+cpm.ConnectionMode;
            this.OptionText.text = string.Empty;

        }

        /// <summary>
        /// Shows a single line of success or failure text for a completed command; on failure the
        /// response's error code is added to the text.
        /// </summary>
        public void DisplayResult(IResponseDTO response)
        {
            if(response.Success)
            {
                this.OptionText.text = $"Command Success.";
            } else 
            {
                this.OptionText.text = $"Command Failed: {response.ErrorCode}";
            }

            SetButtonsEnabled(true);
        }

        /// <summary>
        /// async void lets the caller fire this and move on. The await holds the label change until
        /// the end of the current frame.
        /// </summary>
        public async void DisplayText(string text)
        {
            await new WaitForEndOfFrame();
            this.OptionText.text = text;
            SetButtonsEnabled(true);
        }

        /// <summary>
        /// Opens a checkbox dialog that lists only dives not downloaded before; an empty manifest
        /// just logs and opens nothing.
        /// </summary>
        public void DisplayManifest(List<ManifestRecordDto> manifestRecords)
        {
            if (manifestRecords.Count > 0)
            {
                List<ManifestRecordDto> undownloadedDives = new List<ManifestRecordDto>();
                undownloadedDives.AddRange(manifestRecords.Where((dto => dto.DownloadedPreviously == false)));
                _manifestCheckboxList = new ManifestCheckboxListVo(undownloadedDives);
                // Uses the same filter and order as undownloadedDives, so checkbox i and record i
                // refer to the same dive, which OnDivesToDownloadSelected relies on.
                var manifestCheckboxStrings = manifestRecords.Where(dto => dto.DownloadedPreviously == false)
                    .Select(dto => dto.ManifestRecord).Select(GetManifestCheckboxDisplayString);

                _manifestListDialog = DialogManager.ShowCheckboxList(
                    manifestCheckboxStrings.ToArray(),
                    (bool[] selectedIndices) => OnDivesToDownloadSelected(selectedIndices, undownloadedDives),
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
                Debug.Log("manifestRecords array was empty in OnManifestDownloadComplete in ImportDesktopWindowUI");
        }

        /// <summary>
        /// Formats one row as "Dive #&lt;number&gt; &lt;MM-dd-yyyy date&gt; &lt;depth in the
        /// record's unit system&gt; (&lt;friendly duration&gt;)", taking the date from the record's
        /// Unix start time.
        /// </summary>
        public string GetManifestCheckboxDisplayString(ManifestRecord manifestRecord)
        {
            UInt32 diveNumber = manifestRecord.DiveNumber;
            string date = DiveLogUtil.FromUnixTime(manifestRecord.StartTime).ToString(TO_STRING_FORMAT);
            string depth = UnitFormatter.AutomaticConverterString(manifestRecord.MaxDepth, manifestRecord.UnitSystem);
            string duration = UnitFormatter.FriendlyTimeFromSeconds((int) manifestRecord.DiveTimeInSeconds);

            return $"{DIVE_NUMBER_STRING}{diveNumber} {date} {depth} ({duration})";
        }

        /// <summary>
        /// Keeps the records whose matching checkbox flag is true, using each record's position in
        /// the list as its checkbox index. This relies on selectedIndices having one entry per
        /// record in the same order.
        /// </summary>
        private void OnDivesToDownloadSelected(bool[] selectedIndices, List<ManifestRecordDto> manifestRecords)
        {
            var selectedDiveManifestRecords = manifestRecords.Select(dto => dto.ManifestRecord)
                .Where((t, i) => selectedIndices[i]).ToList();
            this._onDownloadSelectedDivesAction?.Invoke(selectedDiveManifestRecords);
        }

        private void ShowDownloadedDives()
        {

        }

        /// <summary>
        /// With no firmware entries it shows a "no updates" alert and returns. Otherwise it offers
        /// one radio item per entry, labelled "&lt;Language&gt; (&lt;VERSION&gt;)" with the version
        /// in upper case.
        /// </summary>
        public void DisplayFirmwareList(List<FirmwareInformation> firmwareInformationList, string modelName, string currentLanguage, string currentVersion)
        {
            if (firmwareInformationList.Count == 0)
            {
                DialogManager.ShowAlert(
                    NO_UPDATE_FOUND,
                    NO_FIRMWARE_TITLE_STRING,
                    MaterialIconHelper.GetIcon(MaterialIconEnum.INFO));
                SetButtonsEnabled(true);
                return;
            }

            DialogFirmwareVersionRadioList firmwareRadioDialog = DialogManager.ShowRadioList(
                (firmwareInformationList.Select(firmwareInformation => $"{firmwareInformation.Language} ({firmwareInformation.Version.ToUpperInvariant()})")
                    .ToArray()),
                (int selectedIndex) =>
                {
                    // The labels were built in list order, so the selected index picks the same
                    // entry straight from firmwareInformationList.
                    _onFirmwareUpdateSelectedAction?.Invoke(firmwareInformationList[ selectedIndex ]);
                },
                () =>
                {
                    SetButtonsEnabled(true);
                }
            );

            SetButtonsEnabled(true);
        }

        /// <summary>
        /// Safe to call whether or not a dialog exists: it returns early when none is tracked or it
        /// is already inactive. Before hiding, it resets the bar to zero and switches it to
        /// indeterminate.
        /// </summary>
        public void HideLoadingDialog()
        {
            if (this._loadingDialog == null || !this._loadingDialog.isActiveAndEnabled) { return; }

            this._loadingDialog.progressIndicator.SetProgress(0f);
            this._loadingDialog.progressIndicator.StartIndeterminate();
            this._loadingDialog.Hide();
            this.SetButtonsEnabled(true);
        }

        /// <summary>
        /// Closes any tracked dialog first so only one progress dialog is held. currentItem is
        /// zero-based, so item 0 of 3 reads "Loading: 1/3"; when totalItems is 0 or less the text
        /// is just "Loading".
        /// </summary>
        public void ShowLoadingDialog(int currentItem, int totalItems)
        {
            HideLoadingDialog();
            var loadingString = LOADING_STRING;
            if (totalItems > 0)
            {
                loadingString = $"{LOADING_STRING}: {currentItem + 1}/{totalItems}";
            }
            _loadingDialog = DialogManager.ShowProgressLinear(
                TRANSFER_IN_PROGRESS_STRING,
                loadingString,
                MaterialIconHelper.GetIcon(MaterialIconEnum.HOURGLASS_EMPTY),
                false, 
                OnCloseProgressDialogAction
            );
        }

        /// <summary>
        /// Closing the dialog from its own close control goes through the same reset-and-hide path
        /// as a close requested by the caller.
        /// </summary>
        private void OnCloseProgressDialogAction()
        {
            HideLoadingDialog();
        }

        /// <summary>
        /// Event handler that turns Complete/Total into a 0..1 fraction for the bar. It does
        /// nothing when no dialog is visible.
        /// </summary>
        public void OnProgress(object sender, TransferProgressEventArgs args)
        {
            if (this._loadingDialog == null || !this._loadingDialog.isActiveAndEnabled) { return; }
            float progress = 0f;
            // Guarding Total > 0 avoids dividing by zero; for example, 512 of 2048 gives 0.25 and
            // a zero total leaves the bar at 0.
            if (args.Total > 0 && args.Complete > 0)
            {
                // Casting to float first makes this a floating-point division, so 512/2048 gives
                // 0.25 instead of 0.
                progress = (float)args.Complete / args.Total;
            }

            this._loadingDialog.progressIndicator.SetProgress(progress);
        }

        /// <summary>
        /// Only deactivates the panel; callbacks and listeners stay attached for the next time it
        /// is shown.
        /// </summary>
        public void Close()
        {
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// Shows a fixed success alert; the firmwareInformation argument is not used in the
        /// message.
        /// </summary>
        public void DisplaySuccessfulFirmwareResult(FirmwareInformation firmwareInformation)
        {
            DialogManager.ShowAlert(
                FIRMWARE_TRANSFER_SUCCESS,
                FIRMWARE_TRANSFER_SUCCESS_TITLE,
                MaterialIconHelper.GetIcon(MaterialIconEnum.INFO));
            SetButtonsEnabled(true);
        }

        /// <summary>
        /// Shows model, connection mode, serial, firmware version and language, and FWID on
        /// separate lines. The version uses the X2 hexadecimal format, so a value of 10 shows as
        /// "0A".
        /// </summary>
        public void DisplayComputerInfo(ConnectedComputerInfoDto computerInfo)
        {
            DialogManager.ShowAlert(
                $"{computerInfo.ModelName}\n{computerInfo.ConnectionMode}\nSerial:{computerInfo.Serial}\nFW V{computerInfo.FirmwareVersion:X2} {computerInfo.FirmwareLanguage}\nFWID {computerInfo.FirmwareIdCode}",
                "Computer Info",
                MaterialIconHelper.GetIcon(MaterialIconEnum.INFO));
            SetButtonsEnabled(true);
        }
    }
}
