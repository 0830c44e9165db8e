/*
 * Converts between the app's DiveLog and the UDDF object model in both directions. ToUDDF builds a
 * document with a generator, one dive computer identified by its hex serial, and one repetition
 * group holding a single dive. That dive's samples come from GetSamplesFromDiveLog in metres,
 * seconds and kelvin. ToDiveLogs reads back every dive of every repetition group, restoring only
 * depth, time, temperature and up to two tank pressures per sample. It then rebuilds the header,
 * footer, final log and details. Because the serial is parsed as hex and the dive id is rebuilt
 * from serial and start time, an exported dive keeps its serial and start time on import.
 */
using Assets.Scripts.DiveLogParser.Utility;
using Assets.Scripts.Extensions;
using Assets.Scripts.Utility;
using DiveCAN;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Assets.Scripts.Graph.LayerManager.DiveProfileModel.FlatModels;
using TELRELORXmlDeserializer.UDDF;

namespace Assets.Scripts.Persistence.UDDF.Extensions
{
    public static class DiveLogExtensions
    {
        public static uddf ToUDDF(this DiveLog diveLog)
        {
            // The average depth below is worked out from the samples, as the detail views do first.
            diveLog.CalculateTemperatureAndDepthStats(diveLog.DisplayableDiveLogRecords);
            // One manufacturer object is built and shared by the generator and the dive computer
            // entry.
            manufacturerType shearwater = new manufacturerType
            {
                id = "Tidewell_Marine_Ltd",
                name = "Tidewell Marine Ltd",
                address = new addressType
                {
                    city = "Harborview",
                    country = "Exampleland",
                    postcode = "A1A 1A1",
                    province = "Example Province",
                    street = "Unit 1, 100 Example Road"
                },
                contact = new contactType
                {
                    email = new string[] { "info@tidewell.example", "support@tidewell.example", "beta@tidewell.example" },
                    fax = new string[] { "555-0101" },
                    homepage = new string[] { "tidewell.example" },
                    language = new string[] { "English" },
                    phone = new string[] { "555-0100" }
                }
            };

            // The generator time is the current UTC time with milliseconds removed. typeSpecified
            // and datetimeSpecified must be true or the serializer omits those values.
            uddf output = new uddf
            {
                generator = new generator
                {
                    version = Application.version,
                    datetime = DateTime.UtcNow.RemoveMs(),
                    name = "Tidewell Cloud Desktop",
                    type = generatorType.logbook,
                    typeSpecified = true,
                    datetimeSpecified = true,
                    manufacturer = shearwater
                },
                diver = new diver
                {
                    owner = new personType
                    {
                        equipment = new equipmentType
                        {
                            divecomputer = new equipmentPieceType[] {
                                new equipmentPieceType
                                {
                                    // Both id and serialnumber hold the hex serial, which
                                    // ToDiveLogs parses back with NumberStyles.HexNumber.
                                    id = diveLog.GetSerialNumber().ToString("X"),
                                    manufacturer = shearwater,
                                    name = diveLog.FinalLog.ProductName,
                                    model = diveLog.FinalLog.ProductName,
                                    serialnumber = diveLog.GetSerialNumber().ToString("X")
                                }
                            }
                        }
                    }
                },
                version = "3.2.1",
                profiledata = new repetitiongroupType[]
                {
                    new repetitiongroupType{
                        // The repetition group and its one dive both use the dive's id.
                        id = diveLog.DiveID.ToString(),
                        dive = new diveType[]{
                            new diveType
                            {
                                // Always five notes in a fixed order. The greatest and average
                                // depths are converted from feet when the log is not metric, and
                                // metric values pass through unchanged. The tankdata array is
                                // empty, so importing this file leaves AI_Mode unset.
                                id = diveLog.DiveID.ToString(),
                                applicationdata = new applicationdataType(),
                                informationbeforedive = new informationbeforediveType
                                {
                                    divenumber = diveLog.GetDiveNumber(),
                                    datetime = diveLog.DiveLogDetails.DiveDate
                                },
                                informationafterdive = new informationafterdiveType
                                {
                                    notes = new string[]
                                    {
                                        diveLog.DiveLogDetails.Notes.ValueOrEmpty(),
                                        diveLog.DiveLogDetails.EnvironmentNotes.ValueOrEmpty(),
                                        diveLog.DiveLogDetails.GasNotes.ValueOrEmpty(),
                                        diveLog.DiveLogDetails.GearNotes.ValueOrEmpty(),
                                        diveLog.DiveLogDetails.IssueNotes.ValueOrEmpty(),
                                    },
                                    greatestdepth = diveLog.DiveLogHeader.DepthUnitsAreMetric() ? diveLog.DiveLogFooter.MaxDiveDepth : UnitConverter.FeetToMeters(diveLog.DiveLogFooter.MaxDiveDepth),
                                    averagedepthSpecified = true,
                                    averagedepth = diveLog.DiveLogHeader.DepthUnitsAreMetric() ? diveLog.AverageDepth : UnitConverter.FeetToMeters(diveLog.AverageDepth),
                                    diveduration = diveLog.DiveLogFooter.DiveTimeInSeconds
                                },
                                tankdata = new tankdataType[0],
                                samples = GetSamplesFromDiveLog(diveLog)
                            }
                        }
                    }
                }
            };

            return output;
        }

        /// <summary>
        /// Each sample's time is (i + 1) times the sample rate, turned into seconds; a 2000 ms rate
        /// gives 2, 4, 6.
        /// </summary>
        private static waypointType[] GetSamplesFromDiveLog(DiveLog diveLog)
        {
            List<waypointType> samples = new List<waypointType>();

            List<DiveLogRecord> records = diveLog.DisplayableDiveLogRecords.ToList();
            for (int i = 0; i < records.Count; i++)
            {
                // Each record is converted to SI units before its depth and temperature are read,
                // and the temperature is then turned from Celsius into kelvin.
                DiveLogRecord diveLogRecord = records[i].ToSIUnits(diveLog);
                samples.Add(
                    new waypointType
                    {
                        depth = diveLogRecord.Depth,
                        divetime = UnitConverter.MsToSeconds((i + 1) * diveLog.DiveLogHeader.SampleRateMs),
                        temperature = UnitConverter.CelsiusToKelvin(diveLogRecord.WaterTemperature),
                        temperatureSpecified = true,
                        depthSpecified = true,
                        divetimeSpecified = true
                    }
                );
            }
            return samples.ToArray();
        }

        /// <summary>
        /// Produces one DiveLog per UDDF dive, in file order, across all repetition groups.
        /// </summary>
        public static List<DiveLog> ToDiveLogs(this uddf uddf)
        {
            List<DiveLog> output = new List<DiveLog>();

            // The serial stays 0 when anything in the block throws, such as an empty computer list
            // making First fail. A hex serial such as "1A2B" parses to 6699. Any other serial
            // falls back to the hash of the computer's name.
            int computerSerialNumber = 0;
            try
            {
                // The export writes the serial in hexadecimal.
                if (!int.TryParse(uddf.diver.owner.equipment.divecomputer.First().serialnumber, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out computerSerialNumber))
                {
                    computerSerialNumber = uddf.diver.owner.equipment.divecomputer.First().name.GetHashCode();
                }
                var divemodel = uddf.diver.owner.equipment.divecomputer.First().name;
            }
            catch (Exception e)
            {
                //Trying to get some more specific fingerprinting data, but if not included we
                // can default to the 'generic' settings we have now
            }


            foreach (var repGroup in uddf.profiledata)
            {
                foreach (var dive in repGroup.dive)
                {
                    DiveLog divelog = new DiveLog();

                    List<DiveLogRecord> records = new List<DiveLogRecord>();
                    // A sample without a temperature reuses the last one seen, and before any is
                    // seen it gets 0; temperatures of 290, none, 291 K become 16, 16, 17 °C.
                    int lastKnownTemp = 0;
                    foreach (var sample in dive.samples)
                    {
                        DiveLogRecord record = new DiveLogRecord();
                        record.Depth = sample.depth;
                        // The cast truncates dive time to whole seconds, so 12.7 becomes 12.
                        record.Time = (int)sample.divetime;
                        record.WaterTemperature = lastKnownTemp;
                        if (sample.temperatureSpecified)
                        {
                            record.WaterTemperature = (int)UnitConverter.KelvinToCelcius(sample.temperature);
                            lastKnownTemp = record.WaterTemperature;
                        }

                        // Only the first two tank pressures are kept. The length checks guard each
                        // index, a null Value counts as 0, and the cast drops any fraction.
                        if(sample.tankpressure != null && sample.tankpressure.Length > 0)
                        {
                            record.WAISensor0Pressure = (int)(sample.tankpressure.ElementAtOrDefault(0)?.Value ?? 0f);
                        }

                        if (sample.tankpressure != null && sample.tankpressure.Length > 1)
                        {
                            record.WAISensor1Pressure = (int)(sample.tankpressure.ElementAtOrDefault(1)?.Value ?? 0f);
                        }

                        records.Add(record);
                    }
                    divelog.DiveLogRecords = records;
                    divelog.DiveLogHeader = new DiveLogHeader
                    {
                        // A dive without a number gets 0.
                        DiveNumber = Int32.TryParse(dive.informationbeforedive.divenumber, out int diveNumber) ? diveNumber : 0,
                        ComputerSerialNumber = computerSerialNumber,
                    };
                    divelog.DiveLogHeader.DepthUnitSystem = 0;
                    divelog.DiveLogHeader.Timestamp = dive.informationbeforedive.datetime.ToUnixTimeStamp();
                    // The spacing of the samples gives the sample rate; a single sample stands one
                    // interval after the start, as the export writes it.
                    float sampleInterval = dive.samples.Length > 1 ? dive.samples[1].divetime - dive.samples[0].divetime : dive.samples.FirstOrDefault()?.divetime ?? 0;
                    // Seconds become milliseconds, rounded to the nearest whole; samples at 10 and
                    // 20 s give 10000, and an empty sample list gives 0.
                    divelog.DiveLogHeader.SampleRateMs = (int)Math.Round(UnitConverter.SecondsToMs(sampleInterval));
                    // The same id a parsed dive gets, so a dive exported and imported again meets
                    // its stored self.
                    divelog.DiveID = DiveLogUtil.MakeDiveId((uint)computerSerialNumber, divelog.DiveLogHeader.Timestamp);
                    // AI mode is 1 when the first tank's starting pressure is positive, and it
                    // stays untouched when the dive has no tank data.
                    if(dive.tankdata != null && dive.tankdata.Length > 0)
                    {
                        divelog.DiveLogHeader.AI_Mode = (dive.tankdata[0].tankpressurebegin > 0) ? 1 : 0;
                    }
                    
                    // The footer's timestamp is the start plus the dive duration, so a 3600 s dive
                    // ends one hour after its start. The duration is truncated to whole seconds,
                    // and the greatest depth is kept as the file gives it.
                    divelog.DiveLogFooter = new DiveLogFooter
                    {
                        Timestamp = dive.informationbeforedive.datetime.AddSeconds(dive.informationafterdive.diveduration).ToUnixTimeStamp(),
                        DiveTimeInSeconds = (int)dive.informationafterdive.diveduration,
                        MaxDiveDepth = dive.informationafterdive.greatestdepth
                    };
                    divelog.FinalLog = new FinalLog
                    {
                        ComputerSerialNum = (uint)computerSerialNumber,
                    };
                    // The details are keyed by the same DiveID set above.
                    divelog.DiveLogDetails = new DiveLogDetails(divelog.DiveID)
                    {
                        DiveDate = dive.informationbeforedive.datetime
                    };

                    output.Add(divelog);
                }
            }
            return output;
        }
    }
}
