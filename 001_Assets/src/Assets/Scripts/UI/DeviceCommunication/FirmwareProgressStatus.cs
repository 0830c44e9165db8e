/*
 * Lists firmware update stages: checking, uploading, ready to install, or no update needed.
 */
namespace Assets.Scripts.UI.DeviceCommunication
{
    public enum FirmwareProgressStatus
    {
        CHECKING,
        UPLOADING,
        READY_TO_INSTALL,
        NO_UPDATE_NEEDED
    }
}
