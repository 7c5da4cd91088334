using UnityEngine;
using System;
using System.Collections;

public class NetworkProcessResourceDownloadInternal : MonoBehaviour {
	/// <summary>
	/// 1024 * 1024 * 40 = 41,943,040 bytes.
	/// </summary>
	private static readonly long _minimumAvailableDiskSpace = 1024L * 1024L * 40;
	/// <summary>
	/// The flag is static, so it applies to every instance.
	/// </summary>
	private static bool _ignoreDiskCapacityLack;
	public static bool isDiskCapacityLack() {
		if(_ignoreDiskCapacityLack) {return false;}
		FileManager fileManager = FileManager.getInstance();
		// With no FileManager instance, the space check passes.
		if(fileManager == null) {return false;}
		long freeSpace = fileManager.getFreeSpace();
		return freeSpace < _minimumAvailableDiskSpace;
	}
	public static void setIgnoreDiskCapacityLack(bool ignore) {
		_ignoreDiskCapacityLack = ignore;
	}
	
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

	private int _version;
	public int version {
		get { return _version; }
		set { _version = value; }
	}

	private uint _crc;
	public uint crc {
		get { return _crc; }
		set { _crc = value; }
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
		if(_request == null) {return;}
		if(_receiveResponseCallback == null) {return;}

		StartCoroutine("connectCoroutine");
	}

	protected void Update() {
		if(!_isConnecting) {return;}

		_elapsedTime += Time.deltaTime;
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
		while(!Caching.ready) {
			yield return null;
		}
		if(isDiskCapacityLack()) {
			if(_receiveResponseCallback != null) {
				_receiveResponseCallback(null);
			}
			cleanup();
			yield break;
		}
		// The timeout clock starts only after the cache wait and the disk check, so time spent
		// waiting for Caching.ready is not counted.
		_elapsedTime = 0f;
		_isConnecting = true;
		_www = WWW.LoadFromCacheOrDownload(_request.url, _version, _crc);
		while(!_www.isDone) {
			yield return null;
		}
		_progress = _www.progress;
		if(_receiveResponseCallback != null) {
			_receiveResponseCallback(_www);
		}
		cleanup();
	}

	private void cleanup() {
		if(_www != null){
			NetworkDisposer.Dispose(_www);
			_www = null;
		}
		_isConnecting = false;
	}
}
