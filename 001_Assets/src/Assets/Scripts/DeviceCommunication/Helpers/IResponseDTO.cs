/*
 * Common result shape for responses: a success flag plus an error code and an error message.
 */
namespace Assets.Scripts.DeviceCommunication.Helpers
{
    public interface IResponseDTO
    {
        bool Success { get; set; }

        int ErrorCode { get; set; }

        string ErrorMessage { get; set; }
    }
}
