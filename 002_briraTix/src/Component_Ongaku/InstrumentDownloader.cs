using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

namespace Component_Ongaku
{
    /// <summary>
    /// Downloads instrument files into the folder the app loads them from,
    /// <c>Application.persistentDataPath/Instruments/&lt;platform&gt;</c>.
    /// </summary>
    public static class InstrumentDownloader
    {
        /// <summary>
        /// Downloads every entry's file, one after the other, on the host's coroutine.
        /// </summary>
        /// <param name="done">Called at the end with the failed downloads, empty when all succeeded.</param>
        /// <param name="progress">Called after each file with the part done, from 0 to 1.</param>
        public static void Download(MonoBehaviour host, string platform, InstrumentDownloadData data, Action<List<string>> done, Action<float> progress)
        {
            host.StartCoroutine(Run(Path.Combine(Application.persistentDataPath, "Instruments", platform), data, done, progress));
        }

        private static IEnumerator Run(string folder, InstrumentDownloadData data, Action<List<string>> done, Action<float> progress)
        {
            Directory.CreateDirectory(folder);
            var errors = new List<string>();
            for (var i = 0; i < data.Entries.Count; i++)
            {
                var entry = data.Entries[i];
                var request = UnityWebRequest.Get(entry.url);
                yield return request.SendWebRequest();
                if (request.error != null)
                {
                    errors.Add(entry.program + ": " + request.error);
                }
                else
                {
                    File.WriteAllBytes(Path.Combine(folder, entry.fileName), request.downloadHandler.data);
                }

                progress((i + 1f) / data.Entries.Count);
            }

            done(errors);
        }
    }
}
