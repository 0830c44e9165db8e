/*
 * A parameterless delegate returning bool, declared for the coroutine extensions.
 */
namespace Assets.Scripts.Extensions.Coroutine
{
    public delegate bool TriggerFunction();
}
