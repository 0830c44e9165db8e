/*
 * Runs the desktop header bar: five buttons each toggle one menu view, at most one menu is open at
 * a time, and an overlay panel shown behind an open menu closes everything when clicked.
 * Initialize must run before any button is used, since it wires the listeners and fills the five
 * view fields that CloseAllMenuViews calls on every close; it ends with everything closed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.GUI.Desktop.HeaderMenu
{
    public class HeaderMenu : MonoBehaviour
    {
        public Button FileButton;
        public Button LayoutButton;
        public Button ConnectButton;
        public Button ProfileButton;
        public Button SettingsButton;
        public Button OverlayClosePanel;

        public GameObject LayoutObject;
        public GameObject ConnectObject;
        public GameObject SettingsObject;

        private IMenuView _fileMenuView;
        private IMenuView _layoutMenuView;
        private IMenuView _connectMenuView;
        private IMenuView _profileMenuView;
        private IMenuView _settingsMenuView;

        /// <summary>
        /// File and profile views come from the caller, while layout, connect and settings views
        /// are looked up on the assigned GameObjects, so each of those objects needs a component
        /// implementing IMenuView.
        /// </summary>
        internal void Initialize(IMenuView fileMenuView, IMenuView profileMenuView)
        {
            _fileMenuView = fileMenuView;
            _layoutMenuView = LayoutObject.GetComponent<IMenuView>();
            _connectMenuView = ConnectObject.GetComponent<IMenuView>();
            _profileMenuView = profileMenuView;
            _settingsMenuView = SettingsObject.GetComponent<IMenuView>();

            AddListenerToMenuView(FileButton, _fileMenuView);
            AddListenerToMenuView(LayoutButton, _layoutMenuView);
            AddListenerToMenuView(ConnectButton, _connectMenuView);
            AddListenerToMenuView(ProfileButton, _profileMenuView);
            AddListenerToMenuView(SettingsButton, _settingsMenuView);

            OverlayClosePanel.onClick.AddListener(CloseMenuViewsAndOverlay);
            CloseMenuViewsAndOverlay();
        }

        /// <summary>
        /// Clicking the button of an already open menu closes all menus and the overlay; clicking
        /// any other button opens that menu alone. The lambda captures this call's menuView, so
        /// each button keeps its own view.
        /// </summary>
        private void AddListenerToMenuView(Button button, IMenuView menuView)
        {
            button.onClick.AddListener(() =>
            {
                if (menuView.IsOpen())
                {
                    CloseMenuViewsAndOverlay();
                }
                else
                {
                    OpenMenuView(menuView);
                }
            });
        }

        /// <summary>
        /// Every menu is closed first, so opening one never leaves another open alongside it.
        /// </summary>
        private void OpenMenuView(IMenuView menuView)
        {
            CloseAllMenuViews();
            menuView.Open();
            OverlayClosePanel.gameObject.SetActive(true);
        }

        private void CloseMenuViewsAndOverlay()
        {
            CloseAllMenuViews();
            OverlayClosePanel.gameObject.SetActive(false);
        }

        private void CloseAllMenuViews()
        {
            _fileMenuView.Close();
            _layoutMenuView.Close();
            _connectMenuView.Close();
            _profileMenuView.Close();
            _settingsMenuView.Close();
        }
    }
}
