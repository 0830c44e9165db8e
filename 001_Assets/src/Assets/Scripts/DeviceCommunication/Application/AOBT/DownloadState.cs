namespace Assets.Scripts.DeviceCommunication.Application.AOBT
{
    /// <summary>
    /// A firmware download's status as the device reports it (Constants.FirmwareMessages
    /// .FirmwareDownloadStatus): nothing prepared, prepared and receiving, every byte received.
    /// </summary>
    public enum DownloadState : byte
    {
        Idle = Constants.FirmwareMessages.FirmwareDownloadStatus.NOT_PREPARED,
        Prepared = Constants.FirmwareMessages.FirmwareDownloadStatus.NOT_READY,
        FirmwareDownloaded = Constants.FirmwareMessages.FirmwareDownloadStatus.READY
    }
}
