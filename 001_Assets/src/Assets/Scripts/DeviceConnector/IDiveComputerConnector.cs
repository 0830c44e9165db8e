/*
 * Connector contract for scanning for dive computers, connecting to them, sending commands and
 * disconnecting. It reports results through events for command completion, link info and errors,
 * transfer progress, device discovery, the connection lifecycle and Bluetooth start-up failure.
 * ConnectTo targets a given device ID with a chosen protocol, and DeviceList exposes an array of
 * DiveCAN device objects.
 */
using IxmeFen;
using System;
using Assets.Scripts.UDS;
using Assets.Scripts.DeviceConnector.mobile;
using Assets.Scripts.DeviceConnector.Commands;

namespace Assets.Scripts.DeviceConnector
{
    public interface IDiveComputerConnector
    {
        event EventHandler<CommandCompleteEventArgs> CommandComplete;

        event EventHandler<LinkStatusInfoEventArgs> Info;

        event EventHandler<LinkStatusErrorEventArgs> Error;

        event EventHandler<TransferProgressEventArgs> TransferProgress;

        event EventHandler<DeviceDiscoveredEvent> DeviceDiscovered;

        event EventHandler DeviceConnecting;

        event EventHandler DeviceConnected;

        event EventHandler DeviceDisconnected;

        event EventHandler OnBluetoothFailedInitialization;

        DiveCANDeviceVO[] DeviceList { get; }

        void SendCommand(ConnectorCommand commandLine);
        void Disconnect();

        void ScanAndConnect();
        void ConnectTo(String deviceID, CONNECTION_PROTOCOL protocol);
        void StopScan();
    }
}
