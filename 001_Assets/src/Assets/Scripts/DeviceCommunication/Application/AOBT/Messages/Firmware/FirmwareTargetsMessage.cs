/*
 * Message listing the supported firmware targets, one three-byte description per target after the
 * header.
 */
using System.Collections.Generic;

namespace Assets.Scripts.DeviceCommunication.Application.AOBT.Messages.Firmware
{
    public class FirmwareTargetsMessage : IAOBTMessage
    {
        public byte HandlerId { get; set; }
        public byte MessageId { get; set; }
        public List<FirmwareTargetDescription> Targets { get; set; }
    }
}
