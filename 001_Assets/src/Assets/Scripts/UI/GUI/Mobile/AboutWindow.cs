/*
 * A mobile About screen. Initialize stores the window to return to, wires the back and contact
 * buttons, and fills the version label. The back button reopens that stored window and hides this
 * one. The contact link opens only when an internet check passes; otherwise an alert names the
 * link.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Utility;

namespace Assets.Scripts.UI.GUI.Mobile
{
    public class AboutWindow : MonoBehaviour, IMobileWindow
    {
        public Button BackButton;
        private IMobileWindow _backButtonTargetWindow;
        
        public Text VersionText;
        
        public Button ContactUsButton;

        /// <summary>
        /// Must run before Open or any button press, because BackButtonClicked reads the stored
        /// target window.
        /// </summary>
        public void Initialize(IMobileWindow backButtonTargetWindow)
        {
            _backButtonTargetWindow = backButtonTargetWindow;

            BackButton.onClick.AddListener(BackButtonClicked);
            ContactUsButton.onClick.AddListener(() => OpenURL("https://www.divecomputer-maker.example/contact/"));

            VersionText.text = "Version: " + Application.version;
        }

        public void Open()
        {
            gameObject.SetActive(true);
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }

        private void BackButtonClicked()
        {
            // The target is shown before this window deactivates, so there is no moment with
            // neither window visible.
            _backButtonTargetWindow.Open();
            Close();
        }

        private void OpenURL(string url)
        {
            var isInternetAvailable = InternetVerifier.IsInternetOn();

            if (!isInternetAvailable)
            {
                MaterialUI.DialogManager.ShowAlert("You need to be connected to the internet to open this link: " + url, "No Network Detected");
                return;
            }
            
            Application.OpenURL(url);
        }
    }
}
