namespace briraTix.Dalnodex.Enum
{
    /// <summary>
    /// Whether a request to an outside sign-in service succeeded: NONE is success.
    /// </summary>
    public enum RequestErrorType
    {
        NONE,
        ERROR
    }
}
