/*
 * Drives the environment panel for the selected dive. Initialize subscribes ReloadDisplay to cache
 * invalidation, settings changes and new selections. It also gives the view one edit callback per
 * field, each built by DetailsUiHelper from a selector that picks the matching DiveLogDetails
 * node, plus an autocomplete model for visibility. ReloadDisplay shows the dive only when exactly
 * one is selected and disables the view otherwise. For that dive, temperature statistics are
 * computed from its displayable records, converted from the log's units into the user's chosen
 * unit, rounded, and packed with the text fields into an EnvironmentPanelModel.
 */
using Assets.Scripts.Autocomplete.Controller;
using Assets.Scripts.Autocomplete.Controller.Desktop;
using Assets.Scripts.Autocomplete.Model;
using Assets.Scripts.Autocomplete.View.Desktop;
using Assets.Scripts.Persistence.LocalCache;
using Assets.Scripts.UI.ViewState;
using Assets.Scripts.Utility;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.UI.GUI.Desktop.Panels.Environment
{
    [RequireComponent(typeof(EnvironmentPanelView))]
    public class EnvironmentPanelController : MonoBehaviour
    {
        /// <summary>
        /// Precision argument given to PreciseRound for each of the three temperatures.
        /// </summary>
        private const int temperatureSignificantFigures = 1;

        public EnvironmentPanelView EnvironmentPanelView;
        private ILocalCache _localCache;
        private SelectionState _selectionState;

        /// <summary>
        /// Must run before any trigger fires. Each selector only names which DiveLogDetails node an
        /// edit targets; the helper also receives the cache and selection state.
        /// </summary>
        public void Initialize(ILocalCache localCache, SelectionState selectionState, DesktopAutoCompleteController autoCompleteController)
        {
            _localCache = localCache;
            _selectionState = selectionState;

            _localCache.Invalidated += (sender, args) => ReloadDisplay();
            Settings.SettingsChanged += ReloadDisplay;
            _selectionState.OnDivesSelected += list => ReloadDisplay();
            EnvironmentPanelView.Initialize(
                onAirTemperatureChanged: DetailsUiHelper.GenerateOnEditedActionForXmlNode(localCache, selectionState, diveLog => diveLog.DiveLogDetails.AirTemperature),
                onEnvironmentNotesChanged: DetailsUiHelper.GenerateOnEditedActionForXmlNode(localCache, selectionState, diveLog => diveLog.DiveLogDetails.EnvironmentNotes),
                onWeatherChanged: DetailsUiHelper.GenerateOnEditedActionForXmlNode(localCache, selectionState, diveLog => diveLog.DiveLogDetails.Weather),
                onPlatformChanged: DetailsUiHelper.GenerateOnEditedActionForXmlNode(localCache, selectionState, diveLog => diveLog.DiveLogDetails.Platform),
                onEnvironmentChanged: DetailsUiHelper.GenerateOnEditedActionForXmlNode(localCache, selectionState, diveLog => diveLog.DiveLogDetails.Environment),
                onConditionsChanged: DetailsUiHelper.GenerateOnEditedActionForXmlNode(localCache, selectionState, diveLog => diveLog.DiveLogDetails.Conditions),
                visibilityDesktopAutoCompleteComponentModel: DesktopAutoCompleteModelFactory.BuildAutoCompleteComponentModel(AutoCompleteController.AUTOCOMPLETE_FIELD_VISIBILITY, (diveLog) => diveLog.DiveLogDetails.Visibility, localCache, selectionState, autoCompleteController));
        }

        private void ReloadDisplay()
        {
            switch (_selectionState.SelectedDives.Count)
            {
                case 0:
                    EnvironmentPanelView.Disable();
                    break;
                case 1:
                    // Reads the log and the displayable records for the single selected dive, then
                    // renders them.
                    var diveLog = _localCache.GetDiveLog(_selectionState.SelectedDives[0]);
                    var diveLogRecords = _localCache.GetDisplayableDiveLogRecords(_selectionState.SelectedDives[0]);
                    DisplayDive(diveLog, diveLogRecords);
                    break;
                default:
                    EnvironmentPanelView.Disable();
                    break;
            }
        }

        private void DisplayDive(DiveLog diveLog, List<DiveLogRecord> diveLogRecords)
        {
            // Runs with these records before the Minimum, Maximum and Average temperatures are
            // read below, so this call must stay first.
            diveLog.CalculateTemperatureAndDepthStats(diveLogRecords);
            // Derives the source temperature unit from the log's recorded depth unit system.
            // Stored temperatures are then converted into Settings.TemperatureUnit, whatever unit
            // the user has chosen now.
            var diveLogTemperatureSettingsUnits = Settings.ToTemperatureUnits(
                (Settings.LengthUnits) diveLog.DiveLogHeader.DepthUnitSystem);

            // Each temperature is converted first and rounded afterwards, so the rounding applies
            // to the value in the display unit.
            var minTemp = UnitConverter.PreciseRound(UnitConverter.ConvertTemperature(
                    diveLog.MinimumTemperature, diveLogTemperatureSettingsUnits,
                    Settings.TemperatureUnit),
                temperatureSignificantFigures);
            var maxTemp = UnitConverter.PreciseRound(UnitConverter.ConvertTemperature(
                    diveLog.MaximumTemperature, diveLogTemperatureSettingsUnits,
                    Settings.TemperatureUnit),
                temperatureSignificantFigures);
            var avgTemp = UnitConverter.PreciseRound(UnitConverter.ConvertTemperature(
                    diveLog.AverageTemperature, diveLogTemperatureSettingsUnits,
                    Settings.TemperatureUnit),
                temperatureSignificantFigures);
            
            // The text fields copy each details node's current Value string, so the model is a
            // snapshot that later edits to the nodes do not change.
            var environmentPanelData = new EnvironmentPanelModel
            {
                Environment = diveLog.DiveLogDetails.Environment.Value,
                Visibility = diveLog.DiveLogDetails.Visibility.Value,
                EnvironmentNotes = diveLog.DiveLogDetails.EnvironmentNotes.Value,
                AirTemperature = diveLog.DiveLogDetails.AirTemperature.Value,
                Conditions = diveLog.DiveLogDetails.Conditions.Value,
                Platform = diveLog.DiveLogDetails.Platform.Value,
                Weather = diveLog.DiveLogDetails.Weather.Value,
                MinTempInSettingsUnits = minTemp,
                AverageTempInSettingsUnits = avgTemp,
                MaxTempInSettingsUnits = maxTemp,
                SurfacePressuremBar = diveLog.DiveLogHeader.SurfacePressure,
            };
            EnvironmentPanelView.DisplaySingleDive(environmentPanelData);
        }
    }
}
