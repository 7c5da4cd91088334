/*
 * Queues NetworkRequests by priority and starts them from Update on a fixed pool of eight
 * CoroutineWorkers. addRequest stores the caller's callbacks and userData in a RequestInfo, then
 * queues a clone whose callbacks point at this manager and whose userData is that RequestInfo. The
 * manager's handlers restore the caller's values before forwarding each event. preConnect and
 * postConnect keep per-priority active counts, which Update reads to cap connections per priority
 * and in total, and to hold back lower priorities while a higher one runs. Awake creates the
 * queues and workers, so it must run before any addRequest.
 */
using System.Collections.Generic;
using UnityEngine;

public class NetworkProcessManager : SingletonBaseWithGameObject<NetworkProcessManager>
{
	/// <summary>
	/// Cap on active requests across all priorities, and also the number of workers Awake creates.
	/// </summary>
	public const int ACTIVE_CONNECTION_COUNT_MAX = 8;
	/// <summary>
	/// Only the initial capacity of each queue; a List grows past it, so it does not limit how many
	/// requests can wait.
	/// </summary>
	public const int POOLING_REQUEST_COUNT_MAX = 512;

	/// <summary>
	/// One queue per PRIORITY value, indexed by the enum's integer value. Entries wait here until
	/// Update hands them to a worker.
	/// </summary>
	private List<RequestInfo>[] _requestInfoList;
	/// <summary>
	/// Number of requests per priority that have passed preConnect but not yet postConnect; Update
	/// and requestCount read these counts.
	/// </summary>
	private int[] _activeRequestCountList;
	private CoroutineWorker[] _activeConnectList;

	protected NetworkProcessManager() { }

	/// <summary>
	/// Indexed by PRIORITY, so its length and order must match the enum. HIGH allows one
	/// connection, each MIDDLE level allows up to the total cap, and each LOW level allows four.
	/// </summary>
	private static int[] ACTIVE_CONNECTION_COUNT_MAX_BY_PRIORITY =
	{
		1,						//HIGH
		ACTIVE_CONNECTION_COUNT_MAX,	//MIDDLE0
		ACTIVE_CONNECTION_COUNT_MAX,	//MIDDLE1
		ACTIVE_CONNECTION_COUNT_MAX,	//MIDDLE2
		4,						//LOW0
		4,						//LOW1
		4,						//LOW2
	};

	/////////////////////////////////////////////////////////////////////////
	//properties.
	/////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// 現在処理中のリクエスト数を取得する.
	/// </summary>
	public int requestCount
	{
		get
		{
			// Counts only requests already started; isProcessing checks the queued ones
			// separately.
			int count = 0;
			foreach (int c in _activeRequestCountList)
			{
				count += c;
			}
			return count;
		}
	}

	/////////////////////////////////////////////////////////////////////////
	//public functions.
	/////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// コネクションを貼る.
	/// </summary>
	/// <param name="request">リクエストパラメータ.</param>
	/// <param name="preTasks">内部処理用事前タスクリスト.</param>
	/// <param name="postTasks">内部処理用事後タスクリスト.</param>
	/// <param name="process">ネットワーク処理.</param>
	public void addRequest(NetworkRequest request, List<INetworkPreTask> preTasks, List<INetworkPostTask> postTasks, NetworkProcess process)
	{
		// リクエスト
		RequestInfo requestInfo = new RequestInfo();
		requestInfo.request = request;
		requestInfo.preTasks = preTasks;
		requestInfo.postTasks = postTasks;
		requestInfo.process = process;
		requestInfo.preConnect = request.preConnectCallback;
		requestInfo.postConnect = request.postConnectCallback;
		requestInfo.successConnect = request.successConnectCallback;
		requestInfo.failConnect = request.failConnectCallback;
		requestInfo.userData = request.userData;
		// overwriteRequest still reads the original request, so the callbacks copied above are the
		// caller's; from here on the stored request is the clone.
		requestInfo.request = overwriteRequest(request, requestInfo);


		//作ったヤ～ツ
		_requestInfoList[(int)request.priority].Add(requestInfo);
	}

	/// <summary>
	/// HTTP接続を貼る.
	/// </summary>
	/// <param name="request">リクエストパラメータ.</param>
	/// <param name="preTasks">内部処理用事前タスクリスト.</param>
	/// <param name="postTasks">内部処理用事後タスクリスト.</param>
	public void addRequest(NetworkRequest request, List<INetworkPreTask> preTasks, List<INetworkPostTask> postTasks)
	{
		//しょーり
		NetworkProcessHttp process = new NetworkProcessHttp();
		// Every request added without an explicit process is sent over HTTP.
		addRequest(request, preTasks, postTasks, process);
	}

	/// <summary>
	/// HTTP接続を貼る(ヘルパー).
	/// </summary>
	/// <param name="request">リクエストパラメータ.</param>
	public void addRequest(NetworkRequest request)
	{
		//空のタスクリスト
		List<INetworkPreTask> preTasks = new List<INetworkPreTask>();
		List<INetworkPostTask> postTasks = new List<INetworkPostTask>();

		//しょーり
		addRequest(request, preTasks, postTasks);
	}

	/// <summary>
	/// ポーズ.
	/// </summary>
	public void pause()
	{
		// Once the component is disabled, Unity stops calling Update, so queued requests are not
		// started until resume. This method does nothing itself to requests already handed to a
		// worker.
		base.enabled = false;
	}

	/// <summary>
	/// リジューム.
	/// </summary>
	public void resume()
	{
		base.enabled = true;
	}

	/// <summary>
	/// 処理中かどうかを返す.
	/// </summary>
	public bool isProcessing()
	{
		//登録されたリクエストがあるかどうかを返す
		foreach (List<RequestInfo> requestInfoList in _requestInfoList)
		{
			// A queued request counts as processing even before any worker has picked it up.
			if (0 < requestInfoList.Count)
			{
				return true;
			}
		}

		//処理中のリクエストがあるかどうかを返す
		if (0 < this.requestCount)
		{
			return true;
		}

		//ダメだった
		return false;
	}

	/////////////////////////////////////////////////////////////////////////
	//private functions.
	/////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// 起床した時呼ばれる.
	/// </summary>
	private void Awake()
	{
		//優先度ごとのリストの配列
		int priorityCount = EnumExtension.Length<NetworkRequest.PRIORITY>();
		_requestInfoList = new List<RequestInfo>[priorityCount];
		_activeRequestCountList = new int[priorityCount];
		for (int i = 0; i < priorityCount; i++)
		{
			// This reserves capacity only; the queue starts empty.
			_requestInfoList[i] = new List<RequestInfo>(POOLING_REQUEST_COUNT_MAX);
			_activeRequestCountList[i] = 0;
		}

		//処理中コネクションの配列
		_activeConnectList = new CoroutineWorker[ACTIVE_CONNECTION_COUNT_MAX];
		for (int i = 0; i < ACTIVE_CONNECTION_COUNT_MAX; i++)
		{
			CoroutineWorker connection = new CoroutineWorker();
			// Workers are started once with this component and reused; Update treats a worker
			// whose isEmpty is true as free.
			connection.start(this);
			_activeConnectList[i] = connection;
		}
	}

	/// <summary>
	/// 更新.
	/// </summary>
	private void Update()
	{
		// コネクションを貼る
		int priorityCount = EnumExtension.Length<NetworkRequest.PRIORITY>();
		// Snapshot of active requests. It is raised locally for each dispatch this frame, because
		// the per-priority counts rise only when preConnect runs.
		int totalRequestCount = this.requestCount;

		for (int i = 0; i < priorityCount; i++)
		{
			// 最大コネクション数を超えていたら終わる
			if (totalRequestCount >= ACTIVE_CONNECTION_COUNT_MAX)
			{
				break;
			}

			List<RequestInfo> requestInfoList = _requestInfoList[i];

			//優先度ごとの最大コネクション数
			int activeConnectCountMax = ACTIVE_CONNECTION_COUNT_MAX_BY_PRIORITY[i];
			//この優先度のリクエストが処理中かどうか
			bool isActiveRequestExist = (_activeRequestCountList[i] >= 1);

			//HIGHのリクエストは処理中のリクエストが全て終わってから処理する
			if (i == (int)NetworkRequest.PRIORITY.HIGH)
			{
				// A queued HIGH request waits until every active request of any priority has
				// finished, and while it waits nothing else starts. For example, with two MIDDLE0
				// requests active and one HIGH queued, the total is 2, so the loop breaks at i = 0
				// and the MIDDLE0 queue waits too.
				if (0 < requestInfoList.Count && 0 < totalRequestCount)
				{
					break;
				}
			}

			// 優先度ごとの最大コネクション数まで接続する
			while (0 < requestInfoList.Count && _activeRequestCountList[i] < activeConnectCountMax)
			{
				// 使われていないコネクションを探す
				CoroutineWorker connection = null;
				int j;
				// Takes the first free worker in array order.
				for (j = 0; j < _activeConnectList.Length; j++)
				{
					if (_activeConnectList[j].isEmpty)
					{
						connection = _activeConnectList[j];
						break;
					}
				}

				if (connection == null)
				{
					//空きコネクションがなかったら終わる
					break;
				}

				// Requests within one priority are taken first in, first out: the oldest entry is
				// removed and handed to the worker.
				var reqInfo = requestInfoList[0];
				//使われていないコネクションがあったら処理情報の最初のリクエスト情報を入れてあげて
				_requestInfoList[i].RemoveAt(0);
				//接続を依頼
				reqInfo.process.connect(connection, reqInfo.request, reqInfo.preTasks, reqInfo.postTasks);

				//進捗検出用
				isActiveRequestExist = true;

				// リクエストカウントをインクリメントして、最大数を超えてなければ継続を決定
				totalRequestCount++;
				// The total cap is checked after each dispatch, so no more than eight requests are
				// started or active at once from this frame's view.
				if (totalRequestCount >= ACTIVE_CONNECTION_COUNT_MAX)
				{
					break;
				}
			}

			// この優先度のリクエストが処理中なら低い優先度は処理しない
			if (isActiveRequestExist)
			{
				// Any active or just-started request at this priority blocks all lower priorities
				// for this frame. For example, with three MIDDLE1 requests active and LOW0 queued,
				// the flag is true at i = 2, so the scan stops before LOW0 even when workers are
				// free.
				break;
			}
		}
	}

	/// <summary>
	/// 破棄された時の処理.
	/// </summary>
	protected override void OnDestroy()
	{
		// Stops each worker with this component before the base class teardown runs.
		for (int i = 0; i < _activeConnectList.Length; i++)
		{
			if (_activeConnectList[i] != null)
			{
				_activeConnectList[i].stop(this);
			}
		}

		base.OnDestroy();
	}

	/// <summary>
	/// リクエストを独自のイベントハンドラにすげ替える.
	/// </summary>
	/// <param name="request">リクエスト.</param>
	/// <param name="requestInfo">管理用リクエスト情報.</param>
	/// <returns>すげ替えた後のリクエスト.</returns>
	///		各種CallBackをプロセスマネージャーのCallBackにすげかえる。
	///		各種CallBackにAPI呼び出し元から設定されていたCallBackはRequestInfoの中に保存する。
	private NetworkRequest overwriteRequest(NetworkRequest request, RequestInfo requestInfo)
	{
		// The clone is shallow, so the body and the parameter and header dictionaries stay shared
		// with the caller's request; only the callbacks and userData are replaced. userData now
		// carries the RequestInfo so the handlers can find the caller's originals.
		NetworkRequest newRequest = (NetworkRequest)request.Clone();
		newRequest.preConnectCallback = preConnect;
		newRequest.postConnectCallback = postConnect;
		newRequest.successConnectCallback = successConnect;
		newRequest.failConnectCallback = failConnect;
		newRequest.userData = requestInfo;
		return newRequest;
	}

	/// <summary>
	/// 管理情報からリクエストを復元する.
	/// </summary>
	/// <param name="request">リクエスト.</param>
	/// <returns>復元したリクエスト.</returns>
	private NetworkRequest restoreRequest(NetworkRequest request)
	{
		// Requires userData to be the RequestInfo set by overwriteRequest; any other non-null
		// value makes this cast throw InvalidCastException.
		RequestInfo requestInfo = (RequestInfo)request.userData;
		NetworkRequest newRequest = (NetworkRequest)request.Clone();
		newRequest.preConnectCallback = requestInfo.preConnect;
		newRequest.postConnectCallback = requestInfo.postConnect;
		newRequest.successConnectCallback = requestInfo.successConnect;
		newRequest.failConnectCallback = requestInfo.failConnect;
		newRequest.userData = requestInfo.userData;
		return newRequest;
	}

	/// <summary>
	/// 接続前イベントのコールバック.
	/// </summary>
	/// <param name="request">リクエスト.</param>
	private void preConnect(NetworkRequest request)
	{
		request = restoreRequest(request);

		// restoreRequest keeps the priority, so this increment and the decrement in postConnect
		// hit the same slot.
		_activeRequestCountList[(int)request.priority]++;

		if (request.preConnectCallback != null)
		{
			request.preConnectCallback(request);
		}
	}

	/// <summary>
	/// 接続後イベントのコールバック.
	/// </summary>
	/// <param name="request">リクエスト.</param>
	private void postConnect(NetworkRequest request)
	{
		request = restoreRequest(request);

		// Releases this priority's slot, so a later Update can start the next queued request.
		_activeRequestCountList[(int)request.priority]--;

		if (request.postConnectCallback != null)
		{
			request.postConnectCallback(request);
		}
	}

	/// <summary>
	/// 接続成功イベントのコールバック.
	/// </summary>
	/// <param name="request">リクエスト.</param>
	/// <param name="response">レスポンス.</param>
	private void successConnect(NetworkRequest request, NetworkResponse response)
	{
		request = restoreRequest(request);

		// The caller's callbacks are optional; a null one is skipped.
		if (request.successConnectCallback != null)
		{
			request.successConnectCallback(request, response);
		}
	}

	/// <summary>
	/// 接続失敗イベントのコールバック.
	/// </summary>
	/// <param name="request">リクエスト.</param>
	/// <param name="response">レスポンス.</param>
	private void failConnect(NetworkRequest request, NetworkResponse response)
	{
		request = restoreRequest(request);

		if (request.failConnectCallback != null)
		{
			request.failConnectCallback(request, response);
		}
	}

	/////////////////////////////////////////////////////////////////////////
	//subclass.
	/////////////////////////////////////////////////////////////////////////
	private class RequestInfo
	{
		/// <summary>
		/// request holds the clone queued for connection. The callback fields and userData hold the
		/// caller's originals for restoreRequest.
		/// </summary>
		private NetworkRequest _request;
		private List<INetworkPreTask> _preTasks; 
		private List<INetworkPostTask> _postTasks;
		private NetworkProcess _process;
		private NetworkRequest.PreConnectCallback _preConnect;
		private NetworkRequest.PostConnectCallback _postConnect;
		private NetworkRequest.SuccessConnectCallback _successConnect;
		private NetworkRequest.FailConnectCallback _failConnect;
		private object _userData;
			
		public NetworkRequest request
		{
			get{ return _request; }
			set{ _request = value; }
		}
		public List<INetworkPreTask> preTasks
		{
			get{ return _preTasks; }
			set{ _preTasks = value; }
		}

		public List<INetworkPostTask> postTasks
		{
			get{ return _postTasks; }
			set{ _postTasks = value; }
		}
		public NetworkProcess process
		{
			get{ return _process; }
			set{ _process = value; }
		}
		public NetworkRequest.PreConnectCallback preConnect
		{
			get{ return _preConnect; }
			set{ _preConnect = value; }
		}
		public NetworkRequest.PostConnectCallback postConnect
		{
			get{ return _postConnect; }
			set{ _postConnect = value; }
		}
		public NetworkRequest.SuccessConnectCallback successConnect
		{
			get{ return _successConnect; }
			set{ _successConnect = value; }
		}
		public NetworkRequest.FailConnectCallback failConnect
		{
			get{ return _failConnect; }
			set{ _failConnect = value; }
		}
		public object userData
		{
			get{ return _userData; }
			set{ _userData = value; }
		}
	}

}
