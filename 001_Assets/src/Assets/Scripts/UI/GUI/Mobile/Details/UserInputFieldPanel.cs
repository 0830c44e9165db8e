using System;
using Assets.Scripts.UI.DiveDetails;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.GUI.Mobile.Details
{
    /// <summary>
    /// The mobile popup editor of one detail field: it opens over the screen with the field's
    /// title and text, and hands the edited text back on OK, or a cancel.
    /// </summary>
    public class UserInputFieldPanel : MonoBehaviour
    {
        public Text TitleText;
        public InputField InputField;
        public Button OkButton;
        public Button CancelButton;

        private InputFieldData _fieldData;
        private Action<InputFieldUserResult> _callback;
        private bool _buttonsWired;

        /// <summary>
        /// Opens the editor on the field's current text; callback gets the result once.
        /// </summary>
        public void RequestString(InputFieldData fieldData, Action<InputFieldUserResult> callback)
        {
            if (!_buttonsWired)
            {
                _buttonsWired = true;
                OkButton.onClick.AddListener(() => Finish(InputFieldUserResult.ACTION_OK));
                CancelButton.onClick.AddListener(() => Finish(InputFieldUserResult.ACTION_CANCEL));
            }

            _fieldData = fieldData;
            _callback = callback;
            TitleText.text = fieldData.Title;
            PrepareInputField(InputField);
            InputField.text = fieldData.InputField.text;
            gameObject.SetActive(true);
            InputField.ActivateInputField();
        }

        protected virtual void PrepareInputField(InputField inputField)
        {
            inputField.lineType = InputField.LineType.SingleLine;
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
