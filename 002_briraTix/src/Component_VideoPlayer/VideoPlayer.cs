using System;
using UnityEngine;
using UnityEngine.UI;

namespace Component_VideoPlayer
{
    /// <summary>
    /// The video screen. Video cannot be shown here: it shows the video's address until the user closes it.
    /// </summary>
    public class VideoPlayer : MonoBehaviour
    {
        [SerializeField] private Text urlText;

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
                if (this.OnSevereError != null)
                {
                    this.OnSevereError();
                }

                return;
            }

            this.urlText.text = url;
        }

        /// <summary>
        /// The close button's handler.
        /// </summary>
        public void Close()
        {
            this.urlText.text = string.Empty;
            if (this.OnClosed != null)
            {
                this.OnClosed();
            }
        }

        private void Awake()
        {
            Instance = this;
        }
    }
}
