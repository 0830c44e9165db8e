/*
 * Plain data carrier holding the text of each problem-related dive detail, filled by
 * ProblemsPanelController for the view.
 */
namespace Assets.Scripts.UI.GUI.Desktop.Panels.Problems
{
    public class ProblemsPanelModel
    {
        public string ThermalComfort;
        public string Workload;
        public string Problems;
        public string EquipmentMalfunctions;
        public string AnySymptoms;
        public string ExposureToAltitude;
        public string IssueNotes;
    }
}
