/*
 * Turns the player screen's button and slider callbacks into calls on the controller held in
 * Controller, and shows or hides three overlay objects above the player. Controller must be set
 * before any handler runs. Awake hides all three overlays, Close hides them again one step at a
 * time, and each page-view toggle is reported through PageViewHook.
 */
using System;
using UnityEngine;

namespace Component_MnkPlayer
{
    /// <summary>
    /// The player's screen: its buttons and sliders call these handlers, and it opens the song info, help and page
    /// view over the player.
    /// </summary>
    public class PlaybackView : MonoBehaviour
    {
        public enum LoopMode
        {
            Off,
            On
        }

        [SerializeField] private GameObject songInfo;

        [SerializeField] private GameObject help;

        [SerializeField] private GameObject pageView;

        internal SongPackageController Controller;

        internal Action<bool> PageViewHook;

        public void ButtonPlayPressed()
        {
            // Play and pause share one button, so the player's current state picks the action.
            if (this.Controller.SongPlayer.IsPlaying)
            {
                this.Controller.Pause();
            }
            else
            {
                this.Controller.Play();
            }
        }

        public void ButtonStopPressed()
        {
            this.Controller.Stop();
        }

        public void SetStartMeasure(int measure)
        {
            this.Controller.SetStartMeasure(measure);
        }

        public void SetLoopStart(int measure)
        {
            // Passes the controller's current loop end back unchanged, so only the start moves.
            this.Controller.SetLoopRange(measure, this.Controller.LoopEnd);
        }

        public void SetLoopEnd(int measure)
        {
            // Likewise keeps the current loop start and moves only the end.
            this.Controller.SetLoopRange(this.Controller.LoopStart, measure);
        }

        public void SetLoopMode(LoopMode mode)
        {
            this.Controller.SetLoopMode(mode);
        }

        public void SetSpeed(float speed)
        {
            this.Controller.SetSpeed(speed);
        }

        public void SetMetronome(bool on)
        {
            this.Controller.SetMetronome(on);
        }

        public void ButtonSongInfoPressed()
        {
            this.songInfo.SetActive(true);
        }

        public void ButtonHelpPressed()
        {
            this.help.SetActive(true);
        }

        public void ButtonPageViewPressed()
        {
            this.pageView.SetActive(!this.pageView.activeSelf);
            // The hook receives the visibility after the toggle, so true means the page view just
            // opened.
            if (this.PageViewHook != null)
            {
                this.PageViewHook(this.pageView.activeSelf);
            }
        }

        /// <summary>
        /// Closes what is open over the player.
        /// </summary>
        /// <returns>False when nothing was open.</returns>
        internal bool Close()
        {
            if (this.pageView.activeSelf)
            {
                // Closing through the toggle lets PageViewHook hear of it; song info and help stay
                // open until a later Close.
                this.ButtonPageViewPressed();
                return true;
            }

            // Read before hiding, so the result tells whether either was open.
            var open = this.songInfo.activeSelf || this.help.activeSelf;
            this.songInfo.SetActive(false);
            this.help.SetActive(false);
            return open;
        }

        private void Awake()
        {
            this.songInfo.SetActive(false);
            this.help.SetActive(false);
            this.pageView.SetActive(false);
        }
    }
}
