/*
 * A named command, with a covariant subinterface that also exposes a typed result.
 */
namespace Assets.Scripts.DeviceCommunication.Application
{
    public interface ICommand
    {
        string Name { get; set; }
    }

    public interface ICommandWithResult<out T>
        : ICommand
    {
        T Result { get; }
    }
}
