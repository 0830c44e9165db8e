namespace Lucene.Net.Util
{
	/// <summary> Use by certain classes to match version compatibility
	/// across releases of Lucene.
	/// <p/>
	/// <b>WARNING</b>: When changing the version parameter
	/// that you supply to components in Lucene, do not simply
	/// change the version at search-time, but instead also adjust
	/// your indexing code to match, and re-index.
	/// </summary>
    public enum Version
    {

        // NOTE: don't add constants here, except as common case aliases.
        // Add new constants inside the LUCENE_CURRENT notation!!!!!!
        // Doing so simplifies change management a whole lot.

        /// <summary>Match settings and bugs in Lucene's 2.0 release.</summary>
        LUCENE_20,

        /// <summary>Match settings and bugs in Lucene's 2.1 release.</summary>
        LUCENE_21,

        /// <summary>Match settings and bugs in Lucene's 2.2 release.</summary>
        LUCENE_22,

        /// <summary>Match settings and bugs in Lucene's 2.3 release.</summary>
        LUCENE_23,

        /// <summary>Match settings and bugs in Lucene's 2.4 release.</summary>
        LUCENE_24,

        /// <summary>Match settings and bugs in Lucene's 2.9 release.</summary>
        LUCENE_29,

        /// <summary>Match settings and bugs in Lucene's 3.0 release.</summary>
        LUCENE_30,

        /// <summary>Match settings and bugs in Lucene's LUCENE_CURRENT release (currently 3.0).</summary>
        LUCENE_CURRENT
    }
}
