/*
 * Application-wide Context that registers the controller singletons and the event types when
 * Instance is first read. Create and GetInstance accept only types registered here, because
 * Context throws TypeNotRegistered for any type not in its lists. The event list groups playback,
 * login and account, subscription, search and song-request messages.
 */
using briraTix.Dalnodex.Exceptions;
using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.InApp;
using briraTix.Dalnodex.Internal;

namespace briraTix.Dalnodex.Setup
{
    public sealed class ApplicationContext : Context
    {
        /// <summary>
        /// Backing field for Instance. It is created lazily and never replaced afterwards.
        /// </summary>
        private static ApplicationContext instance;

        public static ApplicationContext Instance
        {
            get
            {
                // The first read builds the context and runs both registration methods. Every
                // later read returns that same object.
                return instance ?? (instance = new ApplicationContext());
            }
        }

        /// <summary>
        /// The constructor is private, so Instance is the only way to get the context. Both
        /// registration calls only record types and build no objects.
        /// </summary>
        private ApplicationContext()
        {
            this.RegisterSingletons();
            this.RegisterEvents();
        }
        
        private void RegisterSingletons() 
        {
            // The order of this list does not set construction order. Context builds a type when
            // it is first requested and resolves that type's constructor parameters recursively at
            // that time.
            this.AddSingleton<StorageController>();
            this.AddSingleton<PlaybackController>();
            this.AddSingleton<Orchestrator>();
            this.AddSingleton<LoginController>();
            this.AddSingleton<SearchController>();
            this.AddSingleton<AnalyticsController>();
            this.AddSingleton<NotificationController>();
            
            // GetInstance accepts only the types listed in this method and rejects event types.
            this.AddSingleton<InAppController>();
        }

        private void RegisterEvents()
        {
            // Event types registered here can be built through Create. They are also the only
            // property types that CreateClass fills on properties marked Inject.
            this.AddEvent<OnSendPlayEnabled>();
            this.AddEvent<OnSendPlaybackPanelOpenedOrClosed>();
            this.AddEvent<OnSendPlaybackPanelDuration>();
            this.AddEvent<OnSendLibraryEntries>();
            this.AddEvent<OnSendTabData>();
            this.AddEvent<OnSendSongInfo>();
            this.AddEvent<OnSendPlayedFullSong>();
            this.AddEvent<OnSendPlaybackStarted>();
            
            
            this.AddEvent<OnRequestClassInfoDataForUser>();
            this.AddEvent<OnRequestLogin>();
            this.AddEvent<OnRequestLogout>();
            this.AddEvent<OnRequestOfflineLogin>();
            this.AddEvent<OnUserLoginFailure>();
            this.AddEvent<OnUserLoginSuccess>();
            this.AddEvent<OnSendNewUserNameQuality>();
            this.AddEvent<OnNewUserDataSuplied>();
            this.AddEvent<OnNewUserRequest>();
            this.AddEvent<OnRequestAutoLogin>();
            this.AddEvent<OnRequestResetEmailPassword>();
            this.AddEvent<OnExperienceEnd>();
            this.AddEvent<OnRequestChangeEmailPassword>();
            this.AddEvent<OnRequestLocalStoredSongs>();
            this.AddEvent<OnRequestLegalTextId>();
            this.AddEvent<OnSendLegalText>();
            this.AddEvent<OnUserImageDownloaded>();
            this.AddEvent<OnRequestSyncData>();
            this.AddEvent<OnVersionUpdateAvailable>();
            this.AddEvent<OnUserLoginSuccessOpenMainPanel>();
            this.AddEvent<OnRequestCheckVersionUpdateAvailable>();
            this.AddEvent<OnUserLoggedWithUpdatedVersion>();
            this.AddEvent<OnRequestTabFromServer>();
            this.AddEvent<OnSendTabFromServerFinished>();

            this.AddEvent<OnRequestSubscriptionPurchase>();
            this.AddEvent<OnInitializedSubscriptions>();
            
            this.AddEvent<OnSendSearchRequest>();
            this.AddEvent<OnSendDisplayResults>();
            this.AddEvent<OnRequestLibrary>();
            this.AddEvent<OnRequestPopular>();
            this.AddEvent<OnRequestRecentlyAdded>();

            this.AddEvent<OnSendSongRequestAddToList>();
            this.AddEvent<OnSendSongRequest>();
            this.AddEvent<OnRequestAllSongTypes>();
            this.AddEvent<OnRequestUserRequests>();
            this.AddEvent<OnRequestTrendingRequests>();
            this.AddEvent<OnSongRequestSuccess>();
            this.AddEvent<OnSendMatchingRequests>();
            this.AddEvent<OnSendMatchingRequestResults>();
            this.AddEvent<OnSendDisplayableMessage>();
            this.AddEvent<OnSendFulfilled>();
            this.AddEvent<OnSendRecording>();
        }
    }
}
