/*
 * Switches the active tab of the panel that holds the current UI selection when Ctrl is combined
 * with Tab, Page Down or Page Up, then moves keyboard focus into the new tab. Update runs every
 * frame. A fresh key press navigates at once and records the time. A key kept held navigates again
 * whenever KeyboardUtilities reports that the repeat delay has passed since that time. Both flags
 * persist across frames and are cleared when the navigation key or Ctrl is released, so repeats
 * only follow a press made with Ctrl down.
 */
using System;
using DynamicPanels;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.UI.GUI.Desktop
{
    public class PanelNavigationController : MonoBehaviour
    {
        /// <summary>
        /// Passed by reference to KeyboardUtilities.IsKeystrokeDelayPassed so that call can change
        /// it between frames.
        /// </summary>
        private bool _isRepeatingNavigationKeyPress;
        /// <summary>
        /// Set by a Ctrl+key press; held-key repeats are allowed only while it is true.
        /// </summary>
        private bool _isUserNavigating;
        private DateTime LastNavigationTime { get; set; }

        public void Update()
        {
            if (IsControlKeyHeld())
            {
                if (IsNavigationKeyDown())
                {
                    LastNavigationTime = DateTime.Now;
                    _isUserNavigating = true;
                    NavigateToNextPanel(IsUserNavigatingForwards());
                }

                if (IsNavigationKeyHeldDown() &&
                    _isUserNavigating &&
                    KeyboardUtilities.IsKeystrokeDelayPassed(DateTime.Now,
                        LastNavigationTime, ref _isRepeatingNavigationKeyPress))
                {
                    LastNavigationTime = DateTime.Now;
                    NavigateToNextPanel(IsUserNavigatingForwards());
                }

                if (IsNavigationKeyReleased())
                {
                    _isUserNavigating = false;
                    _isRepeatingNavigationKeyPress = false;
                }
            }

            // Checked outside the Ctrl block because on the frame Ctrl is released GetKey already
            // reports it up, so the block above would not run to clear the flags.
            if (IsAControlKeyUp())
            {
                _isUserNavigating = false;
                _isRepeatingNavigationKeyPress = false;
            }
        }

        private static bool IsNavigationKeyDown()
        {
            return Input.GetKeyDown(KeyCode.Tab) ||
                   Input.GetKeyDown(KeyCode.PageDown) ||
                   Input.GetKeyDown(KeyCode.PageUp);
        }

        private static bool IsNavigationKeyReleased()
        {
            return Input.GetKeyUp(KeyCode.Tab) ||
                   Input.GetKeyUp(KeyCode.PageDown) ||
                   Input.GetKeyUp(KeyCode.PageUp);
        }

        private static bool IsNavigationKeyHeldDown()
        {
            return Input.GetKey(KeyCode.Tab) ||
                   Input.GetKey(KeyCode.PageUp) ||
                   Input.GetKey(KeyCode.PageDown);
        }

        public static bool IsControlKeyHeld()
        {
            return Input.GetKey(KeyCode.LeftControl) ||
                   Input.GetKey(KeyCode.RightControl);
        }

        private static bool IsAControlKeyUp()
        {
            return Input.GetKeyUp(KeyCode.LeftControl) ||
                   Input.GetKeyUp(KeyCode.RightControl);
        }

        /// <summary>
        /// Page Down means forwards and Page Up backwards; for Tab the direction is forwards unless
        /// Left Shift is held, so Ctrl+Shift+Tab goes back.
        /// </summary>
        private static bool IsUserNavigatingForwards()
        {
            if (Input.GetKey(KeyCode.PageDown))
                return true;

            if (Input.GetKey(KeyCode.PageUp))
                return false;

            return !Input.GetKey(KeyCode.LeftShift);
        }

        private static void NavigateToNextPanel(bool isUserNavigatingForwards)
        {
            // The Panel is looked up on the selected object first, then on its ancestors.
            var rootGameObject = EventSystem.current.currentSelectedGameObject;

            if (rootGameObject == null)
                return;

            var rootPanel = rootGameObject.GetComponent<Panel>();

            if (rootPanel == null)
                rootPanel = rootGameObject.GetComponentInParent<Panel>();

            if (rootPanel == null)
                return;

            var activeTabIndex = rootPanel.ActiveTab;

            if (activeTabIndex < 0 || activeTabIndex > rootPanel.NumberOfTabs)
                return;

            // Wraps in both directions: with 3 tabs, forwards from index 2 gives (2+1)%3 = 0, and
            // backwards from 0 gives -1, which becomes 2.
            if (isUserNavigatingForwards)
                activeTabIndex = (activeTabIndex + 1) % rootPanel.NumberOfTabs;
            else
            {
                activeTabIndex--;

                if (activeTabIndex < 0)
                    activeTabIndex = rootPanel.NumberOfTabs - 1;
            }

            rootPanel.ActiveTab = activeTabIndex;
            var newPanelTab = rootPanel[rootPanel.ActiveTab];

            if (newPanelTab == null)
                return;

            var panelTabContent = newPanelTab.Content;

            if (panelTabContent == null)
                return;

            // Focus goes to the first Selectable under the tab content; if there is none or it is
            // not interactable, the tab still changes but the selection stays put.
            var targetSelectable = panelTabContent.GetComponentInChildren<Selectable>();

            if (targetSelectable == null)
                return;

            if (!targetSelectable.IsInteractable())
                return;

            EventSystem.current.SetSelectedGameObject(targetSelectable.gameObject, new BaseEventData(EventSystem.current));

            var inputField = targetSelectable.GetComponent<InputField>();

            if (inputField == null)
                return;

            // A synthetic pointer event makes the input field react as if clicked, so it becomes
            // active for typing rather than only selected.
            inputField.OnPointerClick(new PointerEventData(EventSystem.current));
        }
    }
}
