/*
 * Carries the outcome of one HTTP request, meaning an error flag, error text, raw result text and
 * status code, which are set only in the constructor and read through getters.
 */
using System.Net.Security;

public class HttpRequestResult
{
    bool _isError;
    string _error;
    string _rawResult;
    long _responseCode = 200;

    public bool isError { get { return _isError; } }
    public string error { get { return _error; } }
    public string rawResult { get { return _rawResult; } }
    public long responseCode {get {return _responseCode;}}

    /// <summary>
    /// Omitting p_responseCode records 200 even when p_isError is true, and this assignment always
    /// replaces the field's initial 200.
    /// </summary>
    public HttpRequestResult(bool p_isError, string p_error, string p_rawResult, long p_responseCode = 200)
    {
        _isError = p_isError;
        _error = p_error;
        _rawResult = p_rawResult;
        _responseCode = p_responseCode;
    }
}
