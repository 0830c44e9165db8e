/*
 * Transport-level contract that holds the device list, the current transfer state and a list of
 * queued commands. It accepts a single command or starts an upload of the queue. Results surface
 * as events for command completion, link status, transfer progress, device lists, and manifest,
 * dive log and firmware milestones. Unlike ITransferStateMachine, this contract exposes its
 * command queue as a settable List rather than a read-only enumeration.
 */
using System;
using Assets.Scripts.UDS;
using IxmeFen;
using System.Collections.Generic;
using Assets.Scripts.DeviceConnector.Commands;

namespace Assets.Scripts.DeviceConnector.mobile
{
    public interface IDiveComputerTransport
    {
        DiveCANDeviceVO[] GetDeviceList { get; set; }

        ConnectorTransferState TransportStateState { get; set; }

        event EventHandler<CommandCompleteEventArgs> CommandComplete;

        event EventHandler<LinkStatusInfoEventArgs> LinkStatusInfo;
        
        event EventHandler<LinkStatusErrorEventArgs> LinkStatusError; 
        
        event EventHandler<TransferProgressEventArgs> TransferProgress;

        event EventHandler<DeviceListEventArgs> DeviceListReceived;

        event EventHandler OnBuildingManifest;

        event EventHandler OnManifestDownloadComplete;

        event EventHandler<DiveLogDownloadedEventArgs> OnDiveLogDownloadComplete;

        event EventHandler OnDiveLogsDownloadComplete;

        event EventHandler OnFirmwareUploadComplete;

        List<ConnectorCommand> CommandQueueCommands { get; set; }

        void SendCommand(ConnectorCommand commandLine);
        void BeginUploadCommandQueue();
    }
}
