namespace briraTix.Dalnodex.Ui
{
    /// <summary>
    /// A panel GuiManager tells when the connection goes down or comes back.
    /// </summary>
    public interface InternetConnectionPanelInterface
    {
        void InternetConnectionStatusChanged(bool p_isInternetUp);
    }
}
