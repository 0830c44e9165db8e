/*
 * Drives the mobile profile menu, which shows the login, logged-in or session-expired sub-panel
 * inside a frame object rather than toggling its own GameObject. Initialize must run before Open
 * or any switch. It wires the ProfileController callbacks into each panel, subscribes to profile
 * switches and hides the frame and panels. Unlike the desktop menu, the logged-in panel here also
 * gets a sync action and the SyncThreadController instead of the profile store. Open and the
 * switch handler close all panels and then open exactly one, chosen by guest, needs-new-login, or
 * otherwise. Close only hides the frame and leaves the panels' own open state as it was.
 */
using Assets.Scripts.Profile.Common;
using Assets.Scripts.Sync.SyncV4;
using UnityEngine;

namespace Assets.Scripts.Profile.Mobile
{
    public class MobileProfileMenuController : MonoBehaviour
    {
        /// <summary>
        /// Serialized container whose active flag is what Open and Close toggle; this component's
        /// own GameObject stays active.
        /// </summary>
        [SerializeField] private GameObject _frame;

        public LoginPanelController LoginPanel;
        public MobileLoggedInProfilePanelController LoggedInProfilePanel;
        public SessionExpiredPanelController SessionExpiredPanelController;

        private ProfileController _profileController;
        private UserProfiles _userProfiles;
        private SyncThreadController _syncThreadController;

        public void Initialize(ProfileController profileController, UserProfiles userProfiles, SyncThreadController syncThreadController)
        {
            _profileController = profileController;
            _userProfiles = userProfiles;
            _syncThreadController = syncThreadController;

            ProfileController.OnProfileSwitch += OnProfileSwitch;

            // The frame is hidden before the panels are initialized. Close at the end hides it
            // again, so the menu starts hidden either way.
            _frame.SetActive(false);

            LoginPanel.Initialize(
                _profileController.ProfileLogin,
                _profileController.SendVerification,
                _profileController.RegisterProfile,
                _profileController.ForgotPassword 
            );
            
            // The argument order here differs from the desktop panel: logout, go-online, sync,
            // repair, then the sync thread controller.
            LoggedInProfilePanel.Initialize(
                () => { _profileController.ProfileLogout(LogoutSuccessAction, LogoutFailureAction);},
                _profileController.GoOnline,
                _profileController.PerformSync, 
                _profileController.RepairMetadata,
                _syncThreadController
             );
            
            SessionExpiredPanelController.Initialize(
                () => { _profileController.ProfileLogout(LogoutSuccessAction, LogoutFailureAction);},
                _profileController.ProfileLoginExpiredCredentials
            );
            
            LoginPanel.Close();
            LoggedInProfilePanel.Close();
            SessionExpiredPanelController.Close();
            Close();
        }

        private void OnProfileSwitch(object sender, ProfileController.ProfileSwitchEvent profileSwitchEvent)
        {
            LoginPanel.Close();
            LoggedInProfilePanel.Close();
            SessionExpiredPanelController.Close();

            // A guest switch gives the login panel the previous profile; Open below uses the last
            // signed-in user instead.
            if (profileSwitchEvent.NewProfileModel.IsGuest)
            {
                LoginPanel.Open(profileSwitchEvent.PreviousProfileModel);
            }
            else if (profileSwitchEvent.NewProfileModel.RequiresLoggingInAgain)
            {
                SessionExpiredPanelController.Open(profileSwitchEvent.NewProfileModel);
            }
            else
            {
                LoggedInProfilePanel.Open(profileSwitchEvent.NewProfileModel);
            }
        }

        private void LogoutSuccessAction(ProfileModel profileModel)
        {
        }

        private void LogoutFailureAction(int code, string reason)
        {
        }

        public void Open()
        {
            _frame.SetActive(true);

            // The guest profile is the fallback when the saved last-active name has no local
            // profile.
            var currentProfile = _userProfiles.GetLastActiveUser();

            LoginPanel.Close();
            LoggedInProfilePanel.Close();
            SessionExpiredPanelController.Close();

            if (currentProfile.IsGuest)
            {
                LoginPanel.Open(_userProfiles.GetLastSignedInUser());
            }
            else if (currentProfile.RequiresLoggingInAgain)
            {
                SessionExpiredPanelController.Open(currentProfile);
            }
            else
            {
                LoggedInProfilePanel.Open(currentProfile);
            }
        }

        /// <summary>
        /// The sub-panels are not closed here. Open closes them all before choosing one, so a stale
        /// panel does not show after reopening.
        /// </summary>
        public void Close()
        {
            _frame.SetActive(false);
        }
    }
}
