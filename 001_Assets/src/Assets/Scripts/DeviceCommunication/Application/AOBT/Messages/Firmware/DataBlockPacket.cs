/*
 * Data block message whose payload holds every byte after the two header bytes.
 */
using System.Collections.Generic;

namespace Assets.Scripts.DeviceCommunication.Application.AOBT.Messages.Firmware
{
    public class DataBlockPacket : IAOBTMessage
    {
        public byte HandlerId { get; set; }
        public byte MessageId { get; set; }
        public List<byte> Payload { get; set; }
    }
}
