using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Assets.Scripts.Persistence.LocalCache;
using Assets.Scripts.UI.GUI.CommonUI.SettingsSelection;
using Assets.Scripts.UI.ViewState;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
    /// <summary>
    /// Shared helpers of the dive detail views: filling widgets without raising their edit
    /// callbacks, and the edit actions that write one detail field of the selected dive to the
    /// local cache.
    /// </summary>
    public static class DetailsUiHelper
    {
        /// <summary>
        /// Set while a field is filled from the model, so its autosave timer ignores the change.
        /// </summary>
        private static bool _updatingUnattended;

        /// <summary>
        /// When each field with a running autosave timer is due to save.
        /// </summary>
        private static readonly Dictionary<InputField, float> _autoSaveDueTimes = new Dictionary<InputField, float>();

        /// <summary>
        /// Gives the dropdown the options (unless it holds them already) and selects the one whose
        /// text matches value (case and surrounding spaces ignored), the blank first option when
        /// none does, without raising onValueChanged.
        /// </summary>
        public static void SetupDropdown(Dropdown dropdown, List<string> options, string value)
        {
            if (!dropdown.options.Select(option => option.text).SequenceEqual(options))
            {
                dropdown.ClearOptions();
                dropdown.AddOptions(options);
            }

            var wanted = (value ?? "").Trim();
            var index = options.FindIndex(option => string.Equals(option.Trim(), wanted, StringComparison.OrdinalIgnoreCase));
            dropdown.SetValueWithoutNotify(Math.Max(index, 0));
        }

        public static void SetInteractables(bool interactable, params Selectable[] selectables)
        {
            foreach (var selectable in selectables)
            {
                selectable.interactable = interactable;
            }
        }

        /// <summary>
        /// Shows value in the field unless the user is editing it (the field has the focus); its
        /// autosave timer is not started by this change.
        /// </summary>
        public static void UpdateUnattendedInputField(InputField inputField, string value)
        {
            if (EventSystem.current != null && ReferenceEquals(EventSystem.current.currentSelectedGameObject, inputField.gameObject))
            {
                return;
            }

            _updatingUnattended = true;
            try
            {
                inputField.text = value ?? "";
            }
            finally
            {
                _updatingUnattended = false;
            }
        }

        /// <summary>
        /// An edit action for the exactly one selected dive: the value goes into the node picked
        /// by getXmlNodeAction with a new timestamp, and the details are written to the cache. An
        /// unchanged value (null counted as "") writes nothing.
        /// </summary>
        public static Action<string> GenerateOnEditedActionForXmlNode(ILocalCache localCache, SelectionState selectionState,
            Func<DiveLog, XMLNode> getXmlNodeAction)
        {
            return editedValue =>
            {
                if (selectionState.SelectedDives.Count != 1)
                {
                    return;
                }

                var diveLog = localCache.GetDiveLog(selectionState.SelectedDives[0]);
                if (diveLog == null)
                {
                    return;
                }

                var xmlNode = getXmlNodeAction(diveLog);
                if ((xmlNode.Value ?? "") == (editedValue ?? ""))
                {
                    return;
                }

                xmlNode.Value = editedValue;
                xmlNode.UpdateTimestamp();
                diveLog.DiveLogDetails.UpdateMainTimestamp();
                localCache.UpdateDiveLogDetails(diveLog.DiveLogDetails);
            };
        }

        /// <summary>
        /// Typed characters that XML can't hold (the details are stored as XML text) are dropped.
        /// </summary>
        public static void AddOnValidateInputActionsTo(params InputField[] inputFields)
        {
            foreach (var inputField in inputFields)
            {
                inputField.onValidateInput = (text, charIndex, addedChar) => XmlConvert.IsXmlChar(addedChar) ? addedChar : '\0';
            }
        }

        /// <summary>
        /// While the user types, the field ends its edit (onEndEdit, which saves it) once the
        /// autosave delay of Settings has passed since the last change; "Never" turns this off.
        /// </summary>
        public static void AddAutoSaveTimerForOnValueChanged(InputField inputField)
        {
            inputField.onValueChanged.AddListener(value =>
            {
                var delaySeconds = SettingsSelectionDisplayInformation.AutoSaveNoteDelayData.TimeSecondsFromIndex(Settings.AutoSaveNoteIntervalIndex);
                if (_updatingUnattended || delaySeconds < 0 || !inputField.gameObject.activeInHierarchy)
                {
                    return;
                }

                var timerRunning = _autoSaveDueTimes.ContainsKey(inputField);
                _autoSaveDueTimes[inputField] = Time.time + delaySeconds;
                if (!timerRunning)
                {
                    inputField.StartCoroutine(AutoSaveWhenDue(inputField));
                }
            });
        }

        private static IEnumerator AutoSaveWhenDue(InputField inputField)
        {
            while (Time.time < _autoSaveDueTimes[inputField])
            {
                yield return null;
            }

            _autoSaveDueTimes.Remove(inputField);
            inputField.onEndEdit.Invoke(inputField.text);
        }
    }
}
