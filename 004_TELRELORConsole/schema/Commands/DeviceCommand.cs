namespace TELRELOR_CONSOLE_SCHEMA.Commands
{
    /// <summary>
    /// A command aimed at one device, named by its hex address.
    /// </summary>
    public class DeviceCommand : Command
    {
        public string DeviceID { get; set; }
    }
}
