/*
 * Data download reset request carrying only the handler and message id bytes.
 */
namespace Assets.Scripts.DeviceCommunication.Application.AOBT.Messages.Firmware
{
    public class DataDownloadResetMessage : IAOBTMessage
    {
        public byte HandlerId { get; set; }
        public byte MessageId { get; set; }
    }
}
