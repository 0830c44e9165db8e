/*
 * Asynchronous request and reply contract for talking to a dive computer over the AOBT message
 * protocol. Each query returns a Task of a DiveComputerResponse that wraps the typed reply
 * message. The execution queries read the protocol version and enumerate the available handlers.
 * The firmware queries cover targets, download information, preparing, sending and resetting a
 * data download, and a combined install step that takes firmware information and bytes.
 * Disconnects and transfer progress arrive as events, and LegacyCommunicator exposes the older
 * communicator interface.
 */
using System.Threading.Tasks;
using Assets.Scripts.DataManagers;
using Assets.Scripts.UDS;
using Assets.Scripts.DeviceCommunication.Application.AOBT.Messages.Exec;
using Assets.Scripts.DeviceCommunication.Application.AOBT.Messages.Firmware;

namespace Assets.Scripts.DeviceCommunication.Application.AOBT
{
    public interface IAOBTCommunicator
    {
        event System.EventHandler<DisconnectResult> OnDisconnected;

        event System.EventHandler<TransferProgressEventArgs> OnProgress;

        IDiveComputerCommunicator LegacyCommunicator { get; }

        // Execution
        Task<DiveComputerResponse<MessageProtocolVersionResponse>> QueryHandlerProtocolVersionAsync();
        Task<DiveComputerResponse<HandlerEnumerationMessage>> QueryAvailableHandlersAsync();
        Task<DiveComputerResponse<MessageProtocolVersionResponse>> DebugMalformedExecMessageAsync();

        // Firmware update
        Task<DiveComputerResponse<FirmwareTargetsMessage>> QueryFirmwareTargetsAsync();
        Task<DiveComputerResponse<FirmwareDownloadInformation>> QueryFirmwareDownloadInformationAsync();
        Task<DiveComputerResponse<PrepForDataDownloadReply>> PrepForDataDownloadAsync();
        Task<DiveComputerResponse<BlockDownloadAcknowledge>> SendDataBlockAsync();
        Task<DiveComputerResponse<DataDownloadResetAcknowledge>> ResetDataDownload();
        Task<DiveComputerResponse<FirmwareDownloadInformation>> InstallFirmwareIfNeeded(FirmwareInformation newestApplicableFirmware, byte[] firmwareBytes);
    }
}
