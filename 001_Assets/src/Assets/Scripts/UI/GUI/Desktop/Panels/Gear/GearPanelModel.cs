/*
 * Stored strings from a dive's details, carried from GearPanelController to GearPanelView for
 * display.
 */
using TELRELOR_CONSOLE_SCHEMA;

namespace Assets.Scripts.UI.GUI.Desktop.Panels.Gear
{
    public class GearPanelModel
    {
        public string Dress;
        public string Apparatus;
        public string TankSize;
        public string Weight;
        public string GearNotes;
    }
}
