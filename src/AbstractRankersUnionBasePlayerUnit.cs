/*
 * Wraps one player's character as a clickable 3D unit standing at a place point. The constructor
 * stores the click callback, and init(parent, point, cb) records the point and starts asynchronous
 * model creation. When the model arrives, the load callback parents it, attaches the shadow and a
 * capsule collider, calls the loaded callback, then sets the loaded flag and queues a fade-in.
 * update must run every frame to drive that task queue, eye blinking and the shadow. The
 * animator's setNextMotion event makes the unit pick a random next motion, and destroy and unload
 * do nothing until a model has been received.
 */
using UnityEngine;
using System;

/** プレイヤーインスタンス 抽象クラス */
public abstract class AbstractRankersUnionBasePlayerUnit<T> : AbstractPlayerController where T : class, IRankersUnionBasePlayerUnit {

/** delegates, enums, constants */
	public delegate void Callback( T unit );

	private const string ANIM_NAME = "p_anim_base";

	private const string SET_NEXT_ANIM_EVENT		= "setNextMotion";

	public const  float  COLLIDER_RADIUS	= 30.0f;
	public const  float  COLLIDER_HEIGHT	= 160.0f;
	/// <summary>
	/// The center sits at half the height (160 * 0.5 = 80), so the capsule's bottom rests on the
	/// avatar's origin.
	/// </summary>
	public static readonly Vector3 COLLIDER_OFFSET = new Vector3( 0.0f, COLLIDER_HEIGHT * 0.5f, 0.0f );



/** fields */
	private static readonly CharacterModel.RESOURCE[] RESOURCES = {

		CharacterModel.RESOURCE.AVATAR,
		CharacterModel.RESOURCE.ANIM,
		CharacterModel.RESOURCE.SHADOW
	};

	private CapsuleCollider _collider;

	// クリック時のコールバック
	private Callback  _onClick;
	/// <summary>
	/// Read from the animator's "motion_count" parameter after loading; it is the exclusive upper
	/// bound for random motion picks.
	/// </summary>
	private int _animCount;
	private RankersUnionBaseCharacterPlacePoint _point;

	// タスクキュー
	private TaskQueue _taskQ = new TaskQueue();



/** accessor */
	// ロード待ち状態か
	public abstract bool isWaitLoading{
		get;
	}

	// コライダ
	public Collider col{
		get{
			return _collider;
		}
	}

	// プレイヤー情報
	public AbstractPlayer player{
		get{
			return data;
		}
	}

	// キャラ情報
	public AbstractCharacter character{
		get{
			return unit as AbstractCharacter;
		}
	}

	// 配置先
	public RankersUnionBaseCharacterPlacePoint point{
		get{
			return _point;
		}
	}

	// ロード状態
	public bool isLoaded{
		get{
			return _isLoaded;
		}
	}

	// 追加リソース情報
	protected override CharacterModel.AdditionalResourceInfo addResInfo{
		get{
			return new CharacterModel.AdditionalResourceInfo( ANIM_NAME, "w_gun_01", "p_circle_shadow" );
		}
	}

	// アバター情報
	protected virtual AbstractCharacter.Avatar avatarInfo{
		get{
			return character.avatar;
		}
	}



/** 初期化 */
	public AbstractRankersUnionBasePlayerUnit( AbstractPlayer player, AbstractCharacter chara, Callback onClick ) : base( player, chara ){

		init();

		_onClick = onClick;
	}



/** 親子付けされた状態で初期化する */
	public void init( Transform parent, RankersUnionBaseCharacterPlacePoint point, Callback onLoadedCB ){

		_point = point;
		// Loading is asynchronous, so the unit has no model, collider or shadow when this returns.
		load( parent, point, onLoadedCB );
	}



/** 更新 */
	public override void update(){

		// タスク更新
		_taskQ.execute();

		model.updateEyeBlink();
		updateShadow();
	}



/** 削除 */
	public override void destroy(){

		if( _model == null ){
			return;
		}
		_model.destroy( RESOURCES );
	}



/** アンロード */
	public void unload(){

		if( _model == null ){
			return;
		}
		_model.unload( RESOURCES );
	}



/** 初期化タスク生成 */
	public bool addResetRotateTasks( TaskSystem.Tasks tasks ){

		// The look-at target is one unit ahead along the place point's forward, so the unit turns
		// back to the direction the point faces.
		return addLookAtTasks( tasks, obj.transform.position + _point.transform.forward );
	}



/** クリック時 */
	public void onClick(){

		// The callback runs only when one was given; "this as T" is null if the concrete class is
		// not T.
		UIInteractionUtils.clickIconButtonProc( () => _onClick != null, () => _onClick( this as T ) );
	}



/** 不使用化時のタスク生成 */
	public void addUndispTasks( TaskSystem.Tasks tasks, float time = 0.5f ){

		tasks.Add( new GameMainFadeAlphaTask( _model, 1, 0, time ) );
	}



/** ロード */
	private void load( Transform parent, RankersUnionBaseCharacterPlacePoint point, Callback onLoadedCB ){

		CharacterModelUtils.createCharacterModel(
			character.name, avatarInfo,
			RESOURCES,
			( model ) => {
				// A null model leaves _isLoaded false, and onLoadedCB is never called.
				if( model == null ){
					return;
				}

				_model = model;
				_model.setAlphaModeResource( RESOURCES );

				// If no parent was supplied, the model just received is destroyed and unloaded,
				// and loading never completes.
				if( parent == null ){
					destroy();
					unload();
					return;
				}

				var shadow = _model.getInstance( CharacterModel.RESOURCE.SHADOW ) as GameObject;

				// キャラ設定
				obj.transform.parent			= parent;
				// The point's local pose is applied under the new parent.
				obj.transform.localPosition		= point.transform.localPosition;
				obj.transform.localRotation		= point.transform.localRotation;

				// 影
				shadow.transform.parent = _model.avatar.transform;
				shadow.transform.localPosition = Vector3.zero;
				shadow.transform.localEulerAngles = SHADOW_ROT_OFFSET;
				_shadow = shadow;
				// The Hips bone is found by a recursive search and becomes the shadow's anchor.
				_shadowAttachObj = obj.transform.FindRecursively( "Hips" );

				Sys.assert( _shadowAttachObj != null, "shadowAttachObj is null." );


				// コライダ追加
				_collider = _model.avatar.AddComponent<CapsuleCollider>();
				_collider.center = COLLIDER_OFFSET;
				_collider.radius = COLLIDER_RADIUS;
				_collider.height = COLLIDER_HEIGHT;

				// The callback runs before _isLoaded is set, so isLoaded still reads false inside
				// it.
				onLoadedCB( this as T );


				_isLoaded = true;
				onLoaded();
			},
			addResInfo
		);
	}



/** ロード完了時 */
	protected void onLoaded(){

		_animCount = model.anim.GetInteger( "motion_count" );

		// アニメーション位置ランダム
		model.animReceiver.addCB( SET_NEXT_ANIM_EVENT, setNextMotion );
		addAlphaFadeTasks();
	}



/** 次の入射を乱数で決定 */
	private void setNextMotion( object obj ){

		// The int Random.Range excludes its upper bound; with _animCount 3 it yields 0, 1 or 2,
		// and with 0 it returns 0.
		model.anim.SetInteger( "next_motion", UnityEngine.Random.Range( 0, _animCount ) );
	}



/** はじめに出てくるタスクのうちのアルファフェード処理 */
	protected void addAlphaFadeTasks(){

		var tasks = new TaskSystem();

		// The zero scale hides the unit until the fade task finishes, when the follow-up task
		// restores the scale to one; update runs both through _taskQ.
		obj.transform.localScale = Vector3.zero;

		tasks.add( new GameMainFadeAlphaTask( model, 0, 1, 0.5f ) );
		tasks.add( new Task( () => {

			obj.transform.localScale = Vector3.one;

		} ) );

		_taskQ.add( tasks );
	}
}
