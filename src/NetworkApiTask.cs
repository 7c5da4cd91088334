/*
 * Issues one network API request and waits for its post-connect callback, running any given tasks
 * meanwhile. The API comes from a factory at init; the constructors that take an instance wrap it
 * in one. init swaps in its own post-connect callback, remembering the one already set, then adds
 * the request. onPostConnect sets the end flag under the lock, forwards to the remembered callback
 * and restores it on the API. update succeeds once the queued tasks have drained and the flag is
 * set.
 */
using System;
using UnityEngine;

public class NetworkApiTask : ITask {
	//--------------------------------------------------------------
	private Func<AbstractNetworkApi> _createApi = null;
	
	private AbstractNetworkApi _api = null;
	// Apiに設定されているコールバックを保持しておく変数.
	private NetworkRequest.PostConnectCallback _postConnectCallback = null;

	//--------------------------------------------------------------
	/**
	 * コンストラクタ.
	 * @param api 実行するAPI.
	 */
	public NetworkApiTask(AbstractNetworkApi api,TaskSystem.Tasks tasks)
	{
		// _taskQ is declared at the end of the class, but field initializers run before any
		// constructor body, so it already exists here.
		_createApi = () => { return api; };
		// A null task list just leaves the queue empty.
		if( tasks == null ) return;
		tasks.ForEach( (task) => _taskQ.add( task ) );
	}

	/**
	 * コンストラクタ.
	 * @param api 実行するAPI.
	 */
	public NetworkApiTask(AbstractNetworkApi api, params ITask[] tasks)
	{
		_createApi = () => { return api; };
		foreach( ITask task in tasks ) {
			_taskQ.add( task );
		}
	}

	/**
	 * コンストラクタ.
	 * @param createApi APIを生成して返すメソッド.
	 */
	public NetworkApiTask(Func<AbstractNetworkApi> createApi,TaskSystem.Tasks tasks)
	{
		_createApi = createApi;
		if( tasks == null ) return;
		tasks.ForEach( (task) => _taskQ.add(task) );
	}

	/**
	 * コンストラクタ.
	 * @param createApi APIを生成して返すメソッド.
	 */
	public NetworkApiTask(Func<AbstractNetworkApi> createApi, params ITask[] tasks)
	{
		_createApi = createApi;
		foreach( ITask task in tasks ) {
			_taskQ.add( task );
		}
	}

	//--------------------------------------------------------------
	public void init()
	{
		_api = _createApi();
		if( _api == null ) {
			// A factory returning null ends the task without issuing a request.
			_isEnd = true;
			return;
		}

		// 設定済みのコールバックを取得.
		_postConnectCallback = _api.postConnectCallback;
		// コールバック設定.
		_api.postConnectCallback = onPostConnect;
		// リクエスト発行.
		_api.addRequest();
	}

	public TaskSystem.RESULT update()
	{
		_taskQ.execute();
		if( !_taskQ.isEmpty ) {
			return TaskSystem.RESULT.RUNNING;
		}

		// _isEnd is read under the same lock onPostConnect writes it under.
		lock (_lock) {
			if( _isEnd ) {
				return TaskSystem.RESULT.SUCCESS;
			}
		}

		return TaskSystem.RESULT.RUNNING;
	}

	public void end()
	{
	}

	//--------------------------------------------------------------
	private void onPostConnect(NetworkRequest request)
	{
		lock ( _lock ) {
			_isEnd = true;
		}

		// 設定されていたコールバックがあれば処理.
		if( _postConnectCallback != null ) {
			_postConnectCallback( request );
		}
		// コールバック再設定.
		_api.postConnectCallback = _postConnectCallback;
	}

	//--------------------------------------------------------------
	private TaskQueue _taskQ = new TaskQueue();
	private bool _isEnd = false;
	private readonly System.Object _lock = new System.Object();
}
