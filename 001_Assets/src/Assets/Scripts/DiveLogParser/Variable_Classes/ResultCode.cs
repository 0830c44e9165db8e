namespace Assets.Scripts.DiveLogParser.Variable_Classes
{
    /// <summary>
    /// Outcome of parsing a manifest page; 0 is success under both names the callers use.
    /// </summary>
    public enum ResultCode
    {
        Ok = 0,
        SUCCESS = 0,
        NoData = 1,
        BadLength = 2
    }
}
