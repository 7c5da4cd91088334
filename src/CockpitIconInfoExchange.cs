using UnityEngine;

/// <summary>
/// 情報のやり取りを行うアイコン
/// </summary>
public class CockpitIconInfoExchange : AbstractCockpitIcon
{
	//=======================================
	// [Unity]フィールド
	//=======================================
	[SerializeField] private UILabel _labelMsg = null;

	//===========================================================================
	// 関数
	//===========================================================================
	/**
	 * 初期化.
	 *  @param	followObj	アイコンオブジェクト
	 *  @param	scene		シーンオブジェクト
	 *  @param	msg		表示メッセージ
	 */
	public void init(
		  GameObject followObj,
		  GameMainScene scene,
		  string msg
	)
	{
		// The base init runs first so the player used by the start tween is set up.
		init(scene, followObj);
		player.playStartTweenerList();
		if(_labelMsg != null) _labelMsg.text = msg;
	}
}
