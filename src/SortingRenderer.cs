/*
 * Re-sorts the draw order of the mesh renderers under a named object, and can put it back.
 * optimize finds the object and drops renderers that have no material or sit below an ancestor
 * named in the kick list. It groups the rest by material name and shader render queue, saves each
 * shader queue by material name, and gives the materials rising render queues in queue order.
 * release writes the saved queues back to the materials, and Dispose calls release.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SortingRenderer : IDisposable
{
	//------------------------------------------------------------.
	// typedef
	//------------------------------------------------------------.
	public class Data
	{
		/// <summary>
		/// Used both to find the root with GameObject.Find and, as text, to stop the ancestor walk
		/// in optimize.
		/// </summary>
		public string               _rootPath;
		/// <summary>
		/// Object names whose renderers below them are left out.
		/// </summary>
		public List<string>         _strKickRoot;

		public Data( string rootPath , List<string> strKickRoot )
		{
			_rootPath = rootPath;
			_strKickRoot = strKickRoot;
		}
	}
	private delegate bool comparKick( Renderer v );
	
	//------------------------------------------------------------.
	// メンバ変数
	//------------------------------------------------------------.
	Hashtable _orgRenderQueue = new Hashtable();
	Material [] _materials = null;

	//------------------------------------------------------------.
	// 外部公開関数
	//------------------------------------------------------------.

	//------------------------------------------------------------.
	public SortingRenderer()
	{}

	//------------------------------------------------------------.
	public bool optimize( Data d )
	{
		//パスからオブジェクトを検索
		GameObject obj = GameObject.Find( d._rootPath );
		if( obj == null )			return false;

		//レンダラーを取得
		Renderer[] renderer = obj.GetComponentsInChildren<MeshRenderer>(true);
		// Returns false if the root has no mesh renderers, inactive children included.
		if( renderer == null || renderer.Length == 0 )	return false;

		//MeshRendererのマテリアルが存在かのチェック
		kickNotTaget( ref renderer , (Renderer v) => 
		{
			return v.sharedMaterial != null;
		});
		
		//キックするタグの名前チェック
		if( d._strKickRoot != null )
		{
			kickNotTaget( ref renderer , (Renderer v) => 
			{
				bool result = true;
				// Walks up from the renderer; an ancestor whose name occurs in the root path ends
				// the walk, so only objects below the root are checked against the kick list.
				for( Transform t = v.transform;  t != null ; t = t.parent.transform )
				{
					//探し対象までのパスにキック対象のオブジェクトがいないか
					if( d._rootPath.Contains( t.name ) )	break;
					if( d._strKickRoot.Contains( t.name ) )
					{
						result = false;
						break;
					}
				}
				return result;
			});
		}
		
		_orgRenderQueue.Clear();
		Hashtable materialNameToRenderers = new Hashtable();

		//レンダーキュー取得と、マテリアルごとにレンダラーを分類する.
		SortedDictionary<int, Dictionary<string, Material>> sortedMaterials = new SortedDictionary<int, Dictionary<string, Material>>();
		foreach( Renderer r in renderer )
		{
			if( r == null )	continue;
			string materialName = r.sharedMaterial.name;
			Material mtrl = r.sharedMaterial;
			if(mtrl.shader == null){
				continue;
			}
			
			int shaderQueue = mtrl.shader.renderQueue;

			// Materials are keyed by name, so materials sharing a name share one saved queue and
			// one renderer list, and only the last one seen stays in its queue's group.
			_orgRenderQueue[materialName] = shaderQueue;

			Dictionary<string, Material> sortDic = null;
			if( sortedMaterials.ContainsKey( shaderQueue ) )
				sortDic =sortedMaterials[shaderQueue];
			else
			{
				sortDic = new Dictionary<string, Material>();
				sortedMaterials[shaderQueue] = sortDic;
			}
			sortDic[materialName] = mtrl;

			List<Renderer> renderers = null;
			if (materialNameToRenderers.ContainsKey(materialName))
				renderers = materialNameToRenderers[materialName] as List<Renderer>;
			else
			{
				renderers = new List<Renderer>();
				materialNameToRenderers[materialName] = renderers;
			}
			renderers.Add(r);
		}
		
		// False when no renderer with a shader remained; no material queue has been changed at
		// this point.
		if( sortedMaterials.Count <= 0 )	return false;

		List<Material> accessMtrl = new List<Material>();

		// SortedDictionary yields groups in ascending shader queue, so materials are listed from
		// the lowest queue to the highest.
		foreach( Dictionary<string , Material> sortDic in sortedMaterials.Values )
		{
			foreach( Material mtrl in sortDic.Values )
			{
				accessMtrl.Add( mtrl );
			}
		}
		_materials = accessMtrl.ToArray();
		
		int maxQueue = 0;
        foreach (var materialName in _materials)
        {
            // Each material gets one more than the larger of its shader queue and the previous
            // value, minus 25. Example: shader queues 2000, 2000 and 3000 give 2001, 2002 and
            // 3001, stored as 1976, 1977 and 2976.
            maxQueue = Math.Max(materialName.shader.renderQueue, maxQueue) + 1;
			materialName.renderQueue = maxQueue - 25;

			List<Renderer> renderers = materialNameToRenderers[materialName.name] as List<Renderer>;
			renderers.ForEach((Renderer r) =>
			{
				r.castShadows = false;
				r.receiveShadows = false;
				r.useLightProbes = false;
				r.gameObject.SetActive(false);	// 再度設定をリロードするためにActiveでRefresh.
				r.gameObject.SetActive(true);
			});
        }
		
		return true;
	}

	//------------------------------------------------------------.
	public void release()
	{
		if( _materials == null || _materials.Length == 0 ) return ;
		
		int i =0;
		foreach( Material m in _materials )
		{
			if( m == null ) continue;
			if( i >= _orgRenderQueue.Count ) break;
			
			// Restores the shader queue saved under the material's name in optimize.
			m.renderQueue = (int)_orgRenderQueue[m.name];
		}
		
		_materials = null;
		_orgRenderQueue.Clear();
	}

	//------------------------------------------------------------.
	// 内部使用関数
	//------------------------------------------------------------.
	public void Dispose()
	{
		release();
		_orgRenderQueue = null;
		GC.SuppressFinalize(this);
	}

	//------------------------------------------------------------.
	private void kickNotTaget( ref Renderer [] renderer , comparKick c )
	{
		// Nulls out, in place, every entry for which c returns false, clearing each run of such
		// entries with one Array.Clear. Nulls count toward the index but don't end a run. Example:
		// ok, fail, fail, ok, fail clears indices 1 to 2 when the second ok is met, and index 4
		// after the loop.
		bool startFlag	= false;
		int  arrayNum	= 0;
		int  startIndex	= 0;
		int  endIndex	= 0;
		foreach( Renderer v in renderer )
		{
			if( v == null ) { ++arrayNum;	continue; }
			
			if( !c(v) )
			{
				//開始位置を確保してここまで処理終了
				if( startFlag == false )
				{
					startFlag		= true;
					startIndex = endIndex = arrayNum;
				}
				else
				{
					endIndex = arrayNum;
				}
				
			}
			//条件にあっているのにまだ退避したデータが存在する場合
			else if( startFlag == true )
			{
				startFlag		= false;
				Array.Clear( renderer , startIndex , (endIndex + 1) - startIndex  );
			}
			++arrayNum;
		}
		if( startFlag == true )
		{
			// A run still open when the loop ends is cleared through the last index.
			Array.Clear( renderer , startIndex , arrayNum - startIndex  );
		}
	}
}
