// Stand-in for the async-await utility package that lets code await the engine's yield
// instructions: the wait runs as a coroutine of the frame loop, and the code after the await
// continues on the frame loop when it ends. Awaits from other threads are handed to the loop's
// next frame.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine;

/// <summary>Waits one frame, to the next Update.</summary>
public class WaitForUpdate
{
}

public static class IEnumeratorAwaitExtensions
{
    public static YieldAwaiter GetAwaiter(this WaitForSeconds instruction)
    {
        return new YieldAwaiter(instruction);
    }

    public static YieldAwaiter GetAwaiter(this WaitForEndOfFrame instruction)
    {
        return new YieldAwaiter(instruction);
    }

    public static YieldAwaiter GetAwaiter(this WaitForUpdate instruction)
    {
        return new YieldAwaiter(instruction);
    }

    public class YieldAwaiter : INotifyCompletion
    {
        private readonly object _instruction;

        internal YieldAwaiter(object instruction)
        {
            _instruction = instruction;
        }

        public bool IsCompleted { get; private set; }

        /// <summary>So the awaiter itself can be awaited, as ProfileController does.</summary>
        public YieldAwaiter GetAwaiter()
        {
            return this;
        }

        public void GetResult()
        {
        }

        public void OnCompleted(Action continuation)
        {
            AsyncCoroutineRunner.Run(Wait(continuation));
        }

        private IEnumerator Wait(Action continuation)
        {
            yield return _instruction;
            IsCompleted = true;
            continuation();
        }
    }

    /// <summary>The object whose coroutines carry the waits, made on first use.</summary>
    private class AsyncCoroutineRunner : MonoBehaviour
    {
        private static readonly ConcurrentQueue<IEnumerator> _queued = new ConcurrentQueue<IEnumerator>();
        private static AsyncCoroutineRunner _instance;
        private static Thread _loopThread;

        internal static void Run(IEnumerator routine)
        {
            if (_instance == null)
            {
                _loopThread = Thread.CurrentThread;
                _instance = new GameObject("AsyncCoroutineRunner").AddComponent<AsyncCoroutineRunner>();
            }
            if (_loopThread == Thread.CurrentThread) _instance.StartCoroutine(routine);
            else _queued.Enqueue(routine);
        }

        private void Update()
        {
            _loopThread = Thread.CurrentThread;
            while (_queued.TryDequeue(out var routine)) StartCoroutine(routine);
        }
    }
}
