using System;

/// <summary>
/// What the user records about a dive beside the computer's log. Each editable field is an
/// XMLNode that keeps the time of its last change; Timestamp is the time of the last change to
/// any of them.
/// </summary>
[Serializable]
public class DiveLogDetails
{
    public long DiveID;
    public DateTime DiveDate;
    public string FileName;
    public string SerialNumber;
    public DateTime Timestamp;
    public string DiveLengthTime;

    public XMLNode DiveNumber = new XMLNode();
    public XMLNode Site = new XMLNode();
    public XMLNode Location = new XMLNode();
    public XMLNode Buddy = new XMLNode();
    public XMLNode Notes = new XMLNode();
    public XMLNode Environment = new XMLNode();
    public XMLNode Visibility = new XMLNode();
    public XMLNode AirTemperature = new XMLNode();
    public XMLNode Weather = new XMLNode();
    public XMLNode Conditions = new XMLNode();
    public XMLNode Platform = new XMLNode();
    public XMLNode EnvironmentNotes = new XMLNode();
    public XMLNode Workload = new XMLNode();
    public XMLNode ThermalComfort = new XMLNode();
    public XMLNode Problems = new XMLNode();
    public XMLNode Malfunctions = new XMLNode();
    public XMLNode Symptoms = new XMLNode();
    public XMLNode ExposureToAltitude = new XMLNode();
    public XMLNode IssueNotes = new XMLNode();
    public XMLNode Dress = new XMLNode();
    public XMLNode Apparatus = new XMLNode();
    public XMLNode Weight = new XMLNode();
    public XMLNode GearNotes = new XMLNode();
    public XMLNode TankSize = new XMLNode();
    public XMLNode Tank1PressureStart = new XMLNode();
    public XMLNode Tank1PressureEnd = new XMLNode();
    public XMLNode Tank2PressureStart = new XMLNode();
    public XMLNode Tank2PressureEnd = new XMLNode();
    public XMLNode AverageSAC = new XMLNode();
    public XMLNode GasNotes = new XMLNode();

    public DiveLogDetails(long diveId)
    {
        DiveID = diveId;
    }

    public void UpdateMainTimestamp()
    {
        UpdateMainTimestamp(DateTime.UtcNow);
    }

    public void UpdateMainTimestamp(DateTime timestamp)
    {
        Timestamp = timestamp;
    }
}

/// <summary>
/// One editable detail value and the UTC time it was last changed.
/// </summary>
[Serializable]
public class XMLNode
{
    public string Value;
    public DateTime Timestamp;

    public void UpdateTimestamp()
    {
        Timestamp = DateTime.UtcNow;
    }
}
