/*
 * Request to prepare a data download: package id, 16-bit firmware version and 32-bit package
 * payload size, read from nine bytes.
 */
namespace Assets.Scripts.DeviceCommunication.Application.AOBT.Messages.Firmware
{
    public class PrepForDataDownloadMessage : IAOBTMessage
    {
        public byte HandlerId { get; set; }

        public byte MessageId { get; set; }

        public byte FirmwarePackageId { get; set; }

        public ushort FirmwareVersion { get; set; }

        public uint FirmwarePackagePayloadSize { get; set; }


    }
}
