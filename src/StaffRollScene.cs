/*
 * Drives the staff roll scene. It starts the credits UI and a theme BGM, and behind the scrolling
 * credits it cycles dungeon backgrounds with a cross-fade between two tween players. A state
 * machine loops IDLE, LOAD_BG, CROSS_FADE and UNLOAD_BG after an initial LOADING pass, and each
 * state feeds a shared task queue. _inTp and _outTp swap roles every cycle. Loaded handle sets and
 * packs are queued in load order, so each cycle can release the oldest set while keeping the one
 * on screen; onSceneEnd releases the rest.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/** <summary>スタッフロールシーン.</summary> */
public class StaffRollScene : GameSceneRoot
{
	/** <summary>状態.</summary> */
	public enum STATE
	{
		/// <summary>
		/// No state links back to LOADING, so it is passed through at most once; the other four
		/// states form the repeating loop.
		/// </summary>
		LOADING = 0,		//! ローディング中.
		IDLE,						//! 待機中.
		LOAD_BG,				//! 背景読み込み.
		CROSS_FADE,			//! クロスフェード.
		UNLOAD_BG,			//! 背景破棄.
	}

	//******************************************************************
	// Member
	//******************************************************************
	/** UI. */
	[SerializeField] private StaffRollUI _ui = null;

	/** トゥイーンプレイヤー01. */
	[SerializeField] private TweenersPlayer _tp01 = null;
	/** トゥイーンプレイヤー02. */
	[SerializeField] private TweenersPlayer _tp02 = null;

	/** シーン遷移中か. */
	private bool _isMovingScene = false;

	//------------------------------------------------------------------
	/** FSM. */
	private FSMSystem _fsm = new FSMSystem();
	/** タスクキュー. */
	private TaskQueue _taskQ = new TaskQueue(null, null);

	/** 盛り上がりダンジョンID一覧. */
	private List<uint> _dungeonIds = new List<uint>();

	/** 読み込んだパック一覧. */
	private Queue<ResourceManagerExtension.PackTypeWithPostfix[]> _uniquePacks = new Queue<ResourceManagerExtension.PackTypeWithPostfix[]>();
	/** 背景のハンドル一覧. */
	private Queue<List<IHandle>> _uniqueBgHdls = new Queue<List<IHandle>>();
	
	/** 現在表示中の背景ダンジョンID. */
	private uint _curDungeonId = 0;
	/** 現在のハンドル一覧. */
	private List<IHandle> _curBgHdls = null;

	/** イン用トゥイーンプレイヤー. */
	private TweenersPlayer _inTp = null;
	/** アウト用トゥイーンプレイヤー. */
	private TweenersPlayer _outTp = null;

	/** 読み込みが完了したか. */
	private bool _isLoadedBg = false;
	/** 時間. */
	private float _time = 0.0f;

	//------------------------------------------------------------------
	/** 共通で読み込むパック. */
	private ResourceManagerExtension.PackTypeWithPostfix[] COMMON_PACKS = new ResourceManagerExtension.PackTypeWithPostfix[]
	{
		new ResourceManagerExtension.PackTypeWithPostfix()
		{
			// Loaded in entryLoading and unloaded only in onSceneEnd.
			packTypes = new PathDef.PACK_TYPE[]
			{
				PathDef.PACK_TYPE.DUNGEON_ITEM_MAIN,
			},
			postfix = null,
		},
	};

	//------------------------------------------------------------------
	/** <summary>最初はこのダンジョン背景から開始するように.</summary> */
	[SerializeField] private int _bgDungeonId = (int)TutorialEventTask.TRAINING_DUNGEON_ID;
	/** <summary>背景を切り替えるまでの間隔(秒).</summary> */
	[SerializeField] private float _switchTime = 5.0f;

	//******************************************************************
	// Property
	//******************************************************************
	/** @override 制御するレイヤー. */
	public override CameraManager.LAYER listenLayer { get { return CameraManager.LAYER.FAR_2D; } }

	//******************************************************************
	// Public Method
	//******************************************************************
	/** <summary>シーン開始(UIロード完了後).</summary> */
	public override void onSceneStartAfterUiLoaded(AbstractSceneParam param)
	{
		base.onSceneStartAfterUiLoaded(param);

		// tp01 starts as the incoming player; entryLoadBg swaps the two references on every cycle.
		_inTp = _tp01;
		_outTp = _tp02;

		_ui.init(this);

		this.initFsm();

		// Seeds the current ID with the starting background, so the first random pick in
		// entryLoadBg excludes it.
		_curDungeonId = (uint)_bgDungeonId;

		// 雰囲気系BGMを再生.
		{
			SoundManager sm = SingletonBaseWithGameObject<SoundManager>.getInstance();
			// Pushed here and popped in onSceneEnd, which returns the BGM stack to its earlier
			// state.
			sm.pushThemeBGM();
		}
	}

	/** <summary>シーン終了.</summary> */
	public override void onSceneEnd()
	{
		// BGMスタック状態を戻す.
		{
			SoundManager sm = SingletonBaseWithGameObject<SoundManager>.getInstance();
			sm.popBGM();
		}

		_ui.end();

		ResourceManager rm = SingletonBaseWithGameObject<ResourceManager>.getInstance();
		{
			// Releases every background handle set still queued (normally the one on screen), then
			// the packs, then the shared common pack.
			foreach(List<IHandle> hdls in _uniqueBgHdls)
			{
				foreach(IHandle hdl in hdls)
				{
					rm.unload(hdl);
				}
			}
			_uniqueBgHdls.Clear();

			foreach(ResourceManagerExtension.PackTypeWithPostfix[] packs in _uniquePacks)
			{
				// A null entry marks a load whose packs were already loaded when it was queued;
				// that load owns no packs to unload.
				if(packs != null)
				{
					rm.unloadPacks(packs);
				}
			}
			_uniquePacks.Clear();

			rm.unloadPacks(COMMON_PACKS);
		}

		base.onSceneEnd();
	}

	
	/** <summary>ランカーズユニオンベースへ移動.</summary> */
	public bool moveToRankersUnionBase()
	{
		// StaffRollUI.Update calls this on every frame once the credits have scrolled out. The
		// flag lets only the first call start the section move; later calls return false.
		if(_isMovingScene)
		{
			return false;
		}

		_isMovingScene = true;

		SectionManager.SectionParam param = new SectionManager.SectionParam();
		param.nextSceneName = "RankersUnionBase";
		SectionManager sm = SingletonBaseWithGameObject<SectionManager>.getInstance();
		sm.moveSection(param);

		return true;
	}

	//******************************************************************
	// Protected/Private Method
	//******************************************************************
	/** <summary>フレーム処理.</summary> */
	protected override void Update()
	{
		base.Update();

		// FSM.
		{
			_fsm.execute();
		}
	}

	//------------------------------------------------------------------
	/** <summary>FSM初期化.</summary> */
	private void initFsm()
	{
		// Each entry gives a state's entry, execute and exit callbacks, plus the state that
		// fsm.next moves to from it.
		_fsm.init<STATE>(new Dictionary<STATE, FSMSystem.LinkedState<STATE>>()
			{
				// ローディング中.
				{
					STATE.LOADING,
					new FSMSystem.LinkedState<STATE>(
						new FSMState(
							new FSMState.FSMEntry(this.entryLoading),
							new FSMState.FSMExecute(this.executeLoading),
							new FSMState.FSMExit(this.exitLoading)),
						STATE.IDLE)
				},

				// 待機中.
				{
					STATE.IDLE,
					new FSMSystem.LinkedState<STATE>(
						new FSMState(
							new FSMState.FSMEntry(this.entryIdle),
							new FSMState.FSMExecute(this.executeIdle),
							new FSMState.FSMExit(this.exitIdle)),
						STATE.LOAD_BG)
				},

				// 背景読み込み.
				{
					STATE.LOAD_BG,
					new FSMSystem.LinkedState<STATE>(
						new FSMState(
							new FSMState.FSMEntry(this.entryLoadBg),
							new FSMState.FSMExecute(this.executeLoadBg),
							new FSMState.FSMExit(this.exitLoadBg)),
						STATE.CROSS_FADE)
				},

				// クロスフェード(背景の切り替え).
				{
					STATE.CROSS_FADE,
					new FSMSystem.LinkedState<STATE>(
						new FSMState(
							new FSMState.FSMEntry(this.entryCrossFade),
							new FSMState.FSMExecute(this.executeCrossFade),
							new FSMState.FSMExit(this.exitCrossFade)),
						STATE.UNLOAD_BG)
				},

				// 背景破棄.
				{	STATE.UNLOAD_BG,
					new FSMSystem.LinkedState<STATE>(
						new FSMState(
							new FSMState.FSMEntry(this.entryUnloadBg),
							new FSMState.FSMExecute(this.executeUnloadBg),
							new FSMState.FSMExit(this.exitUnloadBg)),
						STATE.IDLE)
				},
			});
	}

	//------------------------------------------------------------------
	/** <summary>FSM::開始状態.</summary> */
	private void entryLoading(FSMSystem fsm)
	{
		DataManager dm = SingletonBase<DataManager>.getInstance();

		{
			// Only dungeons with isAppear set become random background candidates.
			foreach(Dungeon dungeon in dm.dungeon.getAll().Values)
			{
				if(!dungeon.isAppear)
				{
					continue;
				}
				
				_dungeonIds.Add(dungeon.m.dungeonId);
			}
		}

		ResourceManager rm = SingletonBaseWithGameObject<ResourceManager>.getInstance();

		// 共通をロードしている間にロード完了フラグは立っている想定.
		_taskQ.add(
			// 共通で使用するリソースパック.
			new Task(
				() =>
				{
					rm.loadPacks(COMMON_PACKS);
				},
				() =>
				{
					return rm.isLoadedPacks(COMMON_PACKS) ? TaskSystem.RESULT.END : TaskSystem.RESULT.RUNNING;
				},
				() =>
				{
					// Despite its name, this flag only reports that the common pack has loaded;
					// the background prefabs are tracked by their own task in the queue.
					_isLoadedBg = true;
				})
		);

		// 背景を読み込む.
		{
			// Queues the pack and prefab loads for the starting background behind the common pack
			// task.
			this.addLoadBgTasks((uint)_bgDungeonId);
		}
	}

	/** <summary>FSM::実行状態.</summary> */
	private FSMSystem.ACTION executeLoading(FSMSystem fsm)
	{
		_taskQ.execute();

		// UIのリソース待ち.
		if(!_ui.isLoaded())
		{
			return FSMSystem.ACTION.CONTINUE_WITH_DELAY;
		}

		// ロード完了待ち.
		if(!_isLoadedBg)
		{
			return FSMSystem.ACTION.CONTINUE_WITH_DELAY;
		}

		// Both flags can be set while the background prefab task is still running, so the queue
		// must also be empty before moving on.
		if(!_taskQ.isEmpty)
		{
			return FSMSystem.ACTION.CONTINUE_WITH_DELAY;
		}

		fsm.next();

		return FSMSystem.ACTION.CONTINUE_IMMEDIATELY;
	}

	/** <summary>FSM::終了状態.</summary> */
	private void exitLoading(FSMSystem fsm)
	{
		ResourceManager rm = SingletonBaseWithGameObject<ResourceManager>.getInstance();
		// _curBgHdls now holds the handles from the starting background load. Each prefab is
		// instantiated under the incoming player, and that player's start tweens bring it in.
		foreach(IHandle handle in _curBgHdls)
		{
			GameObject prefab = rm.getResource<GameObject>(handle);

			GameObject go = UnityEngine.Object.Instantiate(prefab) as GameObject;
			go.transform.SetParentKeepingLocalWithoutLayer(_inTp.transform);
		}
		_inTp.playStartTweenerList();

		_ui.startScroll();

		// セクションを反映.
		{
			var sm = SingletonBaseWithGameObject<SectionManager>.getInstance();
			sm.openSection();
		}
	}
	//------------------------------------------------------------------
	/** <summary>FSM::開始状態.</summary> */
	private void entryIdle(FSMSystem fsm)
	{
		// Sets the deadline for the next switch: with _switchTime 5 and Time.time 12.0, the next
		// load starts no earlier than 17.0.
		_time = Time.time + _switchTime;

		ResourceManager rm = SingletonBaseWithGameObject<ResourceManager>.getInstance();
		// Called each time IDLE is entered: right after LOADING, or after UNLOAD_BG has released
		// the oldest set.
		rm.unloadDelResources(false);
	}

	/** <summary>FSM::実行状態.</summary> */
	private FSMSystem.ACTION executeIdle(FSMSystem fsm)
	{
		_taskQ.execute();

		if(_time <= Time.time)
		{
			// Also waits for leftover tasks, so a switch never starts while a load is still in the
			// queue.
			if(_taskQ.isEmpty)
			{
				fsm.next();

				return FSMSystem.ACTION.CONTINUE_IMMEDIATELY;
			}
		}

		return FSMSystem.ACTION.CONTINUE_WITH_DELAY;
	}

	/** <summary>FSM::終了状態.</summary> */
	private void exitIdle(FSMSystem fsm)
	{
	}

	//------------------------------------------------------------------
	/** <summary>FSM::開始状態.</summary> */
	private void entryLoadBg(FSMSystem fsm)
	{
		// The outgoing player still holds the background that faded out last cycle. Clearing it
		// first lets it serve as the new incoming player after the swap.
		_outTp.transform.DestroyChildrenWithDetach();

		{
			TweenersPlayer temp = _inTp;
			_inTp = _outTp;
			_outTp = temp;
		}

		if(_dungeonIds.Count > 1)
		{
			// 前回使用したIDは除外してランダム.
			uint oldId = _curDungeonId;
			// Removing the current ID keeps Rand from picking it again. Adding it back afterwards
			// restores it, at the end of the list, as a candidate for later cycles.
			_dungeonIds.Remove(oldId);
			_curDungeonId = _dungeonIds.Rand();
			_dungeonIds.Add(oldId);
		}

		this.addLoadBgTasks(_curDungeonId);
	}

	/** <summary>FSM::実行状態.</summary> */
	private FSMSystem.ACTION executeLoadBg(FSMSystem fsm)
	{
		_taskQ.execute();

		if(_taskQ.isEmpty)
		{
			fsm.next();

			return FSMSystem.ACTION.CONTINUE_IMMEDIATELY;
		}

		return FSMSystem.ACTION.CONTINUE_WITH_DELAY;
	}

	/** <summary>FSM::終了状態.</summary> */
	private void exitLoadBg(FSMSystem fsm)
	{
	}

	//------------------------------------------------------------------
	/** <summary>FSM::開始状態.</summary> */
	private void entryCrossFade(FSMSystem fsm)
	{
		ResourceManager rm = SingletonBaseWithGameObject<ResourceManager>.getInstance();
		{
			// Handles whose resource is not available are skipped rather than instantiated.
			foreach(IHandle handle in _curBgHdls)
			{
				GameObject prefab = rm.getResource<GameObject>(handle);
				if(prefab == null)
				{
					continue;
				}

				GameObject go = UnityEngine.Object.Instantiate(prefab) as GameObject;
				go.transform.SetParentKeepingLocalWithoutLayer(_inTp.transform);
			}
		}

		_taskQ.add(
				new Task(
					() => {
						// Both tween lists start in the same step, so the new background fades in
						// while the old one fades out. The task ends once both lists report that
						// they have finished.
						_inTp.playStartTweenerList();

						_outTp.playEndTweenerList();
					},
					() => {
						if(	_inTp.isStartTweenerListEnded() &&
							_outTp.isEndTweenerListEnded())
						{
							return TaskSystem.RESULT.END;
						}

						return TaskSystem.RESULT.RUNNING;
					},
					null)
				);
	}

	/** <summary>FSM::実行状態.</summary> */
	private FSMSystem.ACTION executeCrossFade(FSMSystem fsm)
	{
		_taskQ.execute();

		if(_taskQ.isEmpty)
		{
			fsm.next();

			return FSMSystem.ACTION.CONTINUE_IMMEDIATELY;
		}

		return FSMSystem.ACTION.CONTINUE_WITH_DELAY;
	}

	/** <summary>FSM::終了状態.</summary> */
	private void exitCrossFade(FSMSystem fsm)
	{
	}

	//------------------------------------------------------------------
	/** <summary>FSM::開始状態.</summary> */
	private void entryUnloadBg(FSMSystem fsm)
	{
		ResourceManager rm = SingletonBaseWithGameObject<ResourceManager>.getInstance();
		{
			// The newest entry belongs to the background now on screen, so only an older entry is
			// dequeued; with a single entry nothing is released.
			if(_uniqueBgHdls.Count > 1)
			{
				List<IHandle> hdls = _uniqueBgHdls.Dequeue();
				if(hdls != null)
				{
					// 逆の順番でUnload.
					hdls.Reverse();
					foreach(IHandle h in hdls)
					{
						rm.unload(h);
					}
				}
			}

			// Pack entries are queued one per background load, just like handle sets, so the same
			// rule keeps the current background's packs loaded.
			if(_uniquePacks.Count > 1)
			{
				ResourceManagerExtension.PackTypeWithPostfix[] packs = _uniquePacks.Dequeue();
				if(packs != null)
				{
					rm.unloadPacks(packs);
				}
			}
		}
	}

	/** <summary>FSM::実行状態.</summary> */
	private FSMSystem.ACTION executeUnloadBg(FSMSystem fsm)
	{
		fsm.next();

		return FSMSystem.ACTION.CONTINUE_IMMEDIATELY;
	}

	/** <summary>FSM::終了状態.</summary> */
	private void exitUnloadBg(FSMSystem fsm)
	{
	}

	//------------------------------------------------------------------
	/** <summary>ロードタスクの追加.背景</summary> */
	private void addLoadBgTasks(uint dungeonId)
	{
		DataManager dm = SingletonBase<DataManager>.getInstance();
		MasterDungeon md = dm.masterDungeon.get(dungeonId);

		// 選んだ背景リソースのみ使用.
		string add2dPostfix = md.additive2DDir;

		// SD and HD packs share the dungeon's additive 2D directory as their postfix, so only that
		// dungeon's background resources are requested.
		ResourceManagerExtension.PackTypeWithPostfix[] reqPacks = new ResourceManagerExtension.PackTypeWithPostfix[]
			{
				new ResourceManagerExtension.PackTypeWithPostfix()
				{
					packTypes = new PathDef.PACK_TYPE[]
					{
						PathDef.PACK_TYPE.ADDITIVE_2D_SD,
					},
					postfix = add2dPostfix,
				},

				new ResourceManagerExtension.PackTypeWithPostfix()
				{
					packTypes = new PathDef.PACK_TYPE[]
					{
						PathDef.PACK_TYPE.ADDITIVE_2D_HD,
					},
					postfix = add2dPostfix,
				},
			};
		
		ResourceManager rm = SingletonBaseWithGameObject<ResourceManager>.getInstance();
		bool isLoadedPacks = rm.isLoadedPacks(reqPacks);
		{
			// 読み込み済みの場合はパックを読み込まない.
			if(!isLoadedPacks)
			{
				_taskQ.add(
					// 背景で使用するパック.
					new Task(
						() =>
						{
							rm.loadPacks(reqPacks);
						},
						() =>
						{
							return rm.isLoadedPacks(reqPacks) ? TaskSystem.RESULT.END : TaskSystem.RESULT.RUNNING;
						},
						null)
					);
			}
		}

		// A local for each call, captured by the closures below, so each background load tracks
		// its own completion.
		bool isEnd = false;

		// 背景リソースの準備ができたらロード開始.
		_taskQ.add(
			// ダンジョン背景.
			new Task(
				() =>
				{
					// A fresh list is made for each load. exitLoading and entryCrossFade read
					// _curBgHdls, so they see the handles of the most recently started load.
					_curBgHdls = new List<IHandle>();

					List<Action<System.Action>> actions = new List<Action<System.Action>>();
					MultipleAction multiple = new MultipleAction();
					{
						// 背景を取得.
						foreach(string bgRes in md.additive2DPrefabs)
						{
							var resPath = bgRes;

							actions.Add(
								(onFinishedOne) => {
									// Every prefab is loaded from the HD pack, using the directory
									// plus a slash as the path prefix.
									IHandle handle = rm.loadAsync<GameObject>(	PathDef.PACK_TYPE.ADDITIVE_2D_HD,
																				add2dPostfix+"/",
																				resPath,
																				(prefab) => {

																					onFinishedOne();
																				});
	
									// The handle is kept whether or not the prefab callback has
									// fired yet.
									_curBgHdls.Add(handle);
								}
							);
						}

						multiple.execute(
								actions, 
								() => {
									isEnd = true;
								});
					}

					// The handle list is queued when the task starts, so its place in the queue
					// matches the pack entry queued below for the same load.
					_uniqueBgHdls.Enqueue(_curBgHdls);
				},
				() =>
				{
					return isEnd ? TaskSystem.RESULT.END : TaskSystem.RESULT.RUNNING;
				},
				null)
			);

		// 読み込んだパックを保存.
		{
			// A null entry is queued when the packs were already loaded, so neither entryUnloadBg
			// nor onSceneEnd unloads packs that this load did not request.
			_uniquePacks.Enqueue(isLoadedPacks ? null : reqPacks);
		}
	}
}
