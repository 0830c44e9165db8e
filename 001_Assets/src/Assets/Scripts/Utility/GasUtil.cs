namespace Assets.Scripts.Utility
{
    public class GasUtil
    {
        private const float MILLIBAR_TO_PASCAL = 100;
        private const int PASCALS_AT_1_ATM = 101325;
        private const float MILLIBARS_PER_ATM = 1013.25f;
        private const float ACCEL_DUE_TO_GRAVITY_M_PER_S_SQUARED = 9.80665f;

        /// <summary>
        /// Get the ATA from a depth
        /// </summary>
        /// <param name="surfacePressureMillibar"></param>
        /// <param name="depth"></param>
        /// <param name="useImperialUnits"></param>
        /// <returns></returns>
        public static float GetAbsolutePressureATA(float surfacePressureMillibar, float depth, bool useImperialUnits)
        {
            // Depth is converted to metres first because AbsolutePressureATA assumes 10 m of water
            // per atmosphere.
            return AbsolutePressureATA(surfacePressureMillibar,useImperialUnits ? UnitConverter.FeetToMeters(depth) : depth);
        }

        /// <summary>
        /// Get the ATA from a depth
        /// </summary>
        /// <param name="surfacePressureMillibar"></param>
        /// <param name="depthMetres"></param>
        /// <returns></returns>
        public static float AbsolutePressureATA(float surfacePressureMillibar, float depthMetres)
        {
            //surface_pressure is in millibars - so 1 ATM/bar = 1013.25; 
            //about 10m extra pressure for every 1 bar, and 30 feet
            int metresPerAtmosphere = 10;
            // With 1013.25 mbar at the surface and 20 m depth, this gives 20/10 + 1 = 3 ATA. The
            // result ignores water density.
            float atmPressure = surfacePressureMillibar / MILLIBARS_PER_ATM;

            //find pressure in bars from depth
            return (depthMetres / metresPerAtmosphere) + atmPressure;
        }

        /// <summary>
        /// Calculate the absolute pressure at some point averaged over the dive.
        ///
        /// Uses a linear average, which is probably wrong

        /// </summary>
        /// <param name="averageDepth_metres">The average depth in metres</param>
        /// <param name="surface_pressure_mBar">The pressure at the surface in millibars</param>
        /// <param name="water_density_kg_per_m_cubed">Density of the water for your dive, in Kg/Metre^3 </param>
        /// <returns>The absolute pressure in Pascal</returns>
        public static float AverageAbsolutePressure_Pascal(float averageDepth_metres, float surface_pressure_mBar, float water_density_kg_per_m_cubed)
        {
            float surface_pressure_pascal = surface_pressure_mBar * MILLIBAR_TO_PASCAL;

            // Gives surface pressure plus rho*g*h. At 10 m, 1025 kg/m3 and 1013 mbar:
            // 10*9.80665*1025 + 101300 ≈ 201818 Pa.
            return averageDepth_metres * ACCEL_DUE_TO_GRAVITY_M_PER_S_SQUARED * water_density_kg_per_m_cubed + surface_pressure_pascal;
        }
        /// <summary>
        /// Calculate the absolute pressure at some point averaged over the dive.
        ///
        /// Uses a linear average, which is probably wrong

        /// </summary>
        /// <param name="averageDepth_metres">The average depth in metres</param>
        /// <param name="surface_pressure_mBar">The pressure at the surface in millibars</param>
        /// <param name="water_density_kg_per_m_cubed">Density of the water for your dive, in Kg/Metre^3 </param>
        /// <returns>The absolute pressure in ATA</returns>
        public static float AverageAbsolutePressure_ATA(float averageDepth_metres, float surface_pressure_mBar, float water_density_kg_per_m_cubed)
        {
            float surface_pressure_pascal = surface_pressure_mBar * MILLIBAR_TO_PASCAL;

            // Same hydrostatic formula as the Pascal version, divided by 101325 Pa per atm.
            return (averageDepth_metres * ACCEL_DUE_TO_GRAVITY_M_PER_S_SQUARED * water_density_kg_per_m_cubed + surface_pressure_pascal) / PASCALS_AT_1_ATM;
        }
        /// <summary>
        /// Calculate the Surface Air Consumption
        /// SAC = (Tank pressure@end - Tank pressure@start)@surface pressure / (total_time * avergage_pressure_during_dive)
        /// </summary>
        /// <param name="tank_pressure_start">Tank pressure (Pascal) at the start of the dive</param>
        /// <param name="tank_pressure_end">Tank pressure (Pascal) at the end of the dive</param>
        /// <param name="start_time_minutes">Start time (min)</param>
        /// <param name="end_time_minutes">End min(min)</param>
        /// <param name="average_absolute_dive_pressure_pascal">Average absolute pressure for this dive by depth (Pascal)</param>
        /// <param name="surface_pressure_mBar">Surface pressure (mBar)</param>
        /// <returns>The Surface Air Consumption (Litres per minute)</returns>
        public static float CalculateSAC(float tank_pressure_start, float tank_pressure_end,
            float startTime_minutes, float endTime_minutes, float average_absolute_dive_pressure_pascal, float surface_pressure_mBar)
        {
            // The result is pressure drop per minute, in whatever unit the tank pressures use. The
            // start and end times must differ or the division yields infinity or NaN.
            float change_in_gas_pressure = (tank_pressure_start - tank_pressure_end) / (endTime_minutes - startTime_minutes);

            float surface_pressure_pascal = surface_pressure_mBar * MILLIBAR_TO_PASCAL;
            // Scales the drop at depth back to surface terms. For example, 100 units/min at 2 atm
            // average with 1 atm at the surface gives 50.
            float surface_ratio = surface_pressure_pascal / average_absolute_dive_pressure_pascal;

            return change_in_gas_pressure * surface_ratio;
        }

        /// <summary>
        /// 1mbar = 0.000986923 atm
        /// </summary>
        /// <param name="tank_pressure_start"></param>
        /// <param name="tank_pressure_end"></param>
        /// <param name="startTime_minutes"></param>
        /// <param name="endTime_minutes"></param>
        /// <param name="average_absolute_dive_pressure_ata"></param>
        /// <param name="surface_pressure_mBar"></param>
        /// <returns></returns>
        public static float CalculateSACWithATA(float tank_pressure_start, float tank_pressure_end,
            float startTime_minutes, float endTime_minutes, float average_absolute_dive_pressure_ata, float surface_pressure_mBar) {

            float change_in_gas_pressure = (tank_pressure_start - tank_pressure_end) / (endTime_minutes - startTime_minutes);
            // Converts millibars to atm, so 1013.25 mbar gives about 1.0 atm.
            float surface_pressure_ata = surface_pressure_mBar * 0.000986923f;
            float surface_ratio = surface_pressure_ata / average_absolute_dive_pressure_ata;

            return change_in_gas_pressure * surface_ratio;
        }
        public static float CalculateSAC(float pressureStart, float pressureEnd, DiveLog diveLog)
        {
            // Average depth is stored in the log's own depth units and must be in metres before
            // the pressure calculation.
            float avgDepthMeters = diveLog.DiveLogHeader.DepthUnitsAreMetric()
                ? diveLog.AverageDepth
                : UnitConverter.FeetToMeters(diveLog.AverageDepth);
            
            // Salinity is passed straight in as the water density in kg/m3.
            float averageDicePressurePascal = GasUtil.AverageAbsolutePressure_Pascal(avgDepthMeters, diveLog.DiveLogHeader.SurfacePressure, diveLog.DiveLogHeader.Salinity);
            // The dive is treated as running from minute 0 to the footer's total time. A zero dive
            // time gives an infinite or NaN SAC.
            return CalculateSAC(pressureStart, pressureEnd, 0f,
                UnitConverter.SecondsToMinutes(diveLog.DiveLogFooter.DiveTimeInSeconds), averageDicePressurePascal, diveLog.DiveLogHeader.SurfacePressure);
        }
        /// <summary>
        /// Splits the loop's non-O2 fraction between He and N2 in the same ratio as the diluent.
        /// </summary>
        public static InertPartialPressureResult FindInertGasPartialPressures(float ppO2ATA, float absolutePressureATA, float fractionO2Dil, float fractionHeDil)
        {
            // We use dil bottle and dynamic PPO2 values to find the fractions of Helium and Nitrogen in the breathing loop
            // ff = fraction fill
            if (System.Math.Abs(fractionO2Dil - 1) < .0001)
            {
                // If the O2 of the gas is 100%, then there is no inert gas.
                return new InertPartialPressureResult(); //nothing returned -- defaults to 0,0 values
            }

            // For example, 1.3 ppO2 at 4 ATA gives a loop O2 fraction of 0.325.
            var fractionO2Loop = ppO2ATA / absolutePressureATA;
            float ffNonO2Dil = 1 - (fractionO2Dil + fractionHeDil);
            float ffInertDil = ffNonO2Dil + fractionHeDil;
            // With 10/50 diluent, the inert fraction is 0.9, the He share is 0.5/0.9 ≈ 0.556, and
            // the N2 share is 0.4/0.9 ≈ 0.444.
            float fractionHeDil_InertDil = fractionHeDil / ffInertDil;
            float fractionNDil_InertDil = ffNonO2Dil / ffInertDil;
            float fractionTotalInert = 1 - fractionO2Loop;
            var fractionHeLoop = fractionTotalInert * fractionHeDil_InertDil;
            var fractionN2Loop = fractionTotalInert * fractionNDil_InertDil;

            return new InertPartialPressureResult
            {
                // partial pressures of Helium and Nitrogen
                ppN2ATA = fractionN2Loop * absolutePressureATA,
                ppHeATA = fractionHeLoop * absolutePressureATA
            };
        }
    }

    public struct InertPartialPressureResult
    {
        public float ppHeATA { get; set; }
        public float ppN2ATA { get; set; }
    }
}
