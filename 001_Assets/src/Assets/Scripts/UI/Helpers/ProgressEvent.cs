using System;

namespace Assets.Scripts.UI.Helpers
{
    /// <summary>
    /// Progress of a long task: numerator of denominator steps done, and a text that names the
    /// stage (e.g. "DataService", "Syncable:Item:") for SyncDisplayInformation to show.
    /// </summary>
    public class ProgressEvent : EventArgs
    {
        public float numerator;
        public float denominator;
        public string flavourtext;
    }
}
