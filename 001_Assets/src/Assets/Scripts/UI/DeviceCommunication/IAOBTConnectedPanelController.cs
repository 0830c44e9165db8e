/*
 * Contract for a connected-device panel that can be closed, shows the connected device, and
 * receives firmware and log download progress.
 */
using Assets.Scripts.DeviceCommunication.Application.AOBT;

namespace Assets.Scripts.UI.DeviceCommunication
{
    public interface IAOBTConnectedPanelController
    {
        void Close();
        void DisplayConnectedLinkedDevice(ConnectedAOBTDevice connectedDevice);
        void OnFirmwareProgress(FirmwareProgress args);
        void OnLogDownloadProgress(DivesProgress args);
    }
}
