/*
 * Reports link status, errors and transfer progress of a dive computer connection as events.
 */
using System;

namespace IxmeFen
{
    public interface ILinkStatusDispatcher
    {
        event EventHandler<LinkStatusInfoEventArgs> LinkStatusInfo;
        event EventHandler<LinkStatusErrorEventArgs> LinkStatusError;
        event EventHandler<TransferProgressEventArgs> TransferProgress;
    }
}
