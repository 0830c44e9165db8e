// Stand-in for the AppSyncLite package (namespace Sre.AppSyncLite): a small client of a
// subscription service over a WebSocket, in the graphql-ws style the app's AutoAppSync speaks
// (connection_init / connection_ack, start / start_ack, data, stop / complete). Messages arrive on
// a worker thread.
using System;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Sre.AppSyncLite
{
    public static class Utils
    {
        /// <summary>
        /// The text of the first property with that name anywhere in the JSON, or null.
        /// </summary>
        public static string GetValueFromJson(string json, string key)
        {
            var token = JToken.Parse(json).SelectToken("$.." + key);
            return token == null ? null : (string)token;
        }
    }

    public class AppSyncSubscriber : IDisposable
    {
        /// <summary>Each data message (its whole JSON text).</summary>
        public Action<string> onData;
        /// <summary>The server's connection_ack.</summary>
        public Action<string> onConnectionAcknowledge;
        /// <summary>start_ack, error and complete messages.</summary>
        public Action<string> onMessage;
        public Action<string> onClosed;

        private ClientWebSocket _socket;
        private readonly SemaphoreSlim _sendLock = new SemaphoreSlim(1, 1);

        public WebSocketState SocketState
        {
            get { return _socket?.State ?? WebSocketState.None; }
        }

        /// <summary>
        /// Opens the socket and sends connection_init; the acknowledgement arrives through
        /// onConnectionAcknowledge.
        /// </summary>
        public async void Connect(Uri uri)
        {
            Close();
            var socket = new ClientWebSocket();
            _socket = socket;
            try
            {
                await socket.ConnectAsync(uri, CancellationToken.None).ConfigureAwait(false);
                await Send(new JObject { ["type"] = "connection_init" }).ConfigureAwait(false);
                await Receive(socket).ConfigureAwait(false);
            }
            catch (Exception exception) when (exception is WebSocketException || exception is ObjectDisposedException || exception is OperationCanceledException)
            {
                onClosed?.Invoke(exception.Message);
            }
        }

        public Task Subscribe(string id, JObject payload)
        {
            return Send(new JObject { ["type"] = "start", ["id"] = id, ["payload"] = payload });
        }

        public Task Unsubscribe(string id)
        {
            return Send(new JObject { ["type"] = "stop", ["id"] = id });
        }

        public void Close()
        {
            var socket = _socket;
            _socket = null;
            if (socket == null) return;
            if (socket.State == WebSocketState.Open)
            {
                socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None).ContinueWith(task => socket.Dispose());
            }
            else
            {
                socket.Dispose();
            }
        }

        public void Dispose()
        {
            Close();
        }

        private async Task Send(JObject message)
        {
            var socket = _socket;
            if (socket == null || socket.State != WebSocketState.Open) return;
            var bytes = Encoding.UTF8.GetBytes(message.ToString(Formatting.None));
            await _sendLock.WaitAsync().ConfigureAwait(false);
            try
            {
                await socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None).ConfigureAwait(false);
            }
            finally
            {
                _sendLock.Release();
            }
        }

        private async Task Receive(ClientWebSocket socket)
        {
            var buffer = new byte[16 * 1024];
            while (socket.State == WebSocketState.Open)
            {
                var text = new StringBuilder();
                WebSocketReceiveResult received;
                do
                {
                    received = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).ConfigureAwait(false);
                    text.Append(Encoding.UTF8.GetString(buffer, 0, received.Count));
                } while (!received.EndOfMessage);
                if (received.MessageType == WebSocketMessageType.Close)
                {
                    onClosed?.Invoke(received.CloseStatusDescription);
                    return;
                }
                var json = text.ToString();
                switch ((string)JObject.Parse(json)["type"])
                {
                    case "connection_ack":
                        onConnectionAcknowledge?.Invoke(json);
                        break;
                    case "data":
                        onData?.Invoke(json);
                        break;
                    default:
                        onMessage?.Invoke(json);
                        break;
                }
            }
        }
    }
}
