namespace Assets.Scripts.DeviceCommunication.Application.AOBT.Parsers.Exec
{
    /// <summary>
    /// The handler bytes a message starts with, as Constants.Handlers gives them.
    /// </summary>
    public static class HandlerIds
    {
        public const byte EXEC = Constants.Handlers.HANDLER_EXEC;
        public const byte FIRMWARE = Constants.Handlers.HANDLER_FW;
    }

    /// <summary>
    /// The message ids of the exec handler: each reply is the query's id plus one.
    /// </summary>
    public static class AOBTExecHandlerMessageIds
    {
        public const byte QueryProtocolVersion = Constants.ExecMessages.QUERY_MESSAGE_PROTOCOL_VERSION;
        public const byte QueryHandlers = Constants.ExecMessages.QUERY_HANDLERS;
    }

    /// <summary>
    /// The firmware handler's request ids; each reply is the next value.
    /// </summary>
    public static class AOBTFirmwareHanderMessageIds
    {
        public const byte QueryFirmwareTargets = Constants.FirmwareMessages.QUERY_SUPPORTED_FIRMWARE_TARGETS;
        public const byte QueryFirmwareDownloadInfo = Constants.FirmwareMessages.QUERY_FIRMWARE_DOWNLOAD_INFORMATION;
        public const byte PrepForDataDownload = Constants.FirmwareMessages.PREP_FOR_DATA_DOWNLOAD;
        public const byte DataBlockPacket = Constants.FirmwareMessages.DATA_BLOCK_PACKET;
        public const byte DataDownloadReset = Constants.FirmwareMessages.DATA_DOWNLOAD_RESET;
        public const byte ApplyFirmwareUpdate = Constants.FirmwareMessages.REQUEST_APPLY_FIRMARE_UPDATE;
    }
}
