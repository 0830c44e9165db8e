using Newtonsoft.Json;

namespace Assets.Scripts.Extensions
{
    /// <summary>
    /// JSON text of any object, for the log.
    /// </summary>
    public static class ObjectExtensions
    {
        /// <summary>
        /// Members that cannot be written (a loop back to an object already written, a getter
        /// that throws) are left out rather than failing the log line.
        /// </summary>
        private static readonly JsonSerializerSettings LogSettings = new JsonSerializerSettings
        {
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            Error = (sender, args) => args.ErrorContext.Handled = true
        };

        public static string ToJson(this object obj, Formatting formatting = Formatting.None)
        {
            return JsonConvert.SerializeObject(obj, formatting, LogSettings);
        }
    }
}
