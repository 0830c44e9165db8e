/*
 * Internal settings entry that exposes a title, its choices, a selection name and a read-write int
 * value.
 */
namespace Assets.Scripts.UI.GUI.CommonUI.SettingsSelection
{
    internal interface ISettingsProperty
    {
        string Title { get; }
        string[] SelectionList { get; }
        string SelectionName { get; }
        int Value { get; set; }
    }
}
