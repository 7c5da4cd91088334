/*
 * Drives one execute button. init either hides the button when the gacha type is missing, or shows
 * its price, its consumption icon and a badge for 10- or 11-draw types, and stores the type id and
 * callback. A tap goes through UIInteractionUtils.clickCloseButtonProc and then calls the callback
 * with the stored gachaTypeId.
 */
using UnityEngine;

//--------------------------------------------------------------------
//!ガチャ画面下部の実行ボタンのゲーム用クラス
//--------------------------------------------------------------------
public class GachaUIExecButtonCell : MonoBehaviour
{
	private const uint EXECUTE_TEN_TIMES			= 10;	// 10連実行
	private const uint EXECUTE_ELEVEN_TIMES			= 11;	// 11連実行

	// 実行ボタン
	[SerializeField]
	private GameObject _parent;
	
	// サブアイコン
	[SerializeField]
	private UISprite _subIcon;
	
	// ボタン
	[SerializeField]
	private UIButtonCustom _button;
	
	// 値段テキスト
	[SerializeField]
	private UILabel _price;
	
	// 値段テキストの前にある画像
	[SerializeField]
	private TreasureImage _icon;
	
	private uint _gachaTypeId;
	private GachaUI.OnClickExecButton _onClick;
	
	public void init( GachaType gachaType, GachaUI.OnClickExecButton onClick ) {
		_parent.SetActive( gachaType != null );
		// A null type only hides the button; the id and callback from any earlier init are kept.
		if( gachaType == null ) {
			return;
		}

		_price.text = gachaType.price.ToString();
		_onClick = onClick;
		_gachaTypeId = gachaType.gachaTypeId;
		
		setIconImage( gachaType.consumptionType );
		setupSubIcon( gachaType );
	}

	//--------------------------------------------------------------------
	//!ガチャ実行ボタンをタップした時の処理
	//--------------------------------------------------------------------
	public void onClick() {
		UIInteractionUtils.clickCloseButtonProc(
			() => onExecCB()
		);
	}
	
	protected virtual void Start() {
		Sys.assert( _parent != null, "parent is null." );
		Sys.assert( _icon != null, "icon is null." );
		Sys.assert( _subIcon != null, "subIcon is null." );
		Sys.assert( _button != null, "button is null." );
		Sys.assert( _price != null, "price is null." );
	}
	
	// ガチャ実行
	private bool onExecCB() {
		// Returns false and does nothing when init never received a type.
		if( _onClick == null ) {
			return false;
		}
		_onClick( _gachaTypeId );
		return true;
	}

	private void setIconImage( GachaType.CONSUMPTION_TYPE type ) {
		Sys.assert( type != GachaType.CONSUMPTION_TYPE.INVALID, "consumption type is invalid." );
		// Types other than STONE and GEAR_COIN leave the icon unchanged. STONE needs only a
		// zero-amount Stone to select the image.
		switch( type ) {
		case GachaType.CONSUMPTION_TYPE.STONE:
			_icon.set( new Stone( 0 ), AbstractTreasureImage.IMAGE_SIZE.MIDDLE );
			break;
		case GachaType.CONSUMPTION_TYPE.GEAR_COIN:
			MasterItem item = SingletonBase<DataManager>.getInstance().masterItem.get( 3001u );
			_icon.set( item, AbstractTreasureImage.IMAGE_SIZE.MIDDLE );
			break;
		}
	}
	
	private void setupSubIcon(GachaType gachaType) {
		// A count of exactly 10 or 11 picks a badge sprite; any other count, e.g. 1 or 5, disables
		// the sub icon.
		if( gachaType.count == EXECUTE_TEN_TIMES ) {
			_subIcon.enabled = true;
			_subIcon.spriteName = "omega_text_gacha_10connect";
		}
		else if( gachaType.count == EXECUTE_ELEVEN_TIMES ) {
			_subIcon.enabled = true;
			_subIcon.spriteName = "omega_text_gacha_10plus1connect";
		}
		else {
			_subIcon.enabled = false;
		}
	}
}
