/*
 * Shows one dive log's details on a mobile screen and writes the user's edits back to a local
 * cache. Initialize must run first: it stores the cache, builds the autocomplete controller and
 * attaches a handler to every input field, button and dropdown. OpenDetails then loads a log by id
 * and fills the graph, summary, environment, gas, gear, problems and computer panels from it.
 * Edits come back through UpdateDiveLogDetails, the dropdown callback, the date and time pickers
 * or the tank helper; each finds the matching XML node on the current log, skips unchanged values,
 * stamps the node and saves the whole DiveLogDetails through the cache. Every handler reads
 * _diveLog, so handlers rely on OpenDetails having loaded a log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Autocomplete.Controller.Mobile;
using Assets.Scripts.Extensions;
using Assets.Scripts.Persistence.LocalCache;
using Assets.Scripts.UI.DiveDetails.Config;
using Assets.Scripts.UI.GUI;
using Assets.Scripts.UI.GUI.Mobile.Details;
using Assets.Scripts.UI.ViewState;
using Assets.Scripts.Utility;
using Crystal;
using MaterialUI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.UI.DiveDetails
{
    /// <summary>
    /// Unity component; its public fields are scene references assigned in the inspector, and the
    /// private fields hold the cache and the currently shown log.
    /// </summary>
    public class MobileDetailsController : MonoBehaviour
    {
        /// <summary>
        /// Single-line entry panel used by StartRequest for InputField-type fields; Initialize
        /// gives it the autocomplete controller built from the cache.
        /// </summary>
        public UserInputFieldPanel UserInputFieldPanel;
        /// <summary>
        /// Multi-line entry panel used by StartRequest for TextArea, Number and None field types.
        /// </summary>
        public UserInputFieldPanelTextArea UserInputFieldPanelTextArea;

        /// <summary>
        /// Source of dive logs and records and the target of every save; set in Initialize.
        /// </summary>
        private ILocalCache _cache;
        private SelectionState _state;
        private MobileAutoCompleteController _autoCompleteController;

        /// <summary>
        /// Log currently shown; null before the first OpenDetails and also after an OpenDetails
        /// whose id the cache did not resolve.
        /// </summary>
        private DiveLog _diveLog;
        /// <summary>
        /// Set only after a log loads successfully; the tank callback uses it to reload displayable
        /// records after an edit.
        /// </summary>
        private long _diveId;

        [Header("Header Title")]
        public Text DiveInfoTitleHeader;

        /// <summary>
        /// If left unassigned in the inspector, Initialize falls back to the grandparent of
        /// DiveInfoTitleHeader; OnSafeAreaChange shows or hides it.
        /// </summary>
        public GameObject HeaderObject;

        [Header("Graph")]
        public PanelToggle GraphPanelToggle;
        public GraphManager GraphManager;

        [Header("Summary")]
        public PanelToggle SummaryPanelToggle;
        public Text DiveInfoLabelsText;
        public Text DiveInfoValuesText;
        public InputFieldData DiveNumberInputFieldData;
        public InputFieldData SiteInputFieldData;
        public InputFieldData LocationInputFieldData;
        public InputFieldData BuddyInputFieldData;
        public InputFieldData NotesInputFieldData;
        public MaterialButton ChangeDateButton;
        public MaterialButton ChangeTimeButton;

        [Header("Environment")]
        public PanelToggle EnvironmentPanelToggle;
        public Text TempInfoLabelsText;
        public Text TempInfoValuesText;
        public InputFieldData AirTemperature_InputFieldData;
        public InputFieldData Visibility_InputFieldData;
        public InputFieldData EnvironmentNotesInputField;
        public Dropdown WeatherDropdown;
        public Dropdown PlatformDropdown;
        public Dropdown EnvironmentDropdown;
        public Dropdown ConditionsDropdown;

        [Header("Gas")]
        public PanelToggle GasPanelToggle;
        public Text OCGasInfoLabelsText;
        public Text OCGasInfoValuesText;
        public Text CCGasInfoLabelsText;
        public Text CCGasInfoValuesText;


        /// <summary>
        /// Tank pressure and SAC fields are wired through SetupTankUpdateCallback; after any tank
        /// edit both SAC fields are recalculated.
        /// </summary>
        public InputFieldData Tank1PressureStart_InputFieldData;
        public InputFieldData Tank1PressureEnd_InputFieldData;
        public InputFieldData Tank1AverageSac_InputFieldData;
        public InputFieldData Tank2PressureStart_InputFieldData;
        public InputFieldData Tank2PressureEnd_InputFieldData;
        public InputFieldData Tank2AverageSac_InputFieldData;
        public InputFieldData GasNotes_InputFieldData;

        [Header("Gear")]
        public PanelToggle GearPanelToggle;
        public InputFieldData TankSize_InputFieldData;
        public InputFieldData Weight_InputFieldData;
        public InputFieldData GearNotes_InputFieldData;

        public Dropdown DressDropdown;
        public Dropdown ApparatusDropdown;

        [Header("Problems")]
        public PanelToggle ProblemsPanelToggle;
        public Dropdown ThermalComfortDropdown;
        public Dropdown WorkloadDropdown;
        public Dropdown ProblemsDropdown;
        public Dropdown EquipmentMalfunctionsDropdown;
        public Dropdown AnySymptomsDropdown;
        public Dropdown ExposureToAltitudeOptionsDropdown;
        public InputFieldData ProblemsNotes_InputFieldData;

        [Header("Computer")]
        public PanelToggle ComputerPanelToggle;
        public Text ComputerInfoLabelsText1;
        public Text ComputerInfoValuesText1;
        public Text ComputerInfoLabelsText2;
        public Text ComputerInfoValuesText2;

        /// <summary>
        /// Must be called once before OpenDetails. Calling it again adds every listener a second
        /// time (AddListener and += both append), so each edit would be saved and each orientation
        /// change handled twice.
        /// </summary>
        public void Initialize(ILocalCache cache, SelectionState state)
        {
            _cache = cache;
            _state = state;
            _autoCompleteController = new MobileAutoCompleteController(cache);
            UserInputFieldPanel.AutoCompleteController = _autoCompleteController;
            DiveDetailsConfig.Initialize();
            InitializeInputFields();

            // Only used when the inspector reference is missing.
            EnsureGameObject(ref HeaderObject, () => DiveInfoTitleHeader.transform.parent.parent.gameObject);
            // Keeps the header visible only in portrait whenever the safe area changes.
            SafeArea.OnSafeAreaChange += OnSafeAreaChange;
        }

        /// <summary>
        /// Unity's bool conversion of a GameObject is false for both null and destroyed objects, so
        /// either case triggers the fallback; a null action leaves the reference null.
        /// </summary>
        public void EnsureGameObject(ref GameObject ensureObject, Func<GameObject> action)
        {
            if (!ensureObject)
            {
                ensureObject = action?.Invoke();
            }
        }

        /// <summary>
        /// Resolves an unknown orientation from the screen shape before deciding header visibility.
        /// </summary>
        private void OnSafeAreaChange(DeviceOrientation orientation)
        {
            if (orientation == DeviceOrientation.Unknown)
            {
                // Example: a 1080 by 1920 screen has height greater than width, so it counts as
                // Portrait; a square or wider screen counts as LandscapeRight.
                orientation = Screen.height > Screen.width ? DeviceOrientation.Portrait : DeviceOrientation.LandscapeRight;
            }
            // Only Portrait shows the header; PortraitUpsideDown, both landscapes and face-up or
            // face-down values hide it.
            HeaderObject.SetActive(orientation == DeviceOrientation.Portrait);
        }

        /// <summary>
        /// Three handler patterns: text fields open an entry panel when selected, numeric fields
        /// save when editing ends, dropdowns save when their value changes; tank fields go through
        /// DiveDetailTankFieldUtil instead.
        /// </summary>
        private void InitializeInputFields()
        {
            // The dive number also refreshes its field and the header title after saving.
            SetOnEditCallbackForInputFieldNumber(DiveNumberInputFieldData, UpdateDiveNumber);
            SetSelectedCallbackForInputFieldData(SiteInputFieldData);
            SetSelectedCallbackForInputFieldData(BuddyInputFieldData);
            SetSelectedCallbackForInputFieldData(LocationInputFieldData);
            SetSelectedCallbackForInputFieldData(NotesInputFieldData);
            
            ChangeDateButton.buttonObject.onClick.AddListener(OnChangeDiveDate);
            ChangeTimeButton.buttonObject.onClick.AddListener(OnChangeDiveTimePicker);

            SetOnEndEditCallbackForInputFieldData(AirTemperature_InputFieldData);
            SetSelectedCallbackForInputFieldData(Visibility_InputFieldData);
            SetSelectedCallbackForInputFieldData(EnvironmentNotesInputField);

            SetChangedDropdownCallback(WeatherDropdown, details => details.Weather);
            SetChangedDropdownCallback(PlatformDropdown, details => details.Platform);
            SetChangedDropdownCallback(EnvironmentDropdown, details => details.Environment);
            SetChangedDropdownCallback(ConditionsDropdown, details => details.Conditions);

            SetupTankUpdateCallback(Tank1PressureStart_InputFieldData);
            SetupTankUpdateCallback(Tank1PressureEnd_InputFieldData);
            SetupTankUpdateCallback(Tank1AverageSac_InputFieldData);
            SetupTankUpdateCallback(Tank2PressureStart_InputFieldData);
            SetupTankUpdateCallback(Tank2PressureEnd_InputFieldData);
            SetupTankUpdateCallback(Tank2AverageSac_InputFieldData);
            SetSelectedCallbackForInputFieldData(GasNotes_InputFieldData);

            SetOnEndEditCallbackForInputFieldData(TankSize_InputFieldData);
            SetOnEndEditCallbackForInputFieldData(Weight_InputFieldData);
            SetSelectedCallbackForInputFieldData(GearNotes_InputFieldData);

            SetChangedDropdownCallback(DressDropdown, details => details.Dress);
            SetChangedDropdownCallback(ApparatusDropdown, details => details.Apparatus);
            SetChangedDropdownCallback(ThermalComfortDropdown, details => details.ThermalComfort);
            SetChangedDropdownCallback(WorkloadDropdown, details => details.Workload);
            SetChangedDropdownCallback(ProblemsDropdown, details => details.Problems);
            SetChangedDropdownCallback(EquipmentMalfunctionsDropdown, details => details.Malfunctions);
            SetChangedDropdownCallback(AnySymptomsDropdown, details => details.Symptoms);
            SetChangedDropdownCallback(ExposureToAltitudeOptionsDropdown, details => details.ExposureToAltitude);

            SetSelectedCallbackForInputFieldData(ProblemsNotes_InputFieldData);
        }

        /// <summary>
        /// The closure captures the field itself, so the argument passed by the callback is ignored
        /// and StartRequest always gets this field.
        /// </summary>
        private void SetSelectedCallbackForInputFieldData(InputFieldData inputFieldData)
        {
            inputFieldData.OnSelectedCallback = data =>
            {
                StartRequest(inputFieldData);
            };
        }

        /// <summary>
        /// Saves the typed text as-is under the field's FieldName, with no parsing or unit
        /// conversion.
        /// </summary>
        private void SetOnEndEditCallbackForInputFieldData(InputFieldData inputFieldData)
        {
            inputFieldData.InputField.onEndEdit.AddListener(value =>
            {
                UpdateDiveLogDetails(inputFieldData.FieldName, value);
            });
        }

        /// <summary>
        /// Used only for the dive number: the text is reduced to an integer before saving, then
        /// updateAction redraws anything showing it.
        /// </summary>
        private void SetOnEditCallbackForInputFieldNumber(InputFieldData inputFieldData, Action updateAction)
        {
            inputFieldData.InputField.onEndEdit.AddListener(value =>
            {
                // Content type is switched to integer after each edit ends, so later typing is
                // limited to digits.
                inputFieldData.InputField.contentType = InputField.ContentType.IntegerNumber;
                // Strips '#' from both ends, so "#42" becomes "42" and parses.
                var rawNumber = value.Trim(new[] { '#' });
                int number = 0;
                // A failed parse leaves number at 0, so empty text, "abc" or a value above
                // int.MaxValue is saved as "0".
                int.TryParse(rawNumber, out number);
                UpdateDiveLogDetails(inputFieldData.FieldName, number.ToString());
                updateAction?.Invoke();
            });
        }

        /// <summary>
        /// The helper attaches the change handler to the field's GameObject; the lambda runs after
        /// the user changes a tank value.
        /// </summary>
        private void SetupTankUpdateCallback(InputFieldData inputFieldData)
        {
            DiveDetailTankFieldUtil.SetupDiveDetailsInputField(inputFieldData.gameObject, () =>
            {
                // The null-conditional means a field name with no registered node action yields a
                // null node, which is still passed to OnTankValueChanged.
                var xmlNode = DiveDetailsXmlNodeAction.GetXmlNodeAction(inputFieldData.FieldName)?.Invoke(_diveLog);
                DiveDetailTankFieldUtil.OnTankValueChanged(inputFieldData.InputField.gameObject, xmlNode, _diveLog, _cache);

                // Records are reloaded from the cache so the SAC rates reflect the change; the
                // pressure texts themselves are not redrawn here.
                var displayableDiveLogRecords = _cache.GetDisplayableDiveLogRecords(_diveId);
                SetDiveDetailSacInfo(displayableDiveLogRecords);
            });
        }

        /// <summary>
        /// The selected index passed by the event is ignored; the saved value is the visible option
        /// text, compared with the node the selector returns.
        /// </summary>
        private void SetChangedDropdownCallback(Dropdown dropdown, Func<DiveLogDetails, XMLNode> getXmlNodeFromDetails)
        {
            dropdown.onValueChanged.AddListener((_) =>
            {
                // The node is looked up when the change happens, not when the listener is
                // attached, so one listener serves every log opened later.
                var currentNode = getXmlNodeFromDetails.Invoke(_diveLog.DiveLogDetails);
                string test = "";
                // An index outside the options (for example -1, or any index on an empty list)
                // throws ArgumentOutOfRangeException, which is logged and turns the value into an
                // empty string.
                try
                {
                    test = dropdown.options[dropdown.value].text ?? "";
                }
                catch (SystemException sysEx)
                {
                    LogManager.Trace($"SetChangedDropCallback: Error[{sysEx}]");
                    test = "";
                }

                var currentValue = currentNode.Value ?? "";
                // A null node value counts as "", so choosing an empty option against a node with
                // no value does not save.
                if (test == currentValue) return;
                currentNode.Value = test;
                currentNode.UpdateTimestamp();
                // The whole details object is saved, not just the changed node.
                _cache.UpdateDiveLogDetails(_diveLog.DiveLogDetails);
            });
        }

        /// <summary>
        /// Opens a date picker seeded with the dive's current date.
        /// </summary>
        private void OnChangeDiveDate()
        {
            DateTime currentDiveDateTime = _diveLog.DiveLogDetails.DiveDate;
            // An unset date (DateTime.MinValue) would seed the picker with year 1, so a fixed
            // default date is used instead.
            if (_diveLog.DiveLogDetails.DiveDate == DateTime.MinValue)
            {
                currentDiveDateTime = new DateTime(2004, 1, 1);
            }

            DialogManager.ShowDatePicker(currentDiveDateTime.Year, currentDiveDateTime.Month, currentDiveDateTime.Day,
                pickedDate =>
                {
                    // The dive's time of day is kept; for example an existing 14:30 stays 14:30 on
                    // the newly picked day, assuming the picker returns the date at midnight.
                    _diveLog.DiveLogDetails.DiveDate = pickedDate + _diveLog.DiveLogDetails.DiveDate.TimeOfDay;
                    _cache.UpdateDiveLogDetails(_diveLog.DiveLogDetails);
                    SetDiveDateField();
                });
        }

        /// <summary>
        /// Opens a time picker seeded with the dive's current date and time.
        /// </summary>
        private void OnChangeDiveTimePicker()
        {
            DialogManager.ShowTimePicker(_diveLog.DiveLogDetails.DiveDate,
                pickedTime =>
                {
                    // Keeps the calendar day and replaces only the time of day with the picked
                    // one.
                    _diveLog.DiveLogDetails.DiveDate = _diveLog.DiveLogDetails.DiveDate.Date + pickedTime.TimeOfDay;
                    _cache.UpdateDiveLogDetails(_diveLog.DiveLogDetails);
                    SetTimeField();
                });
        }

        /// <summary>
        /// Shows the panel and fills every section from the cached log. ClearData runs before the
        /// load so a previous dive's text never lingers; if the id is not found the panel stays
        /// open with cleared fields and _diveId keeps its old value.
        /// </summary>
        public void OpenDetails(long diveId)
        {
            gameObject.SetActive(true);
            ClearData();

            _diveLog = _cache.GetDiveLog(diveId);

            if (_diveLog == null)
            {
                return;
            }
            _diveId = diveId;

            var diveLog = _diveLog;
            // The display length unit as an int, the form the depth formatting and conversion
            // helpers take.
            var currentDisplayUnit = (int)Settings.LengthUnit;
            var rawDiveLogRecords = _cache.GetRawDiveLogRecords(diveId);
            var displayableDiveLogRecords = _cache.GetDisplayableDiveLogRecords(diveId);
            // Must run before AverageDepth and the temperature properties are read below, since
            // they are used for the summary, environment and computer panels.
            _diveLog.CalculateTemperatureAndDepthStats(displayableDiveLogRecords);

            //header
            SetDiveInfoTitleHeader(diveLog.GetDiveNumber());

            GraphManager.DisplayDiveGraph(diveLog, rawDiveLogRecords);
            // A null formatted time becomes an empty subtitle rather than null.
            GraphPanelToggle.SetTitles("Graph", UnitFormatter.GetFormattedTimeString(diveLog.DiveLogFooter.DiveTimeInSeconds) ?? "");

            // Summary
            SetDiveNumberField();
            SetDiveInfoLabels();
            // Depths are converted from the log's own unit system to the display unit; the three
            // values are joined by newlines to line up with the three labels from
            // SetDiveInfoLabels.
            var maxDepthString = UnitFormatter.GetDepthStringInColour(diveLog.DiveLogFooter.MaxDiveDepth,
                diveLog.DiveLogHeader.DepthUnitSystem, currentDisplayUnit);
            var avgDepthString = UnitFormatter.GetDepthStringInColour(
                diveLog.AverageDepth, diveLog.DiveLogHeader.DepthUnitSystem, currentDisplayUnit);
            var diveTimeString = UnitFormatter.GetFormattedTimeInColour(diveLog.DiveLogFooter.DiveTimeInSeconds);
            var info = $"{maxDepthString}{Environment.NewLine}{avgDepthString}{Environment.NewLine}{diveTimeString}";
            DiveInfoValuesText.text = info;

            SetDiveDateField();
            SetTimeField();

            SetText(LocationInputFieldData, diveLog.DiveLogDetails.Location.Value);
            SetText(SiteInputFieldData, diveLog.DiveLogDetails.Site.Value);
            SetText(BuddyInputFieldData, diveLog.DiveLogDetails.Buddy.Value);
            SetText(NotesInputFieldData, diveLog.DiveLogDetails.Notes.Value);
            
            // The "#.0" format drops a leading zero: 23.46 gives "23.5", 0.4 gives ".4" and 0
            // gives ".0".
            var maxDepth = UnitConverter.ConvertDepth(diveLog.DiveLogFooter.MaxDiveDepth,
                diveLog.DiveLogHeader.DepthUnitSystem, currentDisplayUnit).ToString("#.0");
            SummaryPanelToggle.SetTitles("Summary", maxDepth + UnitFormatter.GetUnitString((int)Settings.LengthUnit));

            // Environment
            var titlesEnv = new[]
            {
                "Min Temperature: ",
                "Max Temperature: ",
                "Average Temperature: ",
            };

            // One label per line, matching the three temperature values built below.
            TempInfoLabelsText.text = UIStandards.ApplyTitleColour(string.Join("\n", titlesEnv));

            DetailsUiHelper.SetupDropdown(WeatherDropdown, DiveDetailsDropdownValueFactory.WeatherDropdownList,
                diveLog.DiveLogDetails.Weather.Value);
            DetailsUiHelper.SetupDropdown(PlatformDropdown, DiveDetailsDropdownValueFactory.PlatformDropdownList,
                diveLog.DiveLogDetails.Platform.Value);
            DetailsUiHelper.SetupDropdown(EnvironmentDropdown, DiveDetailsDropdownValueFactory.EnvironmentDropdownList,
                diveLog.DiveLogDetails.Environment.Value);
            DetailsUiHelper.SetupDropdown(ConditionsDropdown, DiveDetailsDropdownValueFactory.ConditionsDropdownList,
                diveLog.DiveLogDetails.Conditions.Value);

            var unitsColour = UIStandards.ApplyUnitsColour(Settings.FriendlyTemperatureUnit);

            // The log's stored temperature unit is derived from its depth unit system, then
            // converted to the user's temperature unit.
            var units = Settings.ToTemperatureUnits((Settings.LengthUnits) diveLog.DiveLogHeader.DepthUnitSystem);
            // Same order as titlesEnv: minimum, maximum, average, each rounded to one decimal and
            // followed by the coloured unit.
            var tempString = new[]
            {
                UnitConverter.PreciseRound(
                    UnitConverter.ConvertTemperature(diveLog.MinimumTemperature, units, Settings.TemperatureUnit), 1) +
                unitsColour,
                UnitConverter.PreciseRound(
                    UnitConverter.ConvertTemperature(diveLog.MaximumTemperature, units, Settings.TemperatureUnit), 1) +
                unitsColour,
                UnitConverter.PreciseRound(
                    UnitConverter.ConvertTemperature(diveLog.AverageTemperature, units, Settings.TemperatureUnit), 1) +
                unitsColour,
            };
            var temperatureValuesText = string.Join("\n", tempString);
            temperatureValuesText = UIStandards.ApplyValueColour(temperatureValuesText);

            TempInfoValuesText.text = temperatureValuesText;
            // These two fields set only InputField.text, unlike SetText which also sets InputText.
            Visibility_InputFieldData.InputField.text = diveLog.DiveLogDetails.Visibility.Value;
            AirTemperature_InputFieldData.InputField.text = diveLog.DiveLogDetails.AirTemperature.Value;

            // Average temperature again, with the plain unit text, for the Environment panel
            // subtitle.
            var avgTemp =
                UnitConverter.PreciseRound(
                    UnitConverter.ConvertTemperature(diveLog.AverageTemperature, units, Settings.TemperatureUnit), 1) +
                Settings.FriendlyTemperatureUnit;

            SetText(EnvironmentNotesInputField, diveLog.DiveLogDetails.EnvironmentNotes.Value);

            EnvironmentPanelToggle.SetTitles("Environment", avgTemp);

            // Gas
            string ocGasString = DiveLogHeaderUtility.Get_OC_Gas_String(diveLog.DiveLogHeader);
            string ccGasString = DiveLogHeaderUtility.Get_CC_Gas_String(diveLog.DiveLogHeader);
            OCGasInfoLabelsText.text = UIStandards.ApplyTitleColour("Programmed OC Gases: ");
            OCGasInfoValuesText.text = UIStandards.ApplyValueColour(ocGasString);
            CCGasInfoLabelsText.text = UIStandards.ApplyTitleColour("Programmed CC Gases: ");
            CCGasInfoValuesText.text = UIStandards.ApplyValueColour(ccGasString);

            // Tank pressures are drawn before SAC rates; both use the same displayable records.
            SetDiveDetailTankInfo(displayableDiveLogRecords);
            SetDiveDetailSacInfo(displayableDiveLogRecords);
            SetText(GasNotes_InputFieldData, diveLog.DiveLogDetails.GasNotes.Value);

            GasPanelToggle.SetTitles("Gas");

            // Gear
            DetailsUiHelper.SetupDropdown(DressDropdown, DiveDetailsDropdownValueFactory.DressDropdownList,
                diveLog.DiveLogDetails.Dress.Value);
            DetailsUiHelper.SetupDropdown(ApparatusDropdown, DiveDetailsDropdownValueFactory.ApparatusDropdownList,
                diveLog.DiveLogDetails.Apparatus.Value);
            // Gear text fields are read back from the details through their own helpers.
            UpdateTankSize();
            UpdateWeight();
            SetText(GearNotes_InputFieldData, diveLog.DiveLogDetails.GearNotes.Value);

            GearPanelToggle.SetTitles("Gear");

            // Problems
            DetailsUiHelper.SetupDropdown(ThermalComfortDropdown,
                DiveDetailsDropdownValueFactory.ThermalComfortDropdownList,
                diveLog.DiveLogDetails.ThermalComfort.Value);
            DetailsUiHelper.SetupDropdown(WorkloadDropdown, DiveDetailsDropdownValueFactory.WorkloadDropdownList,
                diveLog.DiveLogDetails.Workload.Value);
            DetailsUiHelper.SetupDropdown(ProblemsDropdown, DiveDetailsDropdownValueFactory.ProblemsDropdownList,
                diveLog.DiveLogDetails.Problems.Value);
            DetailsUiHelper.SetupDropdown(EquipmentMalfunctionsDropdown,
                DiveDetailsDropdownValueFactory.EquipmentMalfunctionsDropdownList,
                diveLog.DiveLogDetails.Malfunctions.Value);
            DetailsUiHelper.SetupDropdown(AnySymptomsDropdown, DiveDetailsDropdownValueFactory.AnySymptomsDropdownList,
                diveLog.DiveLogDetails.Symptoms.Value);
            DetailsUiHelper.SetupDropdown(ExposureToAltitudeOptionsDropdown,
                DiveDetailsDropdownValueFactory.ExposureToAltitudeOptionsDropdownList,
                diveLog.DiveLogDetails.ExposureToAltitude.Value);

            SetText(ProblemsNotes_InputFieldData, diveLog.DiveLogDetails.IssueNotes.Value);

            ProblemsPanelToggle.SetTitles("Problems");

            // computer
            if (diveLog.DiveLogHeader.DisplayMode == 7)
            {
                SetComputerInfoFreeDive(diveLog, displayableDiveLogRecords);
            }
            else
            {
                SetComputerInfoDeco(diveLog, displayableDiveLogRecords);
            }

            ComputerPanelToggle.SetTitles("Computer Information");
        }

        private void SetDiveDateField()
        {
            // Redraws the date button label from the stored dive date; called after the date
            // picker saves.
            ChangeDateButton.text.text = Settings.FormatDateString(_diveLog.DiveLogDetails.DiveDate);
        }

        private void SetTimeField()
        {
            // Redraws the time button label using the user's time format; called after the time
            // picker saves.
            ChangeTimeButton.text.text = UnitFormatter.FormatTime(_diveLog.DiveLogDetails.DiveDate, Settings.TimeFormat);
        }

        void SetDiveInfoTitleHeader(string id)
        {
            // Header reads "Dive #" followed by the log's dive number text.
            DiveInfoTitleHeader.text = "Dive #" + id;
        }

        private void SetDiveNumberField()
        {
            var id = _diveLog.GetDiveNumber();
            SetText(DiveNumberInputFieldData, id);
        }

        /// <summary>
        /// Called after the dive number is saved so both the field and the header show the stored
        /// value.
        /// </summary>
        private void UpdateDiveNumber()
        {
            SetDiveNumberField();
            SetDiveInfoTitleHeader(_diveLog.GetDiveNumber());
        }

        private void UpdateWeight()
        {
            SetText(Weight_InputFieldData, _diveLog.DiveLogDetails.Weight.Value);
        }

        private void UpdateTankSize()
        {
            SetText(TankSize_InputFieldData, _diveLog.DiveLogDetails.TankSize.Value);
        }

        private void SetDiveInfoLabels()
        {
            string info =
                UIStandards.ApplyTitleColour($"Maximum Depth: {Environment.NewLine}Average Depth: {Environment.NewLine}Dive Length: ");
            DiveInfoLabelsText.text = info;
        }

        /// <summary>
        /// Each of the four pressure fields gets both the value derived from records and the value
        /// stored in details; the helper decides what to show. Each field's "Units" child is then
        /// set to the current tank unit.
        /// </summary>
        private void SetDiveDetailTankInfo(List<DiveLogRecord> displayableDiveLogRecords)
        {
            DiveDetailTankFieldUtil.SetTankPressureText(_diveLog.GetT0StartPressurePsi(displayableDiveLogRecords),
                _diveLog.DiveLogDetails.Tank1PressureStart.Value, Tank1PressureStart_InputFieldData, _diveLog);
            DiveDetailTankFieldUtil.SetTankPressureText(_diveLog.GetT0EndPressurePsi(displayableDiveLogRecords),
                _diveLog.DiveLogDetails.Tank1PressureEnd.Value, Tank1PressureEnd_InputFieldData, _diveLog);
            DiveDetailTankFieldUtil.SetTankPressureText(_diveLog.GetT1StartPressurePsi(displayableDiveLogRecords),
                _diveLog.DiveLogDetails.Tank2PressureStart.Value, Tank2PressureStart_InputFieldData, _diveLog);
            DiveDetailTankFieldUtil.SetTankPressureText(_diveLog.GetT1EndPressurePsi(displayableDiveLogRecords),
                _diveLog.DiveLogDetails.Tank2PressureEnd.Value, Tank2PressureEnd_InputFieldData, _diveLog);

            UpdateUnits(Tank1PressureStart_InputFieldData.InputField);
            UpdateUnits(Tank1PressureEnd_InputFieldData.InputField);
            UpdateUnits(Tank2PressureStart_InputFieldData.InputField);
            UpdateUnits(Tank2PressureEnd_InputFieldData.InputField);
        }

        /// <summary>
        /// SAC rate per tank from the record-derived and stored start and end pressures; called on
        /// open and after every tank edit.
        /// </summary>
        private void SetDiveDetailSacInfo(List<DiveLogRecord> displayableDiveLogRecords)
        {
            DiveDetailTankFieldUtil.SetSacRateText(_diveLog.GetT0StartPressurePsi(displayableDiveLogRecords),
                _diveLog.GetT0EndPressurePsi(displayableDiveLogRecords),
                _diveLog.DiveLogDetails.Tank1PressureStart.Value,
                _diveLog.DiveLogDetails.Tank1PressureEnd.Value,
                Tank1AverageSac_InputFieldData, _diveLog);

            DiveDetailTankFieldUtil.SetSacRateText(_diveLog.GetT1StartPressurePsi(displayableDiveLogRecords),
                _diveLog.GetT1EndPressurePsi(displayableDiveLogRecords),
                _diveLog.DiveLogDetails.Tank2PressureStart.Value,
                _diveLog.DiveLogDetails.Tank2PressureEnd.Value,
                Tank2AverageSac_InputFieldData, _diveLog);

            // Rate units read as the tank unit per minute.
            Tank1AverageSac_InputFieldData.InputField.GetChildByName<Text>("Units").text =
                Settings.TankUnit + "/min";

            Tank2AverageSac_InputFieldData.InputField.GetChildByName<Text>("Units").text =
                Settings.TankUnit + "/min";
        }

        /// <summary>
        /// Free-dive layout: the common first column plus a six-row second column.
        /// </summary>
        private void SetComputerInfoFreeDive(DiveLog diveLog, List<DiveLogRecord> displayableDiveLogRecords)
        {
            SetCommonComputerInfo(diveLog, displayableDiveLogRecords);

            var titles2 = new[]
            {
                "Mode: ",
                "Sample Rate: ",
                "Salinity Setting: ",
                "Surface Interval: ",
                "Surface Pressure: ",
                "Average Depth: ",
            };
            var combined2 = string.Join("\n", titles2);
            ComputerInfoLabelsText2.text = UIStandards.ApplyTitleColour(combined2);

            var avgDepth = UnitFormatter.GetDepthStringInColour(diveLog.AverageDepth,
                diveLog.DiveLogHeader.DepthUnitSystem, (int)Settings.LengthUnit);
            var surfaceTime = UnitFormatter.GetSurfaceIntervalStringInColour(diveLog.DiveLogHeader.SurfaceTime);

            // Same order as titles2; the sample rate is converted from milliseconds to seconds and
            // surface pressure is shown in mBar.
            var values2 = new[]
            {
                UIStandards.ApplyValueColour(diveLog.GetDiveModeText(displayableDiveLogRecords)),
                UIStandards.ApplyValueColour(UnitConverter.MsToSeconds(diveLog.DiveLogHeader.SampleRateMs).ToString())
                + UIStandards.ApplyUnitsColour("s"),
                UIStandards.ApplyValueColour(diveLog.DiveLogHeader.GetSalinityString()),
                UIStandards.ApplyValueColour(surfaceTime),
                UIStandards.ApplyValueColour(diveLog.DiveLogHeader.SurfacePressure.ToString())
                + UIStandards.ApplyUnitsColour("mBar"),
                UIStandards.ApplyValueColour(avgDepth)
            };
            var val2 = string.Join("\n", values2);
            ComputerInfoValuesText2.text = val2;
        }

        /// <summary>
        /// Deco layout: the common first column plus an eleven-row second column.
        /// </summary>
        private void SetComputerInfoDeco(DiveLog diveLog, List<DiveLogRecord> displayableDiveLogRecords)
        {
            SetCommonComputerInfo(diveLog, displayableDiveLogRecords);

            var titles2 = new[]
            {
                "Mode: ",
                "Sample Rate: ",
                "Salinity Setting: ",
                "Surface Interval: ",
                "Surface Pressure: ",
                "Deco Model: ",
                "Conservatism: ",
                "CNS Start: ",
                "CNS End: ",
                "Average Depth: ",
                "Last stop depth: ",
            };
            var combined2 = string.Join("\n", titles2);
            ComputerInfoLabelsText2.text = UIStandards.ApplyTitleColour(combined2);

            var surfaceTime = UnitFormatter.GetSurfaceIntervalStringInColour(diveLog.DiveLogHeader.SurfaceTime);
            var avgDepth = UnitFormatter.GetDepthStringInColour(diveLog.AverageDepth,
                diveLog.DiveLogHeader.DepthUnitSystem, (int)Settings.LengthUnit);
            // Converted with the same "#.0" format as the summary depth, followed by the coloured
            // unit.
            string lastStopDepth = UnitConverter.ConvertDepth(diveLog.DiveLogHeader.LastStopDepth,
                    diveLog.DiveLogHeader.DepthUnitSystem, (int)Settings.LengthUnit).ToString("#.0")
                                   + UIStandards.ApplyUnitsColour(UnitFormatter.GetUnitString((int)Settings.LengthUnit));

            // The zero test is on the raw stored depth, so a zero stop shows "N/A" instead of
            // ".0".
            if (diveLog.DiveLogHeader.LastStopDepth == 0)
            {
                lastStopDepth = "N/A";
            }

            // Same order as titles2; the CNS start value comes from the header and the end value
            // from the footer.
            var values2 = new[]
            {
                UIStandards.ApplyValueColour(diveLog.GetDiveModeText(displayableDiveLogRecords)),
                UIStandards.ApplyValueColour(UnitConverter.MsToSeconds(diveLog.DiveLogHeader.SampleRateMs).ToString())
                + UIStandards.ApplyUnitsColour("s"),
                UIStandards.ApplyValueColour(diveLog.DiveLogHeader.GetSalinityString()),
                UIStandards.ApplyValueColour(surfaceTime),
                UIStandards.ApplyValueColour(diveLog.DiveLogHeader.SurfacePressure.ToString())
                + UIStandards.ApplyUnitsColour("mBar"),
                UIStandards.ApplyValueColour(DiveLogDisplayFieldFormatter.DecoModelString(diveLog.DiveLogHeader.DecoModel)),
                UIStandards.ApplyValueColour(DiveLogDisplayFieldFormatter.GetConservatismString(diveLog)),
                UIStandards.ApplyValueColour(diveLog.DiveLogHeader.CnsPercent.ToString()) + UIStandards.ApplyUnitsColour("%"),
                UIStandards.ApplyValueColour(diveLog.DiveLogFooter.CnsPercent.ToString()) + UIStandards.ApplyUnitsColour("%"),
                UIStandards.ApplyValueColour(avgDepth),
                UIStandards.ApplyValueColour(lastStopDepth),
            };
            var val2 = string.Join("\n", values2);
            ComputerInfoValuesText2.text = val2;
        }

        /// <summary>
        /// Fills the first computer column for both layouts; titles and values must stay in the
        /// same order and count, thirteen rows each.
        /// </summary>
        private void SetCommonComputerInfo(DiveLog diveLog, List<DiveLogRecord> displayableDiveLogRecords)
        {
            var titles1 = new[]
            {
                "Model:",
                "Serial Number:",
                "Firmware Version:",
                "Log Version:",
                "DB Version:",
                "Battery Type:",
                "Battery V(Start):",
                "Battery V(End):",
                "Timezone Offset:",
                "Daylight Savings:",
                "End Surface GF: ",
                "OEM:",
                "Language:"
            };
            // Titles are joined with a space before each newline, values below with a bare
            // newline.
            var combined1 = string.Join(" \n", titles1);
            ComputerInfoLabelsText1.text = UIStandards.ApplyTitleColour(combined1);

            // Firmware version, OEM and language are shown in hexadecimal. The time zone offset is
            // converted from minutes to hours, so -330 shows as -5.5h. End surface GF is read from
            // the last displayable record, so LINQ's Last() throws if the record list is empty.
            var values1 = new[]
            {
                UIStandards.ApplyValueColour(diveLog.FinalLog.FriendlyProductName()),
                UIStandards.ApplyValueColour(diveLog.DiveLogDetails.SerialNumber),
                UIStandards.ApplyValueColour("v" + diveLog.DiveLogHeader.FirmwareVersion.ToString("X")),
                UIStandards.ApplyValueColour("v" + diveLog.GetLogVersion()),
                UIStandards.ApplyValueColour("v" + diveLog.DbVersion),
                UIStandards.ApplyValueColour(diveLog.DiveLogHeader.GetBatteryType()),
                UIStandards.ApplyValueColour($"{diveLog.DiveLogHeader.InternalBatteryVoltage:0.00}" +
                    UIStandards.ApplyUnitsColour("v")),
                UIStandards.ApplyValueColour($"{diveLog.DiveLogFooter.InternalBatteryVoltage:0.00}" +
                    UIStandards.ApplyUnitsColour("v")),
                UIStandards.ApplyValueColour(diveLog.DiveLogHeader.TimeZoneOffsetInMinutes / 60f +
                    UIStandards.ApplyUnitsColour("h")),
                UIStandards.ApplyValueColour(diveLog.DiveLogHeader.DayLightSavings ? "On" : "Off"),
                UIStandards.ApplyValueColour(displayableDiveLogRecords.Last().Gf99 + "") +
                    UIStandards.ApplyUnitsColour("%"),
                UIStandards.ApplyValueColour(diveLog.DiveLogHeader.Oem.ToString("X")),
                UIStandards.ApplyValueColour(diveLog.DiveLogHeader.Language.ToString("X"))
            };
            var val1 = string.Join("\n", values1);
            ComputerInfoValuesText1.text = val1;
        }

        private static void UpdateUnits(UnityEngine.Component target)
        {
            // Looks up a child Text named "Units" under the target and sets it to the tank unit.
            target.gameObject.GetChildByName<Text>("Units").text = Settings.TankUnit.ToString();
        }

        /// <summary>
        /// Writes both the editable field and its separate display text so they match.
        /// </summary>
        private static void SetText(InputFieldData inputFieldData, string text)
        {
            inputFieldData.InputField.text = text;
            inputFieldData.InputText.text = text;
        }

        /// <summary>
        /// Clears only the InputField text of the text fields; labels, dropdowns and InputText are
        /// overwritten later by OpenDetails.
        /// </summary>
        private void ClearData()
        {
            ClearText(NotesInputFieldData);
            ClearText(LocationInputFieldData);
            ClearText(DiveNumberInputFieldData);
            ClearText(SiteInputFieldData);
            ClearText(BuddyInputFieldData);
            ClearText(Visibility_InputFieldData);
            ClearText(AirTemperature_InputFieldData);
            ClearText(Tank1PressureStart_InputFieldData);
            ClearText(Tank1PressureEnd_InputFieldData);
            ClearText(Tank2PressureStart_InputFieldData);
            ClearText(Tank2PressureEnd_InputFieldData);
            ClearText(Tank1AverageSac_InputFieldData);
            ClearText(Tank2AverageSac_InputFieldData);
            ClearText(GasNotes_InputFieldData);
            ClearText(GearNotes_InputFieldData);
            ClearText(ProblemsNotes_InputFieldData);
            ClearText(TankSize_InputFieldData);
            ClearText(Weight_InputFieldData);
            ClearText(EnvironmentNotesInputField);
        }

        private static void ClearText(InputFieldData inputFieldData)
        {
            // Only the editable text is cleared; InputText keeps its old value until SetText runs.
            inputFieldData.InputField.text = "";
        }

        public void Close()
        {
            // Hides the panel; the loaded log and field contents stay until the next OpenDetails.
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Routes a selected field to an entry panel by its type: InputField uses the single-line
        /// panel, TextArea, Number and None use the text-area panel, DropDown does nothing, and any
        /// other value throws.
        /// </summary>
        void StartRequest(InputFieldData fieldData)
        {
            switch (fieldData.ElementFieldType)
            {
                case ElementFieldType.InputField:
                    UserInputFieldPanel.RequestString(fieldData,
                         OnRequestStringFromUserCallback);
                    break;
                case ElementFieldType.TextArea:
                    UserInputFieldPanelTextArea.RequestString(fieldData,
                        OnRequestStringFromUserCallback);
                    break;
                case ElementFieldType.Number:
                    UserInputFieldPanelTextArea.RequestString(fieldData,
                        OnRequestStringFromUserCallback);
                    break;

                case ElementFieldType.None:
                    UserInputFieldPanelTextArea.RequestString(fieldData,
                        OnRequestStringFromUserCallback);
                    break;

                case ElementFieldType.DropDown:
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Called by both entry panels when the user finishes. The field is made non-interactable
        /// first, so this happens on cancel as well as on accept.
        /// </summary>
        private void OnRequestStringFromUserCallback(InputFieldUserResult result)
        {
            DisableInputFieldDataToSupportScrollInputFieldFixer(result.FieldData);

            // Cancel leaves the field text and the log unchanged.
            if (result.UserAction == InputFieldUserResult.ACTION_CANCEL)
            {
                return;
            }
            
            // The field shows the accepted text and the value is saved under the field's name.
            result.FieldData.InputField.text = result.Value;
            UpdateDiveLogDetails(result.FieldData.FieldName, result.Value);

            // Turning the field's GameObject off and on runs its OnDisable and OnEnable handlers.
            result.FieldData.InputField.gameObject.SetActive(false);
            result.FieldData.InputField.gameObject.SetActive(true);
        }

        private static void DisableInputFieldDataToSupportScrollInputFieldFixer(InputFieldData fieldData)
        {
            fieldData.InputField.interactable = false;
            fieldData.interactable = false;
        }

        /// <summary>
        /// Common save path for text fields: looks up the field's node on the current log, writes
        /// and stamps it if the value changed, then saves the details.
        /// </summary>
        private void UpdateDiveLogDetails(string fieldName, string value)
        {
            try
            {
                // An unknown field name or a null _diveLog throws here; the exception is logged at
                // ERROR level.
                var node = DiveDetailsXmlNodeAction.GetXmlNodeAction(fieldName).Invoke(_diveLog);
                // A null node value counts as "", so saving an empty string over no value returns
                // early without a save.
                if (value == (node.Value ?? "")) return;
                node.Value = value;
                node.UpdateTimestamp();
            }
            catch (Exception e)
            {
                LogManager.Trace($"MobileDetailsController.UpdateDiveLog: Error fieldName[{fieldName}] \n{e}", LogManager.LOGLEVEL.ERROR);
            }
            // Runs after a successful write or after a logged exception, saving whatever the
            // details currently hold.
            _cache.UpdateDiveLogDetails(_diveLog.DiveLogDetails);
        }
    }
}
