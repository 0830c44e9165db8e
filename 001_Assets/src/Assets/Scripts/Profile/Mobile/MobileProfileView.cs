/*
 * Mobile profile header that shows the current username and raises dialogs when the active profile
 * changes. Initialize sets up the menu controller with the same dependencies, then subscribes to
 * profile switches and login-timeout notifications. On each switch the username label is
 * refreshed. Startup dialogs appear only when the user is new or different, and at most one of
 * them appears per switch.
 */
using Assets.Scripts.Cloud.JSON;
using Assets.Scripts.Profile.Common;
using Assets.Scripts.Sync.SyncV4;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Profile.Mobile
{
    public class MobileProfileView : MonoBehaviour, IProfileView
    {
        private ProfileController _profileController;

        public Text UsernameText;
        public MobileProfileMenuController mobileProfileMenuController;
        private SyncThreadController _syncThreadController;

        public void Initialize(ProfileController profileController, UserProfiles userProfiles, SyncThreadController syncThreadController)
        {
            _profileController = profileController;
            _syncThreadController = syncThreadController;
            // The menu gets the sync thread controller, which this view otherwise only stores.
            mobileProfileMenuController.Initialize(profileController, userProfiles, _syncThreadController);
            
            // The handler is registered once per view and removed when the view is destroyed.
            ProfileController.OnProfileSwitch -= HandleProfileSwitch;
            // Removing before adding means calling Initialize twice on the same view still leaves
            // a single subscription.
            ProfileController.OnProfileSwitch += HandleProfileSwitch;
            
            // Each login-timeout notification shows a dialog built from the LoginResponse passed
            // in.
            LambdAuthLogin.LoginOnlineTimeoutCallback += LoginOnlineTimeoutCallback;
        }

        private void HandleProfileSwitch(object sender, ProfileController.ProfileSwitchEvent profileUpdateEvent)
        {
            // The label is updated on every switch, including one that keeps the same username.
            UpdateUserViewStrings(profileUpdateEvent);
            
            var previousUser = profileUpdateEvent.PreviousProfileModel;
            var newUser = profileUpdateEvent.NewProfileModel;
            
            // A null previous profile, as on the first switch, counts as a change. Switching from
            // "guest" to "guest" shows no dialogs.
            if (previousUser == null ||previousUser.Username != newUser.Username)
            {
                DisplayStartupDialogs(profileUpdateEvent);
            }
        }

        private void OnDestroy()
        {
            ProfileController.OnProfileSwitch -= HandleProfileSwitch;
        }

        private void DisplayStartupDialogs(ProfileController.ProfileSwitchEvent profileUpdateEvent)
        {
            // The sync-in-progress error takes priority, so the import-from-guest suggestion is
            // not shown when both flags are set.
            if (profileUpdateEvent.SyncInProgressFlag)
            {
                ProfileDialogMessages.DisplaySyncOnProgressError(profileUpdateEvent);
            }
            else if (profileUpdateEvent.SuggestImportFromGuest)
            {
                DisplayImportDivesFromGuestDialog(profileUpdateEvent);
            }
        }

        private void UpdateUserViewStrings(ProfileController.ProfileSwitchEvent profileSwitchEvent)
        {
            UsernameText.text = profileSwitchEvent.NewProfileModel.Username;
        }

        private void DisplayImportDivesFromGuestDialog(ProfileController.ProfileSwitchEvent profileSwitchEvent)
        {
            ProfileDialogMessages.DisplayImportDivesFromGuestDialog(_profileController, profileSwitchEvent);
        }

        private void LoginOnlineTimeoutCallback(LoginResponse reason)
        {
            ProfileDialogues.DisplayLoginTimoutDialogue(reason);
        }
    }
}
