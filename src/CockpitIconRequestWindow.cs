/*
 * Shows a cockpit window for one request type that opens the matching request list when tapped.
 * The request type and player are set through the properties before init. If isActive is false,
 * init hides the whole window. Otherwise it starts following the target, and if the character's
 * current request belongs to this window's type, it places a non-clickable copy of that request's
 * icon under a "now" label and widens the frame. The other methods pass clicks, closing and
 * tween-state queries to the player and tweeners.
 */
using UnityEngine;

public class CockpitIconRequestWindow : AbstractCockpitIcon
{

	#region member.
	
	[SerializeField]
	private UILabel _labelTitle;
	[SerializeField]
	private BoxCollider _collider;
	[SerializeField]
	private GameObject _rootObject;
	[SerializeField]
	private UILabel _labelNow;
	[SerializeField]
	private GameObject _requestIconParent;
	[SerializeField]
	private float _iconScale;
	[SerializeField]
	private GameObject _enemyIconPrefab;
	[SerializeField]
	private GameObject _mapIconPrefab;
	[SerializeField]
	private GameObject _infoIconPrefab;

	[SerializeField]
	private UISprite _windowFrame;
	[SerializeField]
	private int _addWidth;

	public enum REQUEST_DETAIL_MAP {
		NONE			= 0,

		OPEN,
		BOX,
		TRAP,
		ENEMY,
		TPCAN,
		ENCAN,
	}

	private DungeonPlay.REQUEST_TYPE _requestType;
	private GameMainPlayer _gameMainPlayer;

	private bool _isActive = true;

	public DungeonPlay.REQUEST_TYPE requstType {
		get { return _requestType; }
		set { _requestType = value; }
	}

	public GameMainPlayer gameMainPlayer {
		get { return _gameMainPlayer; }
		set { _gameMainPlayer = value; }
	}

	public bool isActive {
		get { return _isActive; }
		set { _isActive = value; }
	}

	#endregion

	public void init( GameObject followObj, GameMainScene scene, GameMainPlayer gameMainPlayer ) {
		
		// An inactive window hides its root and skips the base init, so it neither follows
		// followObj nor plays its start tween.
		if( _isActive == false ) {
			_rootObject.gameObject.SetActive( false );
			return;
		}

		this.init( scene, followObj );

		_gameMainPlayer				= gameMainPlayer;
		DungeonPlay.REQUEST request = _gameMainPlayer.chara.dungeon.request;

		Sys.assert( DungeonPlay.REQUEST_TYPES.ContainsKey( request ), "unknown request "+request );		
		// Maps the current request to its type through REQUEST_TYPES, so the check below asks
		// whether that request belongs to this window.
		DungeonPlay.REQUEST_TYPE reqType = (DungeonPlay.REQUEST_TYPE)(int)DungeonPlay.REQUEST_TYPES[request];

		if( _requestType == reqType ) {

			_labelNow.gameObject.SetActive( true );
			_labelNow.text  = SingletonBase<DataManager>.getInstance(  ).masterLocale.get( LocaleDef.COMMON.DUNGEON_REQUEST_IS_NOW ).msg; // 現在表示中.

			GameObject resource = null;
			switch( reqType ) {
			case DungeonPlay.REQUEST_TYPE.ENEMY:
				resource	= _enemyIconPrefab;
				break;
			case DungeonPlay.REQUEST_TYPE.MAP:
				resource	= _mapIconPrefab;
				break;
			case DungeonPlay.REQUEST_TYPE.DEBUFF:
				resource	= _infoIconPrefab;
				break;
			default:
				resource	= null;
				break;
			}

			// The icon is placed under _requestIconParent at its origin with unit scale.
			GameObject g = GameObject.Instantiate( resource ) as GameObject;
			Sys.assert( g != null, "Cant create the game object." );
			g.transform.parent			= _requestIconParent.transform;
			g.transform.localPosition	= Vector3.zero;
			g.transform.localScale		= Vector3.one;

			CockpitIconRequestCell cell				= g.GetComponent<CockpitIconRequestCell>( );
			// Marked selected because it shows the request already in force.
			CockpitIconRequestCell.IconData iconData= new CockpitIconRequestCell.IconData( request, true );
			
			Sys.assert( cell != null, "Please add CockpitIconRequestCell component in GameObject. : " + g.name );

			cell.setData( iconData );
			// A scale of zero or less falls back to 1, so an unset 0 in the inspector gives full
			// size.
			cell.setIconSize( _iconScale > 0 ? _iconScale : 1 );
			// Collider off so the copy inside the window takes no taps.
			cell.setActiveCollider( false );

			// Widens the frame by _addWidth to make room for the icon, once for each init that
			// finds a match.
			_windowFrame.width		+= _addWidth;
		}

		player.playStartTweenerList( );
	}

	public void onClickWindow () {
		UIInteractionUtils.clickSwitchButtonProc( 
			() => {
				// Hands this window's type and shown title to the player, which handles opening
				// the request list.
				return _gameMainPlayer.onClickRequestWindow( _requestType, _labelTitle.text );
			}, null, null, null,
			SoundDef.SE_COMMON.SE_2057,
			SoundDef.SE_COMMON.SE_0001,
			SoundDef.SE_COMMON.SE_SELECT_CLOSE
		);
	}

	/** タッチ感応度の変更.
	 * @param	enabled		タッチの感応度.
	 */
	public void setIconTouchEnabled( bool enabled ) {
		// With no collider assigned, touch changes are ignored.
		if( _collider == null ) {
			return;
		}

		_collider.enabled = enabled;
	}

	/** 小ウインドウを閉じる.
	 */
	public void endAllWindow( ) {
		_gameMainPlayer.setRequestWindowsEndAnime( );
	}

	/** 小ウインドウがすべて開いているか.
	 * @return ウインドウが開き切っていればtrue.
	 */
	public bool isOpenWindow( ) {
		return player.isStartTweenerListEnded( );
	}

	/** 小ウインドウがすべて閉じているか.
	 * @return ウインドウが閉じ切っていればtrue.
	 */
	public bool isOpenClose( ) {
		return player.isEndTweenerListEnded( );
	}

	protected override void Start()
	{
		base.Start();

		Sys.assert( _collider != null, "Dying Icon Collider is null." );
		Sys.assert( _labelTitle != null, "Label Title is null.");
		Sys.assert( _rootObject != null, "Root Object Title is null.");
	}

	protected override void Update()
	{
		// Checked before base.Update, so an icon whose target is gone ends without running the
		// base update.
		if( followObj == null ) {
			end();
			return;
		}

		base.Update(); // メゾットのupdateを継承して.
	}
}
