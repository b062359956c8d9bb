using System;
using Component_SongPlayer;
using Ongaku.Data;
using UnityEngine;

namespace Component_MnkPlayer
{
    /// <summary>
    /// Plays song packages: it hosts the song player, whose sound it hands to the audio output, and its view.
    /// </summary>
    public class SongPackagePlayer : MonoBehaviour
    {
        /// <summary>
        /// The most notes that sound at once.
        /// </summary>
        private const int Polyphony = 32;

        /// <summary>
        /// The song player renders stereo, as the audio output mixes.
        /// </summary>
        private const int Channels = 2;

        [SerializeField] private PlaybackView view;

        /// <summary>
        /// Raised with the path of a recording the user wants to share.
        /// </summary>
        public event Action<string> Share;

        public SongPackageController Controller { get; private set; }

        public PlaybackView View
        {
            get { return this.view; }
        }

        /// <summary>
        /// Makes the song player; call once, before anything else.
        /// </summary>
        /// <param name="isTablet">Whether the device is a tablet; the player's layout is the same on all devices here.</param>
        /// <param name="loader">Where instruments come from, or null for none.</param>
        public void Initialize(bool isTablet, InstrumentLoader loader)
        {
            var loaders = loader == null ? new InstrumentLoader[0] : new[] { loader };
            this.Controller = new SongPackageController(new SongPlayer(AudioSettings.outputSampleRate, Channels, Polyphony, loaders));
            this.view.Controller = this.Controller;
        }

        public void LoadSong(SongPackage package, Action<bool> callback)
        {
            this.Controller.Load(package, callback);
        }

        public void UnloadSong()
        {
            this.Controller.Unload();
            this.view.Close();
        }

        /// <summary>
        /// Handles the back key: closes what is open over the player.
        /// </summary>
        /// <returns>False when nothing was open, so the back key is left to the caller.</returns>
        public bool Escape()
        {
            return this.view.Close();
        }

        /// <summary>
        /// The share button's handler: hands the recording at that path to whoever shares it.
        /// </summary>
        public void ShareRecording(string path)
        {
            if (this.Share != null)
            {
                this.Share(path);
            }
        }

        /// <summary>
        /// Keeps the player's view below a header of the given height.
        /// </summary>
        public void SetHeaderHeight(float height)
        {
            var rect = (RectTransform)this.view.transform;
            rect.offsetMax = new Vector2(rect.offsetMax.x, -height);
        }

        /// <summary>
        /// Sets what is told, with true or false, when the page view opens or closes.
        /// </summary>
        public void SetPageViewHook(Action<bool> hook)
        {
            this.view.PageViewHook = hook;
        }

        private void OnAudioFilterRead(float[] data, int channels)
        {
            if (this.Controller != null)
            {
                this.Controller.Process(data);
            }
        }
    }
}
