/*
 * Presents a setting's choices in a MaterialUI dropdown assigned in the inspector. Init turns each
 * choice string into an option with no icon or action and attaches OnItemClick to the dropdown's
 * item-selected event. Interact stores the caller's callback and shows the dropdown, and each
 * picked index is passed straight to that callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MaterialUI;
using UnityEngine;
using UnityEngine.Serialization;

namespace Assets.Scripts.UI.GUI.CommonUI.SettingsSelection
{
    public class PromptWidgetMaterialUiIntDropdown : MonoBehaviour, IPromptWidget
    {
        private string _title;
        private string[] _selectionList;
        private ImageData _icon;

        private Action<int> _callback;

        [SerializeField] 
        private MaterialDropdown _materialDropdown;

        public PromptWidgetMaterialUiIntDropdown(string title, string[] list)
        {
            Init(title, list);
        }

        public void Init(string title, string[] list)
        {
            _title = title;
            _selectionList = list;

            var options = new OptionDataList();
            var selectedList = _selectionList.Select((item) => new OptionData(item, null, (Action) null));
            options.options.AddRange(selectedList);

            _materialDropdown.optionDataList = options;
            _materialDropdown.highlightCurrentlySelected = true; 
            // The listener is added on every Init call, so after repeated calls each pick runs
            // OnItemClick once per call.
            _materialDropdown.onItemSelected.AddListener(this.OnItemClick);
        }

        public void Complete()
        {
            _materialDropdown.Show();
        }

        public void Interact(Action<int> selectionCallback, int selectedIndex)
        {
            _callback = selectionCallback;

           _materialDropdown.Show();
        }

        private void OnItemClick(int value)
        {
            // A pick before any Interact finds no stored callback and throws.
            _callback.Invoke(value);
        }
    }

  
}
