using System;

namespace Assets.Scripts.DeviceConnector.Commands
{
    /// <summary>
    /// A command queued for the dive computer connector.
    /// </summary>
    public class ConnectorCommand
    {
    }

    /// <summary>
    /// Raised when the connector has finished a command.
    /// </summary>
    public class CommandCompleteEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Raised when the connector finds a dive computer.
    /// </summary>
    public class DeviceDiscoveredEvent : EventArgs
    {
    }

    /// <summary>
    /// Raised when one dive log has been downloaded.
    /// </summary>
    public class DiveLogDownloadedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Raised when the devices on the dive computer's bus have been listed.
    /// </summary>
    public class DeviceListEventArgs : EventArgs
    {
    }
}
