using System.Collections;
using Assets.Scripts.Autocomplete.Model;
using Assets.Scripts.Autocomplete.View.Common;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.Autocomplete.View.Desktop
{
    /// <summary>
    /// Sits on an input field: while the user types it lists the model's suggestions below the
    /// field; picking one fills the field and saves it, as ending the edit saves the typed text.
    /// </summary>
    public class DesktopAutoCompleteComponent : MonoBehaviour
    {
        /// <summary>
        /// The list stays a moment after the edit ends, so a click on a suggestion still lands.
        /// </summary>
        private const float HideDelaySeconds = 0.25f;

        private InputField _inputField;
        private DesktopAutoCompleteComponentModel _model;

        public SuggestionsListView SuggestionsView { get; private set; }

        public void Initialize(InputField inputField, DesktopAutoCompleteComponentModel model)
        {
            _inputField = inputField;
            _model = model;

            SuggestionsView = SuggestionsListView.Create(inputField.transform, OnSuggestionSelected);

            _inputField.onValueChanged.AddListener(OnTextChanged);
            _inputField.onEndEdit.AddListener(OnEndEdit);
        }

        /// <summary>
        /// Only text the user types (the field has the focus) brings up suggestions; text set
        /// from the dive shown does not.
        /// </summary>
        private void OnTextChanged(string text)
        {
            if (EventSystem.current == null || !ReferenceEquals(EventSystem.current.currentSelectedGameObject, _inputField.gameObject))
            {
                return;
            }

            SuggestionsView.ShowSuggestions(_model.GetSuggestions(text));
        }

        private void OnEndEdit(string text)
        {
            _model.OnValueEdited(text);
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(HideAfterDelay());
            }
        }

        private IEnumerator HideAfterDelay()
        {
            yield return new WaitForSeconds(HideDelaySeconds);
            SuggestionsView.Hide();
        }

        private void OnSuggestionSelected(string suggestion)
        {
            _inputField.text = suggestion;
            _model.OnValueEdited(suggestion);
            SuggestionsView.Hide();
        }
    }
}
