using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace TordefenCloud
{
    /// <summary>
    /// The sync API, per user (the bearer token names them) and per kind (logs, details,
    /// deletes): metadata changed since a time with the kind's sync token, items by ids, and
    /// writes of metadata with their items under the token last read. It also keeps the user's
    /// sync status (last modified time and device), whose changes the push channel announces, and
    /// repairs metadata that lost its item or items that lost their metadata.
    /// </summary>
    public static class SyncApi
    {
        public record SinceRequest(DateTime Since);
        public record IdsRequest(List<string> Ids);
        public record SetRequest(string SyncToken, List<SyncMeta> Metadata, List<JsonElement> Items);
        public record StatusRequest(string DeviceId, DateTime LastModifiedDateTime);

        public static void Map(WebApplication app, CloudStore store, int batchLimit)
        {
            app.MapPost("/sync/{kind}/metadata", (string kind, SinceRequest request, HttpContext context) =>
                WithUser(store, context, kind, (user, syncKind) => Results.Json(new
                {
                    Token = syncKind.Version.ToString(),
                    Metadata = syncKind.Metadata.Values.Where(meta => meta.LastModifiedServerTime >= request.Since.ToUniversalTime()).ToList()
                })));

            app.MapPost("/sync/{kind}/get", (string kind, IdsRequest request, HttpContext context) =>
                WithUser(store, context, kind, (user, syncKind) =>
                {
                    var found = request.Ids.Where(id => syncKind.Items.ContainsKey(id)).ToList();
                    return Results.Json(new
                    {
                        Items = found.Take(batchLimit).Select(id => syncKind.Items[id]).ToList(),
                        UnprocessedIds = found.Skip(batchLimit).ToList()
                    });
                }));

            app.MapPost("/sync/{kind}/set", (string kind, SetRequest request, HttpContext context) =>
                WithUser(store, context, kind, (user, syncKind) =>
                {
                    if (request.SyncToken != syncKind.Version.ToString())
                    {
                        return Results.Json(new { Reason = "The sync token is out of date; read the metadata again." }, statusCode: StatusCodes.Status409Conflict);
                    }
                    foreach (var item in request.Items ?? new List<JsonElement>())
                    {
                        syncKind.Items[ItemId(item)] = item.Clone();
                    }
                    foreach (var meta in request.Metadata ?? new List<SyncMeta>())
                    {
                        syncKind.Metadata[meta.Id] = meta;
                    }
                    syncKind.Version++;
                    store.Save();
                    return Results.Json(new { ServerTime = DateTime.UtcNow, UnprocessedIds = new List<string>() });
                }));

            app.MapGet("/version", () => Results.Json(new { Version = "3" }));

            app.MapPost("/sync/repair", (HttpContext context) =>
                WithUser(store, context, null, (user, ignored) =>
                {
                    var repaired = 0;
                    foreach (var kind in CloudStore.Kinds)
                    {
                        var syncKind = store.Kind(user, kind);
                        foreach (var id in syncKind.Metadata.Keys.Where(id => !syncKind.Items.ContainsKey(id)).ToList())
                        {
                            syncKind.Metadata.Remove(id);
                            repaired++;
                        }
                        foreach (var id in syncKind.Items.Keys.Where(id => !syncKind.Metadata.ContainsKey(id)).ToList())
                        {
                            syncKind.Metadata[id] = new SyncMeta { Id = id, LastModifiedServerTime = DateTime.UtcNow, CreatedTime = DateTime.UtcNow };
                            repaired++;
                        }
                        syncKind.Version++;
                    }
                    store.Save();
                    return Results.Json(new { Repaired = repaired, ErrorCode = 0 });
                }));

            app.MapGet("/sync/status", (HttpContext context) =>
                WithUser(store, context, null, (user, ignored) => Results.Json(new
                {
                    user.IdentityId,
                    DeviceId = user.LastModifiedDeviceId,
                    LastModifiedDateTime = user.LastModifiedDateTime
                })));

            app.MapPost("/sync/status", (StatusRequest request, HttpContext context) =>
                WithUser(store, context, null, (user, ignored) =>
                {
                    if (request.LastModifiedDateTime.ToUniversalTime() > user.LastModifiedDateTime)
                    {
                        user.LastModifiedDateTime = request.LastModifiedDateTime.ToUniversalTime();
                        user.LastModifiedDeviceId = request.DeviceId;
                        store.Save();
                        PushChannel.Announce(user);
                    }
                    return Results.Json(new { user.IdentityId, DeviceId = user.LastModifiedDeviceId, user.LastModifiedDateTime });
                }));
        }

        /// <summary>Items name their dive in DiveID (dive logs, details and deletes alike).</summary>
        private static string ItemId(JsonElement item)
        {
            var id = item.GetProperty("DiveID");
            return id.ValueKind == JsonValueKind.String ? id.GetString() : id.GetRawText();
        }

        private static IResult WithUser(CloudStore store, HttpContext context, string kind, Func<CloudUser, SyncKind, IResult> answer)
        {
            if (kind != null && Array.IndexOf(CloudStore.Kinds, kind) < 0)
            {
                return Results.NotFound();
            }
            var header = context.Request.Headers.Authorization.ToString();
            var token = header.StartsWith("Bearer ") ? header.Substring(7) : null;
            lock (store.Lock)
            {
                var user = store.FindByToken(token);
                if (user == null)
                {
                    return Results.Json(new { Reason = "Not signed in or the session has expired." }, statusCode: StatusCodes.Status401Unauthorized);
                }
                return answer(user, kind == null ? null : store.Kind(user, kind));
            }
        }
    }
}
