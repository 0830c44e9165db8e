/*
 * Exports one dive log to the given filename and returns a bool result.
 */
namespace Assets.Scripts.Export
{
    public interface IDiveExport
    {
        bool ExportDive(DiveLog diveLog, string filename);
    }
}
