/*
 * Query for firmware download information, carrying only the two header bytes.
 */
namespace Assets.Scripts.DeviceCommunication.Application.AOBT.Messages.Firmware
{
    public class QueryFirmwareDownloadInfoMessage : IAOBTMessage
    {
        public byte HandlerId { get; set; }
        public byte MessageId { get; set; }
    }
}
