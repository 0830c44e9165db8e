/*
 * Keeps the gear panel in step with the selected dive in the same way as the gases panel, but
 * without unit conversion. Initialize subscribes ReloadDisplay to cache, settings and selection
 * events, then hands the view three plain XML edit callbacks plus two autocomplete models for tank
 * size and weight. With exactly one dive selected, the stored detail strings are copied into a
 * GearPanelModel and shown; any other selection count disables the view.
 */
using System;
using Assets.Scripts.Autocomplete.Controller;
using Assets.Scripts.Autocomplete.Controller.Desktop;
using Assets.Scripts.Autocomplete.View.Desktop;
using Assets.Scripts.Persistence.LocalCache;
using Assets.Scripts.UI.ViewState;
using JetBrains.Annotations;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;
using UnityEngine;

namespace Assets.Scripts.UI.GUI.Desktop.Panels.Gear
{
    [RequireComponent(typeof(GearPanelView))]
    public class GearPanelController : MonoBehaviour
    {
        [NotNull] public GearPanelView GearPanelView;

        private ILocalCache _localCache;
        private SelectionState _selectionState;

        /// <summary>
        /// Dress, apparatus and gear notes reach the view as direct XML writers. Tank size and
        /// weight are built by the autocomplete factory from their field constant, the node getter,
        /// the cache, the selection and the shared controller. The argument order must match
        /// GearPanelView.Initialize.
        /// </summary>
        public void Initialize([NotNull] ILocalCache localCache, [NotNull] SelectionState selectionState,
            [NotNull] DesktopAutoCompleteController autoCompleteController)
        {
            _localCache = localCache;
            _selectionState = selectionState;
            _localCache.Invalidated += (a, b) => { ReloadDisplay(); };
            Settings.SettingsChanged += ReloadDisplay;
            _selectionState.OnDivesSelected += list => { ReloadDisplay(); };

            GearPanelView.Initialize(
                DetailsUiHelper.GenerateOnEditedActionForXmlNode(_localCache, _selectionState,
                    log => log.DiveLogDetails.Dress),
                DetailsUiHelper.GenerateOnEditedActionForXmlNode(_localCache, _selectionState,
                    log => log.DiveLogDetails.Apparatus),
                DetailsUiHelper.GenerateOnEditedActionForXmlNode(_localCache, _selectionState,
                    log => log.DiveLogDetails.GearNotes),
                DesktopAutoCompleteModelFactory.BuildAutoCompleteComponentModel(
                    AutoCompleteController.AUTOCOMPLETE_FIELD_TANK_SIZE, log => log.DiveLogDetails.TankSize,
                    _localCache, _selectionState, autoCompleteController),
                DesktopAutoCompleteModelFactory.BuildAutoCompleteComponentModel(
                    AutoCompleteController.AUTOCOMPLETE_FIELD_WEIGHT, log => log.DiveLogDetails.Weight,
                    _localCache, _selectionState, autoCompleteController)
            );
        }

        /// <summary>
        /// Zero or several selected dives disable the panel; only a single selection is displayed.
        /// </summary>
        private void ReloadDisplay()
        {
            switch (_selectionState.SelectedDives.Count)
            {
                case 0:
                    GearPanelView.Disable();
                    break;
                case 1:
                    DisplaySingleDive(_localCache.GetDiveLog(_selectionState.SelectedDives[0]));
                    break;
                default:
                    GearPanelView.Disable();
                    break;
            }
        }

        /// <summary>
        /// Values are copied exactly as stored, with no conversion or fallback text. diveLog must
        /// be non-null because its details are read directly.
        /// </summary>
        private void DisplaySingleDive(DiveLog diveLog)
        {
            var gearPanelModel = new GearPanelModel
            {
                Dress = diveLog.DiveLogDetails.Dress.Value,
                GearNotes = diveLog.DiveLogDetails.GearNotes.Value,
                Apparatus = diveLog.DiveLogDetails.Apparatus.Value,
                Weight = diveLog.DiveLogDetails.Weight.Value,
                TankSize = diveLog.DiveLogDetails.TankSize.Value
            };
            GearPanelView.DisplaySingleDive(gearPanelModel);
        }
    }
}
