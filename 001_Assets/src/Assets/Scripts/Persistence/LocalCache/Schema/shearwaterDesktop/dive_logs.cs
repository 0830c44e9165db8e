namespace Assets.Scripts.Persistence.LocalCache.Schema.tordefenDesktop
{
	/// <summary>
	/// Local cache schema for a Desktop only - not the same as the "Mobile" dive_logs schema!
	/// </summary>
	public class dive_logs : Schema.dive_logs
	{
		/// <summary>
		/// Desktop-only column. The base class's endTimeStamp differs only in case, and SQLite
		/// column names are case-insensitive, so both may map to the same column.
		/// </summary>
		public int endTimestamp { get; set; }
	}
}
