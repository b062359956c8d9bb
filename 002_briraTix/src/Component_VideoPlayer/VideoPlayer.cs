using System;
using UnityEngine;
using UnityEngine.UI;

namespace Component_VideoPlayer
{
    /// <summary>
    /// The video screen: plays a video through Unity's video player, shows its address and its progress on the seek
    /// bar, and closes at the video's end or when the user closes it.
    /// </summary>
    public class VideoPlayer : MonoBehaviour
    {
        [SerializeField] private Text urlText;

        [SerializeField] private UnityEngine.Video.VideoPlayer player;

        [SerializeField] private VideoSlider slider;

        public static VideoPlayer Instance { get; private set; }

        public event Action OnClosed;

        /// <summary>
        /// Raised when a video cannot be played at all.
        /// </summary>
        public event Action OnSevereError;

        public void PlayVideo(string url, VideoType type)
        {
            if (!Uri.IsWellFormedUriString(url, UriKind.Absolute))
            {
                this.HandleError(this.player, "not a video address: " + url);
                return;
            }

            this.urlText.text = url;
            this.slider.Reset();
            this.player.url = url;
            this.player.Play();
        }

        /// <summary>
        /// The close button's handler.
        /// </summary>
        public void Close()
        {
            this.player.Stop();
            this.urlText.text = string.Empty;
            if (this.OnClosed != null)
            {
                this.OnClosed();
            }
        }

        private void HandleError(UnityEngine.Video.VideoPlayer source, string message)
        {
            Debug.LogError("Video: " + message);
            source.Stop();
            if (this.OnSevereError != null)
            {
                this.OnSevereError();
            }
        }

        private void Awake()
        {
            Instance = this;
            this.player.loopPointReached += source => this.Close();
            this.player.errorReceived += this.HandleError;
            this.slider.OnSliderChanged += progress => this.player.time = progress * this.player.length;
        }

        private void Update()
        {
            if (this.player.length > 0)
            {
                this.slider.SetCurrentProgress((float)(this.player.time / this.player.length));
            }
        }
    }
}
