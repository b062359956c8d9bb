// Stand-in for the NSqlite plug-in's DataBasePath: the path of a named database file in the device's
// writable folder, Application.persistentDataPath.
using System.IO;
using UnityEngine;

namespace NPlugins.Sqlite
{
    public static class DataBasePath
    {
        public static string DbPath(string dbName)
        {
            return Path.Combine(Application.persistentDataPath, dbName);
        }
    }
}
