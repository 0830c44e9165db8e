namespace Assets.Scripts.UI
{
    /// <summary>
    /// The app's text colours, applied as rich-text colour tags: titles and units grey, values
    /// dark, titles on white a darker grey. Called statically or as string extensions.
    /// </summary>
    public static class UIStandards
    {
        public const string TITLE_COLOUR = "#8A8A8A";
        public const string TITLE_ON_WHITE_COLOUR = "#5F5F5F";
        public const string VALUE_COLOUR = "#212121";
        public const string UNITS_COLOUR = "#8A8A8A";

        public static string ApplyTitleColour(this string text)
        {
            return Colour(text, TITLE_COLOUR);
        }

        public static string ApplyTitleOnWhiteColour(this string text)
        {
            return Colour(text, TITLE_ON_WHITE_COLOUR);
        }

        public static string ApplyValueColour(this string text)
        {
            return Colour(text, VALUE_COLOUR);
        }

        public static string ApplyUnitsColour(this string text)
        {
            return Colour(text, UNITS_COLOUR);
        }

        private static string Colour(string text, string colour)
        {
            return "<color=" + colour + ">" + text + "</color>";
        }
    }
}
