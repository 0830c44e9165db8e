/*
 * Drives the dive summary panel. On cache invalidation, a settings change or a new selection, it
 * rebuilds a DiveSummaryPanelModel from the single selected dive, or disables the view when zero
 * or several dives are selected. Text edits are saved through DetailsUiHelper callbacks. The
 * location, site and buddy fields get autocomplete models bound to the same cache and selection.
 * Picked dates and times are merged into the stored dive date. Depths are converted from the log's
 * own unit system into the unit chosen in Settings before display.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Autocomplete.Controller;
using Assets.Scripts.Autocomplete.Controller.Desktop;
using Assets.Scripts.Autocomplete.View.Desktop;
using Assets.Scripts.Persistence.LocalCache;
using Assets.Scripts.UI.ViewState;
using Assets.Scripts.Utility;
using UnityEngine;

namespace Assets.Scripts.UI.GUI.Desktop.Panels.Summary
{
    [RequireComponent(typeof(DiveSummaryPanelView))]
    public class DiveSummaryPanelController : MonoBehaviour
    {
        public DiveSummaryPanelView DiveSummaryPanelView;
        private ILocalCache _localCache;
        private SelectionState _selectionState;
        public DiveSummaryPanelModel InitialData { get; set; }

        public void Initialize(ILocalCache localCache,
            SelectionState selectionState,
            DesktopAutoCompleteController autoCompleteController)
        {
            _localCache = localCache;
            _selectionState = selectionState;

            _localCache.Invalidated += (a, b) => { ReloadDisplay(); };
            Settings.SettingsChanged += ReloadDisplay;

            _selectionState.OnDivesSelected += a => { ReloadDisplay(); };

            // Arguments are positional and follow the view's Initialize order: dive number, date,
            // time, notes, then the location, site and buddy autocomplete models.
            DiveSummaryPanelView.Initialize(
                DetailsUiHelper.GenerateOnEditedActionForXmlNode(_localCache, selectionState, log => log.DiveLogDetails.DiveNumber),
                UpdateDate,
                UpdateTime,
                DetailsUiHelper.GenerateOnEditedActionForXmlNode(_localCache, selectionState, log => log.DiveLogDetails.Notes),
                DesktopAutoCompleteModelFactory.BuildAutoCompleteComponentModel(
                    AutoCompleteController.AUTOCOMPLETE_FIELD_LOCATION,
                    log => log.DiveLogDetails.Location,
                    _localCache, _selectionState, autoCompleteController),
                DesktopAutoCompleteModelFactory.BuildAutoCompleteComponentModel(
                    AutoCompleteController.AUTOCOMPLETE_FIELD_SITE,
                    log => log.DiveLogDetails.Site,
                    _localCache, _selectionState, autoCompleteController),
                DesktopAutoCompleteModelFactory.BuildAutoCompleteComponentModel(
                    AutoCompleteController.AUTOCOMPLETE_FIELD_BUDDY,
                    log => log.DiveLogDetails.Buddy,
                    _localCache, _selectionState, autoCompleteController)
            );
        }

        /// <summary>
        /// Edits the first selected dive; the view's date and time buttons are interactable only
        /// while a single dive is displayed. If the stored time is 14:30 and a new day is picked,
        /// the result is that new day at 14:30.
        /// </summary>
        private void UpdateDate(DateTime pickedDate)
        {
            //Get the selected dive
            var selectedDive = _localCache.GetDiveLog(_selectionState.SelectedDives[0]);

            //Relace the date AND preserve the initial hour and min
            selectedDive.DiveLogDetails.DiveDate = pickedDate.Date + selectedDive.DiveLogDetails.DiveDate.TimeOfDay;
            _localCache.UpdateDiveLogDetails(selectedDive.DiveLogDetails);
        }

        /// <summary>
        /// Keeps the calendar day and takes only the time of day from the picker: a stored 09:00
        /// with a picked 16:45 gives 16:45 on the same day.
        /// </summary>
        private void UpdateTime(DateTime pickedDate)
        {
            //Get the selected dive
            var selectedDive = _localCache.GetDiveLog(_selectionState.SelectedDives[0]);

            //Relace the time AND preserve the initial day
            selectedDive.DiveLogDetails.DiveDate = selectedDive.DiveLogDetails.DiveDate.Date + pickedDate.TimeOfDay;
            _localCache.UpdateDiveLogDetails(selectedDive.DiveLogDetails);
        }

        private void ReloadDisplay()
        {
            switch (_selectionState.SelectedDives.Count)
            {
                case 0:
                    DiveSummaryPanelView.Disable();
                    break;
                case 1:
                    {
                        var diveLog = _localCache.GetDiveLog(_selectionState.SelectedDives[0]);
                        // Both the log and its displayable records are fetched for the one
                        // selected id, because the summary stats are computed from those records.
                        DisplayDive(diveLog, _localCache.GetDisplayableDiveLogRecords(_selectionState.SelectedDives[0]));
                        break;
                    }
                default:
                    DiveSummaryPanelView.Disable();
                    break;
            }
        }

        private void DisplayDive(DiveLog diveLog, List<DiveLogRecord> diveLogRecords)
        {
            // Runs before the model is built; AverageDepth is read only after this call over the
            // displayable records.
            diveLog.CalculateTemperatureAndDepthStats(diveLogRecords);
            // MaxDepth comes from the footer and AverageDepth from the stats step. Both are
            // converted from the header's DepthUnitSystem to Settings.LengthUnit, while the
            // surface interval is passed on in minutes.
            var diveSummaryPanelModel = new DiveSummaryPanelModel
            {
                DiveNumber = diveLog.GetDiveNumber(),
                DiveDateTime = diveLog.DiveLogDetails.DiveDate,
                Location = diveLog.DiveLogDetails.Location.Value,
                Site = diveLog.DiveLogDetails.Site.Value,
                Buddy = diveLog.DiveLogDetails.Buddy.Value,
                Notes = diveLog.DiveLogDetails.Notes.Value,
                MaxDepthInSettingsUnits = UnitConverter.ConvertDepth(diveLog.DiveLogFooter.MaxDiveDepth, diveLog.DiveLogHeader.DepthUnitSystem, (int)Settings.LengthUnit),
                DiveTimeSeconds = diveLog.DiveLogFooter.DiveTimeInSeconds,
                AverageDepthInSettingsUnits = UnitConverter.ConvertDepth(diveLog.AverageDepth, diveLog.DiveLogHeader.DepthUnitSystem, (int)Settings.LengthUnit),
                SurfaceIntervalMinutes = diveLog.DiveLogHeader.SurfaceTime
            };

            DiveSummaryPanelView.DisplaySingleDive(diveSummaryPanelModel);
        }
    }
}
