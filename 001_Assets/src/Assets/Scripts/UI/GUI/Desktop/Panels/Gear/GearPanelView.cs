/*
 * Shows a dive's gear details and reports edits through controller callbacks. Initialize fills
 * both dropdowns with their fixed option lists, wires the notes field and both dropdowns to
 * callbacks, attaches autocomplete to tank size and weight, then disables itself.
 * DisplaySingleDive enables the controls, hides the overlay and fills each control from the model.
 */
using System;
using Assets.Scripts.Autocomplete.Controller;
using Assets.Scripts.Autocomplete.Model;
using Assets.Scripts.Autocomplete.View.Common;
using JetBrains.Annotations;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.GUI.Desktop.Panels.Gear
{
    public class GearPanelView : MonoBehaviour
    {
        [Header("Gear")]
        [NotNull] public Dropdown DressDropdown;
        [NotNull] public Dropdown ApparatusDropDown;
        [NotNull] public InputField TankSizeInputField;
        [NotNull] public InputField WeightInputField;
        [NotNull] public InputField GearNotesInputField;
        [Header("Disable Overlay")]
        [NotNull] public GameObject DisableOverlay;

        /// <summary>
        /// Call this once, because options and listeners are appended on every call.
        /// </summary>
        public void Initialize([NotNull] Action<string> onDressChanged,
            [NotNull] Action<string> onApparatusChanged,
            [NotNull] Action<string> onGearNotesChanged,
            [NotNull] DesktopAutoCompleteComponentModel tankSizeDesktopAutoCompleteComponentModel,
            [NotNull] DesktopAutoCompleteComponentModel weightDesktopAutoCompleteComponentModel)
        {
            DressDropdown.AddOptions(DiveDetailsDropdownValueFactory.DressDropdownList);
            ApparatusDropDown.AddOptions(DiveDetailsDropdownValueFactory.ApparatusDropdownList);
            GearNotesInputField.onEndEdit.AddListener(value => onGearNotesChanged(value));
            DetailsUiHelper.AddOnValidateInputActionsTo(new InputField[] {GearNotesInputField});
            DetailsUiHelper.AddAutoSaveTimerForOnValueChanged(GearNotesInputField);
            // A dropdown change reports the chosen option's text, not its index.
            DressDropdown.onValueChanged.AddListener(value => onDressChanged(DressDropdown.options[value].text));
            ApparatusDropDown.onValueChanged.AddListener(value =>
                onApparatusChanged(ApparatusDropDown.options[value].text));
            // No end-edit listener is added here for tank size and weight; their edits go through
            // the autocomplete component built from the models.
            TankSizeInputField.AddDesktopAutoCompleteComponent(
                tankSizeDesktopAutoCompleteComponentModel);
            WeightInputField.AddDesktopAutoCompleteComponent(
                weightDesktopAutoCompleteComponentModel);

            Disable();
        }

        /// <summary>
        /// Each dropdown gets the same option list it was filled with in Initialize, along with the
        /// stored dress or apparatus string to select by.
        /// </summary>
        public void DisplaySingleDive(GearPanelModel gearPanelModel)
        {
            DetailsUiHelper.SetInteractables(true, DressDropdown, ApparatusDropDown, TankSizeInputField,
                WeightInputField, GearNotesInputField);
            DisableOverlay.SetActive(false);

            DetailsUiHelper.UpdateUnattendedInputField(TankSizeInputField, gearPanelModel.TankSize);
            DetailsUiHelper.UpdateUnattendedInputField(WeightInputField, gearPanelModel.Weight);
            DetailsUiHelper.UpdateUnattendedInputField(GearNotesInputField, gearPanelModel.GearNotes);
            DetailsUiHelper.SetupDropdown(DressDropdown, DiveDetailsDropdownValueFactory.DressDropdownList,
                gearPanelModel.Dress);
            DetailsUiHelper.SetupDropdown(ApparatusDropDown, DiveDetailsDropdownValueFactory.ApparatusDropdownList,
                gearPanelModel.Apparatus);
        }

        /// <summary>
        /// Disabled controls stay covered by the overlay until DisplaySingleDive runs again.
        /// </summary>
        public void Disable()
        {
            DetailsUiHelper.SetInteractables(false, DressDropdown, ApparatusDropDown, TankSizeInputField,
                WeightInputField, GearNotesInputField);
            DisableOverlay.SetActive(true);
        }
    }
}
