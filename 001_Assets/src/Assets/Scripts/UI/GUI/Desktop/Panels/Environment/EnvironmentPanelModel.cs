/*
 * Holds one dive's environment values for EnvironmentPanelView: the text details as stored, the
 * temperatures already converted and rounded into the settings unit, and the surface pressure in
 * mBar.
 */
namespace Assets.Scripts.UI.GUI.Desktop.Panels.Environment
{
    public class EnvironmentPanelModel
    {
        public string Weather;
        public string Platform;
        public string Environment;
        public string Conditions;
        public string AirTemperature;
        public string Visibility;
        public string EnvironmentNotes;
        public float SurfacePressuremBar;
        public float MaxTempInSettingsUnits;
        public float AverageTempInSettingsUnits;
        public float MinTempInSettingsUnits;
    }
}
