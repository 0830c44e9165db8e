using System;

namespace Assets.Scripts.Utility
{
    /// <summary>
    /// Number and unit formatting for display.
    /// </summary>
    public static class UnitFormatter
    {
        /// <summary>
        /// 3.456 gives 3.46.
        /// </summary>
        public static float Round2DecimalPlaces(float value)
        {
            return (float)Math.Round(value, 2);
        }
    }
}
