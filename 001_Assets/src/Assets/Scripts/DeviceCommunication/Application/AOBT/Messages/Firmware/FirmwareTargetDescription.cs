/*
 * One supported firmware target as three bytes: target id, major version and minor version.
 */
namespace Assets.Scripts.DeviceCommunication.Application.AOBT.Messages.Firmware
{
    public class FirmwareTargetDescription
    {
        public byte FirmwareTargetId { get; set; }
        public byte FirmwareVersionMajor { get; set; }
        public byte FirmwareVersionMinor { get; set; }
    }
}
