using System;
using System.Collections.Generic;

/// <summary>
/// The older XML format's list of deleted dives.
/// </summary>
[Serializable]
public class DeleteList
{
    public List<DeleteRecord> Records = new List<DeleteRecord>();
}

/// <summary>
/// One deleted dive: its id or file name, when it was deleted, and whether that time came from a
/// reliable clock ("true"/"false").
/// </summary>
[Serializable]
public class DeleteRecord
{
    public long DiveID;
    public string FileName;
    public DateTime Timestamp;
    public string ReliableTime;
}

/// <summary>
/// The older XML format's list of dive records; nothing reads its entries any more.
/// </summary>
[Serializable]
public class RecordList
{
}
