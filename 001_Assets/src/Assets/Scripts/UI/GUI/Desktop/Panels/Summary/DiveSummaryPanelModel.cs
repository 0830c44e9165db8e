/*
 * Snapshot of one dive's summary passed from DiveSummaryPanelController to the view; depths are
 * already in the chosen length unit, dive time is in seconds and surface interval in minutes.
 */
using System;

namespace Assets.Scripts.UI.GUI.Desktop.Panels.Summary
{
    public class DiveSummaryPanelModel
    {
        public string DiveNumber;
        public DateTime DiveDateTime;
        public string Location;
        public string Site;
        public string Buddy;
        public string Notes;
        public float MaxDepthInSettingsUnits;
        public float AverageDepthInSettingsUnits;
        public float DiveTimeSeconds;
        public float SurfaceIntervalMinutes;
    }
}
