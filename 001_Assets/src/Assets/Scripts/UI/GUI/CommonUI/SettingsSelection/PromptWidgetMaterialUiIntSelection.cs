/*
 * Presents a setting's choices as a MaterialUI simple list dialog. Init builds the dialog once
 * from the choice strings, with OnItemClick as its item handler. Interact stores the caller's
 * callback and shows the dialog, a picked index goes to that callback, and Complete hides the
 * dialog after the caller has stored the value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.UI.GUI.LanguageSource;
using MaterialUI;
using UnityEngine;

namespace Assets.Scripts.UI.GUI.CommonUI.SettingsSelection
{
    public class PromptWidgetMaterialUiIntSelection : MonoBehaviour, IPromptWidget
    {
        private string _title;
        private string[] _selectionList;
        private ImageData _icon;
        private DialogSimpleList _dialog;
        private Action<int> _callback;

        public PromptWidgetMaterialUiIntSelection(string title, string[] list)
        {
            Init(title, list);
        }

        public void Init(string title, string[] list)
        {
            _title = title;
            _selectionList = list;
            _dialog = DialogManager.CreateSimpleList();

            var options = new OptionDataList();
            var selectedList = _selectionList.Select((item) => new OptionData(item, null, (Action) null));
            options.options.AddRange(selectedList);

            _dialog.Initialize(options, OnItemClick, _title, _icon);
            // Because hiding keeps the dialog alive, a later Interact after Complete reuses the
            // same instance.
            _dialog.destroyOnHide = false;
        }

        public void Complete()
        {
            _dialog.Hide();
        }

        public void Interact(Action<int> selectionCallback, int selectedIndex)
        {
            _callback = selectionCallback;

            _dialog.Show();
        }

        private void OnItemClick(int value)
        {
            _callback.Invoke(value);
        }
    }

  
}
