namespace Assets.Scripts.Utility
{
    /// <summary>
    /// Builds the same SAC string as the formatter's version, with two differences. Here the detail
    /// strings are parsed in the current culture instead of as invariant PSI. The tank unit is also
    /// read from Settings inside the single-argument ConvertTankUnits.
    /// </summary>
    public class DiveLogDisplayUtility
    {
        public static string GetSacRateString(int computerStartPressure, int computerEndPressure, string detailsStartPressureString, string detailsEndPressureString, DiveLog diveLog)
        {
            float startPressure;
            if (!float.TryParse(detailsStartPressureString, out startPressure))
            {
                startPressure = computerStartPressure;
            }
            float endPressure;
            if (!float.TryParse(detailsEndPressureString, out endPressure))
            {
                endPressure = computerEndPressure;
            }

            // Both pressures must be valid and falling, otherwise the result is "N/A".
            if (startPressure > -1 && endPressure > -1 && startPressure > endPressure)
                return GasUtil.CalculateSAC(UnitConverter.ConvertTankUnits(startPressure), UnitConverter.ConvertTankUnits(endPressure), diveLog).ToString("F");
          
            return "N/A"; //still invalid, return N/A
        }
    }
}
