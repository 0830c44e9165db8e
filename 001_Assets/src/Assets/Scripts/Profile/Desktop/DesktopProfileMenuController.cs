/*
 * Drives the desktop profile menu, which shows one of three sub-panels picked from the state of a
 * profile: login, logged-in profile, or session-expired. Initialize must run before Open or any
 * profile switch. It stores the profile controller and profile store, gives each panel the
 * ProfileController callbacks it invokes, subscribes to the profile-switch event, and leaves
 * everything hidden. Open and the switch handler both close all three panels first and then open
 * one. A guest gets the login panel, a profile flagged as needing a new login gets the
 * session-expired panel, and any other profile gets the logged-in panel.
 */
using Assets.Scripts.Profile.Common;
using Assets.Scripts.UI.GUI.Desktop.HeaderMenu;
using UnityEngine;

namespace Assets.Scripts.Profile.Desktop
{
    public class DesktopProfileMenuController : MonoBehaviour, IMenuView
    {
        public LoginPanelController LoginPanel;
        public DesktopLoggedInProfilePanelController LoggedInProfilePanel;
        public SessionExpiredPanelController SessionExpiredPanelController;

        private ProfileController _profileController;
        private UserProfiles _userProfiles;

        public void Initialize(ProfileController profileController, UserProfiles userProfiles)
        {
            _profileController = profileController;
            _userProfiles = userProfiles;

            // The event is reached through the ProfileController type rather than the stored
            // instance, so this handler runs on switches raised through that type.
            ProfileController.OnProfileSwitch += OnProfileSwitch;
            
            LoginPanel.Initialize(
                _profileController.ProfileLogin,
                _profileController.SendVerification,
                _profileController.RegisterProfile,
                _profileController.ForgotPassword
            );

            // Logout is wrapped in a parameterless lambda that supplies this class's success and
            // failure handlers, so the panels never see those handlers.
            LoggedInProfilePanel.Initialize(
                () => { _profileController.ProfileLogout(LogoutSuccessAction, LogoutFailureAction); },
                _profileController.GoOnline,
                _profileController.RepairMetadata,
                _userProfiles
            );

            SessionExpiredPanelController.Initialize(
                () => { _profileController.ProfileLogout(LogoutSuccessAction, LogoutFailureAction); },
                _profileController.ProfileLoginExpiredCredentials
            );

            // Closing every panel and the menu itself puts the view in a known hidden state until
            // Open or a profile switch picks a panel.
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

            // After a switch to guest, the login panel gets the previous profile, for example the
            // account just logged out of. Open instead passes the last signed-in user.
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
            gameObject.SetActive(true);

            // GetLastActiveUser falls back to the guest profile when the stored name is not among
            // the local profiles.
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

        public void Close()
        {
            gameObject.SetActive(false);
            LoginPanel.Close();
            LoggedInProfilePanel.Close();
            SessionExpiredPanelController.Close();
        }

        /// <summary>
        /// activeSelf reads only this object's own active flag, so this can return true while a
        /// parent object is inactive.
        /// </summary>
        public bool IsOpen()
        {
            return gameObject.activeSelf;
        }
    }
}
