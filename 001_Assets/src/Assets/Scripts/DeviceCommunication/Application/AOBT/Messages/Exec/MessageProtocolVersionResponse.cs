/*
 * Response with the two header bytes plus one byte of message protocol version.
 */
namespace Assets.Scripts.DeviceCommunication.Application.AOBT.Messages.Exec
{
    public class MessageProtocolVersionResponse : IAOBTMessage
    {
        public byte HandlerId { get; set; }
        public byte MessageId { get; set; }
        public byte MessageProtocolVersion { get; set; }
    }
}
