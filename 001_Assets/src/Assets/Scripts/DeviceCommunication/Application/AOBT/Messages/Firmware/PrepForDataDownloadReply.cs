/*
 * Reply to the download preparation request: package id, 16-bit firmware version, block and
 * maximum packet sizes, a 32-bit block offset and a status byte.
 */
namespace Assets.Scripts.DeviceCommunication.Application.AOBT.Messages.Firmware
{
    public class PrepForDataDownloadReply : IAOBTMessage
    {
        public byte HandlerId { get; set; }
        public byte MessageId { get; set; }
        public byte FirmwarePackageId { get; set; }
        public ushort DownloadFirmwareVersion { get; set; }
        public ushort BlockSize { get; set; }
        public ushort MaxPacketSize { get; set; }
        public uint DataBlockOffset { get; set; }
        public byte Status { get; set; }


    }
}
