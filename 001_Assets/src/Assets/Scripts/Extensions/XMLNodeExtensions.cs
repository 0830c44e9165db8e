/*
 * A node's value, or an empty string when the node or its value is null.
 */
namespace Assets.Scripts.Extensions
{
    public static class XMLNodeExtensions
    {
        public static string ValueOrEmpty(this XMLNode node)
        {
            return node?.Value ?? "";
        }
    }
}
