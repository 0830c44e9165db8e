/*
 * Shows an on/off setting as a labelled row with a toggle, storing 1 for on and 0 for off in the
 * ISettingsProperty on the same GameObject. A click on the row button writes the opposite of the
 * toggle's current state. UpdateStateLabel then redraws both the state text and the toggle from
 * the stored value.
 */
using Assets.Scripts.UI.GUI.LanguageSource;
using MaterialUI;
using UnityEngine;
using UnityEngine.UI;


namespace Assets.Scripts.UI.GUI.CommonUI.SettingsSelection
{
    public class InputSwitchWidget : MonoBehaviour
    {
        [SerializeField] 
        private string _titleName;
        [SerializeField]
        private Text _label;
        [SerializeField]
        private Text _textState;
        [SerializeField] 
        private Button _button;
        [SerializeField] 
        private ToggleBase toggleBase;

        ISettingsProperty _settingsProperty;

	    // Use this for initialization
	    public void Start ()
	    {
            Init();
	    }

        public void Init()
        {
            _label.text = _titleName;
            
            _settingsProperty = transform.GetComponent<ISettingsProperty>();
            _label.text = _settingsProperty.Title;
            _titleName = _settingsProperty.Title;

            _button.onClick.AddListener(OnButtonClicked);
            UpdateStateLabel();
        }

        private void OnValueChange(bool isOn)
        {
            OnSelectionValue(isOn ? 1 : 0);
        }

        private void OnButtonClicked()
        {
           // Example: with the toggle on, a click stores 0, and UpdateStateLabel then turns the
           // toggle off.
           OnSelectionValue(toggleBase.toggle.isOn ? 0 : 1);
        }

        private void OnSelectionValue(int selectValue)
        {
            _settingsProperty.Value = selectValue;
            UpdateStateLabel();
        }

        private void UpdateStateLabel()
        {
            _textState.text = _settingsProperty.SelectionName ?? "";
            // Any positive stored value counts as on, not only 1.
            var isEnabled = _settingsProperty.Value > 0;
            toggleBase.toggle.isOn = isEnabled;

            if (isEnabled)
                toggleBase.TurnOn();
            else
                toggleBase.TurnOff();
        }
    }
}
