/*
 * Shows and hides a menu object with tweened transitions. frameIn activates it and plays the start
 * tweens, frameOut plays the end tweens, and the handler registered in Start deactivates the
 * object once those end tweens finish.
 */
using UnityEngine;

/// <summary>
/// 名工会UIオブジェクト用の基底クラス.
/// </summary>
public abstract class AbstractRankersUnionBaseUIObject : AbstractPrefab, IRankersUnionBaseUIObject
{
	[SerializeField]
	private TweenersPlayer _player;


	/// <summary>
	/// ボタン一覧を取得.
	/// </summary>
	public abstract RankersUnionBaseUI.Button[] buttons { get; }


	/// <summary>
	/// メニューをフレームイン.
	/// </summary>
	public void frameIn()
	{
		if (gameObject.activeSelf) return;

		gameObject.SetActive(true);
		_player.playStartTweenerList();
	}

	/// <summary>
	/// メニューをフレームアウト.
	/// </summary>
	public void frameOut()
	{
		// Ignored while the object is hidden, or while a previous end animation is still running.
		if (!gameObject.activeSelf || !_player.isEndTweenerListEnded()) return;

		_player.playEndTweenerList();
	}

	/// <summary>
	/// メニューを非表示状態にする.
	/// </summary>
	public void undisp()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// 開始時フックメソッド.
	/// </summary>
	protected virtual void Start()
	{
		Sys.assert(_player != null, "player is null.");

		_player.onEndTweenerFinished.Add(new EventDelegate(() => {
			gameObject.SetActive(false);
		}));
	}
}
