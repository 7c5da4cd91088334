/*
 * Top-centre panel of the deck edit screen. Its frame-in, frame-out and hide overrides are empty,
 * so calls through the base type do nothing here. Its only real behaviour is setParam positioning
 * the panel, while Start defers to the base.
 */
using UnityEngine;

/**
 * @brief デッキ編集のTOP中央オブジェクトクラス.
 */
public class DeckEditUITopObject : AbstractDeckEditUIObject
{
	//=========================================================================
	// define
	//=========================================================================

	//=========================================================================
	// var
	//=========================================================================
	//=========================================================================
	// inspector
	//=========================================================================
	//=========================================================================
	// property
	//=========================================================================
	//=========================================================================
	// function
	//=========================================================================
	/**
	 * @brief 開始演出処理.
	 */
	public override void frameIn()
	{
	}
	/**
	 * @brief 終了演出処理.
	 */
	public override void frameOut()
	{
	}
	/**
	 * @brief UI非表示処理.
	 */
	public override void undisp()
	{
	}

	/**
	 * パラメータ設定.
	 */
	public override void setParam(AbstractPrefabParam prefabParam)
	{
		// Only an AvatarUITopCenterObjectParam is accepted. Anything else, including null, returns
		// without moving the panel.
		AvatarUITopCenterObjectParam param = prefabParam as AvatarUITopCenterObjectParam;
		if(param == null) {
			return;
		}
		this.transform.localPosition = param.localPosition;
	}

	/**
	 * @brief 初期化処理.
	 * 毎フレーム更新がある場合はUpdate()を作っても良い.
	 */
	protected override void Start()
	{
		base.Start();
	}
}
