/*
 * Holds everything needed to send one request as plain get/set properties: URL, body, URL
 * parameters, priority, retry count, timeout, user agent, extra headers, four callbacks and
 * userData. NetworkProcessManager clones it to swap the callbacks and userData for its own, and
 * restores them before calling the caller back. Clone copies references, so a clone shares the
 * parameter and header dictionaries and the body with its original.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ネットワークリクエスト.
/// </summary>
public class NetworkRequest : ICloneable
{
	/// <summary>
	/// Only a named default; _retryCountMax starts at the language default of 0, which matches it.
	/// </summary>
	public const int DEFAULT_RETRY_COUNT_MAX = 0;
	/// <summary>
	/// Seconds: NetworkProcessHttp compares this value with accumulated Time.deltaTime.
	/// </summary>
	public const int DEFAULT_TIMEOUT = 60;

	// 各種CallBack
	public delegate void PreConnectCallback(NetworkRequest request);
	public delegate void PostConnectCallback(NetworkRequest request);
	public delegate void SuccessConnectCallback(NetworkRequest request, NetworkResponse response);
	public delegate void FailConnectCallback(NetworkRequest request, NetworkResponse response);
	
	/// <summary>
	/// リクエストの優先度.
	/// </summary>
	public enum PRIORITY
	{
		/// <summary>
		/// Declaration order gives the index used by NetworkProcessManager's queues and
		/// per-priority limits. HIGH must stay at 0 for its special handling, and any new value
		/// needs a matching limit entry.
		/// </summary>
		HIGH,
		MIDDLE0,
		MIDDLE1,
		MIDDLE2,
		LOW0,
		LOW1,
		LOW2,
	}

	// URLとリクエストパラメータ
	private string _url;
	private Dictionary<string, string> _requestParams = new Dictionary<string, string>();
	/// <summary>
	/// Its runtime type picks the encoding in NetworkProcessHttp: Dictionary&lt;string,string&gt;,
	/// string, or byte[].
	/// </summary>
	private object _body;
	
	// リクエスト関連 
	private PRIORITY _priority = PRIORITY.MIDDLE0;
	private int _retryCountMax;
	private int _timeout = DEFAULT_TIMEOUT;
	private string _userAgent;
	private Dictionary<string, string> _additiveHeaders = new Dictionary<string, string>();

	// callBack
	private PreConnectCallback _preConnectCallback;
	private PostConnectCallback _postConnectCallback;
	private SuccessConnectCallback _successConnectCallback;
	private FailConnectCallback _failConnectCallback;
	
	// ユーザーデータ
	private object _userData;

	public NetworkRequest()
	{
	}
	
	public string url
	{
		get { return _url; }
		set	{ _url = value; }
	}
	
	public Dictionary<string, string> requestParams
	{
		get { return _requestParams; }
		set { _requestParams = value; }
	}
	
	public object body
	{
		get { return _body; }
		set { _body = value; }
	}
		
	public PRIORITY priority
	{
		get	{ return _priority; }
		set	{ _priority = value; }
	}
	
	public int retryCountMax
	{
		get { return _retryCountMax; }
		set { _retryCountMax = value; }
	}

	public int timeout
	{
		get { return _timeout; }
		set { _timeout = value; }
	}

	public string userAgent
	{
		get { return _userAgent; }
		set { _userAgent = value; }
	}

	public Dictionary<string, string> additiveHeaders
	{
		get { return _additiveHeaders; }
		set { _additiveHeaders = value; }
	}

	public PreConnectCallback preConnectCallback
	{
		get { return _preConnectCallback; }
		set { _preConnectCallback = value; }
	}
		
	public PostConnectCallback postConnectCallback
	{
		get { return _postConnectCallback; }
		set { _postConnectCallback = value; }
	}
	
	public SuccessConnectCallback successConnectCallback
	{
		get { return _successConnectCallback; }
		set { _successConnectCallback = value; }
	}
	
	public FailConnectCallback failConnectCallback
	{
		get { return _failConnectCallback; }
		set { _failConnectCallback = value; }
	}
	
	public object userData
	{
		get { return _userData; }
		set { _userData = value; }
	}
	
	/// <summary>
	/// URLパラメータを設定する.
	/// </summary>
	/// <param name="key">キー.</param>
	/// <param name="param">パラメータ.</param> 
	public void setUrlParam<T>(string key, T param)
	{
		// Values are stored through ToString, so a null reference-type param throws
		// NullReferenceException. An existing key is overwritten rather than rejected.
		if (requestParams.ContainsKey(key) == false)
		{
			requestParams.Add(key, param.ToString());
		}
		else
		{
			requestParams[key] = param.ToString();
		}
	}

	/// <summary>
	/// URLパラメータを削除する.
	/// </summary>
	/// <param name="key">キー.</param> 
	public void removeUrlParam(string key)
	{
		requestParams.Remove(key);
	}

	/// <summary>
	/// URLパラメータを取得する.
	/// </summary>
	/// <param name="key">キー.</param> 
	/// <returns>パラメータ.</returns> 
	public string getUrlParam(string key)
	{
		if (requestParams.ContainsKey(key) == false)
		{
			// A missing key yields null instead of throwing.
			return null;
		}
		else
		{
			return requestParams[key];
		}
	}
	
	/// <summary>
	/// クローン.
	/// </summary>
	/// <returns>自分のクローン.</returns> 
	public object Clone()
	{
		NetworkRequest request = new NetworkRequest();
		
		// URLとリクエストパラメータ  
		request.url = url;
		// Only references are copied here. Editing requestParams, additiveHeaders or a mutable
		// body through the clone changes the original as well.
		request.requestParams = requestParams;
		request.body = body;

		// リクエスト関連 
		request.priority = priority;
		request.retryCountMax = retryCountMax;
		request.timeout = timeout;
		request.userAgent = userAgent;
		request.additiveHeaders = additiveHeaders;

		// callBack
		request.preConnectCallback = preConnectCallback;
		request.postConnectCallback = postConnectCallback;
		request.successConnectCallback = successConnectCallback;
		request.failConnectCallback = failConnectCallback;
		
		// ユーザーデータ
		request.userData = userData;
		return request;
	}
}
