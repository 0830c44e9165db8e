namespace Assets.Scripts.DeviceCommunication.DataLink.Mock
{
    /// <summary>
    /// One line of a mock dive computer's scripted data link traffic.
    /// </summary>
    public class MockDataLinkLine
    {
    }
}
