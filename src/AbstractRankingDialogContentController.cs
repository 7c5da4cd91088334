/*
 * Base for a ranking content panel that is shown and hidden by a state machine executed each
 * Update. Each of the NONE, FRAME_IN, DISP, FRAME_OUT and UNDISP states runs executeTaskQ, which
 * moves to the state's linked next state once the task queue is empty, and subclasses can queue
 * work through taskQ in their entry methods. frameIn is accepted only from NONE or UNDISP, and
 * frameOut only from NONE or DISP. addFrameInTask and addFrameOutTask wrap these calls in tasks
 * that wait for the tweens and then for an idle state. init must run first to store the character
 * getter and build the state machine.
 */
using UnityEngine;
using System.Collections.Generic; 
using System; // Func利用に必要.

/**
 *	ランキングのオーバーレイ表示を操作して入れ替える基底.
 */
public abstract class AbstractRankingDialogContentController : MonoBehaviour
{
	#region Type
	/**
	 * ステート.
	 */
	protected enum STATE
	{
		NONE,
		FRAME_IN,
		DISP,
		FRAME_OUT,
		UNDISP
	}
	#endregion

	#region フィールド.
	/// TweenersPlayer
	[SerializeField]
	private TweenersPlayer _player;

	/// ステート.
	private FSMSystem _fsm = new FSMSystem();

	/// タスクキュー.
	private TaskQueue _taskQ = new TaskQueue();

	/// 現在選択中のキャラクター情報を取得する関数.
	private Func<PlayerCharacter> _getCurCharacter;
	#endregion

	#region プロパティ.
	/// TweenersPlayer.
	protected TweenersPlayer player { get { return _player; } }

	/// タスクキュー.
	protected TaskQueue taskQ { get { return _taskQ; } }
	#endregion

	#region MonoBehaviour
	/**
	 * 破棄.
	 */
	void OnDestroy()
	{
		end();
	}

	/**
	 * 更新.
	 */
	void Update()
	{
		_fsm.execute();
	}
	#endregion

	#region メンバー関数.
	/**
	 * 初期化.
	 */
	public virtual void init(Func<PlayerCharacter> getCurCharacter)
	{
		_getCurCharacter = getCurCharacter;
		initFsm();
	}

	/**
	 *	待機中かどうか.
	 */
	public bool isIdle()
	{
		STATE state = getCurState();
		// Idle means one of the resting states, not FRAME_IN or FRAME_OUT.
		return (state == STATE.NONE) || (state == STATE.DISP) || (state == STATE.UNDISP);
	}

	/**
	 *	表示.
	 */
	public void frameIn()
	{
		STATE state = getCurState();
		// Requests from other states are ignored, so a repeated frameIn while showing has no
		// effect.
		if ((state != STATE.NONE) && (state != STATE.UNDISP))
		{
			return;
		}
		setState(STATE.FRAME_IN);
	}

	/**
	 *	非表示.
	 */
	public void frameOut()
	{
		STATE state = getCurState();
		if ((state != STATE.NONE) && (state != STATE.DISP))
		{
			return;
		}
		setState(STATE.FRAME_OUT);
	}

	/**
	 *	表示のタスクを追加.
	 */
	public bool addFrameInTask(TaskSystem.Tasks tasks)
	{
		if (!isIdle())
		{
			return false;
		}
		// Any queued work is discarded before the new frame-in tasks are added.
		_taskQ.forceEnd();
		tasks.Add(
			new Task(
				() => { frameIn(); },
				() =>
				{
					// The first task starts the frame-in and waits for the start tweens to finish.
					return _player.isStartTweenerListEnded() ? TaskSystem.RESULT.SUCCESS : TaskSystem.RESULT.CONTINUE;
				},
				null
			)
		);
		tasks.Add(
			new Task(
				null,
				() =>
				{
					// The second task then waits for the machine to reach DISP, where isIdle is
					// true again.
					return isIdle() ? TaskSystem.RESULT.SUCCESS : TaskSystem.RESULT.CONTINUE;
				},
				null
			)
		);
		// Returns false without adding tasks when the panel is mid-animation.
		return true;
	}

	/**
	 *	非表示のタスクを追加.
	 */
	public bool addFrameOutTask(TaskSystem.Tasks tasks)
	{
		// Same guard as addFrameInTask; the waiting tasks here end once UNDISP is reached.
		if (!isIdle())
		{
			return false;
		}
		_taskQ.forceEnd();
		tasks.Add(
			new Task(
				() => { frameOut(); },
				() =>
				{
					return _player.isEndTweenerListEnded() ? TaskSystem.RESULT.SUCCESS : TaskSystem.RESULT.CONTINUE;
				},
				null
			)
		);
		tasks.Add(
			new Task(
				null,
				() =>
				{
					return isIdle() ? TaskSystem.RESULT.SUCCESS : TaskSystem.RESULT.CONTINUE;
				},
				null
			)
		);
		return true;
	}

	/**
	 *	終了処理.
	 */
	public virtual void end()
	{
		_taskQ.forceEnd();
	}
	#endregion

	#region 継承関数オーバーライド
	/**
	 * 初期化.
	 */
	protected virtual void Start()
	{
		// The player is needed by both the frame-in and frame-out tasks.
		Sys.assert(_player != null, "emblemTp is null.");
	}
	#endregion

	#region FSM
	/**
	 * Stateの取得.
	 */
	protected STATE getCurState()
	{
		return _fsm.getCurState<STATE>();
	}

	/**
	 * Stateの設定.
	 */
	protected void setState(STATE state)
	{
		_fsm.setState(state);
	}

	/**
	 * 現在選択中のキャラクター情報を取得する.
	 */
	protected PlayerCharacter getCurrentCharacter()
	{
		return _getCurCharacter();
	}

	/**
	 * ステートマシンの初期化.
	 */
	private void initFsm()
	{
		// Each entry's second argument is the state that next() moves to: FRAME_IN leads to DISP,
		// FRAME_OUT to UNDISP, and the others link to themselves.
		_fsm.init<STATE>(
			new Dictionary<STATE, FSMSystem.LinkedState<STATE>>()
			{
				{ STATE.NONE, new FSMSystem.LinkedState<STATE>(new FSMState(null, executeTaskQ, null), STATE.NONE) },
				{ STATE.FRAME_IN, new FSMSystem.LinkedState<STATE>(new FSMState(entryFrameIn, executeTaskQ, null), STATE.DISP) },
				{ STATE.DISP, new FSMSystem.LinkedState<STATE>(new FSMState(entryDisp, executeTaskQ, null), STATE.DISP) },
				{ STATE.FRAME_OUT, new FSMSystem.LinkedState<STATE>(new FSMState(entryFrameOut, executeTaskQ, null), STATE.UNDISP) },
				{ STATE.UNDISP, new FSMSystem.LinkedState<STATE>(new FSMState(entryUndisp, executeTaskQ, null), STATE.UNDISP) },
			}
		);
	}

	/**
	 * FrameIn開始.
	 */
	protected abstract void entryFrameIn(FSMSystem fsm);

	/**
	 * Disp開始.
	 */
	protected abstract void entryDisp(FSMSystem fsm);

	/**
	 * FrameOut開始.
	 */
	protected abstract void entryFrameOut(FSMSystem fsm);

	/**
	 * Undisp開始.
	 */
	protected abstract void entryUndisp(FSMSystem fsm);

	/**
	 * TaskQueueを更新.
	 */
	private FSMSystem.ACTION executeTaskQ(FSMSystem fsm)
	{
		_taskQ.execute();
		if (_taskQ.isEmpty == true)
		{
			// Example: in FRAME_IN, an update that finds the queue empty moves the machine to
			// DISP.
			fsm.next();
		}
		return FSMSystem.ACTION.NONE;
	}
	#endregion
}
