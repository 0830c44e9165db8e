using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.DiveLogParser.Utility;
using Assets.Scripts.Extensions;
using Assets.Scripts.Persistence;
using Assets.Scripts.Persistence.LocalCache.Schema;

/// <summary>
/// One dive: the parsed header, footer, final record and samples, the user's details, and the
/// values worked out from them. Read the log version, serial and dive number through the Get
/// methods here rather than from the [Obsolete] fields of the parts.
/// </summary>
[Serializable]
public class DiveLog : IDateTimeProvider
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
    public IEnumerable<DiveLogRecord> DiveLogRecords = new List<DiveLogRecord>();
    public string FileName;

    private float _minimumTemperature;
    private float _maximumTemperature;
    private float _averageTemperature;
    private float _averageDepth;
    private bool _statsCalculated;

    /// <summary>
    /// The temperature and depth stats: worked out from the dive's samples when first read, unless
    /// CalculateTemperatureAndDepthStats set them before.
    /// </summary>
    public float MinimumTemperature => Stat(ref _minimumTemperature);
    public float MaximumTemperature => Stat(ref _maximumTemperature);
    public float AverageTemperature => Stat(ref _averageTemperature);
    public float AverageDepth => Stat(ref _averageDepth);

    /// <summary>
    /// The computer that logged the dive: the paired one with the dive's serial number, else one
    /// known only by that serial number.
    /// </summary>
    public DiveComputer DiveComputer
    {
        get
        {
            var serialNumber = DiveLogDetails?.SerialNumber;
            return PairedDiveComputers.instance.List().FirstOrDefault(x => x.SerialNumber == serialNumber)
                   ?? new DiveComputer { SerialNumber = serialNumber };
        }
    }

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
        _minimumTemperature = temperatures.Min();
        _maximumTemperature = temperatures.Max();
        _averageTemperature = temperatures.Average();
        _averageDepth = samples.Average(record => record.Depth);
        _statsCalculated = true;
    }

    /// <summary>
    /// One stat, its dive's stats worked out from the samples first when nothing set them yet.
    /// </summary>
    private float Stat(ref float value)
    {
        if (!_statsCalculated)
        {
            CalculateTemperatureAndDepthStats(DisplayableDiveLogRecords);
        }

        return value;
    }

    /// <summary>
    /// The number the user gave in the details, else the one the header recorded.
    /// </summary>
    public string GetDiveNumber()
    {
        string edited = DiveLogDetails?.DiveNumber?.Value;
        return string.IsNullOrEmpty(edited) ? DiveLogHeader.DiveNumber.ToString() : edited;
    }

    /// <summary>
    /// The name the dive's exports are saved under, as dive log files are named:
    /// SERIAL_DIVENUMBER_yyyyMMddHHmmss (serial in hex, the start in UTC).
    /// </summary>
    public string GetName()
    {
        return DiveLogUtil.MakeFileName((uint)GetSerialNumber(), DiveLogHeader.DiveNumber, DiveLogHeader.Timestamp.FromUnixTime());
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

    /// <summary>
    /// When the dive was last changed: its details' time, else the dive's start.
    /// </summary>
    public DateTime LastModified()
    {
        return DiveLogDetails?.Timestamp ?? DiveLogHeader.Timestamp.FromUnixTime();
    }

    /// <summary>
    /// A footer without a dive time (rows stored before it was kept) takes the details' dive
    /// length, which is in seconds.
    /// </summary>
    public DiveLog EnsureDiveTimeIsInSeconds()
    {
        if (DiveLogFooter.DiveTimeInSeconds == 0 && int.TryParse(DiveLogDetails?.DiveLengthTime, out var seconds))
        {
            DiveLogFooter.DiveTimeInSeconds = seconds;
        }

        return this;
    }

    /// <summary>
    /// How many of the given samples fall within the dive's duration at its sample rate; all of
    /// them when either is unknown.
    /// </summary>
    public int GetExpectedNumberOfDiveSamples(List<DiveLogRecord> displayableRecords)
    {
        int sampleRateMs = DiveLogHeader.SampleRateMs;
        if (sampleRateMs <= 0 || DiveLogFooter.DiveTimeInSeconds <= 0)
        {
            return displayableRecords.Count;
        }

        return (int)(((long)DiveLogFooter.DiveTimeInSeconds * 1000 + sampleRateMs - 1) / sampleRateMs);
    }

    /// <summary>
    /// A rebreather mode (CC/BO, SC/BO) shows as the one circuit the samples stayed on, e.g. OC
    /// Tec for a dive done wholly in open circuit; other modes, and dives that switched circuit,
    /// show the header's mode.
    /// </summary>
    public static int GetDisplayModeForDiveLog(DiveLog log, List<CircuitModeCacheItem> circuitModeItems)
    {
        int mode = log.DiveLogHeader.Mode;
        if (mode != DiveLogHeader.MODE_CC_BO_1 && mode != DiveLogHeader.MODE_CC_BO_2 && mode != DiveLogHeader.MODE_SC_BO)
        {
            return mode;
        }

        var modes = CircuitModeCacheItem.GetHeaderModes(circuitModeItems).Distinct().ToList();
        return modes.Count == 1 && modes[0] != DiveLogHeader.MODE_UNKNOWN ? modes[0] : mode;
    }
}
