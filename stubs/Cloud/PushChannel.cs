/*
 * Serves the push WebSocket from one static subscription list shared by all connections. Serve
 * reads whole text messages from a socket and adds or removes that socket's subscriptions,
 * dropping all of them when the socket ends. Announce sends a data message to each subscription
 * whose IdentityId matches the user. Sends to one socket go through that socket's send lock.
 */
using System;
using System.Collections.Generic;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace TordefenCloud
{
    /// <summary>
    /// The push channel: a WebSocket at /push speaking the subscription protocol the app's
    /// AutoAppSync uses. The client sends connection_init and gets connection_ack; start (id,
    /// payload.token) subscribes to its user's sync status and gets start_ack; stop ends it with
    /// complete. Each change of the user's sync status arrives as data with
    /// payload.data.onUpdateUserSyncStatus {IdentityId, DeviceId, LastModifiedDateTime}.
    /// </summary>
    public static class PushChannel
    {
        private class Subscription
        {
            public WebSocket Socket;
            public string Id;
            public string IdentityId;
            public SemaphoreSlim SendLock;
        }

        private static readonly List<Subscription> _subscriptions = new List<Subscription>();
        private static CloudStore _store;

        public static void Map(WebApplication app, CloudStore store)
        {
            _store = store;
            app.Map("/push", async context =>
            {
                if (!context.WebSockets.IsWebSocketRequest)
                {
                    context.Response.StatusCode = StatusCodes.Status400BadRequest;
                    return;
                }
                using var socket = await context.WebSockets.AcceptWebSocketAsync();
                await Serve(socket);
            });
        }

        private static async Task Serve(WebSocket socket)
        {
            var sendLock = new SemaphoreSlim(1, 1);
            var buffer = new byte[16 * 1024];
            try
            {
                while (socket.State == WebSocketState.Open)
                {
                    var text = new StringBuilder();
                    WebSocketReceiveResult received;
                    do
                    {
                        received = await socket.ReceiveAsync(buffer, CancellationToken.None);
                        text.Append(Encoding.UTF8.GetString(buffer, 0, received.Count));
                    } while (!received.EndOfMessage);
                    if (received.MessageType == WebSocketMessageType.Close)
                    {
                        await socket.CloseAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None);
                        break;
                    }

                    using var message = JsonDocument.Parse(text.ToString());
                    var root = message.RootElement;
                    var type = root.GetProperty("type").GetString();
                    var id = root.TryGetProperty("id", out var idElement) ? idElement.GetString() : null;
                    switch (type)
                    {
                        case "connection_init":
                            await Send(socket, sendLock, new { type = "connection_ack" });
                            break;
                        case "start":
                            var token = root.GetProperty("payload").GetProperty("token").GetString();
                            CloudUser user;
                            lock (_store.Lock)
                            {
                                user = _store.FindByToken(token);
                            }
                            if (user == null)
                            {
                                await Send(socket, sendLock, new { type = "error", id, payload = new { errors = new[] { new { message = "Unauthorized" } } } });
                                break;
                            }
                            lock (_subscriptions)
                            {
                                _subscriptions.Add(new Subscription { Socket = socket, Id = id, IdentityId = user.IdentityId, SendLock = sendLock });
                            }
                            await Send(socket, sendLock, new { type = "start_ack", id });
                            break;
                        case "stop":
                            lock (_subscriptions)
                            {
                                _subscriptions.RemoveAll(s => s.Socket == socket && s.Id == id);
                            }
                            await Send(socket, sendLock, new { type = "complete", id });
                            break;
                    }
                }
            }
            catch (WebSocketException)
            {
            }
            finally
            {
                lock (_subscriptions)
                {
                    _subscriptions.RemoveAll(s => s.Socket == socket);
                }
            }
        }

        /// <summary>Tells every subscriber of the user that their sync status changed.</summary>
        public static void Announce(CloudUser user)
        {
            List<Subscription> targets;
            lock (_subscriptions)
            {
                targets = _subscriptions.FindAll(s => s.IdentityId == user.IdentityId);
            }
            foreach (var subscription in targets)
            {
                var data = new
                {
                    type = "data",
                    id = subscription.Id,
                    payload = new
                    {
                        data = new
                        {
                            onUpdateUserSyncStatus = new
                            {
                                user.IdentityId,
                                DeviceId = user.LastModifiedDeviceId,
                                LastModifiedDateTime = user.LastModifiedDateTime.ToString("o")
                            }
                        }
                    }
                };
                _ = Send(subscription.Socket, subscription.SendLock, data);
            }
        }

        private static async Task Send(WebSocket socket, SemaphoreSlim sendLock, object message)
        {
            var bytes = JsonSerializer.SerializeToUtf8Bytes(message);
            await sendLock.WaitAsync();
            try
            {
                if (socket.State == WebSocketState.Open)
                {
                    await socket.SendAsync(bytes, WebSocketMessageType.Text, true, CancellationToken.None);
                }
            }
            catch (WebSocketException)
            {
            }
            finally
            {
                sendLock.Release();
            }
        }
    }
}
