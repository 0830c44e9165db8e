/*
 * Holds one simulated dive computer's connection settings, its description and an ordered list of
 * MockDataLinkLine entries forming its data-link script; every member is settable and starts
 * unset.
 */
using Assets.Scripts.DeviceCommunication.DataLink.Mock;
using System.Collections.Generic;

namespace Assets.Scripts.DeviceCommunication.Application.Mock
{
    public class MockDiveComputer
    {
        public int ConnectionProtocol { get; set; }
        public int ConnectionType { get; set; }
        public string ConnectionId { get; set; }
        public string Description { get; set; }
        public List<MockDataLinkLine> DataLinkScript { get; set; }

    }
}
