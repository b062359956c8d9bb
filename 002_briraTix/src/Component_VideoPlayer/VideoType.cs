namespace Component_VideoPlayer
{
    /// <summary>
    /// Where a video is hosted.
    /// </summary>
    public enum VideoType
    {
        YOUTUBE,
        SERVER
    }
}
