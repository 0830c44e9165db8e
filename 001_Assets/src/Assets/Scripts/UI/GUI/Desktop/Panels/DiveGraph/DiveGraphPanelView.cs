/*
 * Fills the graph header with the dive's number, date, time, maximum depth, computer model and
 * duration, and asks GraphManager to draw its records. Disable covers the panel with the overlay
 * and also disables the graph.
 */
using System.Collections.Generic;
using Assets.Scripts.Utility;
using Assets.Scripts.Extensions;
using UnityEngine;
using UnityEngine.UI;



namespace Assets.Scripts.UI.GUI.Desktop.Panels.DiveGraph
{
    public class DiveGraphPanelView : MonoBehaviour
    {
        /// <summary>
        /// Passed to AutomaticConverterString, together with the log's own depth unit system, when
        /// formatting the maximum depth.
        /// </summary>
        private const int K_MaxDepthMaxSignificantFigure = 1;

        [Header("Graph Header")]
        public Text DiveNumberHeader;
        public Text DateHeader;
        public Text TimeHeader;
        public Text MaxDepthHeader;
        public Text ModelHeader;
        public Text LengthHeader;
        public GraphManager GraphManager;

        [Header("Disable Overlay")]
        public GameObject DisableOverlay;

        public void Initialize()
        {
        }
        
        public void DisplaySingleDive(DiveLog diveLog, List<DiveLogRecord> diveLogRecords  )
        {
            DisableOverlay.SetActive(false);

            // Time uses the time format setting and date uses Settings.FormatDateString, so both
            // follow the current settings on every redraw.
            string time = UnitFormatter.FormatTime(diveLog.DiveLogDetails.DiveDate, Settings.TimeFormat);
            string date = Settings.FormatDateString(diveLog.DiveLogDetails.DiveDate);
             
            DiveNumberHeader.text = diveLog.GetDiveNumber();
            DateHeader.text = date;
            TimeHeader.text = time;
            MaxDepthHeader.text = UnitFormatter.AutomaticConverterString(diveLog.DiveLogFooter.MaxDiveDepth,
                diveLog.DiveLogHeader.DepthUnitSystem, K_MaxDepthMaxSignificantFigure);
            ModelHeader.text = diveLog.FinalLog.FriendlyProductName();
            // Dive time is stored in seconds and turned into display text by
            // FriendlyTimeFromSeconds.
            LengthHeader.text = UnitFormatter.FriendlyTimeFromSeconds(diveLog.DiveLogFooter.DiveTimeInSeconds);
            GraphManager.DisplayDiveGraph(diveLog, diveLogRecords, null, false);
        }

        public void Disable()
        {
            DisableOverlay.SetActive(true);
            GraphManager.Disable();
        }
    }
}
