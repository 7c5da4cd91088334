/*
 * Shows an on-screen icon for an Eliminator together with its current sub-mission: time left, a
 * collect-progress gauge, a decoy-target marker and a tap-to-open info dialog. Several public
 * calls only queue Tasks on _taskQ, which Update() runs each frame after refreshing time and
 * progress, so their visual changes happen on later frames in call order. dispByMission() picks
 * the layout by mission type, and startIncGaugeBar() animates _dispGauge toward the mission's
 * value over _gaugeIncTime seconds. undisp() blocks further dispByMission() calls until isDisp is
 * set again, and losing followObj ends the icon.
 */
using System;

using UnityEngine;

public class CockpitIconEliminator : AbstractCockpitIcon {

	[SerializeField]	TweenersPlayer			_missionInfoMtp;
	[SerializeField]	TweenersPlayer			_targetDecoyIconMtp;
	[SerializeField]	UILabel					_missionTimeLabel;
	[SerializeField]	UILabel					_missionProgressLabel;
	[SerializeField]	UISprite				_missionIconSprite;
	[SerializeField]	UISprite				_missionGaugeSprite;
	[SerializeField]	UISprite				_missionGaugeFrameSprite;
	[SerializeField]	TweenersPlayer			_gaugeEffectMtp;
	[SerializeField]	float					_gaugeIncTime;
	[SerializeField]	CockpitIconEliminatorCell _cell;

	public	CockpitIconEliminatorCell	cell	{ get { return _cell; } }

	//==============================================================
	// @Params
	private Eliminator				_eliminator			= null;
	/// <summary>
	/// Deadline taken from the latest sub-mission passed to dispByMission() and formatted as
	/// remaining time every frame.
	/// </summary>
	private DateTime				_missionEndTime		= DateTime.MinValue;

	private SubMission				_subMission			= null;
	/// <summary>
	/// Gauge values are in the sub-mission's own units, not percent. _dispGauge is what is shown,
	/// _targetGauge is where the running animation stops, and _incGauge is its speed per second.
	/// </summary>
	private float					_dispGauge			= 0.0f;
	private float					_incGauge			= 0.0f;
	private float					_targetGauge		= 0.0f;

	private TaskQueue				_taskQ				= new TaskQueue();
	/// <summary>
	/// Set by setButtonEnable(); onClick() also needs an empty task queue.
	/// </summary>
	private bool					_clickable			= false;
	/// <summary>
	/// Cleared by undisp() and restored only through the isDisp setter; while it is false,
	/// dispByMission() does nothing.
	/// </summary>
	private bool					_isDisp				= true;
	public	bool					isDisp { set { _isDisp = value; } }

	//==============================================================
	public void init( GameObject followObj, GameMainScene scene, Eliminator eliminator ) {
		// Runs the base initialisation first, then gives the cell the same Eliminator. All mission
		// widgets and the decoy marker start hidden.
		init( scene, followObj );

		_eliminator = eliminator;

		_cell.init( eliminator );

		// 初期化
		setActiveAllObj( false );
		_targetDecoyIconMtp.gameObject.SetActive( false );
	}

	//==============================================================
	public void dispByMission( SubMission subMission ) {
		if( subMission == null ) {
			return;
		}

		if( !_isDisp ) {
			return;
		}

		// The stored sub-mission is replaced only when the uid differs, yet the close time is
		// always taken from the argument.
		if( _subMission == null ||
			_subMission.uid != subMission.uid ) {
			_subMission			= subMission;
		}

		_missionEndTime		= subMission.closeTime;

		disp();

		// The layout is applied in a queued Task during a later Update(). Everything is hidden
		// first and each type turns on its own parts. Only COLLECT shows the gauge, icon and
		// progress and hides the time, while WAIT_TIME and DEFEAT differ only in whether the
		// cell's icon label shows.
		_taskQ.add(
			new Task( () => {
				// Mission情報
				setActiveAllObj( false );

				// ミッション種別ごとのMission Info
				switch( _subMission.m.type ) {
					case MasterSubMission.TYPE.WAIT_TIME:
						_missionTimeLabel.gameObject.SetActive( true );
						_cell.dispIconLabel( false );
						_cell.dispEliminatorIcon();
						dispMissionInfo();
						break;
					case MasterSubMission.TYPE.DEFEAT:
						_missionTimeLabel.gameObject.SetActive( true );
						_cell.dispIconLabel( true );
						_cell.dispEliminatorIcon();
						dispMissionInfo();
						break;
					case MasterSubMission.TYPE.COLLECT:
						setActiveAllObj( true );
						_missionTimeLabel.gameObject.SetActive( false );
						_cell.dispIconLabel( false );
						_cell.dispEliminatorIcon();
						dispMissionInfo();
						updateMissionProgress();
						break;
					default:
						Sys.assert( false, "Unknown type. " + _subMission.m.type );
						break;
				}
			}
			)
		);
	}

	//==============================================================
	public override void undisp() {
		// base.undisp() runs at once, but the cell and mission info close through a queued Task,
		// after anything queued earlier.
		_isDisp = false;

		base.undisp();

		_taskQ.add(
			new Task( () => {
				_cell.undispEliminatorIcon();
				undispMissionInfo();
			}
			)
		);
	}

	//==============================================================
	public void dispTargetDecoyIcon() {
		// The decoy marker shows and hides through queued Tasks, keeping its order with the
		// mission display.
		_taskQ.add(
			new Task( () => {
				dispByTp( _targetDecoyIconMtp );
			}
			)
		);
	}

	//==============================================================
	public void undispTargetDecoyIcon() {
		_taskQ.add(
			new Task( () => {
				undispByTp( _targetDecoyIconMtp );
			}
			)
		);
	}

	//==============================================================
	public void startIncGaugeBar( SubMission subMission ) {
		// Only COLLECT missions have a gauge; other types return at once.
		if( subMission.m.type != MasterSubMission.TYPE.COLLECT ) {
			return;
		}

		if( _subMission == null ||
			_subMission.uid != subMission.uid ) {
			_subMission			= subMission;
		}
		
		// The increase is the mission value minus the truncated shown gauge, floored at zero so
		// the uint subtraction cannot wrap. With _dispGauge 50 and value 150 it is 100; with value
		// 40 it is 0 and nothing is queued.
		uint incValue = _subMission.value > (uint)_dispGauge ? _subMission.value - (uint)_dispGauge : 0;
		if( incValue <= 0 ) {
			return;
		}

		// Example: requireValue 200, _dispGauge 50, value 150 and _gaugeIncTime 2 give
		// _targetGauge 150 and _incGauge 50 per second, so the bar moves from 25% to 75% in about
		// two seconds. A non-positive duration is replaced by one second in the serialized field
		// itself.
		_targetGauge	= _dispGauge + incValue;
		if( _gaugeIncTime <= 0.0f ) {
			_gaugeIncTime = 1.0f;
		}
		_incGauge		= incValue / _gaugeIncTime;

		// executeIncGauge and exitIncGauge are handed to the queued Task, which Update() drives
		// through _taskQ.
		_taskQ.add(
			new Task(
				null,
				executeIncGauge,
				exitIncGauge
			)
		);
	}

	//==============================================================
	public string createMassageInfomationCtrl() {
		// Returns an empty string unless a COLLECT mission still has gauge to gain. Otherwise the
		// shown and target amounts become whole percents, 25 and 75 in the example above, and are
		// put into the localized GAUGE_INFO format.
		string message = string.Empty;
		if( _subMission == null ||
			_subMission.m.type != MasterSubMission.TYPE.COLLECT ) {
			return message;
		}

		uint incValue = _subMission.value > (uint)_dispGauge ? _subMission.value - (uint)_dispGauge : 0;
		if( incValue <= 0 ) {
			return message;
		}

		var masterLocale = SingletonBase< DataManager >.getInstance().masterLocale;
		double current		= exChangePercent( _dispGauge );
		double target		= exChangePercent( (float)_subMission.value );

		message = string.Format( masterLocale.get(LocaleDef.ELIMINATOR.GAUGE_INFO).msg, current, target );

		return message;
	}
	
	//==============================================================
	public void setButtonEnable( bool isEnabled ) {
		_clickable = isEnabled;
	}

	//==============================================================
	public void onClick() {
		// A tap counts only when the button is enabled and no Task is pending, so the dialog
		// cannot open during a queued display change or gauge animation. The dialog itself runs as
		// another queued Task.
		UIInteractionUtils.clickIconButtonProc(
			() => { return _clickable && _taskQ.isEmpty; },
			() => {
				IconInfoDialogParam param = new IconInfoDialogParam( scene, _eliminator, _subMission, _eliminator.isSeal );
				_taskQ.add( new GameMainWaitDialogTask( param ) );
			},
			null,
			SoundDef.SE_COMMON.TAP,
			SoundDef.SE_COMMON.INVALID_BTN2,
			SoundDef.SE_COMMON.INVALID_BTN2
		);
	}
	
	//==============================================================
	protected override void Start() {
		Sys.assert( _missionInfoMtp != null,		"Mission Info Mtp is null." );
		Sys.assert( _targetDecoyIconMtp != null,	"Target Decoy Icon Mtp is null." );
		Sys.assert( _missionTimeLabel != null,		"Mission Time Label is null." );
		Sys.assert( _missionProgressLabel != null,	"Mission Progress Label is null." );
		Sys.assert( _missionIconSprite != null,		"Mission Icon Sprite is null." );
		Sys.assert( _missionGaugeSprite != null,	"Mission Gauge Sprite is null." );
		Sys.assert( _missionGaugeFrameSprite != null, "Mission Gauge Frame Sprite is null." );

		base.Start();
		
		// When their end animation finishes, the decoy marker and the mission info hide
		// themselves, completing what undispByTp() starts.
		_targetDecoyIconMtp.onEndTweenerFinished.Add( new EventDelegate( () => { _targetDecoyIconMtp.gameObject.SetActive( false ); } ) );
		_missionInfoMtp.onEndTweenerFinished.Add( new EventDelegate( () => { _missionInfoMtp.gameObject.SetActive( false ); } ) );
	}
	
	//==============================================================
	protected override void Update() {
		// When followObj is null, the icon ends and nothing else runs this frame.
		if( followObj == null ) {
			end();
			return;
		}
		
		base.Update();
		
		// Progress is rewritten from _dispGauge every frame before the queue runs, so during a
		// gauge animation both this and executeIncGauge set the bar and label.
		updateMissionTime();
		updateMissionProgress();

		_taskQ.execute();
	}

	//==============================================================
	protected override void onEnd() {
		// The queue is ended before the base clean-up.
		_taskQ.end();

		base.onEnd();
	}

	//==============================================================
	private void dispMissionInfo() {
		dispByTp( _missionInfoMtp );
	}

	//==============================================================
	private void undispMissionInfo() {
		undispByTp( _missionInfoMtp );
	}

	//==============================================================
	private void dispByTp( TweenersPlayer tp ) {
		// A show starts only after any earlier start animation has ended, so repeated calls do not
		// restart it midway.
		if( tp.isStartTweenerListEnded() ) {
			tp.gameObject.SetActive( true );
			tp.playStartTweenerList();
		}
	}

	//==============================================================
	private void undispByTp( TweenersPlayer tp ) {
		// A hide starts only when the object is active and no end animation is still running.
		if( tp.isEndTweenerListEnded() &&
			tp.gameObject.activeSelf ) {
			tp.playEndTweenerList();
		}
	}

	//==============================================================
	private void setActiveAllObj( bool active ) {
		_missionGaugeSprite.gameObject.SetActive( active );
		_missionGaugeFrameSprite.gameObject.SetActive( active );
		_missionIconSprite.gameObject.SetActive( active );
		_missionProgressLabel.gameObject.SetActive( active );
		_missionTimeLabel.gameObject.SetActive( active );
	}

	//==============================================================
	private void updateMissionProgress() {
		if( _subMission == null ) {
			return;
		}

		var masterLocale = SingletonBase< DataManager >.getInstance().masterLocale;
		// A requireValue of 0 gives a ratio of 0 instead of dividing by zero. The ratio is not
		// capped at 1 here, unlike in executeIncGauge.
		float gaugeRatio	= _subMission.requireValue != 0 ? _dispGauge / _subMission.requireValue : 0.0f;
		double typeValue	= exChangePercent( _dispGauge );

		_missionGaugeSprite.gameObject.transform.SetLocalScaleX( gaugeRatio );
		
		_missionProgressLabel.text = typeValue + masterLocale.get(LocaleDef.COMMON.PERCENT).msg;
	}

	//==============================================================
	private void updateMissionTime() {
		_missionTimeLabel.text = UIFormat.formatRemainingTime( _missionEndTime );
	}

	//==============================================================
	private void setGaugeBar( float gaugeRatio ) {
		_missionGaugeSprite.transform.SetLocalScaleX( gaugeRatio );
	}

	//==============================================================
	private TaskSystem.RESULT executeIncGauge() {
		// Speed is capped at requireValue per second, and a requireValue of zero makes the Task
		// report SUCCESS at once.
		float delta	= _incGauge;
		float max	= _subMission.requireValue;

		if( delta > max ) {
			delta	= max;
		}

		if( max == 0 ) {
			return TaskSystem.RESULT.SUCCESS;
		}

		// Advances by speed times frame time. The bar and label are capped at 100%, but _dispGauge
		// is not capped until it passes _targetGauge; then it is snapped back and SUCCESS
		// returned, with FAILED returned on the frames before that.
		_dispGauge	+= delta * Time.deltaTime;
		float gaugeRatio = _dispGauge / max;
		if( gaugeRatio >= 1.0f ) {
			gaugeRatio	= 1.0f;
		}
		setGaugeBar( gaugeRatio );
		
		var masterLocale	= SingletonBase< DataManager >.getInstance().masterLocale;
		_missionProgressLabel.text	= System.Math.Floor( gaugeRatio * 100 ) + masterLocale.get(LocaleDef.COMMON.PERCENT).msg;

		if( _dispGauge >= _targetGauge ) {
			_dispGauge	= _targetGauge;
			return TaskSystem.RESULT.SUCCESS;
		}

		return TaskSystem.RESULT.FAILED;
	}

	//==============================================================
	private void exitIncGauge() {
		_gaugeEffectMtp.playStartTweenerList();
	}

	//==============================================================
	private double exChangePercent( float changeValue ) {
		// Converts a gauge amount to a percent rounded down: 50 of 199 gives 25.1, shown as 25,
		// and a requireValue of 0 gives 0. It reads _subMission, so callers must have one.
		float ratio	= _subMission.requireValue != 0 ? changeValue / _subMission.requireValue : 0.0f;
		double typeValue	= System.Math.Floor( ratio * 100 );

		return typeValue;
	}
}
