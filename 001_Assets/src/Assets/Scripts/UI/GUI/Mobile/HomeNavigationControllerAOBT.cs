/*
 * Drives a five-tab bottom navigation bar where each tab button opens one content window and
 * highlights its own footer entry. Initialize must run before any tab is used: it stores the
 * dive-list and device-communication controllers, hooks up the button listeners and links the More
 * and Settings windows to each other. Each Open...Window method follows the same order. It records
 * the tab, resets every footer icon and label to blue and hides every white footer, then
 * highlights the chosen tab in white. Finally it closes all windows before opening the target one.
 */
using Assets.Scripts.DiveLogStatistics.Common;
using Assets.Scripts.Profile.Mobile;
using Assets.Scripts.UI.DeviceCommunication;
using MaterialUI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Assets.Scripts.UI.GUI.Mobile
{
    public class HomeNavigationControllerAOBT : MonoBehaviour
    {
        #region Fields

        /// <summary>
        /// Colour of unselected tab icons and labels; ResetFooter puts every tab back to it before
        /// one is highlighted.
        /// </summary>
        private readonly Color32 _shearwaterBlueColor = new Color32(0, 173, 239, 255);
        /// <summary>
        /// The Open methods use BottomIconTexts indices 0 to 4 in the same order as these members.
        /// </summary>
        private enum Window
        {
            DivesList,
            Stats,
            Connect,
            Profile,
            More
        }

        private DiveListPanelController _diveListWindow;
        
        public MobileProfileMenuController mobileProfileWindow;

        public Button DiveListButton;
        public Button StatsButton;
        public Button ConnectButton;
        public Button ProfileButton;
        public Button MoreButton;

        public MaterialButton[] BottomIconButtons;
        public Text[] BottomIconTexts;

        public GameObject DiveDetailsWindow;

        public GraphManager GraphManager;

        public DeleteDivesUIMobile DeleteDiveButton;

        public SettingsWindow SettingsWindow;

        public GameObject DiveList_WhiteFooter;
        public GameObject Stats_WhiteFooter;
        public GameObject Connect_WhiteFooter;
        public GameObject Profile_WhiteFooter;
        public GameObject More_WhiteFooter;

        public Image HeitorDiveIcon;
        public Image HeitorCloudIcon;

        private Window _currentWindow;
        public MoreWindowController MoreWindowController;
        public StatsWindowController StatsWindowController;

        private DeviceCommunicationViewController _deviceCommunicationViewController;

        #endregion

        #region Initialization

        /// <summary>
        /// Must be called before any tab button is clicked or any Open method runs, because those
        /// methods use the controllers stored here.
        /// </summary>
        public void Initialize(DiveListPanelController diveListPanelController, DiveLogStatisticsController diveLogStatisticsController, DeviceCommunicationViewController deviceCommunicationViewController)
        {
            _diveListWindow = diveListPanelController;
            _deviceCommunicationViewController = deviceCommunicationViewController;

            _currentWindow = Window.DivesList;

            DiveListButton.onClick.AddListener(OpenDiveListWindow);
            StatsButton.onClick.AddListener(OpenStatsWindow);
            ConnectButton.onClick.AddListener(OpenConnectWindow);
            ProfileButton.onClick.AddListener(OpenProfileWindow);
            MoreButton.onClick.AddListener(OpenMoreWindow);

            // The delete control receives OpenDiveListWindow as its callback.
            DeleteDiveButton.Initialize(OpenDiveListWindow);

            // More and Settings each hold the other: SettingsWindow's back button reopens this
            // More window.
            MoreWindowController.Initialize(SettingsWindow);
            SettingsWindow.Initialize(MoreWindowController);

            StatsWindowController.Initialize(diveLogStatisticsController);
        }
        #endregion
        public void OpenDiveListWindow()
        {
            _currentWindow = Window.DivesList;

            ResetFooter();

            DiveList_WhiteFooter.SetActive(true);
            // The dive-list and profile tabs colour a separate Image rather than a MaterialButton
            // icon, which is why ResetFooter resets these two images by hand.
            HeitorDiveIcon.color = Color.white;
            BottomIconTexts[0].color = Color.white;

            // Hiding runs after the footer update and just before opening, so the target window is
            // closed and then reopened; it also deactivates DiveDetailsWindow, so switching tabs
            // always leaves an open detail view.
            HideAllWindows();
            _diveListWindow.Open();
        }

        private void OpenStatsWindow()
        {
            _currentWindow = Window.Stats;

            ResetFooter();

            Stats_WhiteFooter.SetActive(true);
            BottomIconButtons[1].iconColor = Color.white;
            BottomIconTexts[1].color = Color.white;

            HideAllWindows();
            StatsWindowController.Open();
        }

        public void OpenConnectWindow()
        {
            _currentWindow = Window.Connect;

            ResetFooter();

            Connect_WhiteFooter.SetActive(true);
            BottomIconButtons[2].iconColor = Color.white;
            BottomIconTexts[2].color = Color.white;

            HideAllWindows();
            // The device-communication controller may be null; HideAllWindows guards it the same
            // way.
            _deviceCommunicationViewController?.Open();
        }

        public void OpenProfileWindow()
        {
            _currentWindow = Window.Profile;

            ResetFooter();

            Profile_WhiteFooter.SetActive(true);
            HeitorCloudIcon.color = Color.white;
            BottomIconTexts[3].color = Color.white;

            HideAllWindows();
            mobileProfileWindow.Open();
        }

        public void OpenMoreWindow()
        {
            _currentWindow = Window.More;

            ResetFooter();

            More_WhiteFooter.SetActive(true);
            BottomIconButtons[4].iconColor = Color.white;
            BottomIconTexts[4].color = Color.white;

            HideAllWindows();
            MoreWindowController.Open();
        }

        #region UI Footer Changes

        /// <summary>
        /// Only button indices 1, 2 and 4 get an icon colour because tabs 0 and 3 use the Heitor
        /// images instead; BottomIconButtons still needs at least five entries for index 4.
        /// </summary>
        private void ResetFooter()
        {
            BottomIconButtons[1].iconColor = _shearwaterBlueColor;
            BottomIconButtons[2].iconColor = _shearwaterBlueColor;
            BottomIconButtons[4].iconColor = _shearwaterBlueColor;
            
            HeitorDiveIcon.color = _shearwaterBlueColor;
            HeitorCloudIcon.color = _shearwaterBlueColor;
            
            foreach (Text t in BottomIconTexts)
            {
                t.color = _shearwaterBlueColor;
            }

            DiveList_WhiteFooter.SetActive(false);
            Stats_WhiteFooter.SetActive(false);
            Connect_WhiteFooter.SetActive(false);
            Profile_WhiteFooter.SetActive(false);
            More_WhiteFooter.SetActive(false);
        }

        /// <summary>
        /// Closes every window whichever one is open, so the Open methods need not know the
        /// previous tab.
        /// </summary>
        private void HideAllWindows()
        {
            _diveListWindow.Close();
            _deviceCommunicationViewController?.Close();
            mobileProfileWindow.Close();
            DiveDetailsWindow.SetActive(false);
            MoreWindowController.Close();
            StatsWindowController.Close();
        }

        #endregion
    }
}
