using System;
using AppleAuth.Enums;

/// <summary>
/// Sign in with Apple as the login code uses it; AppleSignInConnector implements it.
/// </summary>
public interface IAppleSignInConnector
{
    void Initialize(Action<bool> p_callbackFinish);

    string GetAppleId();

    void CheckCredentialStatusForUserId(string p_appleUserId, Action<CredentialState> p_successCallback, Action<AuthorizationErrorCode> p_callbackError);

    void SignInWithApple(EventHandler<OnAppleLogInFinishEventArgs> p_callbackFinish);

    bool EnableAppleSignIn();
}
