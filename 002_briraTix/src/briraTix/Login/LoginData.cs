using briraTix.Dalnodex.Enum;

namespace briraTix.Login
{
    /// <summary>
    /// What one login request was made with; passed along with its result.
    /// </summary>
    public class LoginData
    {
        public string Email;
        public string Password;
        public LoginType LoginType;
        public SocialNetwork SocialNetwork;
        public string NotificationId;
        public string AppleID;

        /// <summary>
        /// Without a connection no user could be reached; otherwise the message names what was
        /// refused: the e-mail and password, the stored credentials or the social sign-in.
        /// </summary>
        public DisplayableMessage GetFailureMessageForLoginType(bool isConnected)
        {
            if (!isConnected || LoginType == LoginType.OFFLINE)
            {
                return DisplayableMessage.NoConnectionNoUser;
            }

            switch (LoginType)
            {
                case LoginType.EMAIL:
                    return DisplayableMessage.EmailPasswordMismatch;
                case LoginType.AUTO:
                    return DisplayableMessage.EmailAutoLoginFailure;
                default:
                    return DisplayableMessage.SocialNetworkLoginFailure;
            }
        }
    }
}
