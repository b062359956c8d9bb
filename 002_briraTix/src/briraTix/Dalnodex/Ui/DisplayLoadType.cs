namespace briraTix.Dalnodex.Ui
{
    /// <summary>
    /// Why a display panel builds its list: a group is opened, the shown group changed, or the
    /// main panel is back from playback.
    /// </summary>
    public enum DisplayLoadType
    {
        LOAD,
        RELOAD,
        BACK_FROM_PLAYBACK
    }
}
