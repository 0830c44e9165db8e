using System;
using System.Collections.Generic;
using Assets.Scripts.UI.ViewState.DiveLogFilterParser;
using Assets.Scripts.UI.ViewState.DiveLogFilters;
using UnityEngine;

namespace Assets.Scripts.UI.ViewState
{
    /// <summary>
    /// What the user has selected and how the dive list is filtered, shared by the lists, the
    /// detail panels and the statistics. The last one created is the Instance.
    /// </summary>
    public class SelectionState
    {
        private static SelectionState _instance;

        private List<long> _selectedDives = new List<long>();

        /// <summary>
        /// Raised with the new selection each time SelectedDives is set.
        /// </summary>
        public event Action<List<long>> OnDivesSelected;

        /// <summary>
        /// Raised with the new filter (null: all dives) each time the filter changes.
        /// </summary>
        public event Action<Func<DiveLog, bool>> OnFilterChanged;

        public SelectionState()
        {
            _instance = this;
        }

        public static SelectionState Instance
        {
            get { return _instance ?? new SelectionState(); }
        }

        /// <summary>
        /// The selected dive ids. Setting it (even to the same list changed in place) tells the
        /// listeners; null is taken as no selection.
        /// </summary>
        public List<long> SelectedDives
        {
            get { return _selectedDives; }
            set
            {
                _selectedDives = value ?? new List<long>();
                OnDivesSelected?.Invoke(_selectedDives);
            }
        }

        /// <summary>
        /// The row a shift-click or shift-arrow range starts from.
        /// </summary>
        public string SelectionAnchorUid { get; set; }

        /// <summary>
        /// The row the last click or arrow key moved to.
        /// </summary>
        public string LastSelectedUid { get; set; }

        /// <summary>
        /// The dives the lists show; null shows all.
        /// </summary>
        public Func<DiveLog, bool> CurrentFilter { get; private set; }

        /// <summary>
        /// The text the filter was made from.
        /// </summary>
        public string CurrentFilterText { get; private set; }

        /// <summary>
        /// Makes the filter from typed text (see TextDiveLogFilter for the syntax); an empty text
        /// shows all dives. Text that does not parse is searched for as a whole in the dives' text
        /// fields.
        /// </summary>
        public void SetCurrentFilter(string filterText)
        {
            CurrentFilterText = filterText;
            if (string.IsNullOrWhiteSpace(filterText))
            {
                CurrentFilter = null;
            }
            else
            {
                try
                {
                    CurrentFilter = new TextDiveLogFilter(filterText).GetFilter();
                }
                catch (DiveLogFilterParseException e)
                {
                    Debug.LogWarning("Filter [" + filterText + "]: " + e.Message);
                    CurrentFilter = TextDiveLogFilter.MatchesText(filterText.Trim());
                }
            }

            OnFilterChanged?.Invoke(CurrentFilter);
        }

        public void ClearSelectedDives()
        {
            SelectionAnchorUid = null;
            LastSelectedUid = null;
            SelectedDives = new List<long>();
        }

        public void ClearCurrentFilter()
        {
            SetCurrentFilter(null);
        }
    }
}
