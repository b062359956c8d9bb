/*
 * Empties the Songs and Instruments folders under the app's persistent data path by deleting each
 * one recursively and then recreating it empty.
 */
using System.IO;
using UnityEngine;

namespace briraTix.Dalnodex.Ui
{
	public static class CacheClearer
	{
		public static void Run()
		{
			ClearDirectory(Path.Combine(Application.persistentDataPath, "Songs"));
			ClearDirectory(Path.Combine(Application.persistentDataPath, "Instruments"));
		}

		private static void ClearDirectory(string directory)
		{
			// A folder that does not exist is not created.
			if (Directory.Exists(directory))
			{
				Directory.Delete(directory, true);
				Debug.Log($"Deleted directory: {directory}");
				Directory.CreateDirectory(directory);
			}
		}
	}
}
