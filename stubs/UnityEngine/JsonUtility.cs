// Stand-in for the engine's JsonUtility: FromJsonOverwrite sets an object's saved fields (public or
// [SerializeField]) of plain types (string, numbers, bool, enums) from a flat JSON object, as the
// engine loads a component's fields from saved data; names it lacks are skipped.
using System;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            using (var document = JsonDocument.Parse(json))
            {
                foreach (var property in document.RootElement.EnumerateObject())
                {
                    var field = FrameLoop.SerializedField(objectToOverwrite.GetType(), property.Name);
                    if (field == null) continue;
                    var type = field.FieldType;
                    object value;
                    if (type == typeof(string)) value = property.Value.GetString();
                    else if (type == typeof(bool)) value = property.Value.GetBoolean();
                    else if (type.IsEnum) value = Enum.ToObject(type, property.Value.GetInt32());
                    else value = Convert.ChangeType(property.Value.GetDouble(), type);
                    field.SetValue(objectToOverwrite, value);
                }
            }
        }
    }
}
