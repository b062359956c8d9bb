namespace Component_MnkPlayer
{
    /// <summary>
    /// The karaoke view's last recording, which the app submits with the recording file.
    /// </summary>
    public static class KaraokeView
    {
        /// <summary>
        /// The length of the last recording in seconds.
        /// </summary>
        public static int LatestRecordingDuration;

        /// <summary>
        /// The reverb the last recording was made with.
        /// </summary>
        public static string LatestRecordingReverb;
    }
}
