/*
 * Runs the environment panel's widgets: four dropdowns, three input fields and two text blocks of
 * read-only statistics. Initialize fills the dropdown options, wires each widget to the callback
 * it was given, sets up autocomplete on the visibility field and ends in the disabled state.
 * DisplaySingleDive makes the widgets interactive, hides the overlay and writes the model's values
 * into them. Disable locks the widgets and shows the overlay again.
 */
using Assets.Scripts.Autocomplete.Model;
using Assets.Scripts.Autocomplete.View.Common;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.GUI.Desktop.Panels.Environment
{
    public class EnvironmentPanelView : MonoBehaviour
    {
        /// <summary>
        /// These four label rows line up with the four value rows built in DisplaySingleDive: min,
        /// max, average and pressure.
        /// </summary>
        private const string ENVIRONMENT_INFO_LABELS_STRING =
            "Min Temperature: \n" +
            "Max Temperature: \n" +
            "Average Temperature: \n" +
            "Surface Pressure: ";

        [Header("Environment")]
        public Text EnvInfoLabelsText;
        public Text EnvInfoValuesText;
        public Dropdown WeatherDropdown;
        public Dropdown PlatformDropdown;
        public Dropdown EnvironmentDropdown;
        public Dropdown ConditionsDropdown;
        public InputField AirTempInputField;
        public InputField VisibilityInputField;
        public InputField EnvironmentNotesInputField;

        [Header("Disable Overlay")]
        public GameObject DisableOverlay;

        public void Initialize(
            Action<string> onAirTemperatureChanged,
            Action<string> onEnvironmentNotesChanged,
            Action<string> onWeatherChanged,
            Action<string> onPlatformChanged,
            Action<string> onEnvironmentChanged,
            Action<string> onConditionsChanged,
            DesktopAutoCompleteComponentModel visibilityDesktopAutoCompleteComponentModel)
        {
            // AddOptions appends, so Initialize must run only once, or each list will repeat.
            WeatherDropdown.AddOptions(DiveDetailsDropdownValueFactory.WeatherDropdownList);
            PlatformDropdown.AddOptions(DiveDetailsDropdownValueFactory.PlatformDropdownList);
            EnvironmentDropdown.AddOptions(DiveDetailsDropdownValueFactory.EnvironmentDropdownList);
            ConditionsDropdown.AddOptions(DiveDetailsDropdownValueFactory.ConditionsDropdownList);
            // Input validation is attached to the air temperature and notes fields; visibility
            // gets its behaviour from the autocomplete component instead.
            DetailsUiHelper.AddOnValidateInputActionsTo(AirTempInputField, EnvironmentNotesInputField);

            // Air temperature and notes report their value when editing ends, and notes also get
            // an auto-save timer tied to value changes.
            AirTempInputField.onEndEdit.AddListener((value) => onAirTemperatureChanged(value));
            EnvironmentNotesInputField.onEndEdit.AddListener((value) => onEnvironmentNotesChanged(value)); 
            DetailsUiHelper.AddAutoSaveTimerForOnValueChanged(EnvironmentNotesInputField);

            // Dropdowns report the selected option's text, not its index; picking index 2 passes
            // options[2].text to the callback.
            WeatherDropdown.onValueChanged.AddListener((value) => onWeatherChanged(WeatherDropdown.options[value].text));
            PlatformDropdown.onValueChanged.AddListener((value) => onPlatformChanged(PlatformDropdown.options[value].text));
            EnvironmentDropdown.onValueChanged.AddListener((value) => onEnvironmentChanged(EnvironmentDropdown.options[value].text));
            ConditionsDropdown.onValueChanged.AddListener((value) => onConditionsChanged(ConditionsDropdown.options[value].text));
            AutoCompleteInputComponentFactory.AddDesktopAutoCompleteComponent(
                VisibilityInputField,
                visibilityDesktopAutoCompleteComponentModel);
            // Starts disabled, so nothing can be edited until a single dive is shown.
            Disable();
        }

        public void DisplaySingleDive(EnvironmentPanelModel environmentPanelData)
        {
            // Re-enables the same seven widgets that Disable locks.
            DetailsUiHelper.SetInteractables(true,
                WeatherDropdown,
                PlatformDropdown,
                EnvironmentDropdown,
                ConditionsDropdown,
                AirTempInputField,
                VisibilityInputField,
                EnvironmentNotesInputField);
            DisableOverlay.SetActive(false);

            // Input fields and dropdowns are set through DetailsUiHelper rather than assigned
            // directly. SetupDropdown receives the same option list that Initialize added, along
            // with the stored text.
            DetailsUiHelper.UpdateUnattendedInputField(AirTempInputField, environmentPanelData.AirTemperature);
            DetailsUiHelper.UpdateUnattendedInputField(VisibilityInputField, environmentPanelData.Visibility);
            DetailsUiHelper.UpdateUnattendedInputField(EnvironmentNotesInputField, environmentPanelData.EnvironmentNotes);

            DetailsUiHelper.SetupDropdown(WeatherDropdown, DiveDetailsDropdownValueFactory.WeatherDropdownList, environmentPanelData.Weather);
            DetailsUiHelper.SetupDropdown(PlatformDropdown, DiveDetailsDropdownValueFactory.PlatformDropdownList, environmentPanelData.Platform);
            DetailsUiHelper.SetupDropdown(EnvironmentDropdown, DiveDetailsDropdownValueFactory.EnvironmentDropdownList, environmentPanelData.Environment);
            DetailsUiHelper.SetupDropdown(ConditionsDropdown, DiveDetailsDropdownValueFactory.ConditionsDropdownList, environmentPanelData.Conditions);

            var envInfoLabelsString = ENVIRONMENT_INFO_LABELS_STRING.ApplyTitleColour();
            var temperatureUnitsString = Settings.FriendlyTemperatureUnit.ApplyUnitsColour();
            var surfacePressuremBarString = "mBar".ApplyUnitsColour();
           
            // Floats are concatenated with their default ToString, so a rounded temperature of
            // 21.5 appears as 21.5 followed by the unit text. Lines are separated with
            // Environment.NewLine.
            string envInfoValuesString =
                environmentPanelData.MinTempInSettingsUnits + temperatureUnitsString + System.Environment.NewLine +
                environmentPanelData.MaxTempInSettingsUnits + temperatureUnitsString + System.Environment.NewLine +
                environmentPanelData.AverageTempInSettingsUnits + temperatureUnitsString + System.Environment.NewLine +
                environmentPanelData.SurfacePressuremBar + surfacePressuremBarString;

            EnvInfoLabelsText.text = envInfoLabelsString;
            EnvInfoValuesText.text = envInfoValuesString.ApplyValueColour();
        }

        /// <summary>
        /// The last values stay visible under the overlay; only interaction is blocked.
        /// </summary>
        public void Disable()
        {
            DetailsUiHelper.SetInteractables(false,
                WeatherDropdown,
                PlatformDropdown,
                EnvironmentDropdown,
                ConditionsDropdown,
                AirTempInputField,
                VisibilityInputField,
                EnvironmentNotesInputField);
            
            DisableOverlay.SetActive(true);
        }
    }
}
