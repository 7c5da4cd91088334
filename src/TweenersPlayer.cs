using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays three lists of tweeners set in the inspector: start (frame in), wait (while shown) and end
/// (frame out). A list has ended when every tweener in it has finished; then the list's finished
/// delegates run.
/// </summary>
public class TweenersPlayer : MonoBehaviour {
	//=========================================================================
	// inspector
	//=========================================================================
	[SerializeField]
	private List<UITweener> _startTweenerList = new List<UITweener>();
	[SerializeField]
	private List<UITweener> _waitTweenerList = new List<UITweener>();
	[SerializeField]
	private List<UITweener> _endTweenerList = new List<UITweener>();

	//=========================================================================
	// var
	//=========================================================================
	private List<EventDelegate> _onStartTweenerFinished = new List<EventDelegate>();
	private List<EventDelegate> _onWaitTweenerFinished = new List<EventDelegate>();
	private List<EventDelegate> _onEndTweenerFinished = new List<EventDelegate>();
	private bool _isStartPlaying = false;
	private bool _isWaitPlaying = false;
	private bool _isEndPlaying = false;

	//=========================================================================
	// property
	//=========================================================================
	public List<UITweener> waitTweenerList { get { return _waitTweenerList; } }
	/// <summary>
	/// Callers add delegates to these lists directly. Each list runs whenever its tweener list
	/// ends, including the immediate end of an empty one.
	/// </summary>
	public List<EventDelegate> onStartTweenerFinished { get { return _onStartTweenerFinished; } }
	public List<EventDelegate> onWaitTweenerFinished { get { return _onWaitTweenerFinished; } }
	public List<EventDelegate> onEndTweenerFinished { get { return _onEndTweenerFinished; } }

	//=========================================================================
	// function
	//=========================================================================
	public void playStartTweenerList() {
		_isStartPlaying = play(_startTweenerList, false);
		// With nothing started, Update would never fire the delegates, so they run here, before
		// this call returns.
		if (!_isStartPlaying) EventDelegate.Execute(_onStartTweenerFinished);
	}

	public void playWaitTweenerList() {
		_isWaitPlaying = play(_waitTweenerList, false);
		if (!_isWaitPlaying) EventDelegate.Execute(_onWaitTweenerFinished);
	}

	public void playEndTweenerList() {
		_isEndPlaying = play(_endTweenerList, false);
		if (!_isEndPlaying) EventDelegate.Execute(_onEndTweenerFinished);
	}

	// 現在の値から再生
	public void playStartTweenerListWithCurrentValue() {
		_isStartPlaying = play(_startTweenerList, true);
		if (!_isStartPlaying) EventDelegate.Execute(_onStartTweenerFinished);
	}

	public void playWaitTweenerListWithCurrentValue() {
		_isWaitPlaying = play(_waitTweenerList, true);
		if (!_isWaitPlaying) EventDelegate.Execute(_onWaitTweenerFinished);
	}

	public void playEndTweenerListWithCurrentValue() {
		_isEndPlaying = play(_endTweenerList, true);
		if (!_isEndPlaying) EventDelegate.Execute(_onEndTweenerFinished);
	}

	// 停止(終了通知はしない)
	public void stopStartTweenerList() {
		stop(_startTweenerList);
		// Disabled tweeners look finished to isFinished, so the flag is cleared to keep Update
		// from firing the delegates.
		_isStartPlaying = false;
	}

	public void stopWaitTweenerList() {
		stop(_waitTweenerList);
		_isWaitPlaying = false;
	}

	/// <summary>
	/// These are also true before the list is first played and after a stop.
	/// </summary>
	public bool isStartTweenerListEnded() { return !_isStartPlaying; }
	public bool isWaitTweenerListEnded() { return !_isWaitPlaying; }
	public bool isEndTweenerListEnded() { return !_isEndPlaying; }

	// 再生して終了を待つタスクを追加
	public void addPlayStartTweenTasks(ITaskHolder tasks, Action onStart = null, Action onEnd = null) {
		addPlayTweenTasks(tasks, playStartTweenerList, isStartTweenerListEnded, onStart, onEnd);
	}

	public void addPlayWaitTweenTasks(ITaskHolder tasks, Action onStart = null, Action onEnd = null) {
		addPlayTweenTasks(tasks, playWaitTweenerList, isWaitTweenerListEnded, onStart, onEnd);
	}

	public void addPlayEndTweenTasks(ITaskHolder tasks, Action onStart = null, Action onEnd = null) {
		addPlayTweenTasks(tasks, playEndTweenerList, isEndTweenerListEnded, onStart, onEnd);
	}

	//=========================================================================
	// private
	//=========================================================================
	private void Update() {
		if (_isStartPlaying && isFinished(_startTweenerList)) {
			// The flag is cleared before the delegates run, so a delegate that plays this list
			// again leaves it marked as playing.
			_isStartPlaying = false;
			EventDelegate.Execute(_onStartTweenerFinished);
		}
		if (_isWaitPlaying && isFinished(_waitTweenerList)) {
			_isWaitPlaying = false;
			EventDelegate.Execute(_onWaitTweenerFinished);
		}
		if (_isEndPlaying && isFinished(_endTweenerList)) {
			_isEndPlaying = false;
			EventDelegate.Execute(_onEndTweenerFinished);
		}
	}

	// 再生したらtrue(空のリストは即終了)
	private bool play(List<UITweener> tweeners, bool withCurrentValue) {
		bool isPlayed = false;
		foreach (UITweener tweener in tweeners) {
			if (tweener == null) continue;
			// Tweeners that can start from their current value do so only when asked.
			var custom = tweener as ITweenCustom;
			if (custom != null) {
				// This is set on every play, so a choice of true is not carried into a later plain
				// play.
				custom.setCurrentValueStart(withCurrentValue);
			}
			// Rewinding first makes a list that already ran play from its start again, rather than
			// from where it stopped.
			tweener.ResetToBeginning();
			tweener.PlayForward();
			isPlayed = true;
		}
		return isPlayed;
	}

	private void stop(List<UITweener> tweeners) {
		foreach (UITweener tweener in tweeners) {
			if (tweener == null) continue;
			tweener.enabled = false;
		}
	}

	// 全て再生し終わったか(再生中のtweenerは有効になっている)
	private bool isFinished(List<UITweener> tweeners) {
		foreach (UITweener tweener in tweeners) {
			// Null entries are skipped, so a list holding only nulls counts as finished.
			if (tweener != null && tweener.enabled) return false;
		}
		return true;
	}

	private void addPlayTweenTasks(ITaskHolder tasks, Action play, Func<bool> isEnded, Action onStart, Action onEnd) {
		tasks.add(new Task(
			() => {
				// onStart runs before play, so it comes before the finished delegates even when
				// they fire at once.
				if (onStart != null) onStart();
				play();
			},
			() => { return isEnded() ? TaskSystem.RESULT.END : TaskSystem.RESULT.CONTINUE; },
			() => {
				if (onEnd != null) onEnd();
			}
		));
	}
}
