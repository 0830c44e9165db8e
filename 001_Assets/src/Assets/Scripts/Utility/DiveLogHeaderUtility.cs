/*
 * Builds gas-mix text from a dive log header. Each of the five open-circuit or closed-circuit
 * slots that reports itself present becomes a zero-padded "O2/He" entry. The string forms join
 * those entries with newlines.
 */
using System.Collections.Generic;

namespace Assets.Scripts.Utility
{
    public class DiveLogHeaderUtility
    {
        public static string Get_OC_Gas_String(DiveLogHeader header)
        {
            // With no gases present this gives an empty string; gases "21/00" and "18/45" give
            // "21/00\n18/45".
            return string.Join("\n", Get_OC_Gas_List(header));
        }

        public static string Get_CC_Gas_String(DiveLogHeader header)
        {
            return string.Join("\n", Get_CC_Gas_List(header));
        }

        /// <summary>
        /// Has_OC_Gas_1 reads the OcGas0 fields, so slot numbers run one above field indices. Slot
        /// order is kept, and missing slots are dropped rather than left blank.
        /// </summary>
        public static string[] Get_OC_Gas_List(DiveLogHeader header)
        {
            List<string> list = new List<string>();
            if (header.Has_OC_Gas_1())
                list.Add(header.OcGas0O2Percent.ToString("00") + "/" + header.OcGas0HePercent.ToString("00"));
            if (header.Has_OC_Gas_2())
                list.Add(header.OcGas1O2Percent.ToString("00") + "/" + header.OcGas1HePercent.ToString("00"));
            if (header.Has_OC_Gas_3())
                list.Add(header.OcGas2O2Percent.ToString("00") + "/" + header.OcGas2HePercent.ToString("00"));
            if (header.Has_OC_Gas_4())
                list.Add(header.OcGas3O2Percent.ToString("00") + "/" + header.OcGas3HePercent.ToString("00"));
            if (header.Has_OC_Gas_5())
                list.Add(header.OcGas4O2Percent.ToString("00") + "/" + header.OcGas4HePercent.ToString("00"));
            return list.ToArray();
        }

        /// <summary>
        /// Uses the same mapping: Has_CC_Gas_N reads the CcGas fields at index N minus one.
        /// </summary>
        public static string[] Get_CC_Gas_List(DiveLogHeader header)
        {
            List<string> list = new List<string>();
            if (header.Has_CC_Gas_1())
                list.Add(header.CcGas0O2Percent.ToString("00") + "/" + header.CcGas0HePercent.ToString("00"));
            if (header.Has_CC_Gas_2())
                list.Add(header.CcGas1O2Percent.ToString("00") + "/" + header.CcGas1HePercent.ToString("00"));
            if (header.Has_CC_Gas_3())
                list.Add(header.CcGas2O2Percent.ToString("00") + "/" + header.CcGas2HePercent.ToString("00"));
            if (header.Has_CC_Gas_4())
                list.Add(header.CcGas3O2Percent.ToString("00") + "/" + header.CcGas3HePercent.ToString("00"));
            if (header.Has_CC_Gas_5())
                list.Add(header.CcGas4O2Percent.ToString("00") + "/" + header.CcGas4HePercent.ToString("00"));
            return list.ToArray();
        }
    }
}
