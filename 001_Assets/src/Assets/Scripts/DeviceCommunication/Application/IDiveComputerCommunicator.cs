/*
 * Asynchronous contract for commands sent to a connected dive computer. It covers reading identity
 * and firmware details, downloading the manifest and logs, and sending startup text, a startup
 * image, firmware, time, speed boost and AI enable commands. Each command returns a Task of a
 * DiveComputerResponse carrying its typed payload, so callers await the call and then inspect the
 * wrapper. SupportsCommand lets a caller check a command by name, and disconnects and transfer
 * progress are raised as events.
 */
using System.Threading.Tasks;
using Assets.Scripts.UDS;

namespace Assets.Scripts.DeviceCommunication.Application
{
    public interface IDiveComputerCommunicator
    {
        bool SupportsCommand(string nameOfCommand);
        Task<DiveComputerResponse<string>> GetSerialNumberAsync();
        Task<DiveComputerResponse<string>> GetFWIDCodeAsync();
        Task<DiveComputerResponse<bool>> SendGracefulDisconnectAsync();
        Task<DiveComputerResponse<byte[]>> GetManifestAsync();
        /// <summary>
        /// The selective log reads take a start address and a byte size and return raw bytes.
        /// </summary>
        Task<DiveComputerResponse<byte[]>> GetSelectivePredatorLogAsync(uint address, uint size);
        Task<DiveComputerResponse<byte[]>> GetSelectivePNFLogAsync(uint address, uint size);
        Task<DiveComputerResponse<byte[]>> GetSelectiveDiagnosticLogAsync(uint address, uint size);
        Task<DiveComputerResponse<string>> GetModelNameAsync();
        Task<DiveComputerResponse<bool>> GetMultiLanguageFirmwareSupportedAsync();
        Task<DiveComputerResponse<int>> GetCurrentFirmwareVersionAsync();
        Task<DiveComputerResponse<int>> GetCurrentFirmwareLanguageAsync();
        Task<DiveComputerResponse<bool>> SendUpdateStartupTextAsync(string line1, string line2);
        Task<DiveComputerResponse<bool>> SendRevertStartupImageAsync();
        Task<DiveComputerResponse<bool>> SendStartupImageAsync(byte[] imageBytes);
        Task<DiveComputerResponse<bool>> SendFirmwareUpdateAsync(byte[] firmwareBytes);
        Task<DiveComputerResponse<bool>> SendSpeedBoostAsync();
        Task<DiveComputerResponse<bool>> SendSetTimeAsync(System.DateTime dateTime);
        Task<DiveComputerResponse<bool>> SendEnableAiAsync();
        Task<DiveComputerResponse<byte[]>> GetPredatorLogsAsync(bool compressed = true);
        
        event System.EventHandler<DisconnectResult> OnDisconnected;

        event System.EventHandler<TransferProgressEventArgs> OnProgress;
    }
}
