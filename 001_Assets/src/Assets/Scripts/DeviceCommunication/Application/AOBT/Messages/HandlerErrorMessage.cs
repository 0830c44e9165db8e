/*
 * Handler error report: the header bytes, the id of the incoming message concerned, and an error
 * code.
 */
namespace Assets.Scripts.DeviceCommunication.Application.AOBT.Messages
{
    public class HandlerErrorMessage : IAOBTMessage
    {
        public byte HandlerId { get; set; }
        public byte MessageId { get; set; }
        public byte HandlerIncomingMessageId { get; set; }
        public byte ErrorCode { get; set; }
    }
}
