/*
 * Holds a metadata-repair result: an error code from the listed constants plus an untyped reason.
 */
namespace Assets.Scripts.Profile
{
    public class RepairMetadataResponse
    {
        public object Reason { get; set; }
        public int ErrorCode { get; set; }

        public const int DEFAULT_ERROR_CODE = 0;
        public const int EXCEPTION_PARSING_JSON = 1;
        public const int RESULT_NULL_AFTER_PARSING_JSON = 2;
        public const int SERVER_CANNOT_BE_CONTACTED_ERROR_CODE = 10;
    }
}
