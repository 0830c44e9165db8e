/*
 * Drives a sign-in form. Initialize wires the button and field listeners, stores the login and
 * resend-verification callbacks, and hands the register and recover-password callbacks to child
 * panels; when one of those panels succeeds, it closes and this form reopens with the returned
 * profile. A sign-in click checks the email and password locally, enters a loading state and calls
 * the stored login callback. That callback's success or error branch ends the loading state and
 * shows a message, or, for an unverified email, offers a resend-verification dialog that can retry
 * itself. Open and Close show and hide the panel, and Close also closes both child panels.
 * Initialize must run before any click, because the click handlers call the stored callbacks
 * directly.
 */
using System;
using Assets.Scripts.UI;
using MaterialUI;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Profile.Common {
    public class LoginPanelController : MonoBehaviour {

        #region Panels
        public RegisterPanelController RegisterPanelController;
        public RecoverPasswordPanelController RecoverPasswordPanelController;
        #endregion

        #region Inspector
        /// <summary>
        /// These references are set in the inspector. Every one except WorkOfflineToggle and
        /// FormSubmissionController is used without a null check, so each must be assigned.
        /// </summary>
        public InputField EmailInputField;
        public InputField PasswordInputField;
        /// <summary>
        /// Optional: when it is absent, the form always signs in online.
        /// </summary>
        public Toggle WorkOfflineToggle;
        public Text FeedbackTextForUser;
        public CircularProgressIndicator ProgressIndicator;
        public Button SignInButton;
        public Button RegisterButton;
        public Button ForgotPasswordButton;
        public FormSubmissionController FormSubmissionController;
        #endregion

        #region Private variables
        /// <summary>
        /// Login callback arguments, in order: email, password, work-online flag, a success
        /// callback with the profile, and an error callback with a numeric code and a reason.
        /// </summary>
        private Action<string, string, bool, Action<ProfileModel>, Action<int, string>> _onLoginAction;
        private Action<ProfileModel> _onLoginSuccessAction;
        /// <summary>
        /// Resend callback arguments, in order: email, a success callback, and an error callback
        /// with a code and a reason.
        /// </summary>
        private Action<string, Action, Action<int, string>> _onResendVerificationAction;
        #endregion

        #region Constants

        private const string OK_STRING = "OK";
        private const string MUST_BE_VALID_EMAIL_STRING = "Please ensure you have written a valid email address";
        private const string PASSWORD_CANNOT_BE_EMPTY_STRING = "Please ensure you have written a password";
        private const string USER_NOT_FOUND_ERROR_STRING = "I'm sorry, but the email entered was not found." +
                                                           "\nClick register to make a new account.";
        private const string INCORRECT_PASSWORD_ERROR_STRING = "I'm sorry, but the password you entered is incorrect." +
                                                               "\nIf you forgot your password, please click 'I have forgotten my password'";
        private const string LOGIN_ERROR_DEFAULT_ERROR_STRING = "There was an unexpected error trying to login." +
                                                               "\nPlease try again. If the problem persists, contact: techsupport@vendor.example";
        private const string INTERNET_DISCONNECTED_ERROR_STRING =
            "I'm sorry, there is no connection to the internet. " +
            "\nPlease check your internet and try again, or work offline.";
        private const string SESSION_EXPIRED_STRING =
            "Your session has timed out. Please sign in again to access online Cloud features.";
        private const string PROFILE_DOES_NOT_EXIST_LOCALLY_ERROR_STRING =
            "I'm sorry, but this device does not have a record of this account." +
            "\nPlease try signing in online first or registering your account.";
        private const string LOGIN_SUCCESS = "Successfully logged in.";



        private const string RESEND_VERIFICATION_BODY_STRING =
            "Your account has not yet been verified by email. " +
            "Please try checking your spam folder for the verification link. " +
            "\n\n" +
            "If you did not receive an email from us, we can resend it.";
        private const string RESEND_VERIFICATION_TITLE_STRING = "Resend Verification Email";
        private const string RESEND_VERIFICATION_CONFIRM_STRING = "Not yet verified";
        private const string RESEND_VERIFICATION_CANCEL_STRING = "I'll check my email";
        private const string RESEND_VERIFICATION_RESPONSE_BODY_STRING =
            "Resent verification email. Please check your email, as well as the spam folder.";
        private const string SEND_VERIFICATION_RESPONSE_TITLE_STRING = "Email Sent";
        private const string SEND_VERIFICATION_RESPONSE_ERROR_TITLE_STRING = "Email not Sent";
        private const string SEND_VERIFICATION_USER_ALREADY_VERIFIED_ERROR_STRING =
            "You are already verified. Please try logging in.";
        private const string SEND_VERIFICATION_THROTTLED_ERROR_STRING = "Too many verification emails have been sent recently. " +
                                                                        "\nIf you are still having trouble please contact us at support@vendor.example";
        private const string SEND_VERIFICATION_UNABLE_TO_SEND_ERROR_STRING = "Unable to send verification email. Please try again. " +
                                                                        "\nIf the problem persists, contact us at support@vendor.example";
        private const string SEND_VERIFICATION_SERVER_CANNOT_BE_CONTACTED_ERROR_STRING = "Unable to contact server. " +
                                                                        "\nPlease check your internet connection and try again";
        private const string SEND_VERIFICATION_TRY_AGAIN_STRING = "Resend verification email";
        private const string RESEND_VERIFICATION_LOADING_STRING = "Sending verification email";

        /// <summary>
        /// Codes from the login error callback. Code 4 opens a dialog instead of setting feedback
        /// text. Any code not listed here gets the default message.
        /// </summary>
        private const int LOGIN_USER_NOT_FOUND_ERROR_CODE = 1;
        private const int LOGIN_INCORRECT_PASSWORD_ERROR_CODE = 2;
        private const int LOGIN_EMAIL_NOT_VERIFIED_ERROR_CODE = 4;
        private const int LOGIN_PROFILE_NOT_ON_DEVICE_ERROR_CODE = 7;
        private const int LOGIN_NO_INTERNET_ERROR_CODE = 9;

        /// <summary>
        /// Codes from the resend error callback. They overlap numerically with the login codes but
        /// are matched only in InvokeResendVerification.
        /// </summary>
        private const int SEND_VERIFICATION_ALREADY_VERIFIED_ERROR_CODE = 1;
        private const int SEND_VERIFICATION_THROTTLED_ERROR_CODE = 2;
        private const int SEND_VERIFICATION_NO_CONNECTION_ERROR_CODE = 10;

        #endregion



        /// <summary>
        /// Call once before the panel is used. It leaves the form idle with both child panels
        /// closed. The register and forgot-password callbacks are not stored here; they go straight
        /// to the child panels.
        /// </summary>
        public void Initialize(Action<string, string, bool, Action<ProfileModel>, Action<int, string>> onLoginAction,
            Action<string, Action, Action<int, string>> onResendVerificationAction,
            Action<string, string, Action, Action<int, string>> onRegisterAction,
            Action<string, Action, Action<int, string>> onForgotPasswordAction) {

            SignInButton.onClick.AddListener(OnSignInButtonClicked);
            RegisterButton.onClick.AddListener(OnRegisterButtonClicked);
            ForgotPasswordButton.onClick.AddListener(OnForgotPasswordButtonClicked);

            _onLoginAction = onLoginAction;
            _onResendVerificationAction = onResendVerificationAction;

            // After a successful registration the child panel closes and this form reopens,
            // prefilled from the returned profile.
            RegisterPanelController.Initialize(onRegisterAction, profileModel => {
                RegisterPanelController.Close();
                Open(profileModel);
            });

            RecoverPasswordPanelController.Initialize(onForgotPasswordAction, profileModel => {
                RecoverPasswordPanelController.Close();
                Open(profileModel);
            });

            if (WorkOfflineToggle != null) {
                // Offline mode hides the password field, because OnSignInButtonClicked only
                // requires a password when working online.
                WorkOfflineToggle.onValueChanged.AddListener(isEnabled => {
                    PasswordInputField.gameObject.SetActive(!isEnabled);
                    FeedbackTextForUser.text = string.Empty;
                });
            }

            // Any edit clears the last feedback message, so an old error does not stay beside new
            // input.
            EmailInputField.onValueChanged.AddListener(email => {
                FeedbackTextForUser.text = string.Empty;
            });

            PasswordInputField.onValueChanged.AddListener(password => {
                FeedbackTextForUser.text = string.Empty;
            });

            SetLoadingState(false);
            RegisterPanelController.Close();
            RecoverPasswordPanelController.Close();
        }

        private void OnSignInButtonClicked() {
            FeedbackTextForUser.text = string.Empty;

            // The email is lowercased before it is checked and passed to the login callback.
            var email = EmailInputField.text.ToLower();
            var password = PasswordInputField.text;
            var workOnline = WorkOfflineToggle == null || !WorkOfflineToggle.isOn;
            // Checks only that the text is non-empty and contains '@'. For example, 'a@' passes,
            // while 'abc' shows MUST_BE_VALID_EMAIL_STRING.
            if (string.IsNullOrEmpty(email) || !email.Contains("@")) {
                FeedbackTextForUser.text = MUST_BE_VALID_EMAIL_STRING;
                return;
            }

            // A password is required only when working online; an offline sign-in accepts an empty
            // one.
            if (workOnline && string.IsNullOrEmpty(password)) {
                FeedbackTextForUser.text = PASSWORD_CANNOT_BE_EMPTY_STRING;
                return;
            }

            // The loading state disables the sign-in button, so a second click cannot start
            // another login until one of the callbacks ends the loading state.
            SetLoadingState(true);
            _onLoginAction(email, password, workOnline, profileModel => {
                FeedbackTextForUser.text = LOGIN_SUCCESS;
                SetLoadingState(false);
            }, (errorCode, reason) => {
                SetLoadingState(false);
                Debug.LogError(reason);

                // An unverified email gets the resend dialog instead of feedback text. The
                // feedback text stays empty because it was cleared at the start of the click.
                if (errorCode == LOGIN_EMAIL_NOT_VERIFIED_ERROR_CODE) {
                    DisplayConfirmResendVerificationDialog(email);
                    return;
                }

                // The message starts with a line break and the code. For example, code 2 gives
                // '[Error: 2] ' followed by INCORRECT_PASSWORD_ERROR_STRING.
                var errorMessageString = $"\n[Error: {errorCode}] ";
                switch (errorCode) {
                    case LOGIN_USER_NOT_FOUND_ERROR_CODE:
                        errorMessageString += USER_NOT_FOUND_ERROR_STRING;
                        break;
                    case LOGIN_INCORRECT_PASSWORD_ERROR_CODE:
                        errorMessageString += INCORRECT_PASSWORD_ERROR_STRING;
                        break;
                    case LOGIN_PROFILE_NOT_ON_DEVICE_ERROR_CODE:
                        errorMessageString += PROFILE_DOES_NOT_EXIST_LOCALLY_ERROR_STRING;
                        break;
                    case LOGIN_NO_INTERNET_ERROR_CODE:
                        errorMessageString += INTERNET_DISCONNECTED_ERROR_STRING;
                        break;
                    default:
                        errorMessageString += LOGIN_ERROR_DEFAULT_ERROR_STRING;
                        break;
                }

                FeedbackTextForUser.text = errorMessageString;
            });
        }

        /// <summary>
        /// Confirming runs InvokeResendVerification for the same email; cancelling does nothing.
        /// </summary>
        private void DisplayConfirmResendVerificationDialog(string email) {
            DialogManager.ShowAlert(
                RESEND_VERIFICATION_BODY_STRING,
                () => InvokeResendVerification(email),
                RESEND_VERIFICATION_TITLE_STRING,
                RESEND_VERIFICATION_CONFIRM_STRING,
                MaterialIconHelper.GetIcon(MaterialIconEnum.ACCOUNT_CIRCLE),
                () => { },
                RESEND_VERIFICATION_CANCEL_STRING);
        }

        /// <summary>
        /// Shows a progress bar while the resend callback runs. Both outcomes hide it before
        /// showing their result alert.
        /// </summary>
        private void InvokeResendVerification(string email) {
            DialogProgress loadingDialog = DialogManager.ShowProgressLinear(RESEND_VERIFICATION_LOADING_STRING);
            _onResendVerificationAction(email, () => {
                loadingDialog.Hide();
                DialogManager.ShowAlert(RESEND_VERIFICATION_RESPONSE_BODY_STRING,
                    () => { }, OK_STRING, SEND_VERIFICATION_RESPONSE_TITLE_STRING,
                    MaterialIconHelper.GetIcon(MaterialIconEnum.EMAIL));
            }, (errorCode, reason) => {
                loadingDialog.Hide();
                Debug.LogError(reason);

                var errorString = $"\n[Error: {errorCode}] ";
                // Codes 3, 4 and 5 share the unable-to-send text. Any other unlisted code shows
                // only the '[Error: n] ' prefix.
                switch (errorCode) {
                    case SEND_VERIFICATION_ALREADY_VERIFIED_ERROR_CODE:
                        errorString += SEND_VERIFICATION_USER_ALREADY_VERIFIED_ERROR_STRING;
                        break;
                    case SEND_VERIFICATION_THROTTLED_ERROR_CODE:
                        errorString += SEND_VERIFICATION_THROTTLED_ERROR_STRING;
                        break;
                    case SEND_VERIFICATION_NO_CONNECTION_ERROR_CODE:
                        errorString += SEND_VERIFICATION_SERVER_CANNOT_BE_CONTACTED_ERROR_STRING;
                        break;
                    case 3:
                    case 4:
                    case 5:
                        errorString += SEND_VERIFICATION_UNABLE_TO_SEND_ERROR_STRING;
                        break;
                }

                // The secondary button calls this method again with the same email, so each retry
                // opens a fresh progress dialog and can be repeated any number of times.
                DialogManager.ShowAlert(errorString,
                    () => { }, OK_STRING, SEND_VERIFICATION_RESPONSE_ERROR_TITLE_STRING,
                    MaterialIconHelper.GetIcon(MaterialIconEnum.EMAIL), () => InvokeResendVerification(email), SEND_VERIFICATION_TRY_AGAIN_STRING);
            });
        }

        /// <summary>
        /// Close runs first because it also closes the register panel; opening that panel first
        /// would be undone immediately. The typed email text is passed along.
        /// </summary>
        private void OnRegisterButtonClicked() {
            Close();
            RegisterPanelController.Open(EmailInputField.text);
        }

        /// <summary>
        /// Same order as registration: Close would otherwise close the recover-password panel right
        /// after it opened.
        /// </summary>
        private void OnForgotPasswordButtonClicked() {
            Close();
            RecoverPasswordPanelController.Open(EmailInputField.text);
        }

        /// <summary>
        /// Fills the email with the profile's username. A null profile yields null, and a guest
        /// profile gets an empty field.
        /// </summary>
        public void Open(ProfileModel profileModel = null) {
            EmailInputField.text = profileModel?.Username;
            if (profileModel != null && profileModel.IsGuest) {
                EmailInputField.text = string.Empty;
            }
            PasswordInputField.text = string.Empty;
            FeedbackTextForUser.text = string.Empty;
            // Turning the toggle off can fire its listener, which clears the feedback. Doing this
            // before the session-expired check keeps that message visible.
            if (WorkOfflineToggle != null) {
                WorkOfflineToggle.isOn = false;
            }

            if (profileModel != null && profileModel.RequiresLoggingInAgain) {
                FeedbackTextForUser.text = SESSION_EXPIRED_STRING;
            }

            gameObject.SetActive(true);
            FormSubmissionController?.Open();
        }

        /// <summary>
        /// Hides this panel and both child panels together.
        /// </summary>
        public void Close() {
            gameObject.SetActive(false);
            RegisterPanelController.Close();
            RecoverPasswordPanelController.Close();
        }

        /// <summary>
        /// The selected control is saved before the inputs become non-interactable and restored
        /// only after they are interactable again. The feedback text and the spinner swap
        /// visibility.
        /// </summary>
        private void SetLoadingState(bool loadingState) {
            if (loadingState) FormSubmissionController?.SaveSelectable();
            FeedbackTextForUser.gameObject.SetActive(!loadingState);
            ProgressIndicator.gameObject.SetActive(loadingState);
            SetInputsInteractable(!loadingState);
            if (!loadingState) FormSubmissionController?.RestoreSelectable();
        }

        /// <summary>
        /// WorkOfflineToggle is not included, so it stays interactive while loading.
        /// </summary>
        private void SetInputsInteractable(bool isInteractable) {
            EmailInputField.interactable = isInteractable;
            PasswordInputField.interactable = isInteractable;
            SignInButton.interactable = isInteractable;
            RegisterButton.interactable = isInteractable;
            ForgotPasswordButton.interactable = isInteractable;
        }
    }
}
