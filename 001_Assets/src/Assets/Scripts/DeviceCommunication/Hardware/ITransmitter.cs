/*
 * Reports transmitter state on request for one transmitter type, as a list for all transmitters,
 * or through a change event.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Assets.Scripts.DeviceCommunication.Hardware
{
    public interface ITransmitter
    {
        event EventHandler<TransmitterState> TransmitterStateChanged;

        Task<TransmitterState> GetTransmitterState(int TransmitterType);

        Task<List<TransmitterState>> EnumerateTransmitters();
    }
}
