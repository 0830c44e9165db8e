/*
 * Drives the form shown when the session is no longer accepted. It shows the user's name and asks
 * only for the password. Sign-in with a non-empty password disables the inputs and calls the login
 * action. Log out calls the owner's callback directly.
 */
using System;
using UnityEngine.UI;

namespace Assets.Scripts.Profile.Common
{
    /// <summary>
    /// Shown when the cloud no longer accepts a signed-in user's session: the user signs in again
    /// with their password, or logs out.
    /// </summary>
    public class SessionExpiredPanelController : ProfileFormPanelController
    {
        public Text UsernameText;
        public InputField PasswordInputField;
        public Button SignInButton;
        public Button LogOutButton;

        public const string SESSION_EXPIRED_STRING = "Your session has expired. Please sign in again.";
        private const string PASSWORD_CANNOT_BE_EMPTY_STRING = "Please ensure you have written a password";
        private const string INCORRECT_PASSWORD_ERROR_STRING = "I'm sorry, but the password you entered is incorrect.";
        private const string LOGIN_ERROR_DEFAULT_ERROR_STRING = "There was an unexpected error trying to login. Please try again.";
        /// <summary>
        /// The error code the login action reports for a wrong password. Every other code gets the
        /// default message.
        /// </summary>
        private const int LOGIN_INCORRECT_PASSWORD_ERROR_CODE = 2;

        private Action<string, bool, Action<ProfileModel>, Action<int, string>> _onLoginAction;

        public void Initialize(Action onLogOutButtonClicked, Action<string, bool, Action<ProfileModel>, Action<int, string>> onLoginAction)
        {
            _onLoginAction = onLoginAction;
            // Log out is not disabled by any check, but SetLoadingState still turns it off while a
            // sign-in is pending.
            LogOutButton.onClick.AddListener(() => onLogOutButtonClicked());
            SignInButton.onClick.AddListener(OnSignInButtonClicked);
            SetLoadingState(false);
        }

        private void OnSignInButtonClicked()
        {
            var password = PasswordInputField.text;
            if (string.IsNullOrEmpty(password))
            {
                FeedbackTextForUser.text = PASSWORD_CANNOT_BE_EMPTY_STRING;
                return;
            }

            SetLoadingState(true);
            // The login action gets the password, true and two callbacks. On success only the
            // loading state ends, and the panel does not close itself.
            _onLoginAction(password, true, profileModel => SetLoadingState(false), (errorCode, reason) => ShowError(errorCode, reason,
                errorCode == LOGIN_INCORRECT_PASSWORD_ERROR_CODE ? INCORRECT_PASSWORD_ERROR_STRING : LOGIN_ERROR_DEFAULT_ERROR_STRING));
        }

        public void Open(ProfileModel profileModel)
        {
            UsernameText.text = profileModel.Username;
            // The password field is cleared and the feedback line is set to the expiry notice each
            // time the panel opens.
            PasswordInputField.text = string.Empty;
            Show(SESSION_EXPIRED_STRING);
        }

        protected override void SetInputsInteractable(bool isInteractable)
        {
            PasswordInputField.interactable = isInteractable;
            SignInButton.interactable = isInteractable;
            LogOutButton.interactable = isInteractable;
        }
    }
}
