/*
 * Row type for a deleted dive: its id, the primary key and written to JSON as a string, and when
 * it was deleted.
 */
using System;
using Newtonsoft.Json;
using Assets.Scripts.Cloud.JSON;
using SQLite4Unity3d;

namespace Assets.Scripts.Persistence.LocalCache.Schema
{
    public class DeletedLogs
    {
        [PrimaryKey]
        [Unique]
        [JsonConverter(typeof(ToStringJsonConverter))]
        public long DiveID { get; set; }
        public DateTime DeletedAsOf { get; set; }
    }
}
