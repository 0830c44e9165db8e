/*
 * Drives the dive graph panel from the selection. Cache invalidation, settings changes and new
 * selections all call ReloadDisplay, which passes the log and its raw records to the view when
 * exactly one dive is selected and disables the view for zero or several dives.
 */
using Assets.Scripts.Persistence.LocalCache;
using Assets.Scripts.UI.ViewState;
using UnityEngine;

namespace Assets.Scripts.UI.GUI.Desktop.Panels.DiveGraph
{
    [RequireComponent(typeof(DiveGraphPanelView))]
    public class DiveGraphPanelController : MonoBehaviour
    {
        private ILocalCache _localCache;
        private SelectionState _selectionState;
        public DiveGraphPanelView DiveGraphView;

        public void Initialize(ILocalCache localCache, SelectionState selectionState)
        {
            _localCache = localCache;
            _selectionState = selectionState;

            _localCache.Invalidated += (sender, args) => ReloadDisplay();
            Settings.SettingsChanged += ReloadDisplay;
            _selectionState.OnDivesSelected += list => ReloadDisplay();
            // The view is initialised after the three subscriptions are in place.
            DiveGraphView.Initialize();
        }

        private void ReloadDisplay()
        {
            switch (_selectionState.SelectedDives.Count)
            {
                case 0:
                    DiveGraphView.Disable();
                    break;
                case 1:
                    // Passes raw records, whereas the computer and environment panels take
                    // displayable records.
                    DiveGraphView.DisplaySingleDive(
                        _localCache.GetDiveLog(_selectionState.SelectedDives[0]),
                        _localCache.GetRawDiveLogRecords(_selectionState.SelectedDives[0]));
                    break;
                default:
                    DiveGraphView.Disable();
                    break;
            }
        }
    }
}
