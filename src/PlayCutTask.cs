/*
 * Plays an AbstractCut as a task and finishes when the cut reports its end. init runs the optional
 * play-init callback, starts playback on the base layer between startPoint and endPoint with the
 * configured flags, then runs the optional init callback, so those properties must be set before
 * init. Each update advances the cut, runs tasks added through addTasks and, when the cut asks for
 * it, eases the cut's speed toward the scene's cut speed. end force-ends the added tasks and then
 * calls the end callback.
 */
using System;

public class PlayCutTask : ITask {
	//--------------------------------------------------------------
	protected const int BASE_ANIM_LAYER = 0;
	protected const float CUT_SPEED_INTERPOLATION_RATE = 0.5f;		// 0で前回の値,1で今フレームの値.

	//--------------------------------------------------------------

	private AbstractCut _cut = null;

	private System.Action _playInit = null;
	private System.Action _init = null;
	private System.Action _end = null;

	private bool _isEnd = false;

	private bool _isEnableTimeCount = false;
	private bool _isEnableForceEndPoint = false;
	private float _startPoint = 0f;
	private float _endPoint = 1f;

	private TaskQueue _taskQ = new TaskQueue();

	//--------------------------------------------------------------

	public PlayCutTask(
		AbstractCut cut
		,System.Action playInit = null
		,System.Action init = null
		,System.Action end = null
		)
	{
		Sys.assert( !(cut == null), "cut is null." );
		_cut = cut;

		_playInit = playInit;
		_init = init;
		_end = end;
	}

	//--------------------------------------------------------------

	public bool isEnableTimeCount
	{
		get { return _isEnableTimeCount; }
		set { _isEnableTimeCount = value; }
	}

	public bool isEnableForceEndPoint
	{
		get { return _isEnableForceEndPoint; }
		set { _isEnableForceEndPoint	= value; }
	}

	public float startPoint
	{
		get { return _startPoint; }
		set { _startPoint = value; }
	}

	public float endPoint
	{
		get { return _endPoint; }
		set { _endPoint = value; }
	}

	//--------------------------------------------------------------

	protected AbstractCut cut
	{
		get { return _cut; }
	}

	//--------------------------------------------------------------
	public void init()
	{
		if( _playInit != null ) _playInit();
		playCut();
		if( _init != null ) _init();
	}

	public TaskSystem.RESULT update()
	{
		_cut.update();
		_taskQ.execute();

		// カット速度の補間.
		if( _cut.isCalcCutSpeed() ) _cut.changeSpeed( calcCutSpeed() );

		// Set by onEnd, the finish callback handed to the cut. It is checked after this frame's
		// cut and queue updates, so both still run on the finishing frame.
		if( _isEnd ) {
			return TaskSystem.RESULT.SUCCESS;
		}
		return TaskSystem.RESULT.RUNNING;
	}

	public void end()
	{
		_taskQ.forceEnd();
		if( _end == null ) return;
		_end();
	}

	//--------------------------------------------------------------
	public void addTasks(TaskSystem.Tasks tasks)
	{
		// A null task list is ignored.
		if( tasks == null ) return;

		_taskQ.add( tasks );
	}

	//--------------------------------------------------------------

	/// <summary>
	/// カットの再生.
	/// </summary>
	private void playCut()
	{
		// カット再生.
		_cut.prePlayCutProc();
		_cut.play(
			BASE_ANIM_LAYER
			,_startPoint
			,_endPoint
			,_isEnableTimeCount
			,_isEnableForceEndPoint
			,onEnd
			);
	}

	protected void onEnd()
	{
		_isEnd = true;
	}

	/// <summary>
	/// Example: current speed 1.0 and scene speed 2.0 give 1.5, then 1.75, then 1.875 on later
	/// frames, halving the gap each time.
	/// </summary>
	private float calcCutSpeed()
	{
		return _cut.currentSpeed +
					( _cut.getSceneCutSpeed() - _cut.currentSpeed )
					* CUT_SPEED_INTERPOLATION_RATE;
	}
}
