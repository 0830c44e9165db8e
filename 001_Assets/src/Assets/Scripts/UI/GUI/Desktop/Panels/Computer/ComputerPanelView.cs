/*
 * Renders a ComputerPanelModel as two groups, each made of a label Text and a value Text. Each
 * Text is built by joining an array with newlines, so row N of the labels lines up with row N of
 * the values. Group 1 is the same for every dive. Group 2 has a short layout for DiveMode 7 and a
 * longer one, with deco model, conservatism and CNS rows, for every other mode. Showing a dive
 * hides the disable overlay, and Disable shows it again over the last rendered text.
 */
using Assets.Scripts.Utility;
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.GUI.Desktop.Panels.Computer
{
    public class ComputerPanelView : MonoBehaviour
    {
        public Text CompInfoGroup1LabelsDesktopText;
        public Text CompInfoGroup1ValuesText;
        public Text CompInfoGroup2LabelsDesktopText;
        public Text CompInfoGroup2ValuesText;

        [Header("Disable Overlay")]
        public GameObject DisableOverlay;
        
        public void DisplaySingleDive(ComputerPanelModel model, Action<ComputerPanelModel> onEditAction)
        {
            DisableOverlay.SetActive(false);
            // Only mode 7 takes the short layout; any other value, unknown ones included, gets the
            // deco layout.
            if (model.DiveMode == 7)
            {
                SetComputerInfoFreeDive(model);
            }
            else
            {
                SetComputerInfoDeco(model);
            }
        }

        private void SetComputerInfoFreeDive(ComputerPanelModel data)
        {
            SetCommonComputerInfo(data);

            // Labels and values must stay in the same order and count (seven here), or rows will
            // pair up wrongly.
            var group2Labels = new[]
            {
                "Mode: ",
                "Sample Rate: ",
                "Recorded Units: ",
                "Salinity Setting: ",
                "Timezone Offset: ",
                "Daylight Savings: ",
                "End Surface GF: "
            };
            var labelString = string.Join("\n", group2Labels);
            CompInfoGroup2LabelsDesktopText.text = labelString.ApplyTitleColour();

            // The sample rate is converted from milliseconds to seconds and printed with the
            // invariant culture. The timezone offset is divided by 60 as a float, so 330 minutes
            // shows as 5.5h and -300 shows as -5h.
            string[] group2Values =
            {
                data.DiveModeName.ApplyValueColour(),
                (UnitConverter.MsToSeconds(data.SampleRateMs)).ToString(CultureInfo.InvariantCulture).ApplyValueColour() + "s".ApplyUnitsColour(),
                data.RecordedDepthUnits.ApplyValueColour(),
                data.Salinity.ApplyValueColour(),
                (data.TimezoneOffsetMinutes / 60f + "h".ApplyUnitsColour()).ApplyValueColour(),
                (data.DaylightSavings ? "On" : "Off").ApplyValueColour(),
                data.EndSurfaceGf.ToString().ApplyValueColour() + "%".ApplyUnitsColour()
            };

            var valueString = string.Join("\n", group2Values);
            CompInfoGroup2ValuesText.text = valueString;
        }

        private void SetComputerInfoDeco(ComputerPanelModel data)
        {
            SetCommonComputerInfo(data);

            // Eleven rows here; each label needs a value at the same index in group2Values below.
            var group2Labels = new[]
            {
                "Mode: ",
                "Sample Rate: ",
                "Recorded Units: ",
                "Salinity Setting: ",
                "Deco Model: ",
                "Conservatism: ",
                "CNS %(Start):  ",
                "CNS %(End):  ",
                "Timezone Offset: ",
                "Daylight Savings: ",
                "End Surface GF: "
            };
            var labelString = string.Join("\n", group2Labels);
            CompInfoGroup2LabelsDesktopText.text = labelString.ApplyTitleColour();

            // CNS values are printed as bare integers with no unit, and the deco model code is
            // turned into text by DiveLogDisplayFieldFormatter.
            string[] group2Values =
            {
                data.DiveModeName.ApplyValueColour(),
                (UnitConverter.MsToSeconds(data.SampleRateMs)).ToString().ApplyValueColour() + "s".ApplyUnitsColour(),
                data.RecordedDepthUnits.ApplyValueColour(),
                data.Salinity.ApplyValueColour(),
                DiveLogDisplayFieldFormatter.DecoModelString(data.DecoModel).ApplyValueColour(),
                data.Conservatism.ApplyValueColour(),
                data.CNSStartPercent.ToString().ApplyValueColour(),
                data.CNSEndPercent.ToString().ApplyValueColour(),
                (data.TimezoneOffsetMinutes / 60f + "h".ApplyUnitsColour()).ApplyValueColour(),
                (data.DaylightSavings ? "On" : "Off").ApplyValueColour(),
                data.EndSurfaceGf.ToString().ApplyValueColour() + "%".ApplyUnitsColour()
            };

            var valueString = string.Join("\n", group2Values);
            CompInfoGroup2ValuesText.text = valueString;
        }

        private void SetCommonComputerInfo(ComputerPanelModel data)
        {
            // These eleven rows are shared by both layouts; keep their order in step with
            // group1Values.
            var group1Labels = new[]
            {
                "Model: ",
                "Serial Number: ",
                "Firmware Version: ",
                "Log Version: ",
                "DB Version: ",
                "Language: ",
                "OEM: ",
                "Battery Type: ",
                "Battery V(Start): ",
                "Battery V(End): ",
                "Surface Pressure: "
            };
            var labelString = string.Join("\n", group1Labels);
            CompInfoGroup1LabelsDesktopText.text = labelString.ApplyTitleColour();

            // Serial number and firmware version are printed in uppercase hexadecimal, so serial
            // 255 shows as FF and firmware 81 as v51, while log and DB versions stay decimal.
            // Battery voltages are fixed to two decimals, so 3.456 becomes 3.46v.
            string[] group1Values =
            {
                data.ComputerModelName.ApplyValueColour(),
                data.SerialNumber.ToString("X").ApplyValueColour(),
                ("v".ApplyUnitsColour() + data.FirmwareVersion.ToString("X")).ApplyValueColour(),
                ("v".ApplyUnitsColour() + data.Logversion).ApplyValueColour(),
                ("v".ApplyUnitsColour() + data.DbVersion).ApplyValueColour(),
                data.Language.ApplyValueColour(),
                data.Oem.ApplyValueColour(),
                data.BatteryType.ApplyValueColour(),
                ($"{data.BatteryStartVolts:0.00}" + "v".ApplyUnitsColour()).ApplyValueColour(),
                ($"{data.BatteryEndVolts:0.00}" + "v".ApplyUnitsColour()).ApplyValueColour(),
                ($"{data.SurfacePressure}" + "mBar".ApplyUnitsColour()).ApplyValueColour()
            };
            var valueString = string.Join("\n", group1Values);
            CompInfoGroup1ValuesText.text = valueString;
        }
        
        /// <summary>
        /// Only the overlay is shown; the texts underneath keep the previous dive's values.
        /// </summary>
        public void Disable()
        {
            DisableOverlay.SetActive(true);
        }
    }
}
