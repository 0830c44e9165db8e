/*
 * Shows the current choice name of the ISettingsProperty on the same GameObject as read-only text,
 * refreshed on every Settings change.
 */
using Assets.Scripts.UI.GUI.LanguageSource;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.GUI.CommonUI.SettingsSelection
{
    public class SettingPropertyStatusWidget : MonoBehaviour
    {
        [SerializeField]
        private Text _textState;

        ISettingsProperty _settingsProperty;

        // Use this for initialization
        public void Start ()
	    {
	        // The property is fetched before Init because UpdateStateLabel reads it straight away.
	        _settingsProperty = GetComponent<ISettingsProperty>();
            Init();
	    }

        public void Init()
        {
            UpdateStateLabel();
            // Subscribes once per Init call; unsubscribed in OnDestroy.
            Settings.SettingsChanged += UpdateStateLabel;
        }

        private void OnDestroy()
        {
            Settings.SettingsChanged -= UpdateStateLabel;
        }

        private void UpdateStateLabel()
        {
            _textState.text = _settingsProperty.SelectionName ?? "";
        }
    }
}
