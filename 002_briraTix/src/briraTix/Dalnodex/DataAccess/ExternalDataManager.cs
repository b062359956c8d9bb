/*
 * Authenticated HTTP front end for the remote API, reached through a lazily created singleton.
 * Each request method builds a new header dictionary holding a time-based token from
 * CalculateHashPassword. It then wraps the caller's callbacks so that null ones are skipped, and
 * hands the request to BestHTTPConnector, returning its HTTPRequest. Each response form (string,
 * raw bytes, texture, and string for POST) has a pair of overloads, and the one taking a plain
 * Action adapts it to the error-code form and drops the code.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using BestHTTP;
using static BestHTTPConnector;
using Newtonsoft.Json;
using briraTix.Dalnodex.Models;
using UnityEngine;

namespace briraTix.Dalnodex.DataAccess
{
    public class ExternalDataManager
    {
        private readonly UserProfileDao userProfileDao;

        private static ExternalDataManager instance;
        /// <summary>
        /// Created on first access and reused afterwards; the constructor does no work.
        /// </summary>
        public static ExternalDataManager Instance {
            get { return instance ?? (instance = new ExternalDataManager()); }
        }

        /// <summary>
        /// Read once when the instance is built; if the environment variable is unset, the literal
        /// fallback is what gets hashed into every token.
        /// </summary>
        private string _constantKey = System.Environment.GetEnvironmentVariable("BRIRATIX_API_KEY") ?? "YOUR_API_HASH_KEY";
        /// <summary>
        /// Name of the request header that carries the token from CalculateHashPassword.
        /// </summary>
        private string _authorization = "X-Authorization";

        public static Action<string> OnTimeOut;

        public ExternalDataManager()
        {
           
        }

        /// <summary>
        /// Returns the raw key string, not the hashed token that goes in the header.
        /// </summary>
        public string getHashKey()
        {
            return _constantKey;
        }

        /// <summary>
        /// Builds the header token. It takes the SHA-256 of the UTF-8 text made of the decimal
        /// timestamp followed by the key, writes it as lowercase two-digit hex, and Base64-encodes
        /// the UTF-8 of "hex:timestamp". Example: with a 10-digit timestamp the text is 64 hex
        /// characters, a colon and 10 digits, 75 bytes, which Base64 turns into 100 characters.
        /// </summary>
        string CalculateHashPassword()
        {
            // Whole seconds since the Unix epoch; the cast drops the fraction, and the same value
            // goes both into the hash input and, in clear, after the colon.
            var timestamp = (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;

            var bytes = new SHA256Managed().ComputeHash(System.Text.Encoding.UTF8.GetBytes(timestamp.ToString() + _constantKey));

            string result = string.Empty;
            foreach (byte b in bytes)
                result += string.Format("{0:x2}", b);

            var finaltext = result + ":" + timestamp;

            var toReturn = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(finaltext));

            return toReturn;
        }


        /// <summary>
        /// Adapter overload: forwards to the error-code version with a lambda that ignores the code
        /// and calls p_callbackFailed only when it is non-null.
        /// </summary>
        public HTTPRequest RequestGet(string p_url, Action<string> p_callbackSuccessFinish, Action p_callbackFailed)
        {
            return RequestGet(p_url, p_callbackSuccessFinish, (error) =>
                {
                    if (p_callbackFailed != null)
                    {
                        p_callbackFailed();
                    }
                });
        }

        /// <summary>
        /// A new token is computed on every call. Both callbacks are wrapped in null checks, so
        /// either may be null while the connector still receives non-null delegates.
        /// </summary>
        public HTTPRequest RequestGet(string p_url, Action<string> p_callbackSuccessFinish, Action<HTTPErrorResponseCode> p_callbackFailed)
        {
            var headers = new Dictionary<string, string>();
            headers.Add(_authorization, CalculateHashPassword());
            
            Action<string> success =
                (p_returnString) => {
                    if (p_callbackSuccessFinish != null)
                    {
                        p_callbackSuccessFinish(p_returnString);
                    }
                };

            Action<HTTPErrorResponseCode> failed =
                (p_error) => {
                    if (p_callbackFailed != null)
                    {
                        p_callbackFailed(p_error);
                    }
                };
            return BestHTTPConnector.Get(p_url, headers, success, failed);
        }

        public HTTPRequest RequestGetRaw(string p_url, Action<byte[]> p_callbackSuccessFinish, Action p_callbackFailed)
        {
            return RequestGetRaw(p_url, p_callbackSuccessFinish, (error) =>
                {
                    if (p_callbackFailed != null)
                    {
                        p_callbackFailed();
                    }
                });
        }

        /// <summary>
        /// Same flow as the string GET, but the success callback receives the response body as
        /// bytes through BestHTTPConnector.GetRaw.
        /// </summary>
        public HTTPRequest RequestGetRaw(string p_url, Action<byte[]> p_callbackSuccessFinish, Action<HTTPErrorResponseCode> p_callbackFailed)
        {
            var headers = new Dictionary<string, string>();
            headers.Add(_authorization, CalculateHashPassword());
            
            Action<byte[]> success =
                (p_returnByteArray) => {
                    if (p_callbackSuccessFinish != null)
                    {
                        p_callbackSuccessFinish(p_returnByteArray);
                    }
                };
            
            Action<HTTPErrorResponseCode> failed =
                (p_error) => {
                    if (p_callbackFailed != null)
                    {
                        p_callbackFailed(p_error);
                    }
                };
            return BestHTTPConnector.GetRaw(p_url, headers, success, failed);
        }

        public HTTPRequest RequestGetTexture(string p_url, Action<Texture2D> p_callbackSuccessFinish, Action p_callbackFailed)
        {
            return RequestGetTexture(p_url, p_callbackSuccessFinish, (error) =>
                {
                    if (p_callbackFailed != null)
                    {
                        p_callbackFailed();
                    }
                });
        }

        /// <summary>
        /// Same flow again, with the response delivered as a Texture2D through
        /// BestHTTPConnector.GetTexture.
        /// </summary>
        public HTTPRequest RequestGetTexture(string p_url, Action<Texture2D> p_callbackSuccessFinish, Action<HTTPErrorResponseCode> p_callbackFailed)
        {
            var headers = new Dictionary<string, string>();
            headers.Add(_authorization, CalculateHashPassword());
            
            Action<Texture2D> success =
                (p_returnTexture2D) => {
                    if (p_callbackSuccessFinish != null)
                    {
                        p_callbackSuccessFinish(p_returnTexture2D);
                    }
                };

            Action<HTTPErrorResponseCode> failed =
                (p_error) => {
                    if (p_callbackFailed != null)
                    {
                        p_callbackFailed(p_error);
                    }
                };
            return BestHTTPConnector.GetTexture(p_url, headers, success, failed);
        }

        /// <summary>
        /// POST adapter: it passes no timeouts, so the optional parameters of the full overload
        /// stay null.
        /// </summary>
        public HTTPRequest RequestPost(string p_url, byte[] p_bytes, Action<string> p_callbackSuccessFinish, Action p_callbackFailed) {
            return RequestPost(p_url, p_bytes, p_callbackSuccessFinish, (error) =>
                {
                    if (p_callbackFailed != null)
                    {
                        p_callbackFailed();
                    }
                });
        }

        /// <summary>
        /// Sends p_bytes as the body with the token header; connectionTimeout and timeout are
        /// forwarded unchanged, null included, to BestHTTPConnector.Post.
        /// </summary>
        public HTTPRequest RequestPost(string p_url, byte[] p_bytes,
                                       Action<string> p_callbackSuccessFinish, Action<HTTPErrorResponseCode> p_callbackFailed,
                                       float? connectionTimeout = null, float? timeout = null)
        {
            var headers = new Dictionary<string, string>();
            headers.Add(_authorization, CalculateHashPassword());
            
            Action<string> success =
                (p_returnString) => {
                    if (p_callbackSuccessFinish != null)
                    {
                        p_callbackSuccessFinish(p_returnString);
                    }
                };

            Action<HTTPErrorResponseCode> failed =
                (p_error) => {
                    if (p_callbackFailed != null)
                    {
                        p_callbackFailed(p_error);
                    }
                };

            return BestHTTPConnector.Post(p_url, headers, p_bytes, success, failed, connectionTimeout, timeout);
        }

        /// <summary>
        /// UTF-8 helper for building POST bodies from text.
        /// </summary>
        public byte[] ConvertStringToByte(string p_string) {
            return System.Text.Encoding.UTF8.GetBytes(p_string);
        }        

    }
}
