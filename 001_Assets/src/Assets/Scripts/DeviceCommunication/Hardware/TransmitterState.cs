namespace Assets.Scripts.DeviceCommunication.Hardware
{
    /// <summary>
    /// A snapshot of one radio transmitter, named by its type.
    /// </summary>
    public class TransmitterState
    {
        public int TransmitterType { get; set; }
    }
}
