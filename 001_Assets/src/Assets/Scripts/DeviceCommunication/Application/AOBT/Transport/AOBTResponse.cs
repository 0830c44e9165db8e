/*
 * Generic IResponseDTO carrying a typed Response beside the same Success, ErrorCode and
 * ErrorMessage fields as the parse results, all plain auto-properties.
 */
using Assets.Scripts.DeviceCommunication.Helpers;

namespace Assets.Scripts.DeviceCommunication.Application.AOBT.Transport
{
    public class AOBTResponse<T> : IResponseDTO
    {
        public T Response { get; set; }
        public bool Success
        {
            get;
            set;
        }
        public int ErrorCode
        {
            get;
            set;
        }
        public string ErrorMessage
        {
            get;
            set;
        }
    }
}
