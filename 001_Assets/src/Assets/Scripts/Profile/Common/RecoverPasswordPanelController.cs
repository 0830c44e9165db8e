/*
 * Drives the forgotten-password form. Initialize wires the send and back buttons to callbacks the
 * owner supplies, and Open fills in the email and shows the form. Sending with an email that holds
 * an "@" disables the inputs and calls the recover action with a success callback and a failure
 * callback. Success shows an alert and hands a profile built from the lowercased email to the done
 * callback. Failure re-enables the inputs and shows a message chosen by the error code.
 */
using System;
using MaterialUI;
using UnityEngine.UI;

namespace Assets.Scripts.Profile.Common
{
    /// <summary>
    /// Forgotten password form: asks the cloud to mail a password reset to the email, then hands
    /// back to the login panel with that email.
    /// </summary>
    public class RecoverPasswordPanelController : ProfileFormPanelController
    {
        public InputField EmailInputField;
        public Button SendButton;
        public Button BackButton;

        private const string MUST_BE_VALID_EMAIL_STRING = "Please ensure you have written a valid email address";
        private const string NO_CONNECTION_STRING = "Unable to contact server. \nPlease check your internet connection and try again";
        private const string RECOVER_ERROR_DEFAULT_STRING = "The password reset email could not be sent. Please check the email address and try again.";
        public const string RECOVER_SENT_TITLE_STRING = "Email Sent";
        public const string RECOVER_SENT_BODY_STRING = "We sent you an email to reset your password. Please check your email, as well as the spam folder.";

        /// <summary>
        /// Called with the email, a success callback and a failure callback that takes the error
        /// code and the reason. The form stays in its loading state until one of the callbacks
        /// runs.
        /// </summary>
        private Action<string, Action, Action<int, string>> _onForgotPasswordAction;
        private Action<ProfileModel> _onDone;

        public void Initialize(Action<string, Action, Action<int, string>> onForgotPasswordAction, Action<ProfileModel> onDone)
        {
            _onForgotPasswordAction = onForgotPasswordAction;
            _onDone = onDone;
            SendButton.onClick.AddListener(OnSendButtonClicked);
            // Back hands over the email field lowercased and unchecked, so an empty field passes
            // an empty string.
            BackButton.onClick.AddListener(() => _onDone(ProfileModelFactory.CreateProfile(EmailInputField.text.ToLower())));
            SetLoadingState(false);
        }

        private void OnSendButtonClicked()
        {
            var email = EmailInputField.text;
            // This is the only check. "a@" passes, while a text without "@" is refused without
            // calling the cloud.
            if (string.IsNullOrEmpty(email) || !email.Contains("@"))
            {
                FeedbackTextForUser.text = MUST_BE_VALID_EMAIL_STRING;
                return;
            }

            SetLoadingState(true);
            _onForgotPasswordAction(email, () =>
            {
                SetLoadingState(false);
                DialogManager.ShowAlert(RECOVER_SENT_BODY_STRING, () => { }, "OK", RECOVER_SENT_TITLE_STRING, MaterialIconHelper.GetIcon(MaterialIconEnum.EMAIL));
                // The request sends the email as typed, but the profile handed back uses it
                // lowercased.
                _onDone(ProfileModelFactory.CreateProfile(email.ToLower()));
            }, (errorCode, reason) => ShowError(errorCode, reason,
                errorCode == ForgotPasswordResponse.SERVER_CANNOT_BE_CONTACTED_ERROR_CODE ? NO_CONNECTION_STRING : RECOVER_ERROR_DEFAULT_STRING));
        }

        public void Open(string email)
        {
            EmailInputField.text = email;
            // The empty feedback clears any message left from an earlier attempt.
            Show(string.Empty);
        }

        protected override void SetInputsInteractable(bool isInteractable)
        {
            EmailInputField.interactable = isInteractable;
            SendButton.interactable = isInteractable;
            BackButton.interactable = isInteractable;
        }
    }
}
