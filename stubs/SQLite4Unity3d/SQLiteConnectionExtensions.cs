// Stands in for the engine build of the SQLite library (SQLite4Unity3d): the app uses NuGet's
// sqlite-net-pcl (namespace SQLite, imported project-wide), which lacks only this call.
using System.Collections;
using SQLite;

namespace SQLite4Unity3d
{
    public static class SQLiteConnectionExtensions
    {
        /// <summary>
        /// Inserts each object, replacing a row with the same primary key, inside the caller's
        /// transaction (none is opened here). Returns the number of rows written.
        /// </summary>
        public static int InsertOrReplaceAll(this SQLiteConnection connection, IEnumerable objects)
        {
            return connection.InsertAll(objects, "OR REPLACE", false);
        }
    }
}
