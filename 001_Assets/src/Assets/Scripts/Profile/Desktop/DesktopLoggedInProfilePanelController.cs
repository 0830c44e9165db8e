/*
 * Drives the desktop panel for a logged-in user. Initialize wires the link buttons, the go-online
 * button and the log-out button. Open refreshes the username, the cloud icon and the Advanced
 * button's target each time the panel is shown. Initialize stores the go-online and repair
 * callbacks in fields so that the Advanced listeners added by Open can pass them to the dialogs,
 * so Initialize must run before Open. While a go-online request is pending, the progress indicator
 * shows and the go-online and log-out buttons are disabled until either callback returns.
 */
using Assets.Scripts.Profile.Common;
using Assets.Scripts.UI;
using MaterialUI;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Profile.Desktop
{
    public class DesktopLoggedInProfilePanelController : MonoBehaviour
    {
        public Text UsernameText;
        public VectorImage CloudIcon;
        public Button CommunityButton;
        public Button FAQButton;
        public Button PrivacyPolicyButton;
        public Button TermsOfServiceButton;
        public Button ContactTordefenButton;
        public Button AdvancedButton;
        public Button GoOnlineButton;
        public Button LogOutButton;
        public FormSubmissionController FormSubmissionController;

        public CircularProgressIndicator ProgressIndicator;

        /// <summary>
        /// Kept so the Advanced listener added in Open can hand it to the repair-metadata dialog.
        /// </summary>
        private System.Action<System.Action, System.Action<int, string>> _repairMissingMetadataAction;
        private System.Action<System.Action<ProfileModel>, System.Action<int, string>> _goOnlineAction;

        private const string LINK_COMMUNITY_STRING = "https://www.divevendor.example/community/";
        private const string LINK_FAQ_STRING = "https://www.divevendor.example/frequently-asked-questions/";
        private const string LINK_PRIVACY_POLICY_STRING = "https://www.divevendor.example/privacy-policy/";
        private const string LINK_TERMS_OF_SERVICE_STRING = "https://www.divevendor.example/downloads/other-downloads/terms-service-cloud/";
        private const string LINK_CONTACT_TORDEFEN_STRING = "https://www.divevendor.example/contact/";

        private UserProfiles _userProfiles;

        /// <summary>
        /// Listeners added here are not removed anywhere in this class, unlike the Advanced
        /// button's, which Open rebinds on every call.
        /// </summary>
        public void Initialize(
            System.Action onLogOutButtonClicked,
            System.Action<System.Action<ProfileModel>,
            System.Action<int, string>> goOnlineAction,
            System.Action<System.Action, System.Action<int, string>> repairMissingMetadataAction,
            UserProfiles userProfiles)
        {
            _userProfiles = userProfiles;

            CommunityButton.onClick.AddListener(() => Application.OpenURL(LINK_COMMUNITY_STRING));
            FAQButton.onClick.AddListener(() => Application.OpenURL(LINK_FAQ_STRING));
            PrivacyPolicyButton.onClick.AddListener(() => Application.OpenURL(LINK_PRIVACY_POLICY_STRING));
            TermsOfServiceButton.onClick.AddListener(() => Application.OpenURL(LINK_TERMS_OF_SERVICE_STRING));
            ContactTordefenButton.onClick.AddListener(() => Application.OpenURL(LINK_CONTACT_TORDEFEN_STRING));
            _repairMissingMetadataAction = repairMissingMetadataAction;
            _goOnlineAction = goOnlineAction;

            // Both the success and the error callback clear the loading state, so the buttons
            // become usable again whatever the outcome. The returned profile and error details are
            // not used here.
            GoOnlineButton.onClick.AddListener(() =>
            {
                SetLoadingState(true);
                _goOnlineAction(
                    (profileModel) => { SetLoadingState(false); },
                    (errorCode, errorMessage) => { SetLoadingState(false); });
            });

            LogOutButton.onClick.AddListener(() => OnLogOutButtonClicked(onLogOutButtonClicked));
            // Starts idle, with the progress indicator hidden and both buttons interactable.
            SetLoadingState(false);
        }

        private void OnLogOutButtonClicked(System.Action onLogOutButtonClicked)
        {
            onLogOutButtonClicked();
        }

        /// <summary>
        /// The current selection is saved before the inputs are disabled and restored only after
        /// they are re-enabled, so focus returns to a control that can take it again.
        /// FormSubmissionController may be unassigned, hence the null-conditional calls.
        /// </summary>
        private void SetLoadingState(bool loadingState)
        {
            if (loadingState)
            {
                FormSubmissionController?.SaveSelectable();
            }

            ProgressIndicator.gameObject.SetActive(loadingState);
            SetInputsInteractable(!loadingState);

            if (!loadingState)
            {
                FormSubmissionController?.RestoreSelectable();
            }
        }

        /// <summary>
        /// Only these two buttons are toggled. The link buttons and the Advanced button stay usable
        /// while loading.
        /// </summary>
        private void SetInputsInteractable(bool isInteractable)
        {
            GoOnlineButton.interactable = isInteractable;
            LogOutButton.interactable = isInteractable;
        }

        public void Open(ProfileModel profileModel)
        {
            gameObject.SetActive(true);

            UsernameText.text = profileModel.Username;
            // The go-online button appears only while the profile is offline. The icon is cloud
            // when online and cloud_off when offline.
            GoOnlineButton.gameObject.SetActive(!profileModel.IsWorkingOnline);
            CloudIcon.SetImage(MaterialIconHelper.GetIcon(profileModel.IsWorkingOnline ? MaterialIconEnum.cloud : MaterialIconEnum.cloud_off));

            FormSubmissionController?.Open();

            // Open can run many times, so old Advanced listeners are cleared before one is added
            // for the current mode. Online opens the repair-metadata dialog and offline suggests
            // going online.
            AdvancedButton.onClick.RemoveAllListeners();

            if (profileModel.IsWorkingOnline)
            {
                AdvancedButton.onClick.AddListener(() => ProfileDialogMessages.ShowRepairMetadataDialog(_repairMissingMetadataAction));
            }
            else
            {
                AdvancedButton.onClick.AddListener(() => ProfileDialogMessages.ShowSuggestGoOnlineDialog(_goOnlineAction));
            }
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }
    }
}
