/*
 * Tells a desktop database from a cloud database by opening the file read-only and probing for a
 * marker table. A file counts as desktop if counting dive_info succeeds. It counts as cloud if
 * counting dive_details succeeds and the desktop check fails. A SQLiteException during a probe
 * means "not this kind", so an unreadable file gives false from both; other exception types
 * propagate.
 */
using System;
using Assets.Scripts.Persistence.LocalCache.Schema;
using SQLite4Unity3d;
using UnityEngine;

namespace Assets.Scripts.Persistence.LocalCache
{
    public static class TordefenDatabaseDescriminator
    {
        public static bool IsTordefenDesktopDatabase(string filepath)
        {
            try
            {
                using (var testConnection = new SQLiteConnection(filepath, SQLiteOpenFlags.ReadOnly, false))
                {
                    // check for table that only exists in desktop database
                    testConnection.Table<dive_info>().Count();
                    return true;
                }
            }
            catch (SQLiteException ex)
            {
                // The error is only logged, and control falls through to return false.
                Debug.Log("Sqlite exception: " + ex);
            }

            return false;
        }

        public static bool IsTordefenCloudDatabase(string filepath)
        {
            try
            {
                using (var testConnection = new SQLiteConnection(filepath, SQLiteOpenFlags.ReadOnly, false))
                {
                    // check for table that exists in cloud database
                    testConnection.Table<dive_details>().Count();
                    // A file holding both tables is classed as desktop. This opens a second
                    // read-only connection while the first is still open.
                    return !IsTordefenDesktopDatabase(filepath);
                }
            }
            catch (SQLiteException)
            {
                return false;
            }
        }
    }
}
