using System;

namespace Assets.Scripts.UI.ViewState.DiveLogFilterParser
{
    /// <summary>
    /// A filter text that does not follow the syntax; Position is the character it failed at, -1
    /// where the fault is in what a term means (an unknown property, a value of the wrong kind).
    /// </summary>
    public class DiveLogFilterParseException : FormatException
    {
        public int Position { get; }

        public DiveLogFilterParseException(string message, int position = -1) : base(position < 0 ? message : message + " (at " + position + ")")
        {
            Position = position;
        }
    }
}
