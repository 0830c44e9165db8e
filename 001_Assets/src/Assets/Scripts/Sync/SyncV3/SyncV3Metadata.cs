/*
 * Describes one synced record by Id, with the device and time of its creation and of its last
 * change, and defines value equality over all five fields. The merges in GlobalSyncMetaListFactory
 * and SyncRuleExecutor depend on this: Equals decides whether a remote entry matches the one
 * already held for its Id, and Except uses Equals and GetHashCode to find the entries a list
 * lacks.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Cloud.JSON;
using Assets.Scripts.Extensions;
using Assets.Scripts.Utility;
using Newtonsoft.Json;


namespace Assets.Scripts.Sync.SyncV3
{
    public class SyncV3Metadata {
        [JsonConverter(typeof(ToStringJsonConverter))]
        public long Id { get; set; }
        public string LastModifiedDevice { get; set; }

        [JsonConverter(typeof(FixStupidDateproblemConverter))]
        public DateTime LastModifiedServerTime { get; set; }
        public string CreatedDevice { get; set; }
        [JsonConverter(typeof(FixStupidDateproblemConverter))]
        public DateTime CreatedTime { get; set; }

        /// <summary>
        /// Two instances are equal only when they have the same runtime type and all five fields
        /// match; the strings compare by value, and null equals only null.
        /// </summary>
        public override bool Equals(object obj) {

            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            var other = (SyncV3Metadata) obj;

            if (!Id.Equals(other.Id)) return false;

            if (!(LastModifiedDevice == null && other.LastModifiedDevice == null) &&
                (LastModifiedDevice == null || !LastModifiedDevice.Equals(other.LastModifiedDevice))) return false;

            if (!LastModifiedServerTime.Equals(other.LastModifiedServerTime)) return false;

            if (!(CreatedDevice == null && other.CreatedDevice == null) &&
                (CreatedDevice == null || !CreatedDevice.Equals(other.CreatedDevice))) return false;

            //In the real world, it shouldn't be possible for two files with the same GUID but different creation time, but we're testing plenty
            //of other permutations
            if (!CreatedTime.Equals(other.CreatedTime)) return false;

            return true;
        }

        public SyncV3Metadata() {
        }

        //Copy Constructor
        public SyncV3Metadata(SyncV3Metadata other) {
            // Copies all five fields, so the new instance is Equal to other.
            Id = other.Id;
            LastModifiedDevice = other.LastModifiedDevice;
            LastModifiedServerTime = other.LastModifiedServerTime;
            CreatedDevice = other.CreatedDevice;
            CreatedTime = other.CreatedTime;
        }

        public override int GetHashCode()
        {
            // Folds in the same five fields as Equals, with null strings counted as 0, in
            // unchecked arithmetic so that overflow wraps instead of throwing; keep it in step
            // with Equals or Except stops matching entries.
            return unchecked((((((((((2034262642 * -1521134295) + Id.GetHashCode()) * -1521134295) + (LastModifiedDevice == null ? 0 : LastModifiedDevice.GetHashCode())) * -1521134295) + LastModifiedServerTime.GetHashCode()) * -1521134295) + (CreatedDevice == null ? 0 : CreatedDevice.GetHashCode())) * -1521134295) + CreatedTime.GetHashCode());
        }

        public class SyncV3MetadataComparer : IEqualityComparer<SyncV3Metadata> {
            public bool Equals(SyncV3Metadata dive1, SyncV3Metadata dive2) {
                if (dive1 == null) {
                    return dive2 == null;
                }
                return dive1.Equals(dive2);
            }

            public int GetHashCode(SyncV3Metadata obj) {
                // Hashes the same five fields through Utility.HashCode; Equals above treats two
                // nulls as equal and otherwise delegates to the instance Equals.
                return (int)(Utility.HashCode.Of(obj.Id).And(obj.CreatedDevice).And(obj.CreatedTime).And(obj.LastModifiedDevice).And(obj.LastModifiedServerTime));
            }
        }
    }
}
