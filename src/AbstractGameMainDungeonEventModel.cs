/*
 * Shows a dungeon event point as an instantiated prefab that can be swapped for a second, disabled
 * prefab. load starts two async loads whose callbacks each set their own flag, and only the one
 * finishing second sets _isLoaded and calls onLoaded, so the callback fires once in either order.
 * onCreate instantiates the enable prefab under parent, onDisable swaps in the disable prefab
 * through Model.changeObj, and onDelete destroys the model and unloads both handles; a cleared
 * handle makes later create or disable calls return early.
 */
using System;
using UnityEngine;

public abstract class AbstractGameMainDungeonEventModel : AbstractGameMainDungeonEvent
{
	/// <summary>
	/// Keeps the parent object passed to onCreate as root and the instantiated prefab as obj; the
	/// Animator is looked up on obj once, in the constructor.
	/// </summary>
	public class Model
	{
		private GameObject _root;
		private GameObject _obj;
		private Animator _anim;

		public Model ( GameObject root, GameObject obj )
		{
			_root = root;
			_obj = obj;
			Animator anim = obj.GetComponent< Animator >();
			_anim = anim;
		}

		public GameObject root { get { return _root; } }
		public GameObject obj { get { return _obj; } }

		public void changeObj ( GameObject prefab )
		{
			// Destroys the current instance, then parents the new one under the same root keeping
			// its local transform (worldPositionStays false) and sets layer 13, as onCreate does.
			GameObject.Destroy( _obj );
			_obj = null;
			GameObject goc = GameObject.Instantiate( prefab ) as GameObject;
			Sys.assert( goc != null, "Object.Instantiate failed." );
			
			goc.transform.SetParent( _root.transform, false );
			goc.SetLayerRecursively( 13 );
			
			_obj = goc;
		}

		public void playAnim ( string animName )
		{
			// A model without an Animator ignores animation requests here and in setAnimTrigger.
			if ( _anim == null ) {
				return;
			}

			_anim.Play( animName );
		}

		public void setAnimTrigger ( string triggerName ) {
			if ( _anim == null ) {
				return;
			}

			_anim.SetTrigger( triggerName );
		}
	}

	// Model
	protected Model _model;

	// ModelHandle
	protected IHandle _modelHdl;
	protected IHandle _disableModelHdl;

	// 各ModelのLoad状態
	protected bool _isModelLoaded;
	protected bool _isDisableModelLoaded;

	// ルートとなるModelのパス
	protected abstract string enableModelPath { get; }
	protected abstract string disableModelPath { get; }

	public AbstractGameMainDungeonEventModel ( AbstractDungeonEvent eveData )
				: base( eveData )
	{
	}

	protected Model model { get { return _model; } }

	public bool isLoaded { get { return _isLoaded; } }		// 継承クラスで定義されているのはアクセス出来ないため

	// ----------------------------------------------------
	// Event

	public override void load( Action onLoaded = null )
	{
		ResourceManager resMgr = SingletonBaseWithGameObject< ResourceManager >.getInstance();

		_modelHdl = resMgr.loadAsync< GameObject >( PathDef.TYPE.EVENT_POINT, enableModelPath, 
			( GameObject go ) =>
		{
			_isModelLoaded = true;
			if ( _isDisableModelLoaded ) {
				_isLoaded = true;
				if ( onLoaded != null ) {
					onLoaded();
				}
			}
		}, importance : ResourceManager.IMPORTANCE.CRITICAL );

		_disableModelHdl = resMgr.loadAsync< GameObject >( PathDef.TYPE.EVENT_POINT, disableModelPath, 
			( GameObject go ) =>
		{
			_isDisableModelLoaded = true;
			if ( _isModelLoaded ) {
				_isLoaded = true;
				if ( onLoaded != null ) {
					onLoaded();
				}
			}
		}, importance: ResourceManager.IMPORTANCE.CRITICAL );

	}

	protected override void onCreate ( DungeonPoint point, bool playStartAnim, Transform parent )
	{
		if ( string.IsNullOrEmpty( enableModelPath ) ) {
			// Modelを使わないパターンもある
			return;
		}

		if ( _modelHdl == null ) {
			// 戦闘へ行ったりEVENT_DATA_CHANGEDを受けたりするとハンドルが解放されるが
			// その後にコールバックが来る場合がある
			return;
		}

		ResourceManager resMgr = SingletonBaseWithGameObject< ResourceManager >.getInstance();
		// A null prefab behind a live handle is reported as NOT_LOAD_RESOURCE instead of being
		// skipped quietly.
		GameObject prefab = resMgr.getResource< GameObject >( _modelHdl );
		if ( prefab == null ) {
			SingletonBase< ErrorManager >.getInstance().error( ErrorManager.ERROR.NOT_LOAD_RESOURCE, null );
			return;
		}

		GameObject go = GameObject.Instantiate( prefab ) as GameObject;
		Sys.assert( go != null, "Object.Instantiate failed." );

		go.transform.SetParent( parent, false );

		go.SetLayerRecursively( 13 );

		// root is the parent's own GameObject, so onDelete destroying root also destroys parent
		// and everything under it.
		_model = new Model( parent.gameObject, go );
	}

	protected override void onDelete ( bool playEndAnim, Transform parent )
	{
		if ( _model != null ) {
			GameObject.Destroy( _model.root );
			_model = null;
		}

		ResourceManager resMgr = SingletonBaseWithGameObject< ResourceManager >.getInstance();
		// Both handles are unloaded here; the fields are cleared afterward.
		if ( resMgr != null ) {		// リザルト表示時は null になる
			if ( _modelHdl != null ) {
				resMgr.unload( _modelHdl );
				_modelHdl = null;
			}

			if ( _disableModelHdl != null ) {
				resMgr.unload( _disableModelHdl );
				_disableModelHdl = null;
			}
		}
	}

	protected override void onExecute ( Transform parent )
	{
	}

	protected override void onDisable ( Transform parent )
	{
		if ( _model == null || string.IsNullOrEmpty( disableModelPath ) ) {
			// Modelを使わないパターンもある
			return;
		}

		if ( _disableModelHdl == null ) {
			// 戦闘へ行ったりEVENT_DATA_CHANGEDを受けたりするとハンドルが解放されるが
			// その後にコールバックが来る場合がある
			return;
		}

		ResourceManager resMgr = SingletonBaseWithGameObject< ResourceManager >.getInstance();
		GameObject prefab = resMgr.getResource< GameObject >( _disableModelHdl );
		if ( prefab == null ) {
			// ここに来るということはdisableModelPathがnullかLoadに失敗した
			// どちらにしてもModelを交換しない
			return;
		}

		_model.changeObj( prefab );
	}

	protected override void onSetDisp ( bool disp )
	{
		if ( _model == null ) {
			return;
		}

		// Only the instance is toggled, not root, so parent itself stays active.
		_model.obj.SetActive( disp );
	}


}
