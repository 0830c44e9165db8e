/*
 * Shows one dive log in a details window and writes the user's edits back to a local cache.
 * Initialize must run first: it stores the cache, attaches end-edit, dropdown and button
 * listeners, subscribes to cache invalidation and settings changes, and fills the dropdown
 * options. SetCurrentDiveLog then stores the dive in CurrentDiveLog, draws the graph, fills the
 * summary, environment, gas and computer text through PopulateDiveInfoText, and loads the editable
 * fields from the dive's details. Each edit handler compares the control's text with the matching
 * XML node and, on a change, updates the node and its timestamps and passes the whole details
 * object to UpdateDiveLogDetails. Invalidations and settings changes re-render the current dive,
 * or clear the window when the cache no longer has it.
 */
using MaterialUI;

namespace Assets.Scripts.UI
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using GUI;
    using GUI.Mobile.Details;
    using DiveDetails.Config;
    using Persistence.LocalCache;
    using Persistence.LocalCache.SyncV2;
    using Autocomplete.Controller.Mobile;
    using Utility;
    using ViewState;
    using Extensions;
    using UI.DiveDetails;
    using UI;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Unity component whose public fields are scene references assigned in the Inspector. Nothing
    /// here reads them before Initialize. SetCurrentDiveLog, ClearDataAndSetDiveLog and
    /// PopulateGraph all go through _localCache, so they need Initialize to have run first.
    /// </summary>
    public class DiveDetailsWindowUI : MonoBehaviour
    {
        [Header("Header Title")]
        public Text DiveInfoTitleHeader;

        [Header("Graph")]
        public PanelToggle GraphPanelToggle;
        /// <summary>
        /// Receives the current dive and its raw records in PopulateGraph. The Display*Graph
        /// methods below only toggle its series and never pass it data.
        /// </summary>
        public GraphManager _GraphManager;

        [Header("Summary")]
        public PanelToggle SummaryPanelToggle;
        /// <summary>
        /// Label and value Text pairs are written as one multi-line string each, one line per row.
        /// Line n of the labels text sits beside line n of the values text, so both strings must
        /// keep the same order and count.
        /// </summary>
        public Text DiveInfoLabelsText, DiveInfoValuesText;

        /// <summary>
        /// Each editable field object is reached through two components. clearText needs a
        /// MaterialInputField. setText and SetupDiveDetailsInputField need a UnityEngine.UI
        /// InputField. The dive number and tank handlers read the MaterialInputField's inputText. A
        /// field missing one of these logs an error and skips that step.
        /// </summary>
        public GameObject LocationInputField;
        public GameObject DiveNumberInputField;
        public GameObject SiteInputField;
        public GameObject BuddyInputField;
        public GameObject NotesInputField;
        /// <summary>
        /// Each of these two objects needs a Button, whose click opens a picker, and a
        /// MaterialButton, whose text SetCurrentDiveLog sets to the dive's formatted date or time.
        /// </summary>
        public GameObject ChangeDiveDateButton;
        public GameObject ChangeDiveTimeField;

        [Header("Environment")]
        public PanelToggle EnvironmentPanelToggle;
        public Text EnvInfoLabelsText, EnvInfoValuesText;
        /// <summary>
        /// Air temperature, visibility and environment notes are saved as the raw text typed,
        /// through updateRecordValues, with no unit conversion.
        /// </summary>
        public GameObject AirTemp_InputField, Visibility_InputField, EnvironmentNotesInputField;
        /// <summary>
        /// InitDropdowns fills the options from DiveDetailsDropdownValueFactory. OnChangedDropdown
        /// stores the text of the chosen option in the details, not its index.
        /// </summary>
        public Dropdown WeatherDropdown, PlatformDropdown, EnvironmentDropdown, ConditionsDropdown;


        [Header("Gas")]
        public PanelToggle GasPanelToggle;
        /// <summary>
        /// Filled from the dive header's programmed open-circuit and closed-circuit gas mixes, one
        /// mix per line.
        /// </summary>
        public Text OCGasInfoLabelsText, OCGasInfoValuesText;
        public Text CCGasInfoLabelsText, CCGasInfoValuesText;
        /// <summary>
        /// Start and end pressures are shown in Settings.TankUnit but stored in the details as psi.
        /// The average SAC fields are output only: updateSac writes them, and Initialize attaches
        /// no edit listener to them.
        /// </summary>
        public GameObject Tank1PressureStart_InputField, Tank1PressureEnd_InputField, Tank1AverageSac_InputField;
        public GameObject Tank2PressureStart_InputField, Tank2PressureEnd_InputField, Tank2AverageSac_InputField;
        public GameObject GasNotes_InputField;

        [Header("Gear")]
        public PanelToggle GearPanelToggle;
        /// <summary>
        /// Tank size, weight and gear notes are stored as typed, without conversion.
        /// </summary>
        public GameObject TankSize_InputField, Weight_InputField, GearNotes_InputField;
        public Dropdown DressDropdown, ApparatusDropdown;

        [Header("Problems")]
        public PanelToggle ProblemsPanelToggle;
        public GameObject IssueNotes_InputField;
        public Dropdown ThermalComfortDropdown,
            WorkloadDropdown,
            ProblemsDropdown,
            EquipmentMalfunctionsDropdown,
            AnySymptomsDropdown,
            ExposureToAltitudeOptionsDropdown;

        [Header("Computer")]
        public PanelToggle ComputerPanelToggle;

        /// <summary>
        /// Group 1 holds computer facts common to both dive modes; group 2 holds the mode-specific
        /// block. Only the Desktop label Texts and the values Texts are written in this class.
        /// </summary>
        public Text
            CompInfoGroup1LabelsText,
            CompInfoGroup1LabelsDesktopText,
            CompInfoGroup1ValuesText,
            CompInfoGroup2LabelsText,
            CompInfoGroup2LabelsDesktopText,
            CompInfoGroup2ValuesText;

        /// <summary>
        /// The dive being shown, or null after ClearData or after an invalidation finds it gone.
        /// Event handlers read it when they fire, not when they were attached.
        /// </summary>
        private DiveLog CurrentDiveLog;
        /// <summary>
        /// False from Initialize until SetCurrentDiveLog finishes filling the fields. While false,
        /// the input-field handlers return before writing anything.
        /// </summary>
        private bool _isFieldsInitialized;

        /// <summary>
        /// Child object name under each tank and SAC field whose Text shows the unit; updateUnits
        /// and updateTankUnits look it up by this name.
        /// </summary>
        private const string UNIVERSAL_MATERIALUI_UNITS_TEXT_FIELD_NAME = "Units";
        /// <summary>
        /// Prefix for the window title, so dive number 12 shows as "Dive #12".
        /// </summary>
        private const string DIVE_NUMBER_STRING = "Dive #";

        /// <summary>
        /// Every read of dive logs and records and every save of edited details goes through this
        /// cache.
        /// </summary>
        private ILocalCache _localCache;
        private SelectionState _selectionState;
        private MobileAutoCompleteController _mobileAutoCompleteController;
        /// <summary>
        /// Wires every listener while CurrentDiveLog is still unset. The listeners therefore have
        /// to look the dive up at event time.
        /// </summary>
        public void Initialize(LocalCacheToSyncableAdaptor localCache, SelectionState selectionState, MobileAutoCompleteController mobileAutoCompleteController)
        {
            DiveDetailsConfig.Initialize();
            this._localCache = localCache;
            this._selectionState = selectionState;
            this._mobileAutoCompleteController = mobileAutoCompleteController;

            // Each field's handler runs on end-edit, not on every keystroke, through
            // SetupDiveDetailsInputField.
            SetupDiveDetailsInputField(NotesInputField, OnNotesInputFieldValueChanged);
            SetupDiveDetailsInputField(DiveNumberInputField, OnDiveNumberInputFieldValueChanged);
            SetupDiveDetailsInputField(SiteInputField, OnSiteInputFieldValueChanged);
            SetupDiveDetailsInputField(BuddyInputField, OnBuddyInputFieldValueChanged);
            SetupDiveDetailsInputField(Visibility_InputField, OnVisibilityInputFieldValueChanged);
            SetupDiveDetailsInputField(AirTemp_InputField, OnAirTemperatureInputFieldValueChanged);
            // These lambdas read CurrentDiveLog.DiveLogDetails only when the edit ends, so each
            // one writes to the pressure node of whichever dive is current at that moment.
            SetupDiveDetailsInputField(Tank1PressureStart_InputField, (() => OnTankValueChanged(Tank1PressureStart_InputField, CurrentDiveLog.DiveLogDetails.Tank1PressureStart)));
            SetupDiveDetailsInputField(Tank1PressureEnd_InputField, (() => OnTankValueChanged(Tank1PressureEnd_InputField, CurrentDiveLog.DiveLogDetails.Tank1PressureEnd)));
            SetupDiveDetailsInputField(Tank2PressureStart_InputField, (() => OnTankValueChanged(Tank2PressureStart_InputField, CurrentDiveLog.DiveLogDetails.Tank2PressureStart)));
            SetupDiveDetailsInputField(Tank2PressureEnd_InputField, (() => OnTankValueChanged(Tank2PressureEnd_InputField, CurrentDiveLog.DiveLogDetails.Tank2PressureEnd)));
            SetupDiveDetailsInputField(GasNotes_InputField, (OnGasNotesInputFieldValueChanged));
            SetupDiveDetailsInputField(Weight_InputField, (OnWeightInputFieldValueChanged));
            SetupDiveDetailsInputField(GearNotes_InputField, (OnGearNotesInputFieldValueChanged));
            SetupDiveDetailsInputField(IssueNotes_InputField, (OnIssueNotesInputFieldValueChanged));
            SetupDiveDetailsInputField(EnvironmentNotesInputField, (OnEnvironmentNotesInputFieldValueChanged));
            SetupDiveDetailsInputField(TankSize_InputField, (OnTankSizeInputFieldValueChanged));

            // Like the tank lambdas, each delegate looks up the details node at the moment the
            // dropdown value changes, not when the listener is added.
            WeatherDropdown.onValueChanged.AddListener(delegate { OnChangedDropdown(WeatherDropdown, CurrentDiveLog.DiveLogDetails.Weather); });
            ConditionsDropdown.onValueChanged.AddListener(delegate { OnChangedDropdown(ConditionsDropdown, CurrentDiveLog.DiveLogDetails.Conditions); });
            EnvironmentDropdown.onValueChanged.AddListener(delegate { OnChangedDropdown(EnvironmentDropdown, CurrentDiveLog.DiveLogDetails.Environment); });
            PlatformDropdown.onValueChanged.AddListener(delegate { OnChangedDropdown(PlatformDropdown, CurrentDiveLog.DiveLogDetails.Platform); });
            DressDropdown.onValueChanged.AddListener(delegate { OnChangedDropdown(DressDropdown, CurrentDiveLog.DiveLogDetails.Dress); });
            ThermalComfortDropdown.onValueChanged.AddListener(delegate { OnChangedDropdown(ThermalComfortDropdown, CurrentDiveLog.DiveLogDetails.ThermalComfort); });
            WorkloadDropdown.onValueChanged.AddListener(delegate { OnChangedDropdown(WorkloadDropdown, CurrentDiveLog.DiveLogDetails.Workload); });
            ProblemsDropdown.onValueChanged.AddListener(delegate { OnChangedDropdown(ProblemsDropdown, CurrentDiveLog.DiveLogDetails.Problems); });
            EquipmentMalfunctionsDropdown.onValueChanged.AddListener(delegate { OnChangedDropdown(EquipmentMalfunctionsDropdown, CurrentDiveLog.DiveLogDetails.Malfunctions); });
            AnySymptomsDropdown.onValueChanged.AddListener(delegate { OnChangedDropdown(AnySymptomsDropdown, CurrentDiveLog.DiveLogDetails.Symptoms); });
            ExposureToAltitudeOptionsDropdown.onValueChanged.AddListener(delegate { OnChangedDropdown(ExposureToAltitudeOptionsDropdown, CurrentDiveLog.DiveLogDetails.ExposureToAltitude); });
            ApparatusDropdown.onValueChanged.AddListener(delegate { OnChangedDropdown(ApparatusDropdown, CurrentDiveLog.DiveLogDetails.Apparatus); });

            // The clicks only open pickers; the chosen values are saved in the picker callbacks.
            ChangeDiveTimeField.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(OnChangeDiveTimePicker);
            ChangeDiveDateButton.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(OnChangeDiveDate);

            // The window reads and writes through the adaptor it is given, whose Invalidated
            // events keep it in step.
            _localCache.Invalidated += LocalCacheOnInvalidated;

            // Settings is a static event source. A changed unit or format setting re-renders the
            // current dive through SettingsChanged.
            Settings.SettingsChanged += SettingsChanged;
            // Empties the fields and unsets CurrentDiveLog, then lowers the flag, so no handler
            // writes until a dive has been loaded.
            ClearData();
            _isFieldsInitialized = false;
            // Dropdown.AddOptions appends to the dropdown's existing options, so the option lists
            // are added once for each call of Initialize.
            InitDropdowns();
            PanelToggles();
        }

        /// <summary>
        /// Loads each dropdown with its option list from DiveDetailsDropdownValueFactory.
        /// SetCurrentDiveLog later passes the same lists to DetailsUiHelper.SetupDropdown to select
        /// a dive's stored value.
        /// </summary>
        private void InitDropdowns()
        {
            WeatherDropdown.AddOptions(DiveDetailsDropdownValueFactory.WeatherDropdownList);
            PlatformDropdown.AddOptions(DiveDetailsDropdownValueFactory.PlatformDropdownList);
            EnvironmentDropdown.AddOptions(DiveDetailsDropdownValueFactory.EnvironmentDropdownList);
            ConditionsDropdown.AddOptions(DiveDetailsDropdownValueFactory.ConditionsDropdownList);
            DressDropdown.AddOptions(DiveDetailsDropdownValueFactory.DressDropdownList);
            ApparatusDropdown.AddOptions(DiveDetailsDropdownValueFactory.ApparatusDropdownList);
            ThermalComfortDropdown.AddOptions(DiveDetailsDropdownValueFactory.ThermalComfortDropdownList);
            WorkloadDropdown.AddOptions(DiveDetailsDropdownValueFactory.WorkloadDropdownList);
            ProblemsDropdown.AddOptions(DiveDetailsDropdownValueFactory.ProblemsDropdownList);
            EquipmentMalfunctionsDropdown.AddOptions(DiveDetailsDropdownValueFactory.EquipmentMalfunctionsDropdownList);
            AnySymptomsDropdown.AddOptions(DiveDetailsDropdownValueFactory.AnySymptomsDropdownList);
            ExposureToAltitudeOptionsDropdown.AddOptions(DiveDetailsDropdownValueFactory.ExposureToAltitudeOptionsDropdownList);
        }

        /// <summary>
        /// Initializes each collapsible section toggle. PopulateDiveInfoText later sets their
        /// titles.
        /// </summary>
        private void PanelToggles()
        {
            GraphPanelToggle.Initialize();
            SummaryPanelToggle.Initialize();
            EnvironmentPanelToggle.Initialize();
            GasPanelToggle.Initialize();
            GearPanelToggle.Initialize();
            ProblemsPanelToggle.Initialize();
            ComputerPanelToggle.Initialize();
        }

        /// <summary>
        /// Saves a dropdown choice into its details node. Unlike the input-field handlers it
        /// doesn't check _isFieldsInitialized; the equality test below is what stops a write when
        /// SetCurrentDiveLog selects the option the record already holds.
        /// </summary>
        private void OnChangedDropdown(Dropdown dropdown, XMLNode recordNodeToUpdate)
        {
            if (dropdown == null)
            {
                Debug.LogError("OnChangedDropdown has a null reference to dropdown");
                return;
            }
            // Takes the visible text of the selected option; a null option text is stored as an
            // empty string.
            var value = dropdown.options[dropdown.value].text ?? "";

            if (value == recordNodeToUpdate.Value) return;
            recordNodeToUpdate.Value = value;
            // Stamps the changed node, then the details as a whole, before the full details object
            // is handed to the cache.
            recordNodeToUpdate.UpdateTimestamp();
            CurrentDiveLog.DiveLogDetails.UpdateMainTimestamp();

            _localCache.UpdateDiveLogDetails(CurrentDiveLog.DiveLogDetails);
        }

        /// <summary>
        /// Opens a date picker. The picked date replaces the date part of DiveDate and keeps its
        /// time of day.
        /// </summary>
        private void OnChangeDiveDate()
        {
            var pickerStartDate = CurrentDiveLog.DiveLogDetails.DiveDate;

            // An unset date, DateTime.MinValue, only changes where the picker opens, at 1 January
            // 2004. DiveDate itself is untouched until a date is picked.
            if (CurrentDiveLog.DiveLogDetails.DiveDate == DateTime.MinValue)
            {
                pickerStartDate = new DateTime(2004, 1, 1);
            }

            DialogManager.ShowDatePicker(pickerStartDate.Year, pickerStartDate.Month, pickerStartDate.Day,
                pickedDate =>

                {
                    // Adds the stored time of day to the picked date. Stored 3 May 2010 14:30 with
                    // 7 June 2011 picked at midnight gives 7 June 2011 14:30.
                    CurrentDiveLog.DiveLogDetails.DiveDate = pickedDate + CurrentDiveLog.DiveLogDetails.DiveDate.TimeOfDay;
                    CurrentDiveLog.DiveLogDetails.UpdateMainTimestamp();
                    _localCache.UpdateDiveLogDetails(CurrentDiveLog.DiveLogDetails);
                }
            );
        }

        /// <summary>
        /// Opens a time picker at the stored date and time. The callback keeps the stored calendar
        /// date and takes only the picked time of day.
        /// </summary>
        private void OnChangeDiveTimePicker()
        {
            DialogManager.ShowTimePicker(CurrentDiveLog.DiveLogDetails.DiveDate, pickedTime =>
            {
                // A stored 3 May 2010 09:00 with 14:30 picked gives 3 May 2010 14:30.
                CurrentDiveLog.DiveLogDetails.DiveDate = CurrentDiveLog.DiveLogDetails.DiveDate.Date + pickedTime.TimeOfDay;
                CurrentDiveLog.DiveLogDetails.UpdateMainTimestamp();

                _localCache.UpdateDiveLogDetails(CurrentDiveLog.DiveLogDetails);
            });
        }

        /// <summary>
        /// Inlines the updateRecordValues checks but reads the MaterialInputField's inputText
        /// instead of a UnityEngine.UI InputField. It also strips the "#" that SetCurrentDiveLog
        /// puts in front of the number for display.
        /// </summary>
        private void OnDiveNumberInputFieldValueChanged()
        {
            var input_field = DiveNumberInputField;
            var record_node_to_update = CurrentDiveLog.DiveLogDetails.DiveNumber;
            if (!_isFieldsInitialized)
                return;

            if (input_field == null)
            {
                LogManager.Trace("DiveDetailsWindowUI.cs - updateRecordValues(input_field, XMLNode) - has no input_field to set", LogManager.LOGLEVEL.WARNING);
                return;
            }

            if (record_node_to_update == null)
            {
                LogManager.Trace("record_node_to_update is null: " + input_field.name, LogManager.LOGLEVEL.ERROR);
                return;
            }

            // The dive number field is read through MaterialUI, unlike the plain text fields that
            // use updateRecordValues.
            var inputField = input_field.GetComponent<MaterialUI.MaterialInputField>();
            if (inputField == null)
            {
                LogManager.Trace("no InputField is attached to: " + input_field.name, LogManager.LOGLEVEL.WARNING);
                return;
            }

            //Check for changes
            if (record_node_to_update.Value == inputField.inputText.text)
                return;

            // TrimStart removes every leading '#', so "#12" and "##12" are both stored as "12".
            record_node_to_update.Value = inputField.inputText.text.TrimStart('#');
            record_node_to_update.UpdateTimestamp();
            CurrentDiveLog.DiveLogDetails.UpdateMainTimestamp();

            _localCache.UpdateDiveLogDetails(CurrentDiveLog.DiveLogDetails);
        }

        private void OnEnvironmentNotesInputFieldValueChanged()
        {
            updateRecordValues(EnvironmentNotesInputField, CurrentDiveLog.DiveLogDetails.EnvironmentNotes);
        }

        /// <summary>
        /// Re-renders the current dive so values reformat in the new units. The graph is not
        /// redrawn (redrawGraph false), and nothing happens when no dive is shown.
        /// </summary>
        private void SettingsChanged()
        {
            if (CurrentDiveLog != null)
            {
                SetCurrentDiveLog(CurrentDiveLog, _localCache.GetDisplayableDiveLogRecords(CurrentDiveLog.DiveID), false);
            }
        }

        /// <summary>
        /// Runs when the cache reports changed dive ids. Ids for other dives are ignored;
        /// InvalidateAll or the current dive's id reloads it.
        /// </summary>
        private void LocalCacheOnInvalidated(object sender, Persistence.LocalCache.InvalidateEvent<long> invalidateEvent)
        {
            // Do nothing if there's no dive log to update
            if (CurrentDiveLog == null) return;

            // Update our copy of the dive log if our dive log was changed
            if (invalidateEvent.InvalidateAll || invalidateEvent.Ids.Contains(CurrentDiveLog.DiveID))
            {
                // Fetches a fresh DiveLog from the cache and replaces CurrentDiveLog with it, so
                // later edits write to the cache's current copy.
                var diveLog = _localCache.GetDiveLog(CurrentDiveLog.DiveID);
                if (diveLog == null)
                {
                    // The dive is no longer in the cache, so the window drops it and empties its
                    // fields.
                    CurrentDiveLog = null;
                    ClearData();
                }
                else
                {
                    // Reloads the displayable records too, but leaves the graph as it is.
                    SetCurrentDiveLog(diveLog, _localCache.GetDisplayableDiveLogRecords(diveLog.DiveID), false);
                }
            }
        }

        /// <summary>
        /// Shared save path for the plain text fields. It reads UnityEngine.UI InputField text and
        /// stores it unchanged in the node. It then stamps the node and the details and saves the
        /// whole details object through the cache. It does nothing until a dive has been loaded or
        /// when the text already matches.
        /// </summary>
        private void updateRecordValues(GameObject input_field, XMLNode record_node_to_update)
        {
            LogManager.Trace("DiveDetailsWindowUI.updateRecordValues: (" + input_field.name + ", XMLNode) - has no input_field to set");
            // Blocks writes until SetCurrentDiveLog has set the flag at the end of loading a dive.
            if (!_isFieldsInitialized)
                return;

            if (input_field == null)
            {
                LogManager.Trace("DiveDetailsWindowUI.cs - updateRecordValues(input_field, XMLNode) - has no input_field to set", LogManager.LOGLEVEL.WARNING);
                return;
            }

            if (record_node_to_update == null)
            {
                LogManager.Trace("record_node_to_update is null: " + input_field.name, LogManager.LOGLEVEL.ERROR);
                return;
            }

            var inputField = input_field.GetComponent<InputField>();
            if (inputField == null)
            {
                LogManager.Trace("no InputField is attached to: " + input_field.name, LogManager.LOGLEVEL.WARNING);
                return;
            }

            // Check for changes
            if (record_node_to_update.Value == inputField.text)
                return;

            // Stored as typed; an empty field stores an empty string.
            record_node_to_update.Value = inputField.text;
            record_node_to_update.UpdateTimestamp();
            CurrentDiveLog.DiveLogDetails.UpdateMainTimestamp();

            _localCache.UpdateDiveLogDetails(CurrentDiveLog.DiveLogDetails);
        }

        /// <summary>
        /// Empties a field through MaterialInputField.ClearText. A missing object or component is
        /// logged and skipped.
        /// </summary>
        private void clearText(GameObject textObj)
        {
            // Unity's bool conversion treats a destroyed object as missing as well as a null one.
            if (!textObj)
            {
                LogManager.Trace("MaterialUI Object does not exist", LogManager.LOGLEVEL.ERROR);
                return;
            }

            var inputField = textObj.GetComponent<MaterialInputField>();
            if (inputField == null)
            {
                LogManager.Trace("MaterialUI Object " + textObj.name + " does not have a <MaterialInputField> Component", LogManager.LOGLEVEL.ERROR);
                return;
            }

            inputField.ClearText();
        }

        /// <summary>
        /// Writes text into a field's UnityEngine.UI InputField. It does not go through the
        /// MaterialInputField used by clearText.
        /// </summary>
        private void setText(GameObject textObj, string n_text)
        {
            if (!textObj)
            {
                LogManager.Trace("MaterialUI Object does not exist", LogManager.LOGLEVEL.ERROR);
                return;
            }

            var inputField = textObj.GetComponent<InputField>();
            if (!inputField)
            {
                LogManager.Trace("MaterialUI Object " + textObj.name + " does not have a <InputField> Component", LogManager.LOGLEVEL.ERROR);
                return;
            }

            // Null is shown as an empty field rather than passed to InputField.text.
            if (n_text == null)
                n_text = string.Empty;

            inputField.text = n_text;
        }

        /// <summary>
        /// Sets a plain Text label. A missing label is logged and skipped.
        /// </summary>
        private void setText(Text textObj, string n_text)
        {
            if (!textObj)
            {
                LogManager.Trace("Text object does not exist", LogManager.LOGLEVEL.ERROR);
                return;
            }

            textObj.text = n_text;
        }

        /// <summary>
        /// Shows a details node's value in a field. A null node is logged and leaves the field's
        /// current text in place, so only a prior clearText or ClearData empties it.
        /// </summary>
        private void setText(GameObject materialUI_InputField, XMLNode xmlnode)
        {
            if (xmlnode == null)
            {
                LogManager.Trace("DiveDetailsWindowUI.cs - setText(GameObject, XMLNode) has an invalid XMLnode, or it is empty", LogManager.LOGLEVEL.WARNING);
                return;
            }

            setText(materialUI_InputField, xmlnode.Value == null ? String.Empty : xmlnode.Value);
        }

        /// <summary>
        /// Attaches an action to a field's onEndEdit. The edited string is ignored because each
        /// handler reads the field itself. A field without an InputField component gets no
        /// listener, and the error is logged.
        /// </summary>
        private void SetupDiveDetailsInputField(GameObject inputField, Action action)
        {
            var inputFieldComponent = inputField.GetComponent<InputField>();
            if (inputFieldComponent != null)
            {
                inputFieldComponent.onEndEdit.AddListener(a =>
                {
                    action.InvokeIfNotNull();
                });
            }
            else
            {
                var errorMessage = "SetupDiveDetailsInputField() inputField not set";
                if (inputField != null)
                {
                    errorMessage = inputField.name + " does not have an InputField component to add event";
                }
                Debug.LogError(errorMessage);
            }
        }

        /// <summary>
        /// Unsets the current dive and empties the MaterialUI input fields. Dropdowns, summary Text
        /// labels, button texts and the graph keep what they showed.
        /// </summary>
        public void ClearData()
        {
            CurrentDiveLog = null;
            clearText(NotesInputField);
            clearText(LocationInputField);
            clearText(DiveNumberInputField);
            clearText(SiteInputField);
            clearText(BuddyInputField);
            clearText(Visibility_InputField);
            clearText(AirTemp_InputField);
            clearText(Tank1PressureStart_InputField);
            clearText(Tank1PressureEnd_InputField);
            clearText(Tank2PressureStart_InputField);
            clearText(Tank2PressureEnd_InputField);
            clearText(Tank1AverageSac_InputField);
            clearText(Tank2AverageSac_InputField);
            clearText(GasNotes_InputField);
            clearText(GearNotes_InputField);
            clearText(IssueNotes_InputField);
            clearText(TankSize_InputField);
            clearText(EnvironmentNotesInputField);
        }

        /// <summary>
        /// Empties the fields first so no text from the previous dive remains, then loads the new
        /// one with its displayable records. diveLog must not be null, since its DiveID is read
        /// here.
        /// </summary>
        public void ClearDataAndSetDiveLog(DiveLog diveLog, bool refreshTable = true)
        {
            ClearData();
            SetCurrentDiveLog(diveLog, _localCache.GetDisplayableDiveLogRecords(diveLog.DiveID), refreshTable);
        }

        /// <summary>
        /// Builds the read-only text for the Summary, Environment, Gas and Computer panels and sets
        /// their titles. Where the details have no manual pressures and the log is air-integrated,
        /// it also fills the tank fields with computer values. It returns without change when there
        /// is no current dive or header.
        /// </summary>
        public void PopulateDiveInfoText(List<DiveLogRecord> diveLogRecords)
        {
            if (CurrentDiveLog?.DiveLogHeader == null)
            {
                Debug.LogWarning("DiveDetailsWindowsUI: No current dive log, so I can't PopulateDiveInfoText()");
                return;
            }

            DiveInfoLabelsText.text = "";
            DiveInfoValuesText.text = "";

            //Title
            DiveInfoTitleHeader.text = DIVE_NUMBER_STRING + CurrentDiveLog.GetDiveNumber();

            //Summary
            DiveInfoLabelsText.text = UIStandards.ApplyTitleColour("Maximum Depth: " + Environment.NewLine +
                                                   "Average Depth: " + Environment.NewLine +
                                                   "Dive Length: ");

            // Runs on the given records before any depth or temperature statistic of
            // CurrentDiveLog is read below.
            CurrentDiveLog.CalculateTemperatureAndDepthStats(diveLogRecords);

            // Converts from the log's own depth unit system to the user's length unit with one
            // decimal, e.g. 30.456 becomes "30.5". The uncoloured number is reused for the Summary
            // panel title.
            var depth = UnitConverter.ConvertDepth(CurrentDiveLog.DiveLogFooter.MaxDiveDepth, CurrentDiveLog.DiveLogHeader.DepthUnitSystem, (int)Settings.LengthUnit).ToString("F1");
            var maximumDepth = depth + UIStandards.ApplyUnitsColour(UnitFormatter.GetUnitString((int)Settings.LengthUnit));
            maximumDepth = UIStandards.ApplyValueColour(maximumDepth);

            // The "#.0" format drops a leading zero, so 12.34 shows as "12.3" and 0.4 as ".4".
            var averageDepth = UnitConverter.ConvertDepth(CurrentDiveLog.AverageDepth, CurrentDiveLog.DiveLogHeader.DepthUnitSystem, (int)Settings.LengthUnit).ToString("#.0") + UIStandards.ApplyUnitsColour(UnitFormatter.GetUnitString((int)Settings.LengthUnit));
            averageDepth = UIStandards.ApplyValueColour(averageDepth);

            // Whole hours from TotalHours, then zero-padded minutes. 4500 seconds gives "1h
            // 15min"; seconds are dropped.
            var diveDuration = TimeSpan.FromSeconds(CurrentDiveLog.DiveLogFooter.DiveTimeInSeconds);
            var hourMinute = ((int)diveDuration.TotalHours).ToString("#") + UIStandards.ApplyUnitsColour("h") + " " + diveDuration.Minutes.ToString("00") + UIStandards.ApplyUnitsColour("min");

            // Under an hour only minutes are shown, so 1530 seconds gives "25min". Hours is the
            // 0–23 component, not TotalHours.
            if (diveDuration.Hours == 0)
            {
                hourMinute = diveDuration.Minutes.ToString("#") + UIStandards.ApplyUnitsColour("min");
            }

            var diveInfoString = maximumDepth + Environment.NewLine +
                                 averageDepth + Environment.NewLine +
                                 hourMinute;

            setText(DiveInfoValuesText, diveInfoString);

            // The panel title takes the plain depth and unit string without the colour markup used
            // in the panel body.
            SummaryPanelToggle.SetTitles("Summary", depth + UnitFormatter.GetUnitString((int)Settings.LengthUnit));

            //Environment
            string[] environmenLabeltsString = { "Min Temperature: ", "Max Temperature: ", "Average Temperature: " };
            // The three labels become three lines that line up with the three temperature values
            // built below.
            var combinedEnvLabels = string.Join("\n", environmenLabeltsString);
            setText(EnvInfoLabelsText, UIStandards.ApplyTitleColour(combinedEnvLabels));

            var tempUnitString = UIStandards.ApplyUnitsColour(Settings.FriendlyTemperatureUnit);
            // The log's stored temperature unit is derived from its depth unit system; each value
            // is converted from that unit to Settings.TemperatureUnit.
            var tempUnits = Settings.ToTemperatureUnits((Settings.LengthUnits)CurrentDiveLog.DiveLogHeader.DepthUnitSystem);
            string[] environmenValuesString = { UnitConverter.PreciseRound( UnitConverter.ConvertTemperature(CurrentDiveLog.MinimumTemperature, tempUnits, Settings.TemperatureUnit), 1) + tempUnitString,
                                                UnitConverter.PreciseRound( UnitConverter.ConvertTemperature(CurrentDiveLog.MaximumTemperature, tempUnits, Settings.TemperatureUnit), 1) + tempUnitString,
                                                UnitConverter.PreciseRound( UnitConverter.ConvertTemperature(CurrentDiveLog.AverageTemperature,tempUnits, Settings.TemperatureUnit), 1) + tempUnitString };
            var combinedEnvValues = string.Join("\n", environmenValuesString);
            combinedEnvValues = UIStandards.ApplyValueColour(combinedEnvValues);
            setText(EnvInfoValuesText, combinedEnvValues);

            // Visibility and air temperature are shown only when their nodes exist;
            // SetCurrentDiveLog sets them again from the details.
            if (CurrentDiveLog.DiveLogDetails.Visibility != null)
            {
                setText(Visibility_InputField, CurrentDiveLog.DiveLogDetails.Visibility.Value);
            }

            if (CurrentDiveLog.DiveLogDetails.AirTemperature != null)
            {
                setText(AirTemp_InputField, CurrentDiveLog.DiveLogDetails.AirTemperature.Value);
            }

            // Uses the average temperature, as in the panel body, with the plain unit string for
            // the title.
            var summaryTemperaturePanelTitle = UnitConverter.PreciseRound(UnitConverter.ConvertTemperature(CurrentDiveLog.AverageTemperature, tempUnits, Settings.TemperatureUnit), 1) + Settings.FriendlyTemperatureUnit;
            EnvironmentPanelToggle.SetTitles("Environment", summaryTemperaturePanelTitle ?? "");

            var OCString = "";
            var CCString = "";
            string[] OCGases;
            string[] CCGases;
            // Each entry already ends in a newline, so concatenating them yields one mix per line.
            OCGases = get_OC_Gasses(CurrentDiveLog.DiveLogHeader);
            CCGases = get_CC_Gasses(CurrentDiveLog.DiveLogHeader);

            // Runs over the five slots get_OC_Gasses and get_CC_Gasses can return. Shorter arrays
            // just add fewer lines, e.g. two OC mixes give "32/00" and "18/45" on two lines.
            for (var i = 0; i < 5; i++)
            {
                if (i < OCGases.Length)
                {
                    OCString += OCGases[i];
                }

                if (i < CCGases.Length)
                {
                    CCString += CCGases[i];
                }
            }

            setText(OCGasInfoLabelsText, UIStandards.ApplyTitleColour("Programmed OC Gases: "));
            setText(OCGasInfoValuesText, UIStandards.ApplyValueColour(OCString));
            setText(CCGasInfoLabelsText, UIStandards.ApplyTitleColour("Programmed CC Gases: "));
            setText(CCGasInfoValuesText, UIStandards.ApplyValueColour(CCString));

            // Tank 1 in the details pairs with computer tank T0, and tank 2 with T1. Values are in
            // psi, and -1 or less means the computer has none.
            var computerSuppliedT0StartPressure = CurrentDiveLog.GetT0StartPressurePsi(_localCache.GetDisplayableDiveLogRecords(CurrentDiveLog.DiveID));
            // A value over -1 is converted to the user's tank unit for display; otherwise the
            // field shows "N/A".
            var computerSuppliedT0StartPressureString = computerSuppliedT0StartPressure > -1 ? UnitConverter.ConvertTankUnits(computerSuppliedT0StartPressure).ToString() : "N/A";

            var computerSuppliedT1StartPressure = CurrentDiveLog.GetT1StartPressurePsi(_localCache.GetDisplayableDiveLogRecords(CurrentDiveLog.DiveID));
            var computerSuppliedT1StartPressureString = computerSuppliedT1StartPressure > -1 ? UnitConverter.ConvertTankUnits(computerSuppliedT1StartPressure).ToString() : "N/A";

            var computerSuppliedT0EndPressure = CurrentDiveLog.GetT0EndPressurePsi(_localCache.GetDisplayableDiveLogRecords(CurrentDiveLog.DiveID));
            var computerSuppliedT0EndPressureString = computerSuppliedT0EndPressure > -1 ? UnitConverter.ConvertTankUnits(computerSuppliedT0EndPressure).ToString() : "N/A";

            var computerSuppliedT1EndPressure = CurrentDiveLog.GetT1EndPressurePsi(_localCache.GetDisplayableDiveLogRecords(CurrentDiveLog.DiveID));
            var computerSuppliedT1EndPressureString = computerSuppliedT1EndPressure > -1 ? UnitConverter.ConvertTankUnits(computerSuppliedT1EndPressure).ToString() : "N/A";

            // Computer values fill a tank field only when the user saved no value for it and the
            // log is air-integrated. A stored value is shown instead by SetCurrentDiveLog.
            if (string.IsNullOrEmpty(CurrentDiveLog.DiveLogDetails.Tank1PressureStart.Value) && CurrentDiveLog.IsAIEnabled())
            {
                setText(Tank1PressureStart_InputField, computerSuppliedT0StartPressureString);
            }

            if (string.IsNullOrEmpty(CurrentDiveLog.DiveLogDetails.Tank2PressureStart.Value) && CurrentDiveLog.IsAIEnabled())
            {
                setText(Tank2PressureStart_InputField, computerSuppliedT1StartPressureString);
            }

            if (string.IsNullOrEmpty(CurrentDiveLog.DiveLogDetails.Tank1PressureEnd.Value) && CurrentDiveLog.IsAIEnabled())
            {
                setText(Tank1PressureEnd_InputField, computerSuppliedT0EndPressureString);
            }

            if (string.IsNullOrEmpty(CurrentDiveLog.DiveLogDetails.Tank2PressureEnd.Value) && CurrentDiveLog.IsAIEnabled())
            {
                setText(Tank2PressureEnd_InputField, computerSuppliedT1EndPressureString);
            }

            // SAC needs the tank fields' pressures, so it is computed after they are set.
            updateSac(CurrentDiveLog, diveLogRecords);

            // Labels the tank and SAC fields with the current tank unit, so a settings change
            // relabels them on re-render.
            updateTankUnits();

            //No summary title for Gas Panel.
            GasPanelToggle.SetTitles("Gas", "");

            //No summary title for Gear Panel.
            GearPanelToggle.SetTitles("Gear", "");

            //No summary title for Problems Panel.
            ProblemsPanelToggle.SetTitles("Problems", "");


            // Free-dive logs get the shorter computer block without deco model, conservatism, CNS
            // and last stop; every other mode gets the deco block.
            if (CurrentDiveLog.DiveLogHeader.DisplayMode == (int)DiveMode.FreeDive)
            {
                SetComputerInfoFreeDive(CurrentDiveLog);
            }
            else
            {
                SetComputerInfoDeco(CurrentDiveLog);
            }

            //No summary title for Computer Panel.
            ComputerPanelToggle.SetTitles("Computer Information", "");
        }

        /// <summary>
        /// Writes the shared computer block, then six free-dive labels and values. The labels array
        /// and the values array must stay the same length and order.
        /// </summary>
        private void SetComputerInfoFreeDive(DiveLog diveLog)
        {

            SetCommonComputerInfo(diveLog);

            string[] compInfo2Labels = { "Mode: ",
                                             "Sample Rate: ",
                                             "Salinity Setting: ",
                                             "Surface Interval: ",
                                             "Surface Pressure: ",
                                             "Average Depth: "};
            var combinedCompInfo2 = string.Join("\n", compInfo2Labels);
            CompInfoGroup2LabelsDesktopText.text = UIStandards.ApplyTitleColour(combinedCompInfo2);

            // Same depth conversion and "#.0" format as the summary's average depth.
            var averageDepth = UnitConverter.ConvertDepth(diveLog.AverageDepth, diveLog.DiveLogHeader.DepthUnitSystem, (int)Settings.LengthUnit).ToString("#.0") + UIStandards.ApplyUnitsColour(UnitFormatter.GetUnitString((int)Settings.LengthUnit));

            // SampleRateMs is shown in seconds. SurfaceTime is treated as minutes and turned into
            // seconds for the friendly time formatter. Surface pressure is shown with an mBar
            // unit.
            string[] compInfo2Values = { UIStandards.ApplyValueColour(diveLog.GetDiveModeText(_localCache.GetDisplayableDiveLogRecords(diveLog.DiveID))),
                                           UIStandards.ApplyValueColour(UnitConverter.MsToSeconds(diveLog.DiveLogHeader.SampleRateMs).ToString()) + UIStandards.ApplyUnitsColour("s"),
                                           UIStandards.ApplyValueColour(diveLog.DiveLogHeader.GetSalinityString()),
                                           UIStandards.ApplyValueColour(UnitFormatter.FriendlyTimeFromSecondsWithUIStandards(TimeSpan.FromMinutes(diveLog.DiveLogHeader.SurfaceTime).TotalSeconds)),
                                           UIStandards.ApplyValueColour(diveLog.DiveLogHeader.SurfacePressure.ToString()) + UIStandards.ApplyUnitsColour("mBar"),
                                           UIStandards.ApplyValueColour(averageDepth)};
            var combinedCompInfo2Values = string.Join("\n", compInfo2Values);
            setText(CompInfoGroup2ValuesText, combinedCompInfo2Values);
        }

        /// <summary>
        /// Writes the shared computer block, then eleven deco labels and values whose order must
        /// match one to one.
        /// </summary>
        private void SetComputerInfoDeco(DiveLog diveLog)
        {
            SetCommonComputerInfo(diveLog);
            string[] compInfo2Labels = { "Mode: ",
                                             "Sample Rate: ",
                                             "Salinity Setting: ",
                                             "Surface Interval: ",
                                             "Surface Pressure: ",
                                             "Deco Model: ",
                                             "Conservatism: ",
                                             "CNS Start: ",
                                             "CNS End: ",
                                             "Average Depth: ",
                                             "Last stop depth: " };
            var combinedCompInfo2 = string.Join("\n", compInfo2Labels);
            CompInfoGroup2LabelsDesktopText.text = UIStandards.ApplyTitleColour(combinedCompInfo2);
            // SurfaceTime counts minutes; 95 becomes 5700 seconds and shows as "01h 35min". Hours
            // past 99 show in full.
            var surfaceInterval = TimeSpan.FromSeconds(diveLog.DiveLogHeader.SurfaceTime * 60);
            var surfaceTimeString = ((int)surfaceInterval.TotalHours).ToString("00") + UIStandards.ApplyUnitsColour("h") + " " + surfaceInterval.Minutes.ToString("00") + UIStandards.ApplyUnitsColour("min");

            var averageDepth = UnitConverter.ConvertDepth(diveLog.AverageDepth, diveLog.DiveLogHeader.DepthUnitSystem, (int)Settings.LengthUnit).ToString("#.0") + UIStandards.ApplyUnitsColour(Utility.UnitFormatter.GetUnitString((int)Settings.LengthUnit));

            // A last stop depth of 0 is shown as "N/A" instead of a converted depth.
            var lastStopDepth = UnitConverter.ConvertDepth(diveLog.DiveLogHeader.LastStopDepth, diveLog.DiveLogHeader.DepthUnitSystem, (int)Settings.LengthUnit).ToString("#.0") + UIStandards.ApplyUnitsColour(Utility.UnitFormatter.GetUnitString((int)Settings.LengthUnit));
            if (diveLog.DiveLogHeader.LastStopDepth == 0)
            {
                lastStopDepth = "N/A";
            }

            // CNS Start comes from the header and CNS End from the footer; both are shown as
            // percentages.
            string[] compInfo2Values = { UIStandards.ApplyValueColour(diveLog.GetDiveModeText(_localCache.GetDisplayableDiveLogRecords(diveLog.DiveID))),
                                           UIStandards.ApplyValueColour(UnitConverter.MsToSeconds(diveLog.DiveLogHeader.SampleRateMs).ToString()) + UIStandards.ApplyUnitsColour("s"),
                                           UIStandards.ApplyValueColour(diveLog.DiveLogHeader.GetSalinityString()),
                                           UIStandards.ApplyValueColour(surfaceTimeString),
                                           UIStandards.ApplyValueColour(diveLog.DiveLogHeader.SurfacePressure.ToString()) + UIStandards.ApplyUnitsColour("mBar"),
                                           UIStandards.ApplyValueColour(diveLog.DiveLogHeader.DecoModel.DecoModelString()),
                                           UIStandards.ApplyValueColour(diveLog.GetConservatismString()),
                                           UIStandards.ApplyValueColour(diveLog.DiveLogHeader.CnsPercent.ToString()) + UIStandards.ApplyUnitsColour("%"),
                                           UIStandards.ApplyValueColour(diveLog.DiveLogFooter.CnsPercent.ToString()) + UIStandards.ApplyUnitsColour("%"),
                                           UIStandards.ApplyValueColour(averageDepth),
                                           UIStandards.ApplyValueColour(lastStopDepth)};
            var combinedCompInfo2Values = string.Join("\n", compInfo2Values);
            setText(CompInfoGroup2ValuesText, combinedCompInfo2Values);


        }

        /// <summary>
        /// Writes the computer facts shared by both modes: model, serial, versions, battery,
        /// timezone and daylight saving.
        /// </summary>
        private void SetCommonComputerInfo(DiveLog diveLog)
        {
            string[] compInfoLabels = { "Model:",
                                            "Serial Number:",
                                            "Firmware Version:",
                                            "Log Version:",
                                            "Battery Type:",
                                            "Battery V(Start):",
                                            "Battery V(End):",
                                            "Timezone Offset:",
                                            "Daylight Savings:"};
            // The labels are joined with a space before each newline and the values with a bare
            // newline; both produce one row per line.
            var combinedLabels = string.Join(" \n", compInfoLabels);
            CompInfoGroup1LabelsDesktopText.text = UIStandards.ApplyTitleColour(combinedLabels);

            // Firmware is shown in hex, so 26 becomes "v1A". The timezone offset in minutes is
            // divided by 60 as a float, so 330 shows "5.5h" and -300 shows "-5h". Battery voltages
            // show two decimals.
            string[] compInfoValues = { UIStandards.ApplyValueColour(diveLog.FinalLog.FriendlyProductName()),
                                          UIStandards.ApplyValueColour(diveLog.DiveLogDetails.SerialNumber),
                                          UIStandards.ApplyValueColour("v" + diveLog.DiveLogHeader.FirmwareVersion.ToString("X")),
                                          UIStandards.ApplyValueColour("v" + diveLog.GetLogVersion()),
                                          UIStandards.ApplyValueColour(diveLog.DiveLogHeader.GetBatteryType()),
                                          UIStandards.ApplyValueColour(string.Format("{0:0.00}", diveLog.DiveLogHeader.InternalBatteryVoltage) + UIStandards.ApplyUnitsColour("v")),
                                          UIStandards.ApplyValueColour(string.Format("{0:0.00}", diveLog.DiveLogFooter.InternalBatteryVoltage) + UIStandards.ApplyUnitsColour("v")),
                                          UIStandards.ApplyValueColour("" + diveLog.DiveLogHeader.TimeZoneOffsetInMinutes / 60f + UIStandards.ApplyUnitsColour("h")),
                                          UIStandards.ApplyValueColour(diveLog.DiveLogHeader.DayLightSavings ? "On" : "Off")};

            var combinedValues = string.Join("\n", compInfoValues);
            setText(CompInfoGroup1ValuesText, combinedValues);
        }

        /// <summary>
        /// Computes both tanks' average SAC from the same computer values and saved details that
        /// PopulateDiveInfoText uses, then writes them to the output-only SAC fields.
        /// </summary>
        private void updateSac(DiveLog diveLog, List<DiveLogRecord> diveLogRecords)
        {
            var computerSuppliedT0StartPressure = diveLog.GetT0StartPressurePsi(diveLogRecords);
            var computerSuppliedT1StartPressure = diveLog.GetT1StartPressurePsi(diveLogRecords);
            var computerSuppliedT0EndPressure = diveLog.GetT0EndPressurePsi(diveLogRecords);
            var computerSuppliedT1EndPressure = diveLog.GetT1EndPressurePsi(diveLogRecords);

            var avgT0SACRate = GetSacRateString(computerSuppliedT0StartPressure, computerSuppliedT0EndPressure, diveLog.DiveLogDetails.Tank1PressureStart.Value, diveLog.DiveLogDetails.Tank1PressureEnd.Value, diveLog);
            var avgT1SACRate = GetSacRateString(computerSuppliedT1StartPressure, computerSuppliedT1EndPressure, diveLog.DiveLogDetails.Tank2PressureStart.Value, diveLog.DiveLogDetails.Tank2PressureEnd.Value, diveLog);

            setText(Tank1AverageSac_InputField, avgT0SACRate);
            setText(Tank2AverageSac_InputField, avgT1SACRate);
        }

        /// <summary>
        /// Prefers the user's saved pressure for each end, and uses the computer's pressure when
        /// the saved string is empty or doesn't parse. Both are psi, since OnTankValueChanged
        /// stores input converted to psi.
        /// </summary>
        private string GetSacRateString(int computerStartPressure, int computerEndPressure, string detailsStartPressureString, string detailsEndPressureString, DiveLog diveLog)
        {

            // An empty or non-numeric saved value falls back to the computer value, so a saved
            // start of "3000" with no saved end uses the computer's end pressure.
            if (!float.TryParse(detailsStartPressureString, out var start))
            {
                start = computerStartPressure;
            }

            if (!float.TryParse(detailsEndPressureString, out var end))
            {
                end = computerEndPressure;
            }

            // Both pressures must be over -1 and the start above the end. Start 3000 and end 800
            // give a rate; start 3000 and end 3200, or a missing computer value, give "N/A".
            if (start > -1 && end > -1 && start > end)
            {
                // Both pressures are converted to the user's tank unit before
                // GasUtil.CalculateSAC. "F" formats the rate with the culture's default number of
                // decimals.
                return GasUtil.CalculateSAC(UnitConverter.ConvertTankUnits(start), UnitConverter.ConvertTankUnits(end), diveLog).ToString("F");
            }

            return "N/A";
        }

        /// <summary>
        /// Each pressure field's unit child shows Settings.TankUnit, and the SAC fields show the
        /// same unit per minute.
        /// </summary>
        private void updateTankUnits()
        {
            updateUnits(Tank1PressureStart_InputField);
            updateUnits(Tank1PressureEnd_InputField);
            updateUnits(Tank2PressureStart_InputField);
            updateUnits(Tank2PressureEnd_InputField);

            Tank1AverageSac_InputField.GetChildByName<Text>(UNIVERSAL_MATERIALUI_UNITS_TEXT_FIELD_NAME).text = Settings.TankUnit + "/min";
            Tank2AverageSac_InputField.GetChildByName<Text>(UNIVERSAL_MATERIALUI_UNITS_TEXT_FIELD_NAME).text = Settings.TankUnit + "/min";
        }

        /// <summary>
        /// The target must have a child Text named by UNIVERSAL_MATERIALUI_UNITS_TEXT_FIELD_NAME.
        /// </summary>
        private void updateUnits(GameObject target)
        {
            target.GetChildByName<Text>(UNIVERSAL_MATERIALUI_UNITS_TEXT_FIELD_NAME).text = Settings.TankUnit.ToString();
        }

        /// <summary>
        /// Collects the header's programmed open-circuit mixes in slot order, skipping unset slots
        /// so no gaps appear. Each entry is "O2/He" with a trailing newline.
        /// </summary>
        string[] get_OC_Gasses(DiveLogHeader record)
        {
            var ocGases = new List<string>();

            if (record.Has_OC_Gas_1())
            {
                // "00" pads each percentage to two digits, so 21% O2 with 0% He gives "21/00" and
                // 5% gives "05".
                ocGases.Add(record.OcGas0O2Percent.ToString("00") + "/" + record.OcGas0HePercent.ToString("00") + Environment.NewLine);
            }

            if (record.Has_OC_Gas_2())
            {
                ocGases.Add(record.OcGas1O2Percent.ToString("00") + "/" + record.OcGas1HePercent.ToString("00") + Environment.NewLine);
            }

            if (record.Has_OC_Gas_3())
            {
                ocGases.Add(record.OcGas2O2Percent.ToString("00") + "/" + record.OcGas2HePercent.ToString("00") + Environment.NewLine);
            }

            if (record.Has_OC_Gas_4())
            {
                ocGases.Add(record.OcGas3O2Percent.ToString("00") + "/" + record.OcGas3HePercent.ToString("00") + Environment.NewLine);
            }

            if (record.Has_OC_Gas_5())
            {
                ocGases.Add(record.OcGas4O2Percent.ToString("00") + "/" + record.OcGas4HePercent.ToString("00") + Environment.NewLine);
            }

            return ocGases.ToArray();
        }

        /// <summary>
        /// Same as get_OC_Gasses but for the five closed-circuit slots and their own O2 and He
        /// fields.
        /// </summary>
        string[] get_CC_Gasses(DiveLogHeader record)
        {
            var ccGases = new List<string>();

            if (record.Has_CC_Gas_1())
            {
                ccGases.Add(record.CcGas0O2Percent.ToString("00") + "/" + record.CcGas0HePercent.ToString("00") + Environment.NewLine);
            }

            if (record.Has_CC_Gas_2())
            {
                ccGases.Add(record.CcGas1O2Percent.ToString("00") + "/" + record.CcGas1HePercent.ToString("00") + Environment.NewLine);
            }

            if (record.Has_CC_Gas_3())
            {
                ccGases.Add(record.CcGas2O2Percent.ToString("00") + "/" + record.CcGas2HePercent.ToString("00") + Environment.NewLine);
            }

            if (record.Has_CC_Gas_4())
            {
                ccGases.Add(record.CcGas3O2Percent.ToString("00") + "/" + record.CcGas3HePercent.ToString("00") + Environment.NewLine);
            }

            if (record.Has_CC_Gas_5())
            {
                ccGases.Add(record.CcGas4O2Percent.ToString("00") + "/" + record.CcGas4HePercent.ToString("00") + Environment.NewLine);
            }

            return ccGases.ToArray();
        }


        //Graph UI
        public void PopulateGraph()
        {
            // The graph uses the raw records, unlike the text panels, which use the displayable
            // ones. CurrentDiveLog must be set.
            _GraphManager.DisplayDiveGraph(CurrentDiveLog, _localCache.GetRawDiveLogRecords(CurrentDiveLog.DiveID), null, false);
        }

        /// <summary>
        /// The Display*Graph methods each forward to one GraphManager toggle and leave the dive log
        /// and the fields alone.
        /// </summary>
        public void DisplayPressureGraph()
        {
            _GraphManager.TogglePressureGraph();
        }

        public void DisplayGassesGraph()
        {
            _GraphManager.ToggleGassesGraph();
        }

        public void DisplayDepthGraph()
        {
            _GraphManager.ToggleDepthGraph();
        }

        public void DisplayTemperatureGraph()
        {
            _GraphManager.ToggleTempGraph();
        }

        public void DisplayDecoGraph()
        {
            _GraphManager.ToggleDecoGraph();
        }

        public void DisplayCNSGraph()
        {
            _GraphManager.ToggleCNSGraph();
        }

        public void DisplayAscentGraph()
        {
            _GraphManager.ToggleAscentGraph();
        }

        /// <summary>
        /// Logs each time the notes edit ends, then saves through updateRecordValues.
        /// </summary>
        public void OnNotesInputFieldValueChanged()
        {
            Debug.Log("RECORDS NOTES UPDATING");

            updateRecordValues(NotesInputField, CurrentDiveLog.DiveLogDetails.Notes);
        }

        public void OnSiteInputFieldValueChanged()
        {
            updateRecordValues(SiteInputField, CurrentDiveLog.DiveLogDetails.Site);
        }

        /// <summary>
        /// Any exception from the update, such as when no dive log is set, is logged as an error
        /// instead of propagating.
        /// </summary>
        public void OnBuddyInputFieldValueChanged()
        {
            try
            {
                updateRecordValues(BuddyInputField, CurrentDiveLog.DiveLogDetails.Buddy);
            }
            catch (Exception e)
            {
                LogManager.Trace($"DiveDetailsWindowUI.OnBuddyInputFieldValueChanged: Divelog was null, but ui is accessible\n{e}", LogManager.LOGLEVEL.ERROR);
            }
        }

        public void OnVisibilityInputFieldValueChanged()
        {
            updateRecordValues(Visibility_InputField, CurrentDiveLog.DiveLogDetails.Visibility);
        }

        public void OnAirTemperatureInputFieldValueChanged()
        {
            updateRecordValues(AirTemp_InputField, CurrentDiveLog.DiveLogDetails.AirTemperature);
        }

        /// <summary>
        /// Saves a tank pressure typed in Settings.TankUnit as psi. It runs the updateRecordValues
        /// checks but reads the MaterialInputField's inputText.
        /// </summary>
        public void OnTankValueChanged(GameObject tank_inputField, XMLNode targetNode)
        {
            var input_field = tank_inputField;
            var record_node_to_update = targetNode;

            if (!_isFieldsInitialized)
                return;

            if (input_field == null)
            {
                LogManager.Trace("DiveDetailsWindowUI.cs - updateRecordValues(input_field, XMLNode) - has no input_field to set", LogManager.LOGLEVEL.WARNING);
                return;
            }

            if (record_node_to_update == null)
            {
                LogManager.Trace("record_node_to_update is null: " + input_field.name, LogManager.LOGLEVEL.ERROR);
                return;
            }

            var input = input_field.GetComponent<MaterialUI.MaterialInputField>();
            if (input == null)
            {
                LogManager.Trace("no InputField is attached to: " + input_field.name, LogManager.LOGLEVEL.WARNING);
                return;
            }

            var inputText = input.inputText;

            //Check for changes
            if (record_node_to_update.Value == inputText.text)
                return;

            // A cleared field stores an empty string. GetSacRateString and PopulateDiveInfoText
            // then fall back to computer values for it.
            if (inputText.text == string.Empty)
            {
                record_node_to_update.Value = string.Empty;
            }

            float num = 0f;

            // A number is converted to psi before storage; SetCurrentDiveLog converts it back for
            // display. Text such as the "N/A" placeholder parses as neither, and the stored value
            // stays as it was.
            if (float.TryParse(inputText.text, out num))
            {
                record_node_to_update.Value = UnitConverter.ConvertTankUnitsToPSI(num).ToString();
            }

            record_node_to_update.UpdateTimestamp();
            CurrentDiveLog.DiveLogDetails.UpdateMainTimestamp();

            _localCache.UpdateDiveLogDetails(CurrentDiveLog.DiveLogDetails);
        }

        public void OnGasNotesInputFieldValueChanged()
        {
            updateRecordValues(GasNotes_InputField, CurrentDiveLog.DiveLogDetails.GasNotes);
        }

        public void OnIssueNotesInputFieldValueChanged()
        {
            updateRecordValues(IssueNotes_InputField, CurrentDiveLog.DiveLogDetails.IssueNotes);
        }

        public void OnTankSizeInputFieldValueChanged()
        {
            updateRecordValues(TankSize_InputField, CurrentDiveLog.DiveLogDetails.TankSize);
        }

        public void OnWeightInputFieldValueChanged()
        {
            updateRecordValues(Weight_InputField, CurrentDiveLog.DiveLogDetails.Weight);
        }

        public void OnGearNotesInputFieldValueChanged()
        {
            updateRecordValues(GearNotes_InputField, CurrentDiveLog.DiveLogDetails.GearNotes);
        }

        /// <summary>
        /// Makes a dive current and, if this object is active, renders it: the graph when
        /// redrawGraph is true, then the read-only panels, then every editable field and dropdown.
        /// </summary>
        public void SetCurrentDiveLog(DiveLog currentDiveLog, List<DiveLogRecord> diveLogRecords, bool redrawGraph = true)
        {
            // Stored before the active check, so handlers, settings changes and invalidations
            // still use this dive while the window is hidden.
            CurrentDiveLog = currentDiveLog;
            // When inactive, nothing is rendered and _isFieldsInitialized keeps its value; only a
            // later call while active fills the window.
            if (!gameObject.activeInHierarchy)
                return;

            if (redrawGraph)
            {
                PopulateGraph();
            }

            PopulateDiveInfoText(diveLogRecords);

            // Notes and location are emptied through MaterialUI before being set, so a null node
            // leaves them blank instead of holding the previous text.
            clearText(NotesInputField);
            setText(NotesInputField, CurrentDiveLog.DiveLogDetails.Notes);
            clearText(LocationInputField);
            setText(LocationInputField, CurrentDiveLog.DiveLogDetails.Location);
            setText(SiteInputField, CurrentDiveLog.DiveLogDetails.Site);
            setText(BuddyInputField, CurrentDiveLog.DiveLogDetails.Buddy);
            setText(Visibility_InputField, CurrentDiveLog.DiveLogDetails.Visibility);
            setText(AirTemp_InputField, CurrentDiveLog.DiveLogDetails.AirTemperature);

            // The "#" shown here is what OnDiveNumberInputFieldValueChanged strips before saving.
            setText(DiveNumberInputField, "#" + CurrentDiveLog.GetDiveNumber());

            // The date and time buttons show DiveDate through the user's date format and time
            // format settings.
            setText(ChangeDiveDateButton.GetComponent<global::MaterialUI.MaterialButton>(), Settings.FormatDateString(CurrentDiveLog.DiveLogDetails.DiveDate));

            setText(ChangeDiveTimeField.GetComponent<MaterialUI.MaterialButton>(), UnitFormatter.FormatTime(CurrentDiveLog.DiveLogDetails.DiveDate, Settings.TimeFormat));

            float parsedValue = 0;

            // Saved pressures are psi and shown in the user's tank unit. A value that doesn't
            // parse or is 0 leaves whatever PopulateDiveInfoText put in the field.
            if (float.TryParse(CurrentDiveLog.DiveLogDetails.Tank1PressureStart.Value, out parsedValue) && parsedValue != 0)
            {
                setText(Tank1PressureStart_InputField, UnitConverter.ConvertTankUnits(parsedValue).ToString());
            }

            if (float.TryParse(CurrentDiveLog.DiveLogDetails.Tank1PressureEnd.Value, out parsedValue) && parsedValue != 0)
            {
                setText(Tank1PressureEnd_InputField, UnitConverter.ConvertTankUnits(parsedValue).ToString());
            }

            if (float.TryParse(CurrentDiveLog.DiveLogDetails.Tank2PressureStart.Value, out parsedValue) && parsedValue != 0)
            {
                setText(Tank2PressureStart_InputField, UnitConverter.ConvertTankUnits(parsedValue).ToString());
            }

            if (float.TryParse(CurrentDiveLog.DiveLogDetails.Tank2PressureEnd.Value, out parsedValue) && parsedValue != 0)
            {
                setText(Tank2PressureEnd_InputField, UnitConverter.ConvertTankUnits(parsedValue).ToString());
            }

            // Recomputed here from the same saved and computer pressures PopulateDiveInfoText
            // used.
            updateSac(CurrentDiveLog, diveLogRecords);

            setText(EnvironmentNotesInputField, CurrentDiveLog.DiveLogDetails.EnvironmentNotes);

            setText(GasNotes_InputField, CurrentDiveLog.DiveLogDetails.GasNotes);

            setText(Weight_InputField, CurrentDiveLog.DiveLogDetails.Weight);

            setText(GearNotes_InputField, CurrentDiveLog.DiveLogDetails.GearNotes);

            setText(IssueNotes_InputField, CurrentDiveLog.DiveLogDetails.IssueNotes);

            setText(TankSize_InputField, CurrentDiveLog.DiveLogDetails.TankSize);

            // Each dropdown is pointed at the option matching its saved text, using the same list
            // InitDropdowns added.
            DetailsUiHelper.SetupDropdown(WeatherDropdown, DiveDetailsDropdownValueFactory.WeatherDropdownList, CurrentDiveLog.DiveLogDetails.Weather.Value);

            DetailsUiHelper.SetupDropdown(ConditionsDropdown, DiveDetailsDropdownValueFactory.ConditionsDropdownList, CurrentDiveLog.DiveLogDetails.Conditions.Value);

            DetailsUiHelper.SetupDropdown(EnvironmentDropdown, DiveDetailsDropdownValueFactory.EnvironmentDropdownList, CurrentDiveLog.DiveLogDetails.Environment.Value);

            DetailsUiHelper.SetupDropdown(PlatformDropdown, DiveDetailsDropdownValueFactory.PlatformDropdownList, CurrentDiveLog.DiveLogDetails.Platform.Value);

            DetailsUiHelper.SetupDropdown(DressDropdown, DiveDetailsDropdownValueFactory.DressDropdownList, CurrentDiveLog.DiveLogDetails.Dress.Value);

            DetailsUiHelper.SetupDropdown(ThermalComfortDropdown, DiveDetailsDropdownValueFactory.ThermalComfortDropdownList, CurrentDiveLog.DiveLogDetails.ThermalComfort.Value);

            DetailsUiHelper.SetupDropdown(WorkloadDropdown, DiveDetailsDropdownValueFactory.WorkloadDropdownList, CurrentDiveLog.DiveLogDetails.Workload.Value);

            DetailsUiHelper.SetupDropdown(ProblemsDropdown, DiveDetailsDropdownValueFactory.ProblemsDropdownList, CurrentDiveLog.DiveLogDetails.Problems.Value);

            DetailsUiHelper.SetupDropdown(EquipmentMalfunctionsDropdown, DiveDetailsDropdownValueFactory.EquipmentMalfunctionsDropdownList, CurrentDiveLog.DiveLogDetails.Malfunctions.Value);

            DetailsUiHelper.SetupDropdown(AnySymptomsDropdown, DiveDetailsDropdownValueFactory.AnySymptomsDropdownList, CurrentDiveLog.DiveLogDetails.Symptoms.Value);

            DetailsUiHelper.SetupDropdown(ExposureToAltitudeOptionsDropdown, DiveDetailsDropdownValueFactory.ExposureToAltitudeOptionsDropdownList, CurrentDiveLog.DiveLogDetails.ExposureToAltitude.Value);

            DetailsUiHelper.SetupDropdown(ApparatusDropdown, DiveDetailsDropdownValueFactory.ApparatusDropdownList, CurrentDiveLog.DiveLogDetails.Apparatus.Value);

            // Set only after all fields and dropdowns above are filled, so end-edit handlers write
            // nothing before a dive has been shown.
            _isFieldsInitialized = true;
        }

        /// <summary>
        /// Sets the visible text of a MaterialButton used for the date and time buttons; no null
        /// check is made.
        /// </summary>
        private void setText(global::MaterialUI.MaterialButton materialButton, string v)
        {
           materialButton.textText = v;
        }
    }
}
