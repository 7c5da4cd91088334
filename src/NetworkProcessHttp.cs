/*
 * Sends a NetworkRequest through Unity's WWW and turns the outcome into a NetworkResponse.
 * connectInternal builds the WWW from the runtime type of the request body: a form dictionary, a
 * string sent as JSON, or anything else sent as a byte array. It then polls the WWW once per
 * frame, updating progress, and passes the result to receiveResponseCallback, which calls the base
 * class's successConnect or failConnect. Every body type goes through attachCommonHeader, so the
 * request's user agent and extra headers are applied last and can replace the defaults.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// HTTP接続.
/// </summary>
public class NetworkProcessHttp : NetworkProcess
{
	private float _progress;

	public override float progress
	{
		get { return _progress; }
	}

	protected override IEnumerator connectInternal()
	{
		float elapsedTime = 0.0f;
		WWW www = createWWW(request);
		try
		{
			// Timeout adds up frame Time.deltaTime in seconds and compares it with
			// request.timeout. For example, a timeout of 60 at 30 fps ends after about 1800
			// frames. A WWW still running at that point is reported as a timeout rather than
			// waited for.
			while (!www.isDone && elapsedTime < request.timeout)
			{
				_progress = www.progress;
				yield return null;
				elapsedTime += Time.deltaTime;
			}

			// Read once more after the loop so progress shows the final state even when isDone
			// became true between frames.
			_progress = www.progress;

			//時間内に終わらなかったらタイムアウト
			receiveResponseCallback(www.isDone ? www : null);
		}
		finally
		{
			// Runs after the callback, and also when the callback throws, so the WWW is disposed
			// on every exit that reaches the finally block.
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

		// Null means the polling loop ended by timeout; the failure response then has no headers
		// and no body.
		if (www == null)
		{
			response.errorMessage = "connection timeout.";
			failConnect(response);
		}
		else
		{
			// Headers are set for both success and server or transport errors, so a failed
			// response can still be inspected.
			response.headers = www.responseHeaders;

			if (string.IsNullOrEmpty(www.error))
			{
				//ファイル読み込みに問題が起こる現象が出たのでbyteで搬出
				response.body = www.bytes;
				successConnect(response);
			}
			else
			{
				response.errorMessage = www.error;
				response.body = null;
				failConnect(response);
			}
		}
	}

	/// <summary>
	/// WWWの作成.
	/// </summary>
	/// <param name="request">リクエスト.</param>
	/// <returns>WWW.</returns>
	private static WWW createWWW(NetworkRequest request)
	{
		// The order of these checks picks the encoding. A Dictionary<string,string> becomes a form
		// post and a string is sent as UTF-8 JSON. Every other body, including null, goes to
		// createWWWBin, whose assert expects byte[].
		if(request.body is Dictionary<string, string>)
		{
			return createWWWForm(request);
		}

		if(request.body is string)
		{
			return createWWWJson(request);
		}

		return createWWWBin(request);
	}

	/// <summary>
	/// WWWの作成 フォーム用.
	/// </summary>
	/// <param name="request">リクエスト.</param>
	/// <returns>WWW.</returns>
	private static WWW createWWWForm(NetworkRequest request)
	{
		Sys.assert(request.body is Dictionary<string, string>, "body type is invalid.");
		Dictionary<string, string> body = (Dictionary<string, string>)request.body;

		WWWForm wwwForm = new WWWForm();
		foreach (KeyValuePair<string, string> pair in body)
		{
			wwwForm.AddField(pair.Key, pair.Value);
		}

		byte[] data = wwwForm.data;
		// The form's own headers are copied first, so its Content-Type survives unless
		// attachCommonHeader writes the same key.
		Dictionary<string, string> headers = wwwForm.headers.ToDictionary<string, string>();
		attachCommonHeader(headers, request);
		return new WWW(request.url, data, headers);
	}

	/// <summary>
	/// WWWの作成 ジェイソン用.
	/// </summary>
	/// <param name="request">リクエスト.</param>
	/// <returns>WWW.</returns>
	private static WWW createWWWJson(NetworkRequest request)
	{
		Sys.assert(request.body is string, "body type is invalid.");
		string body = (string)request.body;

		// Content-Length counts UTF-8 bytes, not characters: a body of "é" is one character but
		// sends two bytes.
		Dictionary<string, string> headers = new Dictionary<string, string>
		{
			{ "Content-Type", "text/json" },
			{ "Content-Length", System.Text.Encoding.UTF8.GetByteCount(body).ToString() },
		};
		attachCommonHeader(headers, request);
		
		System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
		return new WWW(request.url, encoding.GetBytes(body), headers);
	}

	/// <summary>
	/// WWWの作成 バイナリ用.
	/// </summary>
	/// <param name="request">リクエスト.</param>
	/// <returns>WWW.</returns>
	private static WWW createWWWBin(NetworkRequest request)
	{
		Sys.assert(request.body is byte[], "body type is invalid.");
		byte[] body = (byte[])request.body;

		Dictionary<string, string> headers = new Dictionary<string, string>
		{
			{ "Content-Type", "application/octet-stream" },
			{ "Content-Length", body.Length.ToString() },
		};
		attachCommonHeader(headers, request);
		return new WWW(request.url, body, headers);
	}

	/// <summary>
	/// ヘッダーに共通ヘッダーをアタッチ.
	/// </summary>
	private static void attachCommonHeader(Dictionary<string, string> headers, NetworkRequest request)
	{
		// User-Agent is added only when it is non-null. additiveHeaders are written after it
		// through the indexer, so an entry with a matching key replaces User-Agent, Content-Type
		// or Content-Length.
		if (request.userAgent != null)
		{
			headers["User-Agent"] = request.userAgent;
		}

		foreach (var pair in request.additiveHeaders)
		{
			headers[pair.Key] = pair.Value;
		}
	}
}
