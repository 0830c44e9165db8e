/// <summary>
/// The dive header's display modes (DiveLogHeader.MODE_*). Oxygen names the same code as FreeDive:
/// the mode whose samples hold the pressure in millibars (DiveSampleUnitSystem 2) instead of a
/// depth.
/// </summary>
public enum DiveMode
{
    CcBo = DiveLogHeader.MODE_CC_BO_1,
    OcTec = DiveLogHeader.MODE_OC_TEC,
    Gauge = DiveLogHeader.MODE_GUAGE,
    Ppo2Display = DiveLogHeader.MODE_PPO2_DISPLAY,
    ScBo = DiveLogHeader.MODE_SC_BO,
    CcBo2 = DiveLogHeader.MODE_CC_BO_2,
    OcRec = DiveLogHeader.MODE_OC_REC,
    FreeDive = DiveLogHeader.MODE_FREEDIVE,
    Oxygen = FreeDive
}
