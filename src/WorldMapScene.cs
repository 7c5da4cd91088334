/*
 * Runs the world map scene through a three-state machine whose states all pump one shared task
 * queue, driven every frame from Update. Loading queues the async load of the continent and fog
 * prefabs, then a task that creates one scene element per master continent and fog row, then opens
 * the section and advances. Entering the world map queues, in turn: UI setup, dungeon icon
 * creation, requirement-release notices, the master medal dialog, gesture and header setup, a
 * local save and a server backup. Tutorial hooks and UI callbacks append to the same queue, and
 * both scene moves raise a flag that blocks further moves and the medal check. The prefab handles
 * are unloaded in OnDestroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>ワールドマップのシーンです</summary>
public class WorldMapScene : GameSceneRoot {

    public override CameraManager.LAYER listenLayer {
        get {
            return CameraManager.LAYER.FAR_3D;
        }
    }

    //=========================================================================
    [SerializeField]
    private WorldMapUI _worldMapUI = null;
    /// <summary>
    /// Built in onSceneStartAfterUiLoaded and executed from Update; the loading task and entryStart
    /// call next() to advance it, and entryWorldMap does not.
    /// </summary>
    private FSMSystem _sceneStateSeq = new FSMSystem();
    /// <summary>
    /// The one queue shared by every state, tutorial hook and button callback; it runs once per
    /// frame through executeTaskQ, and moveToUnionBase and deleteCheckMasterMedal act only while it
    /// is empty.
    /// </summary>
    private TaskQueue _sceneTaskQ = new TaskQueue(null, null);
    /// <summary>
    /// Holds every continent and fog component created by getloadWorldMapTask, so that onSceneEnd
    /// can call end() on each one.
    /// </summary>
    private List<AbstractWorldMapElement> _elementes = new List<AbstractWorldMapElement>();
    private GameObject _continentPrefab;
    private GameObject _fogPrefab;
    /// <summary>
    /// Set on the first call to onSceneStartAfterUiLoaded, so any later call returns before the
    /// state machine or UI is set up again.
    /// </summary>
    private bool _isInit = false;
    private IHandle _continentHandle;
    private IHandle _fogHandle;
    private const float FADE_WAIT_TIME = 0.5f;
    /// <summary>
    /// Set once a dungeon or union base move has been issued and never cleared in this class, so
    /// after that all moves and the medal check are ignored.
    /// </summary>
    private bool _isMovingScene = false;
    private TutorialEventTask _tutorial = new TutorialEventTask();
    /// <summary>
    /// Makes the master medal deletion request a one-shot per scene instance.
    /// </summary>
    private bool _isCheckDeleteMedal = false;
    /// <summary>
    /// MaxValue until init records the entry time; until then any season end time is less than it,
    /// so deleteCheckMasterMedal returns before doing anything.
    /// </summary>
    private DateTime _inTime = DateTime.MaxValue;

    private enum STATE {
        LOADING,
        START,
        WORLD_MAP,
    }

    //=========================================================================
    public bool isInit {
        get {
            return this._isInit;
        }
    }

    /// <summary>シーン移動中かどうか</summary>
    public bool isMovingScene {
        get {
            return this._isMovingScene;
        }
    }

    //=========================================================================
    /// <summary>ロード後の初期化</summary>
    public override void onSceneStartAfterUiLoaded(AbstractSceneParam param) {
        base.onSceneStartAfterUiLoaded(param);

        // Returns before any setup on a repeated call, even though the base method above has
        // already run again.
        if(this._isInit) {
            return;
        }

        this._isInit = true;
        TimeManager timeMgr = TimeManager.getInstance();
        // Entry time used by deleteCheckMasterMedal, so that it acts only on a season that ends at
        // or after the scene opened.
        this._inTime = timeMgr.now();

        FSMSystem fsm = this._sceneStateSeq;
        // Only LOADING has an exit handler, and all three states use executeTaskQ as their
        // per-frame handler, so the queue keeps draining whichever state is current.
        fsm.init<STATE>(new Dictionary<STATE, FSMState>() {
            {
                STATE.LOADING, new FSMState(entryLoading, executeTaskQ, exitLoading)
            }, {
                STATE.START, new FSMState(entryStart, executeTaskQ)
            }, {
                STATE.WORLD_MAP, new FSMState(entryWorldMap, executeTaskQ)
            }
        });

        //閉じたダンジョンを削除する
        DataManager dataMgr = DataManager.getInstance();
        // Closed dungeons are removed before the UI is set up and before entryWorldMap builds
        // dungeon icons from the same data.
        dataMgr.dungeon.clearClosedDungeon();

        this._worldMapUI.init(dataMgr.masterDungeonRequire.isHeroDungeon);
        
        this._tutorial.init(this, this._worldMapUI, this._sceneTaskQ);

        // The manager reports its tasks through addTutorialTasks, which queues only non-empty
        // lists.
        NewTutorialManager.getInstance().init(this, addTutorialTasks);
    }

    public override void onSceneEnd() {
        base.onSceneEnd();

        // Pending queue tasks are force-ended before the UI and the map elements are torn down.
        this._sceneTaskQ.forceEnd();
        this._worldMapUI.end();
        // ワールドマップの要素は個別にendしてやる
        this._elementes.ForEach(delegate(AbstractWorldMapElement elem) {
            elem.end();
        });
    }

    //=========================================================================
    public void onClickInviteButton() {
        // The tutorial event tasks for the invite timing are queued behind whatever the scene
        // queue already holds.
        TaskSystem.Tasks tasks = new TaskSystem.Tasks();
        this._tutorial.addTutorialEventTasks(tasks, TutorialDef.LOCATION.WORLDMAP, TutorialDef.TIMING.WORLDMAP_INVITE);
        this._sceneTaskQ.add(tasks);
    }

    public void onPreDungeonSimpleInfoView(WorldMapUIIconDungeon icon) {
        TaskSystem.Tasks tasks = new TaskSystem.Tasks();
        this._tutorial.addTutorialEventTasks(tasks, TutorialDef.LOCATION.WORLDMAP, TutorialDef.TIMING.WORLDMAP_PRE_DUNGEON_SINPLE_INFO_VIEW);
        this._sceneTaskQ.add(tasks);
    }

    public void onPostDungeonSimpleInfoView(WorldMapUIIconDungeon icon) {
        // The new-tutorial cutscene is started at once, before the old-style tutorial tasks for
        // the post-view timing are queued.
        NewTutorialManager.getInstance().execTutorial(NewTutorialDef.TIMING.WORLD_MAP_CUTSCENE);

        TaskSystem.Tasks tasks = new TaskSystem.Tasks();
        this._tutorial.addTutorialEventTasks(tasks, TutorialDef.LOCATION.WORLDMAP, TutorialDef.TIMING.WORLDMAP_POST_DUNGEON_SINPLE_INFO_VIEW);
        this._sceneTaskQ.add(tasks);
    }

    /// <summary>ダンジョンへ移動</summary>
    public void moveToDungeon(uint dungeonId, uint floorId, uint appearId, bool invite = false, bool connected = false, bool initEnabled = true, bool isContinue = false) {
        // Ignores the call once a move has started; the flag is set only after SectionManager has
        // been asked to move.
        if(this._isMovingScene) {
            return;
        }

        SectionManager sectionMgr = SectionManager.getInstance();
        sectionMgr.moveToDungeon(
            this, dungeonId, floorId, appearId, invite, connected, initEnabled, isContinue
        );
        this._isMovingScene = true;
    }

    /// <summary>ユニオンベースへ移動</summary>
    public bool moveToUnionBase() {
        // Returns false and does nothing while a section change is running, while the queue holds
        // tasks, or after a move has begun; true means the move was queued, not that it has
        // finished.
        SectionManager sectionMgr = SectionManager.getInstance();
        if(sectionMgr.isExecuting) {
            return false;
        }

        if(!this._sceneTaskQ.isEmpty) {
            return false;
        }

        if(this._isMovingScene) {
            return false;
        }

        NewTutorialManager.getInstance().setEndWaitButton();

        // Because this task sits in the queue, any second call before it runs already fails the
        // empty-queue check above.
        this._sceneTaskQ.add(
            new Task(
                delegate () {
                    // Builds one pull parameter per type in RankersUnionBaseScene.PULL_DATA,
                    // clears the cached ranking and real-player data, then starts a capture-fade
                    // section move with saving enabled.
                    NetworkApiRankersUnionBaseEntry entry = new NetworkApiRankersUnionBaseEntry();

                    List<DataManager.PullParam> pullParams = new List<DataManager.PullParam>();
                    foreach(DataManager.TYPE type in RankersUnionBaseScene.PULL_DATA) {
                        DataManager.PullParam param = new DataManager.PullParam();
                        param.pullType = type;
                        pullParams.Add(param);
                    }

                    DataManager dataMgr = DataManager.getInstance();
                    dataMgr.ranking.clear();
                    dataMgr.player.clearRealPlayers();

                    SectionManager.SectionParam moveParam = new SectionManager.SectionParam();
                    moveParam.networkApi = entry;
                    moveParam.nextSceneName = "RankersUnionBase";
                    moveParam.pullParams = pullParams.ToArray();
                    moveParam.isSave = true;
                    // The next scene gets a medal check parameter built from the local player at
                    // the moment this task runs.
                    moveParam.sceneParam = new CheckMasterMedal(DataManager.getInstance().player.getMine());

                    sectionMgr.setFadeType(SectionManager.FADE_TYPE.CAPTURE);
                    sectionMgr.moveSection(moveParam);
                    // The flag is raised inside the task, after moveSection has been called.
                    this._isMovingScene = true;
                }
            )
        );

        return true;
    }

    /// <summary>
    /// Instead of the scene queue, the tutorial tasks for the avatar list timing are copied one by
    /// one into a new queue, which is handed to the caller's callback.
    /// </summary>
    public void addOpenAvatarListTask(GiftBoxDialogParam.AddTask addTasks) {
        TaskSystem.Tasks tasks = new TaskSystem.Tasks();
        this._tutorial.addTutorialEventTasks(tasks, TutorialDef.LOCATION.WORLDMAP, TutorialDef.TIMING.WORLDMAP_OPEN_AVATAR_LIST);
        
        TaskQueue tq = new TaskQueue(null, null);
        foreach(ITask task in tasks) {
            tq.add(task);
        }

        addTasks(tq);
    }

    public void addTiming(TutorialDef.TIMING timing) {
        this._tutorial.addTiming(TutorialDef.LOCATION.WORLDMAP, timing);
    }
    
    //=========================================================================
    protected override void Start() {
        base.Start();
        // The world map UI is a serialized reference and must be assigned in the scene; init and
        // every state use it.
        Sys.assert(this._worldMapUI != null, "World map UI is null.");
    }

    protected override void Update() {
        base.Update();
        // Executing the state machine drains the task queue through executeTaskQ; the medal check
        // runs after it in the same frame.
        this._sceneStateSeq.execute();

        this.deleteCheckMasterMedal();
    }

    /// <summary>ロード見地の初期化</summary>
    private void entryLoading(FSMSystem fsm) {
        // The prefab load is queued ahead of the world map task, because that task's actions read
        // _continentPrefab and _fogPrefab only when they execute.
        this.loadPrefab();
        this._sceneTaskQ.add(this.getloadWorldMapTask());

        //セクションを開く
        this._sceneTaskQ.add(new Task(delegate () {
            // Runs after the map elements have been created; it opens the section and moves the
            // state machine on from LOADING.
            SectionManager sectionMgr = SectionManager.getInstance();
            sectionMgr.openSection();
            fsm.next();
        }));
    }

    private void exitLoading(FSMSystem fsm) {
        // Runs when the state machine leaves LOADING.
        NetworkProcessResourceDownload.setIgnoreDiskCapacityLack(false);
    }

    private void loadPrefab() {
        // Shared by the start and check delegates below; the task ends only after both load
        // callbacks have set their flag.
        bool isEndContinent = false;
        bool isEndFog = false;
        ResourceManager resMgr = ResourceManager.getInstance();
        this._sceneTaskQ.add(new Task(
            delegate () {
                // Each load callback stores the prefab by looking it up through the handle that
                // loadAsync returned.
                isEndContinent = false;
                this._continentHandle = resMgr.loadAsync<GameObject>(PathDef.PACK_TYPE.WORLD_MAP_COMMON, "WorldMapContinent", delegate (GameObject prefab) {
                    Sys.assert(prefab != null, "Load failed prefab");
                    this._continentPrefab = resMgr.getResource<GameObject>(this._continentHandle);
                    Sys.assert(this._continentHandle != null, "failed get component");
                    isEndContinent = true;
                });

                isEndFog = false;
                this._fogHandle = resMgr.loadAsync<GameObject>(PathDef.PACK_TYPE.WORLD_MAP_COMMON, "WorldMapFog", delegate(GameObject iconPrefab) {
                    Sys.assert(iconPrefab != null, "Load failed prefab");
                    this._fogPrefab = resMgr.getResource<GameObject>(this._fogHandle);
                    Sys.assert(this._fogHandle != null, "failed get component");
                    isEndFog = true;
                });
            },
            delegate () {
                // Polled each time the queue runs this task; NONE keeps it pending, and the third
                // delegate does nothing.
                return (isEndContinent && isEndFog) ? TaskSystem.RESULT.END : TaskSystem.RESULT.NONE;
            }, delegate () {
            }
        ));

    }

    /// <summary>待機状態の初期化</summary>
    private void entryStart(FSMSystem fsm) {
        // START does no work of its own and passes straight on to WORLD_MAP.
        fsm.next();
    }
    
     /// <summary>ワールドマップの初期化</summary>
    private void entryWorldMap(FSMSystem fsm) {
        DataManager dataMgr = DataManager.getInstance();
        Player player = dataMgr.player.getMine();
        uint inDungeonId = player.getCurrentPlayerCharacter().dungeon.dungeonId;
        if(inDungeonId == 0) {
            //ダンジョン内からの帰還ではないのでBGMが前シーンと違う可能性がある
            SoundManager soundMgr = SoundManager.getInstance();
            soundMgr.playSE(SoundDef.SE_WORLDMAP.WORLDMAP_OPEN);
        }

        // The button state comes from the player's saved UI state for this UI type.
        uint uiState = player.playerUIState.getUIState(this._worldMapUI.uiType);
        this._worldMapUI.setButtonState(uiState);

        // The BGM swap and the banner, display and notification-count updates wait in the queue
        // rather than running on state entry.
        this._sceneTaskQ.add(new Task(delegate () {
            SoundManager soundMgr = SoundManager.getInstance();
            //BGMを交換
            soundMgr.replaceThemeBGM();

            this._worldMapUI.initBanner();
            this._worldMapUI.setUiDisp(true);
            this._worldMapUI.setNewNotificationCounts();
        }));

        //ワールドマップ開始時のチュートリアル
        this._tutorial.addTiming(TutorialDef.LOCATION.WORLDMAP, TutorialDef.TIMING.START_WORLD_MAP);
        NewTutorialManager.getInstance().execTutorial(NewTutorialDef.TIMING.WORLD_MAP_OPEN);

        // A separate queue, added to the scene queue as a single item, so the scene queue waits
        // until all icon work inside it is done.
        TaskQueue createDungeonIconTaskQ = new TaskQueue(null, null);

        // Builds the icon tasks at run time, then appends to the nested queue in this order:
        // removal of stale icons, the icon tasks, and the tutorial after icon creation.
        createDungeonIconTaskQ.add(new Task(delegate () {
            TaskSystem.Tasks tasks = new TaskSystem.Tasks();

            //プレイヤーが挑戦できるダンジョンを全部展開
            DungeonDriver dungeonDriver = dataMgr.dungeon;
            PlayerCharacter character = player.getCurrentPlayerCharacter();
            foreach(Dungeon d in dungeonDriver.getAll().Values) {
                // Copied into a local so each icon callback captures its own dungeon and looks up
                // that dungeon's character record.
                Dungeon dungeon = d;
                if(!character.isExistCharacterDungeon(dungeon.m.dungeonId)) {
                    continue;
                }

                this._worldMapUI.addCreateDungeonIconTasks(tasks, dungeon, delegate(WorldMapUIIconDungeon icon) {
                    icon.updateIconStatus(character.getCharacterDungeon(dungeon.m.dungeonId));
                    icon.dispLabels();
                });
            }

            createDungeonIconTaskQ.add(new Task(
                delegate() {
                    //挑戦不可アイコンを消しておく
                    foreach(KeyValuePair<uint, WorldMapUIIconDungeon> icon in this._worldMapUI.dungeonIcons) {
                        // An icon is kept while its dungeon id is still in the dungeon driver;
                        // icons for any other id are ended.
                        if(dungeonDriver.isExist(icon.Key)) {
                            continue;
                        }

                        icon.Value.end();
                    }
                }
            ));



            createDungeonIconTaskQ.add(tasks);

            createDungeonIconTaskQ.add(new Task(
                delegate () {
                    //ダンジョンの作成が終わったら実行するチュートリアル
                    NewTutorialManager.getInstance().execTutorial(NewTutorialDef.TIMING.WORLD_MAP_TUTORIAL_FIRST_BOOS_TREE_END);
                }
            ));
        }));

        this._sceneTaskQ.add(createDungeonIconTaskQ);


        this._sceneTaskQ.add(new Task(delegate () {
            // These follow-up tasks are added only when this task runs, so each goes behind
            // whatever the queue holds at that moment.
            this._sceneTaskQ.add(new Task(delegate () {
                this.notifyRequireReleased();
            }));

            this._sceneTaskQ.add(new Task(delegate () {
                this._worldMapUI.dispCollaboInfo();
            }));

            //ダンジョン攻略ランキング終了時にマスターメダルを所持していたらごめんなさいダイアログを表示
            TaskSystem.Tasks confirmMasterMedalTasks = new TaskSystem.Tasks();
            // Dialog tasks are queued only when checkMasterMedal returns true.
            if(this.checkMasterMedal(confirmMasterMedalTasks, player)) {
                this._sceneTaskQ.add(confirmMasterMedalTasks);
            }

            this._sceneTaskQ.add(new Task(
                delegate () {
                    this._worldMapUI.addInitGestureCBTasks();
                    this._worldMapUI.setClickable(true);
                }
            ));

            TaskSystem.Tasks headerInitTasks = new TaskSystem.Tasks();
            // The header confirmation tasks are queued only when the UI reports that it added
            // some.
            if(this._worldMapUI.addConfirmPossessionCardCountTasks(headerInitTasks, player) == true) {
                this._sceneTaskQ.add(headerInitTasks);
            }

            // The local save is queued before the tutorial check, so it happens mid-tutorial as
            // well; only the server backup below is skipped.
            this._sceneTaskQ.add(new LocalSaveTask(new ITask[] { }));

            if(!DataManager.getInstance().player.getMine().playerTutorialState.isTutorialEnd) {
                //チュートリアルの途中だとセーブしない
                return;
            }

            this._sceneTaskQ.add(new Task(
                delegate () {
                    //セーブ前にバックアップ
                    dataMgr.requestServerBackup(delegate () {
                        //リクエストの作成
                        NetworkApiAuthSaveDataBackup apiRequest = new NetworkApiAuthSaveDataBackup();
                        // The backup API request is created and issued only from the callback
                        // given to requestServerBackup.
                        apiRequest.addRequest();
                    });
                }
            ));
        }));
    }

    /// <summary>ワールド移動のタスクを取得</summary>
    public ITask getloadWorldMapTask() {
        //ワールドマップとフォグを生成するタスク
        MasterWorldMapContinentDriver continentDriver = DataManager.getInstance().masterWorldMapContinent;
        // One action is built per master continent row and per fog row; each gets an onFinishedOne
        // callback, which is passed on to the element's init.
        MasterWorldMapFogDriver fogDriver = DataManager.getInstance().masterWorldMapFog;

        bool isEnd = false;
        List<Action<Action>> acts = new List<Action<Action>>();
        foreach(MasterWorldMapContinent masterContinent in continentDriver.getAll().Values) {
            // Local copy so each action captures its own master row.
            MasterWorldMapContinent continent = masterContinent;
            acts.Add(
                delegate (Action onFinishedOne) {
                    this._worldMapUI.addContinent(
                        this.instantiate(this._continentPrefab, delegate (WorldMapContinent comp) {
                            comp.init(continent, onFinishedOne);
                            this._elementes.Add(comp);
                        })
                    );
                }
            );
        }
        
        foreach(MasterWorldMapFog masterFog in fogDriver.getAll().Values) {
            MasterWorldMapFog fog = masterFog;
            acts.Add(
                delegate (Action onFinishedOne) {
                    this._worldMapUI.addFog(
                        this.instantiate(this._fogPrefab, delegate (WorldMapFog comp) {
                            comp.init(fog, onFinishedOne);
                            this._elementes.Add(comp);
                        })
                    );
                }
            );
        }

        // MultipleAction starts only when the task starts; its completion callback sets isEnd,
        // which the check delegate polls.
        MultipleAction act = new MultipleAction();
        return new Task(delegate () {
            act.execute(acts, delegate () {
                isEnd = true;
            });
        }, delegate () {
            if(isEnd) {
                return TaskSystem.RESULT.END;
            }
            return TaskSystem.RESULT.NONE;
        }, null);
    }

    /// <summary>ダンジョン要件の解放通知を発行する</summary>
    private void notifyRequireReleased() {
        // Looks at every dungeon the current character has and has opened, releases requirements
        // that can now be released, and collects at most one requirement dialog and one
        // hero-dungeon dialog per dungeon for the UI.
        DataManager dataMgr = DataManager.getInstance();

        MasterLocaleDriver locale = dataMgr.masterLocale;
        Dictionary<uint, Dungeon> dungeons = dataMgr.dungeon.getAll();
        List<WorldMapUI.ReleaseNotfy> tasks = new List<WorldMapUI.ReleaseNotfy>();

        Player player = dataMgr.player.getMine();
        PlayerCharacter character = player.getCurrentPlayerCharacter();
        foreach(Dungeon dungeon in dungeons.Values) {
            uint dungeonId = dungeon.m.dungeonId;
            
            //キャラクターが存在しない場合は表示しない
            if(!character.isExistCharacterDungeon(dungeonId)) {
                continue;
            }

            CharacterDungeon characterDungeon = character.getCharacterDungeon(dungeonId);
            if(characterDungeon == null) {
                continue;
            }

            //参加ダンジョンではないので除外
            if(!characterDungeon.isOpened) {
                continue;
            }

            CommonDialogSingleButtonParam commonParam = null;

            DungeonFloor[] floors = dungeon.getAllFloors();
            // All floors share one dialog, so a later qualifying floor overwrites the message of
            // an earlier one and only the last is shown.
            foreach(DungeonFloor floor in floors) {
                List<DungeonRequire> requires = floor.getRequires();

                {
                    bool released = false;
                    // Releases each enabled, unreleased requirement; released records whether this
                    // floor changed at all.
                    requires.ForEach(delegate (DungeonRequire require) {
                        if(!require.isEnabled) {
                            return;
                        }

                        if(require.isReleased) {
                            return;
                        }

                        require.release();
                        released = true;
                    });

                    if(released) {
                        //全部解放済みか調べる
                        bool allReleased = true;
                        // allReleased stays true only if every requirement is both enabled and
                        // released, so one disabled requirement suppresses the dialog.
                        requires.ForEach(delegate (DungeonRequire require) {
                            if(require.isEnabled && require.isReleased) {
                                return;
                            }

                            allReleased = false;
                        });

                        if(allReleased) {
                            if(commonParam == null) {
                                commonParam = new CommonDialogSingleButtonParam();
                                //タイトル
                                commonParam.titleLabel = locale.get(LocaleDef.DUNGEON_REQUIRE.RELEASE_DEFAULT_TITLE).msg;
                                //ボタンテキスト
                                commonParam.button.label = locale.get(LocaleDef.COMMON.OK).msg;
                            }

                            string message = locale.get(LocaleDef.DUNGEON_REQUIRE.RELEASE_DEFAULT_MESSAGE).msg;
                            message = message.Replace("<<dungeon>>", dungeon.m.name.ToString());
                            // For example, floorId 3 gives curFloor 2 and nextFloor 3 in the
                            // message.
                            message = message.Replace("<<curFloor>>", (floor.floorId - 1u).ToString());
                            message = message.Replace("<<nextFloor>>", floor.floorId.ToString());

                            commonParam.contentLabel = message;
                        }
                    }
                }
            }

            //魔王城の開放通知
            if(dataMgr.masterDungeonRequire.isHeroDungeon(dungeonId)) {
                // The hero-dungeon notice is considered only when the dungeon has a notice or has
                // appeared.
                bool isAppear = dungeon.isAppear;
                if(dungeon.isNotice || isAppear) {
                    string msg = null;
                    Action onClose = null;

                    // Entry and audience players each get a completion message when the dungeon
                    // has appeared and a fix message otherwise; other players get the default
                    // message, and every message is shown only while its looked flag is unset.
                    if(character.heroDungeonEntry.isEntry) {
                        if(isAppear) {
                            if(!character.heroDungeonEntry.lookedEntry) {
                                msg = locale.get(LocaleDef.HERO.ENTRY_DUNGEON_COMPLETE).msg;
                                onClose = delegate() {
                                    character.heroDungeonEntry.lookedEntry = true;
                                };
                            }
                        } else {
                            if(!character.heroDungeonEntry.lookedEntryFix) {
                                msg = locale.get(LocaleDef.HERO.ENTRY_DUNGEON_FIX).msg;
                                onClose = delegate () {
                                    character.heroDungeonEntry.lookedEntryFix = true;
                                };
                            }
                        }
                    } else if(character.heroDungeonEntry.isAudience) {
                        if(isAppear) {
                            if(!character.heroDungeonEntry.lookedAudience) {
                                msg = locale.get(LocaleDef.HERO.AUDIENCE_DUNGEON_COMPLETE).msg;
                                onClose = delegate () {
                                    character.heroDungeonEntry.lookedAudience = true;
                                };
                            }
                        } else {
                            if(!character.heroDungeonEntry.lookedAudienceFix) {
                                msg = locale.get(LocaleDef.HERO.AUDIENCE_DUNGEON_FIX).msg;
                                onClose = delegate () {
                                    character.heroDungeonEntry.lookedAudienceFix = true;
                                };
                            }
                        }
                    } else {
                        if(!character.heroDungeonEntry.lookedDefault) {
                            msg = locale.get(LocaleDef.HERO.DUNGEON_DEFAULT).msg;
                            onClose = delegate () {
                                character.heroDungeonEntry.lookedDefault = true;
                            };
                        }
                    }

                    // With no message selected, every variant has already been seen and no hero
                    // dialog is added.
                    if(msg != null) {
                        CommonDialogSingleButtonParam keeperParam = new CommonDialogSingleButtonParam();
                        keeperParam.titleLabel = dungeon.m.name;
                        //ボタンテキスト
                        keeperParam.button.label = locale.get(LocaleDef.COMMON.OK).msg;
                        keeperParam.contentLabel = msg.Replace("<<dungeon>>", dungeon.m.name.ToString());
                        // Closing the dialog sets the matching looked flag and saves, so the same
                        // notice is not shown again.
                        keeperParam.onClose = delegate () {
                            if(onClose != null) {
                                onClose();
                                DataManager.getInstance().save(delegate () {
                                });
                            }
                        };

                        // For the same dungeon, the hero dialog is added ahead of its requirement
                        // dialog.
                        tasks.Add(new WorldMapUI.ReleaseNotfy(new GameMainWaitDialogTask(keeperParam, null, true), dungeon));
                    }
                }
            }
            // Dungeons where no floor became fully released add no requirement dialog.
            if(commonParam == null) {
                continue;
            }

            tasks.Add(new WorldMapUI.ReleaseNotfy(new GameMainWaitDialogTask(commonParam, null, true), dungeon));
        }

        this._worldMapUI.addDungeonRequireCompNotifyTask(tasks);
    }

    private T instantiate<T>(GameObject prefab, Action<T> initCallback) where T : AbstractWorldMapElement {
        // Clones the prefab, asserts that the clone has a component of type T, and runs the
        // callback on that component before returning it.
        GameObject obj = UnityEngine.Object.Instantiate(prefab.gameObject) as GameObject;
        Sys.assert(obj != null, "failed instantiate.");

        T component = obj.GetComponent<T>();
        Sys.assert(component != null, "failed get component");

        initCallback(component);

        return component;
    }

    private FSMSystem.ACTION executeTaskQ(FSMSystem fsm) {
        // Returns NONE on every frame, so the state changes only through explicit next() calls.
        this._sceneTaskQ.execute();
        return FSMSystem.ACTION.NONE;
    }

    private void addTutorialTasks(TaskSystem.Tasks tasks) {
        // Empty task lists from the tutorial manager are dropped instead of queued.
        if(tasks.Count <= 0) {
            return;
        }

        this._sceneTaskQ.add(tasks);
    }
    
    private void OnDestroy() {
        // The continent handle is unloaded first and the fog handle after it; each is cleared to
        // null after unloading.
        if(this._continentHandle == null) {
            return;
        }
        ResourceManager resMgr = ResourceManager.getInstance();
        if(resMgr == null) {
            return;
        }
        resMgr.unload(this._continentHandle);
        this._continentHandle = null;

        if(this._fogHandle == null) {
            return;
        }
        ResourceManager fogResMgr = ResourceManager.getInstance();
        if(fogResMgr == null) {
            return;
        }
        fogResMgr.unload(this._fogHandle);
        this._fogHandle = null;
    }

    /// <summary>マスターメダル削除確認</summary>
    private void deleteCheckMasterMedal() {
        // Called each frame until it sends its request once; it waits until no move is under way,
        // the current season has ended, and the queue is empty.
        if(this._isMovingScene) {
            return;
        }

        if(this._isCheckDeleteMedal) {
            return;
        }

        RankingDriver ranking = DataManager.getInstance().ranking;
        if(!ranking.isExistCurrentSeason()) {
            return;
        }

        RankingSeason season = ranking.getCurrentSeason();
        if(season == null) {
            return;
        }

        DateTime endTime = season.endTime;
        // A season that ended before the scene opened is skipped; for example, with entry at 10:00
        // a season ending at 9:00 is ignored, while one ending at 10:05 passes here.
        if(endTime < this._inTime) {
            return;
        }

        TimeManager timeMgr = TimeManager.getInstance();
        DateTime now = timeMgr.now();
        // The check waits until the season end time is at or before the current time.
        if (endTime > now) {
            return;
        }

        Player player = DataManager.getInstance().player.getMine();
        if(player == null) {
            return;
        }

        // Nothing is sent unless the player still holds a master medal.
        ItemMasterMedal masterMedal = player.getPossessionMasterMedal();
        if(masterMedal == null) {
            return;
        }

        if (!this._sceneTaskQ.isEmpty) {
            return;
        }

        NetworkApiWorldMapDeleteCheckMasterMedal apiRequest = new NetworkApiWorldMapDeleteCheckMasterMedal();
        apiRequest.successConnectCallback = delegate(NetworkRequest req, NetworkResponse res) {
            // Once the server responds, the auto-delete dialog is queued only if the player no
            // longer holds a master medal.
            if(player.getPossessionMasterMedal() != null) {
                return;
            }

            TaskSystem.Tasks tasks = new TaskSystem.Tasks();
            UIItem.addAutoDeleteMasterMedalDialog(tasks);
            this._sceneTaskQ.add(tasks);
        };

        this._sceneTaskQ.add(
            new NetworkApiTask(apiRequest)
        );

        // Set as soon as the request is queued, whatever the response, so the check is not
        // repeated in this scene.
        this._isCheckDeleteMedal = true;
    }
}
