namespace Assets.Scripts.Graph
{
    /// <summary>
    /// The axis keys (and titles) the series and axes of the dive graph share.
    /// </summary>
    public static class SharedConstants
    {
        public const string TimeItem = "TIME";
        public const string DepthItem = "DEPTH";
        public const string CnsItem = "CNS";
        public const string PressureItem = "PRESSURE";
        public const string GasesAxisItem = "Gases";
        public const string Gf99Item = "GF99";
    }
}
