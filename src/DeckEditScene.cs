/*
 * Scene root for deck editing. On start it pushes the title BGM, initialises the UI with the local
 * player and applies that player's saved button state. It then opens the section and starts both
 * tutorial systems. A task queue run each Update carries the tutorial tasks and the scene change
 * to the union base, which onSceneEnd force-ends.
 */
using System;
using UnityEngine;

public class DeckEditScene : GameSceneRoot
{
  private const uint KEEP_ALIVE_SPAN = 600;
  [SerializeField]
  private DeckEditUI _deckEditUI;
  private TaskQueue _taskQ = new TaskQueue(null, null);
  private TutorialEventTask _tutorial = new TutorialEventTask();

  public DeckEditScene()
  {
  }

  public override CameraManager.LAYER listenLayer
  {
    get
    {
      return CameraManager.LAYER.FAR_2D;
    }
  }

  /// <summary>
  /// The UI is initialised before the button state is applied and before the tutorials get the UI
  /// as their target-icon provider.
  /// </summary>
  public override void onSceneStartAfterUiLoaded(AbstractSceneParam param)
  {
    base.onSceneStartAfterUiLoaded(param);
    Sys.assert(this._deckEditUI != null, "deckEditUI is null.");
    SoundManagerExtension.pushBGM(SingletonBaseWithGameObject<SoundManager>.getInstance(), SoundDef.BGM.TITLE_LIST_BGM);
    Player mine = SingletonBase<DataManager>.getInstance().player.getMine();
    this._deckEditUI.init(mine);
    uint state = mine.playerUIState.getUIState(this._deckEditUI.uiType);
    this._deckEditUI.setButtonState(state);
    SingletonBaseWithGameObject<SectionManager>.getInstance().openSection();
    this._tutorial.init(this, this._deckEditUI, this._taskQ, true, new TutorialMessageWindowParam.SetTargetPointIcon(this._deckEditUI.setTargetPointIcon), null);
    this._tutorial.addTiming(TutorialDef.LOCATION.DECK_EDIT, TutorialDef.TIMING.OPEN);
    NewTutorialManager instance = SingletonBaseWithGameObject<NewTutorialManager>.getInstance();
    instance.init(this, new NewTutorialManager.AddTaskCb(this.addTutorialTasks), new TutorialMessageWindowParam.SetTargetPointIcon(this._deckEditUI.setTargetPointIcon), null);
    instance.execTutorial(NewTutorialDef.TIMING.DECK_EDIT, null);
  }

  /// <summary>
  /// Pops the BGM pushed at start, then destroys the UI, which restores the starting character, and
  /// drops any queued tasks.
  /// </summary>
  public override void onSceneEnd()
  {
    SingletonBaseWithGameObject<SoundManager>.getInstance().popBGM();
    base.onSceneEnd();
    this._deckEditUI.destroy();
    this._taskQ.forceEnd();
    // Multi-touch on the FAR_2D camera is switched back on when leaving.
    SingletonBaseWithGameObject<CameraManager>.getInstance().getCamera(CameraManager.LAYER.FAR_2D).GetComponent<UICamera>().allowMultiTouch = true;
  }

  /// <summary>
  /// Refuses while tasks are queued or a section move is running. It also refuses when the
  /// union-base tutorial call returns false. Otherwise it queues a saved move to the
  /// RankersUnionBase scene and returns true.
  /// </summary>
  public bool moveToUnionBase()
  {
    if (!this._taskQ.isEmpty || SingletonBaseWithGameObject<SectionManager>.getInstance().isExecuting)
      return false;
    if (!SingletonBaseWithGameObject<NewTutorialManager>.getInstance().execTutorial(NewTutorialDef.TIMING.UNION_BASE_MODE, null))
      return false;
    this._taskQ.add(new Task(() => {
      SectionManager.SectionParam sectionParam = new SectionManager.SectionParam();
      sectionParam.nextSceneName = "RankersUnionBase";
      sectionParam.isSave = true;
      SingletonBaseWithGameObject<SectionManager>.getInstance().moveSection(sectionParam);
    }, null, null));
    return true;
  }

  protected override void Start()
  {
  }

  protected override void Update()
  {
    base.Update();
    this._taskQ.execute();
  }

  private void OnApplicationPause(bool pause)
  {
  }

  /// <summary>
  /// Callback for the tutorial manager. Empty task lists are ignored.
  /// </summary>
  private void addTutorialTasks(TaskSystem.Tasks tasks)
  {
    if (tasks.Count <= 0)
      return;
    this._taskQ.add(tasks);
  }
}
