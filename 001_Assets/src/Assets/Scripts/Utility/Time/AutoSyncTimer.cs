using System;

namespace Assets.Scripts.Utility.Time
{
    /// <summary>
    /// Waits before an automatic sync: each start restarts the wait, and a disabled timer neither
    /// starts nor fires. Without a delay it waits as long as its last one.
    /// </summary>
    public class AutoSyncTimer
    {
        private readonly PendingTaskTimer _timer;
        private bool _enabled = true;

        public AutoSyncTimer(Action onElapsed, int delayMs)
        {
            _timer = new PendingTaskTimer(delayMs, (result, exception) =>
            {
                if (_enabled && result == PendingTaskTimer.TimerResult.Elapsed)
                {
                    onElapsed();
                }
            });
        }

        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                _enabled = value;
                if (!value)
                {
                    _timer.Stop();
                }
            }
        }

        public void StartAutoSyncTimer(float delayMs = -1f)
        {
            if (!_enabled)
            {
                return;
            }
            _timer.Start(delayMs < 0 ? _timer.DelayMs : (int)delayMs);
        }

        public void Stop()
        {
            _timer.Stop();
        }
    }

    /// <summary>
    /// Calls for a poll of the cloud's sync status one period after each start; whoever handles
    /// the poll's answer starts it again. A negative period (Never) does not poll.
    /// </summary>
    public class AutoSyncPollTimer : PendingTaskTimer
    {
        public AutoSyncPollTimer(int periodMs, Action<TimerResult, Exception> onPoll) : base(periodMs, onPoll)
        {
        }
    }
}
