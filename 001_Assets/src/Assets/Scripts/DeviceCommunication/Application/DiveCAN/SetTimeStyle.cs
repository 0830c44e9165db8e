/*
 * Ways a dive computer may accept a set-time command, where zero means the command is unsupported.
 */
namespace Assets.Scripts.DeviceCommunication.Application.DiveCAN
{
    public enum SetTimeStyle
    {
        NOT_SUPPORTED = 0,
        NO_TIMEZONE = 1,
        TERIC_V6 = 2,
        TERIC_V7 = 3
    }
}
