namespace IxmeFen.SelviNor.@event
{
    /// <summary>
    /// Watches a connection's response stream; Btle10Connection holds one but does not use it yet.
    /// </summary>
    public class StreamWatcher
    {
    }
}
