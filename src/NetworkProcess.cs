/*
 * Base class for one network exchange with retries. connect stores the worker, request and task
 * lists, runs the request's pre-connect callback and the pre-tasks, and then calls startConnect.
 * startConnect checks connectivity and gives the coroutine from connectInternal to the
 * CoroutineWorker. successConnect and failConnect end an attempt: failConnect starts again until
 * retryCountMax is passed, and both endings run the post-tasks and then the result callbacks and
 * the post-connect callback. Subclasses supply connectInternal and progress.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 通信処理の基底クラス.
/// 通信ライブラリを入れ替える場合はこのクラスを継承すること.
/// </summary>
public abstract class NetworkProcess {
    protected CoroutineWorker _worker;
    protected NetworkRequest _request;
    protected List<INetworkPreTask> _preTasks;
    protected List<INetworkPostTask> _postTasks;
    protected int _retryCount;
    protected bool _forceConnect;

    public NetworkRequest request { get { return _request; } }

    public List<INetworkPreTask>  preTasks  { get { return _preTasks; } }

    public List<INetworkPostTask> postTasks { get { return _postTasks; } }

    public bool forceConnect { get { return _forceConnect; } set { _forceConnect = value; } }

    /// <summary>
    /// 通信処理を行います.
    /// </summary>
    /// <param name="worker">Worker.</param>
    /// <param name="request">Request.</param>
    /// <param name="preTasks">Pre tasks.</param>
    /// <param name="postTasks">Post tasks.</param>
    public void connect( CoroutineWorker worker, NetworkRequest request,
                             List<INetworkPreTask> preTasks, List<INetworkPostTask> postTasks ) {
        Sys.assert( null != worker, "CoroutineWorker is null." );
        // A null request returns without any callback.
        if( request == null ) return;
        setup( worker, request, preTasks, postTasks );
        preConnect();
        startConnect();
    }

    protected void setup( CoroutineWorker worker, NetworkRequest request,
                              List<INetworkPreTask> preTasks, List<INetworkPostTask> postTasks ) {
        // body is filled from requestParams before the pre-tasks run, so those tasks see it.
        request.body  = request.requestParams;
        _worker       = worker;
        _request      = request;
        _preTasks      = preTasks;
        _postTasks     = postTasks;
        // The retry count starts again at zero on every connect.
        _retryCount   = 0;
    }

	protected virtual void preConnect() {
		if( _request.preConnectCallback != null ) _request.preConnectCallback( _request );
		// Tasks run in list order and get the request by ref, so a task may replace _request
		// itself.
		callPreProcess( this.preTasks, ref _request );
	}

    protected void startConnect() {
        // forceConnect skips the connectivity check.
        if( !NetworkUtils.isConnected() && !_forceConnect ) {
            NetworkResponse res = new NetworkResponse();
            res.errorMessage = "Connection is not found.";
            // An offline check counts as a failed attempt and goes through the retry logic.
            failConnect( res );
            return;
        }
        var itr = connectInternal();
        _worker.setWork( itr );
    }

	protected abstract System.Collections.IEnumerator connectInternal();

    protected virtual void successConnect( NetworkResponse response ) {
        callPostProcess( this.postTasks, ref response );
        // A post-task that sets errorMessage turns a success into a failure callback.
        if( string.IsNullOrEmpty( response.errorMessage ) ) {
            if( _request.successConnectCallback != null ) _request.successConnectCallback( _request, response );
        } else {
            if( _request.failConnectCallback != null ) _request.failConnectCallback( _request, response );
        }
        // The post-connect callback runs on both outcomes.
        if( _request.postConnectCallback != null ) _request.postConnectCallback( _request );
    }

    protected virtual void failConnect( NetworkResponse response ) {
        // Example with retryCountMax 2 and no connection: failures raise the count to 1 and 2 and
        // retry each time, and the third failure (count 3) runs the post-tasks and callbacks, so
        // there are three attempts.
        if( (++_retryCount) <= _request.retryCountMax ) {
            startConnect();
            return;
        }
        callPostProcess( this.postTasks, ref response );
        if( _request.failConnectCallback    != null ) _request.failConnectCallback( _request, response );
        if( _request.postConnectCallback != null ) _request.postConnectCallback( _request );
    }

    private void callPreProcess( List<INetworkPreTask> preTasks, ref NetworkRequest request ) {
        foreach( var item in preTasks ) item.preProcess( ref request );
    }

    private void callPostProcess( List<INetworkPostTask> postTasks, ref NetworkResponse response ) {
        foreach( var item in postTasks ) item.postProcess( ref response );
    }

    public abstract float progress { get; }

}
