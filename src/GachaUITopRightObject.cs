/*
 * Top-right frame of the gacha screen. Its back button forwards to GachaUI.onClickReturnButton
 * through UIInteractionUtils.clickCloseButtonProc, using the GachaUI from the param that setParam
 * stored.
 */
using UnityEngine;

//-------------------------------------------------------------------
//!Gachaのオブジェクトパーツのパラメータ
//-------------------------------------------------------------------
public class GachaUITopRightObjectParam : AbstractPrefabParam
{
	[SerializeField]
	private GachaUI _ui;
	public GachaUI ui { get { return _ui; } }
}

//-------------------------------------------------------------------
//! ガチャ画面右上部のオブジェクトのプレハブクラス
//-------------------------------------------------------------------
public class GachaUITopRightObject : AbstractGachaUIObject
{
	private GachaUITopRightObjectParam _param;

	/// <summary>
	/// _param is read when the lambda runs, so setParam must have accepted a
	/// GachaUITopRightObjectParam before the button is clicked.
	/// </summary>
	public void onClickBack() {
		UIInteractionUtils.clickCloseButtonProc(
			() => _param.ui.onClickReturnButton()
		);
	}

	//-------------------------------------------------------------------
	//!オブジェクトプレハブのセットパラメータ
	//-------------------------------------------------------------------
	public override void setParam( AbstractPrefabParam prefabParam ) {
		GachaUITopRightObjectParam _ = prefabParam as GachaUITopRightObjectParam;
		// A param of another type is ignored, and any earlier _param is kept.
		if( _ == null ) {
			return;
		}
		
		_param = _;
	}

	//! Use this for initialization
	protected override void Start() {
		base.Start();
	}
}
