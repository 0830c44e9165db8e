using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace TordefenCloud
{
    /// <summary>
    /// One synced record kind of a user (dive logs, details or deletes): each id's metadata as the
    /// app sent it, the item itself as JSON, and a version that every write moves on (the sync
    /// token).
    /// </summary>
    public class SyncKind
    {
        public Dictionary<string, SyncMeta> Metadata { get; set; } = new Dictionary<string, SyncMeta>();
        public Dictionary<string, JsonElement> Items { get; set; } = new Dictionary<string, JsonElement>();
        public int Version { get; set; }
    }

    /// <summary>The app's SyncV3Metadata as it travels (ids as text, times in UTC).</summary>
    public class SyncMeta
    {
        public string Id { get; set; }
        public string LastModifiedDevice { get; set; }
        public DateTime LastModifiedServerTime { get; set; }
        public string CreatedDevice { get; set; }
        public DateTime CreatedTime { get; set; }
    }

    public class CloudUser
    {
        public string Email { get; set; }
        public string PasswordHash { get; set; }
        public bool Verified { get; set; }
        public string VerificationCode { get; set; }
        public int VerificationMailsSent { get; set; }
        public string ResetCode { get; set; }
        public string IdentityId { get; set; }
        public List<string> Tokens { get; set; } = new List<string>();
        public Dictionary<string, SyncKind> Sync { get; set; } = new Dictionary<string, SyncKind>();
        public DateTime LastModifiedDateTime { get; set; }
        public string LastModifiedDeviceId { get; set; }
    }

    /// <summary>
    /// The users and their synced data, saved to the state file (when one is given) after every
    /// change. Callers hold the store's lock while they read or change it.
    /// </summary>
    public class CloudStore
    {
        public static readonly string[] Kinds = { "logs", "details", "deletes" };

        private readonly string _path;
        public readonly object Lock = new object();
        public Dictionary<string, CloudUser> Users { get; private set; } = new Dictionary<string, CloudUser>();

        public CloudStore(string path)
        {
            _path = path;
            if (_path != null && File.Exists(_path))
            {
                Users = JsonSerializer.Deserialize<Dictionary<string, CloudUser>>(File.ReadAllText(_path));
            }
        }

        public void Save()
        {
            if (_path != null)
            {
                File.WriteAllText(_path, JsonSerializer.Serialize(Users));
            }
        }

        public CloudUser Find(string email)
        {
            return email != null && Users.TryGetValue(email.ToLowerInvariant(), out var user) ? user : null;
        }

        public CloudUser FindByToken(string token)
        {
            return string.IsNullOrEmpty(token) ? null : Users.Values.FirstOrDefault(user => user.Tokens.Contains(token));
        }

        public SyncKind Kind(CloudUser user, string kind)
        {
            if (!user.Sync.TryGetValue(kind, out var syncKind))
            {
                syncKind = new SyncKind();
                user.Sync[kind] = syncKind;
            }
            return syncKind;
        }

        public static string Hash(string email, string password)
        {
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(email.ToLowerInvariant() + "\n" + password)));
        }

        public static string NewCode(int bytes)
        {
            return Convert.ToHexString(RandomNumberGenerator.GetBytes(bytes)).ToLowerInvariant();
        }
    }
}
