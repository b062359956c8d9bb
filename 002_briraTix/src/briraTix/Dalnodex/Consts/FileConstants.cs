/*
 * Works out and caches the folder where the app keeps its files. On iPhone and Android it uses the
 * persistent data folder, and on other platforms it uses StreamingAssets under the data path. The
 * folder is created on first access if it is missing. The database path comes from
 * DataBasePath.DbPath with a fixed file name.
 */
using System.IO;
using NPlugins.Sqlite;
using UnityEngine;

namespace briraTix.Dalnodex.Consts {
    public static class FileConstants {
        private const string StreamingAssets = "/StreamingAssets";
        private static string filePath;

        public static string Extension = ".mnk";
        public static string FilePath {
            get {
                // filePath stays null until the first read. The platform check, the path log and
                // the directory creation therefore run once, and later reads return the cached
                // string.
                if (filePath == null) {
                    if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
                        filePath = Application.persistentDataPath;
                    }
                    else {
                        filePath = Application.dataPath + StreamingAssets;
                    }

                    Debug.Log (string.Format ("persistant data path <{0}>\ndata path <{1}>\nfile path <{2}>\nStreaming path <{3}>",
                        Application.persistentDataPath, Application.dataPath,
                        filePath, Application.streamingAssetsPath));

                    if (!Directory.Exists (filePath)) {
                        Directory.CreateDirectory (filePath);
                    }
                }

                return filePath;
            }
        }

        public static string DbPath {
            get {
                return DataBasePath.DbPath("Tabs.sqdb");
            }
        }
    }
}
