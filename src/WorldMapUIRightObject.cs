/*
 * Right-hand world-map panel that hosts the dungeon summary window and routes its buttons. init
 * gives the WorldMapUI its target points, initializes the summary window and scales it to the root
 * panel's width. Update runs the task queue every frame, and end force-finishes it. Button
 * handlers go through UIInteractionUtils to the summary window or to WorldMapUI, each with its own
 * sounds.
 */
using System;


public class WorldMapUIRightObject : AbstractWorldMapUIObject
{
	#region Property
	[UnityEngine.SerializeField] private WorldMapDungeonSimpleInfo _dungeonSimpleInfo;
	[UnityEngine.SerializeField] private UnityEngine.GameObject[] _uiObjs;
	[UnityEngine.SerializeField] private UnityEngine.Transform[] _targetPoints;
	#endregion // Property


	#region PublicAccessor
	public bool isViewSimpleInfo {
		get { return _dungeonSimpleInfo.isView; }
	}
	#endregion // PublicAccessor

	#region Field
	/// <summary>
	/// Set in init; the two decide-button handlers call through it.
	/// </summary>
	WorldMapUI _ui;
	private TaskQueue _taskQ = new TaskQueue(null, null);
	#endregion // Field


	#region Method
	public void init(
		WorldMapUI ui,
		Func<uint, bool> isHeroDungeon,
		Action<TutorialDef.TIMING> addTiming
		)
	{
		Sys.assert(_dungeonSimpleInfo != null, "dungeonSimpleInfo is null.");
		_ui = ui;
		_ui.setTargetPoints(_targetPoints);
		_dungeonSimpleInfo.init(isHeroDungeon, addTiming);
		// Scale is the width over 1136, and the window is only ever shrunk. A root 568 wide gives
		// 0.5; a root 1600 wide is capped at 1.0.
		float scale = _ui.uiRootPanel.width / 1136f;
		// 基点を中央にして幅・高さ共に画面内に収まるようにする
		if (scale > 1.0f)
		{
			scale = 1.0f;
		}
		_dungeonSimpleInfo.transform.localScale = UnityEngine.Vector3.one * scale;

		Sys.assert(_dungeonSimpleInfo != null, "dungeonSimpleInfo is null.");
	}

	public override void end()
	{
		base.end();

		_taskQ.forceEnd();
	}

	/// <summary>
	/// Returns the summary window's own disable result.
	/// </summary>
	public bool disable() {
		return _dungeonSimpleInfo.disable();
	}

	public bool viewInfo(
		WorldMapUIIconDungeon icon,
		ITask preTask = null,
		ITask postTask = null)
	{
		return _dungeonSimpleInfo.viewInfo(icon, preTask, postTask);
	}

	
	public void onClickDungeonSimpleInfoClose()
	{
		UIInteractionUtils.clickCloseButtonProc(
			() => { return _dungeonSimpleInfo.disable(); },
			null,
			null,
			SoundDef.SE_COMMON.DECIDE,
			SoundDef.SE_COMMON.CANCEL,
			SoundDef.SE_COMMON.CANCEL);
	}

	public void onClickDecideDungeonLeft()
	{
		UIInteractionUtils.clickIconButtonProc(
			() => { return _ui.onClickDecideDungeonLeft(); },
			null,
			null,
			SoundDef.SE_COMMON.NEXT_DIALOG,
			SoundDef.SE_COMMON.CANCEL,
			SoundDef.SE_COMMON.CANCEL);
	}

	public void onClickDecideDungeonRight()
	{
		UIInteractionUtils.clickIconButtonProc(
			() => { return _ui.onClickDecideDungeonRight(); },
			null,
			null,
			SoundDef.SE_COMMON.NEXT_DIALOG,
			SoundDef.SE_COMMON.CANCEL,
			SoundDef.SE_COMMON.CANCEL);
	}
	#endregion // Method

	#region public method
	/// <summary>
	/// Applies the same active state to every object in _uiObjs.
	/// </summary>
	public void setUiDisp(bool enabled) {
		foreach (var ui in _uiObjs) {
			ui.SetActive(enabled);
		}
	}

	public override void setParam(AbstractPrefabParam prefabParam)
	{
		// Parameters of any other type are ignored, which leaves the position unchanged.
		var popupParam = prefabParam as WorldMapUIRightObjectParam;
		if(popupParam == null) { return; }

		this.transform.localPosition = popupParam.localPosition;
	}
	#endregion // public method
	#region private method

	protected override void Start ()
	{
		Sys.assert(_dungeonSimpleInfo != null, "dungeonSimpleInfo is null.");
	}
	
	private void Update()
	{
		// Runs the queued tasks every frame; end stops them through forceEnd.
		_taskQ.execute();
	}

	private void Destroy()
	{
		// Calls end, which also force-finishes the task queue.
		this.end();
	}
	
	private void hideAllInfoWindow() {
		_dungeonSimpleInfo.disable();
	}
	#endregion // private method
}
