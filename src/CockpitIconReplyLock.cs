/*
 * Lock effect spawned for a selected reply. It follows an object and plays start animations on all
 * its tween players when shown. It destroys its own GameObject once every player has finished its
 * end animation. The owner triggers removal through end, and the icon also ends itself once its
 * followed object is gone.
 */
using UnityEngine;

public class CockpitIconReplyLock : AbstractCockpitIcon
{
	/*=========================================================================*/
	// Tweener
	//=========================================================================
	[SerializeField]
	private TweenersPlayer[] _replyLockTps;

	//終了アニメーション完了数
	private int _endTpFinishedCount;

	//ロックオブジェクト
	private readonly object _lock = new object ();

	/*=========================================================================*/
	// 初期化
	//=========================================================================
	public void init( GameObject followObj, GameMainScene scene )
	{
		init( scene, followObj );

		Sys.assert( _replyLockTps != null, "_replyLockTps is null." );

		//アニメーションが終わり次第、このObjectを削除する
		foreach ( var tp in _replyLockTps ) {
			// Every tween player reports to the same handler, which counts finishes before
			// destroying the object.
			tp.onEndTweenerFinished.Add( new EventDelegate( onEndReplyLockAnim ) );
		}
	}

	public override void disp()
	{
		base.disp();

		foreach ( var tp in _replyLockTps ) {
			tp.playStartTweenerList();
		}
	}

	public override void end()
	{
		foreach ( var tp in _replyLockTps ) {
			tp.playEndTweenerList();
		}
	}

	protected override void Update()
	{
		// Once the followed object is destroyed, skips the base update and starts the end
		// animations instead.
		if ( followObj == null ) {
			end();
			return;
		}

		base.Update();
	}

	private void onEndReplyLockAnim()
	{
		lock ( _lock ) {
			if ( ++_endTpFinishedCount >= _replyLockTps.Length ) {
				//Object破棄
				Destroy( gameObject );
			}
		}
	}
}
