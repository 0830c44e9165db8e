/*
 * Splits the whole text into tokens when the parser is built, ending the list with an End token. A
 * recursive-descent pass then walks that list with a single cursor, one method per grammar level.
 * ParseOr calls ParseAnd, which calls ParseUnary, which recurses into ParseOr for brackets and
 * into itself for NOT. So NOT binds tightest, then AND, explicit or implied, then OR, and both
 * binary operators group left to right. Any error throws at the first token that does not fit,
 * giving its character position.
 */
using System.Collections.Generic;
using System.Text;

namespace Assets.Scripts.UI.ViewState.DiveLogFilterParser
{
    /// <summary>
    /// Turns filter text into parse nodes:
    /// <code>
    /// expression := or
    /// or         := and ("OR" and)*
    /// and        := unary (["AND"] unary)*     (terms side by side must all match)
    /// unary      := "NOT" unary | "(" expression ")" | word [operator word]
    /// operator   := = != &lt; &lt;= &gt; &gt;= :
    /// </code>
    /// Words are runs without spaces, brackets or operator signs, or "quoted". AND, OR and NOT are
    /// keywords only in capitals. A word before an operator is a property name, checked by the
    /// caller.
    /// </summary>
    public class FilterTextParser
    {
        /// <summary>
        /// Each two-character operator is listed before its one-character prefix, and OperatorAt
        /// returns the first match. So "&lt;=" is read as one operator, not "&lt;" followed by "=".
        /// </summary>
        private static readonly string[] Operators = { "!=", "<=", ">=", "=", "<", ">", ":" };

        private readonly List<Token> _tokens = new List<Token>();
        /// <summary>
        /// The cursor never moves past the End token, because every step checks Peek before
        /// advancing. This keeps Peek within the list.
        /// </summary>
        private int _index;

        private enum TokenKind
        {
            Word,
            Operator,
            Open,
            Close,
            End
        }

        private class Token
        {
            public TokenKind Kind;
            public string Text;
            /// <summary>
            /// Position is the index in the filter text; for a quoted word it is the index of the
            /// opening quote.
            /// </summary>
            public int Position;
            /// <summary>
            /// A quoted word is never treated as a keyword, so "AND" in quotes is a plain term.
            /// </summary>
            public bool Quoted;
        }

        private FilterTextParser(string text)
        {
            Tokenize(text);
        }

        /// <summary>
        /// The parse tree of the text, whose root is an Expression node; throws
        /// DiveLogFilterParseException where the text breaks the syntax.
        /// </summary>
        public static ParseNode Parse(string text)
        {
            // Null is treated as empty text. Both it and text of only whitespace leave just the
            // End token and fail as "Empty filter" at position 0.
            var parser = new FilterTextParser(text ?? string.Empty);
            if (parser.Peek.Kind == TokenKind.End)
            {
                throw new DiveLogFilterParseException("Empty filter", 0);
            }

            var root = parser.ParseOr();
            // Tokens left over after the top level show a stray closing bracket. For example, "a
            // )" stops at the ')' and reports "Unexpected ')'" at position 2.
            if (parser.Peek.Kind != TokenKind.End)
            {
                throw new DiveLogFilterParseException("Unexpected '" + parser.Peek.Text + "'", parser.Peek.Position);
            }

            return new ParseNode(ParseNodeType.Expression, text, root);
        }

        private Token Peek
        {
            get { return _tokens[_index]; }
        }

        private bool IsKeyword(Token token, string keyword)
        {
            // Keywords match case-sensitively, so "and" or "Or" count as ordinary words.
            return token.Kind == TokenKind.Word && !token.Quoted && token.Text == keyword;
        }

        private ParseNode ParseOr()
        {
            var left = ParseAnd();
            // For example, "a OR b OR c" builds OR(OR(a, b), c).
            while (IsKeyword(Peek, "OR"))
            {
                _index++;
                left = new ParseNode(ParseNodeType.Logic, "OR", left, ParseAnd());
            }

            return left;
        }

        private ParseNode ParseAnd()
        {
            var left = ParseUnary();
            // Any following bracket or word other than OR continues the AND. So "a b" gives AND(a,
            // b), and "a NOT b" gives AND(a, NOT b). An explicit AND is skipped, which means "a
            // AND OR b" then fails in ParseUnary with "Missing term before 'OR'".
            while (Peek.Kind == TokenKind.Open || (Peek.Kind == TokenKind.Word && !IsKeyword(Peek, "OR")))
            {
                if (IsKeyword(Peek, "AND"))
                {
                    _index++;
                }

                left = new ParseNode(ParseNodeType.Logic, "AND", left, ParseUnary());
            }

            return left;
        }

        private ParseNode ParseUnary()
        {
            var token = Peek;
            if (IsKeyword(token, "NOT"))
            {
                _index++;
                // NOT covers only the next single term, so "NOT a OR b" gives OR(NOT a, b).
                return new ParseNode(ParseNodeType.Logic, "NOT", ParseUnary());
            }

            if (token.Kind == TokenKind.Open)
            {
                // The inner expression is wrapped in an Expression node "()" so the tree keeps the
                // grouping. An unclosed "(a" reports "Missing ')'" at position 2, which is where
                // the End token sits.
                _index++;
                var inner = ParseOr();
                if (Peek.Kind != TokenKind.Close)
                {
                    throw new DiveLogFilterParseException("Missing ')'", Peek.Position);
                }

                _index++;
                return new ParseNode(ParseNodeType.Expression, "()", inner);
            }

            // A term cannot start with an operator, a closing bracket, the end of the text or a
            // bare AND or OR. For example, "= 5" fails with "Missing term before '='" at 0.
            if (token.Kind != TokenKind.Word || IsKeyword(token, "AND") || IsKeyword(token, "OR"))
            {
                throw new DiveLogFilterParseException(token.Kind == TokenKind.End ? "Missing term at the end" : "Missing term before '" + token.Text + "'", token.Position);
            }

            _index++;
            if (Peek.Kind != TokenKind.Operator)
            {
                return new ParseNode(ParseNodeType.Value, token.Text);
            }

            var op = Peek;
            _index++;
            if (Peek.Kind != TokenKind.Word)
            {
                // For example, "depth>" fails with "Missing value after 'depth>'" at position 6.
                // Any word is accepted as the value, including an unquoted AND.
                throw new DiveLogFilterParseException("Missing value after '" + token.Text + op.Text + "'", Peek.Position);
            }

            var value = Peek;
            _index++;
            // Only the property name is lowercased; the value keeps its case. For example,
            // "Depth>20" gives Comparison(">", depth, 20).
            return new ParseNode(ParseNodeType.Comparison, op.Text,
                new ParseNode(ParseNodeType.Property, token.Text.ToLowerInvariant()),
                new ParseNode(ParseNodeType.Value, value.Text));
        }

        private void Tokenize(string text)
        {
            int i = 0;
            while (i < text.Length)
            {
                char c = text[i];
                if (char.IsWhiteSpace(c))
                {
                    i++;
                }
                else if (c == '(' || c == ')')
                {
                    _tokens.Add(new Token { Kind = c == '(' ? TokenKind.Open : TokenKind.Close, Text = c.ToString(), Position = i });
                    i++;
                }
                else if (c == '"')
                {
                    // Everything up to the next quote mark, including spaces, brackets and
                    // operator signs, becomes one word. Empty quotes give an empty word.
                    int end = text.IndexOf('"', i + 1);
                    if (end < 0)
                    {
                        // The error points at the opening quote.
                        throw new DiveLogFilterParseException("Missing closing quote", i);
                    }

                    _tokens.Add(new Token { Kind = TokenKind.Word, Text = text.Substring(i + 1, end - i - 1), Position = i, Quoted = true });
                    i = end + 1;
                }
                else if (OperatorAt(text, i) is string op)
                {
                    _tokens.Add(new Token { Kind = TokenKind.Operator, Text = op, Position = i });
                    i += op.Length;
                }
                else
                {
                    var word = new StringBuilder();
                    int start = i;
                    // A word stops at whitespace, a bracket, a quote or the start of an operator.
                    // So "site:reef" becomes three tokens, while "a!b" stays one word because "!"
                    // alone is not an operator.
                    while (i < text.Length && !char.IsWhiteSpace(text[i]) && text[i] != '(' && text[i] != ')' && text[i] != '"' && OperatorAt(text, i) == null)
                    {
                        word.Append(text[i]);
                        i++;
                    }

                    _tokens.Add(new Token { Kind = TokenKind.Word, Text = word.ToString(), Position = start });
                }
            }

            // Errors reported at the end of the text use this position, text.Length.
            _tokens.Add(new Token { Kind = TokenKind.End, Text = string.Empty, Position = text.Length });
        }

        private static string OperatorAt(string text, int index)
        {
            foreach (var op in Operators)
            {
                // CompareOrdinal compares at most op.Length characters and stops at the end of the
                // text. A trailing '<' is therefore compared against "<=" without reading past the
                // text, and it matches "<" instead.
                if (string.CompareOrdinal(text, index, op, 0, op.Length) == 0)
                {
                    return op;
                }
            }

            return null;
        }
    }
}
