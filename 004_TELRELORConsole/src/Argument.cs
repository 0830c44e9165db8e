/*
 * Holds the command-line flag strings, each long "--" form paired with a single-dash short form.
 */
namespace TELRELOR_Console
{
    internal class Argument
    {
        public const string JSON_INTERFACE = "--json";
        public const string JSON_SHORT = "-j";
        // Argumentos de ajuda
        public const string ARGS_HELP = "--help";
        public const string ARGS_HELP_SHORT = "-h";
    }
}
