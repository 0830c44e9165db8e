/*
 * Holds the fixed option lists for the dive-detail dropdowns, one static list per field, shared by
 * every user of the class.
 */
using System.Collections.Generic;

public class DiveDetailsDropdownValueFactory
{
    /// <summary>
    /// Each list starts with an empty string ahead of its named options, so the named options begin
    /// at index 1; any code that keeps a choice by its position depends on this order, so new items
    /// belong at the end.
    /// </summary>
    public static readonly List<string>
        WeatherDropdownList = new List<string>
        {"", "Sunny", "Cloudy", "Foggy", "Windy", "Rainy", "Night"};

    /// <summary>
    /// readonly fixes only the field reference; the list itself can still be changed at runtime
    /// through Add or Remove, and every reader then sees that change.
    /// </summary>
    public static readonly List<string> PlatformDropdownList = new List<string>
        {"", "Beach/Shore", "Pier", "Small boat", "Charter boat", "Live-aboard", "Barge", "Landside", 
            "Hyperbaric Facility", "Other"};

    public static readonly List<string> EnvironmentDropdownList = new List<string>
    {
        "", "Ocean/Sea", "Lake/Quarry", "River/Spring", 
        "Cave/Cavern", "Pool", "Chamber", "Under Ice", "Other"
    };

    public static readonly List<string> ConditionsDropdownList = new List<string>
        {"", "Waves", "Surge", "Current"};

    /// <summary>
    /// "Other" is not the last entry here, since "Semi-Dry suit" follows it, so code must not treat
    /// "Other" as the final option.
    /// </summary>
    public static readonly List<string> DressDropdownList = new List<string>
    {
        "", "Dive Skin", "Wet Suit", "Dry Suit", "Hot water suit", "Other", "Semi-Dry suit"
    };

    public static readonly List<string> ApparatusDropdownList = new List<string>
    {
        "", "Single Tank", "Doubles", "Sidemount",
        "Rebreather", "Free", "Surface Supplied", "Chamber", "Experimental", "Other"
    };

    public static readonly List<string>
        ThermalComfortDropdownList = new List<string>
        {"", "Very Hot", "Hot", "Warm/Neutral", "Cool", "Cold", "Very Cold"};

    public static readonly List<string> WorkloadDropdownList = new List<string>
        {"", "Resting", "Light", "Moderate", "Severe", "Exhausting"};

    public static readonly List<string> ProblemsDropdownList = new List<string>
    {
        "", "None", "Equalization", "Out of air", "Buoyancy", "Shared air", "Rapid ascent", "Sea sickness", "Other"
    };

    public static readonly List<string> EquipmentMalfunctionsDropdownList = new List<string>
    {
        "", "None", "Face mask", "Fins", "Weight belt", "BC", "Thermal protection", "Dive computer",
        "Depth gauge", "Pressure gauge", "Breathing apparatus", "Deco reel", "Other"
    };

    public static readonly List<string>
        AnySymptomsDropdownList = new List<string> {"", "Yes", "No"};

    public static readonly List<string> ExposureToAltitudeOptionsDropdownList = new List<string>
        {"", "None", "Commercial aircraft", "Unpressurized aircraft", "MedEvac aircraft", "Ground transportation", "Helicopter"};
}
