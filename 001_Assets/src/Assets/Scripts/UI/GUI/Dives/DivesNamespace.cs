namespace Assets.Scripts.UI.GUI.Dives
{
    /// <summary>
    /// The dive screens' namespace: the toast and the firmware download dialogue import it, and
    /// use none of its types.
    /// </summary>
    internal static class DivesNamespace
    {
    }
}
