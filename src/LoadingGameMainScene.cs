/*
 * Runs a five-step state machine that loads the resources for the current dungeon floor and then
 * leaves for the dungeon scene. INIT loads the dungeon's additive 2D prefabs and static packs.
 * OPEN_SECTION opens the section and waits for the system loading overlay to go away. LOADING
 * shows a loading dialog, starts the pack, effect, sound, BGM and floor-pack loads, and waits
 * until all of them and the section manager are done. PRE_END closes the dialog and waits for its
 * end callback. END either moves to public viewing or moves to game main. Update ticks the machine
 * each frame until END sets _isMovingScene.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class LoadingGameMainScene : GameSceneRoot
{
    /*---

    public SCENE_STATE - (enum)

    ----*/
    public enum SCENE_STATE
    {
        /// <summary>
        /// initFsm registers one entry and execute pair per state; each execute calls fsm.next to
        /// move on once its wait is met.
        /// </summary>
        INIT,
        OPEN_SECTION,
        LOADING,
        PRE_END,
        END,
    }

    /*---

    public override CameraManager.LAYER listenLayer { get }

    ----*/
    public override CameraManager.LAYER listenLayer
    {
        get
        {
            // 見なくても良いのに出力しているので、Nothigを返却する
            return CameraManager.LAYER.FAR_2D;
        }
    }

    /*---

    public override - (void onSceneStartAfterUiLoaded (AbstractSceneParam param))

    ----*/
    public override void onSceneStartAfterUiLoaded (AbstractSceneParam param)
    {
        // The base call stores the parameter and sets up the cameras before the state machine
        // exists, so nothing reaches _sceneStateSeq before initFsm.
        base.onSceneStartAfterUiLoaded (param);

        initFsm ();
    }

    /*===========================================================================*/
    /* private prop/func                                                         */
    /*===========================================================================*/
    /*---
    
    protected override - (void Update ())
    
    ----*/
    protected override void Update ()
    {
        base.Update ();
        
        // チュートリアルの画面遷移では、状態遷移する前にNextSceneを次のシーンに上書きして切り分けているため、
        // _isMovingSceneが影響を受け、終了処理が変化してエラーが発生する事がある。そのため、遷移時にはExcuteを実行しない。
        if( !_isMovingScene )
        {
            // One tick per frame; once END has set _isMovingScene, the machine is never ticked
            // again.
            _sceneStateSeq.execute();
        }
    }

    /*---

    protected - (void OnDestroy ())

    ----*/
    protected void OnDestroy ()
    {
        // Releases the 2D prefab handles taken in entryInit. Null handles are skipped, and the
        // list is cleared so that nothing can be unloaded twice.
        var rm = ResourceManager.getInstance ();
        if (rm != null)
        {
            foreach (var hdl in _resHdls)
            {
                if (hdl == null)
                {
                    continue;
                }
                rm.unload (hdl);
            }
            _resHdls.Clear ();
        }
        
        var om = OverlayManager.getInstance ();
        if (om != null)
        {
            // Closes every game overlay still on screen when the scene goes away.
            om.endDispGameOverlayAll ();
        }
    }

    /*---

    private - (void initFsm ())

    ----*/
    private void initFsm ()
    {
        // END has no execute callback, so once it is reached the machine does no further per-frame
        // work.
        _sceneStateSeq.init<LoadingGameMainScene.SCENE_STATE> (
            new Dictionary<LoadingGameMainScene.SCENE_STATE, FSMState> ()
            {
                {LoadingGameMainScene.SCENE_STATE.INIT, new FSMState (entryInit, executeInit, null)},
                {LoadingGameMainScene.SCENE_STATE.OPEN_SECTION, new FSMState (entryOpenSection, executeOpenSection, null)},
                {LoadingGameMainScene.SCENE_STATE.LOADING, new FSMState (entryLoading, executeLoading, null)},
                {LoadingGameMainScene.SCENE_STATE.PRE_END, new FSMState (entryPreEnd, executePreEnd, null)},
                {LoadingGameMainScene.SCENE_STATE.END, new FSMState (entryEnd, null, null)},
            }
        );
        _sceneStateSeq.setState<LoadingGameMainScene.SCENE_STATE> (LoadingGameMainScene.SCENE_STATE.INIT);
        // An execute right after setState starts INIT in this call, ahead of the first Update
        // tick.
        _sceneStateSeq.execute ();
    }

    /*---

    private - (void entryInit (FSMSystem fsm))

    ----*/
    private void entryInit (FSMSystem fsm)
    {
        DataManager dm = DataManager.getInstance ();
        if (dm == null)
        {
            // If a manager is missing, this returns before any load starts, and then executeInit
            // has no handles to wait on.
            return;
        }

        ResourceManager rm = ResourceManager.getInstance ();
        if (rm == null)
        {
            return;
        }

        var player = dm.player.getMine ();
        PlayerCharacter pc = player.getCurrentPlayerCharacter ();
        DungeonDriver dd = dm.dungeon;
        // The dungeon is looked up from the current character's dungeon id; the same lookup is
        // repeated in entryLoading.
        Dungeon d = dd.get (pc.dungeon.dungeonId);

        // ダンジョン2D関係のリソース読み込み
        if (d.m.additive2DPrefabs != null) {
            foreach (var p in d.m.additive2DPrefabs) {
                
                string resPath = p;
                
                // Empty entries are skipped. An empty directory also skips every entry, because
                // the path is built as directory plus "/".
                if (string.IsNullOrEmpty (resPath)) {
                    continue;
                }
                
                if (string.IsNullOrEmpty (d.m.additive2DDir)) {
                    continue;
                }

                var hdl = rm.loadAsync<GameObject> (
                    PathDef.PACK_TYPE.SCENE_IN_DUNGEON_2D_ADDITIVE, 
                    d.m.additive2DDir + "/", 
                    resPath, 
                    (prefab) => {
                        // Unity reports a destroyed component as equal to null, so a load that
                        // finishes after this scene is gone does not instantiate anything.
                        if (this == null) {
                            return;
                        }
                        
                        var obj = GameObject.Instantiate (prefab) as GameObject;
                        Sys.assert (obj != null, "Object.Instantiate failed. " + resPath);
                        // Passing false keeps the prefab's own local position, rotation and scale
                        // under this scene.
                        obj.transform.SetParent (this.gameObject.transform, false);
                    },
                    ResourceManager.IMPORTANCE.SCENE,
                    NetworkRequest.PRIORITY.HIGH
                );
                // Kept so that executeInit can wait on it and OnDestroy can unload it. The static
                // packs created just below are waited on separately through _sPacks.
                _resHdls.Add (hdl);
            }
        }

        // 現在は静的リソースのロードのみ対応
        _sPacks = rm.createInDungeonStaticPacks ();
    }

    /*---

    private - (FSMSystem.ACTION executeInit (FSMSystem fsm))

    ----*/
    private FSMSystem.ACTION executeInit (FSMSystem fsm)
    {
        ResourceManager rm = ResourceManager.getInstance ();
        if (rm == null)
        {
            return FSM.STAY;
        }

        // Every handle must be loaded; an empty list passes straight to the pack check.
        foreach (var hdl in _resHdls)
        {
            if (!rm.isLoaded(hdl))
            {
                return FSM.STAY;
            }
        }

        if (!rm.isLoadedPacks (_sPacks))
        {
            return FSM.STAY;
        }

        // Both waits are met, so the machine moves on to OPEN_SECTION.
        fsm.next ();
        return FSM.STAY;
    }

    /*---

    private - (void entryOpenSection (FSMSystem fsm))

    ----*/
    private void entryOpenSection (FSMSystem fsm)
    {
        var sm = SectionManager.getInstance ();
        if (sm == null)
        {
            return;
        }

        // Opening the section can bring up the system loading overlay that executeOpenSection
        // waits out.
        sm.openSection ();
    }

    /*---

    private - (FSMSystem.ACTION executeOpenSection (FSMSystem fsm))

    ----*/
    private FSMSystem.ACTION executeOpenSection (FSMSystem fsm)
    {
        var om = OverlayManager.getInstance ();
        if (om != null)
        {
            // Waits while the system loading overlay is shown. If there is no overlay manager, the
            // wait is skipped.
            if (om.isDispSystemLoading ())
            {
                return FSM.STAY;
            }
        }

        fsm.next ();
        return FSM.STAY;
    }

    private void entryLoading (FSMSystem fsm)
    {
        var om = OverlayManager.getInstance ();
        if (om == null)
        {
            return;
        }

        var dialogParam = new CommonDialogLoadingSmallParam ();
        dialogParam.onEnd = delegate () {
            // This is the only place that sets _isEndDispLoading, and executePreEnd cannot
            // continue until it is set.
            _isEndDispLoading = true;
        };

        // The loading dialog goes up before any of the manager checks below, so it is shown even
        // if a later check returns early.
        om.dispSystemLoading (
            AbstractScreenMask.ALPHA_TYPE.ZERO,
            dialogParam
        );

        ResourceManager rm = ResourceManager.getInstance ();
        if (rm == null)
        {
            return;
        }

        DataManager dm = DataManager.getInstance ();
        if (dm == null)
        {
            return;
        }

        EffectManager em = EffectManager.getInstance ();
        if (em == null)
        {
            return;
        }

        SoundManager sm = SoundManager.getInstance ();
        if (sm == null)
        {
            return;
        }

        var player = dm.player.getMine ();
        PlayerCharacter pc = player.getCurrentPlayerCharacter ();
        DungeonDriver dd = dm.dungeon;
        Dungeon d = dd.get (pc.dungeon.dungeonId);
        DungeonFloor df = dd.getFloor (pc.dungeon.dungeonId, pc.dungeon.floorId);

        // 表示用リソースのロード開始
        var envDir = d.m.environmentDir;
        var onlineDir = d.m.additive3DDir;

        // The environment and additive 3D directories both come from the dungeon master; an empty
        // string is passed as the middle argument.
        _packs = rm.createInDungeonPacks (envDir, string.Empty, onlineDir);
        rm.loadPacks (_packs, ResourceManager.IMPORTANCE.SCENE, NetworkRequest.PRIORITY.HIGH);

        em.loadInDungeonPacks (ResourceManager.IMPORTANCE.SCENE, NetworkRequest.PRIORITY.HIGH);
        sm.loadAndRegisterPack (
            PathDef.PACK_TYPE.SOUND_SCENE_GAMEMAIN,
            null,
            null,
            ResourceManager.IMPORTANCE.SCENE,
            NetworkRequest.PRIORITY.HIGH
        );
        // Every BGM name is entered as false before any load starts, so executeLoading waits for
        // all of them. Duplicate names share one key. For example, names A, A, B give two entries,
        // but loads are requested three times.
        var bgms = d.m.getAllDungeonBgmName();
        _bgmLoaded.Clear ();
        foreach (var b in bgms) {
            _bgmLoaded [b] = false;
        }
        foreach (var bgm in bgms) {
            sm.loadAndSaveBGM (
            	bgm, 
                null,
                (succeed) => {
                	// Marks the entry true whether or not succeed is set, so a BGM that failed to
                	// load does not hold the loading step.
                	_bgmLoaded [bgm] = true;
            	},
                null,
                ResourceManager.IMPORTANCE.SCENE,
            	NetworkRequest.PRIORITY.HIGH
            );
        }
        // Floor packs are optional: without a floor resource _fPacks stays null, and
        // executeLoading and entryEnd skip it.
        if (!string.IsNullOrEmpty (df.resource)) {
            _fPacks = rm.createInDungeonEnvironmentPacks (df.resource);
            rm.loadPacks (_fPacks, ResourceManager.IMPORTANCE.SCENE, NetworkRequest.PRIORITY.HIGH);
        }

        // The tips task is advanced only by executeLoading, so it runs only while this state is
        // active.
        _gameTaskQ.add (new ITask[] { 
            new GameMainDungeonTipsDispTask (0.0f),
        });
    }

    private FSMSystem.ACTION executeLoading (FSMSystem fsm)
    {
        // The queue is ticked before the checks so that the tips keep running while loads are
        // pending.
        _gameTaskQ.execute ();

        ResourceManager rm = ResourceManager.getInstance ();
        if (rm == null)
        {
            return FSM.STAY;
        }

        // The checks run in a fixed order, and the first one that is not ready returns STAY. Each
        // later frame starts again from the top.
        if (!rm.isLoadedPacks (_packs))
        {
            return FSM.STAY;
        }

        if (_fPacks != null && !rm.isLoadedPacks (_fPacks))
        {
            return FSM.STAY;
        }

        EffectManager em = EffectManager.getInstance ();
        if (em == null)
        {
            return FSM.STAY;
        }

        if (!em.isLoadedInDungeonPacks ())
        {
            return FSM.STAY;
        }

        SoundManager sm = SoundManager.getInstance ();
        if (sm == null)
        {
            return FSM.STAY;
        }
    	
        if (!sm.isLoadedPack (PathDef.PACK_TYPE.SOUND_SCENE_GAMEMAIN))
        {
            return FSM.STAY;
        }
        // Every BGM entry must be true; an empty table passes.
        foreach (DictionaryEntry ok in _bgmLoaded) {
            var v = (bool)ok.Value;
            if (!v) {
                return FSM.STAY;
            }
        }

        SectionManager sectionMgr = SectionManager.getInstance ();
        if (sectionMgr == null)
        {
            return FSM.STAY;
        }

        // カメラがロード完了するまで少し時間がかかるので、それをまってから遷移する。
        if (sectionMgr.isExecuting)
        {
            return FSM.STAY;
        }
        
        // All loads are done and the section is idle, so the machine moves on to PRE_END.
        fsm.next ();
        return FSM.STAY;
    }

    private void entryPreEnd (FSMSystem fsm)
    {
        var om = OverlayManager.getInstance ();
        if (om == null)
        {
            return;
        }
        // Starts closing the loading overlay; the dialog's onEnd callback later sets the flag that
        // executePreEnd waits for.
        om.endSystemLoading ();
    }

    private FSMSystem.ACTION executePreEnd (FSMSystem fsm)
    {
        // Waits until the dialog's end callback has run.
        if (!_isEndDispLoading)
        {
            return FSM.STAY;
        }

        fsm.next ();
        return FSM.STAY;
    }

    private void entryEnd (FSMSystem fsm)
    {
       // Set first, so Update stops ticking the machine even if the pack check below returns
       // early; in that case the scene stays in END without moving.
       _isMovingScene = true;

        ResourceManager rm = ResourceManager.getInstance ();
        List<ResourceManagerExtension.PackTypeWithPostfix> listPacks = new List<ResourceManagerExtension.PackTypeWithPostfix> ();
        if (_packs != null)
        {
            listPacks.AddRange (_packs);
        }
        if (_fPacks != null)
        {
            listPacks.AddRange (_fPacks);
        }
        // The success check runs only when there are packs to check; with none, the move goes
        // ahead.
        if (listPacks.Count > 0 && !rm.isSuccessLoadPacks (listPacks.ToArray ()))
        {
            return;
        }
        
        // 遷移
        DataManager dm = DataManager.getInstance ();
        SectionManager sm = SectionManager.getInstance ();

        // チュートリアルで1F飛び越えないよう、現在フロアでダンジョン移動する
        Player player = dm.player.getMine ();
        PlayerCharacter pc = player.getCurrentPlayerCharacter ();
        PlayerDungeonPlay pdp = pc.playerDungeon;
        uint dungeonId = pdp.dungeonId;
        CharacterDungeon cd = pc.getCharacterDungeon (dungeonId);
        // A character whose character dungeon for a hero dungeon is not enabled is sent to public
        // viewing, and must hold an audience entry. Any other case moves into game main on the
        // saved floor.
        if (dm.masterDungeonRequire.isHeroDungeon (dungeonId) && !cd.isEnabled)
        {
            // 観戦モードへ
            Sys.assert (pc.heroDungeonEntry.isAudience, "is not accepted.");
            sm.moveToPublicViewing (false, dungeonId, pdp.floorId, pdp.appearId, null, false, false);
        }
        else
        {
            sm.moveToGameMain(false, dungeonId, pdp.floorId, null, null, false);
        }
    }


    /*===========================================================================*/
    /* private variable                                                          */
    /*===========================================================================*/
    /*---

    private FSMSystem _sceneStateSeq

    ----*/
    private FSMSystem _sceneStateSeq = new FSMSystem ();

    /*---

    private bool _isMovingScene

    ----*/
    private bool _isMovingScene;

    /*---

    private bool _isEndDispLoading

    ----*/
    private bool _isEndDispLoading;

    /*---

    private List _resHdls

    ----*/
    private List<IHandle> _resHdls = new List<IHandle> ();

    /*---

    private ResourceManagerExtension.PackTypeWithPostfix[] _packs

    ----*/
    private ResourceManagerExtension.PackTypeWithPostfix[] _packs;

    /*---

    private ResourceManagerExtension.PackTypeWithPostfix[] _fPacks

    ----*/
    // 部屋ごとのリソース
    private ResourceManagerExtension.PackTypeWithPostfix[] _fPacks;

    /*---

    private ResourceManagerExtension.PackTypeWithPostfix[] _sPacks

    ----*/
    // ダンジョン遷移発生用リソース
    private ResourceManagerExtension.PackTypeWithPostfix[] _sPacks;

    /*---

    private TaskQueue _gameTaskQ

    ----*/
    private TaskQueue _gameTaskQ = new TaskQueue ();

    /*---

    private Hashtable _bgmLoaded

    ----*/
    private Hashtable _bgmLoaded = new Hashtable ();
}
