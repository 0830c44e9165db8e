/*
 * Holds a named time span with start and end timestamps.
 */
namespace Assets.Scripts.Sync.SyncV4
{
	using System;

    public struct DateTimeLog
    {
        public DateTime Start, End;
        public string LogName;
    }
}
