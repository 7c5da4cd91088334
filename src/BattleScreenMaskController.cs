/*
 * Provides a task that shows a full-screen mask and waits until the screen is tapped or _waitTime
 * seconds pass, whichever comes first. Update keeps a running timer that the task's init resets,
 * and onClick is the tap hook.
 */
using UnityEngine;

public class BattleScreenMaskController : MonoBehaviour {
	[SerializeField] private GameObject _screenMask = null;
	[SerializeField] private float _waitTime = 3f;

	private bool _touchFlg = false;
	private float _execTime = 0f;

	//==============================
	// 公開関数
	//==============================
	public Task createTouchWaitTask() {
		return new Task(this.initWaitTouch, this.executeWaitTouch, this.exitWaitTouch);
	}

	public void setScreenMaskActive(bool active) {
		_screenMask.SetActive(active);
	}

	//ボタンから呼ばれる奴
	public void onClick() {
		_touchFlg = true;
	}

	//==============================
	// Unityのコールバック関数
	//==============================
	private void Update() {
		// The timer runs every frame even when no task is waiting; initWaitTouch resets it.
		_execTime += Time.deltaTime;
	}

	//==============================
	// タスク関数
	//==============================
	private void initWaitTouch() {
		setScreenMaskActive(true);
		_touchFlg = false;
		_execTime = 0f;
	}

	private TaskSystem.RESULT executeWaitTouch() {
		// Example: with _waitTime 3, a tap at 1.2 seconds ends the wait on the next check; without
		// a tap it ends on the first frame at or past 3 seconds.
		if(_touchFlg == false && _execTime < _waitTime) {
			return TaskSystem.RESULT.RUN;
		} else {
			return TaskSystem.RESULT.SUCCEED;
		}
	}

	private void exitWaitTouch() {
		setScreenMaskActive(false);
		// The flag is cleared so a tap after the wait ends does not cut short the next wait.
		_touchFlg = false;
	}
}
