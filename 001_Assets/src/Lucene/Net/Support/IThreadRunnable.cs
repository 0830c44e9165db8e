/*
 * Single-method contract for work that runs when Run is called with no arguments.
 */
namespace Lucene.Net.Support
{
    public interface IThreadRunnable
    {
        void Run();
    }
}
