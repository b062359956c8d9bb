/*
 * Collects the server addresses the client calls, each a static read-only string that joins a base
 * URL from EnvironmentVariables with a path. The strings are computed once during type
 * initialization, so changing a base value afterwards does not change them. Some paths end in a
 * slash and others do not, so anything joined onto an address must suit that address's form. All
 * members are static, and the empty instance constructor adds nothing.
 */
namespace briraTix.Dalnodex.Environment {
    public class DataTransferURL {
        public DataTransferURL () { }

        //USER CONTROLLER
        public static readonly string SubscriptionFaqSite = EnvironmentVariables.URLbaseSite + "/SubscriptionFaq";
        /// <summary>
        /// This and the following addresses are built on URLBase, while SubscriptionFaqSite above
        /// uses URLbaseSite, a separate base, so the two may resolve to different hosts.
        /// </summary>
        public static readonly string UserLocation = EnvironmentVariables.URLBase + "/users/getUserLocationDetails";
        /// <summary>
        /// Reads one siteConfig entry chosen by the last path segment; the free-period and
        /// max-stored-songs addresses further down use the same route with other entry names.
        /// </summary>
        public static readonly string MinimumRunningVersion = EnvironmentVariables.URLBase + "/siteConfig/getByType/MinimumRunningVersion";
        public static readonly string LatestLegalTerms = EnvironmentVariables.URLBase + "/terms/latest";
        /// <summary>
        /// Addresses that end in a slash, like this one, act as prefixes; the users path is shared
        /// by these account routes and by DepositPoints, UserPointsBalance and UpdateUser further
        /// down.
        /// </summary>
        public static readonly string IsTestUser = EnvironmentVariables.URLBase + "/users/isTestUser/";
        public static readonly string SendPasswordReset = EnvironmentVariables.URLBase + "/users/forgot/";
        public static readonly string ResendAuthorizationEmail = EnvironmentVariables.URLBase + "/users/resendAuth/";
        public static readonly string GetUserDetails = EnvironmentVariables.URLBase + "/users/getUserDetails/";
        /// <summary>
        /// Email login and social login are separate routes under the same users/login path.
        /// </summary>
        public static readonly string LoginEmail = EnvironmentVariables.URLBase + "/users/login/email";
        public static readonly string LoginSocial = EnvironmentVariables.URLBase + "/users/login/social";
        public static readonly string CheckVersion = EnvironmentVariables.URLBase + "/users/checkVersion";

        public static readonly string RegisterUser = EnvironmentVariables.URLBase + "/users/register";

        public static readonly string ChangePassword = EnvironmentVariables.URLBase + "/users/changePassword";

        //NOTIFICATION CONTROLLER
        public static readonly string RegisterForNotifications = EnvironmentVariables.URLBase + "/notifications/";

        //SONG CONTROLLER
        public static readonly string CategorizedSongSearch = EnvironmentVariables.URLBase + "/song/categorizedSearch/";
        /// <summary>
        /// Unlike CategorizedSongSearch above, Song has no trailing slash, so any text joined onto
        /// the two must differ in form.
        /// </summary>
        public static readonly string Song = EnvironmentVariables.URLBase + "/song/getSong";

        /// <summary>
        /// The requestedSongs routes below cover searching, the user's requests, trending, adding
        /// and fulfilled songs; AddSongRequest is the only one of them without a trailing slash.
        /// </summary>
        public static readonly string RequestedSongs = EnvironmentVariables.URLBase + "/requestedSongs/searchSources/";
        public static readonly string MySongRequests = EnvironmentVariables.URLBase + "/requestedSongs/myRequests/";
        public static readonly string TrendingSongRequests = EnvironmentVariables.URLBase + "/requestedSongs/getTrending/";
        public static readonly string TagSearch = EnvironmentVariables.URLBase + "/song/searchTags";
        public static readonly string AddSongRequest = EnvironmentVariables.URLBase + "/requestedSongs/add";

        /// <summary>
        /// The usersong routes serve the library, the favorites list and the user's albums;
        /// AddFavorite and RemoveFavorite share the same path without a trailing slash.
        /// </summary>
        public static readonly string UserLibrary = EnvironmentVariables.URLBase + "/usersong/getLibrary/";
        public static readonly string RecentlyAdded = EnvironmentVariables.URLBase + "/song/recentlyAdded/";
        public static readonly string UserFulfilledRecently = EnvironmentVariables.URLBase + "/requestedSongs/fulfilled/";
        public static readonly string AllUserFulfilledSongs = EnvironmentVariables.URLBase + "/requestedSongs/fulfilledUserSongs/";
		public static readonly string SeenFulfilledSongsNotification = EnvironmentVariables.URLBase + "/requestedSongs/fulfillCheckNotification/";
		public static readonly string Popular = EnvironmentVariables.URLBase + "/song/topDownloaded/";
        public static readonly string UserFavorites = EnvironmentVariables.URLBase + "/usersong/list/";
        public static readonly string SongChords = EnvironmentVariables.URLBase + "/song/chords/";

        //PURCHASE CONTROLLER
        public static readonly string MakePurchase = EnvironmentVariables.URLBase + "/products/buy";
        /// <summary>
        /// This address sits under the purchase heading, but its path belongs to the users group.
        /// </summary>
        public static readonly string DepositPoints = EnvironmentVariables.URLBase + "/users/deposit";
        public static readonly string AdwatchCredit = EnvironmentVariables.URLBase + "/adWatch/add";

        public static readonly string UserPointsBalance = EnvironmentVariables.URLBase + "/users/balance/";
        public static readonly string AddFavorite = EnvironmentVariables.URLBase + "/usersong/addFavorite";
        public static readonly string RemoveFavorite = EnvironmentVariables.URLBase + "/usersong/removeFavorite";
        public static readonly string RequestMidiUrl = EnvironmentVariables.URLBase + "/song/link/";
        public static readonly string WithdrawPoints = EnvironmentVariables.URLBase + "/song/withdrawPoints/";
        public static readonly string UpdateUser = EnvironmentVariables.URLBase + "/users/updateProfile";

        /// <summary>
        /// RewardsRedeem extends the RewardsList path with a further segment.
        /// </summary>
        public static readonly string RewardsList = EnvironmentVariables.URLBase + "/rewards";
        public static readonly string RewardsRedeem = EnvironmentVariables.URLBase + "/rewards/redeem/";
        public static readonly string AddToHistory = EnvironmentVariables.URLBase + "/userHistory/add";
        public static readonly string GetPlayHistory = EnvironmentVariables.URLBase + "/userHistory/get/";

        public static readonly string GetClasses = EnvironmentVariables.URLBase + "/classes/getAll/";
        public static readonly string GetInstruments = EnvironmentVariables.URLBase + "/instruments/getPrograms";
        public static readonly string ResetCurrentStreak = EnvironmentVariables.URLBase + "/streak/resetStreak/";
        public static readonly string SaveEngagementData = EnvironmentVariables.URLBase + "/users/updateUserLog";

        public static readonly string GetProducerClasses = EnvironmentVariables.URLBase + "/classes/getClassProducer/";
        public static readonly string GetProducerInformation = EnvironmentVariables.URLBase + "/producer/getStudioProducerInfo/";
        public static readonly string GetUserClasses = EnvironmentVariables.URLBase + "/classes/userClasses/";

        /// <summary>
        /// SetSession is the bare classAnalytics path, and the user route and the csv route extend
        /// it.
        /// </summary>
        public static readonly string GetUserWeekStatusData = EnvironmentVariables.URLBase + "/classAnalytics/user/";
        public static readonly string SetSession = EnvironmentVariables.URLBase + "/classAnalytics/";
        public static readonly string GetUserStatsCSV = EnvironmentVariables.URLBase + "/classAnalytics/csv/";
        public static readonly string GetGenres = EnvironmentVariables.URLBase + "/genres/";
        public static readonly string GetGenresSongList = EnvironmentVariables.URLBase + "/song/searchByGenre/";

        public static readonly string GetLanguages = EnvironmentVariables.URLBase + "/languages/listAll";

        /// <summary>
        /// Album data comes from the albums, usersong, tracks and song routes; GetAllAlbums is the
        /// only one of these without a trailing slash.
        /// </summary>
        public static readonly string GetAllAlbums = EnvironmentVariables.URLBase + "/albums/getAll";
        public static readonly string GetAllUserAlbums = EnvironmentVariables.URLBase + "/usersong/getAllUserAlbums/";
        public static readonly string GetTracksAlbums = EnvironmentVariables.URLBase + "/tracks/getByAlbum/";
        public static readonly string GetAlbumsFromSong = EnvironmentVariables.URLBase + "/song/getAlbums/";

        public static readonly string SetLessonComplete = EnvironmentVariables.URLBase + "/lessons/complete";

        ////Subscription Controller
        public static readonly string GetSubscriptionFreeLimitDate = EnvironmentVariables.URLBase + "/siteConfig/getByType/freeSubscriptionPeriodEnd";
        /// <summary>
        /// Like MinimumRunningVersion, this address reads one siteConfig entry selected by its
        /// final segment.
        /// </summary>
        public static readonly string GetMaxStoredSongs = EnvironmentVariables.URLBase + "/siteConfig/getByType/maxStoredSongs";
        /// <summary>
        /// GetAvailableSubscriptions is the bare subscriptions path, and SubscribeUser extends it.
        /// </summary>
        public static readonly string GetAvailableSubscriptions = EnvironmentVariables.URLBase + "/subscriptions";
        public static readonly string SubscribeUser = EnvironmentVariables.URLBase + "/subscriptions/subscribeUser";



        //Recordings
        public static readonly string AnalyseRecording = EnvironmentVariables.URLBase + "/recordings/analyzeRecording";
        /// <summary>
        /// The bare recordings path, which AnalyseRecording extends with analyzeRecording.
        /// </summary>
        public static readonly string SaveRecording = EnvironmentVariables.URLBase + "/recordings/";
    }
}
