/*
 * Message made of just the handler and message id bytes.
 */
namespace Assets.Scripts.DeviceCommunication.Application.AOBT.Messages
{
    public class SimpleAOBTMessage : IAOBTMessage
    {
        public byte HandlerId { get; set; }
        public byte MessageId { get; set; }
    }
}
