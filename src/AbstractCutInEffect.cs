using UnityEngine;

/// <summary>
/// カットインエフェクトの基底
/// </summary>
public abstract class AbstractCutInEffect : ScreenEffect
{
	//========================================================
	// 実装
	//========================================================
	/// <summary>
	/// 終了演出（トゥイーンは終了まで行き切ったら指定）
	/// </summary>
	public virtual void cutOut() {
		// 終了トゥイーン再生
		this.player.playEndTweenerList();
	}
}
