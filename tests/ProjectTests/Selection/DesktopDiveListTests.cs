/*
 * Sets up the desktop dive list on a store holding three test dives, with an event system whose
 * focus is on the table. The tests then sort by column headers, select with clicks, modifier keys
 * and navigation keys, and filter by text. Helpers read the table rows as dive numbers and check
 * that the table's selected uids match the shared SelectionState in the same order. Input is
 * simulated by holding keys and ticking frames, and store changes made in the background are
 * awaited by polling.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Persistence.LocalCache.SyncV2;
using Assets.Scripts.UI.GUI.Desktop;
using Assets.Scripts.UI.GUI.Table;
using Assets.Scripts.UI.ViewState;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace ProjectTests.Selection
{
    /// <summary>The desktop dive list (job A4) as the composition root sets it up, on the real store.</summary>
    [Collection("Engine")]
    public class DesktopDiveListTests
    {
        private readonly LocalCacheToSyncableAdaptor _store = TestDives.NewStore();
        private readonly SelectionState _state = new SelectionState();
        private readonly long[] _ids;
        private readonly DesktopDiveList _list;

        public DesktopDiveListTests()
        {
            // Adds the three test dives and keeps their IDs in insertion order.
            _ids = TestDives.AddThree(_store);
            // An EventSystem is needed so that the list can take keyboard focus below.
            new GameObject("EventSystem").AddComponent<EventSystem>();
            _list = new GameObject("DiveList").AddComponent<DesktopDiveList>();
            _list.ColumnComponentGameObject = new GameObject("Columns");
            _list.ColumnComponentGameObject.AddComponent<DiveListColumnComponent>();
            _list.Initialize(_store, _state);
            // Focuses the table so that the key presses in Press reach it.
            EventSystem.current.SetSelectedGameObject(_list.TableSelectableCallbackComponent.gameObject, null);
        }

        private string Numbers()
        {
            // Column 0 holds the dive number; rows are read in display order.
            return string.Join(",", _list.Table.data.Select(row => row.elements[0]));
        }

        private string Selected()
        {
            // Maps each row's uid, a dive ID, to its dive number.
            var numbers = _list.Table.data.ToDictionary(row => long.Parse(row.uid), row => row.elements[0]);
            // The table's selected uids must match the state's selection in the same order.
            Assert.Equal(_state.SelectedDives.Select(id => id.ToString()), _list.Table.selectedUids);
            return string.Join(",", _state.SelectedDives.Select(id => numbers[id]));
        }

        private void Click(int row, params KeyCode[] held)
        {
            // Modifiers are held only around the click, and a frame is ticked after it.
            foreach (var key in held) Input.SetKey(key, true);
            _list.Table.ClickCell(row, 1, null);
            foreach (var key in held) Input.SetKey(key, false);
            FrameLoop.Tick();
        }

        private void Press(KeyCode key, params KeyCode[] held)
        {
            foreach (var k in held) Input.SetKey(k, true);
            // The key is down for one frame and released on the next, so it counts as exactly one
            // press.
            Input.SetKey(key, true);
            FrameLoop.Tick();
            Input.SetKey(key, false);
            foreach (var k in held) Input.SetKey(k, false);
            FrameLoop.Tick();
        }

        [Fact]
        public void ListsTheStoresDivesSortedAndSelectsByClickAndKeys()
        {
            // Before any header click, the list is sorted by dive number, descending.
            Assert.Equal("3,2,1", Numbers());
            Assert.Equal(new[] { "3", "2026-02-04", "Cave", "Bay", "31.0 m", "30:00", "1A2B3C4D" }, _list.Table.data[0].elements.Take(7));

            var depth = _list.Table.columns.FindIndex(c => c.header == "Depth");
            _list.Table.ClickHeader(depth, null);
            // The first Depth click sorts ascending and is stored as the sort setting; a second
            // click reverses it.
            Assert.Equal("1,3,2", Numbers());
            Assert.Equal(Settings.SORT_SETTINGS.Depth_ASC, Settings.sortSetting);
            _list.Table.ClickHeader(depth, null);
            Assert.Equal("2,3,1", Numbers());
            Assert.Equal("DOWN", _list.Table.columns[depth].headerIcon);

            Click(0);
            // Rows now read 2, 3, 1, so row 0 is dive 2.
            Assert.Equal("2", Selected());
            Click(2, KeyCode.LeftControl);
            // Ctrl-clicking row 2 adds dive 1 after dive 2.
            Assert.Equal("2,1", Selected());
            Click(1, KeyCode.LeftShift);
            // Shift-click selects from the last clicked row, row 2, to row 1, giving dives 3 and
            // 1.
            Assert.Equal("3,1", Selected());
            Click(2, KeyCode.LeftControl);
            // A second Ctrl-click on row 2 takes dive 1 out again.
            Assert.Equal("3", Selected());

            Press(KeyCode.Home);
            // Home selects the first row (dive 2), Down the next (dive 3), and End the last (dive
            // 1).
            Assert.Equal("2", Selected());
            Press(KeyCode.DownArrow);
            Assert.Equal("3", Selected());
            Press(KeyCode.End);
            Assert.Equal("1", Selected());
            Press(KeyCode.UpArrow, KeyCode.LeftShift);
            // Shift+Up from the last row extends the selection to the row above.
            Assert.Equal("3,1", Selected());
        }

        [Fact]
        public void TypingAFilterNarrowsTheListAndClearingRestoresIt()
        {
            var filter = new GameObject("Filter").AddComponent<FilterDivesByText>();
            // The filter ignores case: "bay" matches dives 3 and 1.
            filter.FilterInputField.text = "bay";
            filter.OnFilterChanged();
            Assert.Equal("3,1", Numbers());

            var details = _store.GetDiveLog(_ids[1]).DiveLogDetails;
            details.Notes.Value = "edited while filtered out";
            _store.UpdateDiveLogDetails(details);
            // Editing the notes of a dive that is filtered out leaves it out.
            Eventually(() => Numbers() == "3,1");
            details.Location.Value = "Bay";
            _store.UpdateDiveLogDetails(details);
            // Once its location matches, dive 2 is added at the end of the list rather than in
            // sorted order.
            Eventually(() => Numbers() == "3,1,2");

            filter.FilterInputField.text = "";
            filter.OnFilterChanged();
            // Clearing the filter brings back all dives in the current sort order.
            Assert.Equal("3,2,1", Numbers());
        }

        /// <summary>A single dive's change reaches the table from a background task.</summary>
        private static void Eventually(System.Func<bool> condition)
        {
            // Polls up to 100 times, sleeping 20 ms and ticking a frame each time, for about 2 s
            // in all.
            for (var i = 0; i < 100 && !condition(); i++)
            {
                System.Threading.Thread.Sleep(20);
                FrameLoop.Tick();
            }
            Assert.True(condition());
        }
    }
}
