using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.Profile.Common
{
    /// <summary>
    /// Keyboard handling of a form: opening it selects its first field, Return presses its submit
    /// button, and the selection can be kept across a wait that disables the inputs.
    /// </summary>
    public class FormSubmissionController : MonoBehaviour
    {
        public Selectable FirstSelectable;
        public Button SubmitButton;

        private GameObject _savedSelection;

        public void Open()
        {
            if (FirstSelectable != null && EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(FirstSelectable.gameObject, null);
            }
        }

        public void SaveSelectable()
        {
            _savedSelection = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;
        }

        public void RestoreSelectable()
        {
            if (_savedSelection != null && EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(_savedSelection, null);
            }
        }

        private void Update()
        {
            if ((Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)) &&
                SubmitButton != null && SubmitButton.interactable && SubmitButton.gameObject.activeInHierarchy)
            {
                SubmitButton.onClick.Invoke();
            }
        }
    }
}
