/*
 * An overlay that plays its intro tweens when it starts and its outro tweens on a touch or on end.
 * Start hooks a handler named onEnd to the end of the outro tweens, then opens the overlay.
 * onTouch starts the outro and then fires touchedCallback immediately, without waiting for the
 * animation.
 */
using UnityEngine;
using System;

/// <summary>
/// 画面タッチでゲーム開始のオーバーレイ.
/// </summary>
public class TouchScreen : AbstractOverlay
{
	/// <summary> tweenersPlayer </summary>
	[SerializeField]
	private TweenersPlayer _tPlayer;

	/// <summary> タッチコールバック </summary>
	private Action _touchedCallback;

	/// <summary> タッチコールバック </summary>
	public Action touchedCallback
	{
		get
		{
			return _touchedCallback;
		}

		set
		{
			_touchedCallback = value;
		}
	}

	// ********************************************************************/
	//	MonoBehaviour
	// ********************************************************************/
	private void Start()
	{
		Sys.assert(_tPlayer != null, "TweenersPlayer is null.");

		// The delegate binds to the method by name, so renaming that method would break the
		// binding.
		_tPlayer.onEndTweenerFinished.Add(new EventDelegate(this, "onEnd"));

		// The overlay opens by itself once Start has run.
		frameIn();
	}

	// ********************************************************************/
	//	public
	// ********************************************************************/
	/// <summary> 開く </summary>
	public void frameIn()
	{
		//演出を実行
		_tPlayer.playStartTweenerList();
	}


	/// <summary> 閉じる </summary>
	public void frameOut()
	{
		//演出を実行
		_tPlayer.playEndTweenerList();
	}

	// ********************************************************************/
	//	EventListener
	// ********************************************************************/
	/// <summary> タッチ時イベント </summary>
	public void onTouch()
	{
		// The outro starts before the callback, so the callback runs while the tweens are still
		// playing.
		frameOut();

		//タッチされたイベント発生
		if (_touchedCallback != null)
		{
			_touchedCallback.Invoke();
		}
	}

	// ********************************************************************/
	//	implements
	// ********************************************************************/
	/// <summary> 終わり </summary>
	public override void end()
	{
		frameOut();
	}
}
