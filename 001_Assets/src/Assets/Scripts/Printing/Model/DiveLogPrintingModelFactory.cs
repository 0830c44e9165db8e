/*
 * Flattens one dive log and its records into a DiveLogPrintingModel for the PDF template. Text
 * values go into TextFieldsDictionary under template field names. Image names go into
 * ImageFieldsDictionary under the same names with an "_image" suffix. Free-text note sections are
 * gathered in local strings along the way and joined into a single dive_notes field at the end.
 * Temperatures and tank pressures are converted to the configured units. Missing tank pressures
 * print as "N/A", and the graph model is built last.
 */
using Assets.OxyPlot.Scripts.PrintableOxyplot;
using Assets.Scripts.Extensions;
using Assets.Scripts.Printing.Model;
using Assets.Scripts.Utility;
using System.Linq;
using IxmeFen;
using Assets.Scripts.ManifestParser.Utility;
using System.Collections.Generic;
using System.Globalization;

namespace Assets.Scripts.Printing.Model {
    public class DiveLogPrintingModelFactory {
        public DiveLogPrintingModelFactory() { }

        public static DiveLogPrintingModel BuildDiveLogPrintingModel(DiveLog diveLog, List<DiveLogRecord> diveLogRecords) {
            // Dictionary.Add throws on a duplicate key, so each text key may be added only once; a
            // text key and an image key can share a name because the image key gets its suffix.
            var diveLogPrintingModel = new DiveLogPrintingModel() { diveId = diveLog.DiveID, };

            diveLogPrintingModel.TextFieldsDictionary.Add("dive_number", diveLog.DiveLogDetails.DiveNumber.Value);
            // Date and time are written separately: the date in the current culture's short
            // format, and the time as a TimeSpan, e.g. 14:05:00.
            diveLogPrintingModel.TextFieldsDictionary.Add("date", diveLog.DiveLogDetails.DiveDate.Date.ToShortDateString());
            diveLogPrintingModel.TextFieldsDictionary.Add("time", diveLog.DiveLogDetails.DiveDate.TimeOfDay.ToString());
            diveLogPrintingModel.TextFieldsDictionary.Add("location", diveLog.DiveLogDetails.Location.Value);
            diveLogPrintingModel.TextFieldsDictionary.Add("site", diveLog.DiveLogDetails.Site.Value);
            diveLogPrintingModel.TextFieldsDictionary.Add("buddy", diveLog.DiveLogDetails.Buddy.Value);

            var notes = "";
            // Each notes section is either empty or ends with a blank line, so the sections stay
            // apart when joined; the user's own notes carry no heading, while the others do.
            if (!string.IsNullOrEmpty(diveLog.DiveLogDetails.Notes.Value)) {
                notes = diveLog.DiveLogDetails.Notes.Value + "\n\n";
            }

            diveLogPrintingModel.TextFieldsDictionary.Add("apparatus", diveLog.DiveLogDetails.Apparatus.Value);
            diveLogPrintingModel.TextFieldsDictionary.Add("dress", diveLog.DiveLogDetails.Dress.Value);
            diveLogPrintingModel.TextFieldsDictionary.Add("tank_size", diveLog.DiveLogDetails.TankSize.Value);
            diveLogPrintingModel.TextFieldsDictionary.Add("weight", diveLog.DiveLogDetails.Weight.Value);
            // Image fields reuse the text value as the image name, and a null value adds no image
            // key.
            AddImageField(diveLogPrintingModel, "apparatus", diveLog.DiveLogDetails.Apparatus.Value);
            AddImageField(diveLogPrintingModel, "dress", diveLog.DiveLogDetails.Dress.Value);

            var gearNotes = "";
            if (!string.IsNullOrEmpty(diveLog.DiveLogDetails.GearNotes.Value)) {
                gearNotes = "Gear Notes:\n" + diveLog.DiveLogDetails.GearNotes.Value + "\n\n";
            }

            // The log's temperature unit is inferred from the unit system its depths were recorded
            // in, then converted to Settings.TemperatureUnit.
            var logLengthUnits = (Settings.LengthUnits)diveLog.DiveLogHeader.DepthUnitSystem;
            var logTemperatureSystem = Settings.ToTemperatureUnits(logLengthUnits);

            float minTemperature = UnitConverter.PreciseRound(UnitConverter.ConvertTemperature(diveLog.MinimumTemperature, logTemperatureSystem, Settings.TemperatureUnit), 1);
            float maxTemperature = UnitConverter.PreciseRound(UnitConverter.ConvertTemperature(diveLog.MaximumTemperature, logTemperatureSystem, Settings.TemperatureUnit), 1);
            float avgTemperature = UnitConverter.PreciseRound(UnitConverter.ConvertTemperature(diveLog.AverageTemperature, logTemperatureSystem, Settings.TemperatureUnit), 1);

            var airTemperature = diveLog.DiveLogDetails.AirTemperature.Value;
            // Air temperature is typed text, and the unit suffix is added only when something was
            // entered, so an empty field stays empty.
            if (!string.IsNullOrEmpty(airTemperature)) {
                airTemperature += Settings.FriendlyTemperatureUnit;
            }

            // These floats use ToString without a culture, so the current culture decides the
            // decimal separator.
            diveLogPrintingModel.TextFieldsDictionary.Add("min_temp", minTemperature.ToString() + Settings.FriendlyTemperatureUnit);
            diveLogPrintingModel.TextFieldsDictionary.Add("max_temp", maxTemperature.ToString() + Settings.FriendlyTemperatureUnit);
            diveLogPrintingModel.TextFieldsDictionary.Add("avg_temp", avgTemperature.ToString() + Settings.FriendlyTemperatureUnit);
            diveLogPrintingModel.TextFieldsDictionary.Add("surface_pressure", diveLog.DiveLogHeader.SurfacePressure.ToString());
            diveLogPrintingModel.TextFieldsDictionary.Add("air_temp", airTemperature);
            diveLogPrintingModel.TextFieldsDictionary.Add("visibility", diveLog.DiveLogDetails.Visibility.Value);
            diveLogPrintingModel.TextFieldsDictionary.Add("weather", diveLog.DiveLogDetails.Weather.Value);
            diveLogPrintingModel.TextFieldsDictionary.Add("platform", diveLog.DiveLogDetails.Platform.Value);
            diveLogPrintingModel.TextFieldsDictionary.Add("environment", diveLog.DiveLogDetails.Environment.Value);
            diveLogPrintingModel.TextFieldsDictionary.Add("conditions", diveLog.DiveLogDetails.Conditions.Value);
            AddImageField(diveLogPrintingModel, "weather", diveLog.DiveLogDetails.Weather.Value);
            AddImageField(diveLogPrintingModel, "platform", diveLog.DiveLogDetails.Platform.Value);
            AddImageField(diveLogPrintingModel, "environment", diveLog.DiveLogDetails.Environment.Value);
            AddImageField(diveLogPrintingModel, "conditions", diveLog.DiveLogDetails.Conditions.Value);

            var environmentNotes = "";
            if (!string.IsNullOrEmpty(diveLog.DiveLogDetails.EnvironmentNotes.Value)) {
                environmentNotes = "Environment Notes:\n" + diveLog.DiveLogDetails.EnvironmentNotes.Value + "\n\n";
            }

            // A getter result of -1 or less means no pressure data and gives "N/A"; otherwise the
            // psi value is converted to tank units and formatted with the invariant culture, so
            // the decimal separator is always a period.
            int startPressureTank1 = diveLog.GetT0StartPressurePsi(diveLogRecords);
            string startPressureTank1Line = startPressureTank1 > -1 ? UnitConverter.ConvertTankUnits(startPressureTank1).ToString(CultureInfo.InvariantCulture) : "N/A";
            int startPressureTank2 = diveLog.GetT1StartPressurePsi(diveLogRecords);
            string startPressureTank2Line = startPressureTank2 > -1 ? UnitConverter.ConvertTankUnits(startPressureTank2).ToString(CultureInfo.InvariantCulture) : "N/A";

            int endPressureTank1 = diveLog.GetT0EndPressurePsi(diveLogRecords);
            string endPressureTank1Line = endPressureTank1 > -1 ? UnitConverter.ConvertTankUnits(endPressureTank1).ToString(CultureInfo.InvariantCulture) : "N/A";
            int endPressureTank2 = diveLog.GetT1EndPressurePsi(diveLogRecords);
            string endPressureTank2Line = endPressureTank2 > -1 ? UnitConverter.ConvertTankUnits(endPressureTank2).ToString(CultureInfo.InvariantCulture) : "N/A";

            // GetSacRateString receives both the computer psi values and the typed pressure
            // strings, and its result is compared with "N/A" below.
            string sacRateTank1 = DiveLogDisplayFieldFormatter.GetSacRateString(startPressureTank1, endPressureTank1, diveLog.DiveLogDetails.Tank1PressureStart.Value, diveLog.DiveLogDetails.Tank1PressureEnd.Value, diveLog);
            string sacRateTank2 = DiveLogDisplayFieldFormatter.GetSacRateString(startPressureTank2, endPressureTank2, diveLog.DiveLogDetails.Tank2PressureStart.Value, diveLog.DiveLogDetails.Tank2PressureEnd.Value, diveLog);

            // The formatter picks each printed pressure from either the typed detail value or the
            // computer-derived line.
            var tank1_start = DiveLogDisplayFieldFormatter.DecideBetweenDetailsAndComputerPressureString(diveLog.DiveLogDetails.Tank1PressureStart.Value, startPressureTank1Line);
            var tank1_end = DiveLogDisplayFieldFormatter.DecideBetweenDetailsAndComputerPressureString(diveLog.DiveLogDetails.Tank1PressureEnd.Value, endPressureTank1Line);
            var tank2_start = DiveLogDisplayFieldFormatter.DecideBetweenDetailsAndComputerPressureString(diveLog.DiveLogDetails.Tank2PressureStart.Value, startPressureTank2Line);
            var tank2_end = DiveLogDisplayFieldFormatter.DecideBetweenDetailsAndComputerPressureString(diveLog.DiveLogDetails.Tank2PressureEnd.Value, endPressureTank2Line);

            diveLogPrintingModel.TextFieldsDictionary.Add("tank1_start_pressure", tank1_start);
            diveLogPrintingModel.TextFieldsDictionary.Add("tank1_end_pressure", tank1_end);
            // The rate unit is added only to a real value, e.g. "12" becomes "12" + TankUnit +
            // "/min", while "N/A" stays bare.
            if (sacRateTank1 != "N/A") {
                sacRateTank1 = sacRateTank1 + Settings.TankUnit + "/min";
            }
            diveLogPrintingModel.TextFieldsDictionary.Add("tank1_average_sac", sacRateTank1);

            diveLogPrintingModel.TextFieldsDictionary.Add("tank2_start_pressure", tank2_start);
            diveLogPrintingModel.TextFieldsDictionary.Add("tank2_end_pressure", tank2_end);
            if (sacRateTank2 != "N/A") {
                sacRateTank2 = sacRateTank2 + Settings.TankUnit + "/min";
            }
            diveLogPrintingModel.TextFieldsDictionary.Add("tank2_average_sac", sacRateTank2);

            // Gas lists are joined with hyphens, so entries A, B and C print as "A-B-C" and an
            // empty list prints as an empty string.
            diveLogPrintingModel.TextFieldsDictionary.Add("oc_gases", string.Join("-", DiveLogDisplayFieldFormatter.GetOcGasses(diveLog.DiveLogHeader)));
            diveLogPrintingModel.TextFieldsDictionary.Add("cc_gases", string.Join("-", DiveLogDisplayFieldFormatter.GetCcGasses(diveLog.DiveLogHeader)));

            var gasesNotes = "";
            if (!string.IsNullOrEmpty(diveLog.DiveLogDetails.GasNotes.Value)) {
                gasesNotes = "Gases Notes:\n" + diveLog.DiveLogDetails.GasNotes.Value + "\n\n";
            }

            diveLogPrintingModel.TextFieldsDictionary.Add("thermal_comfort", diveLog.DiveLogDetails.ThermalComfort.Value);
            diveLogPrintingModel.TextFieldsDictionary.Add("workload", diveLog.DiveLogDetails.Workload.Value);
            diveLogPrintingModel.TextFieldsDictionary.Add("problems", diveLog.DiveLogDetails.Problems.Value);
            diveLogPrintingModel.TextFieldsDictionary.Add("equipment_malfunction", diveLog.DiveLogDetails.Malfunctions.Value);
            diveLogPrintingModel.TextFieldsDictionary.Add("any_symptoms", diveLog.DiveLogDetails.Symptoms.Value);
            diveLogPrintingModel.TextFieldsDictionary.Add("exposure_to_altitude", diveLog.DiveLogDetails.ExposureToAltitude.Value);
            AddImageField(diveLogPrintingModel, "thermal_comfort", diveLog.DiveLogDetails.ThermalComfort.Value);
            AddImageField(diveLogPrintingModel, "workload", diveLog.DiveLogDetails.Workload.Value);
            AddImageField(diveLogPrintingModel, "problems", diveLog.DiveLogDetails.Problems.Value);
            AddImageField(diveLogPrintingModel, "equipment_malfunction", diveLog.DiveLogDetails.Malfunctions.Value);
            AddImageField(diveLogPrintingModel, "any_symptoms", diveLog.DiveLogDetails.Symptoms.Value);
            AddImageField(diveLogPrintingModel, "exposure_to_altitude", diveLog.DiveLogDetails.ExposureToAltitude.Value);

            var issuesNotes = "";
            if (!string.IsNullOrEmpty(diveLog.DiveLogDetails.IssueNotes.Value)) {
                issuesNotes = "Problems Notes:\n" + diveLog.DiveLogDetails.IssueNotes.Value + "\n\n";
            }

            diveLogPrintingModel.TextFieldsDictionary.Add("model", DiveCANDeviceVOExtensions.ModelName(diveLog.DiveComputer));
            // Serial number is printed as uppercase hexadecimal, e.g. 255 becomes "FF".
            diveLogPrintingModel.TextFieldsDictionary.Add("serial_number", diveLog.GetSerialNumber().ToString("X"));
            diveLogPrintingModel.TextFieldsDictionary.Add("firmware_version", diveLog.DiveLogHeader.FirmwareVersion.ToString());
            // log_version is filled from the log's own version, not from FirmwareVersion.
            diveLogPrintingModel.TextFieldsDictionary.Add("log_version", diveLog.GetLogVersion().ToString());
            diveLogPrintingModel.TextFieldsDictionary.Add("battery_type", diveLog.DiveLogHeader.GetBatteryType());
            // Start values come from the header and end values from the footer, for battery
            // voltage and CNS alike.
            diveLogPrintingModel.TextFieldsDictionary.Add("battery_v_start", diveLog.DiveLogHeader.InternalBatteryVoltage.ToString());
            diveLogPrintingModel.TextFieldsDictionary.Add("battery_v_end", diveLog.DiveLogFooter.InternalBatteryVoltage.ToString());
            // The mode name depends on DisplayMode, OCRecSubMode and the log version together.
            diveLogPrintingModel.TextFieldsDictionary.Add("mode", DiveLogHeader.GetModeName(diveLog.DiveLogHeader.DisplayMode, diveLog.DiveLogHeader.OCRecSubMode, diveLog.GetLogVersion()));
            diveLogPrintingModel.TextFieldsDictionary.Add("sample_rate", diveLog.DiveLogHeader.SampleRateMs.ToString());
            // Shows the unit system the computer recorded in, whatever the user's display units
            // are.
            diveLogPrintingModel.TextFieldsDictionary.Add("recorded_units", diveLog.DiveLogHeader.DepthUnitsAreMetric() ? "Metric" : "Imperial");
            diveLogPrintingModel.TextFieldsDictionary.Add("salinity_settings", diveLog.DiveLogHeader.GetSalinityString());
            diveLogPrintingModel.TextFieldsDictionary.Add("deco_model", DiveLogDisplayFieldFormatter.DecoModelString(diveLog.DiveLogHeader.DecoModel));
            diveLogPrintingModel.TextFieldsDictionary.Add("conservatism", DiveLogDisplayFieldFormatter.GetConservatismString(diveLog));
            diveLogPrintingModel.TextFieldsDictionary.Add("cns_start", diveLog.DiveLogHeader.CnsPercent.ToString());
            diveLogPrintingModel.TextFieldsDictionary.Add("cns_end", diveLog.DiveLogFooter.CnsPercent.ToString());
            diveLogPrintingModel.TextFieldsDictionary.Add("daylight_savings", diveLog.DiveLogHeader.DayLightSavings ? "On" : "Off");
            diveLogPrintingModel.TextFieldsDictionary.Add("timezone_offset", diveLog.DiveLogHeader.TimeZoneOffsetInMinutes.ToString());
            // Taken from the last record, so diveLogRecords must be non-empty or the Count - 1
            // index throws.
            diveLogPrintingModel.TextFieldsDictionary.Add("end_surface_gf", diveLogRecords[diveLogRecords.Count - 1].Gf99 + "%");

            // dive_computer has only an image entry, named after the final log's product name.
            AddImageField(diveLogPrintingModel, "dive_computer", diveLog.FinalLog.FriendlyProductName());
            // Sections join in a fixed order: user notes, gear, environment, gases, then problems.
            diveLogPrintingModel.TextFieldsDictionary.Add(
                "dive_notes", notes + gearNotes + environmentNotes + gasesNotes + issuesNotes
            );

            // The graph is built from the same records that fed the pressure and gradient fields
            // above.
            diveLogPrintingModel.PrintableDiveLogPlotModel = PrintableDiveLogPlotModelFactory.BuildPrintableDiveLogPlotModel(diveLog, diveLogRecords);

            return diveLogPrintingModel;
        }

        /// <summary>
        /// Removes every "/" before storing, e.g. "Wet/Dry" becomes "WetDry"; an empty string is
        /// still added.
        /// </summary>
        static void AddImageField(DiveLogPrintingModel diveLogPrintingModel, string key, string value) {
            if (value == null) {
                return;
            }
            value = value.Replace("/", "");
            diveLogPrintingModel.ImageFieldsDictionary.Add(key + "_image", value);
        }
    }

    /// <summary>
    /// Plain settable pair of a label and a file name, with no logic of its own.
    /// </summary>
    public class PdfPageLayoutOptionModel {
        public string Label { get; set; }
        public string FileName { get; set; }

        public PdfPageLayoutOptionModel() { }
    }
}
