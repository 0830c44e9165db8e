namespace Assets.Scripts.Sync.SyncV4
{
    /// <summary>
    /// A default instance has a null exception, so it reads as success.
    /// </summary>
    public struct UiUpdateResult
    {
        public string exception; //will be null if no exception.
    }
}
