/*
 * Gathers the fixed data behind the settings screen. SettingsConstIds lists the names that
 * SettingPropertyMaster looks up by reflection. SettingsSelectionDisplayInformation holds the
 * display strings for each choice index and the tables that map a selection index to a time.
 * LanguageSourceSettingsTitles supplies the row titles. A time table is read by position: the
 * selection index picks an entry, the entry's key is the time in seconds and its value is the
 * label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.UI.GUI.CommonUI.SettingsSelection
{
    public class SettingsConstIds
    {
        /// <summary>
        /// A sentinel for an unassigned row; SettingPropertyMaster skips binding when it sees it.
        /// </summary>
        public const string None = "None";
        /// <summary>
        /// nameof keeps each constant equal to the Settings property name, so renaming a property
        /// changes the string and reflection still finds it.
        /// </summary>
        public const string ScreenDPIPref = nameof(Settings.ScreenDPIPref);
        public const string TemperatureUnit = nameof(Settings.TemperatureUnit);
        public const string DepthUnits = nameof(Settings.LengthUnit); // Misnomer
        public const string TimeFormat = nameof(Settings.TimeFormat);
        public const string DatePreference = nameof(Settings.DateFormat);
        public const string GraphGridStyle = nameof(Settings.GraphGridStyleState);
        public const string GraphToggleAdvance = nameof(Settings.GraphTechnicalDivePlotToggleState);
        public const string AutoUpdateDiveComputerTime = nameof(Settings.AutoUpdateTimeEnabled);
        public const string TankUnit = nameof(Settings.TankUnit);
        public const string IsAutoSyncEnabled = nameof(Settings.IsAutoSyncEnabled);
        public const string AutoSyncPollFrequency = nameof(Settings.AutoSyncPollFrequencyIndex);
        public const string AutoSyncLocalChangeDelay = nameof(Settings.AutoSyncLocalChangeDelayIndex);
        public const string AutoSaveNoteInterval = nameof(Settings.AutoSaveNoteIntervalIndex);
        public const string AutoSyncMiniStatusVisible = nameof(Settings.AutoSyncMiniStatusVisible);
    }

    public class SettingsSelectionDisplayInformation
    {
        /// <summary>
        /// In these arrays the stored setting value is the index, so value 0 shows Disabled and
        /// value 1 shows Enabled.
        /// </summary>
        public static readonly string[] EnableDisable = {"Disabled", "Enabled"};
        public static readonly string[] HiddenVisible = {"Hidden", "Visible"};
        public static readonly string[] TextSize = { "Auto", "Small", "Medium", "Large" }; 
        public static readonly string[] TemperatureUnits = { "Celsius", "Fahrenheit" };
        public static readonly string[] DepthUnits = { "Meters", "Feet" };
        public static readonly string[] PressureUnits = { "PSI", "Bar" };
        public static readonly string[] DateFormat = { "YYYY-MM-DD", "DD-MM-YYYY", "MM-DD-YYYY" };
        public static readonly string[] TimeFormat = { "12 Hour", "24 Hour" };

        /// <summary>
        /// Key -1 pairs with Never, so TimeSecondsFromIndex returns -1 and TimeMsFromIndex returns
        /// -1000 for it; no other key here is negative.
        /// </summary>
        public static readonly Dictionary<int, string> AutoSaveNoteDelayTimeValueToString = new Dictionary<int, string>()
        {
            {5, "5 seconds"}, {10, "10 seconds"}, {15, "15 seconds"}, {30, "30 seconds"}, {60, "1 minute"},
            {-1, "Never"},
        };

        public static readonly Dictionary<int, string> AutoSyncLocalChangeDelayTimeValueToString = new Dictionary<int, string>()
        {
            { 15, "15 seconds" }, {30, "30 seconds"}, {60, "1 minutes"}, {300, "5 minutes"},
        };
        
        public static readonly Dictionary<int, string> AutoSyncPollFrequencyTimeValueToString = new Dictionary<int, string>()
        {
            {30, "Every 30 Seconds"}, {60, "Every 1 Minute"}, {120, "Every 2 Minute"}, {300, "Every 5 Minute"}, {600, "Every 10 Minutes"}, {-1, "Never"},
        };

        /// <summary>
        /// Each delegate captures dict itself rather than a copy, and DisplayList builds a new
        /// array on every call, so later changes to the dictionary show through. A key of 60 gives
        /// 60 seconds or 60000 milliseconds.
        /// </summary>
        public static TimeSelectionMapping CreateDataValueModel(Dictionary<int, string> dict)
        {
            return new TimeSelectionMapping()
            {
                DisplayList = () => dict.Values.ToArray(),
                SelectedName = (index) => GetValueFromDictWithIndex(dict, index),
                TimeSecondsFromIndex = (index) => GetKeyFromDictWithIndex(dict, index),
                TimeMsFromIndex = (index) => GetKeyFromDictWithIndex(dict, index) * 1000
            };
        }

        /// <summary>
        /// Bundles the lookups for one time table, so settings code can list the labels and turn an
        /// index into seconds or milliseconds without touching the dictionary.
        /// </summary>
        public class TimeSelectionMapping
        {
            public Func<string[]> DisplayList;
            public Func<int, string> SelectedName;
            public Func<int, float> TimeSecondsFromIndex;
            public Func<int, int > TimeMsFromIndex;
        }

        /// <summary>
        /// Static initializers run in text order, so these must stay below the dictionaries. Placed
        /// above them, CreateDataValueModel would capture null and every delegate would throw when
        /// called.
        /// </summary>
        public static readonly TimeSelectionMapping AutoSaveNoteDelayData = CreateDataValueModel(AutoSaveNoteDelayTimeValueToString);
        public static readonly TimeSelectionMapping AutoSyncLocalChangeDelayData = CreateDataValueModel(AutoSyncLocalChangeDelayTimeValueToString);
        public static readonly TimeSelectionMapping AutoSyncPollFrequencyData = CreateDataValueModel(AutoSyncPollFrequencyTimeValueToString);

        /// <summary>
        /// The index is clamped into 0..Count-1 before the lookup. For example, on the six-entry
        /// poll table, 9 becomes 5 (the last entry) and -3 becomes 0. An empty dictionary has no
        /// valid position, so the lookup throws. ToList copies the keys on every call.
        /// </summary>
        public static int GetKeyFromDictWithIndex(Dictionary<int, string> dict, int indexSelected)
        {
            indexSelected = Mathf.Clamp(indexSelected, 0, dict.Count - 1);
            return dict.Keys.ToList()[indexSelected];
        }
        
        /// <summary>
        /// Uses the same clamping on the labels; because Keys and Values enumerate in matching
        /// order, a key and a label fetched with one index belong to the same entry.
        /// </summary>
        public static string GetValueFromDictWithIndex(Dictionary<int, string> dict, int indexSelected)
        {
            indexSelected = Mathf.Clamp(indexSelected, 0, dict.Count - 1);
            return dict.Values.ToList()[indexSelected];
        }
    }

    
    
    /// <summary>
    /// Fixed English titles for the setting rows, returned as literals on every read.
    /// </summary>
    public class LanguageSourceSettingsTitles
    {
        public static string TextSize
        {
            get { return "Text Size"; }
        }

        public static string TemperatureUnits
        {
            get { return "Temperature Units"; }
        }

        public static string DepthUnits
        {
            get { return "Depth Units"; }
        }

        public static string PressureUnits
        {
            get { return "Pressure Units"; }
        }

        public static string GraphGridStyle
        {
            get { return "Graph Grid"; }
        }

        public static string GraphAdvanceToggleEnable
        {
            get { return "Graph Technical Dive Plots"; }
        }

        public static string TimeFormat
        {
            get { return "Time Format"; }
        }

        public static string DateFormat
        {
            get { return "Date Format"; }
        }

        public static string AutoUpdateDcTime
        {
            get { return "Auto Update Dive Computer Time"; }
        }

        public static string AutoSyncEnable
        {
            get { return "Auto Sync"; }
        }

        public static string AutoSyncDelay
        {
            get { return "Sync Delay"; }
        }

        public static string AutoSyncPollFrequency
        {
            get { return "Check Cloud for update"; }
        }

        public static string AutoSaveNoteTime
        {
            get { return "Note field auto save time"; }
        }

        public static string AutoSyncLasUpdateTIme
        {
            get { return "Last Update Time"; }
        }

        public static string AutoSyncMiniStatusVisible
        {
            get { return "Show Sync mini icon"; }
        }

        public static string Status
        {
            get { return "Status"; }
        }
    }

}
