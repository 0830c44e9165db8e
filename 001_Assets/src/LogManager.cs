using UnityEngine;

/// <summary>
/// The app's trace log: messages go to the engine's Debug log at their level.
/// </summary>
public static class LogManager
{
    public enum LOGLEVEL
    {
        INFO,
        WARNING,
        ERROR
    }

    public static void Trace(string message, LOGLEVEL level = LOGLEVEL.INFO)
    {
        switch (level)
        {
            case LOGLEVEL.ERROR:
                Debug.LogError(message);
                break;
            case LOGLEVEL.WARNING:
                Debug.LogWarning(message);
                break;
            default:
                Debug.Log(message);
                break;
        }
    }
}
