using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Extensions;
using Assets.Scripts.Persistence.LocalCache.Schema;

namespace Assets.Scripts.Persistence.LocalCache.Extensions
{
    /// <summary>
    /// Maps between the dive log model and the SQLite tables, field for field. A dive_logs row holds
    /// the header in its Header* columns, the footer in its Footer* columns and the rest in the
    /// start*/end* and plain columns. Ratios kept as ints in the tables (set points, the footer's
    /// PPO2 limits) are stored in hundredths; error flag lists as strings of '0' and '1'.
    /// </summary>
    public static class DiveLogSchemaExtensions
    {
        /// <summary>
        /// Column-name prefixes passed to CopyPrefixed: a column HeaderX is paired with the
        /// header's member X, and FooterX with the footer's member X.
        /// </summary>
        private const string HEADER = "Header";
        private const string FOOTER = "Footer";

#pragma warning disable 618
        public static dive_logs ToDBLogs(this DiveLog log)
        {
            var header = log.DiveLogHeader;
            var footer = log.DiveLogFooter;
            // A log without FinalLog still produces a row: a fresh FinalLog supplies default
            // values for the serial, software version, model, product, features, checksum and log
            // version columns.
            var final = log.FinalLog ?? new FinalLog();
            var row = new dive_logs
            {
                diveId = log.DiveID, number = header.DiveNumber, DiveAutoInc = header.DiveAutoIncValue,
                gfMin = header.GradientFactorLow, gfMax = header.GradientFactorHigh, surfaceMins = header.SurfaceTime,
                imperialUnits = header.DepthUnitSystem, computerFirmware = (int)header.FirmwareVersion,
                startBatteryVoltage = header.InternalBatteryVoltage, startCNS = header.CnsPercent,
                startDate = ToDateText(header.Timestamp), startTimestamp = (int)header.Timestamp,
                startLowSetPoint = Hundredths(header.LowPPO2Setpoint), startHighSetPoint = Hundredths(header.HighPPO2Setpoint),
                endBatteryVoltage = footer.InternalBatteryVoltage, endCNS = footer.CnsPercent,
                endDate = ToDateText(footer.Timestamp), endTimeStamp = (int)footer.Timestamp,
                endLowSetPoint = Hundredths(footer.LowPPO2Setpoint), endHighSetPoint = Hundredths(footer.HighPPO2Setpoint),
                maxDepthFloat = footer.MaxDiveDepth, maxTime = footer.DiveTimeInSeconds,
                computerSerial = (int)final.ComputerSerialNum, computerSoftwareVersion = final.SoftwareVersion,
                computerModel = final.ComputerModel, product = final.Product, features = final.Features,
                LogChecksum = final.LogChecksum, logVersion = final.LogVersion, dbVersion = (int)log.DbVersion,
                decoModel = header.DecoModel, vpmbConservatism = header.VpmbConservatism,
                startSurfacePressure = header.SurfacePressure, endSurfacePressure = footer.SurfacePressure,
                sensorDisplay = header.SensorDisplay, startGFS = header.Gfs, startLogVersion = header.LogVersion,
                endLogVersion = footer.LogVersion, maxDescentRateMbarPerMinute = footer.MaxDescentMbarPerMinute,
                maxAscentRateMbarPerMinute = footer.MaxAscentMbarPerMinute,
                avgDescentRateMbarPerMinute = footer.AverageDescentMbarPerMinute,
                avgAscentRateMbarPerMinute = footer.AverageAscentMbarPerMinute,
                startComputerSerialNumber = header.ComputerSerialNumber,
                timeZoneOffsetInMinutes = header.TimeZoneOffsetInMinutes, daylightSavings = header.DayLightSavings,
                InternalBatteryVoltage = footer.InternalBatteryVoltage, InternalBatteryVoltage_d100 = header.InternalBatteryVoltage_d100,
                FooterTempUnitSystem = footer.TempUnitSystem, sampleRateMs = header.SampleRateMs
            };
            // Runs after the initializer, and columns listed in Handled are skipped, so the
            // explicit start/end values above stay as set.
            CopyStartOrEnd(header, row, "start");
            CopyStartOrEnd(footer, row, "end");
            CopyPrefixed(header, row, HEADER, true);
            CopyPrefixed(footer, row, FOOTER, true);
            return row;
        }

        /// <summary>
        /// Inverse of ToDBLogs: explicit assignments first, then the same reflective copies with
        /// toRow false, so each column maps back to the member it was written from. The returned
        /// log always gets a FinalLog built from the row, even if the saved log had none, and this
        /// method sets no details.
        /// </summary>
        public static DiveLog ToDiveLog(this dive_logs row)
        {
            // Set points come back from hundredths, e.g. a stored 130 gives 1.3; the int timestamp
            // and firmware columns are cast back to uint.
            var header = new DiveLogHeader
            {
                DiveNumber = row.number, DiveAutoIncValue = row.DiveAutoInc, GradientFactorLow = row.gfMin,
                GradientFactorHigh = row.gfMax, SurfaceTime = row.surfaceMins, DepthUnitSystem = row.imperialUnits,
                FirmwareVersion = (uint)row.computerFirmware, InternalBatteryVoltage = row.startBatteryVoltage,
                CnsPercent = row.startCNS, Timestamp = (uint)row.startTimestamp,
                LowPPO2Setpoint = row.startLowSetPoint / 100.0, HighPPO2Setpoint = row.startHighSetPoint / 100.0,
                DecoModel = row.decoModel, VpmbConservatism = row.vpmbConservatism,
                SurfacePressure = row.startSurfacePressure, SensorDisplay = row.sensorDisplay, Gfs = row.startGFS,
                LogVersion = row.startLogVersion, ComputerSerialNumber = row.startComputerSerialNumber,
                TimeZoneOffsetInMinutes = row.timeZoneOffsetInMinutes, DayLightSavings = row.daylightSavings,
                InternalBatteryVoltage_d100 = row.InternalBatteryVoltage_d100, SampleRateMs = row.sampleRateMs
            };
            var footer = new DiveLogFooter
            {
                InternalBatteryVoltage = row.endBatteryVoltage, CnsPercent = row.endCNS, Timestamp = (uint)row.endTimeStamp,
                LowPPO2Setpoint = row.endLowSetPoint / 100.0, HighPPO2Setpoint = row.endHighSetPoint / 100.0,
                MaxDiveDepth = row.maxDepthFloat, DiveTimeInSeconds = row.maxTime, SurfacePressure = row.endSurfacePressure,
                LogVersion = row.endLogVersion, MaxDescentMbarPerMinute = row.maxDescentRateMbarPerMinute,
                MaxAscentMbarPerMinute = row.maxAscentRateMbarPerMinute,
                AverageDescentMbarPerMinute = row.avgDescentRateMbarPerMinute,
                AverageAscentMbarPerMinute = row.avgAscentRateMbarPerMinute, TempUnitSystem = row.FooterTempUnitSystem
            };
            // Same column-to-member pairing as in ToDBLogs, now reading each column, converting it
            // to the member's type and storing it on the new header or footer.
            CopyStartOrEnd(header, row, "start", false);
            CopyStartOrEnd(footer, row, "end", false);
            CopyPrefixed(header, row, HEADER, false);
            CopyPrefixed(footer, row, FOOTER, false);
            return new DiveLog
            {
                DiveID = row.diveId, DbVersion = (uint)row.dbVersion, DiveLogHeader = header, DiveLogFooter = footer,
                FinalLog = new FinalLog
                {
                    ComputerSerialNum = (uint)row.computerSerial, SoftwareVersion = row.computerSoftwareVersion,
                    ComputerModel = row.computerModel, Product = row.product, Features = row.features,
                    LogChecksum = row.LogChecksum, LogVersion = row.logVersion
                }
            };
        }
#pragma warning restore 618

        /// <summary>
        /// The legacy desktop row keeps the dive's end in its own endTimestamp column.
        /// </summary>
        public static DiveLog ToTordefenDiveLog(this Schema.tordefenDesktop.dive_logs row)
        {
            var diveLog = row.ToDiveLog();
            // Replaces the footer timestamp that ToDiveLog took from endTimeStamp with the legacy
            // row's endTimestamp column.
            diveLog.DiveLogFooter.Timestamp = (uint)row.endTimestamp;
            return diveLog;
        }

        /// <summary>
        /// The Select is deferred: rows are built from log.DiveLogRecords each time the result is
        /// enumerated, each carrying the log's DiveID as diveLogId. GasSwitchNeeded is stored as 1
        /// or 0, and the sensor millivolt values are cast to int.
        /// </summary>
        public static IEnumerable<dive_log_records> ToDBRecords(this DiveLog log)
        {
            return log.DiveLogRecords.Select(record => new dive_log_records
            {
                diveLogId = log.DiveID, currentTime = record.Time, currentDepth = record.Depth,
                firstStopDepth = record.NextStopDepth, ttsMins = record.TimeToSurface, averagePPO2 = record.AveragePPO2,
                fractionO2 = record.FractionO2, fractionHe = record.FractionHe, firstStopTime = record.NextStopTime,
                currentNdl = record.CurrentNoDecoLimit, currentCircuitSetting = record.CircuitMode,
                waterTemp = record.WaterTemperature, gasSwitchNeeded = record.GasSwitchNeeded ? 1 : 0,
                externalPPO2 = record.ExternalPPO2, setPointType = record.SetPointType,
                circuitSwitchType = record.CircuitSwitchType, sensor1Millivolts = (int)record.Sensor1Millivolts,
                sensor2Millivolts = (int)record.Sensor2Millivolts, sensor3Millivolts = (int)record.Sensor3Millivolts,
                batteryVoltage = record.BatteryVoltage, backlightCurrent = record.BacklightCurrent,
                currentPPO2SetPoint = record.CurrentPPO2SetPoint, lightLevelReading = record.LightLevelReading,
                CNSPercent = record.CentralNervousSystemPercentage, decoCeiling = record.DecoCeiling, gf99 = record.Gf99,
                atPlusFive = record.AtPlusFive, aiSensor0_BatteryLevel = record.WAISensor0Battery,
                aiSensor0_PressurePSI = record.WAISensor0Pressure, aiSensor1_BatteryLevel = record.WAISensor1Battery,
                aiSensor1_PressurePSI = record.WAISensor1Pressure, gasTime = record.WAISensorGasTimeRemaining,
                RespiratoryMinuteVolume = record.SAC, ascentRate = record.AscentRate,
                BatteryPercentRemaining = record.BatteryPercentRemaining, HpDilPressure = record.HpDilPressure,
                HpO2Pressure = record.HpO2Pressure, RawBytes = record.RawBytes
            });
        }

        public static DiveLogRecord ToDiveLogRecord(this dive_log_records row)
        {
            // Field-for-field inverse of ToDBRecords except for two changes: gas fractions become
            // whole percentages by rounding, e.g. fractionO2 0.21 gives CurrentGasO2Percent 21,
            // and any non-zero gasSwitchNeeded counts as true.
            return new DiveLogRecord
            {
                Time = row.currentTime, Depth = row.currentDepth, NextStopDepth = row.firstStopDepth,
                TimeToSurface = row.ttsMins, AveragePPO2 = row.averagePPO2,
                CurrentGasO2Percent = (int)Math.Round(row.fractionO2 * 100), CurrentGasHePercent = (int)Math.Round(row.fractionHe * 100),
                NextStopTime = row.firstStopTime, CurrentNoDecoLimit = row.currentNdl, CircuitMode = row.currentCircuitSetting,
                WaterTemperature = row.waterTemp, GasSwitchNeeded = row.gasSwitchNeeded != 0, ExternalPPO2 = row.externalPPO2,
                SetPointType = row.setPointType, CircuitSwitchType = row.circuitSwitchType,
                Sensor1Millivolts = row.sensor1Millivolts, Sensor2Millivolts = row.sensor2Millivolts,
                Sensor3Millivolts = row.sensor3Millivolts, BatteryVoltage = row.batteryVoltage,
                BacklightCurrent = row.backlightCurrent, CurrentPPO2SetPoint = row.currentPPO2SetPoint,
                LightLevelReading = row.lightLevelReading, CentralNervousSystemPercentage = row.CNSPercent,
                DecoCeiling = row.decoCeiling, Gf99 = row.gf99, AtPlusFive = row.atPlusFive,
                WAISensor0Battery = row.aiSensor0_BatteryLevel, WAISensor0Pressure = row.aiSensor0_PressurePSI,
                WAISensor1Battery = row.aiSensor1_BatteryLevel, WAISensor1Pressure = row.aiSensor1_PressurePSI,
                WAISensorGasTimeRemaining = row.gasTime, SAC = row.RespiratoryMinuteVolume, AscentRate = row.ascentRate,
                BatteryPercentRemaining = row.BatteryPercentRemaining, HpDilPressure = row.HpDilPressure,
                HpO2Pressure = row.HpO2Pressure, RawBytes = row.RawBytes
            };
        }

        /// <summary>
        /// The legacy desktop app kept decoded samples only, so no record comes back raw.
        /// </summary>
        public static DiveLogRecord ToDiveLogRecordFromTordefenDesktop(this dive_log_records row)
        {
            var record = row.ToDiveLogRecord();
            // Drops whatever the RawBytes column held, so a legacy sample never carries raw data.
            record.RawBytes = null;
            return record;
        }

        public static dive_details ToDBDetails(this DiveLog log)
        {
            // Delegates to the overload below with the log's DiveLogDetails.
            return log.DiveLogDetails.ToDBDetails();
        }

        public static dive_details ToDBDetails(this DiveLogDetails details)
        {
            var row = new dive_details
            {
                DiveId = details.DiveID, FileName = details.FileName, LastModified = details.Timestamp,
                DiveDate = details.DiveDate, SerialNumber = details.SerialNumber, DiveLengthTime = details.DiveLengthTime
            };
            // Each public XMLNode field of DiveLogDetails is stored as its string Value in the
            // dive_details property of the same name. Every such field must be non-null and have a
            // same-named property, or the call throws.
            foreach (var (node, column) in NodeColumns())
            {
                column.SetValue(row, ((XMLNode)node.GetValue(details)).Value);
            }

            return row;
        }

        /// <summary>
        /// No stored row (null) gives null, so callers fall back to fresh details.
        /// </summary>
        public static DiveLogDetails ToDiveLogDetails(this dive_details row, dive_logs log, long diveId)
        {
            if (row == null)
            {
                return null;
            }

            // The id comes from the diveId argument, not from the row's DiveId column; the plain
            // columns are copied first and the XMLNode fields after.
            var details = new DiveLogDetails(diveId)
            {
                FileName = row.FileName, Timestamp = row.LastModified, DiveDate = row.DiveDate,
                SerialNumber = row.SerialNumber, DiveLengthTime = row.DiveLengthTime
            };
            // Reverse of the loop in ToDBDetails: each column's string becomes the Value of the
            // same-named XMLNode field, which must already exist on the freshly constructed
            // details.
            foreach (var (node, column) in NodeColumns())
            {
                ((XMLNode)node.GetValue(details)).Value = (string)column.GetValue(row);
            }

            return details;
        }

        /// <summary>
        /// The legacy desktop app's notes: free text as it was, coded choices (0 = unset) as their
        /// number; custom fields have no place in the details.
        /// </summary>
        public static DiveLogDetails ToDiveLogDetails(this dive_info info, long diveId)
        {
            // The legacy timestamp is read as unsigned Unix seconds and converted with
            // FromUnixTime; the four free-text fields below are copied as they are, even when
            // empty.
            var details = new DiveLogDetails(diveId) { Timestamp = ((uint)info.timestamp).FromUnixTime() };
            details.Location.Value = info.location;
            details.Site.Value = info.site;
            details.Buddy.Value = info.buddy;
            details.Notes.Value = info.notes;
            // Pairs each coded node with its legacy value so that one loop can handle them all.
            var codes = new[]
            {
                (details.Environment, info.environment), (details.Platform, info.platform), (details.Dress, info.dress),
                (details.Apparatus, info.apparatus), (details.ThermalComfort, info.thermalComfort),
                (details.Workload, info.workload), (details.Problems, info.problems),
                (details.Malfunctions, info.equipmentMalfunctions), (details.Symptoms, info.anySymptoms),
                (details.ExposureToAltitude, info.exposureToAltitude)
            };
            // A zero code leaves its node as the constructor made it; any other code is written as
            // invariant text, e.g. environment 3 becomes "3".
            foreach (var (node, code) in codes.Where(pair => pair.Item2 != 0))
            {
                node.Value = code.ToString(CultureInfo.InvariantCulture);
            }

            return details;
        }

        /// <summary>
        /// Fills what the details lack from the log row: the dive's start (UTC), the serial in hex,
        /// the dive length in seconds and the dive number. Null details stay null.
        /// </summary>
        public static DiveLogDetails InjectWithDiveLogInfo(this DiveLogDetails details, dive_logs log)
        {
            if (details == null)
            {
                return null;
            }

            // DateTime.MinValue marks an unset date; the log's startTimestamp is then read as
            // unsigned Unix seconds.
            if (details.DiveDate == DateTime.MinValue)
            {
                details.DiveDate = ((uint)log.startTimestamp).FromUnixTime();
            }

            if (string.IsNullOrEmpty(details.SerialNumber))
            {
                // X8 gives eight upper-case hex digits padded with zeros, e.g. serial 6699 becomes
                // 00001A2B.
                details.SerialNumber = log.computerSerial.ToString("X8");
            }

            if (string.IsNullOrEmpty(details.DiveLengthTime))
            {
                // The dive length is the stored dive time in seconds as invariant text, e.g.
                // maxTime 3600 gives "3600".
                details.DiveLengthTime = log.maxTime.ToString(CultureInfo.InvariantCulture);
            }

            // Each field is filled only when it is empty, so values already in the details always
            // win over the log row.
            if (string.IsNullOrEmpty(details.DiveNumber.Value))
            {
                details.DiveNumber.Value = log.number.ToString(CultureInfo.InvariantCulture);
            }

            return details;
        }

        /// <summary>
        /// Pairs every public field of DiveLogDetails whose type is XMLNode with the dive_details
        /// property of the same name; the property is null when no such column exists. Both detail
        /// converters depend on this one pairing, so a new XMLNode field needs a matching column.
        /// </summary>
        private static IEnumerable<(FieldInfo, PropertyInfo)> NodeColumns()
        {
            return typeof(DiveLogDetails).GetFields().Where(field => field.FieldType == typeof(XMLNode))
                .Select(field => (field, typeof(dive_details).GetProperty(field.Name)));
        }

        /// <summary>
        /// Formats the Unix time with the round-trip "o" pattern (ISO 8601 with fractional seconds)
        /// for the startDate and endDate text columns.
        /// </summary>
        private static string ToDateText(uint unixTime)
        {
            return unixTime.FromUnixTime().ToString("o", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Scales a ratio to hundredths and rounds before the cast: 0.29 * 100 is
        /// 28.999999999999996 in double, so rounding gives 29 where a plain cast would give 28.
        /// </summary>
        private static int Hundredths(double value)
        {
            return (int)Math.Round(value * 100);
        }

        /// <summary>
        /// The start*/end* columns named after a member of the header/footer in lower or upper
        /// case (startsensor1Calibrated, endBatteryType ...) whose column is not set above.
        /// </summary>
        private static void CopyStartOrEnd(object part, dive_logs row, string prefix, bool toRow = true)
        {
            // Looks at every dive_logs property whose name starts with the prefix,
            // case-sensitively; e.g. prefix "start" and column startsensor1Calibrated give the
            // rest "sensor1Calibrated", then the member name Sensor1Calibrated.
            foreach (var column in typeof(dive_logs).GetProperties().Where(column => column.Name.StartsWith(prefix)))
            {
                // A column whose name contains O2Temp is looked up with Co2Temp in its place.
                var name = column.Name.Substring(prefix.Length).Replace("O2Temp", "Co2Temp");
                var member = Member(part, char.ToUpperInvariant(name[0]) + name.Substring(1));
                // Columns with no matching public member on the part are left untouched, as are
                // the columns listed in Handled.
                if (member != null && !Handled.Contains(column.Name))
                {
                    Copy(part, member, row, column, toRow);
                }
            }
        }

        /// <summary>
        /// Header*/Footer* columns to and from the part's member of the same name (Lang is Language).
        /// </summary>
        private static void CopyPrefixed(object part, dive_logs row, string prefix, bool toRow)
        {
            // Same walk as CopyStartOrEnd, but the rest of the name is used as it stands, with no
            // case change and no Handled check.
            foreach (var column in typeof(dive_logs).GetProperties().Where(column => column.Name.StartsWith(prefix)))
            {
                var name = column.Name.Substring(prefix.Length);
                // Lang is the only renamed column; every other rest of a name must equal the
                // member name exactly.
                var member = Member(part, name == "Lang" ? "Language" : name);
                if (member != null)
                {
                    Copy(part, member, row, column, toRow);
                }
            }
        }

        /// <summary>
        /// Columns CopyStartOrEnd never copies in either direction; most are assigned by hand in
        /// ToDBLogs and ToDiveLog. The set compares case-sensitively, so entries such as
        /// endTimeStamp must match the column spelling exactly.
        /// </summary>
        private static readonly HashSet<string> Handled = new HashSet<string>
        {
            "startBatteryVoltage", "startCNS", "startDate", "startTimestamp", "startLowSetPoint", "startHighSetPoint",
            "startSurfacePressure", "startGFS", "startLogVersion", "startComputerSerialNumber", "startO2SensorStatus",
            "endBatteryVoltage", "endCNS", "endDate", "endTimeStamp", "endLowSetPoint", "endHighSetPoint",
            "endSurfacePressure", "endLogVersion", "endO2SensorStatus"
        };

        private static MemberInfo Member(object part, string name)
        {
            // A public field is preferred over a public property of the same name; the result is
            // null when neither exists.
            return (MemberInfo)part.GetType().GetField(name) ?? part.GetType().GetProperty(name);
        }

        private static void Copy(object part, MemberInfo member, dive_logs row, PropertyInfo column, bool toRow)
        {
            var field = member as FieldInfo;
            var property = member as PropertyInfo;
            // The member type comes from whichever of field or property matched; callers only pass
            // members found by Member.
            var memberType = field?.FieldType ?? property.PropertyType;
            if (toRow)
            {
                // Writing the row: the member's value is converted to the column's type.
                var value = field != null ? field.GetValue(part) : property.GetValue(part);
                column.SetValue(row, Convert(value, column.PropertyType));
                return;
            }

            // Reading the row: the column's value is converted to the member's type and stored on
            // the part.
            var stored = Convert(column.GetValue(row), memberType);
            if (field != null) field.SetValue(part, stored);
            else property.SetValue(part, stored);
        }

        private static object Convert(object value, Type type)
        {
            // The checks run in order and the first match wins. A flag list becomes a string of
            // '0' and '1', e.g. [true, false, true] gives "101".
            if (value is List<bool> flags)
            {
                return new string(flags.Select(flag => flag ? '1' : '0').ToArray());
            }

            // On the way back from text, each '1' is true and any other character is false; a null
            // column gives an empty list.
            if (type == typeof(List<bool>))
            {
                return ((string)value ?? string.Empty).Select(flag => flag == '1').ToList();
            }

            // A double going to an int column is stored in hundredths, e.g. 0.7 gives 70. This
            // applies to every double member paired with an int column, not only to set points.
            if (value is double ratio && type == typeof(int))
            {
                return Hundredths(ratio);
            }

            // Likewise, any int going to a double is divided by 100, e.g. 70 gives 0.7, so this
            // branch and the one above undo each other.
            if (value is int hundredths && type == typeof(double))
            {
                return hundredths / 100.0;
            }

            // A bool comes from any value that converts to a non-zero int; null converts to 0, so
            // it gives false before the null check below is reached.
            if (type == typeof(bool))
            {
                return System.Convert.ToInt32(value) != 0;
            }

            // Null going into a value type gives that type's default, e.g. 0 for int; going into a
            // reference type it stays null.
            if (value == null)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }

            // Every other case uses ChangeType with the invariant culture, e.g. long to int; a
            // value outside the target range throws OverflowException.
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
