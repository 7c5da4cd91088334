/*
 * Shows the top section of the gacha result screen. setParam links it to the owning GachaUI, sets
 * its position and ties the costume scroll view to the frame tweens. After that, setResultData
 * fills the scroll, shows or hides the sell window, and writes the before and after holdings of
 * item 3001. Both buttons go through UIInteractionUtils.clickCloseButtonProc: back forwards to the
 * GachaUI, and the avatar button asks SectionManager to move to the "Avatar" scene.
 */
using System.Collections.Generic;
using UnityEngine;

//--------------------------------------------------------------------
//!Gachaのオブジェクトプレハブのパラメータ
//--------------------------------------------------------------------
public class GachaResultUITopObjectParam : AbstractPrefabParam
{
	[SerializeField]
	private GachaUI _ui;
	public GachaUI ui { get { return _ui; } }
	
}

public class GachaResultUITopObject : AbstractGachaUIObject
{
	// コスチュームのスクロールビュー
	[SerializeField]
	private CostumeSelectScrollView _selectCostumeScroll;

	// 売却のウィンドウの親
	[SerializeField]
	private GameObject _sellWindowParent;

	// 所持ギアチップ数表示用
	[SerializeField]
	private UILabel _prevGearChipCnt;

	[SerializeField]
	private UILabel _afterGearChipCnt;

	private GachaResultUITopObjectParam _param;

	public void onClickBack() {
		UIInteractionUtils.clickCloseButtonProc(
			() => _param.ui.onClickCloseResultButton()
		);
	}

	public void onClickMoveToAvatar() {
		UIInteractionUtils.clickCloseButtonProc(
			moveToAvatar, null
		);
	}

	/// <summary>
	/// A param of any other type is ignored and _param stays unset. The button handlers read
	/// _param, so this call must succeed before either button is clicked.
	/// </summary>
	public override void setParam( AbstractPrefabParam prefabParam ) {
		GachaResultUITopObjectParam _ = prefabParam as GachaResultUITopObjectParam;
		if( _ == null ) {
			return;
		}
		_param = _;
		
		transform.localPosition = _.localPosition;
		
		_selectCostumeScroll.init( _param.ui.setAvatarSkill );
		
		// The scroll is rebuilt when the frame-in tween finishes and emptied when the frame-out
		// tween finishes, so cells exist only while the frame is shown.
		_frameInOutTpl.onStartTweenerFinished.Add( new EventDelegate(() => {
			_selectCostumeScroll.refreshScrollView();
		} ) );
		_frameInOutTpl.onEndTweenerFinished.Add( new EventDelegate(() => {
			_selectCostumeScroll.clearScrollView();
		} ) );
	}

	//--------------------------------------------------------------------
	//!抽選結果の書き込み処理用
	//--------------------------------------------------------------------
	public void setResultData( List<CostumeSelectScrollCell.Data> resultList, bool dispSellWindow, int totalSellPrice ) {
		Sys.assert( resultList != null, "result List is null." );
		
		_selectCostumeScroll.dataSet( resultList );
		
		setSellWindowActive( dispSellWindow );
		
		Player player = SingletonBase<DataManager>.getInstance().player.getMine();
		// In C#, uint minus int gives a long, so the "before" value below has no unsigned
		// wraparound. For example, 500 held and 200 sold gives 300 before and 500 after.
		uint gearCnt = player.getItemCnt( 3001u );
		
		// 売却してない時は差分が乗らないのでTotalが0になる
		setGearChipCnt( ( gearCnt - totalSellPrice ).ToString(), gearCnt.ToString() );
	}

	//--------------------------------------------------------------------
	//!売却ウィンドウのアクティブ設定
	//--------------------------------------------------------------------
	public void setSellWindowActive( bool active ) {
		_sellWindowParent.SetActive( active );
	}

	//! Use this for initialization
	protected override void Start() {
		base.Start();
		Sys.assert( _selectCostumeScroll != null, "selectCostumeScroll is null." );
		Sys.assert( _sellWindowParent != null, "sellWindowParent is null." );
		Sys.assert( _prevGearChipCnt != null, "prevGearChipCnt is null." );
		Sys.assert( _afterGearChipCnt != null, "afterGearChipCnt is null." );
	}

	private void setGearChipCnt( string prev, string after ) {
		_prevGearChipCnt.text = prev;
		_afterGearChipCnt.text = after;
	}

	/// <summary>
	/// Always returns true. isSave is set on the section parameters before SectionManager moves to
	/// the avatar scene.
	/// </summary>
	private bool? moveToAvatar() {
		// セクションマネージャを使ってアバターに遷移する
		SectionManager.SectionParam _ = new SectionManager.SectionParam();
		_.nextSceneName = "Avatar";
		_.isSave = true;
		SingletonBaseWithGameObject<SectionManager>.getInstance().moveSection( _ );
		return true;
	}
}
