// Stand-in for the Sign in with Apple plug-in (AppleAuth and its Enums, Interfaces, Native and Extensions
// namespaces). Apple's sign-in exists only on Apple's platforms, so this one reports the platform
// unsupported, and a manager made anyway answers every call with an error, delivered on its Update pump.
using System;
using System.Collections.Generic;
using AppleAuth.Enums;
using AppleAuth.Interfaces;

namespace AppleAuth.Enums
{
    public enum AuthorizationErrorCode
    {
        Unknown = 1000,
        Canceled = 1001,
        InvalidResponse = 1002,
        NotHandled = 1003,
        Failed = 1004
    }

    public enum CredentialState
    {
        Revoked = 0,
        Authorized = 1,
        NotFound = 2
    }

    [Flags]
    public enum LoginOptions
    {
        None = 0,
        IncludeFullName = 1,
        IncludeEmail = 2
    }
}

namespace AppleAuth.Interfaces
{
    public interface IAppleError
    {
        int Code { get; }
    }

    public interface IPersonName
    {
        string GivenName { get; }

        string FamilyName { get; }
    }

    public interface ICredential
    {
        string User { get; }
    }

    public interface IAppleIDCredential : ICredential
    {
        byte[] IdentityToken { get; }

        byte[] AuthorizationCode { get; }

        string State { get; }

        string[] AuthorizedScopes { get; }

        IPersonName FullName { get; }

        string Email { get; }
    }

    public interface IPayloadDeserializer
    {
    }
}

namespace AppleAuth.Native
{
    public class PayloadDeserializer : IPayloadDeserializer
    {
    }
}

namespace AppleAuth.Extensions
{
    public static class AppleErrorExtensions
    {
        public static AuthorizationErrorCode GetAuthorizationErrorCode(this IAppleError error)
        {
            return Enum.IsDefined(typeof(AuthorizationErrorCode), error.Code) ? (AuthorizationErrorCode)error.Code : AuthorizationErrorCode.Unknown;
        }
    }
}

namespace AppleAuth
{
    public struct AppleAuthLoginArgs
    {
        public readonly LoginOptions Options;

        /// <summary>
        /// The nonce and state are dropped here, while the plug-in's struct keeps them in its Nonce
        /// and State fields.
        /// </summary>
        public AppleAuthLoginArgs(LoginOptions options, string nonce = null, string state = null)
        {
            this.Options = options;
        }
    }

    public struct AppleAuthQuickLoginArgs
    {
    }

    public interface IAppleAuthManager
    {
        void QuickLogin(AppleAuthQuickLoginArgs quickLoginArgs, Action<ICredential> successCallback, Action<IAppleError> errorCallback);

        void LoginWithAppleId(AppleAuthLoginArgs loginArgs, Action<ICredential> successCallback, Action<IAppleError> errorCallback);

        void GetCredentialState(string userId, Action<CredentialState> successCallback, Action<IAppleError> errorCallback);

        void SetCredentialsRevokedCallback(Action<string> credentialsRevokedCallback);

        void Update();
    }

    public class AppleAuthManager : IAppleAuthManager
    {
        private readonly Queue<Action> pending = new Queue<Action>();

        /// <summary>
        /// The deserializer is ignored, unlike in the plug-in's manager, which keeps it to read the
        /// native replies.
        /// </summary>
        public AppleAuthManager(IPayloadDeserializer payloadDeserializer)
        {
        }

        public static bool IsCurrentPlatformSupported
        {
            get { return false; }
        }

        public void QuickLogin(AppleAuthQuickLoginArgs quickLoginArgs, Action<ICredential> successCallback, Action<IAppleError> errorCallback)
        {
            this.Fail(errorCallback);
        }

        public void LoginWithAppleId(AppleAuthLoginArgs loginArgs, Action<ICredential> successCallback, Action<IAppleError> errorCallback)
        {
            this.Fail(errorCallback);
        }

        public void GetCredentialState(string userId, Action<CredentialState> successCallback, Action<IAppleError> errorCallback)
        {
            this.Fail(errorCallback);
        }

        /// <summary>
        /// No credential can be revoked where none is ever given, so the callback is never called.
        /// </summary>
        public void SetCredentialsRevokedCallback(Action<string> credentialsRevokedCallback)
        {
        }

        /// <summary>
        /// Delivers the answers of earlier calls, as the plug-in's per-frame pump does.
        /// </summary>
        public void Update()
        {
            while (this.pending.Count > 0)
            {
                this.pending.Dequeue()();
            }
        }

        private void Fail(Action<IAppleError> errorCallback)
        {
            this.pending.Enqueue(() => errorCallback?.Invoke(new Unsupported()));
        }

        private sealed class Unsupported : IAppleError
        {
            public int Code
            {
                get { return (int)AuthorizationErrorCode.NotHandled; }
            }

            public override string ToString()
            {
                return "Sign in with Apple is not supported on this platform.";
            }
        }
    }
}
