/*
 * Shows an extra ranker as a clickable unit at a place point, without the player-unit base class.
 * The constructor chains asynchronous steps: it loads the model, then the animator controller,
 * then builds the model under the parent, adds a collider, calls createIcon and queues a fade-in.
 * Finally it loads the shadow and sets the loaded flag. update runs the fade tasks and keeps the
 * shadow under the Hips bone, and unload releases both the model and the controller handle.
 */
using UnityEngine;
using System;

public class RankersUnionBaseExRankerUnit : IRankersUnionBasePlayerUnit
{
	public enum TYPE
	{
		TIPS,
		TUTORIAL,
		STORY,
	}

	private const string ANIM_FILE_POST_FIX = "_anim_base";
	private const string ANIM_PREFIX = "Act_";

	public const float COLLIDER_RADIUS = 30.0f;
	public const float COLLIDER_HEIGHT = 160.0f;
	/// <summary>
	/// 80 is half of the 160 height, so the capsule's bottom rests on the model root.
	/// </summary>
	public static readonly Vector3 COLLIDER_OFFSET = new Vector3( 0.0f, 80.0f, 0.0f );

/** fields */
	// 本体
	private MasterExRanker _exRanker;
	private ExRankerModel _model;
	// クリック時アクション
	private Action<RankersUnionBaseExRankerUnit> _onClick;
	private CapsuleCollider _collider;
	private IHandle _hdl;

	// 配置先情報
	private RankersUnionBaseCharacterPlacePoint _point;
	// ロード済みフラグ
	private bool _isLoaded;
	// タグ
	private TYPE _type;
	// 吹き出しメッセージ
	private uint _messageId;

	// モデルに付随する影オブジェクト
	private GameObject _shadowGo;

	// 影のアタッチ先
	private Transform _shadowAttachGo;

	// タスクキュー
	private TaskQueue _taskQ = new TaskQueue();

	protected readonly object _lock = new object();


/** 初期化 */
	public RankersUnionBaseExRankerUnit( MasterExRanker exRanker, Transform parent, RankersUnionBaseCharacterPlacePoint point, Action<RankersUnionBaseExRankerUnit> createIcon, Action<RankersUnionBaseExRankerUnit> onClick, TYPE type = TYPE.TIPS, uint messageId = 0 )
	{
		_exRanker = exRanker;
		_point = point;
		_onClick = onClick;
		_type = type;
		setMessageId( messageId );

		var resMgr = SingletonBaseWithGameObject<ResourceManager>.getInstance();
		string name = _exRanker.modelDataName;
		ExRankerModelUtils.loadModel( _exRanker, ( ExRankerModel model ) =>
		{
			_model = model;
			// The handle is kept so that unload can release the controller.
			_hdl = resMgr.loadAsync< RuntimeAnimatorController >( PathDef.TYPE.CHARACTER_EXRANKER_ANIM, name + ANIM_FILE_POST_FIX, ( RuntimeAnimatorController ctrl ) =>
			{
				// 呼び出し元で一切生成準備されていなかったらロードしたモデルを破棄して終わり
				if( parent == null )
				{
					// With no parent the model is only unloaded; _isLoaded is never set on this
					// path.
					_model.unload();
					return;
				}
				// 生成
				_model.createModel( parent, ctrl );
				_model.root.transform.localPosition = point.transform.localPosition;
				_model.root.transform.localRotation = point.transform.localRotation;
				// 各種情報のたたき込み
				_collider = _model.root.AddComponent< CapsuleCollider >();
				_collider.center = COLLIDER_OFFSET;
				_collider.radius = COLLIDER_RADIUS;
				_collider.height = COLLIDER_HEIGHT;
				// ロードした情報で吹き出しやラベルを作る
				createIcon( this );
				// 徐々に見えるようにするタスクも追加しておく
				addAlphaFadeTasks();

				// ローディング用に影も読み込んでおく
				_model.loadShadow( () => {
					// If createShadow returns null, no anchor is looked up and updateShadow stays
					// idle.
					_shadowGo = _model.createShadow( );
					if( _shadowGo != null ){
						_shadowAttachGo = _model.obj.transform.FindRecursively( "Hips" );
					}

					lock( _lock )
					{
						// isLoaded turns true only after the shadow has loaded, later than the
						// collider and the icon.
						_isLoaded = true;
					}
				} );
			} );
		} );
	}

/** プロパティ */
	// マスターデータ
	public MasterExRanker exRanker{
		get{
			return _exRanker;
		}
	}

	// モデル
	public GameObject obj{
		get{
			// This is valid only after the model callback has stored _model.
			return _model.root;
		}
	}

	// コライダ
	public Collider col{
		get{
			return _collider;
		}
	}
	
	// 配置先
	public RankersUnionBaseCharacterPlacePoint point{
		get{
			return _point;
		}
	}
	
	// ロード待ちか
	public bool isWaitLoading{
		get{
			// This always returns true, whereas the player units return false.
			return true;
		}
	}

	// ロード済みか
	public bool isLoaded
	{
		get{
			return _isLoaded;
		}
	}	
/** ランカーアニメ再生 */
	public void playAnim( string key  ){

		if( _model == null )
		{
			return;
		}

		if( string.IsNullOrEmpty( key ) )
		{
			return;
		}

		// A key "Wave" becomes the trigger "Act_Wave"; null or empty keys, or a call before the
		// model exists, are ignored.
		key = ANIM_PREFIX + key;

		_model.anim.SetTrigger( key );
	}



/** 更新 */
	public void update(){

		// タスク更新
		_taskQ.execute();

		updateShadow();
	}



/** 削除 */
	public void destroy(){

		if( _model != null ){
			_model.destroy();
		}
	}



/** アンロード */
	public void unload(){

		if( _model != null ){
			_model.unload();
		}
		if( _hdl != null ){
			SingletonBaseWithGameObject<ResourceManager>.getInstance().unload( _hdl );
			// The handle is cleared so that a second unload does not release it again.
			_hdl = null;
		}	
	
	}



/** クリック時 */
	public void onClick(){

		if( _onClick == null ){
			return;
		}
		_onClick( this );
	}



/** 不使用化時のタスク生成 */
	public void addUndispTasks( TaskSystem.Tasks tasks, float time = 0.5f ){

		// The unit fades from 1 to 0 over the given time; this only adds the task to the caller's
		// list.
		tasks.Add( new GameMainFadeAlphaTask( _model, 1, 0, time ) );
	}

	public TYPE getType()
	{
		return _type;
	}

	public uint getMessageId()
	{
		return _messageId;
	}

	public void setMessageId( uint messageId )
	{
		_messageId = messageId;
	}

	private void updateShadow()
	{
		if( _shadowGo == null )
		{
			return;
		}
		if( _shadowAttachGo == null )
		{
			return;
		}
		var playerPos = _shadowGo.transform.localPosition;
		// The shadow keeps its own y and copies the anchor's local x and z; Hips at (12, 95, -4)
		// with shadow y 0 gives (12, 0, -4).
		var attachObjPos = _shadowAttachGo.transform.localPosition;
		// 影の高さはそのままに、XZ位置をアタッチ先に追従させる
		_shadowGo.transform.localPosition = new Vector3( attachObjPos.x, playerPos.y, attachObjPos.z );
	}
	/** はじめに出てくるタスクのうちのアルファフェード処理 */
	private void addAlphaFadeTasks(){

		var tasks = new TaskSystem();

		// The zero scale hides the model until the fade ends, when the queued task restores it.
		obj.transform.localScale = Vector3.zero;

		tasks.add( new GameMainFadeAlphaTask( _model, 0, 1, 0.5f ) );
		tasks.add( new Task( () => {

			obj.transform.localScale = Vector3.one;

		} ) );

		_taskQ.add( tasks );
	}
}
