using System;
using System.IO;
using System.Threading;

namespace IxmeFen.SelviNor.@event
{
    /// <summary>
    /// Watches a connection's response stream on a background thread. Each read is raised as
    /// DataReceived as it arrives, so one message may come in several pieces; Closed follows once
    /// the stream ends or fails.
    /// </summary>
    public class StreamWatcher
    {
        public const int READ_BUFFER_LENGTH = 1024;

        public event EventHandler<DataReceivedEventArgs> DataReceived;
        public event EventHandler Closed;

        private readonly Stream _stream;

        public StreamWatcher(Stream stream)
        {
            _stream = stream;
        }

        public void Start()
        {
            Thread thread = new Thread(Watch);
            thread.IsBackground = true;
            thread.Start();
        }

        private void Watch()
        {
            byte[] buffer = new byte[READ_BUFFER_LENGTH];
            try
            {
                int read;
                while ((read = _stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    byte[] data = new byte[read];
                    Array.Copy(buffer, data, read);
                    DataReceived?.Invoke(this, new DataReceivedEventArgs(data));
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            Closed?.Invoke(this, EventArgs.Empty);
        }
    }
}
