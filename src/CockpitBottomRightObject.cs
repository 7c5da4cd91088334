/*
 * Runs the bottom-right cockpit frame piece, which implements both the battle and game-main
 * cockpit interfaces and gives each of them the same single item button. init has to run before
 * any click handler, because it stores the UI root that both click paths use and passes the
 * serialized target points to that root. Clicking the item button opens the UI root's item dialog,
 * and clicking the promotion balloon is handed to the balloon together with that root.
 * setItemButtonEnabled keeps the balloon's button in step with the item button. frameIn and
 * frameOut slide the piece using its tween player.
 */
using UnityEngine;

/*
	フレーム下右部品 - Prefab版

	・ゲーム画面/バトル画面共通のオプジェクト
*/
public class CockpitBottomRightObject : AbstractPrefab, IBattleCockpitPrefab, IGameMainCockpitPrefab 
{
	//========================================================================
	/*
		データメンバ
	*/

	[SerializeField]	private TweenersPlayer				_player							= null;	/** ゲームパート用フレーム下オブジェクトのプレイヤー */
	/// <summary>
	/// Both button-list properties hand out this same button instance, so enabling it here affects
	/// both cockpits.
	/// </summary>
	[SerializeField]	private UIButtonCustom				_itemButton						= null; /** アイテムボタン */
	[SerializeField]	private Transform[]					_targetPoints					= null; /** ターゲット位置 */
	[SerializeField]	private CockpitItemUsePromotionBalloon			_itemUsePromBalloon		= null; /** アイテム使用促進吹き出し */

	/// <summary>
	/// Not serialized; it stays null until init stores the root, and both click handlers read it.
	/// </summary>
	private AbstractUIRoot				_ui								= null;	/** UIのrootオブジェクト */

	//========================================================================
	/*
		プロパティ
	*/

	/** ゲームメインコックピットのボタン一覧を返す */
	public GameMainCockpit.Button[] gameMainCockpitButtons
	{
		get
		{
			// A new one-element array is built on every read, pairing the ITEM id with the
			// serialized button, so callers never share one array.
			return new GameMainCockpit.Button[] { new GameMainCockpit.Button( MasterGameMainCockpitUIButtonState.BUTTON.ITEM, _itemButton ) };
		}
	}

	/** バトルコックピットのボタン一覧を返す */
	public BattleCockpit.Button[] battleCockpitButtons
	{
		get
		{
			// This is the same single ITEM entry as the game-main list, typed for BattleCockpit
			// instead.
			return new BattleCockpit.Button[] { new BattleCockpit.Button( MasterBattleCockpitUIButtonState.BUTTON.ITEM, _itemButton ) };
		}
	}

	//========================================================================
	/*
		メンバ関数
	*/

	/** 初期化 */
	public void init( AbstractUIRoot ui )
	{
		// UIのrootオブジェクトを設定
		this._ui = ui;
		
		// ターゲット位置を設定
		this._ui.setTargetPoints( this._targetPoints );
	}
	
	/** アイテムボタンの有効設定 */
	public void setItemButtonEnabled( bool enabled )
	{
		_itemButton.isEnabled = enabled;
		// The balloon's button gets the same flag, so after this call both buttons share one
		// enabled state.
		setItemUsePromBalloonButtonEnabled( enabled );
	}
	
	/** アイテム使用促進吹き出しボタンの有効設定 */
	public void setItemUsePromBalloonButtonEnabled( bool enabled )
	{
		_itemUsePromBalloon.setItemUsePromBalloonButtonEnabled( enabled );
	}

	/** コールバック：アイテムボタンが押された際に呼ばれる */
	public void onClickItemButton()
	{
		// The lambda defers opening the dialog until clickIconButtonProc invokes it; the dialog
		// gets a null argument, and three sound ids are passed along.
		UIInteractionUtils.clickIconButtonProc(
			() => { return _ui.dispItemDialog( null ); },
			null,
			null,
			SoundDef.SE_COMMON.BTN_ITEM_FINALIZE,
			SoundDef.SE_COMMON.BTN_ITEM_RETURN,
			SoundDef.SE_COMMON.BTN_ITEM_RETURN
		);
	}

	/** コールバック : アイテム使用の促進ボタンが押された際に呼ばれる */
	public void onClickItemUsePromButton()
	{
		// This uses the shorter overload with two sound ids, and the balloon's onClick receives
		// the UI root set in init.
		UIInteractionUtils.clickIconButtonProc(
			() => { return _itemUsePromBalloon.onClick( _ui ); },
			SoundDef.SE_COMMON.BTN_ITEM_FINALIZE,
			SoundDef.SE_COMMON.BTN_ITEM_RETURN
		);
	}

	//========================================================================
	/*
		Unityイベント
	*/

	/** 開始 */
	void Start()
	{
		// Only these three references are asserted; _ui is filled by init rather than the
		// Inspector, and _targetPoints is not checked here.
		Sys.assert( this._player != null,		"player is null." );
		Sys.assert( this._itemButton != null,	"itemButton is null." );
		Sys.assert( this._itemUsePromBalloon != null, "itemUsePromBalloon is null." );
	}

	//========================================================================
	/*
		メンバ関数(アニメーション関係)
	*/

	/** フレームイン */
	public void frameIn()
	{
		_player.playStartTweenerListWithCurrentValue();
	}

	/** フレームアウト */
	public void frameOut()
	{
		// frameOut plays the end list, the counterpart of the start list in frameIn, both using
		// the current-value variant.
		_player.playEndTweenerListWithCurrentValue();
	}

	//========================================================================
	/*
		AbstractPrefab 定義
	*/
	public override void setParam( AbstractPrefabParam prefabParam )
	{
		CockpitBottomRightObjectParam param = prefabParam as CockpitBottomRightObjectParam;
		// A null param or any other param type is ignored and leaves the position unchanged.
		if( param == null ) { return; }

		// Only localPosition is applied, so the value is relative to the parent transform.
		transform.localPosition	= param.localPosition;
	}
}
