namespace Assets.Scripts.Cloud.JSON
{
    /// <summary>
    /// Why a cloud call failed: the HTTP status, or CloudService.SERVER_CANNOT_BE_CONTACTED_ERROR_CODE,
    /// with the reason given.
    /// </summary>
    public class CloudServiceFailureResponse
    {
        public int ErrorCode;
        public string Reason;
    }
}
