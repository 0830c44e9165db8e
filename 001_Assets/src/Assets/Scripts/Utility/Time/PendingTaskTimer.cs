using System;
using System.Threading;

namespace Assets.Scripts.Utility.Time
{
    /// <summary>
    /// A one-shot timer for a task that waits: Start (again) sets it going, Stop cancels it. When
    /// it runs out the callback gets Elapsed, or Failed with the exception the elapsed work threw.
    /// It fires on a worker thread. A negative delay means never.
    /// </summary>
    public class PendingTaskTimer
    {
        public enum TimerResult
        {
            Elapsed,
            Failed
        }

        private readonly object _lock = new object();
        private readonly Action<TimerResult, Exception> _callback;
        private Timer _timer;

        public int DelayMs { get; protected set; }

        public bool IsRunning
        {
            get { lock (_lock) return _timer != null; }
        }

        public PendingTaskTimer(int delayMs, Action<TimerResult, Exception> callback)
        {
            DelayMs = delayMs;
            _callback = callback;
        }

        public void Start()
        {
            Start(DelayMs);
        }

        public void Start(int delayMs)
        {
            lock (_lock)
            {
                _timer?.Dispose();
                _timer = null;
                if (delayMs < 0)
                {
                    return;
                }
                Timer timer = null;
                timer = new Timer(state => Elapsed(timer), null, Timeout.Infinite, Timeout.Infinite);
                _timer = timer;
                timer.Change(delayMs, Timeout.Infinite);
            }
        }

        public void Stop()
        {
            lock (_lock)
            {
                _timer?.Dispose();
                _timer = null;
            }
        }

        private void Elapsed(Timer timer)
        {
            lock (_lock)
            {
                if (!ReferenceEquals(timer, _timer))
                {
                    return;
                }
                _timer.Dispose();
                _timer = null;
            }
            try
            {
                _callback(TimerResult.Elapsed, null);
            }
            catch (Exception exception)
            {
                _callback(TimerResult.Failed, exception);
            }
        }
    }
}
