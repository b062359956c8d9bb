namespace briraTix.Login
{
    /// <summary>
    /// How a login was started; picks what is stored after it and the message shown when it fails.
    /// </summary>
    public enum LoginType
    {
        NONE,
        EMAIL,
        SOCIAL_NETWORK,
        AUTO,
        OFFLINE
    }
}
