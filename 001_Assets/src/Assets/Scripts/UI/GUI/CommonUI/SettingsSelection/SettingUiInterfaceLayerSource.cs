/*
 * Builds a static table from a setting id to an item that bundles the title, the list of choices
 * and a getter and setter over Settings. A settings widget fetches its item with GetSource, fills
 * its label and choices from Title and SelectionList, marks the entry at GetValue() and passes the
 * index the user picks to SetValue. Enum-backed settings are cast to int on read and back to their
 * enum on write, so index 1 means the enum member numbered 1. Boolean settings are shown as 0 or
 * 1.
 */
using System;
using System.Collections.Generic;

namespace Assets.Scripts.UI.GUI.CommonUI.SettingsSelection
{
    /// <summary>
    /// What the settings widgets show and change for each setting, by its SettingsConstIds id: the
    /// title, the choices (index = stored value) and the Settings member read and written.
    /// </summary>
    public static class SettingUiInterfaceLayerSource
    {
        /// <summary>
        /// GetSource hands out the same instance that the table holds, so assigning to these public
        /// fields changes the item for every later caller.
        /// </summary>
        public class SettingUiInterfaceLayerItem
        {
            public string Title;
            public string[] SelectionList;
            /// <summary>
            /// GetValue reads Settings afresh on each call rather than keeping a snapshot, so a
            /// widget that calls it again sees changes made elsewhere.
            /// </summary>
            public Func<int> GetValue;
            public Action<int> SetValue;
        }

        /// <summary>
        /// DisplayList() for the poll frequency, sync delay and note interval choices runs once,
        /// when the class initializes, so those lists stay as they were built then. For the boolean
        /// items, SetValue(0) turns the setting off and any value above 0 turns it on. For example,
        /// AutoUpdateDiveComputerTime reads 1 when enabled, and SetValue(2) also enables it. A
        /// duplicate id would make Add throw during type initialization.
        /// </summary>
        private static readonly Dictionary<string, SettingUiInterfaceLayerItem> Sources = new Dictionary<string, SettingUiInterfaceLayerItem>
        {
            { SettingsConstIds.ScreenDPIPref, Item(LanguageSourceSettingsTitles.TextSize, SettingsSelectionDisplayInformation.TextSize,
                () => (int)Settings.ScreenDPIPref, v => Settings.SetDPI((Settings.ScreenDPIPrefs)v)) },
            { SettingsConstIds.TemperatureUnit, Item(LanguageSourceSettingsTitles.TemperatureUnits, SettingsSelectionDisplayInformation.TemperatureUnits,
                () => (int)Settings.TemperatureUnit, v => Settings.SetTemperatureUnit((Settings.TemperatureUnits)v)) },
            { SettingsConstIds.DepthUnits, Item(LanguageSourceSettingsTitles.DepthUnits, SettingsSelectionDisplayInformation.DepthUnits,
                () => (int)Settings.LengthUnit, v => Settings.SetLengthUnits((Settings.LengthUnits)v)) },
            { SettingsConstIds.TankUnit, Item(LanguageSourceSettingsTitles.PressureUnits, SettingsSelectionDisplayInformation.PressureUnits,
                () => (int)Settings.TankUnit, v => Settings.SetTankUnits((Settings.TankUnits)v)) },
            { SettingsConstIds.TimeFormat, Item(LanguageSourceSettingsTitles.TimeFormat, SettingsSelectionDisplayInformation.TimeFormat,
                () => (int)Settings.TimeFormat, v => Settings.SetTimeFormat((Settings.TimeUnits)v)) },
            { SettingsConstIds.DatePreference, Item(LanguageSourceSettingsTitles.DateFormat, SettingsSelectionDisplayInformation.DateFormat,
                () => (int)Settings.DateFormat, v => Settings.SetDateUnits((Settings.DateTimeUnits)v)) },
            { SettingsConstIds.GraphGridStyle, Item(LanguageSourceSettingsTitles.GraphGridStyle, SettingsSelectionDisplayInformation.EnableDisable,
                () => Settings.GraphGridStyleState, v => Settings.GraphGridStyleState = v) },
            { SettingsConstIds.GraphToggleAdvance, Item(LanguageSourceSettingsTitles.GraphAdvanceToggleEnable, SettingsSelectionDisplayInformation.EnableDisable,
                () => Settings.GraphTechnicalDivePlotToggleState, v => Settings.GraphTechnicalDivePlotToggleState = v) },
            { SettingsConstIds.AutoUpdateDiveComputerTime, Item(LanguageSourceSettingsTitles.AutoUpdateDcTime, SettingsSelectionDisplayInformation.EnableDisable,
                () => Settings.AutoUpdateTimeEnabled ? 1 : 0, v => Settings.AutoUpdateTimeEnabled = v > 0) },
            { SettingsConstIds.IsAutoSyncEnabled, Item(LanguageSourceSettingsTitles.AutoSyncEnable, SettingsSelectionDisplayInformation.EnableDisable,
                () => Settings.IsAutoSyncEnabled ? 1 : 0, v => Settings.IsAutoSyncEnabled = v > 0) },
            { SettingsConstIds.AutoSyncPollFrequency, Item(LanguageSourceSettingsTitles.AutoSyncPollFrequency, SettingsSelectionDisplayInformation.AutoSyncPollFrequencyData.DisplayList(),
                () => Settings.AutoSyncPollFrequencyIndex, v => Settings.AutoSyncPollFrequencyIndex = v) },
            { SettingsConstIds.AutoSyncLocalChangeDelay, Item(LanguageSourceSettingsTitles.AutoSyncDelay, SettingsSelectionDisplayInformation.AutoSyncLocalChangeDelayData.DisplayList(),
                () => Settings.AutoSyncLocalChangeDelayIndex, v => Settings.AutoSyncLocalChangeDelayIndex = v) },
            { SettingsConstIds.AutoSaveNoteInterval, Item(LanguageSourceSettingsTitles.AutoSaveNoteTime, SettingsSelectionDisplayInformation.AutoSaveNoteDelayData.DisplayList(),
                () => Settings.AutoSaveNoteIntervalIndex, v => Settings.AutoSaveNoteIntervalIndex = v) },
            { SettingsConstIds.AutoSyncMiniStatusVisible, Item(LanguageSourceSettingsTitles.AutoSyncMiniStatusVisible, SettingsSelectionDisplayInformation.HiddenVisible,
                () => Settings.AutoSyncMiniStatusVisible, v => Settings.AutoSyncMiniStatusVisible = v) },
        };

        /// <summary>
        /// The factory only copies its four arguments into a new item, which keeps each table entry
        /// on two lines.
        /// </summary>
        private static SettingUiInterfaceLayerItem Item(string title, string[] selectionList, Func<int> getValue, Action<int> setValue)
        {
            return new SettingUiInterfaceLayerItem { Title = title, SelectionList = selectionList, GetValue = getValue, SetValue = setValue };
        }

        /// <summary>
        /// propertyId is a Settings property name as SettingsConstIds holds it; an unknown one throws.
        /// </summary>
        public static SettingUiInterfaceLayerItem GetSource(string propertyId)
        {
            // The dictionary indexer throws KeyNotFoundException for an id that is not in the
            // table and ArgumentNullException for a null id. The item is not copied, so callers
            // share it.
            return Sources[propertyId];
        }
    }
}
