/*
 * Acts as the single gateway between the app, its local database and the remote server. A lazily
 * created singleton opens the local database connection, checks its version, and binds one DAO per
 * table group to that shared connection. Most public methods follow one pattern. They build a URL
 * path, or serialize a private request struct with JsonUtility into UTF-8 bytes. They hand it to
 * ExternalDataManager with a success lambda and a failure lambda, then parse the SimpleJSON reply,
 * usually under response.data, into model objects and report through a caller-supplied callback.
 * Several parsers also feed the reply's dateTime into a shared server clock offset, and some write
 * results to the local DAOs, such as subscriptions on every profile parse and song metadata before
 * a file download. Connectivity is probed by a DNS lookup, and VerifyInternetConnection raises
 * events when the state changes between online and offline.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using SimpleJSONExtensions;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Environment;
using System;
using System.Text;
using briraTix.Dalnodex.Enum;
using static briraTix.Dalnodex.Enum.Search;
using briraTix.Dalnodex.Utilities;
using System.IO;
using System.Linq;
using System.Globalization;
using briraTix.Login;
using briraTix.Dalnodex.DataAccess;
using BestHTTP;
using System.Net;

namespace briraTix.Dalnodex.DataAccess {

	/// <summary>
	/// DataManager handles all the contacts to external services and memory/file management on the device.
	/// This singleton manages all data interaction.
	/// </summary>

	public class DataManager {

		/// <summary>
		/// Recording uploads carry a whole Base64-encoded audio file, so SendRecordingForAnalysis
		/// and SaveRecording pass these two values as the extra timeout arguments of RequestPost;
		/// every other request uses the overloads without them.
		/// </summary>
		private const float RecordingUploadConnectionTimeout = 40f;
		private const float RecordingUploadTimeout = 120f;

		/// <summary>
		/// Backing field of Instance; it stays null until the first access builds the manager and
		/// opens the database.
		/// </summary>
		private static DataManager instance = null;
		/// <summary>
		/// Stays true until the first VerifyInternetConnection call completes; that first call
		/// records the state without raising either event.
		/// </summary>
		private bool _firsTimeCheckingInternet = true;
		/// <summary>
		/// Connection state from the latest VerifyInternetConnection call, compared with the next
		/// result to detect a transition.
		/// </summary>
		private bool _isInternetConnected = false;

		/// <summary>
		/// Raised only by VerifyInternetConnection, when a lookup fails after the previous check
		/// succeeded, never on the very first check.
		/// </summary>
		public event Action OnFindInternetDown;
		/// <summary>
		/// Raised only by VerifyInternetConnection, when a lookup succeeds after the previous check
		/// failed, never on the very first check.
		/// </summary>
		public event Action OnFindInternetUp;

		/// <summary>
		/// VerifyInternetConnection sets this to the inverse of its result: true after a failed
		/// lookup, false after a successful one.
		/// </summary>
		public bool OfflineMode = false;

		/// <summary>
		/// Runs a fresh DNS lookup on every read through HasInternetConnection; it neither updates
		/// the cached state nor raises the connectivity events.
		/// </summary>
		public bool IsInternetConnected {
			get {
				return HasInternetConnection ();
			}
		}

		/// <summary>
		/// Daos of the local database
		/// </summary>
		public readonly UserProfileDao userProfileDao            = null;
		public readonly TabDataDao tabDataDao                    = null;
		public readonly UserSongDao userSongDao                  = null;
		public readonly LessonDao lessonDao                      = null;
		public readonly UtilityDao utilityDao                    = null;
		public readonly SubscriptionsDao subscriptionsDao        = null;

		public bool syncInProgress { get; set; }

		/// <summary>
		/// The first read runs the constructor, which opens the database and may replace its file,
		/// so that cost lands on whichever caller touches Instance first.
		/// </summary>
		public static DataManager Instance {
			get {
				return (instance == null) ? (instance = new DataManager ()) : instance;
			}
		}

		/// <summary>
		/// Stores how far the device clock is ahead of the server clock in
		/// PlayerPreferencesManager.ServerOffset. Example: device time 10:05:00 and server time
		/// 10:00:00 give an offset of +5 minutes, while a server time ahead of the device gives a
		/// negative offset.
		/// </summary>
		void processServerTime( string currentServerTime ) {
			TimeSpan td = new TimeSpan ();

			// A missing timestamp resets the offset to zero rather than keeping the previous one;
			// a present but unparseable timestamp makes DateTime.Parse throw inside the caller's
			// response handler.
			if (currentServerTime != null) {
				DateTime serverTime = DateTime.Parse (currentServerTime);
				td = DateTime.Now.Subtract (serverTime);
			}

			PlayerPreferencesManager.ServerOffset = td;
		}

		/// <summary>
		/// Opens the shared connection, then reads the schema version through utilityDao before any
		/// other DAO exists.
		/// </summary>
		public DataManager() {

			LocalConnector.Instance.Initialize ();
			LocalConnector.Instance.GetConnection ().Open ();

			utilityDao = new UtilityDao ();
			utilityDao.SetDBConnection (LocalConnector.Instance.GetConnection ());
			string dbVersion = utilityDao.getDBVersion();

			Debug.Log ("DB VErsion " + dbVersion + " ENV DB " + EnvironmentVariables.DbVersion);
			// On a version mismatch the connection is closed before UpdateDataBaseFile swaps the
			// file and is reopened afterwards. utilityDao is then rebound so it does not keep the
			// closed connection.
			if(dbVersion != EnvironmentVariables.DbVersion) {
				//DB VERSION IS WRONG. WE NEED TO REPLACE THE FILE
				LocalConnector.Instance.GetConnection ().Close ();
				LocalConnector.Instance.UpdateDataBaseFile ();
				LocalConnector.Instance.GetConnection ().Open ();
				utilityDao.SetDBConnection (LocalConnector.Instance.GetConnection ());
			}

			// The remaining DAOs are created only after the version check, so they all receive the
			// connection that points at the current database file.
			userProfileDao = new UserProfileDao ();
			userProfileDao.SetDBConnection(LocalConnector.Instance.GetConnection());

			tabDataDao = new TabDataDao ();
			tabDataDao.SetDBConnection (LocalConnector.Instance.GetConnection ());

			userSongDao = new UserSongDao ();
			userSongDao.SetDBConnection (LocalConnector.Instance.GetConnection ());

			lessonDao = new LessonDao ();
			lessonDao.SetDBConnection (LocalConnector.Instance.GetConnection ());

			subscriptionsDao = new SubscriptionsDao ();
			subscriptionsDao.SetDBConnection (LocalConnector.Instance.GetConnection ());
		}

		/// <summary>
		/// Looks up the user's region. On success the callback gets true and response.data.region;
		/// on failure it gets false and a fixed fallback region string. The success path calls the
		/// callback without a null check, so callers must always supply one.
		/// </summary>
		public void GetUserRegion (System.Action<bool, string> onFinishedCallback) {

			Action<string> callBackSuccess = (p_value) => {
				var jsonResults = JSON.Parse (p_value);
				var data =(string)jsonResults["response"]["data"]["region"];
				onFinishedCallback(true, data);
			};

			Action callBackFailed = () => {
				if(onFinishedCallback != null) onFinishedCallback(false, "IN");
			};

			ExternalDataManager.Instance.RequestGet (DataTransferURL.UserLocation, callBackSuccess, callBackFailed);
		}

		/// <summary>
		/// Compares the running app version with the server's minimum using System.Version, which
		/// compares components numerically: minimum 1.2.0 and running 1.10.0 give true, since 10 is
		/// greater than 2. Both strings must be valid version text, otherwise the Version
		/// constructor throws.
		/// </summary>
		public void IsAboveMinimumRunningVersion (string p_appVersion, Action<bool> onFinishedCallback) {

			Action<string> callBackSuccess = (p_value) => {
				var jsonResults = JSON.Parse (p_value);

				Version minimumVersionNumber = new Version ((string)jsonResults ["response"]["data"] [0] ["value"]);
				Version runningVersion= new Version (p_appVersion);

				Debug.Log ("##** DM IsAboveMinimumRunningVersion" + minimumVersionNumber + " bundle  ver " + runningVersion + " app version " + p_appVersion);
				onFinishedCallback (runningVersion.CompareTo (minimumVersionNumber) >= 0);
			};

			// A failed request reports true, so an unreachable server never blocks the app at the
			// version gate.
			Action callBackFailed = () => {
				Debug.Log ("DM: Is Above Minimum Version callBackFailed");
				if (onFinishedCallback != null) {
					onFinishedCallback (true);
				}
			};

			// The endpoint is the base URL followed by an underscore and the platform name from
			// Utilities.GetPlatform.
			ExternalDataManager.Instance.RequestGet (DataTransferURL.MinimumRunningVersion + "_" + Utilities.Utilities.GetPlatform(), callBackSuccess, callBackFailed);
		}

		/// <summary>
		/// Fetches the legal terms text and its version. The callback receives success, the text
		/// and a whole version number, or false, null and -1 when the request fails.
		/// </summary>
		public void GetLatestLegal (Action<bool, string, int> onFinishedRetrievingTextCallback) {

			Action<string> callBackSuccess = (p_value) => {
				var jsonResults = JSON.Parse (p_value);
				JSONNode termsDataNode = jsonResults ["response"]["data"];

				string termsText  =  (string) termsDataNode ["termsText"];
				// The server text carries the two characters backslash and n rather than real line
				// breaks; the verbatim string matches that literal pair and replaces it with the
				// platform newline.
				termsText = termsText.Replace (@"\n", System.Environment.NewLine);
				
				string termsVersion = (string)termsDataNode ["version"];
				// Stays -1 when the version fails to parse, yet the callback still reports success
				// along with the text.
				int termVersionNumber = -1;
				try { 
					// Parsed as a float and truncated toward zero, so a version of 3.7 becomes 3
					// and 2 stays 2.
					termVersionNumber = (int)float.Parse (termsVersion);
				} catch {
					Debug.LogError ("Legal Version number failed to parse");
				}

				if(onFinishedRetrievingTextCallback != null) {
					onFinishedRetrievingTextCallback (true, termsText, termVersionNumber);
				}

				return;
			};

			Action callBackFailed = () => {
				Debug.LogError ("Get Terms failed ");
				if(onFinishedRetrievingTextCallback != null) {
					onFinishedRetrievingTextCallback (false, null, -1);
				}
			};

			ExternalDataManager.Instance.RequestGet (DataTransferURL.LatestLegalTerms, callBackSuccess, callBackFailed);
		}

		/// <summary>
		/// Synchronous probe: Dns.GetHostEntry blocks the calling thread until the name resolves or
		/// fails. Any exception, including a lookup failure, counts as no connection.
		/// </summary>
		public bool HasInternetConnection() {

			System.Net.IPHostEntry host;

			try {
				host = System.Net.Dns.GetHostEntry(EnvironmentVariables.ConnectivityHost);
				return true;
			}
			catch {
				return false;
			}
		}

		/// <summary>
		/// Probes connectivity with the same DNS lookup, updates the cached state and OfflineMode,
		/// and raises an event on a change. The local named offline starts as the previous
		/// connected state. Trace: previous true and the lookup fails, so OnFindInternetDown fires;
		/// previous false and the lookup succeeds, so OnFindInternetUp fires. On the first call the
		/// local is forced so that neither event fires, whatever the result.
		/// </summary>
		public bool VerifyInternetConnection() {

			bool offline = this._isInternetConnected;

			try {
				System.Net.IPHostEntry host;
				host = System.Net.Dns.GetHostEntry(EnvironmentVariables.ConnectivityHost);
				
				_isInternetConnected = true;
				OfflineMode = false;

				if (_firsTimeCheckingInternet) {
					// First call succeeded: forcing true makes the transition check below fail, so
					// no up event is raised.
					offline = true;
					_firsTimeCheckingInternet = false;
				}
			}
			catch {
				_isInternetConnected = false;
				OfflineMode = true;
				if(_firsTimeCheckingInternet) {
					// First call failed: forcing false skips the down event just below.
					offline = false;
					_firsTimeCheckingInternet = false;
				}

				if(offline) {
					if(OnFindInternetDown != null) {
						OnFindInternetDown();
					}
				}
			}

			// Reached after either branch, but only a successful lookup leaves
			// _isInternetConnected true here, so this fires solely on the change from offline to
			// online.
			if(offline == false && _isInternetConnected == true) {
				// Went from offline to online.
				if(OnFindInternetUp != null) {
					OnFindInternetUp();
				}
			}

			return _isInternetConnected;
		}

		/// <summary>
		/// Asks the server whether the email belongs to a test account. The second callback
		/// argument is true only when response.data is exactly the string 1, and a failed request
		/// yields false, false.
		/// </summary>
		public void IsTestUser (string email, Action<bool, bool> callBack) {
			Action<string> callBackSuccess = (p_value) => {
				var jsonResults = JSON.Parse (p_value);

				string isTest = (string)jsonResults["response"]["data"];

				if(callBack != null) {
					callBack (true, isTest == "1");
				}
			};

			Action callBackFailed = () => {
				if(callBack != null) {
					callBack (false, false);
				}
			};

			ExternalDataManager.Instance.RequestGet (DataTransferURL.IsTestUser + email, callBackSuccess, callBackFailed);
		}


		#region User Profile functions

		/// <summary>
		/// Counts profiles stored in the local database, with no network access.
		/// </summary>
		public int GetCountOfAllLocalUserProfilesOnDevice () {
			return userProfileDao.UserProfilesCountOnDevice ();
		}

		/// <summary>
		/// This will load an old user profile from the device. Same email address or another user provider
		/// </summary>
		/// <returns>The profile on device by email.</returns>
		/// <param name="email">Email.</param>
		public UserProfile GetLocallyRegisteredUserProfile (string email) {
			UserProfile retVal = userProfileDao.OpenProfileByEmail (email);
				
			// Subscriptions come from the local subscriptions table, so the returned profile is
			// complete offline; a null profile is returned as it is.
			if (retVal != null) {
				retVal.ListUserSubscription = GetLocalUserSubscriptions (retVal);
			}

			return retVal;
		}

		/// <summary>
		/// The caller gets no result from this call; success and failure are only logged.
		/// </summary>
		public void SendResetEmailPassword (string email) {
			
			Action<string> callBackSuccess = (responseValue) => {
				Debug.Log ("Send Reset Email Pwd Success " + responseValue);
			};

			Action callBackFailed = () => {
				Debug.LogError ("Send Reset Email Pwd failed ");
			};

			ExternalDataManager.Instance.RequestGet (DataTransferURL.SendPasswordReset + email, callBackSuccess, callBackFailed);
		}

		/// <summary>
		/// A success is ignored entirely and only a failure is logged, so the caller cannot tell
		/// whether the email was sent.
		/// </summary>
		public void ResendAuthEmail (string email) {

			Action<string> callBackSuccess = (p_value) => {
				
			};

			Action callBackFailed = () => {
				Debug.LogError ("Send Resend Auth failed ");
			};

			ExternalDataManager.Instance.RequestGet (DataTransferURL.ResendAuthorizationEmail + email, callBackSuccess, callBackFailed);
		}

		/// <summary>
		/// Posts the email, the password and the app version as a UTF-8 JSON body. On success
		/// GetUserProfile turns response.data into a UserProfile, which also writes the
		/// subscriptions to the local database before the callback runs. The callback is invoked
		/// without a null check on both paths.
		/// </summary>
		public void LoginEmail(string email, string password, System.Action<bool, UserProfile> onFinishedLoginCallback) {


			// The body is this struct as JSON, encoded to UTF-8 bytes for RequestPost; the other
			// POST methods build their bodies the same way.
			string jsonData = JsonUtility.ToJson (new LoginData {
				email = email,
				password = password,
				version = Utilities.Utilities.GetVersionNumber()
			});

			System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding ();
			var raw = encoding.GetBytes (jsonData);

			Action<string> callBackSuccess = (p_value) => {
				
				var jsonResults = JSON.Parse (p_value);
				JSONNode node = jsonResults ["response"]["data"];
				onFinishedLoginCallback (true,  GetUserProfile (node));
			};

			Action callBackFailed = () => {
				Debug.LogError ("User email login failed ");
				onFinishedLoginCallback (false, null);
			};

			ExternalDataManager.Instance.RequestPost (DataTransferURL.LoginEmail, raw, callBackSuccess, callBackFailed);
		}

		/// <summary>
		/// Logs in with a social network identifier. The type field is facebook for
		/// SocialNetwork.FACEBOOK and apple for every other value of the enum. The reply is handled
		/// exactly like the email login, including the local subscription write.
		/// </summary>
		public void LoginSocial(SocialNetwork p_SocialNetwork, string profileGUID, System.Action<bool, UserProfile> onFinishedLoginCallback) {

			string socialType = p_SocialNetwork == SocialNetwork.FACEBOOK ? "facebook" : "apple";

			Debug.Log ("### DM: Login Social " + profileGUID + " " + p_SocialNetwork);
			string jsonData = JsonUtility.ToJson (new SocialData {
				userID = profileGUID,
				type = socialType,
				version = Utilities.Utilities.GetVersionNumber()
			});
			
			UTF8Encoding encoding = new UTF8Encoding ();
			var raw = encoding.GetBytes (jsonData);

			ExternalDataManager.Instance.RequestPost (DataTransferURL.LoginSocial, raw,
			new Action<string>((p_value) => {
				Debug.Log("GET PUSER PROFILE DATA " +  p_value);
					var jsonResults = JSON.Parse(p_value);
					JSONNode node = jsonResults["response"]["data"];
				onFinishedLoginCallback(true, GetUserProfile(node));
			}), new Action(() => {
				Debug.LogError("user social login failed ");
				onFinishedLoginCallback(false, null);
			}));
		}

		/// <summary>
		/// Fetches the profile for an email and parses it like a login reply, so it also refreshes
		/// the locally stored subscriptions. Any failed request is reported as false with null.
		/// </summary>
		public void GetUserDetails (string email, Action<bool, UserProfile> onCallback) {

			Action<string> callBackSuccess = ( p_value) => {
				
				var jsonResults = JSON.Parse (p_value);
				JSONNode node = jsonResults ["response"]["data"];
				onCallback (true, GetUserProfile(node));
		
			};

			Action callBackFailed = () => {
				Debug.LogError ("User does not exists");
				onCallback (false, null);
			};

			ExternalDataManager.Instance.RequestGet (DataTransferURL.GetUserDetails + email, callBackSuccess, callBackFailed);
		}

		/// <summary>
		/// Rebuilds the profile's subscription list from the JSON array, skipping entries that
		/// compare equal to the string null. The list, which is empty when the node is missing or
		/// every entry is null, is then handed to subscriptionsDao, so each profile parse also
		/// touches the local database.
		/// </summary>
		private void FillUserProfileSubscriptions (ref UserProfile userProfile, JSONNode subscriptionsNode) {

			userProfile.ListUserSubscription = new List<UserSubscription> ();

			if (subscriptionsNode != null) {
				for (int index = 0; index < subscriptionsNode.Count; index++)
					if (subscriptionsNode [index] != "null") {
						userProfile.ListUserSubscription.Add (GetUserSubscriptionsFromNode (userProfile, subscriptionsNode [index]));
					}
			}

			// Save on device database for offline usage
			subscriptionsDao.UpdateUserSubscriptions (userProfile.ListUserSubscription);
		}

		/// <summary>
		/// Gets the user subscriptions from JSON node.
		/// </summary>
		/// <returns>The user subscriptions from node.</returns>
		/// <param name="userProfile">User profile.</param>
		/// <param name="jsonNode">Json node.</param>
		private UserSubscription GetUserSubscriptionsFromNode (UserProfile userProfile, JSONNode jsonNode) {

			// Missing or malformed dates become default(DateTime) through SafeDateTimeParse, and
			// missing integers read as 0 through AsInt. The owner GUID comes from the profile, not
			// from the JSON.
			return new UserSubscription {
				id_subscription = jsonNode["id_subscription"].AsInt,
				store = jsonNode["store"],
				userProfileGUID = userProfile.ProfileGuid, 
				effective_date = SafeDateTimeParse(jsonNode["effective_date"]),
				expiration_date =  SafeDateTimeParse(jsonNode["expiration_date"]),
				reference = jsonNode["reference"], 
				status = jsonNode["status"].AsInt
			};
		}

		/// <summary>
		/// Gets the local user subscriptions.
		/// </summary>
		/// <returns>The local user subscriptions.</returns>
		/// <param name="userProfile">User profile.</param>
		public List<UserSubscription> GetLocalUserSubscriptions (UserProfile userProfile) {
			// Reads only the local table that FillUserProfileSubscriptions fills; there is no
			// network call.
			return subscriptionsDao.GetUserSubscriptions (userProfile);
		}

		/// <summary>
		/// Downloads the list of purchasable subscription products. Success always yields a list,
		/// empty when response.data has no entries, while failure yields null, so callers can tell
		/// the two apart.
		/// </summary>
		public void GetStoreSubscriptions (System.Action<List<SubscriptionProductInfo>> finishCallback) {
			

			Action<string> successCallback = (responseValue) => {

				JSONNode rootNode = JSON.Parse (responseValue)["response"]["data"];
				List<SubscriptionProductInfo> subscriptionProductInfoList = new List<SubscriptionProductInfo>();
				if (rootNode.Count > 0) {
					for(int i = 0; i < rootNode.Count; i ++) {
						// productID and name are both filled from productName. active is false
						// only for the exact string 0, so a missing field counts as active.
						subscriptionProductInfoList.Add(
							 new SubscriptionProductInfo {
							id = rootNode[i]["id"],
							productID = rootNode[i]["productName"],
							appleID = rootNode [i] ["apple_id"],
							googleID = rootNode [i] ["google_id"],
							macID = rootNode [i] ["mac_id"],
							period = rootNode[i]["period"].AsInt,
							type = rootNode[i]["type"],
							reference = rootNode[i]["reference"],
							active = rootNode[i]["active"] == "0" ? false : true,
							name = rootNode[i]["productName"]

							});
					}
				}

				finishCallback (subscriptionProductInfoList);

			};

			Action callBackFailed = () => {
				finishCallback (null);
				Debug.LogError ("Error donwload subscription info for store");
			};

			ExternalDataManager.Instance.RequestGet (DataTransferURL.GetAvailableSubscriptions, successCallback, callBackFailed);
		}

		//Validate subscription.
		public void ValidateSubscription(UserProfile profile, string subscriptionId, string store, string receipt, System.Action<bool, UserSubscription, string> callback) {
			

			// Posts the store receipt together with the subscription and user identifiers. The
			// reply's subscription is read from the response node itself, not from response.data,
			// and it is not written to the local database here. The third callback argument is
			// always an empty string.
			string jsonData = JsonUtility.ToJson (new SubscribeUserData {
				id_subscription = subscriptionId,
				id_user = profile.ProfileGuid,
				store = store,
				receipt = receipt
			});

			UTF8Encoding encoding = new UTF8Encoding ();
			var raw = encoding.GetBytes (jsonData);

			Action<string> successCallback = (responseValue) => {

				JSONNode rootNode = JSON.Parse (responseValue)["response"];

				UserSubscription userSubscription = GetUserSubscriptionsFromNode(profile, rootNode);

				if(callback != null) {
					callback(true, userSubscription, "");
				}
			};



			Action callBackFailed = () => {
				if(callback != null) {
					callback(false, null, "");
				}
			};

			ExternalDataManager.Instance.RequestPost (DataTransferURL.SubscribeUser, raw, successCallback, callBackFailed);
		}

		/// <summary>
		/// Maps the server's user JSON to a UserProfile. Integer flags become booleans by comparing
		/// them with 0 or 1, so a missing update_version, flg_fraud or hasAccessToLessons gives
		/// false. The subscriptions node is then parsed and saved locally as a side effect.
		/// </summary>
		private UserProfile GetUserProfile (JSONNode profileData) {

			UserProfile profile = new UserProfile()
			{
				Email = (string)profileData["email"],
				FirstName = (string)profileData["firstName"],
				LastName = (string)profileData["lastName"],
				activeFlag = profileData["active"].AsInt,
				ProfileGuid = (string)profileData["id"],
				Location = (string)profileData["location"],
				PhotoUrl = (string)profileData["photoURI"],
				PreferredLanguage = (string)profileData["preferredLanguage"],
				UserName = (string)profileData["userName"],
				TestUserFlag = profileData["testUser"].AsInt,
				ShouldUpdateVersion = profileData["update_version"].AsInt == 1 ,
				FraudFlag = profileData["flg_fraud"].AsInt==0 ? false : true,
				NewestVersion = (string)profileData ["newest_version"],
				LastNewestVersion = (string)profileData ["last_newest_version"],
				EnrolledInPrivateClasses = profileData ["hasAccessToLessons"].AsInt == 0 ? false : true
			};

			FillUserProfileSubscriptions (ref profile, profileData ["subscriptions"]);
			return profile;
		}

		/// <summary>
		/// Tells the server the user has seen the notification for fulfilled song requests; the
		/// outcome is only logged.
		/// </summary>
		public void OnNotificateSeenNewRequests(string email) {
			Action<string> callBackSuccess = (response) => {
				//User Notificated!
			};

			Action callBackFailed = () => {
				Debug.Log ("Not Notificated!");
			};

			ExternalDataManager.Instance.RequestGet (DataTransferURL.SeenFulfilledSongsNotification + email, callBackSuccess, callBackFailed);
		}

		/// <summary>
		/// Posts the email, app version and platform. On success the callback gets a
		/// VersionUpdateAvailableInfo built from response.data; on failure it gets null.
		/// </summary>
		public void CheckIfVersionIsUpdated (string email, Action<VersionUpdateAvailableInfo> callback) {

			string jsonData = JsonUtility.ToJson (new VersionData {
				email = email,
				version = Utilities.Utilities.GetVersionNumber(),
				platform = Utilities.Utilities.GetPlatform()
			});

			UTF8Encoding encoding = new UTF8Encoding ();
			var raw = encoding.GetBytes (jsonData);

			Action<string> callBackSuccess = ( p_value) => {
				var jsonResults = JSON.Parse (p_value);
				JSONNode userData = jsonResults ["response"]["data"];
					
				Debug.Log (" CheckIfVersionIsUpdated " + p_value);

				if(callback != null) {
					callback( new VersionUpdateAvailableInfo {
						shouldShowMessage = userData ["update"].AsBool,
						version = userData ["current_version"],
						updateText = userData ["text"]
					});
				}
			};

			Action callBackFailed = () => {
				if(callback != null) {
					callback(null);
				}
			};

			ExternalDataManager.Instance.RequestPost (DataTransferURL.CheckVersion, raw, callBackSuccess, callBackFailed);
		}

		/// <summary>
		/// Registers a new account, with the type field taken from the profile's provider. A
		/// ProviderGuid equal to the decimal text of SocialNetwork.FACEBOOK or SocialNetwork.APPLE
		/// selects that network; a missing provider or any other GUID means email. The callback
		/// reports only success or failure and the reply body is ignored.
		/// </summary>
		public void RegisterUser(UserProfile userProfile, System.Action<bool> onFinishedSavingCallback) {

			string socialType;
			if (userProfile.UserProvider != null) {
				if (userProfile.UserProvider.ProviderGuid == ((int)SocialNetwork.FACEBOOK).ToString()) {
					socialType = "facebook";
				} else if (userProfile.UserProvider.ProviderGuid == ((int)SocialNetwork.APPLE).ToString()) {
					socialType = "apple";
				} else {
					socialType = "email";
				}

			} else {
				socialType = "email";
			}

			// socialID carries the profile GUID and password carries the profile password; both
			// are sent whatever the type.
			string jsonData = JsonUtility.ToJson (new UserData {
				email = userProfile.Email,
				firstName = userProfile.FirstName,
				lastName = userProfile.LastName,
				location = userProfile.Location,
				password = userProfile.Password,
				preferredLanguage = userProfile.PreferredLanguage,
				version = Utilities.Utilities.GetVersionNumber(),
				type = socialType,
				socialID = userProfile.ProfileGuid
			});

			UTF8Encoding encoding = new UTF8Encoding ();
			var raw = encoding.GetBytes (jsonData);

			ExternalDataManager.Instance.RequestPost (DataTransferURL.RegisterUser, raw, (p_value) => {
				if(onFinishedSavingCallback != null)
					onFinishedSavingCallback (true);
			}, () => {
				Debug.Log ("Save User To server failed ");
				if(onFinishedSavingCallback != null)
					onFinishedSavingCallback (false);
			});
		}

		/// <summary>
		/// Changes the password on the server and reports the outcome as a DisplayableMessage.
		/// Identical old and new passwords are rejected locally with no request. On success the
		/// stored auto-login password is replaced, so the next automatic login uses the new one.
		/// </summary>
		public void ChangePassword(UserProfile user, string currentPassword, string newPassword, System.Action<DisplayableMessage> onPasswordChangeComplete) {

			if (String.Equals (currentPassword, newPassword)) {
				onPasswordChangeComplete (DisplayableMessage.NewPasswordSameAsOldPassword);
				return;
			}

			string jsonData = JsonUtility.ToJson (new PasswordData {
				email = user.Email,
				currentPassword = currentPassword,
				newPassword = newPassword
			});

			UTF8Encoding encoding = new UTF8Encoding ();
			var raw = encoding.GetBytes (jsonData);

			Action< string > callBackSuccess = ( p_value) => {
				AutoLoginData.SetPassword (newPassword);
				onPasswordChangeComplete (DisplayableMessage.PasswordChanged);
			};

			Action<BestHTTPConnector.HTTPErrorResponseCode> callBackFailed = ( error) => {
				Debug.Log ("Chg Pwd Server failed with error: " + error );

				// An Error or None code is reported as a password mismatch, and every other code
				// as a general change failure. This split is available because the error-code
				// overload of RequestPost is used.
				if( error == BestHTTPConnector.HTTPErrorResponseCode.Error || error==BestHTTPConnector.HTTPErrorResponseCode.None) {
					onPasswordChangeComplete(DisplayableMessage.ChangePasswordMissmatch);
				}
				else {
					onPasswordChangeComplete(DisplayableMessage.ChangePasswordFailure);
				}
			};
				
			ExternalDataManager.Instance.RequestPost (DataTransferURL.ChangePassword, raw, callBackSuccess,  callBackFailed);
		}

		/// <summary>
		/// Registers the notification ID of the user on the server.
		/// </summary>
		/// <param name="userProfile">User profile.</param>
		/// <param name="notificationID">Notification ID.</param>
		/// <param name="onTransmitCompleteCallback">Called when the transmission ends, successful or not.</param>
		public void SubmitNotificationID(UserProfile userProfile, string notificationID,  Action onTransmitCompleteCallback) {

			string jsonData = JsonUtility.ToJson (new NotificationData {
				email = userProfile.Email,
				playerID = notificationID
			});

			UTF8Encoding encoding = new UTF8Encoding ();
			var raw = encoding.GetBytes (jsonData);

			Action<string> callBackSuccess = ( p_value) => {

				if(onTransmitCompleteCallback != null) {
					onTransmitCompleteCallback();
				}
			};

			Action callBackFailed = () => {
				Debug.Log ("Submit Notification To Server failed ");

				if(onTransmitCompleteCallback != null) {
					onTransmitCompleteCallback();
				}
			};

			ExternalDataManager.Instance.RequestPost (DataTransferURL.RegisterForNotifications, raw, callBackSuccess,  callBackFailed);
		}

		/// <summary>
		/// Posts the session length and device model, with the session time sent as the text
		/// produced by double.ToString. The callback fires on both outcomes without saying which
		/// one happened.
		/// </summary>
		public void SaveEngagementData(string email, double sessionTime, string deviceModel, Action onTransmitCompleteCallback) {

			string jsonData = JsonUtility.ToJson (new EngagementData {
				email = email,
				session_time = sessionTime.ToString(),
				device = deviceModel					
			});

			UTF8Encoding encoding = new UTF8Encoding ();
			var raw = encoding.GetBytes (jsonData);

			Action<string> callBackSuccess = ( p_value) => {

				if(onTransmitCompleteCallback != null) {
					onTransmitCompleteCallback();
				}
			};

			Action callBackFailed = () => {
				Debug.Log ("Save Engagement Data To Server failed ");

				if(onTransmitCompleteCallback != null) {
					onTransmitCompleteCallback();
				}
			};

			ExternalDataManager.Instance.RequestPost (DataTransferURL.SaveEngagementData, raw, callBackSuccess,  callBackFailed);
		}

		/// <summary>
		/// Uploads a recording for analysis. The whole file is read into memory and Base64-encoded
		/// into the JSON body, which makes it about a third larger. A missing file throws from
		/// File.ReadAllBytes before any request is made.
		/// </summary>
		public void SendRecordingForAnalysis(string userProfileGuid, int lessonServerGUID, string serverGUID, int latestRecordingDuration, string latestRecordingReverb, string path, System.Action<bool, SongPerformanceData> callback) {
			
			string jsonStringData = JsonUtility.ToJson (new RecordingData {
				id_student = userProfileGuid, 
				id_lesson = lessonServerGUID,
				id_song = serverGUID, 
				duration = latestRecordingDuration, 
				reverb = latestRecordingReverb,
				file = Convert.ToBase64String (File.ReadAllBytes (path))
			});

			UTF8Encoding encoding = new UTF8Encoding ();
			var raw = encoding.GetBytes (jsonStringData);

			// Builds SongPerformanceData from response.data: one BarPerformance per chartData
			// entry in server order, with the array sized to the entry count, plus every property
			// of the aditionalData object copied as a string.
			Action<string> callBackSuccess = ( responseValue) => {
				JSONNode rootNode = JSON.Parse (responseValue)["response"]["data"];

				SongPerformanceData data = new SongPerformanceData ();
				data.message = rootNode ["message"];
				data.barsData = new BarPerformance[rootNode ["chartData"].Count];
				data.additionalData = new Dictionary<string, string> ();

				JSONNode chartDataNode = rootNode ["chartData"];
				for (int index = 0; index < chartDataNode.Count; index++) {
					data.barsData [index] = new BarPerformance {
						pitchValue = chartDataNode [index] ["pitchValue"].AsFloat, 
						tempoValue = chartDataNode [index] ["tempoValue"].AsFloat, 
						pitchColor = chartDataNode [index] ["pitchColor"],
						tempoColor = chartDataNode [index] ["tempoColor"]
					};
				}

				// The cast throws if the aditionalData node is not a JSON object.
				foreach (KeyValuePair<string, JSONNode> extraDataValue in (JSONObject) rootNode ["aditionalData"]) {
					data.additionalData.Add (extraDataValue.Key, (string) extraDataValue.Value);
				}

				if (callback != null) {
					callback (true, data);
				}
				
			};

			// A failure still passes a new, empty SongPerformanceData rather than null.
			Action<BestHTTPConnector.HTTPErrorResponseCode> callBackFailed = ( errorCode) => {
				Debug.Log ("Analysis failed: " + errorCode);

				if (callback != null) {
					callback (false, new SongPerformanceData ());
				}			
			};

			ExternalDataManager.Instance.RequestPost (DataTransferURL.AnalyseRecording, raw, callBackSuccess,  callBackFailed, RecordingUploadConnectionTimeout, RecordingUploadTimeout);
		}

		/// <summary>
		/// Sends the same upload body as SendRecordingForAnalysis to the save endpoint, with the
		/// same longer timeouts. The callback gets only true or false, and the reply is logged
		/// after the callback runs.
		/// </summary>
		public void SaveRecording(string p_userID, int p_lessonID, string p_songId, int p_duration, string p_reverb, string p_filePath, System.Action<bool> p_callback) {

			string jsonStringData = JsonUtility.ToJson (new RecordingData {
				id_student = p_userID, 
				id_lesson = p_lessonID,
				id_song = p_songId, 
				duration = p_duration, 
				reverb = p_reverb,
				file = Convert.ToBase64String (File.ReadAllBytes (p_filePath))
			});

			UTF8Encoding encoding = new UTF8Encoding ();
			var raw = encoding.GetBytes (jsonStringData);

			Action<string> callBackSuccess = ( responseValue) =>  {

				if(p_callback != null) {
					p_callback(true);
				}

				Debug.Log ("Save Recording to Server Success: " + responseValue);
			};


			Action<BestHTTPConnector.HTTPErrorResponseCode> callBackFailed = ( errorCode) => {
				if(p_callback != null) {
					p_callback(false);
				}

				Debug.Log ("Save Recording To server failed " + errorCode );
			};

			ExternalDataManager.Instance.RequestPost (DataTransferURL.SaveRecording, raw, callBackSuccess,  callBackFailed, RecordingUploadConnectionTimeout, RecordingUploadTimeout);
		}
			
		#endregion
		
		#region Song Library 

		/// <summary>
		/// Returns the locally stored purchased songs; a null profile yields an empty list instead
		/// of a database query.
		/// </summary>
		public List<UserSong> MyLocalSongs(UserProfile userProfile) {
			if (userProfile != null) {
				return userSongDao.GetUserLocalPurchasedSongs(userProfile);
			}
			else
				return new List<UserSong> ();
		}

		/// <summary>
		/// Reads a date from the value field of the first element of response.data. A failed
		/// request reports false with DateTime.MinValue, and an unparseable value reports true with
		/// default(DateTime), which is the same value.
		/// </summary>
		public void GetFreeSubscriptionEndData (Action<bool, System.DateTime> finishCallback) {
			
			Action  callBackFailed = () => {
				Debug.LogError ("FAIL");
				finishCallback (false, DateTime.MinValue);
			};

			Action<string> callbackSuccess = ( p_value) => {
				var jsonResults = JSON.Parse (p_value);
				JSONNode songDataNode = jsonResults ["response"]["data"];
				finishCallback (true, SafeDateTimeParse(songDataNode [0] ["value"]));
			};

			ExternalDataManager.Instance.RequestGet (DataTransferURL.GetSubscriptionFreeLimitDate, callbackSuccess,  callBackFailed);
		}

		/// <summary>
		/// Reads an integer from the first element's value field; when the request fails the
		/// callback gets false and the fallback 50.
		/// </summary>
		public void GetMaxStoredSongs (Action<bool, int> finishCallback) {

			Action callBackFailed = () => {
				Debug.LogError ("FAIL");
				finishCallback (false, 50);
			};

			Action<string> callbackSuccess = ( p_value) => {
				var jsonResults = JSON.Parse (p_value);
				JSONNode songDataNode = jsonResults ["response"]["data"];
				finishCallback (true, (int)songDataNode [0] ["value"]);
			};

			ExternalDataManager.Instance.RequestGet (DataTransferURL.GetMaxStoredSongs, callbackSuccess,  callBackFailed);
		}



		/// <summary>
		/// Gets the song details from server for the given song GUID.
		/// </summary>
		/// <param name="userProfile">User profile.</param>
		/// <param name="songGUID">Song GUID.</param>
		/// <param name="onGetSongCallback">On get song callback.</param>
		public void GetSongDetails (UserProfile userProfile, string songGUID, Action<bool, UserSong> onGetSongCallback) {
			Action onSearchFailCallback = () => {
				onGetSongCallback (false, null);
			}; 

			// Any non-empty data node counts as found and is parsed as a single song. An empty
			// node takes the same path as a failed request.
			Action<string> onSearchCompleteCallBack = ( p_value) => {
				var jsonResults = JSON.Parse(p_value);
				JSONNode reponseNode = jsonResults["response"];
				JSONNode songDataNode = reponseNode ["data"];

				string responseTimestamp = reponseNode ["dateTime"];
				// Refreshes the shared server clock offset before the song is built.
				processServerTime (responseTimestamp);

				// If we find one song, we are happy, if more, we have a problem. :/
				if (songDataNode.Count > 0) {
					// Got it good, send it back.
					onGetSongCallback (true, GetUserSong (userProfile, songDataNode));
				} else {
					// If we can't find it
					if(onSearchFailCallback != null) {
						onSearchFailCallback();
					}
				}
			};
				
			// The path is the song base URL, then the user's email and the song GUID, separated by
			// slashes.
			ExternalDataManager.Instance.RequestGet (DataTransferURL.Song + "/" + userProfile.Email + "/" + songGUID, onSearchCompleteCallBack, onSearchFailCallback);
		}

		/// <summary>
		/// Builds a SongInfo from one song JSON object; the lesson, album and premium flags are
		/// true only for the value 1.
		/// </summary>
		SongInfo GetSongInfo (JSONNode songData) {

			SongInfo tempSongInfo = new SongInfo {
				ServerGUID = songData ["songId"],
				Artist = songData ["artist"],
				Language = songData ["language"],
				Lyricist = songData ["lyricist"],
				MovieName = songData ["movieName"],
				MusicDirector = songData ["musicDirector"],
				SongName = songData ["songName"],
				AlbumArtUrl = songData ["albumArtURI"],
				AlbumArtThumbnailURI = songData ["albumArtThumbnailURI"],
				Version = songData ["version"],
				IsLessonFlag = songData ["flg_lesson"].AsInt == 1,
				IsInAlbum = songData ["flg_album"].AsInt == 1,
				IsPremium = songData ["flg_premium"].AsInt == 1
			};

			// When only the thumbnail address exists, the full image address is derived by
			// deleting every _thumb from it: images/cover_thumb.jpg becomes images/cover.jpg.
			if (string.IsNullOrEmpty (tempSongInfo.AlbumArtUrl) && ! string.IsNullOrEmpty (tempSongInfo.AlbumArtThumbnailURI)) {
				// There was no album art url, but there is thumbnail for it, compute the full uri from it.
				tempSongInfo.AlbumArtUrl = tempSongInfo.AlbumArtThumbnailURI.Replace ("_thumb", "");
			}

			// year to have the format "yyyy-MM-dd HH:mm:ss"
			string year = songData ["year"];
			// The server sends the literal text null for a missing year. Otherwise the first four
			// characters are parsed, so a value shorter than four characters or not starting with
			// digits throws.
			if (year != null && year != "null") {
				tempSongInfo.Year = int.Parse (year.Substring (0, 4));
			}

			tempSongInfo.TabCreator = songData ["producerName"];
			// midiAvailable is false only for 0, and a missing field reads as 0 through AsInt, so
			// it gives false as well.
			tempSongInfo.MidiAvailable = songData ["midiAvailable"].AsInt == 0 ? false : true;

			var tagsNode = songData ["tags"];
			tempSongInfo.TagList = new List<SongInfo.TagName> ();

			// Empty tag entries are skipped. Any other entry must exactly match a TagName member
			// name, or Enum.Parse throws out of the response handler.
			for (int tagIndex = 0; tagIndex < tagsNode.Count; tagIndex++) {
				if (!string.IsNullOrEmpty (tagsNode [tagIndex])) {
					tempSongInfo.TagList.Add (
						(SongInfo.TagName)System.Enum.Parse (typeof(SongInfo.TagName), tagsNode [tagIndex])); 
				}
			}

			return tempSongInfo;
		}

		/// <summary>
		/// Wraps GetSongInfo with user-specific fields and asks userSongDao for the local file
		/// path, so every parsed song carries whatever path the local database holds for it.
		/// </summary>
		UserSong GetUserSong (UserProfile userProfile, JSONNode songData) {
			
			UserSong userSong = new UserSong 
			{
				SongInfo = GetSongInfo (songData),
				UserProfileGuid = userProfile.ProfileGuid,
				TransactionDate = SafeDateTimeParse(songData ["transactionDate"]),
				FavoriteFlag = songData ["favoriteFlag"].AsInt == 0 ? false : true
			};

			userSong.LocalFilePath = GetUserSongFilePath (userSong);

			return userSong;
		}

		/// <summary>
		/// Gets the user song file path.
		/// </summary>
		/// <returns>The user song file path.</returns>
		/// <param name="userSong">User song.</param>
		public string GetUserSongFilePath (UserSong userSong) {
			// Delegates to userSongDao; SyncMnk treats an empty result, or a path to a missing
			// file, as needing a download.
			return userSongDao.GetFilePath (userSong);
		}

		/// <summary>
		/// Searches song requests. The URL is the endpoint, the email, the search text and
		/// maxNumberOfList, so the default 0 is still sent as the last path segment.
		/// </summary>
		public void SearchRequests(string searchString, UserProfile userProfile, System.Action<bool, List<SongRequest>> onSearchFinishedCallback, int maxNumberOfList = 0 ) {

			List<SongRequest> returnListOfSongRequests = new List<SongRequest> ();

			Action<string> onSearchCompleteCallBack = ( p_value) => {

				var jsonResults = JSON.Parse(p_value);
				JSONNode reponseNode = jsonResults["response"];
				JSONNode songDataNode = reponseNode ["data"];

				string responseTimestamp = reponseNode ["dateTime"];
				processServerTime (responseTimestamp);

				if (songDataNode.Count > 0) {
					for (int index = 0; index < songDataNode.Count; index++) {
						SongRequest tempSongInfo = new SongRequest ();

						tempSongInfo.DateFullfilled = SafeDateTimeParse (songDataNode [index] ["dat_fulfilled"]);

						// SafeDateTimeParse returns default(DateTime), which equals
						// DateTime.MinValue, for missing or zero dates. This check therefore keeps
						// only unfulfilled requests and drops fulfilled ones.
						if (tempSongInfo.DateFullfilled == DateTime.MinValue) {
							tempSongInfo.SongRequestID = songDataNode [index] ["id"];
							tempSongInfo.ServerGUID = songDataNode [index] ["songId"];
							tempSongInfo.CurrentUserRequested = songDataNode [index] ["requested"].AsInt == 1;
							tempSongInfo.DateRequested = SafeDateTimeParse (songDataNode [index] ["date_requested"]);
							tempSongInfo.Album = songDataNode [index] ["album"];
							tempSongInfo.SongArtist = songDataNode [index] ["songArtist"];
							tempSongInfo.AlbumArtUrl = songDataNode [index] ["albumArtURI"];
							tempSongInfo.MusicDirector = songDataNode [index] ["musicDirector"];
							tempSongInfo.SongName = songDataNode [index] ["songName"];
							tempSongInfo.RequestCount = songDataNode [index] ["numberOfRequests"].AsInt;
							tempSongInfo.IsFastTrack = songDataNode [index] ["fastTrack"].AsInt == 1;
							tempSongInfo.ProducerEmail = songDataNode [index] ["email"];
							tempSongInfo.MovieName = songDataNode [index] ["movieName"];

							// The server can send the literal text null; it is turned into a real
							// null so callers can test the producer email directly.
							if (tempSongInfo.ProducerEmail == "null") {
								tempSongInfo.ProducerEmail = null;
							}

							returnListOfSongRequests.Add (tempSongInfo);
						}
					}
				}

				if(onSearchFinishedCallback != null) {
					onSearchFinishedCallback (true, returnListOfSongRequests);
				}
			};

			Action callBackFailed = () => 
			{
				if(onSearchFinishedCallback != null) {
					onSearchFinishedCallback (false, null);
				}
			}; 

				
			ExternalDataManager.Instance.RequestGet(DataTransferURL.RequestedSongs + userProfile.Email + "/" + searchString + "/" + maxNumberOfList, 
				onSearchCompleteCallBack, callBackFailed);
		}

		/// <summary>
		/// Search online
		/// </summary>
		/// <returns>The songs online.</returns>
		/// <param name="searchString">Search string.</param>
		/// <param name="onSearchFinishCallback">On search finish callback.</param>
		public void SearchSongs(UserProfile userProfile, string searchString, System.Action< bool, Dictionary<WorldSearchSubCategories, List<UserSong>>, List<AlbumInfo> > onSearchFinishCallback) {

			// Created once per call and filled inside the success handler, keyed by search
			// category.
			Dictionary<WorldSearchSubCategories, List<UserSong>> dictSongsByCategories = new Dictionary<WorldSearchSubCategories, List<UserSong>>();

			Action<string> onSearchCompleteCallBack = ( p_value) => {

				var jsonResults = JSON.Parse(p_value);
				JSONNode reponseNode = jsonResults["response"];
				JSONNode songDataNode = reponseNode["data"];

				string responseTimestamp = reponseNode ["dateTime"];
				processServerTime (responseTimestamp);

				// The array position doubles as the WorldSearchSubCategories value. Indexes 0 to 3
				// are cast to the enum for the song groups, so this order must match the enum's
				// numbering. albums, the last entry, goes to the album list instead.
				var dataFilter = new string[] {"songName", "movieName", "musicDirector", "artist" ,"albums"};

				// If we find one song, we are happy, if more, we have a problem. :/
				if (songDataNode.Count > 0) {

					var albumSongs = new List<AlbumInfo> ();

					for (int dataIndex = 0; dataIndex < dataFilter.Length; dataIndex++) {

						JSONNode albumNode = songDataNode[dataFilter[dataIndex]];

						if (dataFilter [dataIndex] != "albums") {

							List<UserSong> responseSongs = new List<UserSong> ();
							for (int index = 0; index < albumNode.Count; index++) {

								responseSongs.Add (GetUserSong (userProfile, albumNode [index]));

							}
							dictSongsByCategories.Add ((WorldSearchSubCategories)dataIndex, responseSongs);
						} else {

							for (int index = 0; index < albumNode.Count; index++) {
								albumSongs.Add (ParseAlbum (albumNode [index]));
							}
						}
					}
						
					onSearchFinishCallback (true, dictSongsByCategories, albumSongs);
				} else {
					// An empty data node is reported the same way as a failed request: false with
					// two nulls.
					onSearchFinishCallback (false, null, null);
				}
			};
				
			Action callBackFailed = () => {
				Debug.LogError ("search failed ");
				onSearchFinishCallback (false, null, null);
			}; 
				
			// In this path the search text comes before the email, whereas SearchRequests puts the
			// email first.
			ExternalDataManager.Instance.RequestGet(DataTransferURL.CategorizedSongSearch + searchString + "/" + userProfile.Email, onSearchCompleteCallBack, callBackFailed);
		}

		/// <summary>
		/// Re-requests an existing SongRequest by forwarding its song fields to RequestSong with no
		/// year; the lyricist comes from the request object.
		/// </summary>
		public void RequestAdditionToSong(SongRequest p_songRequest, UserProfile p_userProfile, Action<bool> p_success) {

			Debug.Log (" RequestAdditionToSong " + p_songRequest.SongName + " artist " + p_songRequest.SongArtist + " movie  " + p_songRequest.MovieName);

			RequestSong (  p_userProfile, p_songRequest.SongName,
				p_songRequest.MusicDirector,p_songRequest.SongArtist,	p_songRequest.Album,
				p_songRequest.Lyricist, p_songRequest.MovieName, null, p_success);
		}


		/// <summary>
		/// Requests song.
		/// Takes the data to request a song in the userProfile that is passed to the function.
		/// </summary>
		/// <param name="p_userProfile">Profile to request for.</param>
		/// <param name="song">Song requested by User.</param>
		public void  RequestSong(UserProfile p_userProfile, string SongName, string musicDirector, string SongArtist,
			string SongAlbum, string Lyricist, string movieName, string year, System.Action<bool> onFinishCallback) {
			
			// requestDate is the device's local time, formatted with a 12-hour clock and an AM/PM
			// designator, not the server time.
			string jsonData = JsonUtility.ToJson (new RequestSongData {
				songName = SongName,
				musicDirector = musicDirector,
				songArtist = SongArtist,
				lyricist = Lyricist,
				year = year,
				album = SongAlbum,
				email = p_userProfile.Email,
				movieName = movieName,
				requestDate = DateTime.Now.ToString("yyyy-MM-dd h:mm tt")
			});
			
			UTF8Encoding encoding = new UTF8Encoding ();
			var raw = encoding.GetBytes (jsonData);

			Action<string> callBackSuccess = ( p_value ) => {
				if(onFinishCallback != null) {
					onFinishCallback(true);
				}
			};

			// The error code is not used; the callback gets false for every error.
			Action<BestHTTPConnector.HTTPErrorResponseCode> callBackFailed = ( h ) => {
				Debug.LogError ("Add song request To server failed ");

				if(onFinishCallback != null) {
					onFinishCallback(false);
				}
			};

			ExternalDataManager.Instance.RequestPost(DataTransferURL.AddSongRequest, raw, callBackSuccess, callBackFailed );
		}


		/// <summary>
		/// Gets the image from web.
		/// </summary>
		/// <param name="webAddress">Web address.</param>
		/// <param name="onImageDownloadComplete">On image download complete.</param>
		public void GetImageFromWeb (string webAddress, System.Action< bool, string, Texture2D> onImageDownloadComplete) {

			Action<Texture2D> success = ( p_value) => {

				if(onImageDownloadComplete != null) {
					onImageDownloadComplete (true, webAddress, p_value);
				}
			};

			// On failure the address is not passed back: the callback receives false with a null
			// address and a null texture, so callers that match replies by address must handle
			// that case.
			Action failed = () => {
				Debug.Log (string.Format("Image download failed <{0}>", webAddress));

				if(onImageDownloadComplete != null) {
					onImageDownloadComplete (false, null, null);
				}
			}; 

			ExternalDataManager.Instance.RequestGetTexture (webAddress, success, failed);
		}

		/// <summary>
		/// Gets the raw data from web.
		/// </summary>
		/// <param name="webAddress">Web address.</param>
		/// <param name="onDataDownloadComplete">On data download complete.</param>
		public void GetRawDataFromWeb(string webAddress, System.Action<bool, string, byte[]> onDataDownloadComplete) {

			Action<byte[]> success = ( p_value) => {

				if(onDataDownloadComplete != null) {
					onDataDownloadComplete (true, webAddress, p_value);
				}
			};

			// Same contract as GetImageFromWeb: a failure reports null for both the address and
			// the data.
			Action failed = () => {
				Debug.Log (string.Format("Data download failed <{0}>", webAddress));

				if(onDataDownloadComplete != null) {
					onDataDownloadComplete (false, null, null);
				}
			}; 

			ExternalDataManager.Instance.RequestGetRaw(webAddress, success, failed);
		}


		/// <summary>
		/// Writes the songs to both userSongDao and tabDataDao, the user data first and then the
		/// song metadata.
		/// </summary>
		public void SaveSongList (List<UserSong> songList) {
			userSongDao.SaveSongList (songList);
			tabDataDao.SaveSongList (songList);
		}

		/// <summary>
		/// Single-song counterpart; tabDataDao stores only the SongInfo part.
		/// </summary>
		public void SaveSong (UserSong song) {
			userSongDao.SaveSong (song);
			tabDataDao.SaveSong (song.SongInfo);

		}

		/// <summary>
		/// Persists only the local file path, which SyncMnk uses after a download.
		/// </summary>
		public void SaveFilePath (UserSong __us) {
			userSongDao.SaveFilePath (__us);
		}

		/// <summary>
		/// Syncs the mnk.
		/// If the file does not exists locally and the user is online, it will request to download the file, if the user is not, just pass through;
		/// people can use online for now, the model is not super restricted as it was.
		/// </summary>
		/// <param name="userSong">User song.</param>
		public void SyncMnk(UserProfile profile, UserSong userSong, System.Action<UserSong> callback) {
			
			// Downloads only when there is no recorded path or the file at it is gone. The
			// callback gets the updated song only after a successful download; every other
			// outcome, including a file that already exists, hands it null.
			if (string.IsNullOrEmpty (userSong.LocalFilePath) || !File.Exists (userSong.LocalFilePath)) {

				// Fetch the URL for this users to download this song.
				GetMidiURL (profile, userSong, (Error, URL, transactionTime) => {

					if(!string.IsNullOrEmpty(URL)) {
						// We have the URL, initiate the download
						DownloadMnkFile (URL, (downloadMIDIsuccess, MIDI_Path_Encrypted, MIDI_Path_Decrypted) => {
							// DisplayableMessage.None means success. The encrypted file path is
							// stored and persisted before the callback, so the next call finds the
							// file.
							if (downloadMIDIsuccess == DisplayableMessage.None) {
								userSong.LocalFilePath = MIDI_Path_Encrypted;
								SaveFilePath (userSong);
								if(callback != null) {
									callback(userSong);
								}
							} else {
								if(callback != null) {
									callback(null);
								}
							}
						});
					}
					else {
						if(callback != null) {
							callback(null);
						}
					}
				});

			} else {
					if(callback != null) {
						callback(null);
					}
			}
		}

		#endregion
	

		#region Favorite and Completed functions

		/// <summary>
		/// Saves locally first so the change survives offline. The server is updated only if the
		/// blocking connectivity check passes, and this method does not retry a skipped server
		/// update.
		/// </summary>
		public void SaveFavorite (UserProfile userProfile, UserSong userSong) {
			userSongDao.SaveFavorite (userSong);

			if (VerifyInternetConnection ()) {
				SaveFavToServer(userProfile, userSong);
			}
		}

		/// <summary>
		/// Same local-then-server order for lesson completion; the server call uses the lesson GUID
		/// of the song.
		/// </summary>
		public void SaveCompleted (UserProfile userProfile, UserSong userSong) {
			userSongDao.SaveCompleted (userSong);

			if (VerifyInternetConnection ()) {
				SaveCompletedToServer (userProfile, userSong);
			}
		}

		#endregion

		#region Local songs and  song infos

		/// <summary>
		/// Local lookups only, with no network access.
		/// </summary>
		public UserSong GetLocalUserSong (UserProfile userProfile, SongInfo songInfo) {
			return userSongDao.GetUserSong (userProfile, songInfo);
		}

		public SongInfo GetLocalSongInfo (string serverGUID) {
			return userSongDao.GetUserSongInfo (serverGUID);
		}
		#endregion

		#region User data (favorites, complete, trending, popular, recently added)

		/// <summary>
		/// Gets the songs of the user library.
		/// </summary>
		/// <param name="userProfile">User profile.</param>
		/// <param name="onSearchResultsCallback">On get list complete callback.</param>

		public void GetUserLibrary(UserProfile userProfile, Action<bool, List<UserSong>> onSearchResultsCallback) {
			// The library endpoint is one of the URLs that GetSongList recognizes as carrying
			// songs directly in response.data.
			GetSongList (DataTransferURL.UserLibrary + userProfile.Email, userProfile, onSearchResultsCallback);
		}

		/// <summary>
		/// Parses every element of response.data as an album. Failure yields false with an empty
		/// list, never null.
		/// </summary>
		public void GetUserLibraryAlbums(UserProfile userProfile, Action<bool, List<AlbumInfo>> callback) {

			Action<string> successCallback = ( value) => {
				var retVal = new List<AlbumInfo>();

				var jsonResults = JSON.Parse (value);
				JSONNode songDataNode = jsonResults ["response"]["data"];

				if(songDataNode.Count > 0) {
					for(int i = 0; i < songDataNode.Count; i ++) {
						retVal.Add(ParseAlbum(songDataNode[i]));
					}
				}

				if(callback != null) {
					callback(true, retVal);
				}
			};

			Action failedCallback = () => {

				if(callback != null) {
					callback(false, new List<AlbumInfo>());
				}

				Debug.LogError("Get Album from song failed ");
			};

			ExternalDataManager.Instance.RequestGet(DataTransferURL.GetAllUserAlbums + userProfile.Email, successCallback, failedCallback);
		}

		/// <summary>
		/// Same parsing as GetUserLibraryAlbums, for the albums linked to one song ID.
		/// </summary>
		private void GetAlbumsFromSong (string songID, Action<bool, List<AlbumInfo>> callback) {

			Action<string> successCallback = ( value) => {
				var retVal = new List<AlbumInfo>();

				var jsonResults = JSON.Parse (value);
				JSONNode songDataNode = jsonResults ["response"]["data"];

				if(songDataNode.Count > 0) {
					for(int i = 0; i < songDataNode.Count; i ++) {
						retVal.Add(ParseAlbum(songDataNode[i]));

					}
				}
				if(callback != null) {
					callback(true, retVal);
				}
			};

			Action failedCallback = () => {

				if(callback != null) {
					callback(false, new List<AlbumInfo>());
				}

				Debug.LogError("Get Album from song failed ");
			};

			ExternalDataManager.Instance.RequestGet(DataTransferURL.GetAlbumsFromSong + songID, successCallback, failedCallback);
		}

		/// <summary>
		/// Gets the recently added song infos.
		/// </summary>
		/// <param name="userProfile">User profile.</param>
		/// <param name="onSearchResultsCallback">On search results callback.</param>
		public void GetRecentlyAddedSongInfos (UserProfile userProfile, Action<bool, List<SongInfo>> onSearchResultsCallback) {
			// The trailing number is sent as a path segment; GetSongInfoList reads the songs from
			// response.data.results.
			GetSongInfoList (DataTransferURL.RecentlyAdded + userProfile.Email + "/12", userProfile, onSearchResultsCallback);
		}

		public void GetUserFulfilmentUserSongs(UserProfile userProfile, Action<bool, List<UserSong>> onSearchResultsCallback) {

			// Forwards GetSongList's result. The fulfilled-songs URL makes GetSongList read
			// response.data directly and record each song's notified flag.
			GetSongList (DataTransferURL.AllUserFulfilledSongs+userProfile.Email, userProfile, (sucess, finishDownloadingSontListCallback)=>
				{
					if (sucess) {
						if (onSearchResultsCallback != null) {
							if (onSearchResultsCallback != null)
								onSearchResultsCallback (true, finishDownloadingSontListCallback);
						}
						else if (onSearchResultsCallback != null)
							onSearchResultsCallback(false,null);
					}
					else if (onSearchResultsCallback != null)
						onSearchResultsCallback(false,null);
				});
		}


		public void GetUserFulfilmentSongInfos(UserProfile userProfile, Action<bool, List<SongInfo>> onSearchResultsCallback) {
			GetSongInfoList (DataTransferURL.UserFulfilledRecently+userProfile.Email, userProfile, onSearchResultsCallback);
		}

		/// <summary>
		/// Gets the popular song infos.
		/// </summary>
		/// <param name="userProfile">User profile.</param>
		/// <param name="onSearchResultsCallback">On search results callback.</param>
		public void GetPopularSongInfos (UserProfile userProfile, Action<bool, List<SongInfo>> onSearchResultsCallback) {
			GetSongInfoList(DataTransferURL.Popular + userProfile.Email + "/30", userProfile, onSearchResultsCallback);
		}

		/// <summary>
		/// Gets the popular user songs.
		/// </summary>
		/// <param name="userProfile">User profile.</param>
		/// <param name="onSearchResultsCallback">On search results callback.</param>
		public void GetPopularUserSongs(UserProfile userProfile, Action<bool, List<UserSong>> onSearchResultsCallback) {
			// Returns full UserSong objects through GetSongList, deduplicated by server GUID.
			GetSongList(DataTransferURL.Popular + userProfile.Email+"/50", userProfile, onSearchResultsCallback);
		}
		/// <summary>
		/// Gets the recently added songs.
		/// </summary>
		/// <param name="userProfile">User profile.</param>
		/// <param name="onSearchResultsCallback">On search results callback.</param>
		public void GetRecentlyAddedUserSongs (UserProfile userProfile, Action<bool, List<UserSong>> onSearchResultsCallback) {
			GetSongList(DataTransferURL.RecentlyAdded + userProfile.Email + "/50", userProfile, onSearchResultsCallback);
		}
		/// <summary>
		/// Gets the user play history.
		/// </summary>
		/// <param name="userProfile">User profile.</param>
		/// <param name="onSearchResultsCallback">On search results callback.</param>
		public void GetUserPlayHistory (UserProfile userProfile, Action<bool, List<UserSong>> onSearchResultsCallback) {
			// The play-history URL is one of those that GetSongList reads from response.data
			// directly.
			GetSongList(DataTransferURL.GetPlayHistory + userProfile.Email+"/25", userProfile, onSearchResultsCallback);
		}

		/// <summary>
		/// Delegates to lessonDao and passes the callback through unchanged.
		/// </summary>
		public void ForceUpdateSongsAsLessons( UserProfile userProfile,  List<UserSong> lessonSong, System.Action callback){
			lessonDao.ForceSetSongsAsLessons (userProfile, lessonSong, callback);
		}
		#endregion

		#region Search functions

		/// <summary>
		/// Gets the songs for tags.
		/// </summary>
		/// <returns>The songs for tags.</returns>
		/// <param name="userProfile">User profile.</param>
		/// <param name="tagsList">Tags list.</param>
		/// <param name="onSearchResultsCallback">On search results callback.</param>
		public void GetSongsForTags (UserProfile userProfile, List<SongInfo.TagName> tagsList, Action<bool, List<UserSong>> onSearchResultsCallback) {

			// Tag enum values are sent by member name, so renaming a TagName member changes what
			// the server receives.
			string[] tagsArr = new string[tagsList.Count];
			for (int index = 0; index < tagsList.Count; index++) {
				tagsArr [index] = tagsList [index].ToString ();
			}

			string jsonData = JsonUtility.ToJson (new TagSearch {
				email = userProfile.Email,
				search = tagsArr
			});

			UTF8Encoding encoding = new UTF8Encoding ();
			var raw = encoding.GetBytes (jsonData);

			// Posted songs are read from response.data and, unlike GetSongList results, are not
			// deduplicated.
			PostSongInfoList (DataTransferURL.TagSearch, raw, userProfile, onSearchResultsCallback);
		}

		/// <summary>
		/// Gets the user's requested songs.
		/// </summary>
		/// <returns>The user's requested songs.</returns>
		/// <param name="userProfile">User profile.</param>
		/// <param name="onSearchResultsCallback">On search results callback.</param>
		public void GetUserSongRequests (UserProfile userProfile, Action<bool, List<SongRequest>> searchResultsCallback) {
			// GetRequestInfoList returns only unfulfilled requests, newest request first.
			GetRequestInfoList(DataTransferURL.MySongRequests + userProfile.Email, searchResultsCallback);
		}

		/// <summary>
		/// Gets all total request songs.
		/// </summary>
		/// <returns>The all request songs.</returns>
		/// <param name="userProfile">User profile.</param>
		/// <param name="onSearchResultsCallback">On search results callback.</param>
		public void GetTrendingSongRequests(UserProfile userProfile, Action<bool, List<SongRequest>> searchResultsCallback) {
			GetRequestInfoList(DataTransferURL.TrendingSongRequests + userProfile.Email+ "/30", searchResultsCallback);
		}

		/// <summary>
		/// Gets the favorites.
		/// </summary>
		/// <param name="userProfile">User profile.</param>
		/// <param name="onSearchResultsCallback">On search results callback.</param>
		public void GetFavorites (UserProfile userProfile, Action<bool, List<UserSong>> searchResultsCallback) {
			GetSongList(DataTransferURL.UserFavorites + userProfile.Email, userProfile, searchResultsCallback);
		}

		#endregion

		#region Get Chords

		/// <summary>
		/// Returns the chord text found in response.data as a string. DisplayableMessage.None marks
		/// success and GetChordsFailure marks a failed request.
		/// </summary>
		public void GetChordsFromServer (SongInfo songInfo, Action<DisplayableMessage, string> onFinishCallback) {
			Action<string> callBackSuccess = ( p_value) => {
				var jsonResults = JSON.Parse (p_value);

				var data = (string)jsonResults["response"]["data"];

				
				if(onFinishCallback != null) {
					onFinishCallback (DisplayableMessage.None, data);
				}
			};

			Action callBackFailed = () => {
				Debug.LogError ("Get Chords failed ");
				if(onFinishCallback != null) {
					onFinishCallback (DisplayableMessage.GetChordsFailure, null);
				}
			};

			ExternalDataManager.Instance.RequestGet (DataTransferURL.SongChords + songInfo.ServerGUID, callBackSuccess, callBackFailed);
		}

		#endregion

		/// <summary>
		/// Posts the email and song GUID; the callback reports only whether the request succeeded.
		/// </summary>
		public void AddToPlayHistory (UserProfile userProfile, UserSong userSong, Action<bool> onFinishedCallback) {
			
			string jsonData = JsonUtility.ToJson (new PlayHistory  {
				email = userProfile.Email,
				songId = userSong.SongInfo.ServerGUID
			});

			UTF8Encoding encoding = new UTF8Encoding ();
			var raw = encoding.GetBytes (jsonData);

			Action callBackFailed = () => {
				Debug.Log ("Add to Play History server failed");

				if(onFinishedCallback != null) {
					onFinishedCallback(false);
				}
			};

			Action<string> callBackSuccess = (response) => {
				if(onFinishedCallback != null) {
					onFinishedCallback(true);
				}
			};

			ExternalDataManager.Instance.RequestPost (DataTransferURL.AddToHistory, raw, callBackSuccess, callBackFailed);
		}

		#region MNK/MIDI download

		/// <summary>
		/// Downloads the mnk file, encrypts it and saves it on the device.
		/// </summary>
		/// <param name="webAddress">Web address of the file.</param>
		/// <param name="onDownloadCompleteCallback">On download complete callback.</param>
		/// <param name="onHandleProgressCallback">On download progress callback.</param>
		public void DownloadMnkFile(string webAddress, Action <DisplayableMessage, string, string> onDownloadCompleteCallback, Action<float> onHandleProgressCallback = null) {
			
			// Saves the downloaded bytes encrypted. A null body is ignored without calling either
			// callback.
			Action<byte[]> callBackSuccess = ( p_value) => {
				if (p_value != null) {
					// The file name is the last 32 characters of the URL plus .mnk, so the same
					// URL always maps to the same file and a second download replaces it. A URL
					// shorter than 32 characters throws here.
					String name  = webAddress.Substring(webAddress.Length-32,32) + ".mnk"; 
					string path = System.IO.Path.Combine(Application.persistentDataPath,"Songs");
					if(!System.IO.Directory.Exists(path))
					{
						System.IO.Directory.CreateDirectory  (path);
					}

					string pathToSave = System.IO.Path.Combine (path, name);
					// The bytes are encrypted before they are written to storage. The third
					// callback argument, the decrypted path, is always null here.
					byte[] fileData = InMemorySecureFile.EncryptFile (p_value);

					System.IO.File.WriteAllBytes (pathToSave, fileData);

					if (onDownloadCompleteCallback != null) {
						onDownloadCompleteCallback (DisplayableMessage.None, pathToSave, null);
					}
				}
			};

			Action callBackFailed = () => {
				Debug.Log ("DownloadMnk failed: " + webAddress);

				if (onDownloadCompleteCallback != null) {
					onDownloadCompleteCallback (DisplayableMessage.DownloadMidiFailure, null, null);
				}
			}; 

			// RequestGetRaw returns the BestHTTP request, which lets a progress handler be
			// attached after the request is created.
			HTTPRequest req  = ExternalDataManager.Instance.RequestGetRaw (webAddress, callBackSuccess,  callBackFailed);

			if (onHandleProgressCallback != null) {
				// maxT keeps the reported progress from moving backwards: fractions of 0.4, 0.3
				// and 0.6 are reported as 0.4, 0.4 and 0.6.
				float maxT = 0;
				req.OnProgress += delegate (HTTPRequest originalRequest, long downloaded, long length) {
					float t = (float)downloaded / (float)length;

					if(t>maxT)
						maxT = t;

					onHandleProgressCallback (maxT);
				};
			}
		}
		#endregion

		#region Helper functions

		/// <summary>
		/// Saves the completed song to the server
		/// </summary>
		/// <param name="userProfile">User profile.</param>
		/// <param name="userSong">User song.</param>
		public void SaveCompletedToServer (UserProfile userProfile, UserSong userSong) {


			// The completed-lesson request identifies the lesson by its lesson server GUID, not
			// the song's, and the result is only logged.
			string jsonData = JsonUtility.ToJson (new CompletedData {
				id = userSong.SongInfo.LessonServerGUID.ToString(),
				email = userProfile.Email
			});

			UTF8Encoding encoding = new UTF8Encoding ();
			var raw = encoding.GetBytes (jsonData);

			Action<string> callBackSuccess = ( responseValue) =>  {
				Debug.Log ("Saved completed to Server Success: " + responseValue);
			};

			Action callBackFailed = () => {
				Debug.LogError ("Save completed To server failed");
			};

			ExternalDataManager.Instance.RequestPost (DataTransferURL.SetLessonComplete, raw, callBackSuccess,  callBackFailed);
		}


		/// <summary>
		/// Saves the favorite to server.
		/// </summary>
		/// <param name="userProfile">User profile.</param>
		/// <param name="userSong">User song.</param>
		public void SaveFavToServer (UserProfile userProfile, UserSong userSong) {

			string jsonData = JsonUtility.ToJson (new FavData {
				email = userProfile.Email,
				songId = userSong.SongInfo.ServerGUID
			});


			UTF8Encoding encoding = new UTF8Encoding ();
			var raw = encoding.GetBytes (jsonData);

			Action<string> callBackSuccess = ( responseValue) =>  {
				Debug.Log ("Sav Favorite to Server Success: " + responseValue);
			};

			Action callBackFailed = () => {
				Debug.LogError ("Save Favorite To server failed");
			};

			// The song's current FavoriteFlag picks the add or the remove endpoint, so callers
			// must set the flag to its new state before calling. SaveFavorite passes the same song
			// it has just stored locally.
			ExternalDataManager.Instance.RequestPost (userSong.FavoriteFlag ?
				DataTransferURL.AddFavorite :
				DataTransferURL.RemoveFavorite, raw, callBackSuccess,  callBackFailed);
		}

		/// <summary>
		/// Gets the URL of the requested song.
		/// </summary>
		/// <returns>The midi URL.</returns>
		/// <param name="userProfile">User profile.</param>
		/// <param name="userSong">User song.</param>
		/// <param name="onDownloadCompleteCallback">On download complete callback.</param>
		public void GetMidiURL (UserProfile userProfile, UserSong userSong, Action<DisplayableMessage, string, DateTime> onDownloadCompleteCallback) {

			// Gets the download link for a song's file. On success the reply's dateTime feeds both
			// the returned transaction time and the server clock offset. The SongInfo is saved to
			// tabDataDao before the callback, so the metadata is stored even if the later download
			// fails.
			UserSong responseUserSong = userSong;

			Action<string> callBackSuccess = ( p_value) => {
				var jsonResults = JSON.Parse (p_value);
				JSONNode rootNode = jsonResults ["response"];

				var MIDI_URL = (string)rootNode ["data"];
				var transactionDateString = (string)rootNode ["dateTime"];


				DateTime transactionTime = System.Convert.ToDateTime (transactionDateString); 
				processServerTime (transactionDateString);

				tabDataDao.SaveSong (responseUserSong.SongInfo);
				onDownloadCompleteCallback (DisplayableMessage.None, MIDI_URL, transactionTime);
			};

			Action callBackFailed = () => {
				Debug.LogError ("get download link failed ");
				// On failure the time is default(DateTime) and the URL is null; SyncMnk checks
				// only the URL.
				onDownloadCompleteCallback (DisplayableMessage.GetDownloadLinkFailure, null,  default(DateTime));
			};
						
			// The path ends in /preview, after the email and the song GUID.
			ExternalDataManager.Instance.RequestGet (DataTransferURL.RequestMidiUrl + userProfile.Email + "/" + responseUserSong.SongInfo.ServerGUID + "/preview", callBackSuccess, callBackFailed);
		}

		/// <summary>
		/// Shared loader for song lists fetched by GET, where the URL decides the JSON layout.
		/// Library, play history and fulfilled-song URLs carry the songs directly in response.data,
		/// while any other URL carries them under response.data.results. The check uses Contains,
		/// so it also matches longer URLs built on those endpoints.
		/// </summary>
		private void GetSongList (string url, UserProfile userProfile, Action<bool, List<UserSong>> searchResults) {

			Action<string> callBackSuccess = ( p_value) => {
				bool isFulfilledList = url.Contains (DataTransferURL.AllUserFulfilledSongs);
				string responseType;

				if (url.Contains (DataTransferURL.UserLibrary) || url.Contains (DataTransferURL.GetPlayHistory) || isFulfilledList) {
					responseType = "data";
				} else {
					responseType = "results";
				}

				List<UserSong> songList = GetUserSongListFromJson (userProfile, p_value, responseType, isFulfilledList);

				// Grouping by ServerGUID keeps the first occurrence in server order: songs A, B, A
				// come back as A, B.
				if (searchResults != null) {
					// Keep one entry per song
					searchResults (true, songList.GroupBy (x => new { x.SongInfo.ServerGUID }).Select (g => g.First ()).ToList ());
				}
			};

			Action callBackFailed = () => {
				if (searchResults != null) {
					searchResults (false, null);
				}
			};

			ExternalDataManager.Instance.RequestGet (url, callBackSuccess, callBackFailed);
		}

		/// <summary>
		/// POST variant used by tag search. It always reads response.data and returns the songs
		/// without deduplication.
		/// </summary>
		private void PostSongInfoList (string url, byte[] raw, UserProfile userProfile, Action<bool, List<UserSong>> searchResultsCallback) {

			string responseType = "data";

			Action<string> callBackSuccess = ( responseValue) => {
				List<UserSong> songList = GetUserSongListFromJson (userProfile, responseValue, responseType, false);

				if (searchResultsCallback != null) {
					searchResultsCallback (true, songList);
				}
			};

			Action callBackFailed = () => {
				Debug.LogError ("Get Songs Failed");

				if (searchResultsCallback != null) {
					searchResultsCallback (false, null);
				}
			};

			ExternalDataManager.Instance.RequestPost (url, raw, callBackSuccess, callBackFailed);
		}

		private void GetSongInfoList (string url, UserProfile userProfile, Action<bool, List<SongInfo>> searchResultsCallback) {

			Action<string> callBackSuccess = ( p_value) => {
				List<SongInfo> songInfoList = GetSongsInfoListFromJson (p_value);

				if (searchResultsCallback != null) {
					searchResultsCallback (true, songInfoList);
				}
			};

			Action callBackFailed = () => {
				if (searchResultsCallback != null) {
					searchResultsCallback (false, null);
				}
			};

			ExternalDataManager.Instance.RequestGet (url, callBackSuccess, callBackFailed);
		}

		/// <summary>
		/// Reads song infos from response.data.results and updates the server clock offset; the
		/// result is empty when that node has no children.
		/// </summary>
		private List<SongInfo> GetSongsInfoListFromJson (string jsonString) {

			List<SongInfo> retVal = new List<SongInfo> ();

			JSONNode reponseNode = JSON.Parse (jsonString)["response"];
			JSONNode songDataNode = reponseNode ["data"]["results"];

			string responseTimestamp = reponseNode ["dateTime"];
			processServerTime (responseTimestamp);

			if (songDataNode.Count > 0) {
				for (int index = 0; index < songDataNode.Count; index++) {
					retVal.Add (GetSongInfo (songDataNode [index]));
				}
			}

			return retVal;
		}

		/// <summary>
		/// Loads song requests, keeps those without a fulfilment date and returns them sorted by
		/// request date, newest first.
		/// </summary>
		private void GetRequestInfoList (string url, Action<bool, List<SongRequest>> searchResultsCallback) {

			List<SongRequest> listSongRequests = new List<SongRequest> ();

			Action<string> onSearchCompleteCallBack = ( p_value) => {

				var jsonResults = JSON.Parse(p_value);
				JSONNode reponseNode = jsonResults["response"];
				JSONNode songDataNode = reponseNode ["data"];

				string responseTimestamp = reponseNode ["dateTime"];
				processServerTime (responseTimestamp);

				if (songDataNode.Count > 0) {
					for (int index = 0; index < songDataNode.Count; index++) {
						SongRequest songRequest = new SongRequest ();

						string dateFullFilled = songDataNode [index] ["dat_fulfilled"];
						DateTime dateFordateFullFilled;
						// A TryParse failure counts as no fulfilment date, so a malformed value
						// keeps the request in the list.
						if (!DateTime.TryParse (dateFullFilled, out dateFordateFullFilled)) {
							dateFordateFullFilled = System.DateTime.MinValue;
						}
						songRequest.DateFullfilled = dateFordateFullFilled;

						if (songRequest.DateFullfilled == DateTime.MinValue) {
							songRequest.SongName = songDataNode [index] ["songName"];
							songRequest.MusicDirector = songDataNode [index] ["musicDirector"];
							songRequest.Album = songDataNode[index]["album"];

							string dateTimeSong = songDataNode [index] ["dat_added"];
							// The request date must match yyyy-MM-dd HH:mm:ss exactly. Any other
							// format throws FormatException out of the handler before the callback
							// is reached.
							songRequest.DateRequested = DateTime.ParseExact(dateTimeSong, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
							songRequest.RequestCount = songDataNode [index]["requestsCounter"].AsInt;
							songRequest.CurrentUserRequested = songDataNode [index] ["requested"].AsInt == 1;
							songRequest.IsFastTrack = songDataNode [index] ["fastTrack"].AsInt == 1;

							songRequest.ProducerEmail = songDataNode [index] ["email"];
							if (songRequest.ProducerEmail == "null") {
								songRequest.ProducerEmail = null;
							}

							listSongRequests.Add (songRequest);
						}
					}
				}

				// Order by the date requested.
				List<SongRequest> sortedListSongRequests =
					listSongRequests.OrderByDescending ( x=> x.DateRequested).ToList( );

				if(searchResultsCallback != null) {
					searchResultsCallback (true, sortedListSongRequests);
				}
			};

			// Any error code yields false and null.
			Action<BestHTTPConnector.HTTPErrorResponseCode> callBackFailed = ( error) => 
			{
				Debug.LogError ("search failed : " + error);
				if(searchResultsCallback != null) {
					searchResultsCallback (false, null);
				}
			}; 

			ExternalDataManager.Instance.RequestGet(url, onSearchCompleteCallBack, callBackFailed);
		}

		/// <summary>
		/// A responseType of data reads the songs directly from response.data; any other value
		/// reads them from response.data.results. isGettingRequestedData adds each song's notified
		/// flag, which is true only for 1.
		/// </summary>
		private List<UserSong> GetUserSongListFromJson (UserProfile userProfile, string jsonString, string responseType, bool isGettingRequestedData) {

			List<UserSong> retVal = new List<UserSong> ();

			JSONNode reponseNode = JSON.Parse (jsonString)["response"];
			JSONNode songDataNode;

			if (responseType == "data") {
				songDataNode = reponseNode ["data"];
			} else {
				songDataNode = reponseNode ["data"]["results"];
			}

			string responseTimestamp = reponseNode ["dateTime"];
			processServerTime (responseTimestamp);

			if (songDataNode.Count > 0) {
				for (int index = 0; index < songDataNode.Count; index++) {
					UserSong userSong = GetUserSong (userProfile, songDataNode [index]);

					if (isGettingRequestedData) {
						userSong.hasBeenNotifiedIfRequested = songDataNode [index] ["notified"].AsInt == 1;
					}

					retVal.Add (userSong);
				}
			}

			return retVal;
		}

		/// <summary>
		/// Lenient date parser. Empty text, 0 and the all-zero date string return
		/// default(DateTime), which equals DateTime.MinValue, and so does any text that TryParse
		/// rejects. Callers rely on that value to mean no date.
		/// </summary>
		private static DateTime SafeDateTimeParse (string dateString) {

			if (string.IsNullOrEmpty (dateString) || dateString == "0" || dateString == "0000-00-00") {
				return default(DateTime);
			}

			DateTime parsedDate;
			if (!DateTime.TryParse (dateString, out parsedDate)) {
				return default(DateTime);
			}

			return parsedDate;
		}

		#endregion

		#region Song lists

		/// <summary>
		/// Fetches an album's tracks and passes groupID back so the caller can match replies to
		/// requests. Entries without song info are skipped, because ParseTrack returns null for
		/// them, and failure yields an empty list rather than null.
		/// </summary>
		public void GetTracksForAlbum (string groupID, int albumID, UserProfile profile, System.Action<string, bool, List<TrackSong>> finishCallback) {
			
			Action<string> successCallback = ( response) => {
				var retVal = new List<TrackSong>();

				JSONNode rootNode = JSON.Parse (response)["response"]["data"];
				if (rootNode.Count>0) {
					for(int i = 0; i < rootNode.Count; i ++) {
						TrackSong currentTrack = ParseTrack(profile,rootNode[i]);
						if(currentTrack!=null)
						retVal.Add(currentTrack);
					}
				}

				if(finishCallback!=null)
				finishCallback(groupID, true, retVal);
			};

			Action callBackFailed = () => {
				if(finishCallback!=null)
				finishCallback(groupID, false, new List<TrackSong>());
			};

			ExternalDataManager.Instance.RequestGet (DataTransferURL.GetTracksAlbums + albumID + "/" + profile.Email, successCallback, callBackFailed);
		}

		/// <summary>
		/// A maxQuantity of 0 or less leaves the limit segment out of the URL.
		/// </summary>
		public void GetAlbums (string groupID, int maxQuantity, System.Action<string, bool, List<AlbumInfo>> finishCallback) {
			
			Action<string> successCallback = ( response) => {
				var retVal = new List<AlbumInfo>();

				JSONNode rootNode = JSON.Parse (response)["response"]["data"];
				if (rootNode.Count>0) {
					for (int i = 0; i < rootNode.Count; i++) {
						retVal.Add (ParseAlbum (rootNode [i]));
					}
				}

				if (finishCallback != null) {
					finishCallback (groupID, true, retVal);
				}

			};

			Action callBackFailed = () => {
				if (finishCallback != null) {
					finishCallback (groupID, false, new List<AlbumInfo> ());
				}
			};

			string url = DataTransferURL.GetAllAlbums;

			if (maxQuantity>0) {
				url += "/" + maxQuantity;
			}

			ExternalDataManager.Instance.RequestGet (url, successCallback, callBackFailed);
		}


		/// <summary>
		/// Each field is read through the extension readers, so their handling of missing keys
		/// decides the defaults.
		/// </summary>
		private AlbumInfo  ParseAlbum (JSONNode node) {
			return new AlbumInfo	{
				Id = node.GetElementValueAsInt ("id"),
				Artist = node.GetElementValueAsString ("artist"),
				AlbumName = node.GetElementValueAsString ("albumName"),
				AlbumYear = node.GetElementValueAsString ("year"),
				DateCreated = node.GetElementValueAsString ("datAdded"),
				AlbumCoverURL = node.GetElementValueAsString ("coverURI"),
				AlbumGenre = node.GetElementValueAsString ("genre"),
				AlbumPrice = node.GetElementValueAsFloat ("price"),
				Language = node.GetElementValueAsString ("language"),
				CountryOfOrigin = node.GetElementValueAsString ("country"),
				OriginalCopyright = node.GetElementValueAsBoolean ("copyright")
			};
		}

		/// <summary>
		/// Tracks whose songInfo is absent or false are dropped; the position comes from
		/// positionOrder on the outer node.
		/// </summary>
		private TrackSong ParseTrack (UserProfile profile, JSONNode node) {
			var songNode =  node ["songInfo"];
			if (songNode == null || songNode == false)
				return null;

			return new TrackSong {
				TrackNumber = node.GetElementValueAsInt ("positionOrder"),
				Song =  GetUserSong (profile, songNode)
			};
		}

		#endregion

		#region Lessons / Classes
		/// <summary>
		/// Counts assignments in the local lesson table for the profile's GUID.
		/// </summary>
		public int GetAssignmentCount (UserProfile userProfile) {
			return lessonDao.GetAssignmentCount (userProfile.ProfileGuid);
		}

		/// <summary>
		/// Loads the local class tree, then swaps each lesson's song for the locally stored
		/// purchased copy when one exists. A null profile gives an empty list.
		/// </summary>
		public List<ClassInfo> GetLocalClassesAndLessons (UserProfile userProfile) {

			if (userProfile != null) {
				List<ClassInfo> retVal = lessonDao.GetUserLocalLessonsClass (userProfile);
				LoadUserSongOfClasses (ref retVal, userProfile);
				return retVal;
			}
			else
				return new List<ClassInfo> ();
		}

		/// <summary>
		/// Walks class, module, topic and lesson, matching by ServerGUID with a linear search in
		/// the purchased list. Lessons without a local match keep their existing song object.
		/// </summary>
		private void LoadUserSongOfClasses (ref List<ClassInfo> classList, UserProfile userProfile) {
			var songList =  userSongDao.GetUserLocalPurchasedSongs(userProfile);

			foreach(var singleClass in classList){
			foreach(var singleModule in singleClass.moduleList){
			foreach(var singleTopic in singleModule.ListTopicInfo){
			foreach(var lesson in singleTopic.LessonList){

					//Tries to find in local
					var foundSong = songList.FirstOrDefault(song => song.SongInfo.ServerGUID == lesson.userLessonSong.SongInfo.ServerGUID);
					if(foundSong != null){
						lesson.userLessonSong = foundSong;
					}
				}
			}
			}
			}
		}

		/// <summary>
		/// Gets the classes of the given producer.
		/// </summary>
		/// <param name="userProfile">User profile.</param>
		/// <param name="callBack">Call back.</param>
		public void GetProducerClasses(UserProfile userProfile, string downloadedGroup, ProducerInfo producer, System.Action<bool, string, ProducerInfo,   List<ClassInfo>> callBack) {
			
			// Filled by the success handler. The failure path passes this list while it is still
			// empty, so callers never get null.
			var listClassInfo = new List<ClassInfo>();

			Action<string> successClassesCallback = (p_classValue) => {
				var jsonResultsClasses = JSON.Parse(p_classValue);
				JSONNode classesDataNode = jsonResultsClasses["response"]["data"];

				if(classesDataNode.Count>0) {
					for(int index = 0; index  < classesDataNode.Count; index++) {
						var classInfo = GetUserClassData(classesDataNode[index], userProfile);
						// The producer passed in is attached to every class, since the request URL
						// is built from that producer's stageId.
						classInfo.classProducer = producer;

						listClassInfo.Add(classInfo);
					}
				}

				if(callBack != null) {
					callBack(true, downloadedGroup, producer, listClassInfo);
				}
			};


			Action failedCallback = () => {
				if(callBack != null) {
					callBack(false, downloadedGroup, producer, listClassInfo);
				}
			};
			ExternalDataManager.Instance.RequestGet(DataTransferURL.GetProducerClasses + producer.stageId, successClassesCallback, failedCallback);
		}

		/// <summary>
		/// Builds producer details. stageId is not read from the JSON; GetClassesFromJson sets it
		/// from the class's producer_id.
		/// </summary>
		private ProducerInfo  GetProducerInfo(JSONNode node) {
			return new ProducerInfo
			{
				email = node.GetElementValueAsString ("email"),
				honorific = node.GetElementValueAsString ("honorific"),
				firstName = node.GetElementValueAsString ("firstName"),
				lastName = node.GetElementValueAsString ("lastName"),
				phoneNumber = node.GetElementValueAsString ("phoneNumber"),
				city = node.GetElementValueAsString ("city"),
				state = node.GetElementValueAsString ("state"),
				countryCode = node.GetElementValueAsString ("countryCode"),
				photoURI = node.GetElementValueAsString ("photoURI"),
				background = node.GetElementValueAsString ("background"),
				work = node.GetElementValueAsString ("work"),
				active = node.GetElementValueAsBoolean ("active"),

				activationDate = SafeDateTimeParse(node.GetElementValueAsString ("activationDate")),
				creationDate = SafeDateTimeParse(node.GetElementValueAsString ("creationDate")),
				exclusionDate = SafeDateTimeParse(node.GetElementValueAsString ("exclusionDate")),
				externalLink = node.GetElementValueAsString ("externalLink"),

				studioId = node.GetElementValueAsInt ("id")
			};
		}



		/// <summary>
		/// Loads the user's classes, then fetches each class's producer, and saves everything to
		/// the local lesson tables before reporting.
		/// </summary>
		public void GetClassesFromJson(UserProfile userProfile, Action<bool, List<ClassInfo>> callBack ) {

			var listClassInfo = new List<ClassInfo>();

			Action<string> classesSuccesCallback = ( p_value) => {
				var jsonResultsClasses = JSON.Parse (p_value);
				// The class count comes from data.classes, while each class node is read by
				// position from the first child of data, so both must list the same classes in the
				// same order.
				JSONNode classesDataNode = jsonResultsClasses ["response"]["data"]["classes"];

				if (classesDataNode.Count > 0) {

					JSONNode rootNode = jsonResultsClasses ["response"]["data"];

					for (int indexClassJSON = 0; indexClassJSON < classesDataNode.Count; indexClassJSON++) {
						JSONNode classNode = rootNode [0] [indexClassJSON];

						ClassInfo classInfo = GetUserClassData (classNode, userProfile);

						listClassInfo.Add (classInfo);
					}

					// Counts producer replies of either outcome. When it reaches the class count,
					// the classes are saved and the callback runs once.
					int classesFinished = 0;

					// for each class we now going to make a request for the producer stablished(who makes the classes)
					for(int i = 0; i< listClassInfo.Count; i ++) {
						// Copying the loop index gives each lambda its own value; capturing i
						// directly would let every reply see the index left after the loop
						// finished.
						var classIndex = i;

						var successCallback = new Action<string>(( p_response) => {
							var jsonProducerResults = JSON.Parse(p_response);

							listClassInfo[classIndex].classProducer = GetProducerInfo(jsonProducerResults["response"]["data"]);
							// stageId is copied from the class's producer_id so that later calls
							// such as GetProducerClasses can use it.
							listClassInfo[classIndex].classProducer.stageId = listClassInfo[classIndex].producerId;

							classesFinished++;
							if(classesFinished == listClassInfo.Count) {
								// We got all classes quering their producers too.
								if(callBack != null) {
									// The local save runs only when a callback was supplied, and
									// the callback runs after lessonDao signals that the save has
									// finished.
									lessonDao.SaveUpdateClassesForCurrentUser(userProfile, listClassInfo, () => {
										callBack(true, listClassInfo);
									});
								}
							}
						});

						// A failed producer request still counts toward completion and leaves that
						// class without producer data; the overall callback still reports true.
						var failedCallback = new Action(()=> {
							classesFinished++;
							if(classesFinished == listClassInfo.Count) {
								// We got all classes quering their producers too.
								if(callBack != null) {
									lessonDao.SaveUpdateClassesForCurrentUser(userProfile, listClassInfo, () => {
										callBack(true, listClassInfo);
									});
								}
							}
						});
						ExternalDataManager.Instance.RequestGet(DataTransferURL.GetProducerInformation + listClassInfo[i].producerId, successCallback, failedCallback);
					}

				} else {
					//No classes , we'll save in DB to keep updated the list
					if(callBack != null) {
						lessonDao.SaveUpdateClassesForCurrentUser(userProfile, listClassInfo, () => {
							callBack(true, listClassInfo);
						});
					}
				}
			};

			// A failed class request reports false with null, whereas GetProducerClasses passes a
			// list.
			Action classesFailedCallback = () =>  {
				if(callBack != null) {
					callBack(false, null);
				}
			};

			ExternalDataManager.Instance.RequestGet(DataTransferURL.GetUserClasses + userProfile.Email, classesSuccesCallback, classesFailedCallback);
		}


		/// <summary>
		/// Builds one class with its modules, topics and lessons. GetUserLessonsData also appends
		/// every lesson to this class's lessonsList, so the class ends up holding a flat list
		/// alongside the tree.
		/// </summary>
		private ClassInfo GetUserClassData (JSONNode classNode, UserProfile userProfile) {

			JSONNode classJsonNode = classNode;

			var info = new ClassInfo {

				serverID = classJsonNode.GetElementValueAsInt ("id"),
				producerId = classJsonNode.GetElementValueAsInt ("producer_id"),
				title = classJsonNode.GetElementValueAsString ("title"),
				description = classJsonNode.GetElementValueAsString ("description"),
				classArtUri = classJsonNode.GetElementValueAsString ("cover_img"),
				isActive = classJsonNode.GetElementValueAsIntToBoolean ("flg_active"),
				isCompleted = classJsonNode.GetElementValueAsIntToBoolean ("isCompleted"),
				orderSequence = classJsonNode.GetElementValueAsInt ("num_order"),
				completion = classJsonNode.GetElementValueAsFloat("completion"),
				videoURL = classJsonNode.GetElementValueAsString("videoURL"),
				videoType = classJsonNode.GetElementValueAsString("video_type")
			};

			// An empty or missing description is replaced by a fixed placeholder text.
			if(string.IsNullOrEmpty(info.description)) {
				info.description = " I make Music! ";
			}

			info.moduleList = GetUserModuleData (classJsonNode,  info, userProfile);


			return info;
		}

		/// <summary>
		/// Creates one ModuleInfo per entry of modules, in JSON order; each one gets its topics
		/// from GetUserTopicsData.
		/// </summary>
		private List<ModuleInfo> GetUserModuleData (JSONNode jsonNode, ClassInfo currentClassInfo, UserProfile userProfile) {
			
			List<ModuleInfo> moduleInfos = new List<ModuleInfo>();

			JSONNode modulesNode = jsonNode["modules"];

			for(int indexModule = 0; indexModule < modulesNode.Count; indexModule ++) {

				JSONNode moduleNodeJson = modulesNode[indexModule];

				var info = new ModuleInfo {
					ID = moduleNodeJson.GetElementValueAsInt("id"),
					Title = moduleNodeJson.GetElementValueAsString("title"),
					Description = moduleNodeJson.GetElementValueAsString("description"),
					Difficulty = moduleNodeJson.GetElementValueAsInt("difficulty"),
					OrderSequence =  moduleNodeJson.GetElementValueAsInt("num_order"),
					PreRequiredModuleID =  moduleNodeJson.GetElementValueAsInt("pre_required_module_id"),
					Enabled = moduleNodeJson.GetElementValueAsIntToBoolean("flg_active"),
					Completion = moduleNodeJson.GetElementValueAsFloat("completion"),
					videoURL = moduleNodeJson.GetElementValueAsString("videoURL"),
					videoType = moduleNodeJson.GetElementValueAsString("video_type")
				};

				if(info.videoURL!=null)
					Debug.Log("Module video "+ info.Title + " " + info.videoType +" " + info.videoURL);

				info.ListTopicInfo = GetUserTopicsData (indexModule, moduleNodeJson, info, currentClassInfo, userProfile);

				moduleInfos.Add (info);
			}


			return moduleInfos;
		}

		/// <summary>
		/// Builds the topics of one module and marks a topic as having an assignment when any of
		/// its lessons is assigned and not yet completed.
		/// </summary>
		private List<LessonTopicInfo> GetUserTopicsData (int index, JSONNode moduleNode, ModuleInfo currentModule, ClassInfo classInfo, UserProfile userProfile) {

			List<LessonTopicInfo> retVal = new List<LessonTopicInfo>();

			JSONNode nodeTopics = moduleNode["topics"];

			for (int i = 0; i < nodeTopics.Count; i++) {

				JSONNode jsonIndex = nodeTopics[i];
				var tempLessonTopicInfo = new LessonTopicInfo
				{
					Title = jsonIndex.GetElementValueAsString("title"),
					ID = jsonIndex.GetElementValueAsInt("id"),
					Grade = jsonIndex.GetElementValueAsString("grade"),
					OrderSequence =  jsonIndex.GetElementValueAsInt("num_order"),
					Description = jsonIndex.GetElementValueAsString("description"),
					Difficulty =  jsonIndex.GetElementValueAsInt("difficulty"),
					PreRequiredTopicID =  jsonIndex.GetElementValueAsInt("pre_required_module_id"),
					Enabled = jsonIndex.GetElementValueAsIntToBoolean("flg_active"),
					Completion = jsonIndex.GetElementValueAsFloat("completion"),
					videoURL = jsonIndex.GetElementValueAsString("videoURL"),
					videoType = jsonIndex.GetElementValueAsString("video_type")
				};

				tempLessonTopicInfo.LessonList = GetUserLessonsData (i, jsonIndex, classInfo, userProfile);

				// Stops at the first pending assignment; a topic whose lessons are all completed
				// or unassigned keeps the flag's default.
				foreach(var lesson in tempLessonTopicInfo.LessonList){
					if(lesson.isAssignedFlag && !lesson.isCompletedFlag){
						tempLessonTopicInfo.AssignementExists = true;
						break;
					}
				}

				retVal.Add (tempLessonTopicInfo);
			}

			return retVal;
		}

		/// <summary>
		/// Turns each lesson entry into a LessonInfo whose placeholder UserSong holds only the song
		/// GUID; LoadUserSongOfClasses later swaps in a local song.
		/// </summary>
		private List<LessonInfo> GetUserLessonsData (int index, JSONNode topicNode, ClassInfo classInfo, UserProfile userProfile) {
			List<LessonInfo> sampleList = new List<LessonInfo>();

			JSONNode lessonNode = topicNode["lessons"];

			int assigned = 0;
			int completed = 0;

			for(int mod = 0; mod < lessonNode.Count; mod++) {
				JSONNode lessonJsonNode = lessonNode[mod];

				int songId = lessonJsonNode.GetElementValueAsInt("song_id");
				// assigned and completed are overwritten for each lesson; they only feed the flags
				// of the current LessonInfo.
				assigned = lessonJsonNode.GetElementValueAsInt("assigned");
				completed = lessonJsonNode.GetElementValueAsInt("assignment_completed");
				// isReviewedFlag is false only when feedback is exactly the string False, so a
				// missing or null feedback counts as reviewed.
				string feedback = lessonJsonNode.GetElementValueAsString("feedback");

				LessonInfo info = new LessonInfo {
					classInfoServerID = classInfo.serverID,
					serverLessonInfoID = lessonJsonNode.GetElementValueAsInt("id"),
					title = lessonJsonNode.GetElementValueAsString("title"),
					description =lessonJsonNode.GetElementValueAsString("description"),
					instructorName =lessonJsonNode.GetElementValueAsString("instructor"),
					prereqLessonInfoID =  lessonJsonNode.GetElementValueAsInt ("pre_req_lesson_id"),
					orderSequence =  lessonJsonNode.GetElementValueAsInt("num_order"),
					isTest =  lessonJsonNode.GetElementValueAsIntToBoolean("is_test"),
					enabled =  lessonJsonNode.GetElementValueAsIntToBoolean ("flg_active"),
					completion =  lessonJsonNode.GetElementValueAsFloat ("completion"),
					isAssignedFlag = assigned == 0 ? false : true,
					feedback = feedback,
					isReviewedFlag = feedback == "False" ? false : true,
					isCompletedFlag = completed == 0 ? false : true,
					userLessonSong = new UserSong ()
				};


				// Lessons whose song_id is 0 or absent are dropped from both the returned list and
				// the class's flat lesson list.
				if (songId != 0) {

					info.userLessonSong.SongInfo = new SongInfo { ServerGUID = songId.ToString() };



					sampleList.Add (info);
				}
			}

			// Appending here makes the class's flat list follow module order, then topic order,
			// across all calls for that class.
			classInfo.lessonsList.AddRange (sampleList);

			return sampleList;
		}

		#endregion

		#region Stats
		/// <summary>
		/// Nested inside SessionAnalyticsData; its field names become the keys of the songAnalytics
		/// JSON object.
		/// </summary>
		[System.Serializable]
		private struct SongAnalytics {
			public int session_time;
			public int timeOnPlayScreen;
			public bool usedMetronome;
			public float speed;
			public float tempo;
			public bool loopedSection;
			public List<Section> sectionLoops;
			public bool recordingCreated;
			public int numberOfShares;
			public bool playedFullSong;
		}

		/// <summary>
		/// Top-level body of the session post; date_hour carries the practice date already
		/// formatted by PlayAnalytics.
		/// </summary>
		[System.Serializable]
		private struct SessionAnalyticsData {
			public string email;
			public string date_hour;
			public string song_id;
			public int lesson_id;
			public SongAnalytics songAnalytics;
		}

		/// <summary>
		/// Copies the session values into the nested request structs and posts them; the callback
		/// gets only true or false.
		/// </summary>
		public void SendSongSession(PlayAnalytics sessionData, Action<bool> callback) {

			SessionAnalyticsData songSessionData = new SessionAnalyticsData {
				email = sessionData.userEmail,
				song_id = sessionData.songID,
				lesson_id = sessionData.lessonID,
				date_hour = sessionData.formatedDateOfPratice,
				songAnalytics = new SongAnalytics() {
					session_time = sessionData.totalPracticeTime,
					timeOnPlayScreen = sessionData.playAlongTime,
					loopedSection = sessionData.loopedSection,
					numberOfShares = sessionData.numberOfShares,
					playedFullSong = sessionData.playedFullSong,
					recordingCreated = sessionData.recordingCreated,
					sectionLoops = sessionData.sectionLoops,
					speed = sessionData.speed,
					tempo = sessionData.tempo,
					usedMetronome = sessionData.usedMetronome
				}
			};

			string jsonData = JsonUtility.ToJson (songSessionData);
		
			Debug.Log ("##### DM: FIRE STORED SESSION  " + jsonData);

			UTF8Encoding encoding = new UTF8Encoding ();
			var raw = encoding.GetBytes (jsonData);

			Action<string> callBackSuccess = ( p_value) =>  {
				if(callback != null) {
					callback(true);
				}
			};
			Action<BestHTTPConnector.HTTPErrorResponseCode> callBackFailed = ( error) => {
				Debug.LogError ("FAILED: " + error);

				if(callback != null) {
					callback(false);
				}
			};


			ExternalDataManager.Instance.RequestPost (DataTransferURL.SetSession, raw, callBackSuccess,  callBackFailed);

		}
		/// <summary>
		/// Builds weekly practice statistics from response.data.week. Every week gets the same
		/// PreviousBestTime, read once from the data node rather than per week. Each session's
		/// duration is added to both the day total and the week total.
		/// </summary>
		public void GetUserSongsStatistics (UserProfile userProfile, int numberOfWeeks, Action<bool, List<WeekStatusData>> callback) {

			List<WeekStatusData> callbackList = new List<WeekStatusData> ();
			Action<string> callBackSuccess = ( value) =>  {

				JSONNode rootNode = JSON.Parse (value)["response"]["data"];
				// A data node with no children leaves the list empty, and the callback still
				// reports true.
				if (rootNode.Count > 0) {

					// Per week
					for (int weekIndex = 0; weekIndex < rootNode ["week"].Count; weekIndex++) {
						var weekNode = rootNode ["week"][weekIndex];

						var weekData = new WeekStatusData {
							PreviousBestTime =  rootNode.GetElementValueAsInt ("previous_best"),
							TotalTime = 0,
							WeekID = weekIndex,
							WeekStartDate = weekNode.GetElementValueAsDateTime ("dat_start"),
							WeekEndDate = weekNode.GetElementValueAsDateTime ("dat_end"),
							Badge = weekNode.GetElementValueAsIntToBoolean ("badge"),
							ListOfWeekDaysData = new List<DayInformation> ()
						};

						var daysNodes = weekNode.GetElementAsArrayList ("days");

						for (int dayIndex = 0; dayIndex < daysNodes.Length; dayIndex++ ) {

							// Days are mapped by reverse position: with seven entries, the first
							// becomes WeekDays value 6 and the last becomes value 0.
							JSONNode dayNode = daysNodes [dayIndex];

							// Per day
							var dayData = new DayInformation {
								Day = (WeekDays)(daysNodes.Length-1-dayIndex),// No need to parse the day, we just need its position
								ListOfDaySessionsDuration = new List<int>()
							};

							JSONNode sessionsNode = dayNode ["sessions"];
							// Per session in day
							for (int sessionIndex = 0; sessionIndex < sessionsNode.Count; sessionIndex++) {

								// Example: sessions of 10 and 25 give the day a total of 35 and
								// add 35 to the week.
								var sessionMinutes =  sessionsNode [sessionIndex].GetElementValueAsInt ("duration");

								// Keep the session minutes
								dayData.ListOfDaySessionsDuration.Add (sessionMinutes);

								// Add minutes to the day minutes
								dayData.TotalTimeForTheDay += sessionMinutes;

								// Add minutes to the week minutes
								weekData.TotalTime += sessionMinutes;
							}

							// Save the day
							weekData.ListOfWeekDaysData.Add (dayData);
						}

						// Topic times are copied as given and are not added to the week total.
						var topicsNode = weekNode ["topics"];
						for (int topicIndex = 0; topicIndex < topicsNode.Count; topicIndex++) {
							var topicNode = topicsNode [topicIndex];

							var topicData = new TopicInformation {
								TopicID =  topicNode.GetElementValueAsInt ("topic_id"), 
								TopicName = topicNode.GetElementValueAsString("topic_name"),
								TotalTimeInMinutes = topicNode.GetElementValueAsInt("topic_time")
							};

							weekData.ListOfTopicsData.Add (topicData);
						}

						callbackList.Add (weekData);
					}
				}

				if(callback != null) {
					callback(true, callbackList);
				}
			};

			Action callBackFailed = () => {
				if(callback != null) {
					callback(false, null);
				}
			};

			ExternalDataManager.Instance.RequestGet (DataTransferURL.GetUserWeekStatusData + userProfile.Email+"/"+numberOfWeeks, callBackSuccess,  callBackFailed);
		}

		/// <summary>
		/// Downloads the stats as raw bytes and writes them under persistentDataPath/UserStats,
		/// named by the local time to the minute. A second download within the same minute replaces
		/// the earlier file. The callback gets the saved path.
		/// </summary>
		public void GetUserStatsCSV (UserProfile userProfile, Action<bool, string> callback) {
			Action<byte[]> callBackSuccess = ( p_value) => {
				string path = System.IO.Path.Combine(Application.persistentDataPath,"UserStats");
				if(!System.IO.Directory.Exists(path))
				{
					System.IO.Directory.CreateDirectory  (path);
				}

				string fileName  = DateTime.Now.ToString("yyyy-MM-dd h_mm tt"); 
				string pathToSave = System.IO.Path.Combine (path, fileName+".CSV");

				System.IO.File.WriteAllBytes (pathToSave, p_value);

				if (callback != null) {
					callback (true, pathToSave);
				}
			};

			Action callBackFailed = () => {
				Debug.LogError ("DownloadMnk failed ");

				if (callback != null) {
					callback (false, null);
				}					
			}; 

			ExternalDataManager.Instance.RequestGetRaw (DataTransferURL.GetUserStatsCSV + userProfile.Email, callBackSuccess,  callBackFailed);
		}
		#endregion

		#region Instruments
		/// <summary>
		/// Request body for instrument downloads; programs lists the requested instrument
		/// identifiers.
		/// </summary>
		[System.Serializable]
		private struct InstrumentsData {
			public string platform;
			public string[] programs;
		}

		/// <summary>
		/// Posts the platform and instrument identifiers and builds one entry per element of the
		/// first item in response.data. The callback is called without a null check and receives
		/// null on failure.
		/// </summary>
		public void GetInstrumentsDownloadData(string platform, string[] instrumentIds, System.Action<InstrumentDownloadData> callback) {

			string jsonData = JsonUtility.ToJson (new InstrumentsData {
				platform = platform,
				programs = instrumentIds
			});

			UTF8Encoding encoding = new UTF8Encoding ();
			var raw = encoding.GetBytes (jsonData);

			Action<string> successCallback = ( responseValue) => {

				JSONNode rootNode = JSON.Parse (responseValue)["response"]["data"] [0];

				var res = new InstrumentDownloadData ();
				// fileSize must be integer text; int.Parse throws on anything else, and the
				// callback is then never reached.
				for (int index = 0; index < rootNode.Count; index++) {
					res.Entries.Add (new InstrumentDownloadData.Entry {
						fileName = rootNode [index] ["fileName"],
						fileSize = int.Parse ((string)rootNode [index] ["fileSize"]),
						program = rootNode [index] ["program"],
						url = rootNode [index] ["url"]
					});
				}

				callback (res);
			};

			Action callBackFailed = () => {
				callback (null);
			};

			ExternalDataManager.Instance.RequestPost (DataTransferURL.GetInstruments, raw, successCallback, callBackFailed);
		}
		#endregion

		#region Genres
		/// <summary>
		/// Loads a genre's songs from response.data with the notified flag read, then sets each
		/// SongInfo.Genre to genreName. Failure reports false with the initial empty list.
		/// </summary>
		public void GetListOfSongsForGenre(UserProfile userProfile, string genreName, System.Action<bool, List<UserSong>> callback) {

			List<UserSong> genreListSongs = new List<UserSong> ();
			Action<string> succesCallback = delegate(string value) {
				genreListSongs = GetUserSongListFromJson (userProfile, value, "data", true);

				genreListSongs.ForEach(song => {
					song.SongInfo.Genre = genreName;
				});

				if(callback != null) {
					callback(true, genreListSongs);
				}
			};

			Action failedCallback = () => {
				if(callback != null) {
					callback(false, genreListSongs);
				}
			};

			ExternalDataManager.Instance.RequestGet (DataTransferURL.GetGenresSongList+userProfile.Email+"/" + genreName, succesCallback, failedCallback);

		}

		/// <summary>
		/// Failure yields an empty list, not null.
		/// </summary>
		public void GetGenresTypes(UserProfile userProfile, System.Action<bool, List<GenreDisplayData>> callback ) {

			Action<string> succesCallback = delegate(string value) {
				var genreDataList = new List<GenreDisplayData>();
					JSONNode rootNode = JSON.Parse(value)["response"]["data"];

					if (rootNode.Count > 0) {
						for (int genreIndex = 0; genreIndex < rootNode.Count; genreIndex++) {

							var currentNode = rootNode [genreIndex];

							genreDataList.Add (new GenreDisplayData {
								ID = currentNode.GetElementValueAsInt("id"),
								GenreName = currentNode.GetElementValueAsString("genre"),
								CoverImgUrl =  currentNode.GetElementValueAsString("cover_img")
							});
						}
					}

				if(callback != null) {
					callback(true, genreDataList);
				}
			};

			Action failedCallback = () => {
				if(callback != null) {
					callback(false, new List<GenreDisplayData>());
				}
			};

			ExternalDataManager.Instance.RequestGet (DataTransferURL.GetGenres, succesCallback, failedCallback);
		}

		/// <summary>
		/// Returns languages sorted by their id, so ids 3, 1, 2 come back in the order 1, 2, 3. A
		/// duplicate id makes Dictionary.Add throw. Success with no data and failure both return an
		/// empty list.
		/// </summary>
		public void GetLanguages ( Action<List<string>> callback) {

			List<string> listOfLanguages = new List<string> ();
			Action<string> succesCallback = delegate(string value) {

				JSONNode rootNode = JSON.Parse (value)["response"]["data"];

				if (rootNode.Count > 0) {

					var orderedList = new Dictionary<int, string> ();

					for (int langIndex = 0; langIndex < rootNode.Count; langIndex++) {
						JSONNode langNode = rootNode [langIndex];

						orderedList.Add(langNode.GetElementValueAsInt ("id"), langNode.GetElementValueAsString ("language"));
					}

					listOfLanguages.AddRange (orderedList.OrderBy (s => s.Key).Select (s => s.Value));
				}

				if(callback != null) {
					callback(listOfLanguages);
				}
			};

			Action failedCallback = () => {
				if(callback != null) {
					callback(listOfLanguages);
				}
			};

			ExternalDataManager.Instance.RequestGet (DataTransferURL.GetLanguages, succesCallback, failedCallback);
		}
		#endregion

		#region Request data
		/// <summary>
		/// JsonUtility serializes the request bodies below, writing public fields with their names
		/// as JSON keys, so renaming a field changes the key the server receives.
		/// </summary>
		private struct CompletedData {
			public string id;
			public string email;
		}

		private struct EngagementData {
			public string email;
			public string device;
			public string session_time;
		}

		private struct FavData {
			public string email;
			public string songId;
		}

		private struct LoginData {
			public string email;
			public string password;
			public string version;
		}

		private struct NotificationData {
			public string playerID;
			public string email;
		}

		private struct PasswordData {
			public string email;
			public string currentPassword;
			public string newPassword;
		}

		private struct PlayHistory {
			public string email;
			public string songId;
		}

		/// <summary>
		/// file holds the recording as Base64 text; id_lesson is numeric while id_song is text.
		/// </summary>
		private struct RecordingData {
			public string id_student;
			public int id_lesson;
			public string id_song;
			public int duration;
			public string reverb;
			public string file;
		}

		private struct RequestSongData {
			public string email;
			public string songName;
			public string musicDirector;
			public string songArtist;
			public string lyricist;
			public string year;
			public string album;
			public string requestDate;
			public string movieName;
		}

		private struct SocialData {
			public string userID;
			public string type;
			public string version;
		}

		private struct SubscribeUserData {
			public string id_user;
			public string id_subscription;
			public string store;
			public string receipt;
		}

		private struct TagSearch {
			public string email;
			public string[] search;
		}

		/// <summary>
		/// type is facebook, apple or email, as chosen in RegisterUser.
		/// </summary>
		private struct UserData {
			public string firstName;
			public string lastName;
			public string location;
			public string email;
			public string preferredLanguage;
			public string password;
			public string type;
			public string version;
			public string socialID;
		}

		private struct VersionData {
			public string email;
			public string version;
			public string platform;
		}
		#endregion
	}
}
