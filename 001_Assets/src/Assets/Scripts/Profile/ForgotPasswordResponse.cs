/*
 * Holds the parsed reply to a password-recovery request: the sent flag, plus failure codes
 * matching the literal numbers ProfileController.ForgotPassword reports.
 */
namespace Assets.Scripts.Profile {
    public class ForgotPasswordResponse {
        public const int SERVER_CANNOT_BE_CONTACTED_ERROR_CODE = -1;
        public const int GENERIC_ERROR_CODE = 0;
        public const int USER_DOES_NOT_EXIST_ERROR_CODE = 1;
        public const int VERIFICATION_EMAIL_COULD_NOT_BE_SENT_ERROR_CODE = 2;
        
        public const int EXCEPTION_PARSING_JSON = 3;
        public const int RESULT_NULL_AFTER_PARSING_JSON = 4;
        
        public bool sent;
    }
}
