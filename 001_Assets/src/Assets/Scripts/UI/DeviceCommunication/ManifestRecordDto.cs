using Assets.Scripts.DiveLogParser.Variable_Classes;

namespace Assets.Scripts.UI.DeviceCommunication
{
    /// <summary>
    /// A manifest record as the connected panels list it: whether the store already holds its dive,
    /// and its file name.
    /// </summary>
    public class ManifestRecordDto
    {
        public ManifestRecord ManifestRecord { get; set; }
        public bool DownloadedPreviously { get; set; }
        public string FileName { get; set; }
    }
}
