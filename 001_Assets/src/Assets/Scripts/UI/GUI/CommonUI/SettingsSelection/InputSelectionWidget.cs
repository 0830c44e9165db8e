/*
 * Shows one setting as a labelled row whose button opens a selection prompt and whose state text
 * names the current choice. Both the setting and the prompt are components on the same GameObject.
 * Init reads the title and choices from the ISettingsProperty, hands them to the IPromptWidget and
 * wires the button. A pick comes back through OnSelectionValue, which writes the index to the
 * setting, refreshes the state text and calls the prompt's Complete. SetEnable greys the row and
 * blocks clicks.
 */
using Assets.Scripts.UI.GUI.LanguageSource;
using MaterialUI;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;


namespace Assets.Scripts.UI.GUI.CommonUI.SettingsSelection
{
    public class InputSelectionWidget : MonoBehaviour
    {
        [SerializeField]
        private Text _label;
        [SerializeField]
        private Text _textState;
        [SerializeField] 
        private VectorImage _chevronIndicatorImage;
        [SerializeField] 
        private Button _button;
        [SerializeField] 
        private Color _labelDisableColour;

        private string _titleName;
        private Color _labelBaseColour;
        private Color _stateBaseColour;
        private Color _baseChevronIndicatorColour;

        IPromptWidget _promptWidget;
        ISettingsProperty _settingsProperty;

        /// <summary>
        /// Captures the prefab colours before SetEnable can change them, so re-enabling restores
        /// the original look.
        /// </summary>
        public void Awake()
        {
            _labelBaseColour = _label.color;
            _stateBaseColour = _textState.color;
            _baseChevronIndicatorColour = _chevronIndicatorImage.color;
        }

	    // Use this for initialization
	    public void Start ()
	    {
            Init();
	    }

        /// <summary>
        /// Each call adds another click listener, so it should run once per widget. If this
        /// GameObject has no ISettingsProperty or IPromptWidget, the lines that use them throw.
        /// </summary>
        public void Init()
        {
            _settingsProperty = transform.GetComponent<ISettingsProperty>();
            _label.text = _settingsProperty.Title;
            _titleName = _settingsProperty.Title;

            _promptWidget = transform.GetComponent<IPromptWidget>();
            _promptWidget.Init(_titleName, _settingsProperty.SelectionList);
            _button.onClick.AddListener(OnButtonClicked);
            UpdateStateLabel();
        }

        private void OnButtonClicked()
        {
            _promptWidget.Interact(OnSelectionValue, _settingsProperty.Value);
        }

        private void OnSelectionValue(int selectedIndex)
        {
            // A negative index means no choice was made, so the setting is left untouched and
            // Complete is not called.
            if (selectedIndex < 0)
                return;

            _settingsProperty.Value = selectedIndex;
            UpdateStateLabel();
            _promptWidget.Complete();
        }

        private void UpdateStateLabel()
        {
            _textState.text = _settingsProperty.SelectionName ?? "";
        }

        public void SetEnable(bool enableState)
        {
            _button.interactable = enableState;
            // The disabled state paints the label, the state text and the chevron with the single
            // disable colour.
            _label.color = enableState ? _labelBaseColour : _labelDisableColour;
            _textState.color = enableState ? _stateBaseColour : _labelDisableColour;
            _chevronIndicatorImage.color = enableState ? _baseChevronIndicatorColour : _labelDisableColour;
        }
    }
}
