/*
 * Holds a registration result: whether the account was created, a failure code from the listed
 * constants, and a reason text.
 */
namespace Assets.Scripts.Profile
{
    public class RegistrationResponse
    {
        public const int SERVER_CANNOT_BE_CONTACTED_ERROR_CODE = -1;
        public const int USER_ALREADY_CREATED_ERROR_CODE = 1;
        public const int VERIFICATION_EMAIL_COULD_NOT_BE_SENT_ERROR_CODE = 2;
        public const int EXCEPTION_PARSING_JSON = 3;
        public const int RESULT_NULL_AFTER_PARSING_JSON = 4;
        public bool created;
        public int failureCode;
        public string reason;

    }
}
