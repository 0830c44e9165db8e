/*
 * Holds an inspector-assigned list of selection widgets and switches all of them between enabled
 * and disabled together; EnableWidgets and DisableWidgets are shorthands for SetWidgetEnableState.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace Assets.Scripts.UI.GUI.CommonUI.SettingsSelection
{
    public class InputSelectionContainer : MonoBehaviour
    {
        [SerializeField] public List<InputSelectionWidget> InputSelectionWidgets;

        public void EnableWidgets()
        {
            SetWidgetEnableState(true);
        }

        public void DisableWidgets()
        {
            SetWidgetEnableState(false);
        }

        /// <summary>
        /// An empty list does nothing; a null list or a null entry throws.
        /// </summary>
        public void SetWidgetEnableState(bool enable)
        {
            foreach (var widget in InputSelectionWidgets)
            {
                widget.SetEnable(enable);
            }
        }

    }

}
