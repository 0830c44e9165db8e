using System;
using System.Globalization;
using Newtonsoft.Json;

namespace Assets.Scripts.Cloud.JSON
{
    /// <summary>
    /// Writes an empty string as null, so the cloud receives no empty values; reads null back as
    /// the fields' default, the empty string, and any other value as its text (a serial sent as a
    /// number stays readable).
    /// </summary>
    public class StripEmptyStringJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(string);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return reader.Value == null ? string.Empty : Convert.ToString(reader.Value, CultureInfo.InvariantCulture);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var text = value as string;
            if (string.IsNullOrEmpty(text))
            {
                writer.WriteNull();
            }
            else
            {
                writer.WriteValue(text);
            }
        }
    }
}
