/*
 * Drives the title phase after boot through a task queue that Update executes each frame. Once the
 * UI is loaded, init queues three steps: loading the title prefab, pulling the UUID, and then
 * choosing the title controller's idle state and the next scene from UUID validity and local save
 * data. moveSection is hooked to the title's FINISH state. It waits half a second and then routes
 * to the first-load scene, character creation, world map, public viewing or the in-dungeon game,
 * based on _nextSceneName and the player's data.
 */
using UnityEngine;

/// <summary>
/// ブート後のタイトルフェーズの処理
/// </summary>
public class BootTitleScene : GameSceneRoot
{
	[SerializeField]
    private BootTitle _titleCtrl;
    
    /// <summary>
    /// Both init and moveSection append to this queue, and Update runs it; it is the only place
    /// this scene's deferred work executes.
    /// </summary>
    private TaskQueue _sceneTaskQ = new TaskQueue();

    public enum STATE : int
    {
        /// <summary>
        /// 初回ロード
        /// </summary>
        FIRST_LOADING = 0,
        /// <summary>
        /// アイドル
        /// </summary>
        IDLE,
        /// <summary>
        /// ダイアログデータ以外の2回目のロード
        /// </summary>
        SECOND_LOADING,
        /// <summary>
        /// シーン移行
        /// </summary>
        MOVE_SECTION
    }

    //このシーンでリッスンするレイヤー
    public override CameraManager.LAYER listenLayer {
        get {
            return CameraManager.LAYER.BG;
        }
    }

    public override void onSceneStartAfterUiLoaded(AbstractSceneParam param)
    {
        base.onSceneStartAfterUiLoaded(param);
        init();
    }

    public override void onSceneEnd()
    {
        base.onSceneEnd();
        _titleCtrl.end();
    }

    public void moveSection()
    {
        // The half-second wait comes before any transition that follows the title reaching FINISH.
        _sceneTaskQ.add(new WaitTimeTask(0.5f));
        _sceneTaskQ.add(new Task(() => {
            // _nextSceneName starts as "FirstLoad" and becomes "WorldMap" either in init (valid
            // UUID plus save data) or through changeToNextSceneWorldMap; any other value goes to
            // the first-load scene below.
            if(_nextSceneName.Equals("WorldMap")) {
                DataManager dm = DataManager.getInstance();
                Player mine = dm.player.getMine();
                // With no own player, or zero enabled characters, control falls to the world-map
                // branch at the bottom.
                if(mine != null && mine.getEnableCharaCount() > 0) {
                    // Holding any item with the ADD_CHARACTER effect takes priority over resuming
                    // a dungeon.
                    if(mine.getPossessionItemsByEffectType(MasterItem.EFFECT_TYPE.ADD_CHARACTER).Count > 0) {
                        // 即キャラ作成シーンに移行
                        SectionManager.getInstance().moveToCharaMake(null, null, SectionManager.FADE_TYPE.CAPTURE, null);
                    } else {
                        // Point0ならワールドマップ
                        PlayerDungeonPlay pdp = mine.getCurrentPlayerCharacter().playerDungeon;
                        uint dungeonId = pdp.dungeonId;
                        if(dungeonId == 0u) {
                            NetworkApiWorldMapEntry request2 = new NetworkApiWorldMapEntry();
                            SectionManager.getInstance().moveToWorldMap(request2, null, null, SectionManager.FADE_TYPE.CAPTURE, true);
                        } else {
                            // A nonzero dungeon id resumes that dungeon at the stored floor id and
                            // appear id.
                            SectionManager sm = SectionManager.getInstance();
                            PlayerCharacter character = mine.getCurrentPlayerCharacter();
                            CharacterDungeon characterDungeon = character.getCharacterDungeon(dungeonId);
                            // A hero dungeon whose character-dungeon entry is not enabled opens in
                            // public viewing instead of game main.
                            if(dm.masterDungeonRequire.isHeroDungeon(dungeonId) && ! characterDungeon.isEnabled) {
                                sm.moveToPublicViewing(true, dungeonId, pdp.floorId, pdp.appearId, null, false, true);
                            } else {
                                sm.moveToGameMain(true, dungeonId, pdp.floorId, pdp.appearId,
                                    false, true, null, false);
                            }
                        }
                    }
                } else {
                    // キャラが居ないのでワールドマップ
                    NetworkApiWorldMapEntry request1 = new NetworkApiWorldMapEntry();
                    SectionManager.getInstance().moveToWorldMap(request1, null, null, SectionManager.FADE_TYPE.CAPTURE, true);
                }
            } else {
                // セーブデータが無い場合、ファーストロード(昔のタイトル)へ遷移する
                SectionManager.getInstance().moveToFirstLoad();
            }
        } ));
    }

    /// <summary>
    /// 次のシーンをワールドマップシーンへ変更する.
    /// </summary>
    public void changeToNextSceneWorldMap()
    {
        _nextSceneName = "WorldMap";
    }

    protected override void Start()
    {
        base.Start();
    }

    protected override void Update()
    {
        base.Update();

        // シーン遷移時以外のメインスレッド処理
        _sceneTaskQ.execute();
    }

    // =========================================================
    // private methods.
    // =========================================================
    private string _nextSceneName = "FirstLoad";

    /// <summary>
    /// 初期化.
    /// </summary>
    private void init()
    {
        DataManager dm = DataManager.getInstance();
        // isEnd is shared by the second task's lambdas: the pullUuid callback sets it, and the
        // check returns END once it is true.
        bool isEnd = false;
        _sceneTaskQ.add(new Task(() => {
            // The first task starts the load and stays until BootTitle.isLoaded, so the UI exists
            // before _titleCtrl.init in the third lambda.
            _titleCtrl.load();
        }, () => {
            return (_titleCtrl.isLoaded) ? TaskSystem.RESULT.END : TaskSystem.RESULT.CONTINUE;
        }));
        _sceneTaskQ.add(new Task(() => {
            dm.pullUuid(() => {
                isEnd = true;
            });
        }, () => {
            return isEnd ? TaskSystem.RESULT.END : TaskSystem.RESULT.CONTINUE;
        }, () => {
            // Runs after the pull finishes. Example: a valid UUID with save data gives the LOAD
            // idle state and "WorldMap"; anything else keeps FINISH and the default "FirstLoad".
            Uuid uuid = dm.uuid.uuid;
            bool isValid = uuid.isValid;
            bool existsSaveData = LocalSaveDataManager.getInstance().isExistsSaveData(DataManager.saveDataPath);
            TitleController.STATE nextIdle = TitleController.STATE.FINISH;
            if(isValid && existsSaveData) {
                nextIdle = TitleController.STATE.LOAD;
                _nextSceneName = "WorldMap";
            }
            // isStartUp is passed as true exactly when the UUID is not valid.
            _titleCtrl.init(!isValid, nextIdle);
            uuid.clearGuid();
            // The section is opened only after the title controller has been initialised.
            SectionManager.getInstance().openSection();
        }));
    }
}
