using System.Collections.Generic;
using UnityEngine;
using System;
using BestHTTP;

/// <summary>
/// Static helpers around BestHTTP: every request uses a 10 s connect and 15 s response timeout
/// unless overridden, is sent at once, and is returned so the caller can abort it (null when the
/// device is offline and a no-connection callback was told instead).
/// </summary>
public class BestHTTPConnector : WebConnector
{
	public enum HTTPErrorResponseCode
    {
        None,
		Error,
        Abort,
        TimeOut
	}

    const float ConnectionTimeOut = 10f;
    const float ResponseTimeOut = 15f;

    #region HTTP Requests

    /// <summary>
    /// Gets text data from the given url with the given header using a GET HTTP request
    /// </summary>
    public static BestHTTP.HTTPRequest Get(string p_url, Dictionary<string, string> p_dictHeaders, Action<string> p_callbackSuccessFinish, Action<HTTPErrorResponseCode> p_callbackFailed = null, float? connectionTimeout = null, float? timeout = null)
    {
        return HandlerRequest(p_url, p_dictHeaders, null, HTTPMethods.Get, p_callbackSuccessFinish, p_callbackFailed, connectionTimeout, timeout);
    }

    /// <summary>
    /// Gets data from the given url with the given header using a GET HTTP request
    /// </summary>   
    public static BestHTTP.HTTPRequest GetRaw(string p_url, Dictionary<string, string> p_dictHeaders, Action<byte[]> p_callbackSuccessFinish, Action<HTTPErrorResponseCode> p_callbackFailed = null, float? connectionTimeout = null, float? timeout = null)
    {
        return HandlerRawRequest(p_url, p_dictHeaders, null, HTTPMethods.Get, p_callbackSuccessFinish, p_callbackFailed, connectionTimeout, timeout);
    }

    /// <summary>
    /// Gets texture data from the given url with the given header using a GET HTTP request.
    /// </summary>
    public static BestHTTP.HTTPRequest GetTexture(string p_url, Dictionary<string, string> p_dictHeaders, Action<Texture2D> p_callbackSuccessFinish, Action<HTTPErrorResponseCode> p_callbackFailed = null, float? connectionTimeout = null, float? timeout = null)
    {
        return HandlerTextureRequest(p_url, p_dictHeaders, null, HTTPMethods.Get, p_callbackSuccessFinish, p_callbackFailed, connectionTimeout, timeout);
    }

    /// <summary>
    /// Gets text data from the given url with the given header using a GET HTTP request
    /// </summary>
    public static BestHTTP.HTTPRequest Get(string p_url, Dictionary<string, string> p_dictHeaders, Action<string> p_callbackSuccessFinish, Action<int, string> p_callbackFailed, Action p_callbackNoConnection = null, float? connectionTimeout = null, float? timeout = null)
    {
        return HandlerRequest(p_url, p_dictHeaders, null, HTTPMethods.Get, p_callbackSuccessFinish, p_callbackFailed, connectionTimeout, timeout, p_callbackNoConnection);
    }

    /// <summary>
    /// Posts the given data to the given url with the given header using a POST HTTP request and gets the text response
    /// </summary>
    public static BestHTTP.HTTPRequest Post(string p_url, Dictionary<string, string> p_dictHeaders, byte[] p_bytes, Action<string> p_callbackSuccessFinish, Action<HTTPErrorResponseCode> p_callbackFailed = null, float? connectionTimeout = null, float? timeout = null)
    {
        return HandlerRequest(p_url, p_dictHeaders, p_bytes, HTTPMethods.Post, p_callbackSuccessFinish, p_callbackFailed, connectionTimeout, timeout);
    }

    /// <summary>
    /// Puts the given data to the given url with the given header using a PUT HTTP request and gets the text response
    /// </summary>
    public static BestHTTP.HTTPRequest Put(string p_url, Dictionary<string, string> p_dictHeaders, byte[] p_bytes, Action<string> p_callbackSuccessFinish, Action<HTTPErrorResponseCode> p_callbackFailed = null, float? connectionTimeout = null, float? timeout = null)
    {
        return HandlerRequest(p_url, p_dictHeaders, p_bytes, HTTPMethods.Put, p_callbackSuccessFinish, p_callbackFailed, connectionTimeout, timeout);
    }

    /// <summary>
    /// Puts the given data to the given url with the given header using a PUT HTTP request and gets the text response
    /// </summary>
    public static BestHTTP.HTTPRequest Put(string p_url, Dictionary<string, string> p_dictHeaders, byte[] p_bytes, Action<string> p_callbackSuccessFinish, Action<int, string> p_callbackFailed, Action p_callbackNoConnection = null, float? connectionTimeout = null, float? timeout = null)
    {
        return HandlerRequest(p_url, p_dictHeaders, p_bytes, HTTPMethods.Put, p_callbackSuccessFinish, p_callbackFailed, connectionTimeout, timeout, p_callbackNoConnection);
    }

    /// <summary>
    /// Deletes the given url with the given header using a DELETE HTTP request and gets the text response
    /// </summary>
    public static BestHTTP.HTTPRequest Delete(string p_url, Dictionary<string, string> p_dictHeaders, Action<string> p_callbackSuccessFinish, Action<HTTPErrorResponseCode> p_callbackFailed = null, float? connectionTimeout = null, float? timeout = null)
    {
        return HandlerRequest(p_url, p_dictHeaders, null, HTTPMethods.Delete, p_callbackSuccessFinish, p_callbackFailed, connectionTimeout, timeout);
    }

    /// <summary>
    /// Deletes the given url with the given header using a DELETE HTTP request and gets the text response
    /// </summary>
    public static BestHTTP.HTTPRequest Delete(string p_url, Dictionary<string, string> p_dictHeaders, Action<string> p_callbackSuccessFinish, Action<int, string> p_callbackFailed, Action p_callbackNoConnection = null, float? connectionTimeout = null, float? timeout = null)
    {
        return HandlerRequest(p_url, p_dictHeaders, null, HTTPMethods.Delete, p_callbackSuccessFinish, p_callbackFailed, connectionTimeout, timeout, p_callbackNoConnection);
    }

    #endregion

    #region Handlers
    static BestHTTP.HTTPRequest HandlerRequest(string p_url, Dictionary<string, string> p_headers, byte[] p_rawData, HTTPMethods p_methodType, Action<string> p_callbackSuccessFinish, Action<HTTPErrorResponseCode> p_callbackFailed = null, float? connectionTimeout = null, float? timeout = null)
    {
        // The callback runs for every outcome; a non-success status with a response counts as a
        // failure just like a missing response.
        HTTPRequest request = new HTTPRequest(new System.Uri(p_url), p_methodType, (p_originalRequest, p_response) =>
        {
            if (p_response != null && p_response.IsSuccess)
            {
                if (p_callbackSuccessFinish != null)
                {
                    p_callbackSuccessFinish(p_response.DataAsText);
                }
            }
            else
            {
                HandleFailedResponse(p_originalRequest, p_response, p_callbackFailed);
            }
        });

        // A null argument falls back to the class default; ConnectTimeout covers connecting and
        // Timeout covers the whole request.
        request.ConnectTimeout = TimeSpan.FromSeconds(connectionTimeout ?? ConnectionTimeOut);
        request.Timeout = TimeSpan.FromSeconds(timeout ?? ResponseTimeOut);

        if (p_headers != null)
        {
            foreach (KeyValuePair<string, string> data in p_headers)
            {
                request.SetHeader(data.Key, data.Value);
            }
        }
        // Without a body the request is sent with no RawData, which is the case for GET and DELETE
        // here.
        if (p_rawData != null)
        {
            request.RawData = p_rawData;
        }
        request.Send();

        return request;
    }

    static BestHTTP.HTTPRequest HandlerRawRequest(string p_url, Dictionary<string, string> p_fields, byte[] p_rawData, HTTPMethods p_methodType, Action<byte[]> p_callbackSuccessFinish, Action<HTTPErrorResponseCode> p_callbackFailed = null, float? connectionTimeout = null, float? timeout = null)
    {
        HTTPRequest request = new HTTPRequest(new System.Uri(p_url), p_methodType, (p_originalRequest, p_response) =>
        {
            if (p_response != null && p_response.IsSuccess)
            {
                if (p_callbackSuccessFinish != null)
                {
                    p_callbackSuccessFinish(p_response.Data);
                }
            }
            else
            {
                HandleFailedResponse(p_originalRequest, p_response, p_callbackFailed);
            }
        });

        request.ConnectTimeout = TimeSpan.FromSeconds(connectionTimeout ?? ConnectionTimeOut);
        request.Timeout = TimeSpan.FromSeconds(timeout ?? ResponseTimeOut);

        if (p_fields != null)
        {
            foreach (var data in p_fields)
            {
                request.SetHeader(data.Key, data.Value);
            }
        }
        if (p_rawData != null)
        {
            request.RawData = p_rawData;
        }
        request.Send();

        return request;
    }

    static BestHTTP.HTTPRequest HandlerTextureRequest(string p_url, Dictionary<string, string> p_fields, byte[] p_rawData, HTTPMethods p_methodType, Action<Texture2D> p_callbackSuccessFinish, Action<HTTPErrorResponseCode> p_callbackFailed = null, float? connectionTimeout = null, float? timeout = null)
    {
        HTTPRequest request = new HTTPRequest(new System.Uri(p_url), p_methodType, (p_originalRequest, p_response) =>
        {
            if (p_response != null && p_response.IsSuccess)
            {
                if(p_callbackSuccessFinish != null)
                {
                    // DataAsTexture2D decodes the response body; a body that is not an image still
                    // goes to the success callback.
                    p_callbackSuccessFinish(p_response.DataAsTexture2D);
                }
            }
            else
            {
                HandleFailedResponse(p_originalRequest, p_response, p_callbackFailed);
            }
        });

        request.ConnectTimeout = TimeSpan.FromSeconds(connectionTimeout ?? ConnectionTimeOut);
        request.Timeout = TimeSpan.FromSeconds(timeout ?? ResponseTimeOut);

        if (p_fields != null)
        {
            foreach (var data in p_fields)
            {
                request.SetHeader(data.Key, data.Value);
            }
        }
        if (p_rawData != null)
        {
            request.RawData = p_rawData;
        }
        request.Send();

        return request;
    }

    /// <summary>
    /// Reports the raw HTTP status and body instead of an error code, so a status like 404 reaches
    /// the caller as (404, body).
    /// </summary>
    static BestHTTP.HTTPRequest HandlerRequest(string p_url, Dictionary<string, string> p_fields, byte[] p_rawData, HTTPMethods p_methodType, Action<string> p_callbackSuccessFinish, Action<int, string> p_callbackFailed = null, float? connectionTimeout = null, float? timeout = null, Action p_callbackNoConnection = null)
    {
        // Without a connection the no-connection callback is told instead, and nothing is sent.
        if (p_callbackNoConnection != null && !HaveInternetConnection())
        {
            p_callbackNoConnection();
            return null;
        }

        HTTPRequest request = new HTTPRequest(new System.Uri(p_url), p_methodType, (p_originalRequest, p_response) =>
        {
            if (p_response != null && p_response.IsSuccess)
            {
                if (p_callbackSuccessFinish != null)
                {
                    p_callbackSuccessFinish(p_response.DataAsText);
                }
            }
            else if(p_callbackFailed != null)
            {
                // Status 0 with null text means no response arrived: an abort, timeout or
                // connection error.
                p_callbackFailed(p_response != null ? p_response.StatusCode : 0, p_response != null ? p_response.DataAsText : null);
            }
        });

        request.ConnectTimeout = TimeSpan.FromSeconds(connectionTimeout ?? ConnectionTimeOut);
        request.Timeout = TimeSpan.FromSeconds(timeout ?? ResponseTimeOut);

        if (p_fields != null)
        {
            foreach (var data in p_fields)
            {
                request.SetHeader(data.Key, data.Value);
            }
        }
        if (p_rawData != null)
        {
            request.RawData = p_rawData;
        }
        request.Send();

        return request;
    }

    /// <summary>
    /// Maps a failure to a code: a server reply with a non-success status gives None, the same as
    /// an unlisted request state.
    /// </summary>
    static void HandleFailedResponse(HTTPRequest __request, HTTPResponse p_response, Action<HTTPErrorResponseCode> p_callBackFailed)
    {
        if (p_response != null)
        {
            Debug.Log("Failed WebRequest: " + __request.Uri + " " + p_response.DataAsText);
            if (p_callBackFailed != null)
            {
                p_callBackFailed(HTTPErrorResponseCode.None);
            }
        }
        else
        {
            string errorMessage = __request.Exception != null ? __request.Exception.Message : "N/A";

            switch (__request.State)
            {
                case HTTPRequestStates.Aborted: // The request was aborted.
                    Debug.Log("Failed WebRequest: " + __request.Uri + " " + "HTTP request Abort");
                    if (p_callBackFailed != null)
                    {
                        p_callBackFailed(HTTPErrorResponseCode.Abort);
                    }
                    break;

                case HTTPRequestStates.Error: // There was an error during the request.
                    Debug.Log("Failed WebRequest: " + __request.Uri + " " + "HTTP request Error: " + errorMessage);
                    if (p_callBackFailed != null)
                    {
                        p_callBackFailed(HTTPErrorResponseCode.Error);
                    }
                    break;

                // Both timeout kinds are folded into a single TimeOut code.
                case HTTPRequestStates.TimedOut: // The request didn't finish within the HTTPRequest.Timeout time limit.
                case HTTPRequestStates.ConnectionTimedOut: // The connection couldn't be made within the HTTPRequest.ConnectTimeout time limit.
                    Debug.Log("Failed WebRequest: " + __request.Uri + " " + "HTTP request TimeOut");
                    if (p_callBackFailed != null)
                    {
                        p_callBackFailed(HTTPErrorResponseCode.TimeOut);
                    }
                    break;

                default:
                    Debug.Log("Failed WebRequest: " + __request.Uri + " " + "HTTP request Fail: " + errorMessage);
                    if (p_callBackFailed != null)
                    {
                        p_callBackFailed(HTTPErrorResponseCode.None);
                    }
                    break;
            }
        }
    }
    #endregion
}
