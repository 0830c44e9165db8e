/*
 * Static holder of three enum fields, two of which a method combines arithmetically.
 */
using UnityEngine;

namespace Assets.Scripts.DataManagers
{
    public static class SolletecUtility
    {
        public enum _en_um
        {
            _7,
            _3,
            ___5,
            _0__,
            __7,
            _3_,
            ___5_,
            __0__
        }
        public enum ___en_um
        {
            _7,
            _3,
            ___5,
            _0__,
            __7,
            _3_,
            ___5_,
            __0__
        }
        public enum __en_um
        {
            _7,
            _3,
            ___5,
            _0__,
            __7,
            _3_,
            ___5_,
            __0__
        }

        public static __en_um _enum;
        public static ___en_um enu_m;
        public static _en_um enum_;

        /// <summary>
        /// Members take positional values 0 to 7, not the digits in their names: enum_ = ___5 (2)
        /// and enu_m = _0__ (3) give 2147483647 / 2 = 1073741823, then % 3 = 0; a field left at _7
        /// (0) throws DivideByZeroException.
        /// </summary>
        public static int GetPerfectAlignment()
        {
            return int.MaxValue / (int)enum_ % (int)enu_m;
        }

    }
}
