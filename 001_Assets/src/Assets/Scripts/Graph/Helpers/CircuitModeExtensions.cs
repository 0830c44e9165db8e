namespace Assets.Scripts.Graph.Helpers
{
    public static class CircuitModeExtensions
    {
        /// <summary>
        /// The short name of a record's circuit mode as DiveLogRecord.GetDiveMode returns it.
        /// </summary>
        public static string GetCircuitModeName(this int circuitMode)
        {
            switch (circuitMode)
            {
                case DiveLogRecord.MODE_OC_BO:
                    return "OC";
                case DiveLogRecord.MODE_CC_BO:
                    return "CC";
                case DiveLogRecord.MODE_SC_BO:
                    return "SC";
                default:
                    return string.Empty;
            }
        }
    }
}
