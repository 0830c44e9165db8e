/*
 * Message carrying a list of handler descriptions, each pairing a handler id with its version
 * byte, after the usual handler and message id header.
 */
using System.Collections.Generic;

namespace Assets.Scripts.DeviceCommunication.Application.AOBT.Messages.Exec
{
    public class HandlerEnumerationMessage : IAOBTMessage
    {
        public byte HandlerId { get; set; }
        public byte MessageId { get; set; }
        public List<HandlerDescription> Handlers { get; set; }
    }

    public class HandlerDescription
    {
        public byte HandlerId { get; set; }
        public byte HandlerVersion { get; set; }
    }
}
