/*
 * Lists the results of a request that can be shown to the user; None means success.
 */
namespace briraTix.Dalnodex.Enum
{
    /// <summary>
    /// Result of a request and the message GuiManager shows for it; None means success, nothing to show.
    /// </summary>
    public enum DisplayableMessage
    {
        None,
        ConnnectionTimeOut,
        NoConnection,
        ConnectionEstablished,
        SocialNetworkLoginFailure,
        EmailNotAuthorized,
        PlatformNotSupported,
        ResetPassword,
        EmailNotFound,
        EmailAlreadyInUseBySocialMediaAccount,
        EmailPasswordMismatch,
        EmailAutoLoginFailure,
        NoConnectionNoUser,
        PasswordChanged,
        ChangePasswordFailure,
        ChangePasswordMissmatch,
        NewPasswordSameAsOldPassword,
        DownloadMidiFailure,
        GetDownloadLinkFailure,
        InvalidMidiFailure,
        ClickSongError,
        GetChordsFailure,
        MonetizationNotInitialized,
        GetPointsBalanceFailure,
        NoAdReady,
        RewardsInquiryFailed,
        AdwatchNotCompletedFailure,
        CreditUserAdwatchFailure,
        CreditUserAdwatchInformServerFailure,
        StorePurchaseError,
        PurchaseValidationError,
        FraudDetectedError,
        NoCreditToBuySong,
        /// <summary>
        /// The members take implicit values in declaration order, from None as 0 to CannotPlayVideo
        /// as 33, so inserting or reordering a member shifts the numbers of the members after it.
        /// </summary>
        CannotPlayVideo
    }
}
