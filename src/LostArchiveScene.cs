/*
 * Sets up and runs the lost archive scene. After the UI has loaded, it marks every completed lost
 * series as viewed and clears the new flags on all series. It queues a local save, initializes the
 * archive UI with the saved button state, switches the BGM and opens the section. Finally it wires
 * this scene into the tutorial manager and fires the enter-timing tutorial. Update ticks one task
 * queue that holds the save and any tutorial tasks; isRunTask reports whether that queue still has
 * tasks.
 */
using UnityEngine;
using System.Collections.Generic;

public class LostArchiveScene : GameSceneRoot
{
    /*---

    public isRunTask

    ----*/
    public bool isRunTask { get { return !_taskQ.isEmpty; } }
    /*---

    public override CameraManager.LAYER listenLayer { get }

    ----*/
    public override CameraManager.LAYER listenLayer
    {
        get
        {
            return CameraManager.LAYER.FAR_2D;
        }
    }

    /*---

    public override - (void onSceneStartAfterUiLoaded (AbstractSceneParam param))

    ----*/
    public override void onSceneStartAfterUiLoaded (AbstractSceneParam param)
    {
        base.onSceneStartAfterUiLoaded (param);

        // Every later step uses _lostArchiveUI, so it must be assigned in the inspector.
        Sys.assert (_lostArchiveUI != null, "LostArchiveUI is null.");


        DataManager dm = DataManager.getInstance ();
        Player player = dm.player.getMine ();
        foreach (KeyValuePair<uint, LostSeries> p in player.getLostSerieses ()) {
            if (p.Value.isCompleted) {
                player.upCompleteViewedFlag (p.Value.m.seriesId);
            }
            // New flags are cleared for every series, but the viewed flag is raised only for
            // completed ones.
            player.dropLostAllNewFlag (p.Value.m.seriesId);
        }
        // Queued after the flag changes, so the save runs from Update once those changes are made.
        _taskQ.add (new ITask[] { new LocalSaveTask () });

        _lostArchiveUI.init ();

        var uiState = player.playerUIState.getUIState (_lostArchiveUI.uiType);
        // Restores the button state saved for this UI type.
        _lostArchiveUI.setButtonState (uiState);

        var om = OverlayManager.getInstance ();
        om.showCommonAppWait (false);

        SoundManagerExtension.replaceBGM(SoundManager.getInstance(), SoundDef.BGM.LA_MAIN);

        var sm = SectionManager.getInstance ();
        sm.openSection ();

        // チュートリアル
        var tmg = NewTutorialManager.getInstance ();
        tmg.init (this, addTutorialTasks, null, null);
        // init must come before execTutorial so that the manager has this scene and its task
        // callback.
        tmg.execTutorial (NewTutorialDef.TIMING.LOST_ARCHIVE_ENTER);
    }

    /*---

    public override - (void onSceneEnd ())

    ----*/
    public override void onSceneEnd ()
    {
        base.onSceneEnd ();
        
        // マルチタップ可にする
        var uiCam = CameraManager.getInstance ().getCamera (CameraManager.LAYER.FAR_2D);
        // Sets multi-touch back on for the FAR_2D camera's UICamera when the scene ends.
        uiCam.GetComponent<UICamera> ().allowMultiTouch = true;
    }

    /*---

    public - (void moveToUnionBase ())

    ----*/
    public void moveToUnionBase ()
    {
        SectionManager.SectionParam sectionParam = new SectionManager.SectionParam ();
        // The next scene is chosen by its scene name string.
        sectionParam.nextSceneName = "RankersUnionBase";
        SectionManager sm = SectionManager.getInstance ();
        sm.moveSection (sectionParam);
    }

    /*---

    public - (bool addTutorialTasks ())

    ----*/
    public bool addTutorialTasks (TaskSystem.Tasks tasks, TutorialDef.LOCATION location, TutorialDef.TIMING timing)
    {
        // Always returns true after handing the request to the tutorial event task.
        _tutorial.addTutorialEventTasks (tasks, location, timing);
        return true;
    }

    /*---

    private - (void addTutorialTasks ())

    ----*/
    private void addTutorialTasks (TaskSystem.Tasks tasks)
    {
        // Empty lists are dropped so that isRunTask stays false when the tutorial has nothing to
        // run.
        if( tasks.Count <= 0 )
        {
            return;
        }
        _taskQ.add (tasks);
    }

    /*---
    
    protected override - (void Update ())
    
    ----*/
    protected override void Update ()
    {
        base.Update ();

        // Runs after base.Update, so in each frame the tutorial action runs before the queued
        // tasks.
        _taskQ.execute ();
    }


    /*===========================================================================*/
    /* serialized field                                                          */
    /*===========================================================================*/
    [SerializeField]
    LostArchiveUI _lostArchiveUI = null;

    /*===========================================================================*/
    /* private variable                                                          */
    /*===========================================================================*/
    /*---

    private TaskQueue _taskQ

    ----*/
    private TaskQueue _taskQ = new TaskQueue ();

    /*---

    private TutorialEventTask _tutorial

    ----*/
    private TutorialEventTask _tutorial = new TutorialEventTask ();
}
