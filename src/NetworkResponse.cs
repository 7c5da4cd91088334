/*
 * Carries the result of one connection: response headers, an error message that is non-null on
 * failure, and a body. The body's type depends on the process and the post tasks: bytes, a string,
 * an AssetBundle or a decoded object.
 */
using System.Collections.Generic;

/// <summary>
/// ネットワークレスポンス.
/// </summary>
public class NetworkResponse
{
    private Dictionary<string, string> _headers;
    private object _body;
    private string _errorMessage;

    public NetworkResponse()
    {
    }

    public Dictionary<string, string> headers
    {
        get { return _headers; }
        set { _headers = value; }
    }

    public object body
    {
        get { return _body; }
        set { _body = value; }
    }

    public string errorMessage
    {
        get { return _errorMessage; }
        set { _errorMessage = value; }
    }
}
