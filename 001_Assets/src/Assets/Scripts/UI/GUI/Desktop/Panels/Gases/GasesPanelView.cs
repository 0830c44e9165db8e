/*
 * Shows one dive's gas data and passes the user's edits out through callbacks supplied by the
 * controller. Initialize wires each input field's end-of-edit event to its callback, adds input
 * validation to all five fields and an autosave timer to the notes field, then disables the panel.
 * DisplayModel enables the controls, hides the overlay and fills the fields, gas lists, SAC rates
 * and unit labels. Disable turns the controls off again and shows the overlay.
 */
using System;
using Assets.Scripts.UI.ViewState;
using JetBrains.Annotations;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.GUI.Desktop.Panels.Gases
{
    public class GasesPanelView : MonoBehaviour
    {
        /// <summary>
        /// Scene references are assigned in the inspector; the Header attributes only group them
        /// there.
        /// </summary>
        [Header("Programmed Gases")]
        [NotNull] public Text OcGasInfoLabelsText;
        [NotNull] public Text OcGasInfoValuesText;
        [NotNull] public Text CcGasInfoLabelsText;
        [NotNull] public Text CcGasInfoValuesText;
        [Header("Average SAC")]
        [NotNull] public Text AverageSacT1Text;
        [NotNull] public Text AverageSacT2Text;
        [Header("Tank Pressure")]
        [NotNull] public InputField Tank1PressureStartInputField;
        [NotNull] public InputField Tank1PressureEndInputField;
        [NotNull] public InputField Tank2PressureStartInputField;
        [NotNull] public InputField Tank2PressureEndInputField;
        [Header("Tank Pressure Units")]
        [NotNull] public Text Tank1PressureStartUnitsText;
        [NotNull] public Text Tank2PressureStartUnitsText;
        [NotNull] public Text Tank2PressureEndUnitsText;
        [NotNull] public Text Tank1PressureEndUnitsText;
        [Header("Notes")]
        [NotNull] public InputField GasNotesInputField;
        [Header("Disable Overlay")]
        [NotNull] public GameObject DisableOverlay;

        /// <summary>
        /// Call this once: every call adds another listener to each field, so a second call would
        /// fire each callback twice per edit. Tank pressures are reported when the user finishes
        /// editing a field, not on each keystroke.
        /// </summary>
        public void Initialize([NotNull] Action<string> onTank1PressureStartInSettingsUnitsChanged,
            [NotNull] Action<string> onTank2PressureStartInSettingsUnitsChanged,
            [NotNull] Action<string> onTank1PressureEndInSettingsUnitsChanged,
            [NotNull] Action<string> onTank2PressureEndInSettingsUnitsChanged,
            [NotNull] Action<string> onGasNotesChanged)
        {
            Tank1PressureStartInputField.onEndEdit.AddListener(value => onTank1PressureStartInSettingsUnitsChanged(value));
            Tank2PressureStartInputField.onEndEdit.AddListener(value => onTank2PressureStartInSettingsUnitsChanged(value));
            Tank1PressureEndInputField.onEndEdit.AddListener(value => onTank1PressureEndInSettingsUnitsChanged(value));
            Tank2PressureEndInputField.onEndEdit.AddListener(value => onTank2PressureEndInSettingsUnitsChanged(value));
            GasNotesInputField.onEndEdit.AddListener(value => onGasNotesChanged(value));

            // Only the notes field gets the helper's value-changed autosave timer; the tank fields
            // rely on end-of-edit alone.
            DetailsUiHelper.AddAutoSaveTimerForOnValueChanged(GasNotesInputField);
            DetailsUiHelper.AddOnValidateInputActionsTo(new InputField[]
            {
                Tank1PressureStartInputField,
                Tank2PressureStartInputField,
                Tank1PressureEndInputField,
                Tank2PressureEndInputField,
                GasNotesInputField
            });
            // The panel starts disabled, and nothing becomes editable until the controller calls
            // DisplayModel.
            Disable();
        }

        /// <summary>
        /// Controls are enabled first, then filled. data.OcGases and data.CcGases must be non-null,
        /// since string.Join throws on a null list; an empty list gives an empty value text.
        /// </summary>
        public void DisplayModel(GasesPanelModel data)
        {
            DetailsUiHelper.SetInteractables(true, Tank1PressureStartInputField, Tank1PressureEndInputField, Tank2PressureStartInputField,
                Tank2PressureEndInputField, GasNotesInputField);
            DisableOverlay.SetActive(false);

            DetailsUiHelper.UpdateUnattendedInputField(Tank1PressureStartInputField, data.Tank1PressureStartInSettingsUnits);
            DetailsUiHelper.UpdateUnattendedInputField(Tank2PressureStartInputField, data.Tank2PressureStartInSettingsUnits);
            DetailsUiHelper.UpdateUnattendedInputField(Tank1PressureEndInputField, data.Tank1PressureEndInSettingsUnits);
            DetailsUiHelper.UpdateUnattendedInputField(Tank2PressureEndInputField, data.Tank2PressureEndInSettingsUnits);
            DetailsUiHelper.UpdateUnattendedInputField(GasNotesInputField, data.GasNotes);
            
            OcGasInfoLabelsText.text = UIStandards.ApplyTitleColour("Programmed OC Gases: ");
            // Each gas goes on its own line, so a list of two gases gives two lines beside a
            // single label.
            OcGasInfoValuesText.text = UIStandards.ApplyValueColour($"{string.Join("\n", data.OcGases)}");
            CcGasInfoLabelsText.text = UIStandards.ApplyTitleColour("Programmed CC Gases: ");
            CcGasInfoValuesText.text = UIStandards.ApplyValueColour($"{string.Join("\n", data.CcGases)}");

            // The unit part is coloured separately inside the value colour. For a rate string
            // "12", the visible text reads "12", a space, the tank unit name and "/min".
            AverageSacT1Text.text = UIStandards.ApplyValueColour($"{data.Tank1AverageSacRateString} {UIStandards.ApplyUnitsColour($"{Settings.TankUnit}/min")}");
            AverageSacT2Text.text = UIStandards.ApplyValueColour($"{data.Tank2AverageSacRateString} {UIStandards.ApplyUnitsColour($"{Settings.TankUnit}/min")}");

            // Unit labels are rewritten on every display. A settings change makes the controller
            // reload, so the labels update with it.
            Tank1PressureStartUnitsText.text = UIStandards.ApplyUnitsColour(Settings.TankUnit.ToString());
            Tank1PressureEndUnitsText.text = UIStandards.ApplyUnitsColour(Settings.TankUnit.ToString());
            Tank2PressureStartUnitsText.text = UIStandards.ApplyUnitsColour(Settings.TankUnit.ToString());
            Tank2PressureEndUnitsText.text = UIStandards.ApplyUnitsColour(Settings.TankUnit.ToString());
        }

        /// <summary>
        /// Shows the overlay over the controls; only DisplayModel hides it again.
        /// </summary>
        public void Disable()
        {
            DetailsUiHelper.SetInteractables(false, Tank1PressureStartInputField, Tank1PressureEndInputField, Tank2PressureStartInputField,
                Tank2PressureEndInputField, GasNotesInputField);
            DisableOverlay.SetActive(true);
        }
    }
}
