/*
 * Shows a weighted roulette of dungeon random events, spins it to an outcome fixed before it
 * opens, and then plays a positive or negative result effect. A state machine stepped from Update
 * runs the phases. CONNECT builds the wheel and the list, waits for the start button, then runs
 * the queued API request. ACCELERATE, DECELERATE, INI_STOP and STOP turn _objParent by _animSpeed
 * degrees per frame. EFFECT plays the result sound and effect, with endDialog as the effect's
 * callback. Start and cancel exclude each other through _isStartDisp and _isCanceled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class MonolithRoulette : AbstractDialog<MonolithRouletteDialogParam>
{
	/// <summary>
	/// Phases of the spin; initDialog registers handlers for every phase after START.
	/// </summary>
	private enum STATE
	{
		START,
		CONNECT,
		ACCELERATE,
		DECELERATE,
		INI_STOP,
		STOP,
		EFFECT
	}

	/// <summary>
	/// One wheel slice: its position in eventList, its share of the circle from 0 to 1, and its
	/// event. fillAmount is writable so adjustPiece can resize the slice.
	/// </summary>
	public class PieceData
	{
		private uint _index;
		private float _fillAmount;
		private MasterDungeonRandomEvent _randomEvent;

		public PieceData(uint index, float fillAmount, MasterDungeonRandomEvent randomEvent)
		{
			_index = index;
			_fillAmount = fillAmount;
			_randomEvent = randomEvent;
		}

		public uint index { get { return _index; } }
		public float fillAmount { get { return _fillAmount; } set { _fillAmount = value; } }
		public MasterDungeonRandomEvent randomEvent { get { return _randomEvent; } }
	}

	/// <summary>
	/// One row of the event list: the event and the turn count taken from eventsParams, 0 when none
	/// is given.
	/// </summary>
	public class CellData
	{
		private uint _turn;
		private MasterDungeonRandomEvent _randomEvent;

		public CellData(MasterDungeonRandomEvent randomEvent, uint turn = 0)
		{
			_turn = turn;
			_randomEvent = randomEvent;
		}

		public uint turn { get { return _turn; } }
		public MasterDungeonRandomEvent randomEvent { get { return _randomEvent; } }
	}

	public const uint EVENT_NEGA = (uint)MasterDungeonRandomEvent.SELECTION.NEGA;

	/// <summary>
	/// Defaults for the serialized tuning fields below. Speeds are degrees added to the Z angle per
	/// frame. ADD_SPEED, LESS_SPEED and STOP_LESS_SPEED are changes per second, and BORDER_SPEED
	/// and STOP_SPEED become per-frame thresholds once multiplied by Time.deltaTime.
	/// </summary>
	private const float ADD_SPEED = 16.0f;
	private const float LESS_SPEED = 0.18f;
	private const float STOP_LESS_SPEED = 0.05f;
	private const float BORDER_SPEED = -0.1f;
	private const float STOP_SPEED = -4.0f;
	/// <summary>
	/// Keeps the random stop point at least this many degrees inside the edges of the decided
	/// slice.
	/// </summary>
	private const float STOP_ANGLE_MARGIN = 3.0f;

	/// <summary>
	/// Result effect path per outcome, keyed by whether the decided event is negative.
	/// </summary>
	private static readonly Hashtable RESULT_EFF_PREFAB_TABLE = new Hashtable
	{
		{ true,  "ef_f_monoris/ef_f_monoris_nega" },
		{ false, "ef_f_monoris/ef_f_monoris_posi" },
	};

	/// <summary>
	/// Seconds the wheel spends speeding up before it starts to slow down; init asserts it is above
	/// zero.
	/// </summary>
	[SerializeField]
	private float _startAttenuationTime = 60.0f;

	[SerializeField]
	private TweenersPlayer[] _startTweenPlayer = null;

	[SerializeField]
	private GameObject _objParent = null;

	[SerializeField]
	private GameObject _redCircle = null;

	[SerializeField]
	private GameObject _blueCircle = null;

	[SerializeField]
	private GameObject _root = null;

	[SerializeField]
	private float _effWaitTime = 0.25f;

	[SerializeField]
	private UILabel _labelDesc = null;

	[SerializeField]
	private TweenersPlayer _confirmDialogTpl = null;

	[SerializeField]
	private UIButtonCustom _startButton = null;

	[SerializeField]
	private UIButtonCustom _cancelButton = null;

	[SerializeField]
	private UIScrollView _scrollView = null;

	[SerializeField]
	private UIGrid _grid = null;

	[SerializeField]
	private TweenersPlayer _rotateTpl = null;

	[SerializeField]
	private GameObject _cellprefab = null;

	[SerializeField]
	private float _addSpeed = ADD_SPEED;

	[SerializeField]
	private float _lessSpeed = LESS_SPEED;

	[SerializeField]
	private float _stopLessSpeed = STOP_LESS_SPEED;

	[SerializeField]
	private float _borderSpeed = BORDER_SPEED;

	[SerializeField]
	private float _stopSpeed = STOP_SPEED;

	/// <summary>
	/// Smallest share of the circle a slice keeps after adjustPiece; 0.1 is 36 degrees.
	/// </summary>
	[SerializeField]
	private float _minFillAmount = 0.1f;

	private float _animCnt = 0.0f;
	/// <summary>
	/// Step in degrees added to the wheel's Z angle each frame; it is negative while spinning, so
	/// the angle decreases.
	/// </summary>
	private float _animSpeed = 0.0f;
	private float _effWait = 0.0f;
	/// <summary>
	/// Angle half a turn before _stopAngle, where the slow final approach begins.
	/// </summary>
	private float _iniStopAngle = 0.0f;
	private float _stopAngle = 0.0f;
	/// <summary>
	/// Z angle at which the last tick sound played; playRotateSE compares it with the current
	/// angle.
	/// </summary>
	private float _setAngle = 360.0f;

	private GameObject _resultEffPrefab = null;

	/// <summary>
	/// Spin phase machine; initDialog sets it up and Update steps it once per frame.
	/// </summary>
	private FSMSystem _state = new FSMSystem();

	/// <summary>
	/// Holds the random-event API request; entryConnect fills it, but it only runs after start is
	/// confirmed.
	/// </summary>
	private TaskQueue _networkTaskQ = new TaskQueue();

	/// <summary>
	/// Set once start is confirmed; this lets executeConnect proceed and makes cancel do nothing.
	/// </summary>
	private bool _isStartDisp = false;

	private bool _isEndGetDialog = false;

	/// <summary>
	/// Whether the decided event is negative; it picks the result sound in executeEffect.
	/// </summary>
	private bool _isNega = false;

	/// <summary>
	/// Set once cancel is confirmed; after that, start clicks do nothing.
	/// </summary>
	private bool _isCanceled = false;

	/// <summary>
	/// The guard passed to clickDecideButtonProc lets the action run only while start is
	/// unconfirmed. Confirming disables both buttons, closes the confirm panel and sets
	/// _isStartDisp, which releases executeConnect to send the request.
	/// </summary>
	public void onClickStart()
	{
		if (_isCanceled)
		{
			return;
		}

		UIInteractionUtils.clickDecideButtonProc(
			() => !_isStartDisp,
			() =>
			{
				_isStartDisp = true;
				setEnableButtons(false, false);
				_confirmDialogTpl.playEndTweenerList();
				if (param.onClickStartCB != null)
				{
					param.onClickStartCB();
				}
			});
	}

	/// <summary>
	/// Ignored once start is confirmed. Cancelling closes the whole dialog at once without
	/// spinning, then runs onClickCancelCB.
	/// </summary>
	public void onClickCancel()
	{
		if (_isStartDisp)
		{
			return;
		}

		UIInteractionUtils.clickCancelButtonProc(
			() => !_isCanceled,
			() =>
			{
				_isCanceled = true;
				_confirmDialogTpl.playEndTweenerList();
				setEnableButtons(false, false);
				endDialog();
				if (param.onClickCancelCB != null)
				{
					param.onClickCancelCB();
				}
			});
	}

	/// <summary>
	/// Registers the handlers for each phase and enters CONNECT, whose entry handler builds the
	/// wheel; START has no handlers.
	/// </summary>
	protected override IEnumerator initDialog()
	{
		_state.init(new Dictionary<STATE, FSMState>() {
		  { STATE.START,		new FSMState() },
		  { STATE.CONNECT, 	new FSMState(entryConnect,		executeConnect,		null) },
		  { STATE.ACCELERATE,	new FSMState(null,				executeAccelerate,	null) },
		  { STATE.DECELERATE,	new FSMState(null,				executeDecelerate,	null) },
		  { STATE.INI_STOP,	new FSMState(null,				executeIniStop,		null) },
		  { STATE.STOP,		new FSMState(null,				executeStop,		null) },
		  { STATE.EFFECT,		new FSMState(null,				executeEffect,		null) }
		});

		_state.setState(STATE.CONNECT);

		yield break;
	}

	private void Update()
	{
		_state.execute();
	}

	/// <summary>
	/// Builds the wheel and the event list from the master events. Each slice's share is its weight
	/// over the total weight: weights 1, 3 and 6 give 0.1, 0.3 and 0.6, or 36, 108 and 216 degrees.
	/// With a total weight of zero every share is 0/0. Slices are laid out in eventList order, each
	/// rotated to the sum of the angles before it.
	/// </summary>
	private void init(MasterDungeonRandomEvent[] eventList, int decideEventIndex, Hashtable eventParams)
	{
		Sys.assert(_startTweenPlayer != null, "startTweenPlayer is null.");
		Sys.assert(_startAttenuationTime > 0.0f, "startAttenuationTime is under zero.");
		Sys.assert(_objParent != null, "objParent is null.");
		Sys.assert(_redCircle != null, "redCircle is null.");
		Sys.assert(_blueCircle != null ,"blueCircle is null.");
		Sys.assert(_root != null, "root is null.");
		Sys.assert(_effWaitTime > 0.0f, "effWaitTime is under zero.");
		Sys.assert(_labelDesc != null, "labelDesc is null.");
		Sys.assert(_confirmDialogTpl != null, "confirmDialogTpl is null.");
		Sys.assert(_startButton != null, "startButton is null.");
		Sys.assert(_cancelButton != null, "cancelButton is null.");
		Sys.assert(_scrollView != null, "scrollView is null.");
		Sys.assert(_grid != null, "grid is null.");
		Sys.assert(_rotateTpl != null, "rotateTpl is null.");
		Sys.assert(_cellprefab != null, "cellprefab is null.");

		// 配置イベントの順番に演出配置
		uint index = 0;
		uint weight = 0;
		List<PieceData> pieceDataList = new List<PieceData>();

		uint uniquIndex = 0;

		foreach (MasterDungeonRandomEvent randomEvent in eventList)
		{
			weight += randomEvent.weight;
		}

		foreach (MasterDungeonRandomEvent randomEvent in eventList)
		{
			float fillAmount = (float)randomEvent.weight / (float)weight;
			pieceDataList.Add(new PieceData(uniquIndex, fillAmount, randomEvent));
			uniquIndex++;
		}

		// adjustPiece returns the slices in their original order. Because of that, the running
		// index in the loop below still matches positions in eventList and decideEventIndex.
		List<PieceData> adjustPieceDataList = adjustPiece(pieceDataList);

		float nowAngle = 0.0f;

		// ルーレットを作成する
		foreach (PieceData pieceData in adjustPieceDataList)
		{
			float fillAmount = pieceData.fillAmount;
			float endAngle = 360.0f * fillAmount;
			bool isNega = pieceData.randomEvent.selection == (uint)MasterDungeonRandomEvent.SELECTION.NEGA;

			// Negative events use the red circle and the others the blue one; the UISprite fill
			// set below trims the circle to this slice.
			GameObject objPiece = Instantiate(isNega ? _redCircle : _blueCircle) as GameObject;
			MonolithRouletteCircle circle = objPiece.GetComponent<MonolithRouletteCircle>();
			// The jewel sits at half the slice angle, offset by 180 degrees, inside the circle's
			// own rotation.
			circle.setJewel(endAngle * 0.5f + 180.0f, isNega, pieceData.randomEvent);
			objPiece.transform.SetEulerAnglesZ(nowAngle);

			// 決定した番号だったら演出のIniStopと詳細決定とEffectの取得
			if (index == decideEventIndex)
			{
				_isNega = isNega;
				float begAngle = nowAngle;
				float iniEndAngle = nowAngle + endAngle;
				// The stop angle is 360 minus a random point kept STOP_ANGLE_MARGIN degrees inside
				// the slice. For a slice from 90 to 150 degrees the point falls between 93 and
				// 147; a point of 120 gives _stopAngle 240.
				_stopAngle = 360.0f - Random.Range(begAngle + STOP_ANGLE_MARGIN, iniEndAngle - STOP_ANGLE_MARGIN);

				// iniStopAngle
				float iniStopAngle = _stopAngle + 180.0f;
				// Half a turn earlier along the spin: 240 + 180 = 420 wraps to 60, so INI_STOP
				// ends 180 degrees of turning before STOP does.
				_iniStopAngle = (iniStopAngle > 360.0f) ? (iniStopAngle - 360.0f) : iniStopAngle;

				ResourceManager resourceMgr = SingletonBaseWithGameObject<ResourceManager>.getInstance();
				// Loads the positive or negative result effect that executeEffect emits later.
				if (!resourceMgr.tryGetResource(PathDef.PACK_TYPE.EFF, RESULT_EFF_PREFAB_TABLE[isNega] as string, out _resultEffPrefab))
				{
				}
			}

			nowAngle += endAngle;

			UISprite uiSprite = objPiece.GetComponent<UISprite>();
			uiSprite.fillAmount = fillAmount;
			objPiece.transform.SetParent(_objParent.transform, false);

			index++;
		}

		// Fills the scrolling event list from the same events, in eventList order before sorting.
		createEventList(eventList, eventParams);
	}

	/// <summary>
	/// Runs once on entering CONNECT. It builds the wheel and the list, plays the opening tweens,
	/// and queues the API request with a 0.8-second wait task without running it yet.
	/// </summary>
	private void entryConnect(FSMSystem fsm)
	{
		init(param.eventList, param.decideEventIndex, param.eventsParams);
		playStartAnim();
		_networkTaskQ.add(
			new NetworkApiTask(
				param.api,
				new WaitTimeTask(0.8f)
			)
		);
	}

	/// <summary>
	/// Waits for start, then runs the queued task each frame and moves to the next phase once the
	/// queue is empty.
	/// </summary>
	private FSMSystem.ACTION executeConnect(FSMSystem fsm)
	{
		if (!_isStartDisp)
		{
			return FSMSystem.ACTION.NONE;
		}

		_networkTaskQ.execute();

		if (_networkTaskQ.isEmpty) 
		{
			fsm.next();
		}

		return FSMSystem.ACTION.NONE;
	}

	/// <summary>
	/// Speeds the wheel up: each frame the step becomes _addSpeed * deltaTime degrees more
	/// negative, e.g. 16 * 0.02 = 0.32 more per frame at 50 fps. After _startAttenuationTime
	/// seconds it hands over at once. The rotation tween restarts whenever it has finished.
	/// </summary>
	private FSMSystem.ACTION executeAccelerate(FSMSystem fsm)
	{
		if (!_isStartDisp)
		{
			return FSMSystem.ACTION.NONE;
		}

		if (_isEndGetDialog)
		{
			_state.setState(STATE.ACCELERATE); 
		}

		_animCnt += Time.deltaTime;

		if (_animCnt > _startAttenuationTime)
		{
			fsm.next();
			return FSMSystem.ACTION.CONTINUE;
		}

		if (_rotateTpl.isStartTweenerListEnded() && _rotateTpl.isWaitTweenerListEnded())
		{
			_rotateTpl.playStartTweenerList();
		}

		_animSpeed -= _addSpeed * Time.deltaTime;

		_objParent.transform.AddEulerAnglesZ(_animSpeed);

		playRotateSE();

		return FSMSystem.ACTION.NONE;
	}

	/// <summary>
	/// Slows the wheel by _lessSpeed * deltaTime per frame until the step rises above _stopSpeed *
	/// deltaTime. At deltaTime 0.02 the threshold is -0.08 degrees per frame and each frame adds
	/// 0.0036. With the default values that threshold lies below the _borderSpeed check, so the
	/// slowdown applies on every frame of this phase.
	/// </summary>
	private FSMSystem.ACTION executeDecelerate(FSMSystem fsm)
	{
		if (_animSpeed > _stopSpeed * Time.deltaTime)
		{
			fsm.next();
			return FSMSystem.ACTION.CONTINUE;
		}

		_animSpeed += ((_animSpeed <= _borderSpeed * Time.deltaTime) ? (_lessSpeed * Time.deltaTime) : 0.0f);

		_objParent.transform.AddEulerAnglesZ(_animSpeed);

		playRotateSE();

		return FSMSystem.ACTION.NONE;
	} 

	/// <summary>
	/// Turns at the fixed step _stopSpeed * deltaTime until the next step would cross
	/// _iniStopAngle, then hands over without moving on that frame.
	/// </summary>
	private FSMSystem.ACTION executeIniStop(FSMSystem fsm)
	{
		_animSpeed = _stopSpeed * Time.deltaTime;

		if (isPassAngle(_iniStopAngle))
		{
			fsm.next();
			return FSMSystem.ACTION.CONTINUE;
		}

		_objParent.transform.AddEulerAnglesZ(_animSpeed);

		playRotateSE();

		return FSMSystem.ACTION.NONE;
	}

	/// <summary>
	/// Slows by _stopLessSpeed * deltaTime only while the step is at or below _borderSpeed *
	/// deltaTime. With the default values the step stays negative, so the wheel keeps turning until
	/// it would cross _stopAngle. It then snaps exactly onto _stopAngle, plays the stop sound and
	/// ends the rotation tween.
	/// </summary>
	private FSMSystem.ACTION executeStop(FSMSystem fsm)
	{
		_animSpeed += ((_animSpeed <= _borderSpeed * Time.deltaTime) ? (_stopLessSpeed * Time.deltaTime) : 0.0f);

		if (isPassAngle(_stopAngle))
		{
			_objParent.transform.SetEulerAnglesZ(_stopAngle);
			SoundManager soundMgr = SingletonBaseWithGameObject<SoundManager>.getInstance();
			soundMgr.playSE(SoundDef.SE_DUNGEON.MONOLITH_ITEM_01);

			_rotateTpl.playEndTweenerList();

			fsm.next();
			return FSMSystem.ACTION.CONTINUE;
		}

		_objParent.transform.AddEulerAnglesZ(_animSpeed);

		playRotateSE();

		return FSMSystem.ACTION.NONE;
	}

	/// <summary>
	/// Waits _effWaitTime seconds after the stop, then plays the result sound and emits the result
	/// effect under _root with endDialog as its callback.
	/// </summary>
	private FSMSystem.ACTION executeEffect(FSMSystem fsm)
	{
		_effWait += Time.deltaTime;

		if (_effWait < _effWaitTime)
		{
			return FSMSystem.ACTION.NONE;
		}

		SoundManager soundMgr = SingletonBaseWithGameObject<SoundManager>.getInstance();
		soundMgr.playSE(_isNega ?
		                SoundDef.SE_DUNGEON.EFF_MONOLITH_DETERMINATION_NEGA :
		                SoundDef.SE_DUNGEON.EFF_MONOLITH_DETERMINATION_POSI);

		EffectManager effCreateMgr = SingletonBaseWithGameObject<EffectManager>.getInstance();
		effCreateMgr.emit(_resultEffPrefab, _root.transform, null, endDialog);

		fsm.next();
		return FSMSystem.ACTION.CONTINUE;
	}

	private void playStartAnim()
	{
		foreach (TweenersPlayer tweenPlayer in _startTweenPlayer)
		{
			tweenPlayer.playStartTweenerList();
		}
	}

	/// <summary>
	/// Closes the dialog by playing its end tweens; both cancel and the result effect call it.
	/// </summary>
	private void endDialog()
	{
		player.playEndTweenerList();
	}

	/// <summary>
	/// Tells whether this frame's step from the current Z angle passes passAngle. All values are
	/// shifted so the step ends at 0 and starts at -_animSpeed, and the target is wrapped once past
	/// 360. Example: z 2, step -4 and passAngle 359 give start 4, end 0 and target 361, wrapped to
	/// 1, so true. Only a negative step can match; a positive step always gives false.
	/// </summary>
	private bool isPassAngle(float passAngle)
	{
		float begAngle = _objParent.transform.eulerAngles.z;
		float endAngle = begAngle + _animSpeed;
		float target = passAngle;
		float difference = -endAngle;
		begAngle += difference;
		endAngle += difference;
		target += difference;

		if (target >= 360.0f)
		{
			target -= 360.0f;
		}

		if (begAngle >= target && endAngle <= target)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Fills the grid with one cell per event. Turn counts come from eventParams, whose keys must
	/// be int event indexes, and are parsed as uint; events with no entry get 0. The final order is
	/// selection descending, then dispLevel ascending. OrderByDescending/ThenBy is stable, so
	/// remaining ties keep the order from Array.Sort.
	/// </summary>
	private void createEventList(MasterDungeonRandomEvent[] eventList, Hashtable eventParams)
	{
		MasterDungeonRandomEvent[] monolithEventList = new MasterDungeonRandomEvent[eventList.Length];
		eventList.CopyTo(monolithEventList, 0);
		CellData[] sortedEventList = new CellData[eventList.Length];
		int index = 0;
		foreach (MasterDungeonRandomEvent randomEvent in monolithEventList)
		{
			uint turn = 0;

			if (eventParams.ContainsKey(index))
			{
				turn = uint.Parse(eventParams[index].ToString());
			}

			CellData cell = new CellData(randomEvent, turn);

			sortedEventList[index] = cell;
			index++;
		}

		System.Array.Sort(sortedEventList, (CellData a, CellData b) => {
			return (int)(b.randomEvent.selection - a.randomEvent.selection);
		});

		List<CellData> cellList = new List<CellData>();
		cellList.AddRange(sortedEventList);
		IOrderedEnumerable<CellData> sortList = cellList.OrderByDescending(p => p.randomEvent.selection).ThenBy(p => p.randomEvent.dispLevel);

		// Removes earlier cells so a repeated call does not stack rows.
		_grid.transform.DestroyChildrenWithDetach();

		foreach (CellData data in sortList)
		{
			GameObject cell = Instantiate(_cellprefab) as GameObject;
			cell.SetActive(true);
			MonolithRouletteCell monolithCell = cell.GetComponent<MonolithRouletteCell>();
			CellData setData = new CellData(data.randomEvent, data.turn);
			monolithCell.setData(setData);
			cell.transform.SetParent(_grid.transform, false);

			BoxCollider boxCollider = cell.GetComponent<BoxCollider>();
			// Moves each cell down by half its collider height before the grid lays the cells out.
			cell.transform.SetLocalPosY(cell.transform.localPosition.y - boxCollider.size.y * 0.5f);
		}
		_grid.Reposition();
	}

	/// <summary>
	/// Raises every slice below _minFillAmount to that minimum and takes the added total evenly
	/// from the other slices, so the shares still sum to 1. Sorting by share, compared as whole
	/// percents, makes the small slices come first, before the first larger slice divides the
	/// deficit. With a minimum of 0.1, shares 0.05, 0.35 and 0.6 become 0.1, 0.325 and 0.575.
	/// </summary>
	private List<PieceData> adjustPiece(List<PieceData> inPieceDataList)
	{
		List<PieceData> pieceDataList = inPieceDataList;
		pieceDataList.Sort(
			(PieceData a, PieceData b) => {
				return (int)(a.fillAmount * 100.0f) - (int)(b.fillAmount * 100.0f);
			}
		);

		uint lowAmountNumber = 0;
		bool isCalcSubtractFlag = false;
		float subtractAmount = 0.0f;

		foreach (PieceData pieceData in pieceDataList)
		{
			if (pieceData.fillAmount < _minFillAmount)
			{
				subtractAmount += _minFillAmount - pieceData.fillAmount;
				pieceData.fillAmount = _minFillAmount;
				lowAmountNumber++;
			}
			else
			{
				if (!isCalcSubtractFlag)
				{
					isCalcSubtractFlag = true;
					// Runs once, on the first slice at or above the minimum: the deficit becomes a
					// share for each remaining slice, e.g. 0.05 / 2 = 0.025.
					subtractAmount /= (pieceDataList.Count - lowAmountNumber);
				}

				pieceData.fillAmount -= subtractAmount;
			}
		}

		// Restores eventList order in the same list object; init relies on this to match
		// decideEventIndex.
		pieceDataList.Sort((PieceData a, PieceData b) =>
		{
			return (int)(a.index - b.index);
		});

		return pieceDataList;
	}

	/// <summary>
	/// Plays a tick after each 120 degrees of turning. Because the angle decreases, 360 is added to
	/// _setAngle after a wrap to keep it above the current angle. Example: a tick plays at 119 and
	/// the angle wraps to 359, so _setAngle becomes 479; the next tick plays once the angle drops
	/// below 359.
	/// </summary>
	private void playRotateSE()
	{
		float nowAngle = _objParent.transform.eulerAngles.z;
		if (_setAngle - nowAngle <= 0)
		{
			_setAngle += 360.0f;
		}

		if (_setAngle - nowAngle > 120)
		{
			SoundManager soundMgr = SingletonBaseWithGameObject<SoundManager>.getInstance();
			soundMgr.playSE(SoundDef.SE_DUNGEON.MONOLITH_ITEM_01);
			_setAngle = nowAngle;
		}
	}

	private void setEnableButtons(bool startButtonActive, bool cancelButtonActive)
	{
		_startButton.isEnabled = startButtonActive;
		_cancelButton.isEnabled = cancelButtonActive;
	}
}
