namespace Assets.Scripts.DeviceCommunication.Helpers
{
    /// <summary>
    /// Hands a failed step's error on to the result of the call that made it.
    /// </summary>
    public static class ResponseDTOExtensions
    {
        /// <summary>
        /// Copies Success, ErrorCode and ErrorMessage from source and returns the target.
        /// </summary>
        public static T PropagateErrorFrom<T>(this T target, IResponseDTO source) where T : IResponseDTO
        {
            target.Success = source.Success;
            target.ErrorCode = source.ErrorCode;
            target.ErrorMessage = source.ErrorMessage;
            return target;
        }
    }
}
