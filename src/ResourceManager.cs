/*
 * Keeps a table of reference-counted Resource objects, runs their loads and unloads on a fixed
 * pool of coroutine workers, and parks resources with no references in a pending-delete table
 * until they are freed. Each load builds a path, turns it into a key by replacing slashes with
 * underscores, reuses or creates the Resource for that key and queues a request. The request loads
 * externally when the resource-info table has an entry for the key, and from inside the app
 * otherwise. updateRequest runs right after each enqueue and again every frame, handing queued
 * resources to idle workers. Packs are split into slices that load as separate handles grouped in
 * a MultiHandle, and each asset inside a slice is also registered as its own Resource. The save
 * routines write loaded text assets to ".bin" files, and packs also get a marker file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Ionic.Zlib;

/// <summary>
/// A Unity component. Awake creates the workers, Update keeps handing queued requests to them, and
/// OnDestroy stops them and force-unloads everything still tracked.
/// </summary>
public class ResourceManager : SingletonBaseWithGameObject<ResourceManager>
{
	#region CONST
	/// <summary>
	/// Serves as the managed path of the resource-info table, which loadResInfoRoutine turns into
	/// its key, and as the cache name that isExistsResInfosCache checks.
	/// </summary>
	public const string RES_INFOS_NAME	= "_resInfos";
	/// <summary>
	/// resInfoVer holds this value until loadResInfo succeeds with saveInfo set, and resetResInfo
	/// puts it back.
	/// </summary>
	public const int INVALID_RES_VER	= (-1);
	
	/// <summary>
	/// At most this many resources run a request at the same time. The rest wait in _requests until
	/// a worker is idle.
	/// </summary>
	const int WORKER_COUNT	= 32;	
	#endregion

	#region ENUMs
	/// <summary>
	/// Only REQUIRED is tested anywhere in this class: a REQUIRED load that fails raises
	/// SYS_LOAD_FAILED and its callback is never run. Every alias equal to NEGLECT still gets its
	/// callback after a failure.
	/// </summary>
	public enum IMPORTANCE
	{
		REQUIRED,
		NEGLECT,
		// Other names the callers use: a failed load that must not be skipped (REQUIRED), or one that may be (NEGLECT).
		HIGH = REQUIRED,
		CRITICAL = REQUIRED,
		MIDDLE = NEGLECT,
		NORMAL = NEGLECT,
		DEFAULT = NEGLECT,
		INITIAL = REQUIRED,
		NEED_NOW = REQUIRED,
		MANDATORY = REQUIRED,
		MINIMUM = NEGLECT,
		LOW = NEGLECT,
		SCENE = REQUIRED,
		CARD_ICON_CACHE = NEGLECT,
		IMMEDIATE = REQUIRED,
	}
	#endregion


	#region handles	
	/// <summary>
	/// Stores only the managed path. The key is recomputed from it on every use, so handles made
	/// for the same path resolve to the same Resource.
	/// </summary>
	private class Handle : IHandle
	{
		string _managedPath;
		public string managedPath { get { return _managedPath; } }

		public Handle( string resourceManagedPath )
		{
			_managedPath = resourceManagedPath;
		}
	}
	
	/// <summary>
	/// Holds one Handle per pack slice, in slice order. getKey asserts when given this type, so a
	/// MultiHandle only works with methods that check for it first: unloadPack, getPackResources,
	/// getProgress, isLoaded and isFailed.
	/// </summary>
	private class MultiHandle : IHandle
	{
		IHandle[] _hdls;
		public IHandle[] hdls { get { return _hdls; } }
		
		public MultiHandle( IHandle[] hdls )
		{
			_hdls = hdls;
		}
	}
	#endregion handles

	
	#region members
	/// <summary>
	/// Set together with _resInfoVer, and only when loadResInfo succeeds with saveInfo true.
	/// </summary>
	uint _resInfoCrc		= 0;
	
	/// <summary>
	/// Maps each key to a Resource that is in use. A key is in at most one of _resources and
	/// _delResources at a time, because getOrCreate moves it back and unload moves it out.
	/// </summary>
	Hashtable		_resources		= new Hashtable();
	/// <summary>
	/// Resources whose refCnt fell to zero. They keep their assets until unloadDelResources or
	/// cleanUnusedResources runs, and getOrCreate revives them if they are requested again first.
	/// </summary>
	Hashtable		_delResources	= new Hashtable();
	/// <summary>
	/// Resources that each have a request waiting for a free worker. The same Resource is queued
	/// once per request, so it can appear more than once.
	/// </summary>
	Queue<Resource>	_requests		= new Queue<Resource>();
	
	MasterResourceInfoDriver _resInfoDriver	= new MasterResourceInfoDriver();
	
	int				_resInfoVer		= INVALID_RES_VER;
	/// <summary>
	/// Every slot is filled in Awake. updateRequest and isProcessing use the workers without a null
	/// check, so they rely on Awake having run.
	/// </summary>
	CoroutineWorker[] _worker		= new CoroutineWorker[WORKER_COUNT];
	#endregion members
	
	
	#region accessor
	public int	resInfoVer	{ get { return _resInfoVer; } }
	public uint	resInfoCrc	{ get { return _resInfoCrc; } }
	#endregion

	
	#region system
	void Awake()
	{
		// Each worker is started with this component as its host, so its coroutines belong to this
		// object.
		for( int iWorker=_worker.Length, i=0;i < iWorker;++i )
		{
			CoroutineWorker worker = new CoroutineWorker();
			worker.start(this);

			_worker[i]	= worker;
		}
	}

	void Update()
	{
		// Requests that found no idle worker when they were queued start here on a later frame.
		// pause() disables the component, which stops this pumping until resume().
		updateRequest();
	}
	
	protected override void OnDestroy()
	{
		// Workers are stopped before any asset is force-unloaded, so no running calc routine
		// touches an asset after it has been released.
		for( int iWorker=_worker.Length, i=0;i < iWorker;++i )
		{
			CoroutineWorker worker	= _worker[i];
			if( worker == null ) continue;
			
			worker.stop(this);
		}		

		foreach (Resource res in _resources.Values)
		{ res.forceUnloadAsset(); }

		foreach( Resource res in _delResources.Values )
		{ res.forceUnloadAsset(); }

		base.OnDestroy();
	}
	#endregion system

	
	#region interface
	// リソース情報をロード.
	public void loadResInfo( int version, uint crc, bool saveInfo, Action<bool> onLoaded )
	{ StartCoroutine(loadResInfoRoutine(version, crc, saveInfo, onLoaded)); }


	// pack地図リソースをロード.
	public IHandle loadPackAsync<T>( PathDef.PACK_TYPE type,
									 Action					onLoaded		= null,
									 IMPORTANCE				importance		= IMPORTANCE.NEGLECT,
									 NetworkRequest.PRIORITY priority		= NetworkRequest.PRIORITY.MIDDLE0,
									 bool					ignoreTerminalUnload = false ) where T : UnityEngine.Object
	{ return loadPackAsync<T>(type, null, onLoaded, importance, priority, ignoreTerminalUnload); }

	
	// pack地図リソースをロード.
	public IHandle loadPackAsync<T>( PathDef.PACK_TYPE		type,
									 string					postfix,
									 Action					onLoaded		= null,
									 IMPORTANCE				importance		= IMPORTANCE.NEGLECT,
									 NetworkRequest.PRIORITY priority		= NetworkRequest.PRIORITY.MIDDLE0,
									 bool					ignoreTerminalUnload = false ) where T : UnityEngine.Object
	{
		string path			= PathDef.getPackPath(type, postfix);
		int sliceCount		= PathDef.getPackSliceCount(type);
		return loadPackAsync<T>(path, sliceCount, onLoaded, importance, priority, ignoreTerminalUnload);
	}


	// pack地図リソースをロード.
	public IHandle loadPackAsync<T>( string					path,
									 int					sliceCount,
									 Action					onLoaded		= null,
									 IMPORTANCE				importance		= IMPORTANCE.NEGLECT,
									 NetworkRequest.PRIORITY priority		= NetworkRequest.PRIORITY.MIDDLE0,
									 bool					ignoreTerminalUnload = false ) where T : UnityEngine.Object
	{
		IHandle[] packHdls = new IHandle[sliceCount];
		bool[] isEnd = new bool[sliceCount];
		for( int i=0;i < sliceCount;++i )
		{
			packHdls[i] = null;
			isEnd[i] = false;
		}
				
		for( int i=0;i < sliceCount;++i )
		{
			// The loop variable is shared by every iteration in C#, so each callback captures its
			// own copy. Without the copy every callback would see sliceCount and index past the
			// end of isEnd.
			int idx						= i;
			string slicedPath			= ResourcePack.getSlicedPackPath(path, idx);
			packHdls[idx]				= loadAsync(
												slicedPath,
												(string p)=>new ResourcePack(p),
												(Resource rp)=>
												{
													// Registers every asset in this slice under its own
													// key. The loaded object is set only while that
													// Resource is still in its initial state, and refCnt
													// is raised once per asset so that unloadPack's
													// per-asset unload balances it. The code assumes
													// objs has at least as many entries as mPaths.
													ResourcePack pack	= rp as ResourcePack;
													Sys.assert(pack != null, "load resource is not pack resource. path : "+slicedPath);

													string[] paths		= pack.mPaths;
													if(paths != null)
													{
														UnityEngine.Object[] objs	= pack.objs;
														for( int iAssets=paths.Length,n=0;n < iAssets;++n )
														{
															string assetPath		= paths[n];
															string assetKey			= createResInfoKey(assetPath);
															UnityEngine.Object obj	= objs[n];

															Resource assetRes	= getOrCreate(assetKey, ()=>new Resource(assetPath));
															if(assetRes.isInit)
															{ assetRes.setLoaded(obj); }
															assetRes.refCnt += 1;
														}
													}

													// Slices can finish in any order. onLoaded runs only
													// in the callback that finds every flag set, so it
													// runs once. With sliceCount 0 it never runs, and a
													// failed REQUIRED slice never reaches this line, so
													// in that case it also never runs.
													isEnd[idx]		= true;

													// 全てのロードが終了したら.
													foreach( bool b in isEnd )
													{
														if(!b) return;
													}

													if(onLoaded != null)
													{ onLoaded(); }
												},
												importance,
												priority,
												ignoreTerminalUnload);
		}

		// Callers pass this MultiHandle to getProgress, isLoaded, isFailed, getPackResources and
		// unloadPack.
		return new MultiHandle(packHdls);
	}

	
	// pack地図リソースをアンロード.
	public void unloadPack( IHandle h )
	{
		MultiHandle multiHdl	= h as MultiHandle;
		Sys.assert(multiHdl != null, "hdl is invalid.");

		// Each slice's contained assets are released by key before the slice itself, mirroring the
		// reference counts added by the load callback.
		foreach( IHandle hdl in multiHdl.hdls )
		{
			ResourcePack res	= getResource(hdl) as ResourcePack;
			// A slice that is no longer registered ends the whole method, so any slices after it
			// are left as they are.
			if( res == null ) return;

			string[] paths		= res.mPaths;
			if( paths != null )
			{
				foreach( string path in paths )
				{
					string assetKey		= createResInfoKey(path);
					unload(assetKey);
				}
			}

			unload(hdl);
		}		
	}
	
	
	// pack地図リソースをロードして指定したディレクトリへセーブ.
	public void loadAndSavePack( PathDef.PACK_TYPE				type,
								 string							postfix,
								 string							saveDir,
								 Action<bool>					onLoaded		= null,
								 Action<bool>					onEnd			= null,
								 Action<float>					getLoadProgress	= null,
								 ResourceManager.IMPORTANCE		importance		= ResourceManager.IMPORTANCE.NEGLECT,
								 NetworkRequest.PRIORITY		priority		= NetworkRequest.PRIORITY.MIDDLE0,
								 bool							ignoreTerminalUnload = false )
	{
		string path		= PathDef.getPackPath(type, postfix);
		int sliceCount	= PathDef.getPackSliceCount(type);
			
		loadAndSavePack(path, sliceCount, saveDir, onLoaded, onEnd, getLoadProgress, importance, priority, ignoreTerminalUnload);
	}


	// pack地図リソースをロードして指定したディレクトリへセーブ.
	public void loadAndSavePack( string							packPath,
								 int							sliceCount,
								 string							saveDir,
								 Action<bool>					onLoaded		= null,
								 Action<bool>					onEnd			= null,
								 Action<float>					getLoadProgress	= null,
								 ResourceManager.IMPORTANCE		importance		= ResourceManager.IMPORTANCE.NEGLECT,
								 NetworkRequest.PRIORITY		priority		= NetworkRequest.PRIORITY.MIDDLE0,
								 bool							ignoreTerminalUnload = false )
	{
		// Replaced with a no-op so the routine can report progress without checking for null.
		if( getLoadProgress == null )
		{ getLoadProgress = (float p)=>{}; }

		StartCoroutine( loadAndSavePackRoutine(packPath, sliceCount, saveDir, onLoaded, onEnd, getLoadProgress, importance, priority, ignoreTerminalUnload) );
	}
	
	
	// リソースをロードして指定したディレクトリへセーブ.
	public void loadAndSave( PathDef.TYPE						type,
							 string							fName,
							 string							saveDir,
							 Action<bool>					onLoaded		= null,
							 Action<bool>					onEnd			= null,
							 Action<float>					getLoadProgress	= null,
							 ResourceManager.IMPORTANCE		importance		= ResourceManager.IMPORTANCE.NEGLECT,
							 NetworkRequest.PRIORITY		priority		= NetworkRequest.PRIORITY.MIDDLE0,
							 bool							ignoreTerminalUnload = false )
	{ loadAndSave(PathDef.getPath(type), saveDir, fName, onLoaded, onEnd, getLoadProgress, importance, priority, ignoreTerminalUnload); }


	// リソースをロードして指定したディレクトリへセーブ.
	public void loadAndSave( string							srcDir,
							 string							saveDir,
							 string							fName,
							 Action<bool>					onLoaded		= null,
							 Action<bool>					onEnd			= null,
							 Action<float>					getLoadProgress	= null,
							 ResourceManager.IMPORTANCE		importance		= ResourceManager.IMPORTANCE.NEGLECT,
							 NetworkRequest.PRIORITY		priority		= NetworkRequest.PRIORITY.MIDDLE0,
							 bool							ignoreTerminalUnload = false )
	{
		if( getLoadProgress == null )
		{ getLoadProgress = (float p)=>{}; }
		
		StartCoroutine( loadAndSaveRoutine(srcDir, saveDir, fName, onLoaded, onEnd, getLoadProgress, importance, priority, ignoreTerminalUnload) );
	}
	

	// リソースをロード.
	public IHandle loadAsync<T>( PathDef.PACK_TYPE					type,
								 string							subPath,
								 string							fPath,
								 Action<T>						onLoaded		= null,
								 IMPORTANCE						importance		= IMPORTANCE.NEGLECT,
								 NetworkRequest.PRIORITY		priority		= NetworkRequest.PRIORITY.MIDDLE0,
								 bool							ignoreTerminalUnload = false ) where T : UnityEngine.Object
	{
		// The pack source for type and subPath is joined with fPath by plain concatenation, so any
		// separator must already be part of one of them.
		string path		= PathDef.getPackSrc(type, subPath) + fPath;
		return loadAsync(path, onLoaded, importance, priority, ignoreTerminalUnload);
	}
	

	// リソースをロード.
	public IHandle loadAsync<T>( PathDef.PACK_TYPE					type,
								 string							fPath,
								 Action<T>						onLoaded		= null,
								 IMPORTANCE						importance		= IMPORTANCE.NEGLECT,
								 NetworkRequest.PRIORITY		priority		= NetworkRequest.PRIORITY.MIDDLE0,
								 bool							ignoreTerminalUnload = false ) where T : UnityEngine.Object
	{
		string path		= PathDef.getPackSrc(type, null) + fPath;
		return loadAsync(path, onLoaded, importance, priority, ignoreTerminalUnload);
	}


	// リソースをロード.
	public IHandle loadAsync<T>( PathDef.TYPE						type,
								 string							fPath,
								 Action<T>						onLoaded		= null,
								 IMPORTANCE						importance		= IMPORTANCE.NEGLECT,
								 NetworkRequest.PRIORITY		priority		= NetworkRequest.PRIORITY.MIDDLE0,
								 bool							ignoreTerminalUnload = false ) where T : UnityEngine.Object
	{
		string path		= PathDef.getPath(type) + fPath;
		return loadAsync(path, onLoaded, importance, priority, ignoreTerminalUnload);
	}


	// パスを指定してリソースをロード.
	public IHandle loadAsync<T>( string path,
								 Action<T>						onLoaded		= null,
								 IMPORTANCE						importance		= IMPORTANCE.NEGLECT,
								 NetworkRequest.PRIORITY		priority		= NetworkRequest.PRIORITY.MIDDLE0,
								 bool							ignoreTerminalUnload = false ) where T : UnityEngine.Object
	{
		// Wraps the path in a plain Resource. The object is cast with as, so onLoaded receives
		// null when the load failed or the asset is not a T.
		return loadAsync(
					path,
					(string p)=>new Resource(p),
					(Resource r)=>
					{
						T t = r.obj as T;

						if(onLoaded != null)
						{ onLoaded(t); }
					},
					importance,
					priority,
					ignoreTerminalUnload);
	}

	// リソースをアンロード.
	public void unload( IHandle h )
	{
		// Only a plain Handle works here, because getKey asserts on anything else. Pack handles
		// need unloadPack.
		string key	= getKey(h);
		unload(key);
	}


	// 指定したハンドルのリソースを取得.
	public T getResource<T>( IHandle h ) where T : UnityEngine.Object
	{
		Resource res = getResource(h);
		if( res == null ) return null;
		return res.obj as T;
	}

	// Packリソース内のリソース一覧を取得( key : パス, value : リソース).
	public Hashtable getPackResources( IHandle h )
	{
		// Returns null for anything other than a MultiHandle. Keys in the result are raw managed
		// paths, not keys made by createResInfoKey. A path found in two slices keeps the object
		// from the later slice.
		MultiHandle multiHdl	= h as MultiHandle;
		if( multiHdl == null )
		{ return null; }

		Hashtable ret = new Hashtable();
		IHandle[] hdls = multiHdl.hdls;
		foreach( IHandle hdl in hdls )
		{
			ResourcePack res	= getResource(hdl) as ResourcePack;
			if( res == null || res.mPaths == null )
			{
				continue;
			}

			string[] ps				= res.mPaths;
			UnityEngine.Object[] os	= res.objs;
			for( int i=0;i < ps.Length;++i )
			{
				string p			= ps[i];
				UnityEngine.Object o= os[i];
				ret[p] = o;
			}
		}
		return ret;
	}

	// リソースが取得できるなら取得します.
	public bool tryGetResource<T>( PathDef.PACK_TYPE		type,
								   string					fPath,
								   out T					resource ) where T : UnityEngine.Object
	{
		string path		= PathDef.getPackSrc(type, null) + fPath;
		return tryGetResource<T>(path, out resource);
	}

	// リソースが取得できるなら取得します.
	public bool tryGetResource<T>( PathDef.TYPE				type,
								   string					fPath,
								   out T					resource ) where T : UnityEngine.Object
	{
		string path		= PathDef.getPath(type) + fPath;
		return tryGetResource<T>(path, out resource);
	}
	
	// リソースが取得できるなら取得します.
	public bool tryGetResource<T>( string					path,
								   out T					resource ) where T : UnityEngine.Object
	{
		// Returns false when the key is unknown or the resource has not finished loading. It
		// returns true even if the cast to T gives null.
		resource			= null;
		string key			= createResInfoKey(path);
		if( !_resources.ContainsKey(key) ) return false;

		Resource res		= _resources[key] as Resource;
		if( !res.isLoaded ) return false;

		resource			= res.obj as T;
		return true;
	}
	
	
	// 指定したハンドルのリソースの進捗率を取得.
	// PackResourceの場合、中身のリソースの平均を取得します.
	public float getProgress( IHandle h )
	{
		// For a pack this is the plain average of its slices: two slices at 1.0 and 0.5 give 0.75.
		// With zero slices the float division 0/0 gives NaN.
		MultiHandle multiHdl	= h as MultiHandle;
		if( multiHdl != null )
		{
			float sum				= 0;
			foreach( IHandle hdl in multiHdl.hdls )
			{ sum += getProgress(hdl); }
			
			return sum / multiHdl.hdls.Length;
		}
		else
		{
			Resource res = getResource(h);
			if( res == null ) return 0.0f;
			return res.progress;
		}
	}
	
	// 指定したハンドルのリソースのロードが完了しているかを取得.
	// PackResourceの場合、全てのリソースのロードが完了しているかを取得します.
	public bool isLoaded( IHandle h )
	{
		// Every slice must be loaded, so a pack with no slices counts as loaded.
		MultiHandle multiHdl	= h as MultiHandle;
		if( multiHdl != null )
		{
			foreach( IHandle hdl in multiHdl.hdls )
			{
				if( !isLoaded(hdl) )
				{ return false; }
			}
			
			return true;
		}
		else
		{
			Resource res = getResource(h);
			if( res == null ) return false;
			return res.isLoaded;
		}
	}
	
	// 指定したハンドルのリソースのロードが完了しているかを取得.
	public bool isLoaded( PathDef.PACK_TYPE type )
	{ return isLoaded(type, null); }	
	
	// 指定したハンドルのリソースのロードが完了しているかを取得.
	public bool isLoaded( PathDef.PACK_TYPE type, string postfix )
	{
		// Checks the slices by path instead of through a handle, so it reports true for a pack
		// loaded by any caller.
		string path		= PathDef.getPackPath(type, postfix);
		int sliceCount	= PathDef.getPackSliceCount(type);
		for( int i=0;i < sliceCount;++i )
		{
			string slicedPath		= ResourcePack.getSlicedPackPath(path, i);
			if( !isLoaded(slicedPath) )
			{
				return false;
			}
		}

		return true;
	}
	// 指定したハンドルのリソースのロードが完了しているかを取得.
	public bool isLoaded( PathDef.TYPE type, string fPath )
	{
		string path		= PathDef.getPath(type)+fPath;
		return isLoaded(path);
	}
	// パスを指定して、指定したハンドルのリソースのロードが完了しているかを取得.
	public bool isLoaded( string path )
	{
		string key		= createResInfoKey(path);
		if( !_resources.ContainsKey(key) ) return false;
		Resource res	= _resources[key] as Resource;
		return res.isLoaded;
	}
	
	// 指定したハンドルのリソースのロードが失敗しているかどうかを取得.
	public bool isFailed( IHandle h )
	{
		// A handle whose resource is no longer registered counts as failed, so isFailed turns true
		// once the handle has been unloaded.
		if( h == null ) return false;

		MultiHandle multiHdl	= h as MultiHandle;
		if( multiHdl != null )
		{
			foreach( IHandle hdl in multiHdl.hdls )
			{
				if(isFailed(hdl))
				{ return true; }
			}
			
			return false;
		}
		else
		{
			Resource res = getResource(h);
			if( res == null ) return true;
			return res.isFailed;
		}
	}	
	
	// 指定したバージョンのリソース情報がキャッシュ済みかどうかを判定.
	public bool isExistsResInfosCache( int version )
	{
		// The same version is passed both to build the cache path and as the version Unity's cache
		// compares against.
		string cachePath		= Resource.getCachePath(RES_INFOS_NAME, version);
		return UnityEngine.Caching.IsVersionCached(cachePath, version);
	}
	
	// 指定したファイルがキャッシュ済みかどうかを判定.
	public bool isExistsCache( PathDef.TYPE type, string fPath )
	{
		if( string.IsNullOrEmpty(fPath) ) return false;

		string path		= PathDef.getPath(type) + fPath;
		return isExistsCache(path);
	}
	
	// 指定したファイルがキャッシュ済みかどうかを判定.
	public bool isExistsCache( string path )
	{
		// Paths missing from the resource-info table count as not cached, so resources that load
		// from inside the app are never reported as cached.
		string key						= createResInfoKey(path);
		MasterResourceInfo masterRes	= _resInfoDriver.get(key);
		if( masterRes == null )
		{ return false; }

		string cachePath		= Resource.getCachePath(path, masterRes.ver);
		return UnityEngine.Caching.IsVersionCached(cachePath, masterRes.ver);
	}	
	
	// 指定したバックがキャッシュ済みかどうかを判定.
	public bool isExistsPackCache( PathDef.PACK_TYPE type, string postfix = null )
	{
		string path			= PathDef.getPackPath(type, postfix);
		int sliceCount		= PathDef.getPackSliceCount(type);
	
		return isExistsPackCache(path, sliceCount);
	}
	
	// 指定したバックがキャッシュ済みかどうかを判定.
	public bool isExistsPackCache( string path, int sliceCount )
	{		
		for( int i=0;i < sliceCount;++i )
		{
			string slicedPath	= ResourcePack.getSlicedPackPath(path, i);
			if( !isExistsCache(slicedPath) )
			{ return false; }
		}
		return true;		
	}
	
	// 指定したファイルがセーブ済みかどうかを判定.
	public bool isExistsSave( string saveDir, PathDef.TYPE type, string fPath )
	{
		if( string.IsNullOrEmpty(fPath) ) return false;
		return isExistsSave(saveDir, PathDef.getPath(type)+fPath );
	}	
	// 指定したファイルがセーブ済みかどうかを判定.
	public bool isExistsSave( string saveDir, PathDef.PACK_TYPE type, string postfix = null )
	{
		string path		= PathDef.getPackPath(type, postfix);
		return isExistsSave(saveDir, path);
	}
	
	// 指定したファイルがセーブ済みかどうかを判定.
	public bool isExistsSave( string saveDir, string managedPath )
	{
		if( string.IsNullOrEmpty(managedPath) ) return false;
		
		// For a pack this is the one-byte marker that loadAndSavePackRoutine writes last, not the
		// slice files, so a true result means a whole save finished.
		string savePath	= saveDir + managedPath + ".bin";
		FileManager fileMgr = SingletonBaseWithGameObject<FileManager>.getInstance();
		return fileMgr.isExistsFile(savePath);
	}
	
	// 指定したファイルが使用されたこととして登録する(次回も消えないようにする).
	public void markAsUsed( PathDef.TYPE type, string fPath )
	{
		if( string.IsNullOrEmpty(fPath) ) return;

		string path		= PathDef.getPath(type) + fPath;
		markAsUsed(path);
	}

	// 指定したファイルが使用されたこととして登録する(次回も消えないようにする).
	public void markAsUsed( string path )
	{
		// Keys missing from the resource-info table are ignored. Otherwise the cached file for the
		// listed version is marked as used in Unity's cache.
		string key						= createResInfoKey(path);
		MasterResourceInfo masterRes	= _resInfoDriver.get(key);
		if( masterRes == null )
		{ return; }

		string cachePath		= Resource.getCachePath(path, masterRes.ver);
		UnityEngine.Caching.MarkAsUsed(cachePath, masterRes.ver);
	}
	
	// キャッシュをすべて破棄する.
	public void clearCacheAll()
	{
		UnityEngine.Caching.CleanCache();
	}

	// 破棄待ちのリソースを解放.
	public void unloadDelResources( bool loose = false )
	{
		// Queues an unload request for each pending-delete resource but leaves them in
		// _delResources. With loose true the request type is UNLOAD_ASSETS_LOOSE, otherwise
		// UNLOAD_ASSETS_STRICT.
		if( _delResources.Count <= 0 ) return;
		
		foreach( DictionaryEntry node in _delResources )
		{
			Resource res = node.Value as Resource;
			unloadRequest(res, loose);
		}
	}	
	
	// 未使用リソースを解放.
	public void unloadUnusedResources( Action onEnd = null )
	{ StartCoroutine( cleanUnusedResources(onEnd) ); }
	
	
	// リソース更新を一時停止.
	public void pause()
	{ enabled = false; }

	// リソース更新を再開.
	public void resume()
	{ enabled = true; }
	
	
	// 処理中かどうか.
	public bool isProcessing()
	{
		// Busy while any request waits in the queue or any worker still holds work.
		bool ret			= 0 < _requests.Count;
		if(ret){ return true; }

		foreach( CoroutineWorker worker in _worker )
		{
			if(!worker.isEmpty)
			{ return true; }
		}

		return false;
	}	

	// リソース情報のロード状態をリセットします.
	public void resetResInfo()
	{
		_resInfoVer		= INVALID_RES_VER;
		_resInfoCrc		= 0;
	}
	#endregion interface

	
	#region privates
	// 未登録のリソースは全て破棄しメモリを解放します.
	IEnumerator cleanUnusedResources( Action onEnd )
	{
		// Queues loose unloads, then polls once per frame until no pending-delete resource has a
		// request outstanding. It then keeps only the entries whose isInit is false, and entries
		// back in their initial state leave the table. Unity's UnloadUnusedAssets runs last, so
		// onEnd fires only after it completes.
		unloadDelResources(true);
		bool wait				= true;
		while(wait)
		{
			yield return null;
			wait				= false;
			foreach( DictionaryEntry node in _delResources )
			{
				Resource res	= node.Value as Resource;
				if( res.hasReq )
				{
					wait		= true;
					break;
				}
			}
		}
		
		Hashtable buf			= new Hashtable();
		foreach( DictionaryEntry node in _delResources )
		{
			Resource res	= node.Value as Resource;
			if( !res.isInit )
			{ buf.Add(node.Key, res); }
		}
		_delResources			= buf;
		yield return Resources.UnloadUnusedAssets();

		if( onEnd != null )
		{ onEnd(); }
	}

	// リソース情報をロード.
	IEnumerator loadResInfoRoutine( int version, uint crc, bool saveInfo, Action<bool> onLoaded )
	{
		string key				= createResInfoKey(RES_INFOS_NAME);
		// getOrCreate neither reads nor raises refCnt, so the info table's Resource is reused
		// across calls without counting references.
		Resource r				= getOrCreate(key, ()=>new Resource(RES_INFOS_NAME));
		// The resource-info table is always loaded from external storage at high priority; on
		// failure this routine raises the system error itself.
		r.setLoadInfo( version, crc, NetworkRequest.PRIORITY.HIGH );

		bool loading			= true;
		// NEGLECT makes loadRequest run this callback even after a failure, so the routine can
		// report the failure itself.
		loadRequest(	r,
						Resource.Request.TYPE.LOAD_EXTERNAL,
						()=>{loading = false;},
						IMPORTANCE.NEGLECT);

		while(loading)
		{ yield return null; }

		if(r.isFailed)
		{
			SingletonBase<ErrorManager>.getInstance().error(ErrorManager.ERROR.SYS_LOAD_FAILED);

			if( onLoaded != null )
			{ onLoaded(false); }
			yield break;
		}

		// The version and CRC are stored only after a successful load, and only when the caller
		// asks for it.
		if( saveInfo )
		{
			_resInfoVer		= version;
			_resInfoCrc		= crc;
		}
		
		HeaderCSVObj csv			= r.obj as HeaderCSVObj;
		if( csv != null )
		{
			// The driver's update is stepped by hand and its values are yielded, so filling the
			// table can span several frames.
			IEnumerator itr		= _resInfoDriver.updateFromMaster(new HeaderCSVObj[]{ csv });
			while( itr.MoveNext() )
			{
				yield return itr.Current;
			}
		}

		// Once its rows have been copied into _resInfoDriver, the table's asset is unloaded
		// strictly.
		unloadRequest(r, false);

		if( onLoaded != null )
		{ onLoaded(true); }
	}
	
	// Pack地図リソースをロードして指定したディレクトリへセーブ.
	IEnumerator loadAndSavePackRoutine(
				string							packPath,
				int								sliceCount,
				string							saveDir,
				Action<bool>					onLoaded,
				Action<bool>					onEnd,
				Action<float>					getLoadProgress,
				ResourceManager.IMPORTANCE		importance,
				NetworkRequest.PRIORITY			priority,
				bool							ignoreTerminalUnload )
	{
		// The ".bin" file at the pack path acts as a completion marker. The pack is fetched again
		// if either the slice cache or the marker is missing, and an existing marker is deleted
		// first so an interrupted save leaves none.
		string savePath				= saveDir + packPath + ".bin";
		ResourceManager resMgr		= SingletonBaseWithGameObject<ResourceManager>.getInstance();
		FileManager fileMgr			= SingletonBaseWithGameObject<FileManager>.getInstance();
		bool fileExists				= fileMgr.isExistsFile(savePath);
		bool successed				= true;
		if( !isExistsPackCache(packPath, sliceCount) || !fileExists )
		{
			if(fileExists)
			{ fileMgr.del(savePath); }

			bool loaded				= false;
			IHandle h				= null;
			h						= loadPackAsync<TextAsset>(
										packPath,
										sliceCount,
										()=>
										{
											loaded		= true;
											// The flag becomes false if any slice failed. A failed
											// REQUIRED slice never reaches this callback, so
											// loaded stays false and the loop below keeps waiting.
											successed	= !isFailed(h);
										},
										importance,
										priority,
										ignoreTerminalUnload);

			while(!loaded)
			{
				// Reports the slice average each frame, then a final 1.0 once loading ends.
				getLoadProgress(resMgr.getProgress(h));
				yield return null;
			}

			getLoadProgress(1.0f);

			if(onLoaded != null)
			onLoaded(successed);

			// One frame passes after onLoaded before the slice contents are read.
			yield return null;
						
			Hashtable assets		= getPackResources(h);
			if( assets != null )
			{
				if( successed )
				{
					// Each TextAsset is written to saveDir plus its managed path plus ".bin", and
					// the loop waits for that write's completion callback before starting the
					// next. Entries that are not TextAssets are skipped.
					foreach( DictionaryEntry node in assets )
					{
						TextAsset asset			= node.Value as TextAsset;
						if( asset == null ) continue;

						string mPath			= node.Key as string;

						bool w					= true;
						string path				= saveDir + mPath + ".bin";

						fileMgr.write(
								path,
								(byte[] org)=>asset.bytes,
								()=>{w = false;},
								null,
								null );

						while(w)
						{ yield return null; }
					}

					{
						// The one-byte marker is written only after every asset has been saved.
						// After a failed load, or when getPackResources returns null, no marker is
						// written.
						bool w				= false;
						fileMgr.write(
								savePath, 
								(byte[] org)=>new byte[1], 
								()=>w = true,
								null,
								null );
						while(!w)	yield return null;
					}
				}
			}
			
			// Releases the slice and per-asset references taken by the load, moving them to
			// pending delete.
			unloadPack(h);
		}
		else
		{
			// Cache and saved file both exist. Marking the cache as used helps Unity's cache keep
			// the entry, and successed stays true.
			markAsUsed(packPath);
			getLoadProgress(1.0f);

			if(onLoaded != null)
			onLoaded(successed);
		}
		
		
		if(onEnd != null)
		onEnd(successed);
	}

	// リソースをロードして指定したディレクトリへセーブ.
	IEnumerator loadAndSaveRoutine(
								string							srcDir,
								string							saveDir,
								string							fName,
								Action<bool>					onLoaded,
								Action<bool>					onEnd,
								Action<float>					getLoadProgress,
								ResourceManager.IMPORTANCE		importance,
								NetworkRequest.PRIORITY			priority,
								bool							ignoreTerminalUnload )
	{
		string path						= srcDir + fName;
		string savePath					= saveDir + fName + ".bin";
		FileManager fileMgr				= SingletonBaseWithGameObject<FileManager>.getInstance();
		bool fileExists					= fileMgr.isExistsFile(savePath);
		bool successed					= true;
		// Works like the pack routine for a single file, but the saved file is both the data and
		// the completion check.
		if( !isExistsCache(path) || !fileExists )
		{
			if(fileExists)
			{ fileMgr.del(savePath); }

			TextAsset asset				= null;
			bool loaded					= false;
			IHandle h					= null;
			h							= loadAsync<TextAsset>(
											path,
											(TextAsset a)=>
											{
												asset		= a;
												loaded		= true;
												successed	= !isFailed(h);
											},
											importance,
											priority,
											ignoreTerminalUnload);
			while(!loaded)
			{ yield return null; }
			
			getLoadProgress(1.0f);
			if(onLoaded != null)
			onLoaded(successed);

			// No file is written when the load failed or the asset is not a TextAsset, but the
			// handle is still unloaded below.
			if( asset != null )
			{
				if(successed)
				{
					bool w				= false;
					fileMgr.write(
							savePath, 
							(byte[] org)=>asset.bytes, 
							()=>w = true,
							null,
							null );
					while(!w)	yield return null;
				}
			}
			
			unload(h);
		}
		else
		{
			markAsUsed(path);
			getLoadProgress(1.0f);

			if(onLoaded != null)
			onLoaded(successed);
		}
		
		if(onEnd != null)
		onEnd(successed);
	}
	#endregion privates
	

	#region creator
	void loadRequest( Resource resource, Resource.Request.TYPE req, Action onLoaded, IMPORTANCE importance )
	{
		Resource.Request request	= new Resource.Request(){
										type = req,
										onEnd = ()=>
										{
											// A failed REQUIRED load raises the system error and
											// skips onLoaded entirely, so callers waiting on that
											// callback are never released.
											if( resource.isFailed && importance == IMPORTANCE.REQUIRED )
											{
												SingletonBase<ErrorManager>.getInstance().error(ErrorManager.ERROR.SYS_LOAD_FAILED);
												return;
											}

											if( onLoaded != null )
											{ onLoaded(); }
										}};
		resource.request(request);
		
		// updateRequest runs at once, so an idle worker starts this request in the same frame
		// instead of waiting for Update.
		_requests.Enqueue(resource);
		updateRequest();
	}
	
	void unloadRequest( Resource resource, bool loose )
	{
		Resource.Request req	= new Resource.Request(){
									type = loose?
											Resource.Request.TYPE.UNLOAD_ASSETS_LOOSE:
											Resource.Request.TYPE.UNLOAD_ASSETS_STRICT};
		// An unload goes through the same queue as loads, so it runs only after the requests
		// queued before it have been handed to workers.
		resource.request(req);
		
		_requests.Enqueue(resource);
		updateRequest();
	}	

	// リソースを読み込んで、指定したハンドルにセットします.
	IHandle loadAsync( string path,
					   Func<string, Resource> onCreate,
					   Action<Resource> onLoaded,
					   IMPORTANCE importance,
					   NetworkRequest.PRIORITY	priority,
					   bool ignoreTerminalUnload	)
	{		
		// Each call raises refCnt by one, so each call needs its own unload. A second call for the
		// same path shares the Resource but runs setLoadInfo again, overwriting the version, CRC
		// and priority.
		Handle hdl				= new Handle(path);
		
		string key				= getKey(hdl);
		Resource resource		= getOrCreate(key, ()=>onCreate(path));
		MasterResourceInfo info	= _resInfoDriver.get(key);
		Resource.Request.TYPE type;
		// With an entry in the resource-info table the resource loads externally with that entry's
		// version and CRC. Otherwise it loads from inside the app with IN_APP_VER and CRC 0.
		if( info != null )
		{
			type				= Resource.Request.TYPE.LOAD_EXTERNAL;
			resource.setLoadInfo( info.ver, info.crc, priority );
		}
		else
		{
			type				= Resource.Request.TYPE.LOAD_IN_APP;
			resource.setLoadInfo( ApplicationConfig.IN_APP_VER, 0, priority );
		}
		
		resource.refCnt			+= 1;
		loadRequest(resource, type, 
					()=>
					{
						if( onLoaded != null )
						{ onLoaded(resource); }

						if(info != null)
						{
							// Entries marked terminal have their asset loosely unloaded right
							// after onLoaded returns, unless ignoreTerminalUnload is set, so
							// callers must use the object inside the callback.
							if( info.isTerminal && !ignoreTerminalUnload )
							{ resource.looseUnloadAsset(); }
						}
					},
					importance);		
		
		return hdl;
	}
	#endregion
	

	#region helpers
	// 指定したキーのリソースをアンロードします.
	void unload( string key )
	{
		// Unknown keys are ignored, so a second unload after removal does nothing.
		if( !_resources.ContainsKey(key) ){ return; }

		Resource res		= _resources[key] as Resource;
		res.refCnt			-= 1;
		
		// 参照が無くなったら削除待ちリストへ追加. アンロードはPool側の都合上削除待ち状態に移行してから行う.
		if(0 < res.refCnt){ return; }

		// The Resource keeps its assets here until unloadDelResources or cleanUnusedResources
		// runs.
		_delResources.Add(key, res);
		_resources.Remove(key);
	}
	
	// 指定したキーのリソースを取得し、無ければ追加する.
	Resource getOrCreate( string key, Func<Resource> onCreate )
	{
		Resource resource		= null;
		// A pending-delete resource is moved back with its current refCnt and load state, and the
		// caller raises the count afterward. onCreate runs only for a key in neither table.
		if( _delResources.ContainsKey(key) )
		{
			resource			= _delResources[key] as Resource;
			Sys.assert(resource != null, "del registered resource is null. key : "+key);
			_resources.Add(key, resource);
			_delResources.Remove(key);
		}
		else
		if( _resources.ContainsKey(key) )
		{
			resource			= _resources[key] as Resource;
			Sys.assert(resource != null, "registered resource is null. key : "+key);
		}
		else
		{
			resource			= onCreate();
			Sys.assert(resource != null, "onCreate return null. key : "+key);

			_resources.Add(key, resource);
		}
		
		return resource;
	}

	// リクエストを更新.
	void updateRequest()
	{
		// The front request goes to each idle worker in turn until the queue empties. With three
		// queued and only two workers idle, two start now and the third waits for a later call.
		// calc() is called only once a worker is free.
		int iRes				= _requests.Count;
		if(iRes <= 0) return;

		for( int iWorker=_worker.Length, i=0;i < iWorker;++i )
		{
			CoroutineWorker worker	= _worker[i];
			
			if( !worker.isEmpty )
			continue;
			
			Resource res		= _requests.Peek();
			worker.setWork( res.calc() );

			_requests.Dequeue();

			if( _requests.Count <= 0 )
			break;
		}
	}

	// ハンドルからキーを取得.
	string getKey( IHandle h )
	{
		Sys.assert(h != null, "handle is null.");
		Handle hdl			= h as Handle;
		// Only the private Handle type carries a path, so handles of any other kind, including
		// MultiHandle, fail this assertion.
		Sys.assert(hdl != null, "handle not implement GameResourceManager.Handle.");
		
		return createResInfoKey(hdl.managedPath);
	}
	
	// ハンドルからリソースを取得.
	Resource getResource( IHandle h )
	{
		string key = getKey(h);
		if( !_resources.ContainsKey(key) ) return null;
		return _resources[key] as Resource;
	}
	

	public static string createResInfoKey( string managedPath )
	{
		// Null and empty paths both give the empty string. Otherwise each slash becomes an
		// underscore, so "a/b/c" gives "a_b_c", and "a/b" and "a_b" share one key.
		if(string.IsNullOrEmpty(managedPath))
			return string.Empty;
		
		return managedPath.Replace("/", "_");
	}
	#endregion
}
