/*
 * Mirrors one toggle to the int Settings.GraphTechnicalDivePlotToggleState: Start shows any
 * positive stored value as on, and ToggleAdvanceGraph writes 1 or 0 back.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.GUI.Mobile
{
	public class SettingsTechnicalDivePlotsGraphToggles : MonoBehaviour
	{
		[SerializeField]private Toggle _toggleAdvanceGraphToggle;

		private void Start()
		{
			_toggleAdvanceGraphToggle.isOn = Settings.GraphTechnicalDivePlotToggleState > 0;
		}

		public void ToggleAdvanceGraph()
		{
	        SetGraphToggleAdvance(_toggleAdvanceGraphToggle.isOn ? 1 : 0);
		}

		public void SetGraphToggleAdvance(int toggleState = 0)
		{
	        Settings.GraphTechnicalDivePlotToggleState = toggleState;
	    }
	}
}
