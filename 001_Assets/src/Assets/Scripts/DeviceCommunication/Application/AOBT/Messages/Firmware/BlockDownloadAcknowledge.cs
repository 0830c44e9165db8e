/*
 * Block download acknowledgement that FirmwareParser fills from a 14-byte message: package id,
 * major and minor version bytes, block and packet sizes, block offset and status.
 */
namespace Assets.Scripts.DeviceCommunication.Application.AOBT.Messages.Firmware
{
    public class BlockDownloadAcknowledge : IAOBTMessage
    {
        public byte HandlerId { get; set; }
        public byte MessageId { get; set; }
        public byte FirmwarePackageId { get; set; }
        public byte DownloadFirmwareMajorVersion { get; set; }
        public byte DownloadFirmwareMinorVersion { get; set; }
        public ushort BlockSize { get; set; }
        public ushort MaxPacketSize { get; set; }
        public uint DataBlockOffset { get; set; }
        public byte Status { get; set; }
    }
}
