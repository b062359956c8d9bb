using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Component_SongPlayer;
using UnityEngine;

namespace Component_Ongaku
{
    /// <summary>
    /// Loads instruments from a folder of instrument files, each named after its code (<c>melodic-0-0.wav</c>).
    /// A file is read off the main thread and handed over on the host's coroutine.
    /// </summary>
    public class LocalAssetBundleLoader : InstrumentLoader
    {
        private readonly MonoBehaviour host;
        private readonly string folder;

        /// <summary>
        /// The codes of the instrument files found in the folder at the last scan.
        /// </summary>
        private HashSet<string> codes;

        public LocalAssetBundleLoader(MonoBehaviour host, string folder)
        {
            this.host = host;
            this.folder = folder;
            this.Refresh();
        }

        public override bool CanLoad(BankProgramIndex index)
        {
            return this.codes.Contains(index.Code);
        }

        public override void Refresh()
        {
            var files = Directory.Exists(this.folder) ? Directory.GetFiles(this.folder, "*.wav") : new string[0];
            this.codes = new HashSet<string>(files.Select(Path.GetFileNameWithoutExtension));
        }

        public override void Load(BankProgramIndex index, Action<Instrument> callback)
        {
            if (!this.CanLoad(index))
            {
                callback(null);
                return;
            }

            var path = Path.Combine(this.folder, index.Code + ".wav");
            this.host.StartCoroutine(Read(Task.Run(() => Instrument.FromWav(File.ReadAllBytes(path))), callback));
        }

        private static IEnumerator Read(Task<Instrument> reading, Action<Instrument> callback)
        {
            yield return new WaitUntil(() => reading.IsCompleted);
            if (reading.IsFaulted)
            {
                Debug.LogException(reading.Exception.InnerException);
            }

            callback(reading.IsCompletedSuccessfully ? reading.Result : null);
        }
    }
}
