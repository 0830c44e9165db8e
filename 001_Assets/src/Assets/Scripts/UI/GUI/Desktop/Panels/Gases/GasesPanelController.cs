/*
 * Keeps the gases panel in step with the dive selection and turns the user's edits back into
 * stored dive details. Initialize subscribes ReloadDisplay to cache invalidation, settings changes
 * and selection changes, then hands the view one edit callback per field. ReloadDisplay shows data
 * only when exactly one dive is selected, building a GasesPanelModel from that log and its
 * displayable records; every other selection count disables the view. Each edit callback looks up
 * the first selected dive when the edit lands, writes one XML node, stamps it and pushes the
 * details back into the cache.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Assets.Scripts.Extensions;
using Assets.Scripts.Persistence.LocalCache;
using Assets.Scripts.UI.ViewState;
using Assets.Scripts.Utility;
using JetBrains.Annotations;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;
using UnityEngine;

namespace Assets.Scripts.UI.GUI.Desktop.Panels.Gases
{
    [RequireComponent(typeof(GasesPanelView))]
    public class GasesPanelController : MonoBehaviour
    {
        /// <summary>
        /// Assigned in the inspector; RequireComponent makes sure a GasesPanelView exists on the
        /// same object, but it does not fill this field.
        /// </summary>
        [NotNull] public GasesPanelView GasesPanelView;

        private ILocalCache _localCache;
        private SelectionState _selectionState;

        /// <summary>
        /// The three subscriptions ignore their event arguments, so any invalidation, settings
        /// change or selection change reloads the whole panel. The view's own Initialize ends by
        /// disabling itself, so the panel stays disabled until one of these events triggers a
        /// reload.
        /// </summary>
        public void Initialize([NotNull] ILocalCache localCache, [NotNull] SelectionState selectionState)
        {
            _localCache = localCache;
            _selectionState = selectionState;
            _localCache.Invalidated += (a, b) => { ReloadDisplay(); };
            Settings.SettingsChanged += ReloadDisplay;
            _selectionState.OnDivesSelected += list => { ReloadDisplay(); };

            // Argument order must match the view's parameters: tank 1 start, tank 2 start, tank 1
            // end, tank 2 end, then gas notes. Gas notes go through the shared helper with no unit
            // conversion.
            GasesPanelView.Initialize(
                GenerateOnEditedActionForTank(_localCache, _selectionState, log => log.DiveLogDetails.Tank1PressureStart ),
                GenerateOnEditedActionForTank(_localCache, _selectionState, log => log.DiveLogDetails.Tank2PressureStart ),
                GenerateOnEditedActionForTank(_localCache, _selectionState, log => log.DiveLogDetails.Tank1PressureEnd ),
                GenerateOnEditedActionForTank(_localCache, _selectionState, log => log.DiveLogDetails.Tank2PressureEnd ),
                DetailsUiHelper.GenerateOnEditedActionForXmlNode(_localCache, _selectionState,
                    log => log.DiveLogDetails.GasNotes));
        }

        /// <summary>
        /// Wraps the adjusting writer with a converter that ignores the log and records. It passes
        /// the typed text, Settings.TankUnit and the current culture to
        /// UnitConverter.ConvertUserGasInput_ToCultureInvariantPsiStringForStorage, and that result
        /// becomes the stored value.
        /// </summary>
        [NotNull]
        private Action<string> GenerateOnEditedActionForTank([NotNull] ILocalCache localCache,
            [NotNull] SelectionState selectionState, [NotNull] Func<DiveLog, XMLNode> getXmlNodeAction)
        {
            return GenerateOnEditedActionForXmlNodeWithAdjustment(localCache, selectionState, getXmlNodeAction,
                (log, logs, input) => UnitConverter.ConvertUserGasInput_ToCultureInvariantPsiStringForStorage(input, Settings.TankUnit, CultureInfo.CurrentCulture));
        }

        /// <summary>
        /// Builds the callback the view runs at the end of an edit. getXmlNodeAction picks which
        /// node of the dive's details is written, and getAdjustedValueFunc maps the typed text to
        /// the stored text, returning null to reject it.
        /// </summary>
        [NotNull]
        private Action<string> GenerateOnEditedActionForXmlNodeWithAdjustment([NotNull] ILocalCache localCache,
            [NotNull] SelectionState selectionState, [NotNull] Func<DiveLog, XMLNode> getXmlNodeAction,
            [NotNull] Func<DiveLog, List<DiveLogRecord>, string, string> getAdjustedValueFunc)
        {
            return editedValue =>
            {
                // Selection is read when the edit lands, not when the callback is built. The view
                // is interactive only while exactly one dive is selected, so index 0 is that dive.
                var diveLogUnderEdit = GetDiveLogUnderEdit(localCache, selectionState);
                var diveLogRecordsUnderEdit = GetDiveLogRecordsUnderEdit(localCache, selectionState);
                var xmlNode = getXmlNodeAction(diveLogUnderEdit);
                // If we're writing blank, simply wipe out the value and don't even pass through the adjustment function.
                if (editedValue == string.Empty)
                {
                    // Clearing stores null rather than an empty string, and the node is still
                    // stamped and saved.
                    xmlNode.Value = null;
                    xmlNode.UpdateTimestamp();
                    localCache.UpdateDiveLogDetails(diveLogUnderEdit.DiveLogDetails);
                    return;
                }

                var adjustedValueStr = getAdjustedValueFunc(diveLogUnderEdit, diveLogRecordsUnderEdit, editedValue);
                // A null result means the input was rejected. Nothing is written, and the panel is
                // redrawn from the cached log instead of being left with the typed text.
                if (adjustedValueStr == null)
                {
                    ReloadDisplay();
                    return;
                }

                // An unchanged value returns early, so leaving a field without altering it neither
                // moves its timestamp nor writes to the cache.
                if (xmlNode.Value == adjustedValueStr)
                {
                    return;
                }

                // The order is value, then timestamp, then the cache update. If the cache answers
                // with Invalidated, the handler added in Initialize reloads the panel.
                xmlNode.Value = adjustedValueStr;
                xmlNode.UpdateTimestamp();
                localCache.UpdateDiveLogDetails(diveLogUnderEdit.DiveLogDetails);
            };
        }

        /// <summary>
        /// Precondition: at least one dive must be selected, because SelectedDives[0] is read
        /// directly.
        /// </summary>
        [NotNull]
        private static DiveLog GetDiveLogUnderEdit([NotNull] ILocalCache localCache, [NotNull] SelectionState selectionState)
        {
            return localCache.GetDiveLog(selectionState.SelectedDives[0]);
        }

        /// <summary>
        /// Follows the same first-dive rule as GetDiveLogUnderEdit; these records are passed to the
        /// adjustment function along with the log.
        /// </summary>
        [NotNull]
        private static List<DiveLogRecord> GetDiveLogRecordsUnderEdit([NotNull] ILocalCache localCache, [NotNull] SelectionState selectionState)
        {
            return localCache.GetDisplayableDiveLogRecords(selectionState.SelectedDives[0]);
        }

        /// <summary>
        /// Example: selecting three dives falls to the default case and disables the panel, just
        /// like an empty selection. Only a count of exactly one fetches the log and its records
        /// from the cache.
        /// </summary>
        private void ReloadDisplay()
        {
            switch (_selectionState.SelectedDives.Count)
            {
                case 0:
                    GasesPanelView.Disable();
                    break;
                case 1:
                    DisplaySingleDive(_localCache.GetDiveLog(_selectionState.SelectedDives[0]), _localCache.GetDisplayableDiveLogRecords(_selectionState.SelectedDives[0]));
                    break;
                default:
                    GasesPanelView.Disable();
                    break;
            }
        }

        /// <summary>
        /// Each tank pressure is computed from the log and its records, with T0 feeding tank 1 and
        /// T1 feeding tank 2. A result of -1 or lower shows "N/A"; anything above -1 goes through
        /// UnitConverter.ConvertTankUnits and is formatted in the current culture.
        /// </summary>
        private void DisplaySingleDive([NotNull] DiveLog diveLog, [NotNull] List<DiveLogRecord> diveLogRecords)
        {
            var tank1PressureStart = diveLog.GetT0StartPressurePsi(diveLogRecords);
            // Current culture matches the culture in which the user's edits are parsed.
            var tank1PressureStartString = tank1PressureStart > -1 ? UnitConverter.ConvertTankUnits(tank1PressureStart).ToString(CultureInfo.CurrentCulture) : "N/A";
            var tank2PressureStart = diveLog.GetT1StartPressurePsi(diveLogRecords);
            var tank2PressureStartString = tank2PressureStart > -1 ? UnitConverter.ConvertTankUnits(tank2PressureStart).ToString(CultureInfo.CurrentCulture) : "N/A";
            var tank1PressureEnd = diveLog.GetT0EndPressurePsi(diveLogRecords);
            var tank1PressureEndString = tank1PressureEnd > -1 ? UnitConverter.ConvertTankUnits(tank1PressureEnd).ToString(CultureInfo.CurrentCulture) : "N/A";
            var tank2PressureEnd = diveLog.GetT1EndPressurePsi(diveLogRecords);
            var tank2PressureEndString = tank2PressureEnd > -1 ? UnitConverter.ConvertTankUnits(tank2PressureEnd).ToString(CultureInfo.CurrentCulture) : "N/A";
            // The SAC helper receives the computed pressures, which may be -1, together with the
            // raw values stored in the details and the log itself.
            var sacRateTank1String = DiveLogDisplayFieldFormatter.GetSacRateString(tank1PressureStart, tank1PressureEnd, diveLog.DiveLogDetails.Tank1PressureStart.Value, diveLog.DiveLogDetails.Tank1PressureEnd.Value, diveLog);
            var sacRateTank2String = DiveLogDisplayFieldFormatter.GetSacRateString(tank2PressureStart, tank2PressureEnd, diveLog.DiveLogDetails.Tank2PressureStart.Value, diveLog.DiveLogDetails.Tank2PressureEnd.Value, diveLog);

            // For each pressure, DecideBetweenDetailsAndComputerPressureString gets the stored
            // details value and the computed string and returns the text to show. Gas notes are
            // passed through unchanged.
            var gasesPanelModel = new GasesPanelModel
            {
                Tank1PressureStartInSettingsUnits = DiveLogDisplayFieldFormatter.DecideBetweenDetailsAndComputerPressureString(diveLog.DiveLogDetails.Tank1PressureStart.Value, tank1PressureStartString),
                Tank1PressureEndInSettingsUnits = DiveLogDisplayFieldFormatter.DecideBetweenDetailsAndComputerPressureString(diveLog.DiveLogDetails.Tank1PressureEnd.Value, tank1PressureEndString),
                Tank2PressureStartInSettingsUnits = DiveLogDisplayFieldFormatter.DecideBetweenDetailsAndComputerPressureString(diveLog.DiveLogDetails.Tank2PressureStart.Value, tank2PressureStartString),
                Tank2PressureEndInSettingsUnits = DiveLogDisplayFieldFormatter.DecideBetweenDetailsAndComputerPressureString(diveLog.DiveLogDetails.Tank2PressureEnd.Value, tank2PressureEndString),
                GasNotes = diveLog.DiveLogDetails.GasNotes.Value,
                CcGases = DiveLogDisplayFieldFormatter.GetCcGasses(diveLog.DiveLogHeader),
                OcGases = DiveLogDisplayFieldFormatter.GetOcGasses(diveLog.DiveLogHeader),
                Tank1AverageSacRateString = sacRateTank1String,
                Tank2AverageSacRateString = sacRateTank2String
            };
            GasesPanelView.DisplayModel(gasesPanelModel);
        }
    }
}
