/*
 * Shows the cached dive logs as a mobile list. Initialize passes the cache and selection state to
 * the details controller, builds the list once, and then rebuilds it when settings, the cache, the
 * selection filter or the paired dive computer list change. Each rebuild tears down the old list
 * and fetches logs through a filter. It then either shows the empty-state image or turns every log
 * into a row model with formatted date, duration, depth and place. Tapping a row makes that dive
 * the only selection and opens its details, and the sort dialog writes the chosen order to
 * Settings before rebuilding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Persistence;
using Assets.Scripts.Persistence.LocalCache;
using Assets.Scripts.UI.DiveDetails;
using Assets.Scripts.UI.ViewState;
using Assets.Scripts.Utility;
using MaterialUI;
using UnityEngine;

namespace Assets.Scripts.UI.GUI.Mobile
{
    public class DiveListPanelController : MonoBehaviour
    {
        public MobileDiveList MobileDiveList;
        public GameObject NoDivesImage;
        public MobileDetailsController DetailsController;
        public const string OK_STRING = "OK";
        public const string SORT_DIVES_STRING = "Sort Dives";
        public const string CANCEL_STRING = "CANCEL";
        public const string ALL_DIVES_TITLE_STRING = " All Dives";

        private int _sortingIndex;
        private ILocalCache _localCache;
        private SelectionState _selectionState;

        /// <summary>
        /// Both fields must be set here before any refresh, since the parameterless RefreshList
        /// reads _selectionState and PopulateList reads _localCache.
        /// </summary>
        public void Initialize(ILocalCache localCache, SelectionState selectionState)
        {
            _localCache = localCache;
            _selectionState = selectionState;

            DetailsController.Initialize(_localCache, _selectionState);
            RefreshList();

            Settings.SettingsChanged += RefreshList;
            _localCache.Invalidated += (sender, invalidatedEvent) => { RefreshList(); };

            _selectionState.OnFilterChanged += (filterFunc) => { RefreshList(); };

            PairedDiveComputers.instance.OnListChanged += (obj, eventargs) => { RefreshList(); };
        }

        private void RefreshList()
        {
            RefreshList(_selectionState.CurrentFilter);
        }

        /// <summary>
        /// The public overload lets a caller rebuild with a filter other than the selection's
        /// current one. The old list is deinitialized first so rows from the previous build do not
        /// remain.
        /// </summary>
        public void RefreshList(Func<DiveLog, bool> filterFunc)
        {
            if (MobileDiveList != null)
            {
                MobileDiveList.Deinitialize();
            }

            PopulateList(filterFunc);
        }

        private void PopulateList(Func<DiveLog, bool> filterFunc)
        {
            var diveComputerList = PairedDiveComputers.instance.List();
            var logList = _localCache.GetDiveLogList(filterFunc);

            // With no matching logs, only the placeholder is shown and MobileDiveList.Initialize
            // is skipped, so the list left by Deinitialize stays empty.
            if(logList.Count <= 0)
            {
                if (NoDivesImage != null)
                {
                    NoDivesImage.SetActive(true);
                }
                return;
            }

            if (NoDivesImage != null)
            {
                NoDivesImage.SetActive(false);
            }
            
            var customOptionDataList = PopulateCustomOptionDataList(logList, diveComputerList);
            MobileDiveList.Initialize(customOptionDataList, OpenDiveDetails, ALL_DIVES_TITLE_STRING, null);
        }

        private static List<MobileDiveListItemModel> PopulateCustomOptionDataList(IEnumerable<DiveLog> diveList, IEnumerable<DiveComputer> diveComputerList)
        {
            return diveList.Select(diveLog => PopulateCustomOptionData(diveComputerList, diveLog)).ToList();
        }

        private static MobileDiveListItemModel PopulateCustomOptionData(IEnumerable<DiveComputer> diveComputerList, DiveLog diveLog)
        {
            if (diveLog == null)
            {
                Debug.Log("Some dive is null");
            }

            // The place line is "Site, Location" when a site is set and just the location
            // otherwise. For example, site "Reef" and location "Bay" give "Reef, Bay", and no site
            // gives "Bay". If neither is set, the value is null.
            DiveLogDetails details = diveLog.DiveLogDetails;
            string bottomLeftString = details.Location?.Value;
            if (!string.IsNullOrEmpty(details.Site?.Value))
            {
                bottomLeftString = details.Site?.Value + ", " + details.Location?.Value;
            }
            
            string topLeftTextString = UnitFormatter.FormatDateTimeString(details.DiveDate, Settings.TimeFormat, Settings.DateFormat);

            // The shown depth is converted from the log's own depth unit system into the user's
            // length unit. The model's Depth below uses the overload without the settings unit.
            string bottomTextString = UnitFormatter.FriendlyDepthWithUIStandardsFrom(UnitConverter.ConvertDepth(diveLog.DiveLogFooter.MaxDiveDepth, diveLog.DiveLogHeader.DepthUnitSystem, (int)Settings.LengthUnit)) ?? "";

            string topRightTextString = UnitFormatter.FriendlyTimeFromSecondsWithUIStandards(diveLog.DiveLogFooter.DiveTimeInSeconds) ?? "";
            
            // A non-numeric dive number leaves diveNumber at 0, but DiveNumberText still
            // shows the raw value after "#".
            int.TryParse(details.DiveNumber.Value, out int diveNumber);

            return new MobileDiveListItemModel
            {
                DiveID = diveLog.DiveID, 
                Depth = UnitConverter.ConvertDepth(diveLog.DiveLogFooter.MaxDiveDepth, diveLog.DiveLogHeader.DepthUnitSystem),
                DiveTime = TimeSpan.FromSeconds(diveLog.DiveLogFooter.DiveTimeInSeconds),
                Date = details.DiveDate, 
                DiveNumber = diveNumber,
                DiveNumberText =  "#" + details.DiveNumber.Value,
                TopLeftText = topLeftTextString,
                TopRightText = topRightTextString,
                BottomLeftText = UIStandards.ApplyTitleColour(bottomLeftString),
                BottomRightText = bottomTextString
            };
        }

        public void OnFilterButtonClicked()
        {
            // The radio list preselects _sortingIndex, which is the last choice made in this panel
            // and 0 before any. Indices 0 to 3 map to descending number, date, dive length and
            // depth. Any other index leaves sortSetting unchanged but still rebuilds, and Cancel
            // does nothing.
            DialogManager.ShowRadioList(FilterDives.FilterOptionTexts, selectedIndex =>
            {
                _sortingIndex = selectedIndex;
                switch (selectedIndex)
                {
                    case 0:
                        Settings.sortSetting = Settings.SORT_SETTINGS.Number_DESC;
                        break;
                    case 1:
                        Settings.sortSetting = Settings.SORT_SETTINGS.Date_DESC;
                        break;
                    case 2:
                        Settings.sortSetting = Settings.SORT_SETTINGS.DiveLength_DESC;
                        break;
                    case 3:
                        Settings.sortSetting = Settings.SORT_SETTINGS.Depth_DESC;
                        break;
                }

                RefreshList();
            }, OK_STRING, SORT_DIVES_STRING, MaterialIconHelper.GetIcon(MaterialIconEnum.SORT), () => { }, CANCEL_STRING, _sortingIndex);
        }
        
        public void OpenDiveDetails(long diveId)
        {
            // The selection is replaced rather than extended, so it holds only this dive when the
            // details open.
            _selectionState.SelectedDives = new List<long>{diveId};
            DetailsController.OpenDetails(diveId);
        }
        
        public void Open()
        {
            // Reopening an already visible panel closes any open details view, which returns the
            // user to the bare list. Activating a hidden panel leaves the details controller as it
            // is.
            if (gameObject.activeSelf)
            {
                DetailsController.Close();
            }
            gameObject.SetActive(true);
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }
    }
}
