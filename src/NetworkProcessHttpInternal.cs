using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class NetworkProcessHttpInternal : MonoBehaviour {
	private WWW _www;
	private float _elapsedTime;
	private float _progress;
	

	private bool _isConnecting;
	private NetworkRequest _request;
	public NetworkRequest request {
		get { return _request; }
		set { _request = value; }
	}

	private Action<WWW> _receiveResponseCallback;
	public Action<WWW> receiveResponseCallback {
		get { return _receiveResponseCallback; }
		set { _receiveResponseCallback = value; }
	}

	public float progress {
		get {
			if(_www != null) {
				_progress = _www.progress;
			}
			return _progress;
		}
	}

	public void connect() {
		// Both request and callback must be set before connect, or nothing starts and no callback
		// ever fires.
		if(_request == null) {return;}
		if(_receiveResponseCallback == null) {return;}

		StartCoroutine("connectCoroutine");
	}

	protected void Update() {
		if(!_isConnecting) {return;}

		_elapsedTime += Time.deltaTime;
		// The timeout is compared against summed deltaTime, so it is in seconds; with a timeout of
		// 10, it fires on the first frame where the total reaches 10.
		if(_elapsedTime >= _request.timeout) {
			StopCoroutine("connectCoroutine");

			NetworkDisposer.Dispose(_www);
			_www = null;

			if(_receiveResponseCallback != null) {
				_receiveResponseCallback(null);
			}

			cleanup();
		}
	}

	protected void OnDestroy() {
		cleanup();
	}

	private IEnumerator connectCoroutine() {
		_elapsedTime = 0f;
		_isConnecting = true;
		if(_request.body is Dictionary<string, string>) {
			_www = createWWWForm();
		} else if(_request.body is string) {
			_www = createWWWJson();
		} else {
			// A null body also lands here, as do any types other than byte[], which fail the cast.
			_www = createWWWBin();
		}
		while(!_www.isDone) {
			yield return null;
		}
		// Progress is cached so the progress property still returns the final value after cleanup
		// sets _www to null.
		_progress = _www.progress;
		if(_receiveResponseCallback != null) {
			_receiveResponseCallback(_www);
		}
		cleanup();
	}

	private WWW createWWWForm() {
		Dictionary<string, string> bodyForms = (Dictionary<string, string>)_request.body;
		WWWForm _wwwForm = new WWWForm();
		foreach(KeyValuePair<string, string> pair in bodyForms) {
			_wwwForm.AddField(pair.Key, pair.Value);
		}
		byte[] b = _wwwForm.data;
		Dictionary<string, string> headers = _wwwForm.headers.ToDictionary<string, string>();
		attachCommonHeader(headers);

		return new WWW(_request.url, b, headers);		
	}

	private WWW createWWWJson() {
		string bodyJson = (string)_request.body;
		Dictionary<string, string> headers;
		
		// Content-Length counts UTF-8 bytes rather than characters, so "é" counts as 2.
		headers = new Dictionary<string, string>() {
			{"Content-Type", "text/json"},
			{"Content-Length", Encoding.UTF8.GetByteCount(bodyJson).ToString()}
		};
		attachCommonHeader(headers);
		
		UTF8Encoding encoding = new UTF8Encoding();
		
		return new WWW(_request.url, encoding.GetBytes(bodyJson), headers);
	}

	private WWW createWWWBin() {
		byte[] bodyBinary = (byte[])_request.body;
		Dictionary<string, string> headers;

		headers = new Dictionary<string, string>() {
			{"Content-Type", "application/octet-stream"},
			{"Content-Length", bodyBinary.Length.ToString()}
		};
		attachCommonHeader(headers);

		return new WWW(_request.url, bodyBinary, headers);
	}

	/// <summary>
	/// User-Agent and then each additive header overwrite same-named entries, so additive headers
	/// win over both body headers and userAgent.
	/// </summary>
	private void attachCommonHeader(Dictionary<string, string> headers) {
		if(_request.userAgent != null) {
			headers["User-Agent"] = _request.userAgent;
		}
		foreach(KeyValuePair<string, string> pair in _request.additiveHeaders) {
			headers[pair.Key] = pair.Value;
		}
	}

	private void cleanup() {
		if(_www != null){
			NetworkDisposer.Dispose(_www);
			_www = null;
		}
		_isConnecting = false;
	}
}
