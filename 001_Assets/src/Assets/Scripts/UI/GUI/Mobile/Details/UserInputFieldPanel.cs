using System;
using Assets.Scripts.Autocomplete.Controller.Mobile;
using Assets.Scripts.Autocomplete.View.Common;
using Assets.Scripts.UI.DiveDetails;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.GUI.Mobile.Details
{
    /// <summary>
    /// The mobile popup editor of one detail field: it opens over the screen with the field's
    /// title and text, lists the earlier values of an autocomplete field while the user types,
    /// and hands the edited text back on OK, or a cancel.
    /// </summary>
    public class UserInputFieldPanel : MonoBehaviour
    {
        public Text TitleText;
        public InputField InputField;
        public Button OkButton;
        public Button CancelButton;

        /// <summary>
        /// Where the suggestions come from; none are shown without it.
        /// </summary>
        public MobileAutoCompleteController AutoCompleteController { get; set; }

        public SuggestionsListView SuggestionsView { get; private set; }

        private InputFieldData _fieldData;
        private Action<InputFieldUserResult> _callback;
        private bool _isWired;
        private bool _isOpening;

        /// <summary>
        /// Opens the editor on the field's current text; callback gets the result once.
        /// </summary>
        public void RequestString(InputFieldData fieldData, Action<InputFieldUserResult> callback)
        {
            if (!_isWired)
            {
                _isWired = true;
                OkButton.onClick.AddListener(() => Finish(InputFieldUserResult.ACTION_OK));
                CancelButton.onClick.AddListener(() => Finish(InputFieldUserResult.ACTION_CANCEL));
                SuggestionsView = SuggestionsListView.Create(transform, suggestion =>
                {
                    InputField.text = suggestion;
                    SuggestionsView.Hide();
                });
                InputField.onValueChanged.AddListener(OnTextChanged);
            }

            _fieldData = fieldData;
            _callback = callback;
            TitleText.text = fieldData.Title;
            PrepareInputField(InputField);
            _isOpening = true;
            InputField.text = fieldData.InputField.text;
            _isOpening = false;
            SuggestionsView.Hide();
            gameObject.SetActive(true);
            InputField.ActivateInputField();
        }

        protected virtual void PrepareInputField(InputField inputField)
        {
            inputField.lineType = InputField.LineType.SingleLine;
        }

        private void OnTextChanged(string text)
        {
            if (_isOpening || AutoCompleteController == null)
            {
                return;
            }

            SuggestionsView.ShowSuggestions(AutoCompleteController.GetSuggestions(_fieldData.FieldName, text));
        }

        private void Finish(int userAction)
        {
            gameObject.SetActive(false);
            var callback = _callback;
            _callback = null;
            callback?.Invoke(new InputFieldUserResult
            {
                FieldData = _fieldData,
                UserAction = userAction,
                Value = InputField.text
            });
        }
    }
}
