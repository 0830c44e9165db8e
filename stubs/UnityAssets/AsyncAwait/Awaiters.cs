// Part of the async-await util stand-in: ready-made instructions to await (the package's Awaiters).
using UnityEngine;

public static class Awaiters
{
    /// <summary>Awaiting it continues at the frame loop's next end of frame.</summary>
    public static WaitForEndOfFrame EndOfFrame
    {
        get { return new WaitForEndOfFrame(); }
    }

    /// <summary>Awaiting it continues at the frame loop's next update.</summary>
    public static WaitForUpdate NextFrame
    {
        get { return new WaitForUpdate(); }
    }
}
