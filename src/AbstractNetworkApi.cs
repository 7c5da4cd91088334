/*
 * Lets an API call be set up by overriding a few factory methods and then queued with one call.
 * The four callbacks set on the object are copied into a fresh NetworkRequest when addRequest
 * runs. addRequest then builds the pre-task and post-task lists and a NetworkProcess, and hands
 * all four to the NetworkProcessManager singleton. A subclass overrides createRequest,
 * createPreTasks, createPostTasks or createProcess to change what is sent or how.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class AbstractNetworkApi {
    private NetworkRequest.PreConnectCallback    _preConnectCallback = null;
    private NetworkRequest.SuccessConnectCallback _successConnectCallback = null;
    private NetworkRequest.FailConnectCallback    _failConnectCallback = null;
	private NetworkRequest.PostConnectCallback _postConnectCallback = null;

    public NetworkRequest.PreConnectCallback preConnectCallback { 
		get { return _preConnectCallback; } 
		set { _preConnectCallback = value; } 
	}
	public NetworkRequest.PostConnectCallback postConnectCallback { 
		get { return _postConnectCallback; } 
		set { _postConnectCallback = value; } 
	}
    public NetworkRequest.SuccessConnectCallback successConnectCallback { 
		get { return _successConnectCallback; } 
		set { _successConnectCallback = value; } 
	}
    public NetworkRequest.FailConnectCallback failConnectCallback { 
		get { return _failConnectCallback; } 
		set { _failConnectCallback = value; } 
	}


    /// <summary>
    /// The callbacks are read once, here, through createRequest; setting a callback property later
    /// does not change a request that was already added.
    /// </summary>
    public void addRequest() {
        NetworkRequest request = createRequest();
        List<INetworkPreTask> preTasks;
        List<INetworkPostTask> postTasks;
        NetworkProcess process;

        preTasks = createPreTasks();
        postTasks = createPostTasks();
        process = createProcess();
        SingletonBaseWithGameObject<NetworkProcessManager>.getInstance().addRequest( request, preTasks, postTasks, process );
    }

    /// <summary>
    /// The base version copies only the four callbacks; an override can call it and then fill in
    /// request data.
    /// </summary>
    protected virtual NetworkRequest createRequest() {
        NetworkRequest request = new NetworkRequest();
        request.preConnectCallback    = _preConnectCallback;
        request.postConnectCallback = _postConnectCallback;
        request.successConnectCallback = _successConnectCallback;
        request.failConnectCallback    = _failConnectCallback;
        return request;
    }

    /// <summary>
    /// Each call returns a new empty list, so by default no pre-task runs and requests share no
    /// list.
    /// </summary>
    protected virtual List<INetworkPreTask> createPreTasks() {
        List<INetworkPreTask> tasks = new List<INetworkPreTask>();
        return tasks;
    }

    protected virtual List<INetworkPostTask> createPostTasks() {
        List<INetworkPostTask> tasks = new List<INetworkPostTask>();
        return tasks;
    }

    /// <summary>
    /// The default transport is NetworkProcessHttp; override this to use another NetworkProcess
    /// subclass.
    /// </summary>
    protected virtual NetworkProcess createProcess() {
        NetworkProcess proc = new NetworkProcessHttp();
        return proc;
    }
}
