/*
 * Ties a toggle to a group of selection widgets so they can only be used while auto sync is on. At
 * Init the widgets take their state from the setting on this GameObject, which counts as on when
 * its value is above 0. After that, each toggle change enables or disables both the widget group
 * and the visual-state container taken from this GameObject.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Assets.Scripts.UI.GUI.CommonUI.SettingsSelection
{
    public class SettingAutoSyncControl : MonoBehaviour
    {
        [SerializeField]
        private InputSelectionContainer _container;
        [SerializeField] 
        private Toggle _autoSyncEnableToggle;

        [SerializeField]
        [FormerlySerializedAs("_visualStatecontainer")]
        private UiComponentVisualStateContainer _visualStateContainer;

	    // Use this for initialization
	    void Start ()
	    {
            Init();
	    }

        private void Init()
        {
            _visualStateContainer = GetComponent<UiComponentVisualStateContainer>();
            _autoSyncEnableToggle.onValueChanged.AddListener(OnAutoSyncEnableStateChange);

            var associatedProperty = GetComponent<ISettingsProperty>();
            _container.SetWidgetEnableState(associatedProperty.Value > 0);
        }

        private void OnAutoSyncEnableStateChange(bool isOn)
        {
            _container.SetWidgetEnableState(isOn);
            _visualStateContainer.SetEnable(isOn);
        }
    }

}
