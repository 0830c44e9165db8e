namespace TELRELOR_CONSOLE_SCHEMA
{
    /// <summary>
    /// Outcome fields shared by every result: ErrorCode and ErrorMessage are set when Success is
    /// false.
    /// </summary>
    public class OperationResult
    {
        public bool Success { get; set; }
        public int ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
    }
}
