namespace Assets.Scripts.Utility
{
    /// <summary>
    /// Codes the logs store, by name.
    /// </summary>
    public static class EnumResources
    {
        /// <summary>
        /// The header's DecoModel (DiveLogHeader.DECO_MODEL_*).
        /// </summary>
        public enum DecoModels
        {
            GradientFactor = DiveLogHeader.DECO_MODEL_GF,
            VPMB = DiveLogHeader.DECO_MODEL_VPMB,
            VPMB_GFS = DiveLogHeader.DECO_MODEL_VPMB_GFS
        }
    }
}
