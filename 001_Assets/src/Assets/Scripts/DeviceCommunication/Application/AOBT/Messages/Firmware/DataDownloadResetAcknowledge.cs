/*
 * Acknowledgement of a data download reset: the two header bytes plus a status byte.
 */
namespace Assets.Scripts.DeviceCommunication.Application.AOBT.Messages.Firmware
{
    public class DataDownloadResetAcknowledge : IAOBTMessage
    {
        public byte HandlerId { get; set; }
        public byte MessageId { get; set; }
        public byte Status { get; set; }
    }
}
