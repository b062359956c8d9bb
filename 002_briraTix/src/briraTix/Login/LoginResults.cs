namespace briraTix.Login
{
    /// <summary>
    /// Outcome of a login, handed to LoginController.OnLoginResult.
    /// </summary>
    public enum LoginResults
    {
        Success,
        Failure,
        Cancelled,
        NewUser,
        UserDoesNotExist,
        NotAuthenticated,
        PlatformNotSupported
    }
}
