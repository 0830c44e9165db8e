/*
 * Drives the registration form. Initialize stores the register action and the callback that hands
 * back to the login panel, then wires both buttons. A click runs three checks in order: an email
 * containing "@", a non-empty password, and a matching confirmation. The first check that fails
 * writes its message and stops, so the cloud is never called. Otherwise the inputs are disabled
 * until the register action answers. Success shows the verification alert and hands back a profile
 * with the lowercased email. Failure maps the error code to a message. Open clears both password
 * fields each time.
 */
using System;
using MaterialUI;
using UnityEngine.UI;

namespace Assets.Scripts.Profile.Common
{
    /// <summary>
    /// Registration form: checks the email and the twice-typed password, registers, and on success
    /// tells the user to verify their email before handing back to the login panel with the new
    /// account's email.
    /// </summary>
    public class RegisterPanelController : ProfileFormPanelController
    {
        public InputField EmailInputField;
        public InputField PasswordInputField;
        public InputField ConfirmPasswordInputField;
        public Button RegisterButton;
        public Button BackButton;

        private const string MUST_BE_VALID_EMAIL_STRING = "Please ensure you have written a valid email address";
        private const string PASSWORD_CANNOT_BE_EMPTY_STRING = "Please ensure you have written a password";
        private const string PASSWORDS_DO_NOT_MATCH_STRING = "The passwords do not match";
        private const string USER_ALREADY_EXISTS_STRING = "An account with this email already exists. Please sign in.";
        private const string VERIFICATION_NOT_SENT_STRING = "Your account was created, but the verification email could not be sent.";
        private const string NO_CONNECTION_STRING = "Unable to contact server. \nPlease check your internet connection and try again";
        private const string REGISTER_ERROR_DEFAULT_STRING = "There was an unexpected error trying to register. Please try again.";
        public const string REGISTERED_TITLE_STRING = "Account Created";
        public const string REGISTERED_BODY_STRING = "We sent you an email with a verification link. Please verify your email, then sign in.";

        /// <summary>
        /// Called with the lowercased email, the password, a success callback and a failure
        /// callback that takes the error code and the reason.
        /// </summary>
        private Action<string, string, Action, Action<int, string>> _onRegisterAction;
        private Action<ProfileModel> _onRegistered;

        public void Initialize(Action<string, string, Action, Action<int, string>> onRegisterAction, Action<ProfileModel> onRegistered)
        {
            _onRegisterAction = onRegisterAction;
            _onRegistered = onRegistered;
            RegisterButton.onClick.AddListener(OnRegisterButtonClicked);
            // Back returns the lowercased email field without the checks the register button runs.
            BackButton.onClick.AddListener(() => _onRegistered(ProfileModelFactory.CreateProfile(EmailInputField.text.ToLower())));
            SetLoadingState(false);
        }

        private void OnRegisterButtonClicked()
        {
            // The email is lowercased before the check. The same lowercased text is sent and
            // handed back, so "A@B" registers as "a@b".
            var email = EmailInputField.text.ToLower();
            var password = PasswordInputField.text;
            if (string.IsNullOrEmpty(email) || !email.Contains("@"))
            {
                FeedbackTextForUser.text = MUST_BE_VALID_EMAIL_STRING;
                return;
            }
            if (string.IsNullOrEmpty(password))
            {
                FeedbackTextForUser.text = PASSWORD_CANNOT_BE_EMPTY_STRING;
                return;
            }
            // The comparison is exact, so passwords that differ only in case or in spaces do not
            // match.
            if (password != ConfirmPasswordInputField.text)
            {
                FeedbackTextForUser.text = PASSWORDS_DO_NOT_MATCH_STRING;
                return;
            }

            // Disabling the inputs here keeps a second click from registering twice while the
            // first request is pending.
            SetLoadingState(true);
            _onRegisterAction(email, password, () =>
            {
                SetLoadingState(false);
                DialogManager.ShowAlert(REGISTERED_BODY_STRING, () => { }, "OK", REGISTERED_TITLE_STRING, MaterialIconHelper.GetIcon(MaterialIconEnum.EMAIL));
                _onRegistered(ProfileModelFactory.CreateProfile(email));
            }, (errorCode, reason) =>
            {
                string message;
                // Three error codes have their own message. Any other code, including unknown
                // ones, gets the default message. ShowError also puts the code itself in the
                // feedback line.
                switch (errorCode)
                {
                    case RegistrationResponse.USER_ALREADY_CREATED_ERROR_CODE:
                        message = USER_ALREADY_EXISTS_STRING;
                        break;
                    case RegistrationResponse.VERIFICATION_EMAIL_COULD_NOT_BE_SENT_ERROR_CODE:
                        message = VERIFICATION_NOT_SENT_STRING;
                        break;
                    case RegistrationResponse.SERVER_CANNOT_BE_CONTACTED_ERROR_CODE:
                        message = NO_CONNECTION_STRING;
                        break;
                    default:
                        message = REGISTER_ERROR_DEFAULT_STRING;
                        break;
                }
                ShowError(errorCode, reason, message);
            });
        }

        public void Open(string email)
        {
            EmailInputField.text = email;
            PasswordInputField.text = string.Empty;
            // Both password fields are emptied on every Open, so no password survives from an
            // earlier visit.
            ConfirmPasswordInputField.text = string.Empty;
            Show(string.Empty);
        }

        protected override void SetInputsInteractable(bool isInteractable)
        {
            EmailInputField.interactable = isInteractable;
            PasswordInputField.interactable = isInteractable;
            ConfirmPasswordInputField.interactable = isInteractable;
            RegisterButton.interactable = isInteractable;
            BackButton.interactable = isInteractable;
        }
    }
}
