using System;
using System.IO;
using UnityEngine;

namespace Component_FileDialog
{
    /// <summary>
    /// The desktop's file dialogs. There is no window to ask in here, so a dialog takes its defaults as if the
    /// user accepted them.
    /// </summary>
    public static class FileDialog
    {
        /// <summary>
        /// Picks where to save one file: the given folder, or the app's data folder when none is given, with the
        /// given file name. The caller writes the file there.
        /// </summary>
        /// <param name="onDestination">Called with the chosen path.</param>
        public static void SaveSingleFile(string title, string message, string inDirectory, string fileName, string[] filterExtensions, string buttonText, Action<string> onDestination)
        {
            onDestination(Path.Combine(inDirectory ?? Application.persistentDataPath, fileName));
        }
    }
}
