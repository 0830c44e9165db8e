using System;
using System.Linq;
using System.Reflection;

/// <summary>
/// Marks a string field whose value is one of the string constants of a type (e.g.
/// SettingsConstIds), so the inspector offers them as a list.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class StringInList : Attribute
{
    public StringInList(Type constantsType)
    {
        List = constantsType.GetFields(BindingFlags.Public | BindingFlags.Static)
            .Where(f => f.IsLiteral && f.FieldType == typeof(string))
            .Select(f => (string)f.GetRawConstantValue())
            .ToArray();
    }

    /// <summary>The values the field may hold, in declaration order.</summary>
    public string[] List { get; private set; }
}
