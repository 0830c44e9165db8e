/*
 * Keeps a desktop dive-log table in step with the local cache, the selection state, sort settings
 * and paired dive computers. Initialize must run first: it stores the cache and selection state,
 * fetches the column component, subscribes to change events and starts the table, and until then
 * OnEnable does nothing. Each dive log becomes a DiveListTableData row, then a Datum via the
 * column component, keyed by its dive id as a string. Full refreshes clear and re-add every
 * filtered, sorted row, while partial invalidations split rows into update, insert and remove sets
 * on worker tasks and apply them in one batch.
 */
using Assets.Scripts.Extensions;
using Assets.Scripts.ManifestParser.Utility;
using Assets.Scripts.Persistence;
using Assets.Scripts.Persistence.LocalCache;
using Assets.Scripts.Profile;
using Assets.Scripts.UI.GUI.Table;
using Assets.Scripts.UI.ViewState;
using Assets.Scripts.Utility;
using SLS.Widgets.Table;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.UI.GUI.Desktop
{
    using Table = SLS.Widgets.Table.Table;

    public class DesktopDiveList : MonoBehaviour
    {
        /// <summary>
        /// Header icon strings for sort direction; OnHeaderClick toggles between these same two
        /// literals and Initialize passes "UP" to SetColumns.
        /// </summary>
        private const string ASC_ORDER = "UP";

        private const string DESC_ORDER = "DOWN";

        /// <summary>
        /// Static, so one component is shared by every instance; each Initialize replaces it with
        /// the component on ColumnComponentGameObject, which must implement IColumnComponent.
        /// </summary>
        private static IColumnComponent _columnComponent;

        public Table Table;

        public SelectableCallbackComponent TableSelectableCallbackComponent;

        public GameObject ColumnComponentGameObject;

        private ILocalCache _localCache;

        private SelectionState _selectionState;

        /// <summary>
        /// Set once a held key has passed the initial delay, so later repeats use the shorter
        /// interval; cleared when the key is released.
        /// </summary>
        private bool _isRepeatingNavigationKeyPress;

        private bool _isUserNavigating;

        /// <summary>
        /// The key whose hold drives repeating; only this key repeats and only its release ends the
        /// repeat, so pressing a second key takes over.
        /// </summary>
        private KeyCode _lastPressedKeyCode;

        /// <summary>
        /// Navigation keys mapped to selection moves: Down and Up step one row from the last
        /// selected row, Home and End jump to the first and last index. With an empty table End
        /// passes -1, which the target method never uses because it returns early when there are no
        /// rows.
        /// </summary>
        private static readonly Dictionary<KeyCode, Action<SelectionState, Table>> OnKeyCodeDownActionMap = new Dictionary<KeyCode, Action<SelectionState, Table>>
        {
            {
                KeyCode.DownArrow,
                delegate (SelectionState selectionState, Table table)
                {
                    DoKeyboardSelectionUpdateByDelta(selectionState, table, 1);
                }
            },
            {
                KeyCode.UpArrow,
                delegate (SelectionState selectionState, Table table)
                {
                    DoKeyboardSelectionUpdateByDelta(selectionState, table, -1);
                }
            },
            {
                KeyCode.Home,
                delegate (SelectionState selectionState, Table table)
                {
                    DoKeyboardSelectionUpdateToIndex(selectionState, table, 0);
                }
            },
            {
                KeyCode.End,
                delegate (SelectionState selectionState, Table table)
                {
                    DoKeyboardSelectionUpdateToIndex(selectionState, table, table.data.Count - 1);
                }
            }
        };

        /// <summary>
        /// Shared cache of paired computers, filled by PreCachePairedDiveComputers, on list changes
        /// and on profile switches; while it is null, PackageDiveLogAsTableRow asks
        /// PairedDiveComputers for the list on every row.
        /// </summary>
        private static IEnumerable<DiveComputer> _pairedDiveComputersCache;

        /// <summary>
        /// Time of the last navigation step, compared against the keystroke delays to pace repeats.
        /// </summary>
        private DateTime _lastNavigationTime { get; set; }

        public void OnEnable()
        {
            // The cache is only set in Initialize, so an enable before Initialize skips the
            // refresh.
            if (!(_localCache == null))
            {
                RefreshList();
                Table.Redraw();
            }
        }

        /// <summary>
        /// Order matters: the column component is fetched before SetColumns and before any row is
        /// composed, columns are set before Table.Initialize registers the click and header
        /// callbacks, and the render engine starts before the first RefreshList fills the data. The
        /// current selection is then applied so an existing selection shows at once.
        /// </summary>
        public void Initialize(ILocalCache localCache, SelectionState selectionState)
        {
            _localCache = localCache;
            _selectionState = selectionState;
            _columnComponent = ColumnComponentGameObject.GetComponent<IColumnComponent>();
            _localCache.Invalidated += RefreshList;
            Settings.SettingsChanged += RefreshList;
            _selectionState.OnFilterChanged += RefreshList;
            _selectionState.OnDivesSelected += OnDivesSelected;
            // On a paired-computer change the cache is reloaded before the rebuild, so the serial
            // column picks up the new friendly names.
            PairedDiveComputers.instance.OnListChanged += delegate
            {
                _pairedDiveComputersCache = PairedDiveComputers.instance.List();
                RefreshList();
            };
            Table.ResetTable();
            _columnComponent.SetColumns(Table, "UP");
            Table.Initialize(OnTableSelected, null, false, OnHeaderClick);
            Table.StartRenderEngine();
            RefreshList();
            TableSelectableCallbackComponent.OnUpdateSelectedActionCallback += TableOnUpdateSelected;
            OnDivesSelected(SelectionState.Instance.SelectedDives.ToList());
            // A profile switch only reloads the cache; existing rows keep their names until the
            // next refresh.
            ProfileController.OnProfileSwitch += delegate
            {
                _pairedDiveComputersCache = PairedDiveComputers.instance.List();
            };
        }

        /// <summary>
        /// Key navigation for the focused table. Nothing happens with no rows or with no current
        /// selection. A fresh press steps once and records the key and time; holding that key steps
        /// again whenever IsKeystrokeDelayPassed allows; releasing it resets the repeat state.
        /// </summary>
        public void TableOnUpdateSelected(BaseEventData eventData)
        {
            if (Table.data.Count == 0)
            {
                return;
            }
            if (SelectionState.Instance.SelectedDives == null || SelectionState.Instance.SelectedDives.Count == 0)
            {
                return;
            }
            foreach (KeyValuePair<KeyCode, Action<SelectionState, Table>> item in OnKeyCodeDownActionMap)
            {
                if (Input.GetKeyDown(item.Key))
                {
                    _lastNavigationTime = DateTime.Now;
                    _isUserNavigating = true;
                    _lastPressedKeyCode = item.Key;
                    item.Value(SelectionState.Instance, Table);
                }
                // On the frame of the press this hold check also sees the key, but the time was
                // just reset, so no second step happens. Example: holding Down steps at 0 s, again
                // at about 0.5 s, then about every 0.05 s.
                if (Input.GetKey(item.Key) && item.Key == _lastPressedKeyCode && KeyboardUtilities.IsKeystrokeDelayPassed(DateTime.Now, _lastNavigationTime, ref _isRepeatingNavigationKeyPress))
                {
                    _lastNavigationTime = DateTime.Now;
                    item.Value(SelectionState.Instance, Table);
                }
                // Checks the recorded key rather than the loop key, so a release is noticed
                // whichever map entry the loop is on.
                if (Input.GetKeyUp(_lastPressedKeyCode))
                {
                    _isUserNavigating = false;
                    _isRepeatingNavigationKeyPress = false;
                    _lastPressedKeyCode = KeyCode.None;
                }
            }
        }

        /// <summary>
        /// Rebuilds one row from a dive log and hands it to the table data's Update; the Datum
        /// overload below skips the packaging step.
        /// </summary>
        public void UpdateDiveListItem(DiveLog diveLog)
        {
            DiveListTableData diveListData = PackageDiveLogAsTableRow(diveLog);
            UpdateDiveListItem(diveListData);
        }

        public void UpdateDiveListItem(DiveListTableData diveLogTableData)
        {
            Datum row = _columnComponent.ComposeTableRow(diveLogTableData);
            Table.data.Update(row);
        }

        /// <summary>
        /// Invalidations flagged InvalidateAll get a synchronous full rebuild with the current
        /// filter; all others go to the incremental async refresh.
        /// </summary>
        private void RefreshList(object sender, InvalidateEvent<long> invalidateEvent)
        {
            if (invalidateEvent.InvalidateAll)
            {
                RefreshList(this, invalidateEvent, _selectionState.CurrentFilter);
            }
            else
            {
                RefreshListAsync(invalidateEvent);
            }
        }

        /// <summary>
        /// Per dirty id: a log gone from the cache removes its row, a row already present is
        /// replaced in place, and a new one is inserted at the top. No filter or sort is applied
        /// here.
        /// </summary>
        private void RefreshListSync(InvalidateEvent<long> invalidateEvent)
        {
            Stopwatch watch = Stopwatch.StartNew();
            foreach (long dirtyId in invalidateEvent.Ids)
            {
                DiveLog diveLog = _localCache.GetDiveLog(dirtyId);
                if (diveLog == null)
                {
                    Table.data.Remove(dirtyId.ToString());
                    continue;
                }
                int rowIndex = Table.data.IndexOf(dirtyId.ToString());
                DiveListTableData data = PackageDiveLogAsTableRow(diveLog);
                Datum row = _columnComponent.ComposeTableRow(data);
                if (rowIndex != -1)
                {
                    Table.data[rowIndex] = row;
                }
                else
                {
                    Table.data.Insert(0, row);
                }
            }
        }

        /// <summary>
        /// Incremental refresh. It reruns the full filtered and sorted query on a worker task,
        /// composes a Datum for every result, then on a second task splits the dirty ids into
        /// update, insert and remove sets, and finally applies all three with the NoFinish calls.
        /// </summary>
        private async void RefreshListAsync(InvalidateEvent<long> invalidateEvent)
        {
            // No dirty ids means nothing to do, and no query is run.
            if (!invalidateEvent.Ids.Any())
            {
                return;
            }
            List<DiveListTableData> diveListDataTable = null;
            // Sort settings are read here, before the worker task starts, and passed into it.
            Settings.SORT_SETTINGS sortSettings = Settings.sortSetting;
            Stopwatch watch = Stopwatch.StartNew();
            Task fetchDataTask = Task.Run(delegate
            {
                diveListDataTable = DiveListUtil.ProcessRefreshListProc(_localCache, sortSettings, _selectionState.CurrentFilter);
            });
            await Task.WhenAll(fetchDataTask);
            watch.Restart();
            // Every result is composed, not only the dirty ones, so the lookup below can pick
            // dirty ids out of the full filtered set.
            List<Datum> incomingDatum = diveListDataTable.Select(_columnComponent.ComposeTableRow).ToList();
            List<Datum> updateRows = new List<Datum>();
            List<Datum> insertRows = new List<Datum>();
            List<string> removeRows = new List<string>();
            watch.Restart();
            Task dataChangeTask = Task.Run(delegate
            {
                List<long> list = invalidateEvent.Ids.ToList();
                // Only incoming rows whose uid is a dirty id are kept, keyed by uid. A dirty id
                // that still exists in the cache but fails the current filter has no entry, and
                // its row leaves the list as a deleted one does.
                Dictionary<string, Datum> datumLookupByDirtyIds = (from x in incomingDatum.Where(delegate (Datum x)
                                                                   {
                                                                       // uid is parsed back into the dive id; this relies
                                                                       // on ComposeTableRow setting uid to the id as a
                                                                       // decimal string.
                                                                       long result = long.Parse(x.uid);
                                                                       return list.Contains(result);
                                                                   }).ToList()
                                                                   select x).ToDictionary((Datum key) => key.uid, (Datum key) => key);
                // Example: dirty ids 5 and 9, both in the cache and passing the filter, with only
                // 5 already in the table: row 5 goes to updates and row 9 to inserts, and where
                // row 9 lands is up to AddAllNoFinish.
                foreach (long dirtyId in invalidateEvent.Ids)
                {
                    DiveLog diveLog = _localCache.GetDiveLog(dirtyId);
                    if (diveLog == null || !datumLookupByDirtyIds.TryGetValue(dirtyId.ToString(), out Datum row))
                    {
                        removeRows.Add(dirtyId.ToString());
                        continue;
                    }
                    int rowIndex = Table.data.IndexOf(dirtyId.ToString());
                    if (rowIndex != -1)
                    {
                        updateRows.Add(row);
                    }
                    else
                    {
                        insertRows.Add(row);
                    }
                }
            });
            await Task.WhenAll(dataChangeTask);
            int rowsAffected = 0;
            watch.Restart();
            // Each NoFinish call returns its changed-row count; the rebuild runs once, and only if
            // some row changed.
            rowsAffected += Table.data.UpdateAllNoFinish(updateRows);
            watch.Restart();
            rowsAffected += Table.data.AddAllNoFinish(insertRows);
            watch.Restart();
            rowsAffected += Table.data.RemoveAllNoFinish(removeRows);
            watch.Restart();
            if (rowsAffected > 0)
            {
                Table.data.FinishAndRebuild();
            }
            LogManager.Trace($"RefreshAsyncFast Watch FinishDataChange[{rowsAffected}] {watch.ElapsedMilliseconds}");
        }

        /// <summary>
        /// Full replacement: runs the filtered, sorted query on a worker task, then clears the
        /// table data and adds every composed row, with no diffing against existing rows.
        /// </summary>
        private async void RefreshListAsyncFast(InvalidateEvent<long> invalidateEvent)
        {
            List<DiveListTableData> diveListDataTable = null;
            Settings.SORT_SETTINGS sortSettings = Settings.sortSetting;
            Stopwatch watch = Stopwatch.StartNew();
            Task fetchDataTask = Task.Run(delegate
            {
                diveListDataTable = DiveListUtil.ProcessRefreshListProc(_localCache, sortSettings, _selectionState.CurrentFilter);
            });
            await Task.WhenAll(fetchDataTask);
            watch.Restart();
            List<Datum> list = diveListDataTable.Select(_columnComponent.ComposeTableRow).ToList();
            watch.Restart();
            Table.data.Clear();
            Table.data.AddAll(list);
        }

        /// <summary>
        /// Full rebuild with the given filter, signalled as an InvalidateAll event.
        /// </summary>
        private void RefreshList(Func<DiveLog, bool> filterFunc)
        {
            RefreshList(this, new InvalidateEvent<long>
            {
                InvalidateAll = true
            }, filterFunc);
        }

        /// <summary>
        /// Full rebuild with the selection state's current filter.
        /// </summary>
        private void RefreshList()
        {
            RefreshList(this, new InvalidateEvent<long>
            {
                InvalidateAll = true
            }, _selectionState.CurrentFilter);
        }

        /// <summary>
        /// Full rebuild on the calling thread: fetches logs matching the filter, packages each,
        /// sorts by Settings.sortSetting, composes Datum rows, then clears and refills the table
        /// data.
        /// </summary>
        private void RefreshList(object sender, InvalidateEvent<long> eventArgs, Func<DiveLog, bool> filterFunc)
        {
            List<DiveLog> divelogListByFilter = _localCache.GetDiveLogList(filterFunc);
            Stopwatch watch = Stopwatch.StartNew();
            List<Datum> list = DiveListUtil.SortBySettings(Settings.sortSetting, divelogListByFilter.Select(PackageDiveLogAsTableRow).ToList()).Select(_columnComponent.ComposeTableRow).ToList();
            Table.data.Clear();
            Table.data.AddAll(list);
        }

        /// <summary>
        /// Lets the column component sort by the clicked column, flips that header icon between UP
        /// and DOWN (a column with no icon becomes UP, as null is not UP) and clears every other
        /// icon. The list is then rebuilt and the current selection re-applied, so highlighting and
        /// scroll follow the new row order.
        /// </summary>
        private void OnHeaderClick(Column column, PointerEventData arg2)
        {
            _columnComponent.SortBySelectedColumn(Table, column);
            foreach (Column column2 in Table.columns)
            {
                if (column == column2)
                {
                    column.headerIcon = ((column.headerIcon == "UP") ? "DOWN" : "UP");
                }
                else
                {
                    column2.headerIcon = null;
                }
            }
            RefreshList();
            OnDivesSelected(SelectionState.Instance.SelectedDives.ToList());
        }

        /// <summary>
        /// Highlights the given ids (an empty list clears highlighting) and scrolls to the last
        /// selected uid from SelectionState, not from the list passed in.
        /// </summary>
        private void OnDivesSelected(List<long> uids)
        {
            Table.SetSelected((uids.Count <= 0) ? new List<string>() : uids.Select((long x) => x.ToString()).ToList());
            Table.VerticalScrollTo(SelectionState.Instance.LastSelectedUid);
        }

        /// <summary>
        /// Sorts the list in place with DiveListUtil's comparer and returns the same list.
        /// </summary>
        private static IEnumerable<DiveListTableData> SortBySettings(Settings.SORT_SETTINGS setting, List<DiveListTableData> diveListTableData)
        {
            diveListTableData.Sort((DiveListTableData p1, DiveListTableData p2) => DiveListUtil.CompareDiveListTableData(p1, p2, setting));
            return diveListTableData;
        }

        /// <summary>
        /// Returns the dive ids of rows between two indices, both ends included, given in either
        /// order. Either index being -1 (row not found) gives an empty list. Example: from 7 to 3
        /// swaps to 3..7 and returns five ids. Both indices must lie within the list.
        /// </summary>
        private static List<long> SelectRangeFromSortedList(IReadOnlyList<Datum> sortedDiveList, int fromIndex, int toIndex)
        {
            if (fromIndex == -1 || toIndex == -1)
            {
                return new List<long>();
            }
            List<long> list = new List<long>();
            int lowIndex = fromIndex;
            int highIndex = toIndex;
            if (fromIndex > toIndex)
            {
                lowIndex = toIndex;
                highIndex = fromIndex;
            }
            for (int i = lowIndex; i <= highIndex; i++)
            {
                list.Add(long.Parse(sortedDiveList[i].uid));
            }
            return list;
        }

        /// <summary>
        /// Loads the paired computer list into the shared cache ahead of row building, saving one
        /// list call per row.
        /// </summary>
        public static void PreCachePairedDiveComputers()
        {
            _pairedDiveComputersCache = PairedDiveComputers.instance.List();
        }

        /// <summary>
        /// Takes the first paired computer whose serial number matches the log's; with no match it
        /// is null and the raw serial number is shown.
        /// </summary>
        public static DiveListTableData PackageDiveLogAsTableRow(DiveLog diveLog)
        {
            IEnumerable<DiveComputer> source = _pairedDiveComputersCache ?? PairedDiveComputers.instance.List();
            DiveComputer diveComputer = source.FirstOrDefault((DiveComputer x) => x.SerialNumber == diveLog.DiveLogDetails.SerialNumber);
            return PackageDiveLogAsTableRow(diveLog, diveComputer);
        }

        /// <summary>
        /// Builds the row data read by the column component. A missing site or location becomes an
        /// empty string, a negative product id shows "--" as model, and the serial column shows the
        /// paired computer's friendly name or serial when one was found.
        /// </summary>
        private static DiveListTableData PackageDiveLogAsTableRow(DiveLog diveLog, DiveComputer diveComputer)
        {
            string site = ((diveLog.DiveLogDetails.Site == null) ? "" : diveLog.DiveLogDetails.Site.Value);
            string location = ((diveLog.DiveLogDetails.Location == null) ? "" : diveLog.DiveLogDetails.Location.Value);
            float maxDiveDepth = diveLog.DiveLogFooter.MaxDiveDepth;
            int diveNumber;
            int diveTimeInSeconds = diveLog.DiveLogFooter.DiveTimeInSeconds;
            // A dive number that fails to parse leaves diveNumber at 0.
            int.TryParse(diveLog.DiveLogDetails.DiveNumber.Value, out diveNumber);
            DiveListTableData obj = new DiveListTableData
            {
                Id = diveLog.DiveID,
                DiveNumber = diveNumber,
                SerialNumber = ((diveComputer != null) ? diveComputer.FriendlyNameOrSerialNumber() : diveLog.DiveLogDetails.SerialNumber),
                Site = site,
                Location = location,
                Date = diveLog.DiveLogDetails.DiveDate,
                ComputerModel = ((diveLog.FinalLog.Product >= 0) ? diveLog.FinalLog.ProductName : "--"),
                DiveType = DiveLogHeader.GetModeName(diveLog.DiveLogHeader.Mode, diveLog.DiveLogHeader.OCRecSubMode, diveLog.GetLogVersion()),
                DiveLengthSeconds = diveTimeInSeconds
            };
            // Depth is stored converted to meters from the log's unit system, while the summary's
            // depth text is formatted by UnitFormatter from the raw value and unit system; the
            // summary puts the date on its first line and depth plus duration on the second.
            obj.Depth = UnitConverter.ToMeters(maxDiveDepth, diveLog.DiveLogHeader.DepthUnitSystem);
            obj.DiveSummary = Settings.FormatDateString(diveLog.DiveLogDetails.DiveDate) + "\n" + 
                UnitFormatter.AutomaticConverterString(maxDiveDepth, diveLog.DiveLogHeader.DepthUnitSystem, 1) + " " + 
                UnitFormatter.FriendlyTimeFromSeconds(diveTimeInSeconds);
            return obj;
        }

        /// <summary>
        /// Mouse selection; a null datum is ignored. Shift is checked first, so Shift with Control
        /// acts as a range select. With Shift and an anchor still in the table, the range from
        /// anchor to clicked row replaces the selection and the anchor stays; without one, the
        /// clicked row becomes anchor and sole selection. Without Shift the clicked row becomes the
        /// anchor, and Control toggles it in the current selection while a plain click selects only
        /// it.
        /// </summary>
        private void OnTableSelected(PointerEventData data, Datum datum, Column column)
        {
            if (datum != null)
            {
                long uid = long.Parse(datum.uid);
                if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                {
                    if (string.IsNullOrEmpty(SelectionState.Instance.SelectionAnchorUid) || !Table.data.Contains(SelectionState.Instance.SelectionAnchorUid))
                    {
                        SelectionState.Instance.SelectionAnchorUid = datum.uid;
                        SelectionState.Instance.LastSelectedUid = SelectionState.Instance.SelectionAnchorUid;
                        SelectionState.Instance.SelectedDives = new List<long>
                        {
                            uid
                        };
                    }
                    else
                    {
                        SelectionState.Instance.LastSelectedUid = uid.ToString();
                        List<long> selection = SelectRangeFromSortedList(Table.data.ToList(), Table.data.IndexOf(SelectionState.Instance.SelectionAnchorUid), Table.data.IndexOf(datum));
                        SelectionState.Instance.SelectedDives = selection;
                    }
                    return;
                }
                SelectionState.Instance.SelectionAnchorUid = datum.uid;
                SelectionState.Instance.LastSelectedUid = SelectionState.Instance.SelectionAnchorUid;
                if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
                {
                    // The existing list is changed and then assigned back, so the change goes
                    // through the SelectedDives setter.
                    List<long> list = SelectionState.Instance.SelectedDives;
                    if (list.Contains(uid))
                    {
                        list.Remove(uid);
                    }
                    else
                    {
                        list.Add(uid);
                    }
                    SelectionState.Instance.SelectedDives = list;
                }
                else
                {
                    SelectionState.Instance.SelectedDives = new List<long>
                    {
                        uid
                    };
                }
            }
        }

        /// <summary>
        /// Moves the selection by indexAdjustment rows from the last selected row. An empty table
        /// does nothing; with no selection the first row is selected whatever the direction. If the
        /// last selected uid is not found, IndexOf gives -1, so Down lands on row 0 and Up is
        /// clamped to row 0.
        /// </summary>
        private static void DoKeyboardSelectionUpdateByDelta(SelectionState selectionState, Table table, int indexAdjustment)
        {
            if (table.data.Count == 0)
            {
                return;
            }
            if (selectionState.SelectedDives.Count == 0)
            {
                Datum obj = table.data[0];
                selectionState.SelectionAnchorUid = obj.uid;
                selectionState.LastSelectedUid = selectionState.SelectionAnchorUid;
                selectionState.SelectedDives = new List<long>
                {
                    long.Parse(obj.uid)
                };
                return;
            }
            int destinationIndex = table.data.IndexOf(selectionState.LastSelectedUid) + indexAdjustment;
            DoKeyboardSelectionUpdateToIndex(selectionState, table, destinationIndex);
        }

        /// <summary>
        /// Moves the selection to destinationIndex, clamped to the row range: with 10 rows, 10
        /// becomes 9 and -1 becomes 0. With Shift held, a missing or vanished anchor resets the
        /// selection to the first row, not the destination; otherwise the range from anchor to
        /// destination is selected and the anchor kept. Without Shift the destination becomes
        /// anchor, last selected row and sole selection.
        /// </summary>
        private static void DoKeyboardSelectionUpdateToIndex(SelectionState selectionState, Table table, int destinationIndex)
        {
            if (table.data.Count == 0)
            {
                return;
            }
            int fromIndex = table.data.IndexOf(selectionState.SelectionAnchorUid);
            int index = Mathf.Clamp(destinationIndex, 0, table.data.Count - 1);
            string uid = table.data[index].uid;
            if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
            {
                if (string.IsNullOrEmpty(selectionState.SelectionAnchorUid) || !table.data.Contains(selectionState.SelectionAnchorUid))
                {
                    Datum obj = table.data[0];
                    selectionState.SelectionAnchorUid = obj.uid;
                    selectionState.LastSelectedUid = obj.uid;
                    selectionState.SelectedDives = new List<long>
                    {
                        long.Parse(obj.uid)
                    };
                    return;
                }
                selectionState.LastSelectedUid = uid;
                selectionState.SelectedDives = SelectRangeFromSortedList(table.data.ToList(), fromIndex, index);
            }
            else
            {
                selectionState.SelectionAnchorUid = uid;
                selectionState.LastSelectedUid = uid;
                selectionState.SelectedDives = new List<long>
                {
                    long.Parse(uid)
                };
            }
        }

        /// <summary>
        /// Column setup and row building for the table. ComposeTableRow must give each Datum a uid
        /// equal to the dive id as a decimal string, since this class parses uids with long.Parse
        /// and looks rows up by id.ToString().
        /// </summary>
        public interface IColumnComponent
        {
            void SetColumns(Table table, string headerIconStr);

            Datum ComposeTableRow(DiveListTableData data);

            void SortBySelectedColumn(Table table, Column sortColumn);
        }
    }
}
