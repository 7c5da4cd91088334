/*
 * Shows floating UI over another real player's character in a dungeon: a name tag with a class
 * emblem, one request icon, one reply icon, and a separately spawned reply-lock effect. init wires
 * end-tween callbacks that deactivate each tween player when its end animation finishes, so hiding
 * always means "play the end animation, then deactivate". Request and reply data arrive through
 * setRequestInfo and setReplyInfo, and boolean flags make repeated show and hide calls return
 * early unless forced. Update polls the reply's selection state every frame to create or end the
 * lock effect. While the icon is clickable, clicks open an info dialog that lists both infos.
 */
using UnityEngine;
using System.Collections;
using System;

public class CockpitIconRealPlayer : AbstractCockpitIcon
{
	//=========================================================================
	// 定数
	//=========================================================================
	private const int DEPTH_RANGE = 3;

	public enum ICON_INFO_TYPE
	{
		NONE = 0,

		REPLY,
		ENEMY_REQUEST,
		MAP_REQUEST,
		DEBUFF_REQUEST,
	};

	/// <summary>
	/// Maps a request category to its icon type. RequestInfo unboxes the looked-up value, so every
	/// category a request can have must be listed here.
	/// </summary>
	private static readonly Hashtable REQUEST_ICONS = new Hashtable() {
		{DungeonPlay.REQUEST_TYPE.ENEMY, ICON_INFO_TYPE.ENEMY_REQUEST},
		{DungeonPlay.REQUEST_TYPE.MAP, ICON_INFO_TYPE.MAP_REQUEST},
		{DungeonPlay.REQUEST_TYPE.DEBUFF, ICON_INFO_TYPE.DEBUFF_REQUEST},
	};

	//=========================================================================
	// Sprite&Text
	//=========================================================================
	[SerializeField]
	private UILabel _nameLabel;

	//=========================================================================
	// Tweener
	//=========================================================================
	[SerializeField]
	private TweenersPlayer _replyLockMtp = null;
	[SerializeField]
	private TweenersPlayer _nameMtp = null;
	[SerializeField]
	private UIWidget[] _widgets;

	[SerializeField]
	private TweenersPlayer _iconRequestTp = null;
	[SerializeField]
	private TweenersPlayer _iconReplyTp = null;

	[SerializeField]
	private CockpitIconRequestCell _iconEnemy = null;
	[SerializeField]
	private CockpitIconRequestCell _iconMap = null;
	[SerializeField]
	private CockpitIconRequestCell _iconBad = null;

	[SerializeField]
	private CharacterIconClassEmblem _emblem = null;

	/// <summary>
	/// These flags record whether the request and reply icons are currently shown, so unforced disp
	/// and undisp calls can return early.
	/// </summary>
	bool _dispRequestIconFlg;
	bool _dispReplyIconFlg;
	CockpitIconReplyLock _replyLockIcon;
	/// <summary>
	/// True while an asynchronous creation of the lock icon is still pending.
	/// </summary>
	bool _replyLockIconRequesting;
	RealPlayerCharacter _chara;
	CharacterDungeonFloor _floor;
	/// <summary>
	/// Starts at zero, so the first setRankersNo call shifts depths by the full rank number.
	/// </summary>
	uint _rankersNo;
	RequestInfo _requestInfo;
	ReplyInfo _replyInfo;
	/// <summary>
	/// Stays false until setButtonEnable(true); dispIconInfoDialog does nothing while it is false.
	/// </summary>
	bool _clickable;

	/*=========================================================================*/
	// VIRTUAL関数
	//=========================================================================
	protected override int cameraDistanceMax { get { return 12500; } }	//ほぼ無限大

	/*=========================================================================*/
	// プロパティ
	//=========================================================================
	public Vector3 replyIconPos {
		get {
			// Moves the reply icon's position into the control object's space by scaling it with
			// that object's x scale and adding its offset.
			Vector3 localPos = _iconReplyTp.transform.localPosition * ctrlObj.transform.localScale.x + ctrlObj.transform.localPosition;
			Camera camera = SingletonBaseWithGameObject< CameraManager >.getInstance().getCamera( CameraManager.LAYER.FAR_3D );
			float distance = Vector3.Distance( followObj.position + offset, camera.transform.position );
			// Turns that UI position into screen pixels measured from the screen centre: x is
			// divided by screenRatio and y is rescaled from activeHeight to the real screen
			// height. The followed point's distance from the camera is used as depth, so the world
			// point lies at the character's depth.
			Vector3 screenPos = new Vector3( Screen.width * 0.5f + localPos.x / screenRatio, Screen.height * 0.5f + localPos.y * Screen.height / activeHeight, distance );
			return camera.ScreenToWorldPoint( screenPos );
		}
	}
	
	/*=========================================================================*/
	// 初期化
	//=========================================================================
	public void init( GameObject followObj, RealPlayerCharacter chara, GameMainScene scene )
	{
		// The base init runs first, and the player assertion right after it checks state provided
		// by the base class.
		init( scene, followObj );

		Sys.assert( player != null, "player is null." );
		_chara = chara;

		//Nullチェック
		Sys.assert( _nameMtp != null, "Name mtp is null." );
		Sys.assert( _nameLabel != null, "Name label is null." );

		Sys.assert( _iconReplyTp != null, "Reply icon mtp is null." );
		Sys.assert( _iconRequestTp != null, "Request icon mtp is null." );
		Sys.assert( _replyLockMtp != null, "Reply lock mtp is null." );

		Sys.assert( _emblem != null, "emblem is null." );

		//イベント登録
		_nameMtp.onEndTweenerFinished.Add( new EventDelegate(() => {
			_nameMtp.gameObject.SetActive( false );
		}));
		_iconReplyTp.onEndTweenerFinished.Add( new EventDelegate(() => {
			_iconReplyTp.gameObject.SetActive( false );
		}));
		_iconRequestTp.onEndTweenerFinished.Add( new EventDelegate(() => {
			_iconRequestTp.gameObject.SetActive( false );
		}));
		_replyLockMtp.onEndTweenerFinished.Add( new EventDelegate(() => {
			_replyLockMtp.gameObject.SetActive( false );
		}));

		//非アクティブ化
		_nameMtp.gameObject.SetActive( false );
		_iconReplyTp.gameObject.SetActive( false );
		_iconRequestTp.gameObject.SetActive( false );
		_replyLockMtp.gameObject.SetActive( false );

		//何もしないコールバック
		System.Action dummyCallback = () => {};
		//リクエストアイコンの初期化
		_iconEnemy.init( dummyCallback );
		_iconMap.init( dummyCallback );
		_iconBad.init( dummyCallback );

		//PlayerCharacterの取得
		DataManager dm = SingletonBase< DataManager >.getInstance();
		_floor = dm.player.getMine().getCurrentPlayerCharacter().getPlayingDungeonFloor();
		Sys.assert( _floor != null, "_floor is null." );

		//Nameタグなどの構成
		initPlayer();
		//返信アイコンの構成
		updateReply();
	}

	/*=========================================================================*/
	// Dispメソッド
	//=========================================================================
	/// <summary>
	/// リクエストアイコンと返信アイコンを表示します
	/// </summary>
	public void dispInfoIcon( bool force = false )
	{
		dispRequestIcon( force );
		dispReplyIcon( force );
	}

	/// <summary>
	/// リクエストアイコンと返信アイコンを非表示にします
	/// </summary>
	public void undispInfoIcon( bool force = false )
	{
		undispRequestIcon( force );
		undispReplyIcon( force );
	}

	public override void disp()
	{
		base.disp();
		// Passing force makes the icons replay their start animation even when the flags already
		// say shown; each icon is still skipped if its info is null.
		dispInfoIcon( true );
		dispName();
	}

	public override void undisp()
	{
		base.undisp();
		undispInfoIcon( true );
		undispName();
	}

	public void setRankersNo( uint rankersNo )
	{
		// Unsigned subtraction wraps and the cast restores the sign. Going from 1 to 3 gives diff
		// 2 and lowers each depth by 6; going from 3 to 1 gives -2 and raises each depth by 6.
		int diff = ( int )( rankersNo - _rankersNo );
		if ( diff == 0 ) {
			return;
		}

		_rankersNo = rankersNo;

		// Null entries in the widget array are skipped.
		foreach ( var widget in _widgets ) {
			if ( widget != null ) {
				widget.depth -= ( DEPTH_RANGE * diff );
			}
		}
	}

	public void setButtonEnable( bool isEnabled )
	{
		_clickable = isEnabled;
	}

	public void onClickRequest()
	{
		// The lambda returns what dispIconInfoDialog returns, which is false when no dialog is
		// shown.
		UIInteractionUtils.clickIconButtonProc( () => dispIconInfoDialog( _requestInfo ) );
	}

	public void onClickReply()
	{
		UIInteractionUtils.clickIconButtonProc( () => dispIconInfoDialog( _replyInfo ) );
	}

	public void setRequestInfo( RequestInfo info )
	{
		Sys.assert( info != null, "info is null." );

		_requestInfo = info;

		CockpitIconRequestCell cell = null;
		switch ( info.type ) {
		case ICON_INFO_TYPE.ENEMY_REQUEST:
			cell = _iconEnemy;
			break;

		case ICON_INFO_TYPE.MAP_REQUEST:
			cell = _iconMap;
			break;

		case ICON_INFO_TYPE.DEBUFF_REQUEST:
			cell = _iconBad;
			break;

		default:
			Sys.assert( false, "Unexptected type: " + info.type.ToString() );
			break;
		}

		// Only one request cell is visible at a time: all are hidden first, then the matching one
		// is enabled and filled.
		disableRequestIcons();
		cell.gameObject.SetActive( true );
		cell.setData( new CockpitIconRequestCell.IconData( info.request, true ) );/* デフォルトで選択済みになっている */

		// Without force this does nothing if the request icon is already shown, so a changed
		// request swaps the cell without replaying the animation.
		dispRequestIcon();
	}

	public void setReplyInfo( ReplyInfo info )
	{
		Sys.assert( info != null, "info is null." );

		_replyInfo = info;

		dispReplyIcon();
	}

	public void unsetRequestInfo()
	{
		// Repeat calls with no info return here, so the end animation is not replayed.
		if ( _requestInfo == null ) {
			return;
		}

		_requestInfo = null;

		undispRequestIcon();
	}

	public void unsetReplyInfo()
	{
		if ( _replyInfo == null ) {
			return;
		}

		_replyInfo = null;

		undispReplyIcon();
	}

	public bool isNameMtpPlayingStartEnded()
	{
		// Lets callers wait for the name tag's start animation, and in the next method its end
		// animation, to complete.
		return _nameMtp.isStartTweenerListEnded();
	}

	public bool isNameMtpPlayingEndEnded()
	{
		return _nameMtp.isEndTweenerListEnded();
	}

	/*=========================================================================*/
	// Monoビヘイビア
	//=========================================================================
	protected override void Start()
	{
		base.Start();
	}

	// 毎フレーム更新
	protected override void Update()
	{
		base.Update();
		// Polls every frame because ReplyInfo reads its selection through a delegate and no change
		// event is raised.
		updateReply();
	}

	/*=========================================================================*/
	// プライベートメソッド
	//=========================================================================
	private void initPlayer()
	{
		setName( _chara.name );
		_emblem.set( _chara.avatar );

		dispName();
	}

	private void updateReply()
	{
		if ( _replyInfo != null && _replyInfo.isSelected ) {
			dispReplySelectEffect();
		} else {
			undispReplySelectEffect();
		}
	}

	//名前入力
	private void setName( string name )
	{
		_nameLabel.text = name;
	}

	private void dispName()
	{
		_nameMtp.gameObject.SetActive( true );
		_nameMtp.playStartTweenerList();

		_emblem.disp();
	}

	private void undispName()
	{
		_nameMtp.playEndTweenerList();

		_emblem.undisp();
	}

	private void dispRequestIcon( bool force = false )
	{
		// Unforced calls skip when the icon is already shown. A null request leaves the flag
		// unset, so a later setRequestInfo can still show the icon.
		if ( !force && _dispRequestIconFlg ) {
			return;
		}

		if ( _requestInfo == null ) {
			return;
		}

		_iconRequestTp.gameObject.SetActive( true );
		_iconRequestTp.playStartTweenerList();

		_dispRequestIconFlg = true;
	}

	private void dispReplyIcon( bool force = false )
	{
		if ( !force && _dispReplyIconFlg ) {
			return;
		}

		if ( _replyInfo == null ) {
			return;
		}

		_iconReplyTp.gameObject.SetActive( true );
		_iconReplyTp.playStartTweenerList();

		_dispReplyIconFlg = true;
	}

	private void undispRequestIcon( bool force = false )
	{
		if ( !force && !_dispRequestIconFlg ) {
			return;
		}

		// An inactive object has nothing on screen to animate out; the flag is cleared either way.
		if ( _iconRequestTp.gameObject.activeSelf ) {
			_iconRequestTp.playEndTweenerList();
		}

		_dispRequestIconFlg = false;
	}

	private void undispReplyIcon( bool force = false )
	{
		if ( !force && !_dispReplyIconFlg ) {
			return;
		}

		if ( _iconReplyTp.gameObject.activeSelf ) {
			_iconReplyTp.playEndTweenerList();
		}

		_dispReplyIconFlg = false;
	}

	private void dispReplySelectEffect()
	{
		// Guards against a second creation while the lock icon exists. _replyLockIcon is set only
		// inside the asynchronous callback, so a pending request also blocks another one.
		if ( _replyLockIcon != null || _replyLockIconRequesting ) {
			return;
		}

		_replyLockIconRequesting = true;
		// Creation goes through the cockpit controller asynchronously, and the result arrives in
		// this callback.
		scene.cockpitCtrl.cockpitIconCreate( GameMainCockpit.ICON_TYPE.GOOD_JOB_LUCK,
			( GameObject icon ) => {
			// Cleared before the null check, so a failed creation lets the next frame's
			// updateReply try again.
			_replyLockIconRequesting = false;

			if ( icon == null ) {
				return;
			}

			_replyLockIcon = icon.GetComponent< CockpitIconReplyLock >();
			_replyLockIcon.init( followObj.gameObject, scene );
			_replyLockIcon.disp();

			//見えないTweenerを有効化
			_replyLockMtp.gameObject.SetActive( true );
			_replyLockMtp.playStartTweenerList();
		});
	}

	private void undispReplySelectEffect()
	{
		if ( _replyLockIcon == null ) {
			return;
		}

		// end makes the lock icon play its end animations and destroy itself. Dropping the
		// reference lets a later selection create a new one.
		_replyLockIcon.end();
		_replyLockIcon = null;

		//見えないTweenerを終了
		_replyLockMtp.playEndTweenerList();
	}

	private void disableRequestIcons()
	{
		_iconEnemy.gameObject.SetActive( false );
		_iconMap.gameObject.SetActive( false );
		_iconBad.gameObject.SetActive( false );
	}

	/// <summary>
	/// Reply shown on this icon. isSelected calls the supplied delegate on every read, so it
	/// reflects the caller's current state.
	/// </summary>
	public class ReplyInfo : IIconInfo
	{
		private Func< bool > _isSelected;
		private RealPlayerCharacter _chara;
		private Card _card;

		public ReplyInfo( RealPlayerCharacter chara, Card card, Func< bool > isSelected )
		{
			_isSelected = isSelected;
			_chara = chara;
			_card = card;
		}

		public ICON_INFO_TYPE type {
			get { return ICON_INFO_TYPE.REPLY; }
		}

		public bool isSelected {
			get { return _isSelected(); }
		}

		public RealPlayerCharacter chara {
			get { return _chara; }
		}

		public Card card {
			get { return _card; }
		}
	};

	public class RequestInfo : IIconInfo
	{
		private ICON_INFO_TYPE _type;
		private DungeonPlay.REQUEST _request;

		public RequestInfo( DungeonPlay.REQUEST request )
		{
			// Looks up the request's category in DungeonPlay.REQUEST_TYPES, then its icon type in
			// REQUEST_ICONS. Both values are unboxed through int, so a request missing from either
			// table fails here.
			var requestType = ( DungeonPlay.REQUEST_TYPE )( int )DungeonPlay.REQUEST_TYPES[ request ];

			_type = ( ICON_INFO_TYPE )( int )REQUEST_ICONS[ requestType ];
			_request = request;
		}

		public ICON_INFO_TYPE type {
			get { return _type; }
		}

		public DungeonPlay.REQUEST request {
			get { return _request; }
		}
	};

	/// <summary>
	/// Returns false without opening a dialog when clicks are disabled or neither info is set. The
	/// dialog gets the clicked info plus a list holding the request info before the reply info. A
	/// null clicked info falls back to the first list entry: for example, clicking the reply with
	/// no reply set shows the request. Otherwise the result is whatever addTasks reports.
	/// </summary>
	private bool dispIconInfoDialog( IIconInfo info )
	{
		if ( !_clickable ) {
			return false;
		}

		var infos = new ArrayList();
		if ( _requestInfo != null ) {
			infos.Add( _requestInfo );
		}
		if ( _replyInfo != null ) {
			infos.Add( _replyInfo );
		}

		if ( info == null ) {
			foreach ( IIconInfo i in infos ) {
				if ( i != null ) {
					info = i;
					break;
				}
			}
		}
		if ( info == null ) {
			return false;
		}

		var param = new IconInfoDialogParam( scene, info, infos );
		return addTasks( false, new GameMainWaitDialogTask( param ) );
	}

	/// <summary>
	/// Common view of both info kinds, so the dialog can tell a reply from each request kind by its
	/// type.
	/// </summary>
	public interface IIconInfo
	{
		ICON_INFO_TYPE type { get; }
	}
}
