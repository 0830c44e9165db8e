/*
 * Entry points that start device-facing flows: firmware download, diagnostics manifest upload,
 * dive log transfer, startup text update, Bluetooth setup and disconnect.
 */
using Assets.Scripts.DiveLogParser.Variable_Classes;

namespace Assets.Scripts.DataManagers
{
    public interface ICommandManager
    {
        void DownloadFirmware(string path);
        void UploadDiagnosticsManifest();
        void StartDiveLogFlow();
        void StartUpdateStartUpTextFlow(string line1, string line2);
        void InitializeBluetooth(DiveComputer dc = null);
        void DownloadAllDiveLogs(ManifestRecord[] manifestRecords);
        void Disconnect();
    }
}
