/*
 * Moves keyboard focus between selectables on Tab, Return or Keypad Enter, using each Selectable's
 * navigation neighbours, with Left Shift reversing direction. It yields to
 * PanelNavigationController while Ctrl is held, leaves Return to buttons, and lets multi-line
 * input fields keep Return for new lines. After a move, an input field's caret is placed at the
 * end of its text.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.UI.GUI.Desktop
{
    public class SelectableNavigationController : MonoBehaviour
    {
        public void Update()
        {
            if (!(Input.GetKeyDown(KeyCode.Tab) ||
                  Input.GetKeyDown(KeyCode.Return) ||
                  Input.GetKeyDown(KeyCode.KeypadEnter)))
                return;

            // don't tab to next panel if ctrl is held
            if (PanelNavigationController.IsControlKeyHeld())
                return;

            var rootGameObject = EventSystem.current.currentSelectedGameObject;

            if (rootGameObject == null)
                return;

            var rootSelectable = rootGameObject.GetComponent<Selectable>();

            if (rootSelectable == null)
                return;

            var rootButtonComponent = rootGameObject.GetComponent<Button>();

            // Return on a button stops here, so the key is left to the button instead of also
            // moving focus.
            if (Input.GetKeyDown(KeyCode.Return) ||
                Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                if (rootButtonComponent != null)
                    return;
            }

            var rootInputFieldComponent = rootGameObject.GetComponent<InputField>();

            if (Input.GetKeyDown(KeyCode.Return) ||
                Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                if (rootInputFieldComponent != null)
                {
                    // Return in a multi-line field is kept for typing a new line.
                    if (rootInputFieldComponent.lineType == InputField.LineType.MultiLineNewline)
                        return;
                }
            }

            // Shift+Return also moves backwards, since the direction depends only on Left Shift.
            var nextSelectable = GetNextEnabledSelectable_Depth1(rootSelectable, !Input.GetKey(KeyCode.LeftShift));

            if (nextSelectable == null)
                return;

            Select(nextSelectable);
        }

        private static void Select(Selectable selectable)
        {
            EventSystem.current.SetSelectedGameObject(selectable.gameObject,
                new BaseEventData(EventSystem.current));

            var inputField = selectable.GetComponent<InputField>();

            if (inputField == null)
                return;

            // With the caret at the end, typing continues after the existing text.
            inputField.caretPosition = inputField.text.Length;

            if (inputField.lineType == InputField.LineType.MultiLineNewline)
            {
                inputField.selectionAnchorPosition = inputField.text.Length;
            }
        }

        private static Selectable GetNextEnabledSelectable_Depth1(Selectable currentSelectable, bool goForwards)
        {
            var nextSelectable = GetNextSelectable(currentSelectable, goForwards);

            if (nextSelectable == null)
                return null;

            // Skips at most one neighbour whose own GameObject is inactive; the neighbour after it
            // is returned as found.
            return nextSelectable.gameObject.activeSelf ? nextSelectable : GetNextSelectable(nextSelectable, goForwards);
        }

        private static Selectable GetNextSelectable(Selectable currentSelectable, bool goForwards)
        {
            // Forwards tries the right neighbour and falls back to the one below; backwards tries
            // left, then up.
            return goForwards
                ? currentSelectable.FindSelectableOnRight() ?? currentSelectable.FindSelectableOnDown()
                : currentSelectable.FindSelectableOnLeft() ?? currentSelectable.FindSelectableOnUp();
        }
    }
}
