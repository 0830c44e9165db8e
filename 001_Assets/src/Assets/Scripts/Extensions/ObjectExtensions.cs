using Newtonsoft.Json;

namespace Assets.Scripts.Extensions
{
    /// <summary>
    /// JSON text of any object, for the log.
    /// </summary>
    public static class ObjectExtensions
    {
        public static string ToJson(this object obj, Formatting formatting = Formatting.None)
        {
            return JsonConvert.SerializeObject(obj, formatting);
        }
    }
}
