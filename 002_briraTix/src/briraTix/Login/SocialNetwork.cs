namespace briraTix.Login
{
    /// <summary>
    /// Login provider; stored as its int value in PlayerPrefs and as a provider GUID on the server.
    /// NONE is the default, an e-mail login.
    /// </summary>
    public enum SocialNetwork
    {
        NONE,
        FACEBOOK,
        APPLE
    }
}
