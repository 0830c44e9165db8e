namespace Assets.Scripts.UI.DiveDetails.Config
{
    /// <summary>
    /// Tuning of the mobile details screen: how a field selected for editing is scrolled into
    /// view (ScrollViewToPosition).
    /// </summary>
    public static class DiveDetailsConfig
    {
        /// <summary>
        /// The values in use until Initialize is given others.
        /// </summary>
        public static readonly DiveDetailsConfigData Defaults = new DiveDetailsConfigData
        {
            MobileSnapToFieldOffset = 40f,
            MobileSnapToMinimumDifferenceToMove = 20f
        };

        private static DiveDetailsConfigData _data = Defaults;

        /// <summary>
        /// How far below the top of the view a field comes to rest.
        /// </summary>
        public static float MobileSnapToFieldOffset
        {
            get { return _data.MobileSnapToFieldOffset; }
        }

        /// <summary>
        /// A field nearer than this to the top of the view is not scrolled to.
        /// </summary>
        public static float MobileSnapToMinimumDifferenceToMove
        {
            get { return _data.MobileSnapToMinimumDifferenceToMove; }
        }

        public static void Initialize()
        {
            Initialize(Defaults);
        }

        public static void Initialize(DiveDetailsConfigData data)
        {
            _data = data;
        }
    }
}
