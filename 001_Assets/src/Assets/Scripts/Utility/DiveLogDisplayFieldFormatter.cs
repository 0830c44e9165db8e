/*
 * Turns dive-log header and tank-pressure data into display strings. A pressure comes either as a
 * user-edited string or as an integer computer reading in PSI. The methods prefer a user value
 * that parses and fall back to the computer reading. They then convert the result to a tank unit,
 * from Settings or passed in, before it is shown or used in a SAC calculation. Gas mixes are
 * listed as zero-padded "O2/He" pairs, and two extension methods name the deco model and its
 * conservatism settings.
 */
using System.Collections.Generic;
using System.Globalization;

namespace Assets.Scripts.Utility
{
    public static class DiveLogDisplayFieldFormatter
    {
        private const string DECO_MODE_GF = "GF";
        private const string DECO_MODE_VPMB = "VPM-B";
        private const string DECO_MODE_VPMB_GFS = "VPM-B/GFS";

        private static string DecideBetweenUserEditedAndComputerPressureString(string userEditedPressureSettingsUnits, int computerPressurePSI)
        {
            int tankPressureUserEdit;
            // The user edit must parse as a whole number; for example, "200" with Settings in Bar
            // becomes about 2900.8 PSI.
            if (int.TryParse(userEditedPressureSettingsUnits, out tankPressureUserEdit))
            {
                // @Hack: the data structures don't tell us what units these are stored in, so we re-assume they are in the user's currently set tank unit, whatever that is and convert to PSI;
                return UnitConverter.ConvertTankUnitsToPSI(tankPressureUserEdit).ToString("F");
            }

            //both are invalid tank pressures, so return null
            if (computerPressurePSI <= -1)
                return null;

            return computerPressurePSI.ToString("F");

        }

        public static string GetSacRateString(int computerStartPressurePsi, int computerEndPressurePsi, string detailsStartPressureString, string detailsEndPressureString, DiveLog diveLog)
        {
            // Each detail string is read as culture-invariant PSI, and the matching computer
            // reading is used only when that parse fails.
            float startPressure;
            if (!UnitConverter.ConvertUserGasInput_FromStorage_ToPsi(detailsStartPressureString, out startPressure))
            {
                startPressure = computerStartPressurePsi;
            }
            float endPressure;
            if (!UnitConverter.ConvertUserGasInput_FromStorage_ToPsi(detailsEndPressureString, out endPressure))
            {
                endPressure = computerEndPressurePsi;
            }

            // Both values must be above -1 and the start must be strictly higher than the end, so
            // equal pressures or a rise give "N/A". With Settings in PSI, "3000" and "1000" reach
            // CalculateSAC as 3000 and 1000.
            if (startPressure > -1 && endPressure > -1 && startPressure > endPressure)
                return GasUtil.CalculateSAC(
                    UnitConverter.ConvertTankUnits(startPressure, Settings.TankUnit),
                    UnitConverter.ConvertTankUnits(endPressure, Settings.TankUnit),
                    diveLog).ToString("F");
           
            
            return "N/A"; //still invalid, return N/A
        }

        public static string DecideBetweenDetailsAndComputerPressureString(string detailsPressure, string computerPressure)
        {
            // A null result means the detail text was absent or did not parse, so the computer
            // string is shown exactly as given, with no unit conversion.
            return ParseDetailsGasPressureForDisplay(detailsPressure, Settings.TankUnit, CultureInfo.CurrentCulture) ?? computerPressure;
        }

        public static string ParseDetailsGasPressureForDisplay(string userPressureString, Settings.TankUnits tankUnits, CultureInfo currentCulture)
        {
            float tankPressure;
            // The stored text is read as culture-invariant PSI and converted to the given unit.
            // For example, "3000" in Bar becomes roughly 206.84, shown as "206,84" in a culture
            // that uses a decimal comma.
            if (UnitConverter.ConvertUserGasInput_FromStorage_ToPsi(userPressureString, out tankPressure))
            {
                tankPressure = UnitConverter.ConvertTankUnits(tankPressure, tankUnits);
                return tankPressure.ToString(currentCulture);
            }
            return null;
        }
        /// <summary>
        /// Slots are checked in order from 1 to 5, and Has_OC_Gas_1 reads the OcGas0 fields. Absent
        /// slots are skipped, so the list has no gaps, and O2 21 with He 0 becomes "21/00".
        /// </summary>
        public static List<string> GetOcGasses(DiveLogHeader record) {
            List<string> list = new List<string>();
            if (record.Has_OC_Gas_1())
                list.Add(record.OcGas0O2Percent.ToString("00") + "/" + record.OcGas0HePercent.ToString("00"));
            if (record.Has_OC_Gas_2())
                list.Add(record.OcGas1O2Percent.ToString("00") + "/" + record.OcGas1HePercent.ToString("00"));
            if (record.Has_OC_Gas_3())
                list.Add(record.OcGas2O2Percent.ToString("00") + "/" + record.OcGas2HePercent.ToString("00"));
            if (record.Has_OC_Gas_4())
                list.Add(record.OcGas3O2Percent.ToString("00") + "/" + record.OcGas3HePercent.ToString("00"));
            if (record.Has_OC_Gas_5())
                list.Add(record.OcGas4O2Percent.ToString("00") + "/" + record.OcGas4HePercent.ToString("00"));
            return list;
        }

        /// <summary>
        /// Follows the same slot order and padding as the open-circuit list, with Has_CC_Gas_N
        /// reading the CcGas fields one index lower.
        /// </summary>
        public static List<string> GetCcGasses(DiveLogHeader record) {
            List<string> list = new List<string>();
            if (record.Has_CC_Gas_1())
                list.Add(record.CcGas0O2Percent.ToString("00") + "/" + record.CcGas0HePercent.ToString("00"));
            if (record.Has_CC_Gas_2())
                list.Add(record.CcGas1O2Percent.ToString("00") + "/" + record.CcGas1HePercent.ToString("00"));
            if (record.Has_CC_Gas_3())
                list.Add(record.CcGas2O2Percent.ToString("00") + "/" + record.CcGas2HePercent.ToString("00"));
            if (record.Has_CC_Gas_4())
                list.Add(record.CcGas3O2Percent.ToString("00") + "/" + record.CcGas3HePercent.ToString("00"));
            if (record.Has_CC_Gas_5())
                list.Add(record.CcGas4O2Percent.ToString("00") + "/" + record.CcGas4HePercent.ToString("00"));
            return list;
        }
        public static string DecoModelString(this int decoModel)
        {
            switch (decoModel)
            { 
                case (int)EnumResources.DecoModels.GradientFactor:
                    return DECO_MODE_GF;
                case (int)EnumResources.DecoModels.VPMB:
                    return DECO_MODE_VPMB;
                case (int)EnumResources.DecoModels.VPMB_GFS:
                    return DECO_MODE_VPMB_GFS;
                // Any unrecognised model value is labelled the same as gradient factor.
                default:
                    return DECO_MODE_GF;
            }
        }
        public static string GetConservatismString(this DiveLog diveLog)
        {
            // Positive VPM-B conservatism gets a leading "+"; zero and any negative value both
            // show "0".
            string vpmConservativeStr = (diveLog.DiveLogHeader.VpmbConservatism > 0 ? "+" + diveLog.DiveLogHeader.VpmbConservatism : "0");
            switch (diveLog.DiveLogHeader.DecoModel)
            {
                case (int)EnumResources.DecoModels.VPMB:
                    return vpmConservativeStr;
                case (int)EnumResources.DecoModels.VPMB_GFS:
                    return vpmConservativeStr + "/" + diveLog.DiveLogHeader.Gfs;
            }
            // Every model other than the two VPM-B variants, unknown ones included, shows low/high
            // gradient factors, such as "30/70".
            return diveLog.DiveLogHeader.GradientFactorLow + "/" + diveLog.DiveLogHeader.GradientFactorHigh;
        }

    }
}
