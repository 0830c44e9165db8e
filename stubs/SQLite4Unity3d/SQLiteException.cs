// The engine build of the SQLite library names its error SQLite4Unity3d.SQLiteException. Here the
// store runs on sqlite-net-pcl, which throws SQLite.SQLiteException; this subclass only lets the
// callers' catch clauses compile, and such errors reach their general Exception handlers.
namespace SQLite4Unity3d
{
    public class SQLiteException : SQLite.SQLiteException
    {
        protected SQLiteException(SQLite.SQLite3.Result result, string message) : base(result, message)
        {
        }
    }
}
