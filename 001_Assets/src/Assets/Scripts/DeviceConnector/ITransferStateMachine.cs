/*
 * Holds a queue of connector commands, which can be read back through GetQueuedCommands, and
 * offers BeginUploadCommandQueue to start sending them. It exposes a settable transfer state and
 * raises events for manifest building, for completion of manifest, dive log and firmware
 * transfers, and for device lists received.
 */
using Assets.Scripts.DeviceConnector.Commands;
using System;
using System.Collections.Generic;
using IxmeFen;

namespace Assets.Scripts.DeviceConnector
{
    public interface ITransferStateMachine
    {
        ConnectorTransferState State { get; set; }

        event EventHandler OnBuildingManifest;

        event EventHandler OnManifestDownloadComplete;

        event EventHandler OnDiveLogsDownloadComplete;

        event EventHandler<DiveLogDownloadedEventArgs> OnDiveLogDownloadComplete;

        event EventHandler<DeviceListEventArgs> OnDeviceListReceived;

        event EventHandler OnFirmwareUploadComplete;

        void QueueCommand(ConnectorCommand command);

        IEnumerable<ConnectorCommand> GetQueuedCommands();

        void BeginUploadCommandQueue();
    }
}
