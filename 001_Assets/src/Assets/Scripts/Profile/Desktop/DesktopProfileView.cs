/*
 * Keeps the desktop profile header in step with the active profile and the sync thread. Initialize
 * subscribes to the profile-switch event, the sync thread's success and error events, and the
 * static login-timeout event, then hands the sync thread to the status view. On each profile
 * switch the view updates the username label and colour, enables syncing only for signed-in
 * non-guest profiles, and rebinds the sync button to either start a sync or offer going online. A
 * small SyncButtonModel records whether a sync is running; it is carried across a switch only when
 * the username stays the same. Startup dialogs appear only when the user actually changes.
 */
using Assets.Scripts.Cloud.JSON;
using Assets.Scripts.Profile.Common;
using Assets.Scripts.Sync.SyncV4;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Profile.Desktop {
    public class DesktopProfileView :
        MonoBehaviour,
        IProfileView {

        private ProfileController _profileController;

        #region Inspector
        public Text UsernameText;
        public Button SyncButton;
        public Color UserLoggedColor;
        public Color GuestLoggedColor;
        public DesktopProfileMenuController DesktopProfileMenuController;
        #endregion

        #region Private variables
        private SyncButtonModel _syncButtonModel;
        #endregion

        #region Sync Thread V4

        private SyncThreadController _syncThreadController;

        [SerializeField]
        private SyncStatusViewController _syncStatusViewController;

        /// <summary>
        /// Must run before any profile switch, because OnOnProfileSwitch reads _syncButtonModel and
        /// _syncStatusViewController, which are set up here. Sync stays disabled until the first
        /// profile switch enables it.
        /// </summary>
        public void Initialize(ProfileController profileController, UserProfiles userProfiles, SyncThreadController syncThreadController) {
            this._profileController = profileController;
            this.DesktopProfileMenuController.Initialize(profileController, userProfiles);

            //Events
            LambdAuthLogin.LoginOnlineTimeoutCallback += LoginOnlineTimeoutCallback;

            _syncThreadController = syncThreadController;
            _syncThreadController.OnSyncFlowSuccess += OnSyncSuccess;
            _syncThreadController.OnSyncFlowError += OnSyncFail;

            _syncStatusViewController.Init(_syncThreadController);

            ProfileController.OnProfileSwitch += OnOnProfileSwitch;

            _syncButtonModel = new SyncButtonModel() { isLoading = false };
            _syncStatusViewController.IsButtonEnabled = false;
        }

        private static void LoginOnlineTimeoutCallback(LoginResponse reason) {
            ProfileDialogues.DisplayLoginTimoutDialogue(reason);
        }

        #endregion

        #region Buttons Actions
        /// <summary>
        /// Marks the sync as loading and refreshes the view before PerformSync, so the status reads
        /// 'Initializing...' while the sync starts.
        /// </summary>
        private void StartSyncAction() {
            _syncStatusViewController.SetLastTimeSyncText("Initializing...");
            _syncButtonModel.isLoading = true;
            UpdateSyncButtonView();
            _profileController.PerformSync();
        }
        #endregion

        #region Profile Update Event
        private void OnOnProfileSwitch(object sender, ProfileController.ProfileSwitchEvent profileUpdateEvent) {
            ProfileModel newProfile = profileUpdateEvent.NewProfileModel;
            ProfileModel oldProfile = profileUpdateEvent.PreviousProfileModel;
            ProfileModel profileModel = profileUpdateEvent.NewProfileModel;

            SyncButtonModel newSyncButtonModel = new SyncButtonModel() { isLoading = false };

            // Sync stays disabled for guests and for profiles whose session needs a new sign-in.
            _syncStatusViewController.IsWorkingOnline = newProfile.IsWorkingOnline;
            _syncStatusViewController.IsButtonEnabled = newProfile.IsGuest == false && !newProfile.RequiresLoggingInAgain;

            // If the event repeats the same user, the running-sync flag is kept; a different user
            // starts with the flag false.
            if (oldProfile != null && oldProfile.Username == profileModel.Username) {
                newSyncButtonModel.isLoading = _syncButtonModel.isLoading;
            }

            _syncButtonModel = newSyncButtonModel;

            UpdateUserViewStrings(newProfile);

            // Listeners are cleared first, so repeated switches never stack sync and go-online
            // handlers on the same button.
            SyncButton.onClick.RemoveAllListeners();
            if (newProfile.IsWorkingOnline) {
                SyncButton.onClick.AddListener(StartSyncAction);
            } else {
                // Offline profiles get the go-online prompt, with ProfileController.GoOnline as
                // the operation it runs.
                SyncButton.onClick.AddListener(() =>
                    ProfileDialogMessages.ShowSuggestGoOnlineDialog(_profileController.GoOnline)
                );
            }

            UpdateSyncButtonView();

            // Opens the profile menu so the user can sign in again.
            if (newProfile.RequiresLoggingInAgain) {
                DesktopProfileMenuController.Open();
            }

            // Startup dialogs appear only when the user changes, so repeating the same profile
            // does not show them again.
            if (oldProfile == null || oldProfile.Username != profileModel.Username) {
                DisplayStartupDialogs(profileUpdateEvent);
            }
        }

        private void DisplayStartupDialogs(ProfileController.ProfileSwitchEvent profileUpdateEvent)
        {
            // A failed last sync takes precedence; the guest-import offer appears only when the
            // sync flag is not set.
            if (profileUpdateEvent.SyncInProgressFlag)
            {
                ProfileDialogMessages.DisplaySyncOnProgressError(profileUpdateEvent);
            }
            else if (profileUpdateEvent.SuggestImportFromGuest)
            {
                DisplayImportDivesFromGuestDialog(profileUpdateEvent);
            }
        }

        private void OnSyncstart() {

        }

        #endregion

        private class SyncButtonModel {
            public bool isLoading;
        }

        #region Sync Thread V4

        /// <summary>
        /// Setup UI state after sync
        /// </summary>
        private void OnSyncSuccess(SyncProcessContext context) {
            _syncButtonModel.isLoading = false;
        }

        private void OnSyncFail(SyncProcessContext context) {
            _syncButtonModel.isLoading = false;
        }

        #endregion

        private void UpdateSyncButtonView() {
            _syncStatusViewController.UpdateIconButtonStatus();
        }

        /// <summary>
        /// Guests get the guest colour and a blank last-sync text. Other users get the user colour
        /// and the formatted last-sync time.
        /// </summary>
        private void UpdateUserViewStrings(ProfileModel newProfile) {
            UsernameText.text = newProfile.Username;
            if (newProfile.IsGuest) {
                UsernameText.color = GuestLoggedColor;
                _syncStatusViewController.SetLastTimeSyncText(string.Empty);
            } else {
                UsernameText.color = UserLoggedColor;
                _syncStatusViewController.SetLastTimeSyncText(ProfileUiHelper.FormattedSettingsUserVisibleLastTimeSynced);
            }
        }

        private void DisplayImportDivesFromGuestDialog(ProfileController.ProfileSwitchEvent profileSwitchEvent) {
            ProfileDialogMessages.DisplayImportDivesFromGuestDialog(_profileController, profileSwitchEvent);
        }
    }
}
