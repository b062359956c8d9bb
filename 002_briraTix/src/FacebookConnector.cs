/*
 * Links a Unity app to Facebook through a lazily created singleton component that survives scene
 * loads and inherits HttpConnector's request helpers. PoolForAuthorization posts a random token to
 * the app's server and opens the website's login page for it in the browser. It then polls the
 * server until the reply carries a facebook_id or about 360 seconds pass. StandaloneLogin stores
 * the access token that GetUserData later appends to Graph API queries, and Logout clears it.
 * GetUserCode separately requests a code from Graph's device endpoint.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.MiniJSON;
using LitJson;
using briraTix.Dalnodex.DataAccess;
using UnityEngine;

public class FacebookConnector : HttpConnector
{
	private bool _isLoggedIn;

	private FacebookConnector.FacebookUserData _userData;

	private bool _isInitialized;

	private FacebookConnector.UserCodeRequestResult _userCodeRequestResult;

	private string _accessToken;

	private string _userId;

	/// <summary>
	/// Set when polling starts and cleared only by cancelling, so it can still hold a finished
	/// coroutine.
	/// </summary>
	private Coroutine _poolForAuthorizationCoroutine;

	private const float WAIT_FOR_LOGIN_TIMEOUT = 360f;

	/// <summary>
	/// Built from EnvironmentVariables when the component is constructed, so the server override
	/// must already be set by then.
	/// </summary>
	private readonly string FACEBOOK_AUTH_URL = EnvironmentVariables.URLBase + "/facebookAuth/";

	private readonly string FACEBOOK_MNK_LOGIN_URL = EnvironmentVariables.URLbaseSite + "/facebook/login/<USER_REQUEST_CODE>";

	private const string APP_ID = "YOUR_FACEBOOK_APP_ID";

	private const string URL_GET_USER_CODE = "https://graph.facebook.com/oauth/device?type=device_code&client_id=<YOUR_APP_ID>&scope=<COMMA_SEPARATED_PERMISSION_NAMES>";

	private const string URL_POOL_AUTHORIZATION = "https://graph.facebook.com/oauth/device?type=device_token&client_id=<YOUR_APP_ID>&code=<USER_REQUEST_CODE>";

	private const string URL_GET_USER_PROFILE_DATA = "https://graph.facebook.com/me?fields=id,name,email,picture&access_token=<USER_ACCESS_TOKEN>";

	private const string URL_GRAPH_API = "https://graph.facebook.com/<QUERY>&access_token=<USER_ACCESS_TOKEN>";

	private static FacebookConnector _instance;

	public FacebookUserData userData
	{
		get
		{
			return this._userData;
		}
		set
		{
			this._userData = value;
		}
	}

	public bool isInitialized
	{
		get
		{
			return this._isInitialized;
		}
	}

	public bool isLoggedIn
	{
		get
		{
			return this._isLoggedIn;
		}
	}

	public string userId
	{
		get
		{
			return this._userId;
		}
	}

	public string appId
	{
		get
		{
			return Facebook.Unity.FB.AppId;
		}
	}

	public static FacebookConnector instance
	{
		get
		{
			// On first access this creates its own GameObject that persists across scene loads, so
			// later accesses reuse the same component and its login state.
			if (FacebookConnector._instance == null)
			{
				GameObject gameObject = new GameObject("FacebookConnector", new Type[]
				{
					typeof(FacebookConnector)
				});
				UnityEngine.Object.DontDestroyOnLoad(gameObject);
				FacebookConnector._instance = gameObject.GetComponent<FacebookConnector>();
			}
			return FacebookConnector._instance;
		}
	}

	public Dictionary<string, object> DeserealizeJSon(string p_json)
	{
		return (Dictionary<string, object>)Json.Deserialize(p_json);
	}

	public void Logout()
	{
		this.StandaloneLogout();
	}

	public void GetUserData(FacebookDataType p_dataTypeFlags, Action<HttpRequestResult> p_calllbackFinish)
	{
		// id and name are always requested and the flags only append fields; for example,
		// EMAIL|PICTURE gives "me?fields=id,name,email,picture".
		string text = "me?fields=id,name";
		if (p_dataTypeFlags != FacebookDataType.NONE)
		{
			List<string> list = new List<string>();
			text += ",";
			if ((p_dataTypeFlags & FacebookDataType.EMAIL) == FacebookDataType.EMAIL)
			{
				list.Add("email");
			}
			if ((p_dataTypeFlags & FacebookDataType.PICTURE) == FacebookDataType.PICTURE)
			{
				list.Add("picture");
			}
			for (int i = 0; i < list.Count; i++)
			{
				text += list[i];
				if (i < list.Count - 1)
				{
					text += ",";
				}
			}
		}
		// Requires userData to have been set through StandaloneLogin, because StandaloneAPI reads
		// the access token from it.
		this.StandaloneAPI(text, Facebook.Unity.HttpMethod.GET, p_calllbackFinish, null);
	}

	public void StandaloneAInitialize(Action p_onInitComplete)
	{
		this._isInitialized = true;
		if (p_onInitComplete != null)
		{
			p_onInitComplete();
		}
	}

	public void StandaloneLogin(FacebookConnector.FacebookUserData p_userData)
	{
		this._isLoggedIn = true;
		this._userData = p_userData;
	}

	public void GetUserCode(List<string> p_permissions, Action<FacebookConnector.UserCodeRequestResult> p_getUserCodeResultCallback)
	{
		string text = "https://graph.facebook.com/oauth/device?type=device_code&client_id=<YOUR_APP_ID>&scope=<COMMA_SEPARATED_PERMISSION_NAMES>";
		text = text.Replace("<YOUR_APP_ID>", APP_ID);
		text = text.Replace("<COMMA_SEPARATED_PERMISSION_NAMES>", Facebook.Unity.Utilities.ToCommaSeparateList(p_permissions));
		base.Get(text, delegate(HttpRequestResult p_getResult)
		{
			Debug.Log(p_getResult.rawResult);
			FacebookConnector.UserCodeRequestResult obj = null;
			// On a request error the callback still runs, but it receives null instead of a parsed
			// result.
			if (!p_getResult.isError)
			{
				obj = this.JsonToUserCodeRequestResult(p_getResult.rawResult);
			}
			if (p_getUserCodeResultCallback != null)
			{
				p_getUserCodeResultCallback(obj);
			}
		});
	}

	public void PoolForAuthorization(Action<FacebookConnector.FacebookUser> p_onPoolingFinishCallback, float p_poolingInterval = 5f)
	{
		// Each call starts a new coroutine and overwrites the stored handle, so only the latest
		// run can be cancelled.
		this._poolForAuthorizationCoroutine = base.StartCoroutine(this.PoolForAuthorizationCoroutine(p_onPoolingFinishCallback, p_poolingInterval));
	}

	public void CancelPoolForAuthorizationProccess()
	{
		if (this._poolForAuthorizationCoroutine != null)
		{
			base.StopCoroutine(this._poolForAuthorizationCoroutine);
			this._poolForAuthorizationCoroutine = null;
		}
	}

	private void StandaloneLogout()
	{
		this._isLoggedIn = false;
		this._userCodeRequestResult = null;
		this._userData = null;
	}

	private void StandaloneAPI(string p_query, Facebook.Unity.HttpMethod p_httpMethod, Action<HttpRequestResult> p_callback, IDictionary<string, string> p_formData)
	{
		// Placeholders are filled by plain text substitution and the query is inserted as given.
		// It must therefore already be URL-safe and contain a "?" so that the appended
		// "&access_token" forms part of a query string.
		string text = "https://graph.facebook.com/<QUERY>&access_token=<USER_ACCESS_TOKEN>";
		text = text.Replace("<QUERY>", p_query);
		text = text.Replace("<USER_ACCESS_TOKEN>", this._userData.accessToken);
		// GET, POST and DELETE each go to the matching HttpConnector helper; any other method
		// sends nothing and never calls p_callback.
		if (p_httpMethod != Facebook.Unity.HttpMethod.GET)
		{
			if (p_httpMethod != Facebook.Unity.HttpMethod.POST)
			{
				if (p_httpMethod == Facebook.Unity.HttpMethod.DELETE)
				{
					base.Delete(text, delegate(HttpRequestResult p_result)
					{
						if (p_callback != null)
						{
							p_callback(p_result);
						}
					});
				}
			}
			else
			{
				base.Post(text, null, delegate(HttpRequestResult p_result)
				{
					if (p_callback != null)
					{
						p_callback(p_result);
					}
				});
			}
		}
		else
		{
			base.Get(text, delegate(HttpRequestResult p_result)
			{
				if (p_callback != null)
				{
					p_callback(p_result);
				}
			});
		}
	}

	private FacebookConnector.UserCodeRequestResult JsonToUserCodeRequestResult(string p_jsonString)
	{
		FacebookConnector.UserCodeRequestResult userCodeRequestResult = new FacebookConnector.UserCodeRequestResult();
		// All five keys are expected: a missing key or a value of the wrong type throws instead of
		// yielding partial data. expires_in and interval pass through Int16 before being stored as
		// int.
		Dictionary<string, object> dictionary = (Dictionary<string, object>)Json.Deserialize(p_jsonString);
		userCodeRequestResult.code = (string)dictionary["code"];
		userCodeRequestResult.userCode = (string)dictionary["user_code"];
		userCodeRequestResult.verificationURI = (string)dictionary["verification_uri"];
		userCodeRequestResult.expiresIn = Convert.ToInt16(dictionary["expires_in"]);
		userCodeRequestResult.interval = Convert.ToInt16(dictionary["interval"]);
		return userCodeRequestResult;
	}

	private IEnumerator PoolForAuthorizationCoroutine(Action<FacebookConnector.FacebookUser> p_onPoolingFinishCallback, float p_poolingInterval = 5f)
	{
		float __totalTimeElapsed = 0f;
		// This random GUID is the only link between this client and the server-side login. It is
		// posted first, then placed in the website URL and in the polled address.
		string __token = Guid.NewGuid().ToString();
		bool __onPostTokenRequestFinished = false;
		bool __postRequestSuccess = false;
		string text = JsonUtility.ToJson(new FacebookConnector.FacebookTokenRequest
		{
			token = @__token
		});
		// The success handler only sets flags and ignores the response body. The failure handler
		// also reports null to the caller at once, after which the coroutine ends without opening
		// the browser.
		Action<string> value = delegate(string response)
		{
			__postRequestSuccess = true;
			__onPostTokenRequestFinished = true;
		};
		Action value2 = delegate()
		{
			__onPostTokenRequestFinished = true;
			__postRequestSuccess = false;
			p_onPoolingFinishCallback(null);
		};
		ExternalDataManager.Instance.RequestPost(this.FACEBOOK_AUTH_URL, System.Text.Encoding.UTF8.GetBytes(text), value, value2);
		// Suspends the coroutine until one of the two handlers above has run.
		yield return new WaitUntil(() => __onPostTokenRequestFinished);
		if (__postRequestSuccess)
		{
			string url = this.FACEBOOK_MNK_LOGIN_URL.Replace("<USER_REQUEST_CODE>", @__token);
			string __userDataUrl = this.FACEBOOK_AUTH_URL + @__token;
			bool __continuePooling = true;
			Application.OpenURL(url);
			while (__continuePooling)
			{
				// A new GET is issued every interval whether or not the previous reply has
				// arrived; failures are ignored and polling simply continues.
				ExternalDataManager.Instance.RequestGet(__userDataUrl, delegate(string p_postPoolRequestResult)
				{
					JsonData jsonData = JsonMapper.ToObject(p_postPoolRequestResult);
					jsonData = jsonData["response"];
					if ((string)jsonData["type"] == "success")
					{
						JsonData jsonData2 = jsonData["data"];
						// Until the user finishes the website login, data has no facebook_id and
						// reading it throws; the exception is caught and treated as still waiting.
						try
						{
							string str = (string)jsonData2["facebook_id"];
							if (p_onPoolingFinishCallback != null)
							{
								// Polling stops here only when a caller callback exists; with a
								// null callback the loop runs on until the timeout.
								__continuePooling = false;
								p_onPoolingFinishCallback(JsonUtility.FromJson<FacebookConnector.FacebookUser>(jsonData2.ToJson()));
							}
						}
						catch
						{
							Debug.Log("Waiting user login into the website on his Facebook account!");
						}
					}
				}, delegate()
				{
				});
				yield return new WaitForSeconds(p_poolingInterval);
				__totalTimeElapsed += p_poolingInterval;
				// With the default 5-second interval the limit is passed after the 73rd wait (365
				// > 360), roughly six minutes, and the caller then receives null.
				if (__totalTimeElapsed > 360f)
				{
					__continuePooling = false;
					if (p_onPoolingFinishCallback != null)
					{
						p_onPoolingFinishCallback(null);
					}
				}
			}
		}
		yield break;
	}

	public class UserCodeRequestResult
	{
		public string code;

		public string userCode;

		public string verificationURI;

		public int expiresIn;

		public int interval;
	}

	public class FacebookUserData
	{
		public string accessToken;

		public long expiresIn;
	}

	[Serializable]
	public class FacebookTokenRequest
	{
		public string token;
	}

	/// <summary>
	/// Shape of the data object the auth server returns when polling succeeds; it is read by
	/// JsonUtility, so the field names must match that JSON's keys.
	/// </summary>
	[Serializable]
	public class FacebookUser
	{
		public string id;

		public string user_id;

		public string name;

		public string email;

		public string facebook_id;

		public string token;

		public string dat_created;

		public bool flg_authenticated;

		public bool flg_registered;
	}
}
