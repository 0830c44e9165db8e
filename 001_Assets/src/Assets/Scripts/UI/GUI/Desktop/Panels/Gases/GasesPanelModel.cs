/*
 * Plain data passed from GasesPanelController to GasesPanelView.DisplayModel. Pressure and SAC
 * fields hold finished display text, and both gas lists must be non-null because the view joins
 * them.
 */
using System.Collections.Generic;

namespace Assets.Scripts.UI.GUI.Desktop.Panels.Gases
{
    public class GasesPanelModel
    {
        public string Tank1PressureStartInSettingsUnits;
        public string Tank2PressureStartInSettingsUnits;
        public string Tank1PressureEndInSettingsUnits;
        public string Tank2PressureEndInSettingsUnits;
        public string GasNotes;
        public string Tank1AverageSacRateString;
        public string Tank2AverageSacRateString;
        public List<string> OcGases;
        public List<string> CcGases;
    }
}
