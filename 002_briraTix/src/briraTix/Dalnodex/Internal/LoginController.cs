/*
 * Turns login, account and sync requests from the UI into calls on LoginInterface and DataManager,
 * and reports each outcome by posting events rather than returning it. Email, social, auto and
 * offline logins and new-user creation all end in OnLoginResult. It picks the events, stored
 * preferences and follow-up requests from the LoginResults value and the LoginData's LoginType.
 * Injected event objects are shared instances whose fields are overwritten just before each post.
 * RequestSyncData starts Sync only when online and idle; Sync raises the sync blocker and shortens
 * the internet-check interval, and its callbacks, or an internet drop while it runs, end in
 * FinishedSync, which restores both and opens the main panel.
 */
using System;
using AppleAuth.Enums;
using UnityEngine;
using briraTix.Login;
using briraTix.Dalnodex.DataAccess;
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Ui;
using briraTix.Dalnodex.Utilities;
using briraTix.Dalnodex.Utilities.Annotations;
namespace briraTix.Dalnodex.Internal
{
    public class LoginController : BaseController
    {        
        /// <summary>
        /// Taken from LoginInterface.Instance once, in the constructor. Login, logout, sync and
        /// legal-text calls go through it, while the reset, resend and create-user methods reach
        /// LoginInterface.Instance directly.
        /// </summary>
        private readonly LoginInterface loginInterface;

        /// <summary>
        /// These injected event instances are reused for every post, so each method sets their
        /// fields right before PostEvent and a listener sees only the latest values.
        /// </summary>
        [Inject]
        public OnUserLoginFailure OnUserLoginFailure { get; internal set; }
        [Inject]
        public OnSendDisplayableMessage OnSendDisplayableMessage { get; internal set; }
        [Inject]
        public OnSendNewUserNameQuality OnSendNewUserNameQuality { get; internal set; }
        [Inject]
        public OnNewUserRequest OnNewUserRequest { get; internal set; }
        [Inject]
        public OnUserImageDownloaded OnUserImageDownloaded { get; internal set; }
        [Inject]
        public OnSendLegalText OnSendLegalText { get; internal set; }

        /// <summary>
        /// Set only by RequestAutoLogin for Facebook auto logins; nothing else in this class reads
        /// it.
        /// </summary>
        private FacebookConnector _facebookConnector;

        private AppleSignInConnector _appleConnector;



        public LoginController()
        {
            loginInterface = LoginInterface.Instance;

            // Plain assignment replaces any handler ExternalDataManager held, so the most recently
            // built controller receives timeouts. The lambda reads OnSendDisplayableMessage when a
            // timeout fires, not now, so injection only has to be done by then. The timed-out URL
            // travels as the message Data.
            ExternalDataManager.OnTimeOut = (p_url) =>
            {
                OnSendDisplayableMessage.TheMessage = DisplayableMessage.ConnnectionTimeOut;
                OnSendDisplayableMessage.Data = p_url;
                PostEvent(OnSendDisplayableMessage);
            };

        }
        public bool UserLoggedIn()
        {
            return (loginInterface.UserLoggedIn);
        }
        //======================================== login functions ========================================

        public void RequestAutoLogin(string p_email, string p_password, SocialNetwork p_whichNetwork, string p_notificationId)
        {
            // Stays empty unless the Apple branch fills it; the LoginData below copies whatever
            // value it holds at the moment that object is built.
            string __appleId = string.Empty;
            
            // With no connection the method returns without calling OnLoginResult or posting
            // anything, so the caller gets no login result at all.
            if (!DataManager.Instance.VerifyInternetConnection())
            {
                return;
            }

            if (p_whichNetwork != SocialNetwork.NONE)
            {
                if (p_whichNetwork == SocialNetwork.FACEBOOK)
                {
                    _facebookConnector = FacebookConnector.instance;
                    if( !_facebookConnector.isInitialized)
                    {
                        // The empty callback means nothing waits on initialization; AutoLogin
                        // below is called whether or not it has finished.
                        _facebookConnector.StandaloneAInitialize(() => { });
                        Debug.Log("Initialized Facebook connector for standalone.");
                    }

                }
                else if (p_whichNetwork == SocialNetwork.APPLE)
                {
                   __appleId = AppleSignInConnector.instance.GetAppleId();
                    AppleSignInConnector.instance.Initialize((p_success) =>
                    {
                        Debug.Log("apple Sign In Initialized " + p_success + " apple id "+ __appleId);
                        if(p_success)
                        {
                            // A credential check that succeeds only logs. On failure the user goes
                            // through Sign in with Apple again, and a returned AppleId overwrites
                            // __appleId.
                            AppleSignInConnector.instance.CheckCredentialStatusForUserId(__appleId, (obj) =>
                            {
                                Debug.Log("apple Credential State sucess ");
                                
                            }, (error) =>
                            {
                                Debug.Log("#### apple Credential State FAILED ");
                                AppleSignInConnector.instance.SignInWithApple((p_source,p_logInEventArgs) =>
                                {
                                    if (p_logInEventArgs.LoginData != null)
                                    {
                                        __appleId = p_logInEventArgs.LoginData.AppleId;
                                        Debug.Log("AFTER APPLE SIGN IN" + p_logInEventArgs.LoginData.Email + " fname " + p_logInEventArgs.LoginData.FirstName + " " + p_logInEventArgs.LoginData.LastName);

                                    }
                                    else
                                    {
                                        Debug.Log("APPLE Sign In Failure");
                                    }
                                    
                                });

                            });
                        }               

                    });

                }

            }

            // Auto login sends every stored field, including the notification ID and Apple ID,
            // which the interactive paths in RequestLogin leave out.
            loginInterface.AutoLogin(new LoginData {LoginType = LoginType.AUTO, Email = p_email, SocialNetwork = p_whichNetwork, NotificationId = p_notificationId, Password  = p_password, AppleID = __appleId}, OnLoginResult);
        }
        
        public void RequestLogin(string p_email, string p_password, SocialNetwork p_whichNetwork, string p_notificationId)
        {
            // Social logins send only the email and network, and email logins only the email and
            // password. Neither sets NotificationId, so the notification registration in
            // OnLoginResult is skipped for them.
            if (p_whichNetwork != SocialNetwork.NONE)
            {
                loginInterface.SocialNetworkLogin(new LoginData { LoginType = LoginType.SOCIAL_NETWORK, Email = p_email, SocialNetwork = p_whichNetwork }, OnLoginResult);
            }
            else
            {
                loginInterface.EmailLogin(new LoginData {LoginType = LoginType.EMAIL, Email = p_email, Password = p_password}, OnLoginResult);
            }
        }

        public void RequestOfflineLogin()
        {
            // Offline login needs a previously stored email. With none, the user gets the failure
            // event plus a NoConnection message.
            if (!string.IsNullOrEmpty(AutoLoginData.LastEmailUsed))
            {
                loginInterface.OfflineLogin(new LoginData { LoginType = LoginType.OFFLINE }, OnLoginResult);
            }
            else
            {
                PostEvent(OnUserLoginFailure);

                OnSendDisplayableMessage.TheMessage = DisplayableMessage.NoConnection;
                PostEvent(OnSendDisplayableMessage);
            }
        }


        //========================================= Login call back ============================================

        private void OnLoginResult(LoginResults results, UserProfile userData, LoginData loginData)
        {
            // A result with no case here falls through the switch and does nothing.
            switch (results)
            {
                case LoginResults.Success:
                    {
                        // Interactive logins store the last social network, so auto and offline
                        // logins leave the stored value unchanged.
                        if (loginData.LoginType == LoginType.EMAIL || loginData.LoginType == LoginType.NONE || loginData.LoginType == LoginType.SOCIAL_NETWORK)
                        {
                            PlayerPreferencesManager.LastLoginSocialNetwork = loginData.SocialNetwork;
                        }

                        PostEvent(new OnUserLoginSuccess());

                        // Offline success only asks for locally stored songs. It skips saving
                        // credentials, setting the cached profile, notification registration and
                        // the version check.
                        if(loginData.LoginType == LoginType.OFFLINE)
                        {
                            PostEvent(new OnRequestLocalStoredSongs());
                        }
                            
                        else
                        {
                            // Auto logins already came from stored credentials, so only email and
                            // social successes overwrite them for the next auto login.
                            if (loginData.LoginType != LoginType.AUTO)
                            {
                                AutoLoginData.Set(loginData.Email, loginData.Password, loginData.SocialNetwork);
                            }

                            UserProfileFC.Instance.Set(userData, null);
                            // The notification ID is sent once per email. The registered flag is
                            // written only from the submit callback, so until that callback runs,
                            // later logins submit again.
                            if (!string.IsNullOrEmpty(loginData.NotificationId) && !PlayerPreferencesManager.HasUserRegisteredForNotifications(userData.Email))
                            {
                                DataManager.Instance.SubmitNotificationID(userData, loginData.NotificationId,
                                    delegate
                                    {
                                        PlayerPreferencesManager.SetUserRegisteredFroNotifications(userData.Email);
                                    });
                            }

                            if(userData.ShouldUpdateVersion)
                                PostEvent(new OnRequestCheckVersionUpdateAvailable());
                            
                        }
                    }
                    break;

                case LoginResults.Failure:
                    {
                        Debug.LogError("Email  loginResults [Failure] " + loginData.Email);

                        PostEvent(OnUserLoginFailure);

                        // The message depends on the login type and on whether the connection is
                        // up right now, so a failure while offline and a rejected login can read
                        // differently.
                        OnSendDisplayableMessage.TheMessage = loginData.GetFailureMessageForLoginType(DataManager.Instance.VerifyInternetConnection());
                        PostEvent(OnSendDisplayableMessage);
                    }
                    break;

                case LoginResults.Cancelled:
                    {
                        // A cancelled login posts only the failure event, with no message for the
                        // user.
                        Debug.LogWarning("Social loginResults [Cancelled]");

                        PostEvent(OnUserLoginFailure);
                    }
                    break;

                // A new user gets the same notification registration as a successful login, but no
                // stored credentials and no cached profile.
                case LoginResults.NewUser:
                    {
                        // show create a user panel
                        OnNewUserRequest.WhichSocialNetwork = loginData.SocialNetwork;
                        OnNewUserRequest.UserProfile = userData;

                        PostEvent(OnNewUserRequest);

                        if (!string.IsNullOrEmpty(loginData.NotificationId) &&
                            !PlayerPreferencesManager.HasUserRegisteredForNotifications(userData.Email))
                        {
                            DataManager.Instance.SubmitNotificationID(userData, loginData.NotificationId, delegate
                            {
                                PlayerPreferencesManager.SetUserRegisteredFroNotifications(userData.Email);
                            });
                        }

                    }
                    break;

                case LoginResults.UserDoesNotExist:
                    {
                        PostEvent(OnUserLoginFailure);


                        OnSendDisplayableMessage.TheMessage = DisplayableMessage.SocialNetworkLoginFailure;
                        PostEvent(OnSendDisplayableMessage);
                    }
                    break;

                // NotAuthenticated and PlatformNotSupported show a message but post no
                // OnUserLoginFailure.
                case LoginResults.NotAuthenticated:
                    {
                        OnSendDisplayableMessage.TheMessage = DisplayableMessage.EmailNotAuthorized;
                        PostEvent(OnSendDisplayableMessage);
                    }
                    break;

                case LoginResults.PlatformNotSupported:
                    {
                        OnSendDisplayableMessage.TheMessage = DisplayableMessage.PlatformNotSupported;
                        PostEvent(OnSendDisplayableMessage);
                    }
                    break;
            }

        }

        //======================================= on submit functions =========================================

        public void ResetEmailPassword(string p_email)
        {
            LoginInterface.Instance.ResetEmailPassword(p_email);
        }

        public void ResendAuthEmail(string p_email)
        {
            LoginInterface.Instance.ResendAuthEmail(p_email);
        }

        public void CheckEmailForAvailablity(string p_emailToCheckForAvailabilityString)
        {
            // A profile found for the email means it is already in the system. The failure
            // callback posts the same event with a null UserProfile, which is the only thing that
            // tells the two outcomes apart.
            Action<UserProfile> getSucess = (UserProfile p_userProfile) =>
            {
                //the username/email is already in the system
                OnSendNewUserNameQuality.EmailToCheck = p_emailToCheckForAvailabilityString;
                OnSendNewUserNameQuality.UserProfile = p_userProfile;
                PostEvent(OnSendNewUserNameQuality);
            };

            Action<bool> getFailure = (bool TofF) =>
            {
                OnSendNewUserNameQuality.EmailToCheck = p_emailToCheckForAvailabilityString;
                OnSendNewUserNameQuality.UserProfile = null;
                PostEvent(OnSendNewUserNameQuality);
            };

            UserProfileFC.Instance.Get(p_emailToCheckForAvailabilityString, getSucess, getFailure);
        }

        public void CreateNewEmailUser(string p_newEmail, string p_firstName, string p_lastName, string p_password)
        {
            // The result goes through OnLoginResult like any login, so a NewUser or Success reply
            // reaches the same events.
            LoginInterface.Instance.CreateNewUser(p_newEmail, p_firstName, p_lastName, p_password, OnLoginResult);
        }

        public void ChangePassword(string p_curPSWD, string p_newPSWD)
        {
            // The callback's DisplayableMessage is shown as is, whether it reports success or
            // failure.
            DataManager.Instance.ChangePassword(CurrentUserProfile, p_curPSWD, p_newPSWD, delegate (DisplayableMessage success)
            {
                OnSendDisplayableMessage.TheMessage = success;
                PostEvent(OnSendDisplayableMessage);
            });
        }

        public void RequestUserImage(UserProfile p_userProfile)
        {
            // p_userProfile must not be null. With no PhotoUrl, or a download that reports
            // failure, no event is posted.
            if (!string.IsNullOrEmpty(p_userProfile.PhotoUrl))
            {
                DataManager.Instance.GetImageFromWeb(p_userProfile.PhotoUrl, delegate(bool p_success, string p_userPhotoUrl, Texture2D p_texture2d)
                {
                    if (p_success)
                    {
                        OnUserImageDownloaded.UserImage = p_texture2d;
                        PostEvent(OnUserImageDownloaded);
                    }
                });
            }
        }

        public UserProfile CurrentUserProfile
        {
            get
            {
                // Read from GuiManager's profile, not from UserProfileFC, which OnLoginResult
                // fills.
                return MonoBehaviourSingleton<GuiManager>.Instance.UserProfile;
            }
        }
        

        public void RequestLogout()
        {
            loginInterface.LogOut();
        }
        
        public void RequestLegalTextAndId()
        {
            loginInterface.LatestLegalText((p_legalText, p_legalTextId) =>
            {
                OnSendLegalText.LegalText = p_legalText;
                PostEvent(OnSendLegalText);
            }); 
        }
        public void RequestSyncData()
        {
            
            // Sync starts only when online and when none is already running. Otherwise
            // FinishedSync(false) still runs the teardown and opens the main panel.
            if (!DataManager.Instance.OfflineMode && 
                !DataManager.Instance.syncInProgress)
            {
                Debug.Log(" #### GET VERSION NUMBER " + Utilities.Utilities.GetVersionNumber());
                DataManager.Instance.IsAboveMinimumRunningVersion(Utilities.Utilities.GetVersionNumber(), (confirm) =>
                {


                     // A version below the minimum shows ForceUpdatePanel and never calls
                     // FinishedSync. The blocker and syncInProgress were not set on this path, so
                     // nothing is left raised.
                     if (confirm)
                     {
                         Sync();
                     }
                     else
                     {
                        ForceUpdatePanel.Show();
                     }

                });
            }
            else
            {
                FinishedSync(false);
            }
        }



        private void Sync()
        {
            // The internet check uses an interval of 5 during sync; FinishedSync puts it back to
            // 20.
            MonoBehaviourSingleton<GuiManager>.Instance.ResetInternetLoopAndSetInterval(5);
            MonoBehaviourSingleton<Blocker>.Instance.SetSyncBlocker(true);
            DataManager.Instance.syncInProgress = true;

            // A dropped connection ends the sync as failed through HandleInternetDown;
            // FinishedSync unsubscribes it again.
            DataManager.Instance.OnFindInternetDown += HandleInternetDown;
            // The free-subscription end date and the stored-song limit are saved when they arrive.
            // The sync does not wait for them before finishing.
            DataManager.Instance.GetFreeSubscriptionEndData( (bool sucess, DateTime dateTime) =>
            {
                if(sucess)
                {
                    PlayerPreferencesManager.SaveSubscriptionFreeEndDate(dateTime);
                }
                
            });

            DataManager.Instance.GetMaxStoredSongs((bool sucess, int maxSongs) =>
            {
                if(sucess)
                {
                    PlayerPreferencesManager.SaveMaxStoredSongs(maxSongs);
                }

            });
            

            loginInterface.SyncData((sucess) =>
            {
                if (sucess)
                {
                    // Class info is requested last, only after SyncData succeeded, and its
                    // callback's result decides the value passed to FinishedSync.
                    PostEvent(new OnRequestClassInfoDataForUser
                    {
                        finishCallback = (successDownloadingClasses) =>
                        {
                            if (successDownloadingClasses)
                            {
                                FinishedSync(true);
                            }
                            else
                            {
                                FinishedSync(false);
                            }
                        }
                    });     //Request this last
                }
                else
                {
                    Debug.Log("FINISH LOADING CLASSES 2 error");
                    FinishedSync(false);
                }
            });
        }

        private void HandleInternetDown()
        {
            FinishedSync(false);
        }

        private void FinishedSync(bool success)
        {
            // Success and failure tear down the same way. The in-progress flag is cleared, the
            // blocker dropped, the internet-down handler unsubscribed and the 20 interval restored
            // before the main panel opens.
            DataManager.Instance.syncInProgress = false;
            PostEvent(new OnSyncFinished());

            //clear mnk  sync progress
            MonoBehaviourSingleton<Blocker>.Instance.SetSyncBlocker(false);

            DataManager.Instance.OnFindInternetDown -= HandleInternetDown;
            MonoBehaviourSingleton<GuiManager>.Instance.ResetInternetLoopAndSetInterval(20);
            PostEvent(new OnUserLoginSuccessOpenMainPanel());
        }

        public void SyncUserSongsStatistics(OnGetUserSongsStatisticsFinished message)
        {
            // Copies the statistics onto GuiManager's profile before the user panel re-reads them.
            MonoBehaviourSingleton<GuiManager>.Instance.UserProfile.UserSongsStatisticsStatus = message.ListWeekStatusData;
            MonoBehaviourSingleton<GuiManager>.Instance.UserProfile.StatisticsUpdated = message.StatisticsUpdated;
            MonoBehaviourSingleton<GuiManager>.Instance.GetPanel<UserPanel>(PanelType.UserPanel).
                InitializeSongsStatistics();
        }

    }
}
