/*
 * Runs login and logout for email, Facebook and Apple accounts through one lazily created
 * instance. Each path stores the resulting profile in GuiManager's UserProfile, which UserLoggedIn
 * reads, and reports a LoginResults value, the profile and the LoginData to the caller's callback.
 * Server calls go through DataManager and UserProfileFC. Social logins first build a provisional
 * profile from the provider's data, look it up on the server by provider id and create it there
 * when it is not found. NewUser becomes true only after a successful account creation and is
 * cleared by LogOut.
 */
using System;

using briraTix.Dalnodex.DataAccess;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Ui;
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Utilities;

namespace briraTix.Login
{
    public class LoginInterface
    {
        private static LoginInterface instance;
        public static LoginInterface Instance { get { return instance ?? (instance = new LoginInterface()); } }
        /// <summary>
        /// Assigned in SocialNetworkLogin before SocialFBLogin runs; SocialFBLogin and its cancel
        /// handler read it, so SocialFBLogin depends on that assignment happening first.
        /// </summary>
        FacebookConnector _facebookConnector=null; 



        public bool NewUser { get; private set; }


        /// <summary>
        /// True whenever GuiManager holds any profile, including a provisional one set by a social
        /// login before the server has answered.
        /// </summary>
        public bool UserLoggedIn { get { return MonoBehaviourSingleton<GuiManager>.Instance.UserProfile != null; } }

        public void LogOut()
        {

            // Clears the stored auto-login data, then ends the Facebook session only when the
            // connector reports one.
            AutoLoginData.Clear();

            if (FacebookConnector.instance.isLoggedIn)
            {
                FacebookConnector.instance.Logout();
            }


            MonoBehaviourSingleton<GuiManager>.Instance.UserProfile = null;
            NewUser = false;
            PlayerPreferencesManager.UserLoggedOut = true;
        }

        public void CreateNewUser(string p_newEmail, string p_firstName, string p_lastName, string p_password, Action<LoginResults, UserProfile, LoginData> onLoginComplete = null)
        {
            var newProfile = new UserProfile
            {
                FirstName = p_firstName,
                LastName = p_lastName,
                Email = p_newEmail,
                Password = p_password
            };

            // The account is first created on the server; only on success is it logged in by email
            // with the same credentials, and the caller then hears once, from that login's result.
            UserProfileFC.Instance.Create(newProfile, (success) =>
            {
                // On failure the stored profile is cleared and the callback gets Failure with a
                // LoginData holding only the email.
                MonoBehaviourSingleton<GuiManager>.Instance.UserProfile = success ? newProfile : null;
                NewUser = success;
                if (success)
                {
                    var loginData = new LoginData
                    {
                        Email = p_newEmail,
                        Password = p_password,
                        LoginType = LoginType.EMAIL,
                        SocialNetwork = SocialNetwork.NONE
                    };

                    EmailLogin(loginData, (p_results, p_profile, p_loginData) =>
                    {
                        // EmailLogin passes a null profile on failure, so a created account whose
                        // login then fails leaves UserProfile null while NewUser stays true.
                        MonoBehaviourSingleton<GuiManager>.Instance.UserProfile = p_profile;
                        if (p_results == LoginResults.Success)
                        {
                            loginData = p_loginData;
                            // Records that the last successful login used no social network.
                            PlayerPreferencesManager.LastLoginSocialNetwork = SocialNetwork.NONE;
                        }
                        onLoginComplete?.Invoke(p_results, MonoBehaviourSingleton<GuiManager>.Instance.UserProfile, p_loginData);
                    });
                }
                else
                    onLoginComplete?.Invoke(LoginResults.Failure, MonoBehaviourSingleton<GuiManager>.Instance.UserProfile, new LoginData { Email = p_newEmail });
            });
        }
        public void OfflineLogin(LoginData p_loginData, Action<LoginResults, UserProfile, LoginData> onLoginComplete = null)
        {
            UserProfileFC.Instance.Get(AutoLoginData.LastEmailUsed, (UserProfile foundProfile) =>
            {
                MonoBehaviourSingleton<GuiManager>.Instance.UserProfile = foundProfile;
                onLoginComplete?.Invoke(LoginResults.Success, MonoBehaviourSingleton<GuiManager>.Instance.UserProfile, p_loginData);
            }
            , (bool success) =>
            {
                // The failure callback's bool is ignored; every failure becomes Failure with a
                // null profile.
                onLoginComplete?.Invoke(LoginResults.Failure, null, p_loginData);
            });
        }
        public void AutoLogin(LoginData p_loginData, Action<LoginResults, UserProfile, LoginData> onLoginComplete = null)
        {
            Action<bool , UserProfile> p_autoLoginResponse = (bool p_loginSucess, UserProfile p_userProfile) =>
            {
                if(p_loginSucess)
                {
                    MonoBehaviourSingleton<GuiManager>.Instance.UserProfile = p_userProfile;
                    onLoginComplete?.Invoke(LoginResults.Success, MonoBehaviourSingleton<GuiManager>.Instance.UserProfile, p_loginData);
                }
                else
                {
                    UnityEngine.Debug.LogError("Email Login OnFailure");
                    onLoginComplete?.Invoke(LoginResults.Failure, null, p_loginData);
                }
              
            };

            // Chooses the server call by stored network: NONE logs in with email and password,
            // FACEBOOK with the id taken from the email, and any other value with AppleID.
            if (p_loginData.SocialNetwork == SocialNetwork.NONE)
            {
                DataManager.Instance.LoginEmail(p_loginData.Email, p_loginData.Password, p_autoLoginResponse);
            }
            else if (p_loginData.SocialNetwork == SocialNetwork.FACEBOOK)
            {
                // Removing the Facebook mail suffix leaves the id that LoginSocial looks up;
                // p_loginData.Email itself is changed, so the callback receives the stripped
                // value.
                p_loginData.Email = p_loginData.Email.Replace("@facebook.com", "");
                DataManager.Instance.LoginSocial(p_loginData.SocialNetwork, p_loginData.Email.Replace("@facebook.com", ""), p_autoLoginResponse);
            }
            else
            {
                UnityEngine.Debug.Log(" Login Interface auto Login Apple Sign In " + p_loginData.Email);

                DataManager.Instance.LoginSocial(p_loginData.SocialNetwork, p_loginData.AppleID, p_autoLoginResponse);
            }
        }

        public void EmailLogin(LoginData p_loginData, Action<LoginResults, UserProfile, LoginData> onLoginComplete)
        {
            // onLoginComplete is invoked without a null check here, so unlike the other login
            // methods a callback must be supplied.
            Action<bool, UserProfile> p_loginResponse = (bool p_success, UserProfile p_profile) =>
            {
                if (p_success)
                {
                    MonoBehaviourSingleton<GuiManager>.Instance.UserProfile = p_profile;
                    onLoginComplete(LoginResults.Success, MonoBehaviourSingleton<GuiManager>.Instance.UserProfile, p_loginData);
                }
                else
                {
                    UnityEngine.Debug.LogError("Email Login OnFailure");
                    onLoginComplete(LoginResults.Failure, null, p_loginData);
                }
            };

            DataManager.Instance.LoginEmail(p_loginData.Email, p_loginData.Password, p_loginResponse);
        }


        public void SocialNetworkLogin(LoginData p_loginData, Action<LoginResults, UserProfile, LoginData> onLoginComplete = null)
        {
            Action<LoginResults> finishCallback = (loginResult) =>
            {
                // Maps the provider-level result to the caller's callback; Success copies the
                // stored profile's email into p_loginData, and values not listed, such as
                // PlatformNotSupported, produce no callback.
                switch (loginResult)
                {
                    case LoginResults.Success:
                        {
                            p_loginData.Email = MonoBehaviourSingleton<GuiManager>.Instance.UserProfile.Email;
                            onLoginComplete?.Invoke(LoginResults.Success, MonoBehaviourSingleton<GuiManager>.Instance.UserProfile, p_loginData);
                        }
                        break;
                    case LoginResults.UserDoesNotExist:
                        {
                            // Reached when the server has no account for the provider id: the
                            // provisional profile built from provider data is created on the
                            // server, and success marks NewUser and reports Success.
                            Action<bool> p_createNewResponse = (bool onCompletedTorF) =>
                            {
                                if (onCompletedTorF)
                                {
                                    NewUser = true;
                                    p_loginData.Email = MonoBehaviourSingleton<GuiManager>.Instance.UserProfile.Email;
                                    onLoginComplete?.Invoke(LoginResults.Success, MonoBehaviourSingleton<GuiManager>.Instance.UserProfile, p_loginData);
                                }
                                else
                                    onLoginComplete?.Invoke(LoginResults.Failure, MonoBehaviourSingleton<GuiManager>.Instance.UserProfile, p_loginData);
                            };

                            UserProfileFC.Instance.Create(MonoBehaviourSingleton<GuiManager>.Instance.UserProfile, p_createNewResponse);
                        }
                        break;
                    case LoginResults.Cancelled:
                        onLoginComplete?.Invoke(LoginResults.Cancelled, null, p_loginData);
                        break;
                    case LoginResults.Failure:
                        onLoginComplete?.Invoke(LoginResults.Failure, null, p_loginData);
                        break;
                    default:
                        break;
                }
            };

            // Only FACEBOOK and APPLE are handled; for any other network neither branch runs and
            // onLoginComplete is never called. The Facebook connector is initialised on demand
            // before SocialFBLogin runs.
            if (p_loginData.SocialNetwork == SocialNetwork.FACEBOOK)
            {
                _facebookConnector = FacebookConnector.instance;
                if (!_facebookConnector.isInitialized)
                {
                    _facebookConnector.StandaloneAInitialize(()=> 
                    {
                        SocialFBLogin(finishCallback);
                    });
                }
                else
                {
                    SocialFBLogin(finishCallback);
                }
            }
            if (p_loginData.SocialNetwork == SocialNetwork.APPLE)
            {
                UnityEngine.Debug.Log("Socail Apple Login");
                AppleSignInConnector.instance.Initialize((p_success) =>
                {
                    UnityEngine.Debug.Log("apple Sign In Initialized " + p_success);


                    if (p_success)
                    {
                        AppleSignInConnector.instance.SignInWithApple
                            ((p_source, p_logInEventArgs) =>
                            {
                                if (p_logInEventArgs.ErrorType == RequestErrorType.NONE)
                                {
                                    UnityEngine.Debug.Log($"apple Sign In Success { p_logInEventArgs.LoginData.Email } apple ID { p_logInEventArgs.LoginData.AppleId }");
                                    // Provisional profile from the Apple data, with the Apple id
                                    // as both profile guid and provider guid and the network's
                                    // enum value as text for ProviderGuid. It stays in GuiManager
                                    // when the server has no account, and it is what the
                                    // UserDoesNotExist branch creates.
                                    MonoBehaviourSingleton<GuiManager>.Instance.UserProfile = new UserProfile
                                    {
                                        ProfileGuid = p_logInEventArgs.LoginData.AppleId,
                                        FirstName = p_logInEventArgs.LoginData.FirstName,
                                        LastName = p_logInEventArgs.LoginData.LastName,
                                        Email = p_logInEventArgs.LoginData.Email,
                                        UserName = p_logInEventArgs.LoginData.Email,
                                        Location = "IN",
                                        TestUserFlag = 0,
                                        UserProvider = new UserProvider
                                        {
                                            ProviderGuid = ((int)SocialNetwork.APPLE).ToString(),
                                            Guid = p_logInEventArgs.LoginData.AppleId
                                        }
                                    };



                                    Action<bool, UserProfile> dataManagerResponese = (bool success, UserProfile userProfileData) =>
                                    {
                                        if (success)
                                        {
                                            UnityEngine.Debug.LogError("APPLE user EXISTS on server " + userProfileData.Email);
                                            MonoBehaviourSingleton<GuiManager>.Instance.UserProfile = userProfileData;
                                            finishCallback(LoginResults.Success);
                                        }
                                        else
                                        {
                                            UnityEngine.Debug.LogError("APPLE user does not exist on server ");
                                            finishCallback(LoginResults.UserDoesNotExist);
                                        }
                                    };

                                    // The server lookup is by Apple id; a found account replaces
                                    // the provisional profile before Success is reported.
                                    DataManager.Instance.LoginSocial(SocialNetwork.APPLE, p_logInEventArgs.LoginData.AppleId, dataManagerResponese);
                                }
                                else
                                {
                                    UnityEngine.Debug.Log("apple Sign In Failure");
                                    finishCallback?.Invoke(LoginResults.Failure);
                                }
                            });
                    }
                    else
                    {
                        // When Apple sign-in cannot initialise, the blocker is hidden here and the
                        // caller gets PlatformNotSupported directly, bypassing finishCallback.
                        UnityEngine.Debug.Log("apple Sign In Failure");
                        MonoBehaviourSingleton<Blocker>.Instance.Hide();
                        onLoginComplete?.Invoke(LoginResults.PlatformNotSupported, null, p_loginData);
                    }

                });

            }
        }

        private void SocialFBLogin(Action<LoginResults> onLoginComplete)
        {
            // While authorisation is being polled, the blocker's cancel button stops the poll and
            // hides the blocker; that handler does not call onLoginComplete.
            MonoBehaviourSingleton<Blocker>.Instance.EnableCancelButton(() =>
            {
                _facebookConnector.CancelPoolForAuthorizationProccess();
                MonoBehaviourSingleton<Blocker>.Instance.Hide();
            });

            // The poll reports a FacebookUser; null maps to Failure, while a user that is not
            // authenticated produces no callback at all.
            _facebookConnector.PoolForAuthorization((FacebookConnector.FacebookUser userData) =>
            {
                if (userData == null) { onLoginComplete(LoginResults.Failure); return; }
                if (userData.flg_authenticated)
                {
                    // Only the first two words of the name are used: "A B C" gives first name A
                    // and last name B, and a one-word name gets an empty last name. The username
                    // is the part of the email before '@'.
                    var nameSplit = userData.name.Split(' ');
                    string fName;
                    string lName;
                    string username = userData.email.Split('@')[0];
                    if (nameSplit.Length > 1)
                    {
                        fName = nameSplit[0];
                        lName = nameSplit[1];
                    }
                    else
                    {
                        fName = nameSplit[0];
                        lName = "";
                    }
                    // Unlike the Apple path, this provisional profile also records the current
                    // version in NewestVersion and LastNewestVersion.
                    MonoBehaviourSingleton<GuiManager>.Instance.UserProfile = new UserProfile
                    {
                        ProfileGuid = userData.facebook_id,
                        FirstName = fName,
                        LastName = lName,
                        Email = userData.email,
                        UserName = username,
                        Location = "IN",
                        TestUserFlag = 0,
                        NewestVersion = Utilities.GetVersionNumber(),
                        LastNewestVersion = Utilities.GetVersionNumber(),
                        UserProvider = new UserProvider
                        {
                            ProviderGuid = ((int)SocialNetwork.FACEBOOK).ToString(),
                            Guid = userData.facebook_id
                        }
                    };


                    Action<bool, UserProfile> dataManagerResponese = (bool success,UserProfile userProfileData) =>
                    {
                        if (success)
                        {
                            MonoBehaviourSingleton<GuiManager>.Instance.UserProfile = userProfileData;
                            onLoginComplete(LoginResults.Success);
                        }
                        else
                        {
                            UnityEngine.Debug.LogError("social user does not exist on server!"); 
                            onLoginComplete(LoginResults.UserDoesNotExist);
                        }
                    };

                    // Looks the account up by Facebook id; success replaces the provisional
                    // profile, otherwise UserDoesNotExist lets SocialNetworkLogin create it.
                    DataManager.Instance.LoginSocial(SocialNetwork.FACEBOOK, userData.facebook_id, dataManagerResponese);
                }
            }
             , 5f);
        }

       public void ResetEmailPassword(string p_email)
       {
            DataManager.Instance.SendResetEmailPassword(p_email);
      
       }
        public void ResendAuthEmail(string p_email)
        {
            DataManager.Instance.ResendAuthEmail(p_email);
        }

        public void LatestLegalText(Action<string,int> gotLatestLegalText)
        {
            // Only a successful fetch reaches gotLatestLegalText; on failure the caller is never
            // called back.
            DataManager.Instance.GetLatestLegal((bool success, string legalText, int legalID) =>
            {
                if(success)
                    gotLatestLegalText(legalText, legalID);
            });
        }

        public void SyncData(Action<bool> onCompletetion = null)
        {
            // In offline mode nothing is sent and the callback gets false at once.
            if (!DataManager.Instance.OfflineMode)
            {
                UserProfileFC.Instance.Sync(MonoBehaviourSingleton<GuiManager>.Instance.UserProfile, (bool success) =>
                {
                    if (onCompletetion != null)
                        onCompletetion(success);
                });
                UserProfileFC.Instance.SyncLanguages();
                // syncInProgress is cleared as soon as both sync calls have been issued, without
                // waiting for the Sync callback.
                DataManager.Instance.syncInProgress = false;
            }
            else
            {
                if (onCompletetion != null)
                    onCompletetion(false);
            }
        }
    }
}
