/*
 * Shows a long, sorted dive list using a small pool of reused row views. The scroll content is
 * sized for every item, but only about two viewports' worth of rows exist; these are rebound to
 * models and repositioned as the user scrolls. Initialize sorts the incoming list by the global
 * sort setting, appends it, sizes the content, builds the pool and binds it. Update runs each
 * frame and rebinds only when the first pooled row no longer shows the model at the first visible
 * index. Deinitialize empties the models and hides the rows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MaterialUI;
using Object = UnityEngine.Object;

namespace Assets.Scripts.UI.GUI.Mobile
{
    public class MobileDiveList : MonoBehaviour
    {
        /// <summary>
        /// Called with the clicked row's DiveID.
        /// </summary>
        private Action<long> _onItemClick;

        public GameObject DiveListItemGameObjectTemplate;

        public ScrollRect ScrollRect;

        /// <summary>
        /// Pool of reused rows; row i shows model FirstVisibleIndex() + i.
        /// </summary>
        private List<DiveListItemView> _windowedClickableOptions = new List<DiveListItemView>();

        /// <summary>
        /// Sorted models in display order; every row binding indexes into this list.
        /// </summary>
        private List<MobileDiveListItemModel> _mobileDiveListVoList = new List<MobileDiveListItemModel>();

        /// <summary>
        /// Items are appended to the existing model list, so Deinitialize must run first to avoid
        /// duplicates.
        /// </summary>
        public void Initialize(List<MobileDiveListItemModel> mobileDiveListVoList, Action<long> onItemClick,
            string titleText, ImageData icon, int visualItemsInDiveList = 30)
        {
            _onItemClick = onItemClick;

            // Sorts the caller's list in place, so the caller sees the new order too.
            mobileDiveListVoList.Sort(GetCurrentSortMethod);
            
            foreach(var item in mobileDiveListVoList)
            {
                _mobileDiveListVoList.Add(item);
            }

            var itemHeight = DiveListItemGameObjectTemplate.GetComponent<RectTransform>().rect.height;
            // Content height covers the whole list, e.g. 100 dives of 120 px give 12000 px, so the
            // scrollbar spans everything though few rows exist.
            ScrollRect.content.sizeDelta = new Vector2(ScrollRect.content.sizeDelta.x, itemHeight * _mobileDiveListVoList.Count);

            // Ceiling happens before the cast and the doubling: a 600 px viewport with 120 px rows
            // gives 5 rows, so 10 pooled rows; a zero-height viewport falls back to
            // visualItemsInDiveList.
            int onScreenItems = (int)Math.Ceiling(ScrollRect.viewport.rect.height / itemHeight) * 2;
            if (onScreenItems == 0){
                onScreenItems = visualItemsInDiveList;
            }

            // The pool is rebuilt only when it is not larger than needed; it holds min(count,
            // onScreenItems) rows, e.g. 3 rows for 3 dives.
            if (_windowedClickableOptions.Count <= onScreenItems)
            {
                foreach (DiveListItemView oldItem in _windowedClickableOptions)
                {
                    Object.Destroy(oldItem.gameObject);
                }
                _windowedClickableOptions = new List<DiveListItemView>();
                for (int i = 0; i < Math.Min(_mobileDiveListVoList.Count, onScreenItems); i++)
                {
                    _windowedClickableOptions.Add(InstantiateDiveListItem(i));
                }
            }

            ScrollWindow();
        }

        /// <summary>
        /// Reads the global Settings.sortSetting; descending cases swap the operands, and every
        /// text-based sort and None fall back to dive number descending.
        /// </summary>
        private static int GetCurrentSortMethod(MobileDiveListItemModel data1, MobileDiveListItemModel data2){
            switch(Settings.sortSetting){
                case Settings.SORT_SETTINGS.Number_DESC:
                    return data2.DiveNumber.CompareTo(data1.DiveNumber);
                case Settings.SORT_SETTINGS.Number_ASC:
                    return data1.DiveNumber.CompareTo(data2.DiveNumber);
                case Settings.SORT_SETTINGS.Date_DESC:
                    return data2.Date.CompareTo(data1.Date);
                case Settings.SORT_SETTINGS.Date_ASC:
                    return data1.Date.CompareTo(data2.Date);
                case Settings.SORT_SETTINGS.Depth_DESC:
                    return data2.Depth.CompareTo(data1.Depth);
                case Settings.SORT_SETTINGS.Depth_ASC:
                    return data1.Depth.CompareTo(data2.Depth);
                case Settings.SORT_SETTINGS.DiveLength_DESC:
                    return data2.DiveTime.CompareTo(data1.DiveTime);
                case Settings.SORT_SETTINGS.DiveLength_ASC:
                    return data1.DiveTime.CompareTo(data2.DiveTime);
                case Settings.SORT_SETTINGS.Location_ASC:
                case Settings.SORT_SETTINGS.Site_ASC:
                case Settings.SORT_SETTINGS.Site_DESC:
                case Settings.SORT_SETTINGS.DiveComputer_ASC:
                case Settings.SORT_SETTINGS.DiveComputer_DESC:
                case Settings.SORT_SETTINGS.Model_ASC:
                case Settings.SORT_SETTINGS.Model_DESC:
                case Settings.SORT_SETTINGS.DiveType_ASC:
                case Settings.SORT_SETTINGS.DiveType_DESC:
                case Settings.SORT_SETTINGS.None:
                default:
                    return data2.DiveNumber.CompareTo(data1.DiveNumber);
            }
        }

        /// <summary>
        /// Hides rows without destroying them or clearing the pool, so the next Initialize can
        /// reuse or rebuild it.
        /// </summary>
        public void Deinitialize()
        {
            // Inactive ones included: the list refreshes while its window is closed too.
            DiveListItemView[] listItems = gameObject.GetComponentsInChildren<DiveListItemView>(true);
            
            _mobileDiveListVoList = new List<MobileDiveListItemModel>();
            
            foreach (DiveListItemView diveListItem in listItems)
            {
                diveListItem.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Zeroing the horizontal offsets stretches the row to the content width; its vertical
        /// position is set later by ScrollWindow.
        /// </summary>
        private DiveListItemView InstantiateDiveListItem(int diveVoIndex)
        {
            var diveItem =
                Object.Instantiate(DiveListItemGameObjectTemplate).GetComponent<DiveListItemView>();
            diveItem.RectTransform.SetParent(ScrollRect.content.transform);
            diveItem.RectTransform.offsetMin = new Vector2(0,diveItem.RectTransform.offsetMin.y);
            diveItem.RectTransform.offsetMax = new Vector2(0,diveItem.RectTransform.offsetMax.y);
            diveItem.gameObject.SetActive(true);
            var listDiveVo = _mobileDiveListVoList[diveVoIndex];

            diveItem.Initialize(listDiveVo,
                vo =>
                {
                    _onItemClick.InvokeIfNotNull(vo.DiveID);
                });

            return diveItem;
        }

        /// <summary>
        /// The early returns skip frames with no rows or no models, which also keeps the firstIndex
        /// lookup below from running on an empty list.
        /// </summary>
        public void Update(){
            if(_windowedClickableOptions == null || _mobileDiveListVoList == null) return;
            if(_windowedClickableOptions.Count == 0 || _mobileDiveListVoList.Count == 0) return;

            var firstIndex = FirstVisibleIndex();

            //There are no items to be rendered
            if(_mobileDiveListVoList.Count == 0) return;

            // Compares model references: if the top row already shows the model at firstIndex, the
            // window has not moved and nothing is rebound.
            if(_windowedClickableOptions[0].MobileDiveListModel == _mobileDiveListVoList[firstIndex]) return;

            ScrollWindow();
        }

        /// <summary>
        /// Keeps a buffer of four rows above the view, clamped at 0: content y 1000 with 120 px
        /// rows gives floor(8.33) - 4 = 4.
        /// </summary>
        private int FirstVisibleIndex(){
            var itemHeight = DiveListItemGameObjectTemplate.GetComponent<RectTransform>().rect.height;
            var scrollY = ScrollRect.content.transform.localPosition.y;

            return Math.Max(0, (int)Mathf.Floor(scrollY / itemHeight) - 4);
        }

        /// <summary>
        /// Binds pool row i to model firstIndex + i and places it at y = -(firstIndex + i + 1) *
        /// itemHeight, e.g. firstIndex 4, i 0, 120 px gives -600. Rows past the list end keep their
        /// previous binding.
        /// </summary>
        private void ScrollWindow()
        {
            var itemHeight = DiveListItemGameObjectTemplate.GetComponent<RectTransform>().rect.height;
            var firstIndex = FirstVisibleIndex();
            // Stops when the scroll position points past the end of the list, e.g. after the list
            // has shrunk.
            if(firstIndex >= _mobileDiveListVoList.Count || firstIndex < 0) return;

            for(int i = 0; i < _windowedClickableOptions.Count; i++)
            {
                if(firstIndex + i >= _mobileDiveListVoList.Count){
                    break;
                }
                DiveListItemView diveListitem = _windowedClickableOptions[i];
                MobileDiveListItemModel diveListVo = _mobileDiveListVoList[firstIndex + i];
                diveListitem.Initialize(
                    diveListVo,
                    (vo) =>
                    {
                        _onItemClick.InvokeIfNotNull(vo.DiveID);
                    });
                diveListitem.gameObject.SetActive(true);
                diveListitem.transform.localPosition = new Vector3(diveListitem.transform.localPosition.x, -1 * firstIndex * itemHeight - (itemHeight*i) - (itemHeight));
            }
        }
    }
}
