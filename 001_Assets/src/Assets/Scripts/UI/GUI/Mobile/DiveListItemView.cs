using System;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.GUI.Mobile
{
    /// <summary>
    /// One row of the mobile dive list. MobileDiveList rebinds it to another dive as the list
    /// scrolls; a tap on its button hands the bound dive to the click callback.
    /// </summary>
    public class DiveListItemView : MonoBehaviour
    {
        public Button Button;
        public Text DiveNumberText;
        public Text TopLeftText;
        public Text TopRightText;
        public Text BottomLeftText;
        public Text BottomRightText;

        private Action<MobileDiveListItemModel> _onClick;

        /// <summary>
        /// The dive this row shows.
        /// </summary>
        public MobileDiveListItemModel MobileDiveListModel { get; private set; }

        public RectTransform RectTransform
        {
            get { return GetComponent<RectTransform>(); }
        }

        public void Initialize(MobileDiveListItemModel model, Action<MobileDiveListItemModel> onClick)
        {
            if (_onClick == null)
            {
                Button.onClick.AddListener(() => _onClick(MobileDiveListModel));
            }

            MobileDiveListModel = model;
            _onClick = onClick;
            DiveNumberText.text = model.DiveNumberText;
            TopLeftText.text = model.TopLeftText;
            TopRightText.text = model.TopRightText;
            BottomLeftText.text = model.BottomLeftText;
            BottomRightText.text = model.BottomRightText;
        }
    }
}
