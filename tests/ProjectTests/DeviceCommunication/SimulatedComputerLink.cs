/*
 * Feeds each sent byte array straight into a SimulatedDiveComputer and cuts its reply into SLIP
 * frames, queuing them for readFrameAsync. Sends and reads may run on different threads, so the
 * queue is locked and pulsed whenever a frame arrives. Sent and LastSent let a test tell when
 * traffic has stopped.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Assets.Scripts.DeviceCommunication.DataLink;
using DiveComputerSimulator;

namespace ProjectTests.DeviceCommunication
{
    /// <summary>
    /// A data link straight to a SimulatedDiveComputer in this process (no project class links
    /// there in-process): sent bytes go to the computer, its replies wait as frames, one SLIP frame
    /// each, ending in its END byte.
    /// </summary>
    public sealed class SimulatedComputerLink : IDiveComputerDataLink
    {
        private readonly Queue<byte[]> _frames = new Queue<byte[]>();

        public SimulatedDiveComputer Computer { get; } = new SimulatedDiveComputer();

        /// <summary>
        /// Empty accessors: handlers are dropped and the event is never raised.
        /// </summary>
        public event EventHandler<string> OnDeviceDisconnected { add { } remove { } }
        public event EventHandler OnFrameReady;

        public int ConnectionType => 2;

        /// <summary>How many sends reached the computer.</summary>
        public int Sent { get; private set; }

        public DateTime LastSent { get; private set; }

        public Task<DataLinkSendResult> SendAsync(byte[] bytes)
        {
            Sent++;
            LastSent = DateTime.Now;
            var frame = new List<byte>();
            foreach (var b in Computer.Receive(bytes))
            {
                frame.Add(b);
                // 0xC0 is the SLIP END byte; the queued frame includes it, and OnFrameReady is
                // raised after the lock is released.
                if (b == 0xC0)
                {
                    lock (_frames) { _frames.Enqueue(frame.ToArray()); Monitor.PulseAll(_frames); }
                    frame.Clear();
                    OnFrameReady?.Invoke(this, EventArgs.Empty);
                }
            }
            // The reply is already processed before returning, so the task is complete when handed
            // back.
            return Task.FromResult(new DataLinkSendResult { Success = true });
        }

        public Task<DataLinkReadResult<byte[]>> readFrameAsync(int timeoutMs)
        {
            lock (_frames)
            {
                // One wait, ended by a pulse or the timeout; an empty queue after it reports
                // CANNOT_READ_TIMEOUT_EXCEEDED.
                if (_frames.Count == 0) Monitor.Wait(_frames, timeoutMs);
                if (_frames.Count == 0) return Task.FromResult(new DataLinkReadResult<byte[]> { Success = false, ErrorCode = ErrorConstants.CANNOT_READ_TIMEOUT_EXCEEDED, ErrorMessage = "timeout" });
                return Task.FromResult(new DataLinkReadResult<byte[]> { Success = true, Data = _frames.Dequeue() });
            }
        }

        public Task<int> GetFramesAvailable()
        {
            lock (_frames) return Task.FromResult(_frames.Count);
        }

        /// <summary>
        /// Nothing is torn down; the same Computer keeps its state for a later connection on this
        /// link.
        /// </summary>
        public Task<DisconnectFromDiveComputerResult> Disconnect()
        {
            return Task.FromResult(new DisconnectFromDiveComputerResult { Success = true });
        }
    }
}
