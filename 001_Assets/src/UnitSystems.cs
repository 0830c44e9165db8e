/// <summary>
/// The depth unit systems of a dive header (DiveLogHeader.DEPTH_UNITS_*).
/// </summary>
public enum UnitSystems
{
    Metric = DiveLogHeader.DEPTH_UNITS_METRIC,
    Imperial = DiveLogHeader.DEPTH_UNITS_IMPERIAL,
    Millibars = DiveLogHeader.DEPTH_UNITS_MILLIBARS
}
