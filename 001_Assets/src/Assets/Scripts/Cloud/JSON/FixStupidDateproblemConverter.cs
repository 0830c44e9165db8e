using System;
using System.Globalization;
using Newtonsoft.Json;

namespace Assets.Scripts.Cloud.JSON
{
    /// <summary>
    /// Keeps sync times in UTC both ways: written as round-trip ISO text in UTC, read back as UTC
    /// whether the text carries an offset or none, so no local time zone shifts them.
    /// </summary>
    public class FixStupidDateproblemConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(DateTime);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.Value is DateTime dateTime)
            {
                return dateTime.Kind == DateTimeKind.Unspecified ? DateTime.SpecifyKind(dateTime, DateTimeKind.Utc) : dateTime.ToUniversalTime();
            }

            return DateTime.Parse(Convert.ToString(reader.Value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture,
                DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var dateTime = (DateTime)value;
            var utc = dateTime.Kind == DateTimeKind.Unspecified ? DateTime.SpecifyKind(dateTime, DateTimeKind.Utc) : dateTime.ToUniversalTime();
            writer.WriteValue(utc.ToString("o", CultureInfo.InvariantCulture));
        }
    }
}
