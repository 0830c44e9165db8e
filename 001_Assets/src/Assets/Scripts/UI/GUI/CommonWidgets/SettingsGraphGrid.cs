/*
 * Mirrors the graph grid setting in a toggle: Start shows the stored value, and ToggleGridLine
 * writes 1 for on or 0 for off back to Settings.GraphGridStyleState.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.GUI.CommonWidgets
{
    public class SettingsGraphGrid : MonoBehaviour
    {
        
        [SerializeField]
        private Toggle _gridGraphToggle;

	    private void Start()
	    {
            _gridGraphToggle.isOn = Settings.GraphGridStyleState > 0;
	    }

        public void ToggleGridLine()
        {
            SetGridLineStyle(_gridGraphToggle.isOn ? 1 : 0);
        }

        public void SetGridLineStyle(int gridStyle = 0)
        {
            Settings.GraphGridStyleState = gridStyle;
        }
    }
}
