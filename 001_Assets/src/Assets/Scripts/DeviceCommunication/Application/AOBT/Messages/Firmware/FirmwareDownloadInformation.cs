/*
 * Firmware download information, parsed from 14 bytes: package id, version, block size, maximum
 * payload size, next block offset and status, with multi-byte fields big-endian.
 */
namespace Assets.Scripts.DeviceCommunication.Application.AOBT.Messages.Firmware
{
    public class FirmwareDownloadInformation : IAOBTMessage
    {
        public byte HandlerId { get; set; }
        public byte MessageId { get; set; }
        public byte FirmwarePackageId { get; set; }
        public ushort DownloadingFirmwareVersion { get; set; }
        public ushort BlockSize { get; set; }
        public ushort MaxPacketPayloadSize { get; set; }
        public uint NextBlockOffset { get; set; }
        public byte Status { get; set; }
    }
}
