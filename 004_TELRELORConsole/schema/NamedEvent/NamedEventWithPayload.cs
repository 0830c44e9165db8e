namespace TELRELOR_CONSOLE_SCHEMA.NamedEvent
{
    /// <summary>
    /// An unrequested message from the console (devicediscovered, scanfinished, pinrequest ...).
    /// </summary>
    public class NamedEventWithPayload<T>
    {
        public string EventName { get; set; }
        public T Payload { get; set; }
    }
}
