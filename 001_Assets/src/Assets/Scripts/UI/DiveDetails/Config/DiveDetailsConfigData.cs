/*
 * Serializable pair of floats that sets the mobile snap-to-field offset and the minimum difference
 * to move.
 */
using System;

namespace Assets.Scripts.UI.DiveDetails.Config
{
    [Serializable]
    public struct DiveDetailsConfigData
    {
        public float MobileSnapToFieldOffset;
        public float MobileSnapToMinimumDifferenceToMove;
    }
}
