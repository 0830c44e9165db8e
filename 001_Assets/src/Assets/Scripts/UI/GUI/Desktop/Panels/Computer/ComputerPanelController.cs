/*
 * Fills the computer information panel for the selected dive. Initialize hooks three triggers to
 * ReloadDisplay: cache invalidation, a settings change and a new dive selection. ReloadDisplay
 * shows the panel only when exactly one dive is selected and disables it otherwise. For that dive
 * it reads the log and its displayable records from the cache, copies header, footer and derived
 * values into a ComputerPanelModel, and hands the model to the view.
 */
using System;
using System.Linq;
using Assets.Scripts.Extensions;
using Assets.Scripts.Persistence.LocalCache;
using Assets.Scripts.UI.ViewState;
using Assets.Scripts.Utility;
using Assets.Scripts.Utility.UIMapping;
using UnityEngine;

namespace Assets.Scripts.UI.GUI.Desktop.Panels.Computer
{
    [RequireComponent(typeof(ComputerPanelView))]
    public class ComputerPanelController : MonoBehaviour
    {
        /// <summary>
        /// OEM and language are shown only when the log version is at least this value and the
        /// database version is at least the one below; both conditions must hold.
        /// </summary>
        private const int MinimumLogVersionForEditableOemAndLanguage = 10;
        private const uint MinimumDbVersionForEditableOemAndLanguage = 6;

        public ComputerPanelView ComputerPanelView;

        private ILocalCache _localCache;
        private SelectionState _selectionState;

        /// <summary>
        /// Must be called once before any trigger fires, since ReloadDisplay reads both fields.
        /// </summary>
        public void Initialize(ILocalCache localCache, SelectionState selectionState)
        {
            _localCache = localCache;
            _selectionState = selectionState;

            _localCache.Invalidated += (sender, args) => ReloadDisplay();
            Settings.SettingsChanged += ReloadDisplay;
            _selectionState.OnDivesSelected += list => ReloadDisplay();
        }

        private void ReloadDisplay()
        {
            switch (_selectionState.SelectedDives.Count)
            {
                case 0:
                    ComputerPanelView.Disable();
                    break;
                case 1:
                    DisplaySingleDive(_localCache.GetDiveLog(_selectionState.SelectedDives[0]),
                        _localCache.GetDisplayableDiveLogRecords(_selectionState.SelectedDives[0]));
                    break;
                default:
                    ComputerPanelView.Disable();
                    break;
            }
        }
        
        /// <summary>
        /// Header fields supply start values and footer fields supply end values, so battery
        /// voltage and CNS appear as start/end pairs. EndSurfaceGf comes from the last displayable
        /// record, so the list must hold at least one record, or Last throws
        /// InvalidOperationException.
        /// </summary>
        private void DisplaySingleDive(DiveLog diveLog, System.Collections.Generic.List<DiveLogRecord> displayableDiveLogRecords)
        {
            var computerPanelModel = new ComputerPanelModel
            {
                DiveID = diveLog.DiveID,
                SerialNumber = diveLog.GetSerialNumber(),
                FirmwareVersion = (int)diveLog.DiveLogHeader.FirmwareVersion,
                DecoModel = diveLog.DiveLogHeader.DecoModel,
                CNSStartPercent = diveLog.DiveLogHeader.CnsPercent,
                CNSEndPercent = diveLog.DiveLogFooter.CnsPercent,
                BatteryType = diveLog.DiveLogHeader.GetBatteryType(),
                BatteryStartVolts = diveLog.DiveLogHeader.InternalBatteryVoltage,
                BatteryEndVolts = diveLog.DiveLogFooter.InternalBatteryVoltage,
                Conservatism = DiveLogDisplayFieldFormatter.GetConservatismString(diveLog),
                SurfacePressure = diveLog.DiveLogHeader.SurfacePressure,
                DaylightSavings = diveLog.DiveLogHeader.DayLightSavings,
                EndSurfaceGf = displayableDiveLogRecords.Last().Gf99,
                Logversion = diveLog.GetLogVersion(),
                DiveMode = diveLog.DiveLogHeader.DisplayMode,
                DiveModeName = diveLog.GetDiveModeText(displayableDiveLogRecords),
                ComputerModelName = diveLog.FinalLog.FriendlyProductName(),
                Salinity = diveLog.DiveLogHeader.GetSalinityString(),
                SampleRateMs = diveLog.DiveLogHeader.SampleRateMs,
                TimezoneOffsetMinutes = diveLog.DiveLogHeader.TimeZoneOffsetInMinutes,
                RecordedDepthUnits = diveLog.DiveLogHeader.DepthUnitsAreMetric() ? "Metric" : "Imperial",
                DbVersion = diveLog.DbVersion,
                Oem = GetOemString(diveLog),
                Language = GetLanguageString(diveLog)
            };

            ComputerPanelView.DisplaySingleDive(computerPanelModel, data => { });
        }

        /// <summary>
        /// Returns "--" for logs below either version threshold. For example, log version 12 with
        /// DbVersion 5 gives "--" because the database check fails. Otherwise the header's numeric
        /// language code is turned into text by FirmwareLanguage.FromInt.
        /// </summary>
        private string GetLanguageString(DiveLog diveLog)
        {
            if (diveLog.GetLogVersion() < MinimumLogVersionForEditableOemAndLanguage ||
                diveLog.DbVersion < MinimumDbVersionForEditableOemAndLanguage)
            {
                return "--";
            }

            return FirmwareLanguage.FromInt(diveLog.DiveLogHeader.Language);
        }

        /// <summary>
        /// Applies the same version gate as GetLanguageString, then maps the header's OEM code
        /// through Oem.FromInt.
        /// </summary>
        private string GetOemString(DiveLog diveLog)
        {
            if (diveLog.GetLogVersion() < MinimumLogVersionForEditableOemAndLanguage ||
                diveLog.DbVersion < MinimumDbVersionForEditableOemAndLanguage)
            {
                return "--";
            }

            return Oem.FromInt(diveLog.DiveLogHeader.Oem);
        }
    }
}
