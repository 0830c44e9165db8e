/*
 * Int codes that AOBTParser puts in a failed result's ErrorCode: 1, 2 and 3 for null, too-short
 * and unknown-handler frames.
 */
namespace Assets.Scripts.DeviceCommunication.Application.AOBT
{
    public class Errors
    {
        public const int CANNOT_PARSE_NULL_MESSAGE = 1;
        public const int CANNOT_PARSE_MESSAGE_TOO_SHORT = 2;
        public const int CANNOT_PARSE_INVALID_HANDLER = 3;
        public const int CANNOT_PARSE_UNSUPPORTED_MESSAGE_ID = 4;
    }
}
