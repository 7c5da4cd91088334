/*
 * Shows and hides two tweened panels, one for a remaining-time readout and one for a collection
 * count. A panel is brought in by activating its object and playing its start tweens, and taken
 * out by playing its end tweens, after which a callback deactivates it. A three-state machine is
 * built in Start, begins in NO_DISP and is run from Update; each of its state handlers returns
 * ACTION.NONE.
 */
using UnityEngine;

public class EliminatorInfoController : MonoBehaviour
{
	public enum STATE
	{
		NO_DISP,
		ALL_DISP,
		DISP_TIME
	}

	[SerializeField]
	private TweenersPlayer _leftTimeObjectMtp;

	[SerializeField]
	private TweenersPlayer _collectObjectMtp;

	[SerializeField]
	private UILabel _labelLeftTime;

	[SerializeField]
	private UILabel _labelCurrentCollect;

	[SerializeField]
	private UILabel _labelMaxCollect;

	private FSMSystem _fsm = new FSMSystem();

	/// <summary>
	/// Does nothing while the object is active, which includes the time its end tweens are still
	/// playing, so a running frame-out is not restarted.
	/// </summary>
	public void frameInLeftTimeObejct()
	{
		if (!_leftTimeObjectMtp.gameObject.activeSelf)
		{
			_leftTimeObjectMtp.gameObject.SetActive(value: true);
			_leftTimeObjectMtp.playStartTweenerList();
		}
	}

	/// <summary>
	/// Only starts the end tweens; endFrameOutLeftTimeObject deactivates the object once they
	/// finish.
	/// </summary>
	public void frameOutLeftTimeObject()
	{
		if (_leftTimeObjectMtp.gameObject.activeSelf)
		{
			_leftTimeObjectMtp.playEndTweenerList();
		}
	}

	public void frameInCollectObejct()
	{
		if (!_collectObjectMtp.gameObject.activeSelf)
		{
			_collectObjectMtp.gameObject.SetActive(value: true);
			_collectObjectMtp.playStartTweenerList();
		}
	}

	public void frameOutCollectObject()
	{
		if (_collectObjectMtp.gameObject.activeSelf)
		{
			_collectObjectMtp.playEndTweenerList();
		}
	}

	/// <summary>
	/// Disabling the component here means Unity calls neither Start nor Update until something
	/// enables it. Hiding both panels lets the first frame-in call pass its activeSelf check.
	/// </summary>
	private void Awake()
	{
		base.enabled = false;
		_leftTimeObjectMtp.gameObject.SetActive(value: false);
		_collectObjectMtp.gameObject.SetActive(value: false);
	}

	private void Start()
	{
		Sys.assert(_leftTimeObjectMtp != null, "Left Time Object Mtp is null.");
		Sys.assert(_collectObjectMtp != null, "Collect Object Mtp is null.");
		Sys.assert(_labelLeftTime != null, "Label Left Time is null.");
		Sys.assert(_labelCurrentCollect != null, "Label Current Collect is null.");
		Sys.assert(_labelMaxCollect != null, "Label Max Collect is null.");
		// These end callbacks are what turn a finished frame-out into an inactive object, so they
		// are only in place after the component has been enabled and Start has run.
		_leftTimeObjectMtp.onEndTweenerFinished.Add(new EventDelegate(endFrameOutLeftTimeObject));
		_collectObjectMtp.onEndTweenerFinished.Add(new EventDelegate(endFrameOutCollectObject));
		initFsmSystem();
	}

	private void initFsmSystem()
	{
		_fsm.init(new System.Collections.Generic.Dictionary<STATE, FSMState>
		{
			{
				STATE.NO_DISP,
				new FSMState(null, executeNoDisp, null)
			},
			{
				STATE.ALL_DISP,
				new FSMState(null, executeAllDisp, null)
			},
			{
				STATE.DISP_TIME,
				new FSMState(null, executeTimeDisp, null)
			}
		});
		_fsm.setState(STATE.NO_DISP);
	}

	private void Update()
	{
		_fsm.execute();
	}

	private FSMSystem.ACTION executeNoDisp(FSMSystem fsm)
	{
		return FSMSystem.ACTION.NONE;
	}

	private FSMSystem.ACTION executeAllDisp(FSMSystem fsm)
	{
		return FSMSystem.ACTION.NONE;
	}

	private FSMSystem.ACTION executeTimeDisp(FSMSystem fsm)
	{
		return FSMSystem.ACTION.NONE;
	}

	private void updateLabels()
	{
	}

	/// <summary>
	/// Restores the inactive state that frameInLeftTimeObejct checks before it activates and tweens
	/// again.
	/// </summary>
	private void endFrameOutLeftTimeObject()
	{
		_leftTimeObjectMtp.gameObject.SetActive(value: false);
	}

	private void endFrameOutCollectObject()
	{
		_collectObjectMtp.gameObject.SetActive(value: false);
	}
}
