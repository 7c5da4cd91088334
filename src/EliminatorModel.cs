/*
 * Builds an enemy model under a new root object, switches its materials to event shaders for alpha
 * mode, and destroys what it built. createModel must run first, because it sets _root, which
 * target, obj and startAlphaMode read. It also sets _obj and _objAnim, which destroy uses.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EliminatorModel : AbstractAlphaModel
{
	/// <summary>
	/// Maps a material's shader name to the resource path of the shader that replaces it in alpha
	/// mode; shaders not listed are kept.
	/// </summary>
	private static readonly Hashtable ALPHA_MODE_SHADERS = new Hashtable()
	{
		{ "OMEGA/UnlitVertexColor", "Shaders/OMEGA/UnlitTransparentVertexColorEvent" },
		{ "OMEGA/UnlitTransparentVertexColorChara4", "Shaders/OMEGA/UnlitTransparentVertexColorEvent" },
		{ "OMEGA/UnlitTransparentVertexColorChara5", "Shaders/OMEGA/UnlitTransparentVertexColorEvent" },
		{ "OMEGA/UnlitTransparentVertexColorChara6", "Shaders/OMEGA/UnlitTransparentVertexColorEvent" },
	};

	GameObject _obj;
	Animator   _objAnim;
	
	protected override Transform target{ get{ return root.transform; } }

	//------------------------------------------------------------.
	public Animator anim { get{ return _objAnim; } }
	public GameObject obj { get{ return _root; } }

	//------------------------------------------------------------.
	public void createModel( uint appearId , EliminatorDungeonDatas data
					, Transform parent , Vector3 pos , Vector3 rot )
	{
		_root = new GameObject("Eliminator_"+appearId+"_Root");
		_root.transform.parent = parent;
		_root.SetLayerRecursively( GameDefine.LAYER_INGAME_FIELD );
		_root.transform.localPosition    = pos;
		// Scaling sits on the root, so the model child keeps a scale of one, and its posOffset is
		// scaled along with it.
		_root.transform.localScale       = Vector3.one * data.modelScale;
		_root.transform.localEulerAngles = rot;
		
		// The spawn position given here is overwritten once the model is reparented below.
		GameObject obj = MonoBehaviour.Instantiate( data.model , pos , Quaternion.identity ) as GameObject;
		
		obj.transform.parent = _root.transform;
		obj.SetLayerRecursively( GameDefine.LAYER_INGAME_FIELD );
		obj.transform.localPosition    = data.posOffset;
		obj.transform.localScale       = Vector3.one;
		obj.transform.localEulerAngles = Vector3.zero;
		
		obj.AddComponent<AnimEventReceiver>();
		
		Animator animator = obj.GetComponent<Animator>();
		animator.runtimeAnimatorController = data.controller;
		// AlwaysAnimate keeps the animator updating while the model is off screen.
		animator.cullingMode               = AnimatorCullingMode.AlwaysAnimate;
		
		_obj     = obj;
		_objAnim = animator;
	}
	
	//------------------------------------------------------------.
	public override void destroy()
	{
		GameObject.Destroy( _root );
		GameObject.Destroy( _obj );
		GameObject.Destroy( _objAnim );
	}

	//------------------------------------------------------------.
	public override void startAlphaMode()
	{
		if( _aModeCaches != null ) endAlphaMode();

		List<AlphaModeCache> aModeCaches = new List<AlphaModeCache>();
		foreach( Renderer r in obj.GetComponentsInChildren<Renderer>() )
		{
			Material[] origMaterials = r.materials;
			// The renderer's original materials are cached with it before any copy replaces them.
			aModeCaches.Add( new AlphaModeCache( r , origMaterials ) );

			Material[] mtrls = new Material[ origMaterials.Length ];

			for( int i =0; i < origMaterials.Length; ++i )
			{
				Material origMaterial = origMaterials[i];
				// Each material is copied, so the shader swap leaves the source material
				// unchanged.
				Material mtrl = new Material( origMaterial );

				string matName = mtrl.shader.name;
				if( ALPHA_MODE_SHADERS.ContainsKey( matName ) )
				{
					Shader shader = null;
					// The replacement shader is looked up in the battle resource pack by its
					// mapped path.
					SingletonBaseWithGameObject<ResourceManager>.getInstance().tryGetResource<Shader>( PathDef.PACK_TYPE._BATTLE , (string)ALPHA_MODE_SHADERS[ matName ] , out shader );
					mtrl.shader = shader;
				}

				mtrls[ i ] = mtrl;
			}

			r.materials = mtrls;
		}
		_aModeCaches = aModeCaches.ToArray();
	}
}
