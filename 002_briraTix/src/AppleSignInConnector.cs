/*
 * Wraps the AppleAuth plugin behind a lazily created, scene-persistent singleton that signs users
 * in with Apple and turns the returned credential into an AppleAccountObject. Initialize must run
 * first on a supported platform, since it builds the AppleAuthManager that the credential check,
 * quick login and sign-in all call, and Update pumps that manager every frame. On a full sign-in,
 * SetupAppleData takes the user id from the identity token's sub claim, falling back to the
 * credential's User. It caches the id, email and name in PlayerPrefs so later logins that omit
 * email or name can still fill them. Revocation reaches listeners through onSignInRevoke.
 */
using System;
using AppleAuth;
using AppleAuth.Enums;
using AppleAuth.Extensions;
using AppleAuth.Interfaces;
using AppleAuth.Native;
using briraTix.Dalnodex.Enum;
using SimpleJSON;
using UnityEngine;

public class AppleSignInConnector : MonoBehaviour, IAppleSignInConnector
{
    /// <summary>
    /// These are PlayerPrefs keys. The id stored under _AppleUserIdKey decides whether the cached
    /// email and names below still belong to the current account.
    /// </summary>
    private const string _AppleUserIdKey = "AppleUserId";
    private const string _AppleUserEmail = "AppleUserEmail";
    private const string _AppleUserFirstName = "AppleUserFirstName";
    private const string _AppleUserLastName = "AppleUserLastName";
    
    /// <summary>
    /// Initialize builds this on a supported platform. The credential check, quick login and
    /// sign-in use it directly, so Initialize has to come first.
    /// </summary>
    private IAppleAuthManager _appleAuthManager;

    /// <summary>
    /// A static instance of the AppleSignInConnector, created on first access and kept
    /// across scene loads.
    /// </summary>
    private static IAppleSignInConnector _instance;

    /// <summary>
    /// Keeps a repeated Initialize from creating a second manager or registering the revoke
    /// callback again.
    /// </summary>
    private bool _initialized;

    /// <summary>
    /// Gets the instance of the AppleSignInConnector, creating its GameObject if needed.
    /// </summary>
    /// <value>The instance.</value>
    public static IAppleSignInConnector instance
    {
        get
        {
            // Created on first read: a new GameObject gets this component and survives scene
            // loads, so every later read returns the same object.
            if (_instance == null)
            {
                GameObject goTemp = new GameObject("AppleSignInConnector");
                _instance = goTemp.AddComponent(typeof(AppleSignInConnector)) as AppleSignInConnector;
                DontDestroyOnLoad(goTemp);
            }
            return _instance;
        }
    }

    /// <summary>
    /// Can be called repeatedly because the manager is built only once. On a supported platform the
    /// callback gets true on every call; otherwise it gets false and no state changes.
    /// </summary>
    public void Initialize(Action<bool> p_callbackFinish)
    {
        if (AppleAuthManager.IsCurrentPlatformSupported)
        {
            if (!_initialized)
            {
                IPayloadDeserializer payloadDeserializer = new PayloadDeserializer();
                this._appleAuthManager = new AppleAuthManager(payloadDeserializer);
                // When Apple reports the credentials revoked, the event is raised with no
                // arguments, and the result passed in is not forwarded.
                this._appleAuthManager.SetCredentialsRevokedCallback(result =>
                {
                    onSignInRevoke?.Invoke();
                });

                this._initialized = true;
            }
            if (p_callbackFinish != null)
            {
                p_callbackFinish.Invoke(true);
            }
        }
        else
        {
            if (p_callbackFinish != null)
            {
                p_callbackFinish.Invoke(false);
            }
        }
    }

    public string GetAppleId()
    {
        // Returns the id stored by the last SetupAppleData, or an empty string when none was
        // saved.
        return PlayerPrefs.GetString(_AppleUserIdKey);
    }

    public void CheckCredentialStatusForUserId(string p_appleUserId, Action<CredentialState> p_successCallback, Action<AuthorizationErrorCode> p_callbackError)
    {
        Debug.Log("### Check Credential Status " + p_appleUserId);
        // An empty id skips the request entirely, so neither callback runs. A null id still passes
        // this test.
        if (p_appleUserId != string.Empty)
        {
            _appleAuthManager.GetCredentialState(
            p_appleUserId, 
            p_successCallback,
            error =>
            {
                // The raw error is turned into an AuthorizationErrorCode before it is logged and
                // handed to the error callback.
                var authorizationErrorCode = error.GetAuthorizationErrorCode();
                Debug.Log("Error while trying to get credential state " + authorizationErrorCode + " " + error);
                p_callbackError?.Invoke(authorizationErrorCode);
            });
        }
    }

    public void AttemptQuickLogin(Action<bool> p_callback)
    {
        // Only success or failure comes back. The credential does not go through SetupAppleData,
        // so nothing in PlayerPrefs changes.
        var quickLoginArgs = new AppleAuthQuickLoginArgs();

        this._appleAuthManager.QuickLogin(
        quickLoginArgs,
        credential =>
        {
            p_callback?.Invoke(true);
        },
        error =>
        {
            p_callback?.Invoke(false);
        });
    }

    public void SignInWithApple(EventHandler<OnAppleLogInFinishEventArgs> p_callbackFinish)
    {
        // Asks for email and full name. SetupAppleData treats both as optional and falls back to
        // cached values when they are absent.
        var loginArgs = new AppleAuthLoginArgs(LoginOptions.IncludeEmail | LoginOptions.IncludeFullName);

        // Starts as an empty account. A credential that is not an Apple ID credential therefore
        // still yields a non-null LoginData with ErrorType NONE.
        AppleAccountObject __loginData = new AppleAccountObject();

        OnAppleLogInFinishEventArgs __ooALIFEA = new OnAppleLogInFinishEventArgs();

        this._appleAuthManager.LoginWithAppleId(
            loginArgs,
            credential =>
            {
                var appleIdCredential = credential as IAppleIDCredential;
                if (appleIdCredential != null)
                {
                    __loginData = SetupAppleData(appleIdCredential);
                }

                Debug.Log("#### SIGNINWITHAPPLE LOGINDATA " + __loginData.Email + "Apple id " + __loginData.AppleId);

                __ooALIFEA.ErrorType = RequestErrorType.NONE;
                __ooALIFEA.LoginData = __loginData;

                // The sender argument is null, so listeners read only the event args.
                p_callbackFinish?.Invoke(null, __ooALIFEA);
            },
            error =>
            {
                var authorizationErrorCode = error.GetAuthorizationErrorCode();
                // On failure, listeners get ErrorType ERROR and a null LoginData.
                __ooALIFEA.ErrorType = RequestErrorType.ERROR;
                __ooALIFEA.LoginData = null;

                p_callbackFinish?.Invoke(null, __ooALIFEA);
            });
    }

    private AppleAccountObject SetupAppleData(ICredential receivedCredential)
    {
        var appleIdCredential = receivedCredential as IAppleIDCredential;
        Debug.Log("SET UP APPLE DATA");

        AppleAccountObject __returnApple = new AppleAccountObject();

        if (appleIdCredential != null)
        {
            __returnApple.CredentialState = appleIdCredential.State;

            /// Token consisting in a JSON Web Token (JWT). It encapsulates the
            /// information Apple uses to ensure the validity of the authentication.
            /// It is the only string that the server needs as part of the information
            /// to setup a session.
            if (appleIdCredential.IdentityToken != null)
            {
                string identityToken = System.Text.Encoding.UTF8.GetString(
                        appleIdCredential.IdentityToken, 0, appleIdCredential.IdentityToken.Length);

                __returnApple.IdentityToken = identityToken;

                // The token's sub claim wins, and the credential's User is used only when
                // DecodeJWT returns null. If IdentityToken itself is null, AppleId is not set
                // here.
                __returnApple.AppleId = DecodeJWT(identityToken);
                if (__returnApple.AppleId == null)
                {
                    __returnApple.AppleId = appleIdCredential.User;
                }
            }

            /// Authorization code consisting in a JSON Web Token (JWT). It encapsulates
            /// the information Apple uses to ensure the validity of the authentication.
            /// You may provide this token to appropriate over-the-air services to redeem
            /// for an access token
            if (appleIdCredential.AuthorizationCode != null)
            {
                string authorizationCode = System.Text.Encoding.UTF8.GetString(
                        appleIdCredential.AuthorizationCode, 0, appleIdCredential.AuthorizationCode.Length);

                __returnApple.AuthorizationCode = authorizationCode;
            }

            /// Scopes that the user granted your application for the current
            /// authorization.
            if (appleIdCredential.AuthorizedScopes != null)
            {
                __returnApple.AuthorizationScopes = appleIdCredential.AuthorizedScopes;
            }

            // This compares against the previously stored id before it is overwritten below, and a
            // different account drops the cached email and names. Example: with stored id A, new
            // id B and no email in the credential, Email becomes an empty string instead of A's
            // address.
            if (__returnApple.AppleId != PlayerPrefs.GetString(_AppleUserIdKey))
            {
                PlayerPrefs.DeleteKey(_AppleUserEmail);
                PlayerPrefs.DeleteKey(_AppleUserFirstName);
                PlayerPrefs.DeleteKey(_AppleUserLastName);
            }

            /// Email of the user
            /// Might return null in cases where the user did not allow your application
            /// to view their email
            if (appleIdCredential.Email != null)
            {
                __returnApple.Email = appleIdCredential.Email;
                PlayerPrefs.SetString(_AppleUserEmail, __returnApple.Email);
            }
            else
            {
                // Falls back to the cached email, or to an empty string if none is cached.
                __returnApple.Email = PlayerPrefs.GetString(_AppleUserEmail);
            }

            if (appleIdCredential.FullName != null)
            {
                // The name's own parts, whatever their order in the user's locale.
                __returnApple.FirstName = appleIdCredential.FullName.GivenName ?? string.Empty;
                __returnApple.LastName = appleIdCredential.FullName.FamilyName ?? string.Empty;

                // Stored even when empty, so a later credential without FullName reads back the
                // same values.
                PlayerPrefs.SetString(_AppleUserFirstName, __returnApple.FirstName);
                PlayerPrefs.SetString(_AppleUserLastName, __returnApple.LastName);
            }
            else
            {
                __returnApple.FirstName = PlayerPrefs.GetString(_AppleUserFirstName);
                __returnApple.LastName = PlayerPrefs.GetString(_AppleUserLastName);
            }

            // Written after the comparison above, which needs the previous id. Moving it earlier
            // would stop the cache from being cleared when the account changes.
            PlayerPrefs.SetString(_AppleUserIdKey, __returnApple.AppleId);
        }
        else
        {
            Debug.LogError("SET UP APPLE DATA appleIdCredential is NULL");
        }

        Debug.Log("AFTER SET UP APPLE DATA " + __returnApple.AppleId + " " + __returnApple.FirstName + " " + __returnApple.Email);

        return __returnApple;
    }

    public event Action onSignInRevoke;

    /// <summary>
    /// Reads the payload, which is the second of the token's dot-separated parts, as base64url. It
    /// maps '-' and '_' back to '+' and '/' and restores the '=' padding before decoding. Returns
    /// null when the token has fewer than three parts.
    /// </summary>
    private string DecodeJWT(string token)
    {
        var splits = token.Split('.');
        if (splits.Length > 2)
        {
            var body = splits[1].Replace('-', '+').Replace('_', '/');

            // Pad out the base64 if required
            var padding = 4 - body.Length % 4;
            // Example: a 10-character body gives 4 - 2 = 2, so '==' is appended. A 12-character
            // body gives 4, which means it is already aligned, so nothing is added.
            if (padding < 4)
            {
                body += new string('=', padding);
            }

            var data = Convert.FromBase64String(body);

            var json = System.Text.Encoding.ASCII.GetString(data);
            var obj = JSON.Parse(json);
            // Any field supported by Apple can be queried from the root object,
            // see https://developer.apple.com/documentation/signinwithapplerestapi/tokenresponse/id_token
            var userId = (string)obj["sub"];
            return userId;
        }
        return null;
    }

    private void Update()
    {
        if (this._appleAuthManager != null)
        {
            // Pumps the manager once per frame, and its pending results reach the callbacks above
            // through this call.
            this._appleAuthManager.Update();
        }
    }

    public bool EnableAppleSignIn()
    {
        // Returns false regardless of platform or initialization.
        return false;
    }
}
