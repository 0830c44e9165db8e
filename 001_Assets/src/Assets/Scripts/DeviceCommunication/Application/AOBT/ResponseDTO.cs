/*
 * Two IResponseDTO wrappers pair Success, ErrorCode and ErrorMessage with a payload.
 * AOBTParseResult<T> holds a typed message, and AOBTParser uses byte[] for its failures.
 * AOBTParsedIResponseDTO nests another IResponseDTO.
 */
using Assets.Scripts.DeviceCommunication.Helpers;

namespace Assets.Scripts.DeviceCommunication.Application.AOBT
{
    public class AOBTParseResult<T> : IResponseDTO
    {
        public bool Success { get; set; }
        public int ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
        public T Message { get; set; }
    }

    public class AOBTParsedIResponseDTO : IResponseDTO
    {
        public bool Success { get; set; }
        public int ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
        public IResponseDTO Message { get; set; }
    }
}
