/*
 * Routes application events to the controllers that do the work. The constructor stores seven
 * controllers and then subscribes the instance to EventBus, and each event type has its own
 * HandleEvent. Most server requests check loginController.UserLoggedIn() and then pass
 * loginController.CurrentUserProfile to the search controller. The login chain runs like this: a
 * login request starts login analytics, a successful login asks for a data sync, and
 * OnSyncFinished then sets up notifications, in-app purchases, the user image, the region and the
 * pending uploads. Playback session analytics are written to PlayerPreferencesManager and later
 * sent by FireStoredSessionsIfAny. Each session is removed from the stored list inside its send
 * callback. Engagement time is stored when the experience ends and uploaded on a later sync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using briraTix.Dalnodex.DataAccess;
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Events;
using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.InApp;
using briraTix.Dalnodex.DalnodexAnalytics;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Ui;
using briraTix.Dalnodex.Utilities;
using UnityEngine;

namespace briraTix.Dalnodex.Internal
{
    /// <summary>
    /// Most events get an explicit interface implementation, so each one reaches only its own
    /// handler. The playback-panel opened/closed and duration events are handled by public
    /// HandleEvent overloads instead, so they can also be called directly on the instance.
    /// </summary>
    public class Orchestrator :
        IEventListener<OnRequestOpenTab>, IEventListener<OnRequestLibraryAlbums>,
        IEventListener<OnSendPlayedFullSong>, IEventListener<OnRequestRestoreProducts>,
        IEventListener<OnRequestTabFromServer>, IEventListener<OnRequestLogin>,
        IEventListener<OnRequestSubscriptionPurchase>, IEventListener<OnRequestLogout>,
        IEventListener<OnUserLoginSuccess>, IEventListener<OnRequestAutoLogin>,
        IEventListener<OnRequestResetEmailPassword>, IEventListener<OnRequestChangeEmailPassword>,
        IEventListener<OnRequestOfflineLogin>, IEventListener<OnExperienceEnd>,
        IEventListener<OnSendSearchRequest>,
        IEventListener<OnRequestLocalStoredSongs>,
        IEventListener<OnRequestLibrary>,
        IEventListener<OnRequestPopular>,
        IEventListener<OnRequestRecentlyAdded>,
        IEventListener<OnRequestUserRequests>,
        IEventListener<OnRequestTrendingRequests>,
        IEventListener<OnSendSongRequestAddToList>,
        IEventListener<OnNotificatedSeenNewRequests>,
        IEventListener<OnSendSongRequest>,
        IEventListener<OnRequestAllSongTypes>,
        IEventListener<OnRequestChangeFavorite>,
        IEventListener<OnSendDisplayResults>,
        IEventListener<OnSendTabFromServerFinished>,
        IEventListener<OnSendCheckEmailAvailability>,
        IEventListener<OnNewUserDataSuplied>, IEventListener<OnSendPlayEnabled>,
        IEventListener<OnRequestFireStoredSessionsIfAny>,
        IEventListener<OnSendPlaybackStarted>, IEventListener<OnRequestLegalTextId>,
        IEventListener<OnSendMatchingRequests>,
        IEventListener<OnRequestSyncData>, IEventListener<OnRequestFulfiledUserSongs>,
        IEventListener<OnRequestSongs>, IEventListener<RegisterForNotification>,
        IEventListener<OnRequestPlayedHistory>, IEventListener<OnSendPlaybackPanelOpenedOrClosed>,
        IEventListener<OnSendPlaybackPanelDuration>,
        IEventListener<OnRequestCheckVersionUpdateAvailable>,
        IEventListener<OnRequestClassInfoDataForUser>, IEventListener<OnSyncFinished>,
        IEventListener<OnRequestUserSongsStatistics>, IEventListener<OnGetUserSongsStatisticsFinished>,
        IEventListener<OnSendSearchingForExistingSongs>,
        IEventListener<OnRequestGenres>,
        IEventListener<OnRequestGenreSongs>,
        IEventListener<OnRequestLocalLessons>,
        IEventListener<OnAppHomeButtonPause>,
        IEventListener<OnSendRecording>
    {
        // The controllers are set only in the constructor. Handlers read CurrentUserProfile and
        // CurrentUserID from them each time an event arrives, rather than keeping copies.
        private readonly StorageController storageController;
        private readonly PlaybackController playbackController;
        private readonly LoginController loginController;
        private readonly SearchController searchController;
        private readonly AnalyticsController analyticsController;
        private readonly NotificationController notificationController;
        private readonly InAppController inAppController;

        // All fields are assigned before EventBus.Instance.Subscribe(this). Any event delivered
        // after subscribing therefore finds every controller reference in place.
        public Orchestrator(InAppController inAppController, StorageController storageController, PlaybackController playbackController,
                            LoginController loginController, SearchController searchController,
                            AnalyticsController analyticsController, NotificationController notificationController)
        {
            this.storageController = storageController;
            this.playbackController = playbackController;
            this.loginController = loginController;
            this.searchController = searchController;
            this.analyticsController = analyticsController;
            this.notificationController = notificationController;
            this.inAppController = inAppController;

            // Event bus subscriptions
            EventBus.Instance.Subscribe(this);
        }

        void IEventListener<OnRequestOpenTab>.HandleEvent(OnRequestOpenTab message)
        {
            // A library entry sends only its TabId, the song's server GUID, so the song is read from
            // the local database. The last requested song is set before loading, so the playback
            // controller already holds it while LoadSong runs.
            UserSong song = message.Song ?? DataManager.Instance.GetLocalUserSong(this.loginController.CurrentUserProfile, DataManager.Instance.GetLocalSongInfo(message.TabId));
            SetLastRequestedSong(song);
            OpenTab(song);
        }

        // Receives the home-button pause event but takes no action on it here.
        void IEventListener<OnAppHomeButtonPause>.HandleEvent(OnAppHomeButtonPause message)
        {
        }

        void IEventListener<OnRequestLocalStoredSongs>.HandleEvent(OnRequestLocalStoredSongs message)
        {
            // Unlike the server searches further down, these local lookups do not depend on login
            // state.
            storageController.FindLocalPurchasedSongs();
        }

        void IEventListener<OnRequestLocalLessons>.HandleEvent(OnRequestLocalLessons message)
        {
            storageController.FindLocalLessonsClasses();
        }

        void IEventListener<OnRequestChangeFavorite>.HandleEvent(OnRequestChangeFavorite message)
        {
            // The favorite change is tied to the current profile, so the controller receives both
            // the user and the song.
            storageController.MarkFavorite(loginController.CurrentUserProfile, message.Song);
        }

        void IEventListener<OnSendPlayedFullSong>.HandleEvent(OnSendPlayedFullSong message)
        {
            // A full play is recorded as completion only for lessons. A full play of a plain song
            // changes no stored state in this handler.
            if ( message.Song.SongInfo.IsLessonFlag )
                storageController.MarkCompleted(loginController.CurrentUserProfile, message.Song);
        }

        // Both the open-tab path and the tab-from-server path call this, so the playback
        // controller always has the song most recently asked for.
        public void SetLastRequestedSong(UserSong userSong)
        {
            playbackController.SetLastRequestedSong(userSong);
        }

        void IEventListener<OnSendPlaybackStarted>.HandleEvent(OnSendPlaybackStarted message)
        {
            // Play history is written only while online. Nothing in this handler keeps an offline
            // start for later. This uses GuiManager's profile, not the login controller's.
            if (DataManager.Instance.IsInternetConnected)
                DataManager.Instance.AddToPlayHistory(GuiManager.Instance.UserProfile, message.Song, null);

            // The help overlay opens automatically only while the first-time playback preference
            // is set.
            if (PlayerPreferencesManager.IsFirstTimeInPlayback)
                GuiManager.Instance.GetPanel<PlaybackPanel>(PanelType.Playback).AutoShowHelp();
        }

        // The song is loaded before the analytics event is sent. Callers set the last requested
        // song before calling this.
        public void OpenTab(UserSong userSong)
        {
            playbackController.LoadSong(userSong);
            analyticsController.LoadSongEvent(userSong);
        }

        void IEventListener<OnRequestClassInfoDataForUser>.HandleEvent(OnRequestClassInfoDataForUser message)
        {
            // Both a connection and a profile are required. Otherwise the callback, if present,
            // gets false at once. For example, a logged-in user who is offline gets
            // finishCallback(false) and no lesson request is made.
            if (DataManager.Instance.IsInternetConnected && this.loginController.CurrentUserProfile != null)
                this.storageController.RequestUserLessons(this.loginController.CurrentUserProfile, message.finishCallback);
            else if ( message.finishCallback != null )
                message.finishCallback(false);
        }
        
        void IEventListener<OnRequestSongs>.HandleEvent(OnRequestSongs message)
        {
            // Only the Popular and RecentlyAdded search types are routed. Any other type, or a
            // logged-out user, results in no search and no reply.
            if (this.loginController.UserLoggedIn())
            {
                if (message.SongSearchType == OnRequestSongs.SearchType.Popular)
                    this.searchController.SearchForPopularUserSongs(this.loginController.CurrentUserProfile);
                else if (message.SongSearchType == OnRequestSongs.SearchType.RecentlyAdded)
                    this.searchController.SearchForRecentlyAddedUserSongs(this.loginController.CurrentUserProfile);
            }
        }

        void IEventListener<OnSendSearchRequest>.HandleEvent(OnSendSearchRequest message)
        {
            // The analytics search event is sent even when the user is logged out and no server
            // search runs.
            if (this.loginController.UserLoggedIn())
                this.searchController.SearchForTabOnServer(this.loginController.CurrentUserProfile, message.SearchValue);

            this.analyticsController.SearchEvent(message);
        }

        void IEventListener<OnSendSearchingForExistingSongs>.HandleEvent(OnSendSearchingForExistingSongs message)
        {
            // Searches the server for songs that already exist that match the typed value. This
            // runs only for a logged-in user.
            if (this.loginController.UserLoggedIn())
                this.searchController.SearchForExistingSongsOnServer(this.loginController.CurrentUserProfile, message.SearchValue);
        }

        void IEventListener<OnRequestLibrary>.HandleEvent(OnRequestLibrary message)
        {
            // The library listing is fetched for the current profile only after login.
            if (this.loginController.UserLoggedIn())
                this.searchController.SearchForLibrary(this.loginController.CurrentUserProfile);
        }

        void IEventListener<OnRequestLibraryAlbums>.HandleEvent(OnRequestLibraryAlbums message)
        {
            if (this.loginController.UserLoggedIn())
                this.searchController.SearchForLibraryAlbums(this.loginController.CurrentUserProfile);
        }

        void IEventListener<OnRequestPopular>.HandleEvent(OnRequestPopular message)
        {
            // The popular song infos are a separate request from the popular user songs that the
            // OnRequestSongs handler routes.
            if (this.loginController.UserLoggedIn())
                this.searchController.SearchForPopularSongInfos(this.loginController.CurrentUserProfile);
        }

        void IEventListener<OnRequestFulfiledUserSongs>.HandleEvent(OnRequestFulfiledUserSongs message)
        {
            // Fetches the songs whose requests have been fulfilled for the current user. It needs
            // a logged-in user like the other searches.
            if (this.loginController.UserLoggedIn())
                this.searchController.SearchForFulfilmentSongs(this.loginController.CurrentUserProfile);
        }

        void IEventListener<OnRequestRecentlyAdded>.HandleEvent(OnRequestRecentlyAdded message)
        {
            if (this.loginController.UserLoggedIn())
                this.searchController.SearchForRecentlyAdded(this.loginController.CurrentUserProfile);
        }

        void IEventListener<OnRequestAllSongTypes>.HandleEvent(OnRequestAllSongTypes message)
        {
            // The tag list from the message is passed on unchanged as the filter for song types.
            if (this.loginController.UserLoggedIn())
                this.searchController.SearchForSongTypes(this.loginController.CurrentUserProfile, message.TagList);
        }

        void IEventListener<OnRequestPlayedHistory>.HandleEvent(OnRequestPlayedHistory message)
        {
            if (this.loginController.UserLoggedIn())
                this.searchController.SearchForRecentlyPlayed(this.loginController.CurrentUserProfile);
        }

        void IEventListener<OnRequestUserRequests>.HandleEvent(OnRequestUserRequests message)
        {
            // Lists the requests made by the current user. It runs only when logged in.
            if (this.loginController.UserLoggedIn())
                this.searchController.SearchForUserRequests(this.loginController.CurrentUserProfile);
        }

        void IEventListener<OnRequestTrendingRequests>.HandleEvent(OnRequestTrendingRequests message)
        {
            if (this.loginController.UserLoggedIn())
                this.searchController.SearchForTrendingRequests(this.loginController.CurrentUserProfile);
        }

        void IEventListener<OnSendMatchingRequests>.HandleEvent(OnSendMatchingRequests message)
        {
            // MaxNumberOfList travels with the search text, so the caller decides how many matches
            // may come back.
            if (this.loginController.UserLoggedIn())
                this.searchController.SearchMatchingRequests(this.loginController.CurrentUserProfile, message.SearchValue, message.MaxNumberOfList);
        }

        void IEventListener<OnSendSongRequestAddToList>.HandleEvent(OnSendSongRequestAddToList message)
        {
            if (this.loginController.UserLoggedIn())
            {
                // Changes the caller's own request object (CreatedNew = true) before passing it
                // on, so the sender sees that flag too. The finish callback is passed through
                // untouched.
                message.AddToSongRequest.CreatedNew = true;
                this.searchController.RequestAdditionToSong(message.AddToSongRequest, message.FinishCallback, this.loginController.CurrentUserProfile);
            }
        }

        void IEventListener<OnSendSongRequest>.HandleEvent(OnSendSongRequest message)
        {
            if (this.loginController.UserLoggedIn())
                this.searchController.RequestSong(this.loginController.CurrentUserProfile, message.SongName, message.MusicDirector, message.SongArtist,
                    message.Album, message.Lyricist, message.Movie, message.Year);
        }

        void IEventListener<OnNotificatedSeenNewRequests>.HandleEvent(OnNotificatedSeenNewRequests message)
        {
            // Only the profile's email is passed, so the 'seen' state is kept per email address.
            if (this.loginController.UserLoggedIn())
                DataManager.Instance.OnNotificateSeenNewRequests(this.loginController.CurrentUserProfile.Email);
        }

        void IEventListener<OnRequestTabFromServer>.HandleEvent(OnRequestTabFromServer message)
        {
            if (this.loginController.UserLoggedIn())
            {
                 // The order is: server request, then analytics, then recording the last requested
                 // song. All three are skipped when the user is not logged in.
                 this.searchController.RequestTabFromServer(this.loginController.CurrentUserProfile, message.Song);
                 this.analyticsController.SongRequestEvent(message);
                 SetLastRequestedSong(message.Song);
             }
        }

        void IEventListener<OnRequestAutoLogin>.HandleEvent(OnRequestAutoLogin message)
        {
            // Login analytics start before the login call. The notification controller's
            // CurrentUserID goes to RequestAutoLogin along with the credentials and network.
            this.analyticsController.StartLogin();
            this.loginController.RequestAutoLogin(message.Email, message.Password, message.WhichNetwork, this.notificationController.CurrentUserID);
        }

        void IEventListener<OnRequestOfflineLogin>.HandleEvent(OnRequestOfflineLogin message)
        {
            // Offline login sends no login analytics, unlike the online and auto login paths.
            this.loginController.RequestOfflineLogin();
        }

        void IEventListener<OnRequestResetEmailPassword>.HandleEvent(OnRequestResetEmailPassword message)
        {
            // The password reset needs only the address, so it works without a logged-in user.
            this.loginController.ResetEmailPassword(message.EmailAddress);
        }

        void IEventListener<OnRequestLogin>.HandleEvent(OnRequestLogin message)
        {
            this.analyticsController.StartLogin();
            // Same sequence as auto login: StartLogin analytics first, then RequestLogin with the
            // notification user ID.
            this.loginController.RequestLogin(message.Email, message.Password, message.WhichNetwork, this.notificationController.CurrentUserID);
        }

        void IEventListener<OnRequestLogout>.HandleEvent(OnRequestLogout message)
        {
            // The logout is wrapped in logoutCall and passed to SaveEngagementData as its final
            // argument. The engagement data is therefore saved under the still-current profile
            // email, and RequestLogout and the analytics Logout run only when that call invokes
            // the action.
            Action logoutCall = () => {
                this.loginController.RequestLogout();
                this.analyticsController.Logout();
            };
         
            // Engagement. 
            DataManager.Instance.SaveEngagementData(this.loginController.CurrentUserProfile.Email, 
                AnalyticsManager.Instance.GetEngagementSession(), SystemInfo.deviceModel, logoutCall); 
        }

        void IEventListener<OnUserLoginSuccess>.HandleEvent(OnUserLoginSuccess message)
        {
            // The sync request goes out before the success analytics. OnSyncFinished, handled
            // below, carries on the login chain once the sync ends.
            if (this.loginController.UserLoggedIn())
            {
                // Try online to download latest data
                this.loginController.RequestSyncData();
                this.analyticsController.LoginSuccessful(this.loginController.CurrentUserProfile);
            }
        }

        void IEventListener<OnSyncFinished>.HandleEvent(OnSyncFinished message)
        {
            // The check compares against string.Empty only, so a null CurrentUserID does not start
            // a notification login here.
            if (this.notificationController.CurrentUserID == string.Empty)
                this.notificationController.RequestNotificationLogin();
            
            // resend stored session analytics if any
            if (!DataManager.Instance.OfflineMode)
            {
                FireStoredSessionsIfAny(this.loginController.CurrentUserProfile.Email);
                 this.loginController.RequestUserImage(this.loginController.CurrentUserProfile);

                 // The IsInitialized guard keeps later syncs from starting the in-app controller a
                 // second time.
                 if (this.inAppController.IsInitialized() == false)
                    this.inAppController.Initialize();

                // Send Engagement data from last playback
                if ( PlayerPreferencesManager.LastSessionTime > 0 ) {
                    DataManager.Instance.SaveEngagementData(PlayerPreferencesManager.LastEmail, PlayerPreferencesManager.LastSessionTime,
                        PlayerPreferencesManager.LastDevice, () => {
                            PlayerPreferencesManager.LastEmail = string.Empty;
                            PlayerPreferencesManager.LastDevice = string.Empty;
                            PlayerPreferencesManager.LastSessionTime = 0;
                        });
                }

                // The region is saved only when the lookup reports success. On failure the
                // previously stored region is kept.
                DataManager.Instance.GetUserRegion((p_sucess, p_region) => {
                    if (p_sucess) {
                        PlayerPreferencesManager.SetLastUserRegion(p_region);
                    }
                });
            }
        }

       void IEventListener<OnRequestCheckVersionUpdateAvailable>.HandleEvent(OnRequestCheckVersionUpdateAvailable message)
        {
            // OnVersionUpdateAvailable is posted only when info is non-null and shouldShowMessage
            // is true. In every other case nothing is posted.
            DataManager.Instance.CheckIfVersionIsUpdated(
                message.UserEmail, 
                (info) => {
                if( info != null && info.shouldShowMessage ) {
                    EventBus.Instance.PostEvent(new OnVersionUpdateAvailable() { VersionUpdateInfo = info });
                }
            });
        }

        void IEventListener<OnRequestSyncData>.HandleEvent(OnRequestSyncData message)
       {
          // A manual sync request is ignored when no user is logged in.
          if (this.loginController.UserLoggedIn())
             this.loginController.RequestSyncData();
       }

        void IEventListener<OnExperienceEnd>.HandleEvent(OnExperienceEnd message)
        {
            // The session time is a double, clamped into the int range before it is stored. Values
            // below int.MinValue become 0, and values above int.MaxValue become int.MaxValue.
            // Anything else goes through Convert.ToInt32, which rounds to the nearest integer with
            // halves going to even: 90.6 becomes 91 and 12.5 becomes 12.
            double calculatedTime = AnalyticsManager.Instance.GetEngagementSession();

            if ( calculatedTime < int.MinValue ) {
                PlayerPreferencesManager.LastSessionTime = 0;
            }
            else if (calculatedTime > int.MaxValue) {
                PlayerPreferencesManager.LastSessionTime = int.MaxValue;
            } else {
                PlayerPreferencesManager.LastSessionTime = Convert.ToInt32(calculatedTime);
            }

            // With no profile, LastEmail is not overwritten, so the email from an earlier stored
            // session remains.
            if (this.loginController.CurrentUserProfile != null) {
                PlayerPreferencesManager.LastEmail = this.loginController.CurrentUserProfile.Email ?? string.Empty;
            }
            // The device model is stored whether or not a user is logged in. A null model is saved
            // as an empty string.
            PlayerPreferencesManager.LastDevice = SystemInfo.deviceModel ?? string.Empty;

            // Exit the application
            if ( message.ApplicationIsQuitting )         
                Application.Quit();
        }

        void IEventListener<OnSendCheckEmailAvailability>.HandleEvent(OnSendCheckEmailAvailability message)
        {
            // Tell login controller to make email server call.
            loginController.CheckEmailForAvailablity(message.EmailToCheck);
        }

        void IEventListener<OnNewUserDataSuplied>.HandleEvent(OnNewUserDataSuplied message)
        {
            // Only a plain email sign-up (NONE) creates a user here. Sign-ups through any other
            // network get no action in this handler.
            if (message.WhichSocialNetwork == briraTix.Login.SocialNetwork.NONE)
            {
                this.loginController.CreateNewEmailUser(message.Email, message.FirstName, message.LastName, message.Password);
                this.analyticsController.StartLogin();
            }
        }

        void IEventListener<OnRequestChangeEmailPassword>.HandleEvent(OnRequestChangeEmailPassword message)
        {
            // A password change requires a logged-in user. Otherwise the request is silently
            // dropped.
            if (this.loginController.UserLoggedIn())
                this.loginController.ChangePassword(message.CurrentPassword, message.NewPassword);
        }

        void IEventListener<OnRequestLegalTextId>.HandleEvent(OnRequestLegalTextId message)
        {
            // Asks for the legal text and its ID. No login check applies.
            loginController.RequestLegalTextAndId();
        }

        void IEventListener<OnSendDisplayResults>.HandleEvent(OnSendDisplayResults message)
        {
            // Only results from World searches are sent to analytics. Other search types are
            // ignored.
            if (message.SearchType == Search.SearchTypes.World)
                this.analyticsController.SearchReturnEvent(message);
        }

        void IEventListener<OnSendTabFromServerFinished>.HandleEvent(OnSendTabFromServerFinished message)
        {
            // The completion analytics go out first, then a local notification about the song that
            // was delivered.
            this.analyticsController.SongRequestCompleteEvent(message);
            
            // sends a local notification that will appear in game and as alert on ontification bar for iphone
            notificationController.SendLocalNotification(message.UserSong);
        }

        // Receives the play-enabled event but takes no action on it here.
        void IEventListener<OnSendPlayEnabled>.HandleEvent(OnSendPlayEnabled message)
        {
        }

        void IEventListener<OnRequestGenres>.HandleEvent(OnRequestGenres message)
        {
            if (this.loginController.UserLoggedIn())
                this.searchController.SearchForGenres(loginController.CurrentUserProfile);
        }

        void IEventListener<OnRequestGenreSongs>.HandleEvent(OnRequestGenreSongs message)
        {
            // The chosen genre is passed along with the profile to narrow the song search.
            if (this.loginController.UserLoggedIn())
                this.searchController.SearchForGenresSongs(loginController.CurrentUserProfile,message.Genre);
        }


        void IEventListener<RegisterForNotification>.HandleEvent(RegisterForNotification message)
        {
            // Submits only when a notification ID exists and this profile's email is not yet
            // flagged. The flag is set inside the submit callback, so after that callback has run,
            // later events skip the submission for that email.
            if (!String.IsNullOrEmpty(notificationController.CurrentUserID) && !PlayerPreferencesManager.HasUserRegisteredForNotifications(this.loginController.CurrentUserProfile.Email))
            {
                // sends selected user profile to server
                DataManager.Instance.SubmitNotificationID(loginController.CurrentUserProfile, notificationController.CurrentUserID, () => {
                    PlayerPreferencesManager.SetUserRegisteredFroNotifications(this.loginController.CurrentUserProfile.Email);
                });
            }
        }

        // Acts only when the panel closes, a song is present, and the session duration measured up
        // to DateTime.Now is positive. The current counters are written to stored session data, a
        // send is attempted, and then the counters are reset. This reset runs even offline, so the
        // data then survives only in player prefs.
        public void HandleEvent(OnSendPlaybackPanelOpenedOrClosed message)
        {
            if (!message.Opened && message.Song != null && PlaybackAnalyticsManager.Instance.getSessionDuration(DateTime.Now) > 0)
            {
                // stores analytics in player prefs
                PlayerPreferencesManager.UpdateSessionData(this.loginController.CurrentUserProfile.Email, message.Song.SongInfo.ServerGUID,
                    message.Song.SongInfo.LessonServerGUID, message.DateTime.ToString("yyyy-MM-dd HH:mm:ss"), PlaybackAnalyticsManager.Instance.playAnalytics.totalPracticeTime,
                    PlaybackAnalyticsManager.Instance.playAnalytics.playAlongTime, PlaybackAnalyticsManager.Instance.playAnalytics.playedFullSong);

                FireStoredSessionsIfAny(this.loginController.CurrentUserProfile.Email);
                PlaybackAnalyticsManager.Instance.ResetCounters();
            }
        }

        // Does nothing when VerifyInternetConnection fails. Every stored session for p_userEmail
        // is sent separately, and each one is removed from the list inside its own callback, keyed
        // by song ID, lesson ID and formatted date under the current profile's email.
        private void FireStoredSessionsIfAny(string p_userEmail)
        {
            if (DataManager.Instance.VerifyInternetConnection())
            {
                List<PlayAnalytics> sessionsList = PlayerPreferencesManager.GetSessionListForID(p_userEmail);

                foreach (PlayAnalytics session in sessionsList)
                {
                    DataManager.Instance.SendSongSession(session, (sucess) =>
                    {

                        // On a successful send, any follow-up completion is saved first, and then
                        // the session is removed so it is not sent again.
                        if (sucess)
                        {
                            // Mark as completed online if user played full song on lesson
                            if ( session.lessonID > 0 && session.playedFullSong ) {
                                // Only the fields needed for the completion save are filled in:
                                // the lesson flag, both GUIDs and isCompleted. Everything else in
                                // this UserSong is left at its default.
                                UserSong userSong = new UserSong();
                                userSong.SongInfo = new SongInfo();
                                userSong.SongInfo.IsLessonFlag = true;
                                userSong.SongInfo.ServerGUID = session.songID;
                                userSong.SongInfo.LessonServerGUID = session.lessonID;
                                userSong.isCompleted = true;
                                DataManager.Instance.SaveCompletedToServer(this.loginController.CurrentUserProfile, userSong);
                            }
                            
                            PlayerPreferencesManager.RemoveSessionFromList(this.loginController.CurrentUserProfile.Email, session.songID, session.lessonID, session.formatedDateOfPratice);
                        }
                        else
                        {
                            // needs to check if it was online  or offline
                            if (DataManager.Instance.VerifyInternetConnection())
                            {
                                Debug.Log("Success sending session online, let's clear analytics from the list: " + session.songID + "-" + session.lessonID + "-" + session.totalPracticeTime + "-" + session.userEmail + "-" + session.formatedDateOfPratice);
                                PlayerPreferencesManager.RemoveSessionFromList(this.loginController.CurrentUserProfile.Email, session.songID, session.lessonID, session.formatedDateOfPratice);
                            }
                            else
                            {
                                Debug.LogError("Failed sending session offline, keeep analytics in list: " + session.songID + "-" + session.lessonID + "-" + session.totalPracticeTime + "-" + session.userEmail + "-" + session.formatedDateOfPratice);
                            }

                        }
                    });
                }
                // Runs once after all sends have been started, without waiting for their
                // callbacks. The session data already sits in player prefs.
                PlaybackAnalyticsManager.Instance.ResetCounters();
            }
        }

        // When FlushTime is true, the current counters are written to stored session data, but
        // nothing is sent or reset. That happens when the panel closes, on sync, or on
        // OnRequestFireStoredSessionsIfAny.
        public void HandleEvent(OnSendPlaybackPanelDuration message)
        {
            Debug.Log("Orchestrator Handle OnSendPlaybackPanelDuration " + message.FlushTime + " song " + message.Song?.SongInfo.SongName);
            if (message.FlushTime)
            {
                // stores analytics in player prefs
                PlayerPreferencesManager.UpdateSessionData(this.loginController.CurrentUserProfile.Email, message.Song.SongInfo.ServerGUID,
                    message.Song.SongInfo.LessonServerGUID, message.DateTime.ToString("yyyy-MM-dd HH:mm:ss"), PlaybackAnalyticsManager.Instance.playAnalytics.totalPracticeTime,
                    PlaybackAnalyticsManager.Instance.playAnalytics.playAlongTime, PlaybackAnalyticsManager.Instance.playAnalytics.playedFullSong);
            }
        }

        void IEventListener<OnSendRecording>.HandleEvent(OnSendRecording message)
        {
           // The upload result is only logged. No state changes here.
           Debug.Log("Orchestrator OnSendRecording " + message.UploadSuccess);
        }

        void IEventListener<OnRequestUserSongsStatistics>.HandleEvent(OnRequestUserSongsStatistics message)
        {
            // Unlike most requests, this is not gated on login state. CurrentUserProfile is passed
            // as it stands.
            searchController.RequestUserSongsStatistics(loginController.CurrentUserProfile);
        }

        void IEventListener<OnGetUserSongsStatisticsFinished>.HandleEvent(OnGetUserSongsStatisticsFinished message)
        {
            if (loginController.UserLoggedIn()) {
                // The message is marked as updated before it goes to the login controller's sync,
                // and this happens only for a logged-in user.
                message.StatisticsUpdated = true;
                this.loginController.SyncUserSongsStatistics(message);
            }
        }

        void IEventListener<OnRequestFireStoredSessionsIfAny>.HandleEvent(OnRequestFireStoredSessionsIfAny message)
        {
           // Both the controller and its profile are checked, so this request is ignored before
           // login.
           if (loginController != null && loginController.CurrentUserProfile != null)
            FireStoredSessionsIfAny(loginController.CurrentUserProfile.Email);
        }

        void IEventListener<OnRequestRestoreProducts>.HandleEvent( OnRequestRestoreProducts message) {
            // If the in-app controller is not initialized, finishCallback gets false at once.
            // Otherwise it gets RestoreProducts' own result when that call reports back.
            if ( this.inAppController.IsInitialized() ) {

                this.inAppController.RestoreProducts( (bool success) => {
                    message.finishCallback(success);
                });

            } else {
                message.finishCallback(false);
            }
       }

        void IEventListener<OnRequestSubscriptionPurchase>.HandleEvent( OnRequestSubscriptionPurchase message ) {
            // An uninitialized in-app controller is answered with false, a null subscription and
            // IN_APP_NOT_INITIALIZED, and no purchase is attempted.
            if ( !this.inAppController.IsInitialized() ) {
                
                message.finishCallback(false, null, SubscriptionPurchaseResponseType.IN_APP_NOT_INITIALIZED);

            } else {
                
                // The success flag, subscription and response type from PurchaseSubscription reach
                // the caller's callback unchanged.
                this.inAppController.PurchaseSubscription(
                    this.loginController.CurrentUserProfile,
                    message.subscriptionInfo,
                    (bool sucess, UserSubscription userSubscription, SubscriptionPurchaseResponseType responseType) => {
                    message.finishCallback(sucess, userSubscription, responseType);
                });
            }
       }
    }
    
}
