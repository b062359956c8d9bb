namespace briraTix.Dalnodex.Enum
{
    /// <summary>
    /// Key of a panel under GuiManager; each panel in the scene has its own.
    /// </summary>
    public enum PanelType
    {
        AutoLogin,
        Login,
        MainPanel,
        MenuPanel,
        UserPanel,
        ChangePasswordPanel,
        LegalPanel,
        Library,
        Playback,
        Karaoke,
        SongInfo,
        SongAnalysis,
        Video,
        PurchaseSubscription,
        ModalPanel,
        ModalYesNoPanel,
        ModalSelectionPanel,
        ModalProgress,
        UpdateVersion,
        ForceUpdate,
        Fraud,
        Languages,
        Animating
    }
}
