using Assets.Scripts.DeviceCommunication.Helpers;
using DiveCANNetwork.UDS;

namespace Assets.Scripts.DeviceCommunication.Application.DiveCAN.Transport
{
    /// <summary>
    /// A DiveCAN request's reply: a device refusal comes with Success true and NegativeResponse
    /// set, Response then stays at its default.
    /// </summary>
    public class DiveCANResponse<T> : IResponseDTO
    {
        public bool Success { get; set; }
        public int ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
        public T Response { get; set; }
        public NegativeResponse NegativeResponse { get; set; }
    }
}
