/*
 * Keeps the problems panel in step with the dive selection, refreshing whenever the local cache is
 * invalidated, the settings change or dives are selected. When exactly one dive is selected, its
 * problem-related details are copied into a ProblemsPanelModel for the view; otherwise the view is
 * disabled. Edits flow the other way through callbacks built by DetailsUiHelper, one per field,
 * each given a selector that picks which DiveLogDetails node it writes.
 */
using System;
using Assets.Scripts.Persistence.LocalCache;
using Assets.Scripts.UI.ViewState;
using UnityEngine;

namespace Assets.Scripts.UI.GUI.Desktop.Panels.Problems
{
    [RequireComponent(typeof(ProblemsPanelView))]
    public class ProblemsPanelController : MonoBehaviour
    {
        public ProblemsPanelView ProblemsPanelView;
        /// <summary>
        /// Set only in Initialize, where the reload handlers are also subscribed, so ReloadDisplay
        /// never runs with these unset.
        /// </summary>
        private ILocalCache _localCache;
        private SelectionState _selectionState;

        public void Initialize(ILocalCache localCache,
            SelectionState selectionState)
        {
            _localCache = localCache;
            _selectionState = selectionState;
            _localCache.Invalidated += (a, b) => { ReloadDisplay(); };

            Settings.SettingsChanged += ReloadDisplay;

            _selectionState.OnDivesSelected += a => { ReloadDisplay(); };

            // The seven callbacks are passed by position, so their order must match the order
            // ProblemsPanelView.Initialize expects or edits land in the wrong node.
            ProblemsPanelView.Initialize(
                DetailsUiHelper.GenerateOnEditedActionForXmlNode(_localCache, selectionState, log => log.DiveLogDetails.ThermalComfort),
                DetailsUiHelper.GenerateOnEditedActionForXmlNode(_localCache, selectionState, log => log.DiveLogDetails.Workload),
                DetailsUiHelper.GenerateOnEditedActionForXmlNode(_localCache, selectionState, log => log.DiveLogDetails.Problems),
                DetailsUiHelper.GenerateOnEditedActionForXmlNode(_localCache, selectionState, log => log.DiveLogDetails.Malfunctions),
                DetailsUiHelper.GenerateOnEditedActionForXmlNode(_localCache, selectionState, log => log.DiveLogDetails.Symptoms),
                DetailsUiHelper.GenerateOnEditedActionForXmlNode(_localCache, selectionState, log => log.DiveLogDetails.ExposureToAltitude),
                DetailsUiHelper.GenerateOnEditedActionForXmlNode(_localCache, selectionState, log => log.DiveLogDetails.IssueNotes));
        }

        private void ReloadDisplay()
        {
            // Editing only makes sense for one dive, so both an empty and a multi-dive selection
            // disable the panel.
            switch (_selectionState.SelectedDives.Count)
            {
                case 0:
                    ProblemsPanelView.Disable();
                    break;
                case 1:
                    DisplaySingleDive(_localCache.GetDiveLog(_selectionState.SelectedDives[0]));
                    break;
                default:
                    ProblemsPanelView.Disable();
                    break;
            }
        }

        private void DisplaySingleDive(DiveLog diveLog)
        {
            var problemsPanelModel = new ProblemsPanelModel
            {
                Workload = diveLog.DiveLogDetails.Workload.Value,
                ThermalComfort = diveLog.DiveLogDetails.ThermalComfort.Value,
                ExposureToAltitude = diveLog.DiveLogDetails.ExposureToAltitude.Value,
                EquipmentMalfunctions = diveLog.DiveLogDetails.Malfunctions.Value,
                Problems = diveLog.DiveLogDetails.Problems.Value,
                AnySymptoms = diveLog.DiveLogDetails.Symptoms.Value,
                IssueNotes = diveLog.DiveLogDetails.IssueNotes.Value
            };

            ProblemsPanelView.DisplaySingleDive(problemsPanelModel);
        }
    }
}
