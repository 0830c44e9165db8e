using System.Collections.Generic;

namespace Assets.Scripts.UI.ViewState.DiveLogFilterParser
{
    /// <summary>
    /// One node of a parsed filter text. An Expression holds one bracketed child; a Logic node
    /// (Text AND, OR or NOT) holds its operands; a Comparison (Text the operator) holds a Property
    /// and a Value; a Value alone is a plain word.
    /// </summary>
    public class ParseNode
    {
        public ParseNodeType Type;
        public string Text;
        public List<ParseNode> Children = new List<ParseNode>();

        public ParseNode(ParseNodeType type, string text, params ParseNode[] children)
        {
            Type = type;
            Text = text;
            Children.AddRange(children);
        }
    }
}
