// Stand-in for the SLS.Widgets.Table asset package (a data table widget). Nothing is drawn: the
// table keeps its columns and rows in order and calls back on a cell or header click, which a test
// or the host makes with ClickCell / ClickHeader (the press focuses the table's selectable first).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SLS.Widgets.Table
{
    public class Column
    {
        public enum HorAlignment
        {
            LEFT,
            CENTER,
            RIGHT
        }

        public string header;
        public string headerIcon;
        public float minWidth;
        public float maxWidth;
        public HorAlignment horAlignment = HorAlignment.LEFT;
    }

    /// <summary>One row: its unique id and its cells in column order.</summary>
    public class Datum
    {
        public string uid;
        public readonly List<string> elements = new List<string>();

        public static Datum Body(string uid)
        {
            return new Datum { uid = uid };
        }
    }

    /// <summary>The rows in display order, found by uid. The NoFinish calls batch changes that
    /// FinishAndRebuild then shows.</summary>
    public class DatumList : IEnumerable<Datum>
    {
        private readonly List<Datum> _rows = new List<Datum>();

        public int Count
        {
            get { return _rows.Count; }
        }

        public Datum this[int index]
        {
            get { return _rows[index]; }
            set { _rows[index] = value; }
        }

        public int IndexOf(string uid)
        {
            return _rows.FindIndex(d => d.uid == uid);
        }

        public int IndexOf(Datum datum)
        {
            return _rows.IndexOf(datum);
        }

        public bool Contains(string uid)
        {
            return IndexOf(uid) >= 0;
        }

        public void Add(Datum datum, bool rebuild = true)
        {
            _rows.Add(datum);
        }

        public void AddAll(List<Datum> data)
        {
            _rows.AddRange(data);
        }

        public int AddAllNoFinish(List<Datum> data)
        {
            _rows.AddRange(data);
            return data.Count;
        }

        public void Insert(int index, Datum datum)
        {
            _rows.Insert(index, datum);
        }

        /// <summary>Replaces the row with the same uid.</summary>
        public void Update(Datum datum)
        {
            var index = IndexOf(datum.uid);
            if (index >= 0) _rows[index] = datum;
        }

        public int UpdateAllNoFinish(List<Datum> data)
        {
            var updated = data.Count(d => IndexOf(d.uid) >= 0);
            data.ForEach(Update);
            return updated;
        }

        public void Remove(string uid)
        {
            _rows.RemoveAll(d => d.uid == uid);
        }

        public int RemoveAllNoFinish(List<string> uids)
        {
            return _rows.RemoveAll(d => uids.Contains(d.uid));
        }

        public void Clear()
        {
            _rows.Clear();
        }

        /// <summary>Nothing is drawn, so the batched rows are already what the table holds.</summary>
        public void FinishAndRebuild()
        {
        }

        public IEnumerator<Datum> GetEnumerator()
        {
            return _rows.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class Table : MonoBehaviour
    {
        public List<Column> columns = new List<Column>();
        public DatumList data = new DatumList();
        private Action<PointerEventData, Datum, Column> _onCellSelect;
        private Action<Column, PointerEventData> _onHeaderClick;

        /// <summary>The uids of the rows shown as selected.</summary>
        public List<string> selectedUids { get; private set; } = new List<string>();

        public void ResetTable()
        {
            columns.Clear();
            data.Clear();
            selectedUids = new List<string>();
        }

        public Column AddTextColumn(string header, string headerIcon, float minWidth, float maxWidth)
        {
            var column = new Column { header = header, headerIcon = headerIcon, minWidth = minWidth, maxWidth = maxWidth };
            columns.Add(column);
            return column;
        }

        /// <summary>Takes the cell-select callback, a cell-hover callback (never called: there is no
        /// pointer), whether the header sticks, and the header-click callback.</summary>
        public void Initialize(Action<PointerEventData, Datum, Column> onCellSelect, Action<Datum, Column> onCellHover, bool stickyHeader, Action<Column, PointerEventData> onHeaderClick)
        {
            _onCellSelect = onCellSelect;
            _onHeaderClick = onHeaderClick;
        }

        /// <summary>Nothing is drawn: the rows are shown from the data whenever they are read.</summary>
        public void StartRenderEngine()
        {
        }

        public void Redraw()
        {
        }

        public void SetSelected(List<string> uids)
        {
            selectedUids = uids;
        }

        /// <summary>Nothing is drawn, so there is no scroll position to move.</summary>
        public void VerticalScrollTo(string uid)
        {
        }

        /// <summary>The user clicks a cell.</summary>
        public void ClickCell(int row, int column, PointerEventData eventData)
        {
            Press(eventData);
            _onCellSelect?.Invoke(eventData, data[row], columns[column]);
        }

        /// <summary>The user clicks a column header.</summary>
        public void ClickHeader(int column, PointerEventData eventData)
        {
            Press(eventData);
            _onHeaderClick?.Invoke(columns[column], eventData);
        }

        /// <summary>As in the engine, the press gives the focus to the nearest selectable on the
        /// table or above it.</summary>
        private void Press(PointerEventData eventData)
        {
            var selectable = GetComponentInParent<Selectable>();
            if (selectable != null && selectable.IsInteractable()) EventSystem.current?.SetSelectedGameObject(selectable.gameObject, eventData);
        }
    }
}
