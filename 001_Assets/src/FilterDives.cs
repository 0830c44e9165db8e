/// <summary>
/// The mobile dive list's sort choices, in the order its sort dialog maps to the sort settings:
/// dive number, date, dive length, depth (each largest first).
/// </summary>
public static class FilterDives
{
    public static readonly string[] FilterOptionTexts = { "Dive Number", "Date", "Dive Length", "Max Depth" };
}
