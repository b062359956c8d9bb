using System;
using briraTix.Dalnodex.Enum;

/// <summary>
/// Result of an Apple sign-in: ErrorType NONE with the account, or ERROR with no account.
/// </summary>
public class OnAppleLogInFinishEventArgs : EventArgs
{
    public RequestErrorType ErrorType;
    public AppleAccountObject LoginData;
}
