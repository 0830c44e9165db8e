using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.DiveLogParser.Utility;

/// <summary>
/// One dive: the parsed header, footer, final record and samples, the user's details, and the
/// values worked out from them. Read the log version, serial and dive number through the Get
/// methods here rather than from the [Obsolete] fields of the parts.
/// </summary>
[Serializable]
public class DiveLog
{
    /// <summary>
    /// Tank pressure getters return this when the samples hold no reading.
    /// </summary>
    public const int NO_PRESSURE_READING = -1;

    public long DiveID;
    public uint DbVersion;
    public DiveLogHeader DiveLogHeader;
    public DiveLogFooter DiveLogFooter;
    public FinalLog FinalLog;
    public DiveLogDetails DiveLogDetails;
    public List<DiveLogRecord> DiveLogRecords = new List<DiveLogRecord>();

    public float MinimumTemperature;
    public float MaximumTemperature;
    public float AverageTemperature;
    public float AverageDepth;

    /// <summary>
    /// The samples; records kept only as raw bytes (events, validity maps) are left out.
    /// </summary>
    public IEnumerable<DiveLogRecord> DisplayableDiveLogRecords
    {
        get { return DiveLogRecords.Where(record => record.RawBytes == null); }
    }

    /// <summary>
    /// Sets the temperature range and average and the average depth from the given samples.
    /// Temperatures are signed bytes in the log's own unit; with no samples all stay 0.
    /// </summary>
    public void CalculateTemperatureAndDepthStats(IEnumerable<DiveLogRecord> records)
    {
        var samples = records.ToList();
        if (samples.Count == 0)
        {
            return;
        }

        var temperatures = samples.Select(record => (float)ParsingUtil.CorrectByteForNegativeTemperature(record.WaterTemperature)).ToList();
        MinimumTemperature = temperatures.Min();
        MaximumTemperature = temperatures.Max();
        AverageTemperature = temperatures.Average();
        AverageDepth = samples.Average(record => record.Depth);
    }

    /// <summary>
    /// The number the user gave in the details, else the one the header recorded.
    /// </summary>
    public string GetDiveNumber()
    {
        string edited = DiveLogDetails?.DiveNumber?.Value;
        return string.IsNullOrEmpty(edited) ? DiveLogHeader.DiveNumber.ToString() : edited;
    }

#pragma warning disable 618
    public int GetLogVersion()
    {
        return DiveLogHeader.LogVersion;
    }

    /// <summary>
    /// The final record's serial, else the one an opening record gave.
    /// </summary>
    public long GetSerialNumber()
    {
        return FinalLog != null && FinalLog.ComputerSerialNum != 0 ? FinalLog.ComputerSerialNum : DiveLogHeader.ComputerSerialNumber;
    }
#pragma warning restore 618

    public bool IsAIEnabled()
    {
        return DiveLogHeader.AI_Mode != 0;
    }

    public bool ContainsGasSwitches()
    {
        return DisplayableDiveLogRecords.Select(record => record.CurrentGasO2Percent * 1000 + record.CurrentGasHePercent).Distinct().Count() > 1;
    }

    public int GetT0StartPressurePsi(IEnumerable<DiveLogRecord> records)
    {
        return TankPressures(records, record => record.WAISensor0Battery, record => record.WAISensor0Pressure).DefaultIfEmpty(NO_PRESSURE_READING).First();
    }

    public int GetT0EndPressurePsi(IEnumerable<DiveLogRecord> records)
    {
        return TankPressures(records, record => record.WAISensor0Battery, record => record.WAISensor0Pressure).DefaultIfEmpty(NO_PRESSURE_READING).Last();
    }

    public int GetT1StartPressurePsi(IEnumerable<DiveLogRecord> records)
    {
        return TankPressures(records, record => record.WAISensor1Battery, record => record.WAISensor1Pressure).DefaultIfEmpty(NO_PRESSURE_READING).First();
    }

    public int GetT1EndPressurePsi(IEnumerable<DiveLogRecord> records)
    {
        return TankPressures(records, record => record.WAISensor1Battery, record => record.WAISensor1Pressure).DefaultIfEmpty(NO_PRESSURE_READING).Last();
    }

    /// <summary>
    /// The readings of one tank in sample order: samples whose pressure is 0 or carries a status
    /// message instead of a reading are skipped.
    /// </summary>
    private static IEnumerable<int> TankPressures(IEnumerable<DiveLogRecord> records, Func<DiveLogRecord, int> battery, Func<DiveLogRecord, int> pressure)
    {
        return records.Where(record => pressure(record) > 0 && string.IsNullOrEmpty(DiveLogUtil.ParseTankMessage_verbose(battery(record), pressure(record))))
            .Select(pressure);
    }
}
