/*
 * Presents a setting's choices as a MaterialUI radio list dialog with confirm and cancel buttons.
 * Init only stores the title and choices. Interact builds a new dialog each time, so the radio
 * starts on the setting's current index, and then shows it. The confirmed index goes to the stored
 * callback, and Complete hides the most recently built dialog.
 */
using System;
using Assets.Scripts.UI.GUI.LanguageSource;
using MaterialUI;
using UnityEngine;

namespace Assets.Scripts.UI.GUI.CommonUI.SettingsSelection
{
    public class PromptWidgetMaterialUiIntSelectionRadio : MonoBehaviour, IPromptWidget
    {
        private string _title;
        private string[] _selectionList;
        private ImageData _icon;
        private DialogRadioList _dialog;
        private Action<int> _callback;

        public PromptWidgetMaterialUiIntSelectionRadio(string title, string[] list)
        {
            Init(title, list);
        }

        public void Init(string title, string[] list)
        {
            _title = title;
            _selectionList = list;
        }

        private void Build(int selectedIndex)
        {
            _dialog = DialogManager.CreateRadioList();
            // Cancel runs an empty action, so cancelling never reaches the stored callback.
            _dialog.Initialize(_selectionList, OnItemClick, LanguageSourceCommon.Confirm, _title, _icon, 
                () => {}, 
                LanguageSourceCommon.Cancel, selectedIndex);
        }
        public void Complete()
        {
            _dialog.Hide();
        }

        public void Interact(Action<int> selectionCallback, int selectedIndex)
        {
            _callback = selectionCallback;
            Build(selectedIndex);

            _dialog.Show();
        }

        private void OnItemClick(int value)
        {
            _callback.Invoke(value);
        }
    }

  
}
