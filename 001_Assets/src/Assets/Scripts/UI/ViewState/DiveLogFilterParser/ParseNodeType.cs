/*
 * The five node kinds used by the dive log filter parser.
 */
using System;

namespace Assets.Scripts.UI.ViewState.DiveLogFilterParser
{
    public enum ParseNodeType
    {
        Expression,
        Comparison,
        Logic,
        Property,
        Value
    }
}
