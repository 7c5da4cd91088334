/*
 * Settings for the web view dialog. The target is a remote URL, a file under the streaming assets
 * HTML folder, or inline HTML data. Alongside it are query and POST parameters, button visibility,
 * cookie clearing and per-URL actions. On each read, url joins the local prefix, the stored
 * address and the query string, and postStr joins the POST pairs the same way.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CommonDialogWebViewParam : AbstractDialogParam {
	bool _isLocal;
	bool _isEnabledButton;
	bool _deleteCookies;
	string _url			= string.Empty;
	string _data			= string.Empty;
	Hashtable _postParams		= new Hashtable();
	Hashtable _getParams		= new Hashtable();
	Dictionary<string, Action<CommonDialogWebView>> _urlAction = new Dictionary<string, Action<CommonDialogWebView>>();

	public CommonDialogWebViewParam(string url, bool isLocal = false, bool isEnabledButton = false, bool deleteCookies = false) {
		_url = url;
		_isLocal = isLocal;
		_isEnabledButton = isEnabledButton;
		_deleteCookies = deleteCookies;
	}

	/// <summary>
	/// This constructor leaves isLocal and deleteCookies false; a non-empty data string makes
	/// isData true.
	/// </summary>
	public CommonDialogWebViewParam(string url, string data, bool isEnabledButton = false) {
		_url = url;
		_data = data;
		_isEnabledButton = isEnabledButton;
	}

	private static readonly string LOCAL_URL_BASE = Application.streamingAssetsPath + "/HTML/";

	/// <summary>
	/// getStr is null when there are no query params, which concatenates as nothing. For example, a
	/// local "a.html" with k=v becomes the HTML folder path plus "a.html?k=v".
	/// </summary>
	public string url { get { return (isLocal ? LOCAL_URL_BASE : string.Empty ) + _url + getStr; } }
	public bool isData { get { return !string.IsNullOrEmpty(_data);} }
	public string data { get { return _data; } }
	public bool isLocal { get { return _isLocal; } }
	public bool postEnabled { get { return _postParams.Count > 0; } }
	public Hashtable postParams { get { return _postParams; } }
	public string postStr {
		get {
			// Returns null, not an empty string, when there are no pairs, so LoadURL receives
			// null.
			if (_postParams.Count <= 0) { return null; }
			string str = string.Empty;
			foreach(DictionaryEntry d in _postParams){
				str += d.Key+ "=" + d.Value + "&";
			}
			// Drops the trailing "&": a=1 and b=2 give "a=1&b=2", in Hashtable enumeration order
			// and without URL encoding.
			return str.Remove(str.Length - 1);
		}
	}
	public bool getEnabled { get { return _getParams.Count > 0; } }
	public Hashtable getParams { get { return _getParams; } }
	public string getStr {
		get {
			if (_getParams.Count <= 0) { return null; }
			string str = "?";
			foreach(DictionaryEntry d in _getParams){
				str += d.Key + "=" + d.Value + "&";
			}
			return str.Remove(str.Length - 1);
		}
	}

	public bool isEnabledButton { get { return _isEnabledButton; } }

	public bool deleteCookies { get { return _deleteCookies; } }

	public Dictionary<string, Action<CommonDialogWebView>> urlAction { get { return _urlAction; } }

	public void addPostParam(string key, string val) {
		// Adding an existing key overwrites its value, so each key appears only once.
		if (_postParams.ContainsKey(key)) {
			_postParams[key] = val;
		} else {
			_postParams.Add(key, val);
		}
	}

	public void addGetParam(string key, string val) {
		if (_getParams.ContainsKey(key)) {
			_getParams[key] = val;
		} else {
			_getParams.Add(key, val);
		}
	}

	public void addUrlAction(string url, Action<CommonDialogWebView> action) {
		// Null or empty URLs are ignored, and a repeated URL replaces its earlier action.
		if (string.IsNullOrEmpty(url)) { return; }
		if (_urlAction.ContainsKey(url)) {
			_urlAction[url] = action;
		} else {
			_urlAction.Add(url, action);
		}
	}
}
