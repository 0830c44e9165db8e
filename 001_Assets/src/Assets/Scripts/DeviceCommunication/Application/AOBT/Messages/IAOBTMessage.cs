/*
 * Each implementing AOBT message exposes a handler ID byte and a message ID byte.
 */
namespace Assets.Scripts.DeviceCommunication.Application.AOBT.Messages
{
    public interface IAOBTMessage
    {
        byte HandlerId { get; set; }

        byte MessageId { get; set; }
    }
}
