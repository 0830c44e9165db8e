/*
 * Reads a file by name and returns the dive logs it contains.
 */
using System.Collections.Generic;

namespace Assets.Scripts.Import
{
    public interface IDiveImport
    {
        List<DiveLog> ImportDives(string filename);
    }
}
