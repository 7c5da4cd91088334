using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Fills a master driver from its tables: each path the driver names is loaded as a resource under
/// PathDef.TYPE.MASTER_DATA (a bundle whose main asset is a HeaderCSVObj), and the loaded tables go
/// to the driver's updateFromMaster in the order of its paths.
/// </summary>
public class MasterDataManager : SingletonBaseWithGameObject<MasterDataManager>
{
	/// <summary>
	/// onFinished runs once the driver has taken the tables (with onlyCache, once the tables are in
	/// the download cache: they are loaded and released without going to the driver); onFailed when
	/// a table cannot be loaded.
	/// </summary>
	public void pull(IMasterDriver driver, Action onFinished, Action onFailed, string[] keys, bool onlyCache)
	{
		StartCoroutine(pullRoutine(driver, onFinished, onFailed, keys, onlyCache));
	}

	IEnumerator pullRoutine(IMasterDriver driver, Action onFinished, Action onFailed, string[] keys, bool onlyCache)
	{
		ResourceManager resMgr	= SingletonBaseWithGameObject<ResourceManager>.getInstance();
		string[] paths			= driver.getResPaths(keys);

		HeaderCSVObj[] csvs		= new HeaderCSVObj[paths.Length];
		IHandle[] hdls			= new IHandle[paths.Length];
		int loading				= paths.Length;
		for( int i=0;i < paths.Length;++i )
		{
			int idx			= i;
			hdls[idx]		= resMgr.loadAsync<HeaderCSVObj>(
								PathDef.TYPE.MASTER_DATA,
								paths[idx],
								(HeaderCSVObj csv)=>
								{
									csvs[idx]	= csv;
									--loading;
								});
		}

		while( 0 < loading )
		{ yield return null; }

		bool failed				= false;
		for( int i=0;i < paths.Length;++i )
		{
			if( csvs[i] == null || resMgr.isFailed(hdls[i]) )
			{ failed = true; }
		}

		if( !failed && !onlyCache )
		{
			IEnumerator itr		= driver.updateFromMaster(csvs);
			while( itr.MoveNext() )
			{ yield return itr.Current; }
		}

		foreach( IHandle hdl in hdls )
		{ resMgr.unload(hdl); }

		if( failed )
		{
			if( onFailed != null ) onFailed();
			yield break;
		}

		if( onFinished != null ) onFinished();
	}
}
