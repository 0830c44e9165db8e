/// <summary>
/// The direction DynamicLayoutGroup lays its children out in: side by side above its threshold
/// width, stacked below it.
/// </summary>
public enum LayoutState
{
    Horizontal,
    Vertical
}
