using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// リソースダウンロード.
/// </summary>
public class NetworkProcessResourceDownload : NetworkProcess
{
	//ダウンロードに必要な最低空き容量
	private static readonly long _minimumAvailableDiskSpace = 41943040L;

	private float _progress;
	private int _version;
	private uint _crc;
	private static bool _ignoreDiskCapacityLack;

	//容量が足りてるかどうかのチェック
	public static bool isDiskCapacityLack()
	{
		// Returns false, meaning no shortage, when the check is switched off or when no
		// FileManager instance exists.
		if (_ignoreDiskCapacityLack)
		{
			return false;
		}

		FileManager fileOperator = SingletonBaseWithGameObject<FileManager>.getInstance();
		if (fileOperator == null)
		{
			return false;
		}

		long remainArea = fileOperator.getFreeSpace();
		// The minimum 41943040 equals 40 × 1024 × 1024; free space below it counts as a shortage.
		return remainArea < _minimumAvailableDiskSpace;
	}

	public static void setIgnoreDiskCapacityLack(bool ignore)
	{
		_ignoreDiskCapacityLack = ignore;
	}

	public NetworkProcessResourceDownload(int version, uint crc = 0)
	{
		_version = version;
		_crc = crc;
	}

	public override float progress
	{
		get { return _progress; }
	}

	protected override IEnumerator connectInternal()
	{
		float elapsedTime = 0.0f;

		//キャッシュが使えるようになるまで待つ
		while (!Caching.ready)
		{
			// Waiting for Caching.ready does not advance elapsedTime, so this wait does not count
			// toward request.timeout.
			yield return null;
		}

		WWW www = WWW.LoadFromCacheOrDownload(request.url, _version, _crc);
		try
		{
			// The same timeout as the HTTP process: seconds of frame Time.deltaTime are added up
			// and compared with request.timeout.
			while (!www.isDone && elapsedTime < request.timeout)
			{
				_progress = www.progress;
				yield return null;
				elapsedTime += Time.deltaTime;
			}

			_progress = www.progress;

			//時間内に終わらなかったらタイムアウト
			receiveResponseCallback(www.isDone ? www : null);
		}
		finally
		{
			NetworkDisposer.Dispose(www);
		}
	}

	/// <summary>
	/// レスポンスのコールバック.
	/// </summary>
	/// <param name="www">www.</param>
	private void receiveResponseCallback(WWW www)
	{
		NetworkResponse response = new NetworkResponse();

		if (www == null)
		{
			response.errorMessage = "connection timeout.";
			failConnect(response);
		}
		else
		{
			response.headers = www.responseHeaders;

			if (string.IsNullOrEmpty(www.error))
			{
				// The success body is the AssetBundle itself, not bytes, so a post task that
				// asserts a byte[] body would fail on it.
				response.body = www.assetBundle;
				successConnect(response);
			}
			else
			{
				response.errorMessage = www.error;
				failConnect(response);
			}
		}
	}
}
