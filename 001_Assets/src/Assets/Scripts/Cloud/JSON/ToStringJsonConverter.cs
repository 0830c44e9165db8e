using System;
using System.Globalization;
using Newtonsoft.Json;

namespace Assets.Scripts.Cloud.JSON
{
    /// <summary>
    /// Writes a number (a dive id) as a string, so 64-bit ids survive readers that hold numbers as
    /// doubles; reads it back from a string or a number.
    /// </summary>
    public class ToStringJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(long);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return Convert.ChangeType(Convert.ToString(reader.Value, CultureInfo.InvariantCulture), objectType, CultureInfo.InvariantCulture);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(Convert.ToString(value, CultureInfo.InvariantCulture));
        }
    }
}
