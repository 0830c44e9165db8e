/*
 * Mobile menu window that wires its buttons to a settings window and to external web pages, and
 * shows the app version. Initialize must run before Open or Close, since it stores the settings
 * window they use and attaches every button handler. Each link button goes through OpenURL, which
 * checks connectivity first and shows an alert instead of leaving the app when offline.
 */
using Assets.Scripts.Utility;
using Assets.Scripts.Utility.ContactUs;
using MaterialUI;
using UnityEngine;
using UnityEngine.UI;
using Application = UnityEngine.Application;

namespace Assets.Scripts.UI.GUI.Mobile
{
    public class MoreWindowController : MonoBehaviour, IMobileWindow
    {
        /// <summary>
        /// Supplied by Initialize; Close and the settings button both dereference it, so it must be
        /// set first.
        /// </summary>
        private IMobileWindow _settingsWindow;
        public Button SettingsButton;
        public Button CloudQuickStartGuideButton;
        public Button PrivacyPolicyButton;
        public Button TermsOfServiceButton;
        public Button ContactUsButton;
        public Text VersionText;

        /// <summary>
        /// Listeners are added on every call, so each call adds one more handler per button.
        /// </summary>
        public void Initialize(IMobileWindow settingsWindow)
        {
            _settingsWindow = settingsWindow;
            SettingsButton.onClick.AddListener(OnSettingsButtonClicked);
            CloudQuickStartGuideButton.onClick.AddListener(() => OpenURL("https://www.divevendor.example/cloud-quickstart-guide/"));
            PrivacyPolicyButton.onClick.AddListener(() => OpenURL("https://www.divevendor.example/privacy-policy/"));
            TermsOfServiceButton.onClick.AddListener(() => OpenURL("https://www.divevendor.example/downloads/other-downloads/terms-service-cloud/"));
            ContactUsButton.onClick.AddListener(() => OpenURL("https://www.divevendor.example//contact/"));
            // Application.version is the version string from the player build settings.
            VersionText.text = "Version: " + Application.version;
        }

        public void Open()
        {
            gameObject.SetActive(true);
        }

        public void Close()
        {
            // Closing this window also closes the settings window opened from it.
            _settingsWindow.Close();
            gameObject.SetActive(false);
        }

        private void OnSettingsButtonClicked()
        {
            _settingsWindow.Open();
        }

        private void OpenURL(string url)
        {
            // When offline, the alert names the link and the method returns without opening it.
            if (!InternetVerifier.IsInternetOn())
            {
                DialogManager.ShowAlert("You need to be connected to the internet to open this link: " + url, "No Network Detected", null);
                return;
            }
            Application.OpenURL(url);
        }
        private void OpenContactUS()
        {
            if (!InternetVerifier.IsInternetOn())
            {
                DialogManager.ShowAlert("You need to be connected to the internet to open this link", "No Network Detected", null);
                return;
            }
            ContactUs.OpenContactUsWithDiagnosticData(GetDeviceInfo());
        }

        private string GetDeviceInfo()
        {
            return "operatingSystem=" + SystemInfo.operatingSystem + "\n" + "deviceModel=" + SystemInfo.deviceModel + "\n";
        }
    }
}
