/*
 * Scene root that plays its BGM, restores its UI button state from the local player's stored UI
 * state, and runs a three-state machine. START advances at once. LOADING calls _ui.init and polls
 * _ui.isLoaded each frame, then calls initUi and opens the section; IDLE does nothing.
 * moveToRankersUnionBase requests a section move once per scene instance, and onSceneEnd pops the
 * BGM pushed at start and ends the UI.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// BinderScene.
/// </summary>
public class BinderScene : GameSceneRoot
{
	enum STATE
	{
		START,
		LOADING,
		IDLE,
	}

	/// <summary>
	/// Checked in Start; every scene callback and FSM step here uses it.
	/// </summary>
	[SerializeField] BinderUI _ui;
	/// <summary>
	/// Set by the first moveToRankersUnionBase and never cleared in this class, so later calls
	/// return false.
	/// </summary>
	bool _isMovingScene = false;

	#region implement GameSceneRoot

	public override CameraManager.LAYER listenLayer { get { return CameraManager.LAYER.FAR_2D; } }

	public override void onSceneStartAfterUiLoaded(AbstractSceneParam param)
	{
		base.onSceneStartAfterUiLoaded(param);
		initFsm();

		var dataMng = DataManager.getInstance();
		var player = dataMng.player.getMine();

		uint state = player.playerUIState.getUIState(_ui.uiType);
		_ui.setButtonState(state);

        // Paired with popBGM in onSceneEnd.
        SoundManager.getInstance().pushBGM(SoundDef.BGM.COLISSEUM_BINDER_SCENE);
	}

	public override void onSceneEnd()
	{
        SoundManager.getInstance().popBGM();
		_ui.end();
		base.onSceneEnd();
	}

	/// <summary>
	/// 
	/// ランカーズユニオンへ移動
	/// 
	/// </summary>
	/// <returns></returns>
	public bool moveToRankersUnionBase()
	{
		if (_isMovingScene)
		{
			return false;
		}
		_isMovingScene = true;
	
		var param = new SectionManager.SectionParam();
		param.nextSceneName = "RankersUnionBase";
		SingletonBaseWithGameObject<SectionManager>.getInstance().moveSection(param);
		return true;
	}

	#endregion

	#region MonoBehaviour functions

	protected override void Start()
	{
		base.Start();
		Sys.assert(_ui != null, "ui is null.");
	}

	protected override void Update()
	{
		base.Update();
		_fsm.execute();
	}

	#endregion

	#region private functions

	FSMSystem _fsm = new FSMSystem();
	void initFsm()
	{
		_fsm.init(new Dictionary<STATE, FSMState>() {
			{
				STATE.START,
				new FSMState(entryStart, null, null)
			},
			{
				STATE.LOADING,
				new FSMState(entryLoading, executeLoading, null)
			},
			{
				STATE.IDLE,
				new FSMState(entryIdle, null, null)
			},
		});
	}

	void entryStart(FSMSystem fsm) 
	{
		fsm.next();
	}

	/// <summary>
	/// 
	/// これまでのFWからの流れ
	/// 
	/// </summary>
	/// <param name="fsm"></param>
	void entryLoading(FSMSystem fsm)
	{
		_ui.init();
	}

	/// <summary>
	/// Returns NONE while the UI is loading, so the FSM stays in this state; once loaded, initUi
	/// runs before openSection.
	/// </summary>
	FSMSystem.ACTION executeLoading(FSMSystem fsm)
	{
		if( !_ui.isLoaded )
		{
			return FSMSystem.ACTION.NONE;
		}
		_ui.initUi();
		SingletonBaseWithGameObject<SectionManager>.getInstance().openSection();
		fsm.next();

		return FSMSystem.ACTION.UPDATE;
	}

	/// <summary>
	/// idle
	/// </summary>
	void entryIdle(FSMSystem fsm)
	{
	}
	#endregion
}
