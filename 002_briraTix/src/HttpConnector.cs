/*
 * Base MonoBehaviour that gives subclasses callback-style GET, POST, PUT and DELETE. Each helper
 * first checks connectivity with a blocking DNS lookup. When that lookup fails, the callback gets
 * an error result with response code 0 at once. Otherwise a coroutine sends the UnityWebRequest
 * and, once it completes, converts it to an HttpRequestResult for the callback. Requests run as
 * coroutines of this component, so they stop if its GameObject is deactivated or destroyed.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class HttpConnector : MonoBehaviour
{
	public bool CheckInternetConnection()
	{
		bool result;
		try
		{
			// Resolves the configured host synchronously on the calling thread, and any exception,
			// including a DNS failure, counts as offline.
			System.Net.Dns.GetHostEntry(EnvironmentVariables.ConnectivityHost);
			result = true;
		}
		catch (Exception ex)
		{
			Debug.Log("Error! There is no internet connection available. " + ex);
			result = false;
		}
		return result;
	}

	public static HttpRequestResult UnityWebRequestToHttpRequest(UnityWebRequest p_unityWebRequest)
	{
		// Network and HTTP errors both set the error flag, so a 404 counts as a failure; a missing
		// download handler yields null text.
		return new HttpRequestResult(p_unityWebRequest.isNetworkError || p_unityWebRequest.isHttpError, p_unityWebRequest.error, p_unityWebRequest.downloadHandler?.text, p_unityWebRequest.responseCode);
	}

	protected void Get(string p_url, Action<HttpRequestResult> p_callbackFinish)
	{
		if (this.CheckInternetConnection())
		{
			// The callback fires later, from the coroutine, after the request completes.
			base.StartCoroutine(this.HandlerGet(p_url, p_callbackFinish));
		}
		else
		{
			Debug.Log("Error: No internet connection available!");
			// In the offline case the callback runs synchronously before this method returns, with
			// null text and code 0.
			p_callbackFinish?.Invoke(new HttpRequestResult(true, "No internet connection available!", null, 0L));
		}
	}

	protected void Post(string p_url, string p_postData, Action<HttpRequestResult> p_callbackFinish)
	{
		if (this.CheckInternetConnection())
		{
			base.StartCoroutine(this.HandlerPost(p_url, p_postData, p_callbackFinish));
		}
		else
		{
			Debug.Log("Error: No internet connection available!");
			p_callbackFinish?.Invoke(new HttpRequestResult(true, "No internet connection available!", null, 0L));
		}
	}

	protected void Put(string p_url, byte[] p_bodyData, Action<HttpRequestResult> p_callbackFinish)
	{
		if (this.CheckInternetConnection())
		{
			base.StartCoroutine(this.HandlePut(p_url, p_bodyData, p_callbackFinish));
		}
		else
		{
			Debug.Log("Error: No internet connection available!");
			p_callbackFinish?.Invoke(new HttpRequestResult(true, "No internet connection available!", null, 0L));
		}
	}

	protected void Delete(string p_url, Action<HttpRequestResult> p_callbackFinish)
	{
		if (this.CheckInternetConnection())
		{
			base.StartCoroutine(this.HandleDelete(p_url, p_callbackFinish));
		}
		else
		{
			Debug.Log("Error: No internet connection available!");
			p_callbackFinish?.Invoke(new HttpRequestResult(true, "No internet connection available!", null, 0L));
		}
	}

	private IEnumerator HandlerGet(string p_url, Action<HttpRequestResult> p_callbackFinish)
	{
		UnityWebRequest __webRequest = UnityWebRequest.Get(p_url);
		yield return __webRequest.SendWebRequest();
		Debug.Log(__webRequest.responseCode);
		// Only network errors are logged here; HTTP errors reach the callback through the error
		// flag without a log line.
		if (__webRequest.isNetworkError)
		{
			Debug.Log(__webRequest.error);
		}
		if (p_callbackFinish != null)
		{
			p_callbackFinish(HttpConnector.UnityWebRequestToHttpRequest(__webRequest));
		}
		yield break;
	}

	private IEnumerator HandlerPost(string p_url, string p_postData, Action<HttpRequestResult> p_callbackFinish)
	{
		// UnityWebRequest.Post form-encodes the string, so the upload handler is replaced with the
		// raw UTF-8 bytes and a JSON content type, sending the string unchanged as a JSON body.
		UnityWebRequest __webRequest = UnityWebRequest.Post(p_url, p_postData);
		UploadHandler uploadHandler = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(p_postData));
		__webRequest.SetRequestHeader("Content-Type", "application/json");
		uploadHandler.contentType = "application/json";
		__webRequest.uploadHandler = uploadHandler;
		yield return __webRequest.SendWebRequest();
		Debug.Log(__webRequest.responseCode);
		if (__webRequest.isNetworkError)
		{
			Debug.Log(__webRequest.error);
		}
		if (p_callbackFinish != null)
		{
			p_callbackFinish(HttpConnector.UnityWebRequestToHttpRequest(__webRequest));
		}
		yield break;
	}

	private IEnumerator HandlePut(string p_url, byte[] p_bodyData, Action<HttpRequestResult> p_callbackFinish)
	{
		UnityWebRequest __webRequest = UnityWebRequest.Put(p_url, p_bodyData);
		yield return __webRequest.SendWebRequest();
		Debug.Log(__webRequest.responseCode);
		if (__webRequest.isNetworkError)
		{
			Debug.Log(__webRequest.error);
		}
		if (p_callbackFinish != null)
		{
			p_callbackFinish(HttpConnector.UnityWebRequestToHttpRequest(__webRequest));
		}
		yield break;
	}

	private IEnumerator HandleDelete(string p_url, Action<HttpRequestResult> p_callbackFinish)
	{
		// UnityWebRequest.Delete attaches no download handler, so the result's text is null.
		UnityWebRequest __webRequest = UnityWebRequest.Delete(p_url);
		yield return __webRequest.SendWebRequest();
		Debug.Log(__webRequest.responseCode);
		if (__webRequest.isNetworkError)
		{
			Debug.Log(__webRequest.error);
		}
		if (p_callbackFinish != null)
		{
			p_callbackFinish(HttpConnector.UnityWebRequestToHttpRequest(__webRequest));
		}
		yield break;
	}
}
