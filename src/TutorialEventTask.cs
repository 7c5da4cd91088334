/*
 * Runs tutorial events defined in the tutorial master. IDs found by location and timing are
 * filtered by completion, trigger prerequisites and the current dungeon and floor, then turned
 * into task batches that show messages, change UI, alter the character or record completion. init
 * must run first: it stores the scene task queue and UI that most paths use, and it hooks the
 * scene's tutorialAction so each invocation runs one queued ID. The check methods post their own
 * batches to the scene queue and return whether the player may proceed. The state-management flag
 * decides whether completion is checked and recorded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary> チュートリアルでのイベント用の処理 </summary>
public partial class TutorialEventTask {

  /// <summary> チュートリアルダンジョンのID </summary>
  public static readonly uint TRAINING_DUNGEON_ID = 1000;

  /// <summary> メッセージのID </summary>
  public static readonly uint TRAINING_DUNGEON_MESSAGE_01 = 97;

  /// <summary> メッセージのID </summary>
  public static readonly uint TRAINING_DUNGEON_MESSAGE_02 = 74;

  public const uint ITEM_ID_NURSE_CALL = 4;                // 医療キットのマスタID

  /// <summary> ステート管理をするかどうか </summary>
  public bool isStateManage {
    get {
      return _isStateManage;
    }
    set {
      _isStateManage = value;
    }
  }

  AbstractSceneRoot _scene;                     // シーンクラスへの参照
  AbstractUIRoot _ui;                           // UIへの参照

  /// <summary>
  /// Every check method posts its batch here, so init must have set it before any of them is
  /// called.
  /// </summary>
  TaskQueue _sceneTaskQ;                        // シーングループのタスクキューへの参照

  TutorialMessageWindowParam.NotificationSpeakerExRanker _notificationSpeakerExRanker;      // 通知用のスピーカーを決定させるランカーへの参照(NULL可)

  TutorialMessageWindowParam.SetTargetPointIcon _setTargetPointIcon;                        // TargetPointIconをセットするのに使用するデリゲートへの参照(NULL可)

  /// <summary> チュートリアルクエ </summary>
  Queue<TutorialDef.ID> _tutorialQue = new Queue<TutorialDef.ID>();

  /// <summary> ステート管理をするかどうか </summary>
  bool _isStateManage = true;


  /// <summary> タイミングをセットする </summary>
  public void addTiming(TutorialDef.LOCATION location, TutorialDef.TIMING timing) {
    // Looks up every tutorial ID registered for this location and timing and enqueues them through
    // add. Nothing runs until the scene invokes tutorialAction, which consumes one ID per call.
    var drv = DataManager.getInstance().masterTutorialBase;

    var ids = drv.getTutorialBasePackIdList(location, timing);

    add(ids.ToArray());
  }


  /// <summary> チュートリアルのイベントをセット </summary>
  public void add(params TutorialDef.ID[] ids) {
    if (ids == null || ids.Length <= 0) { return; }
    for (int i = 0, count = ids.Length; i < count; ++i) {
      // Skips IDs that are already waiting, so the queue holds each ID at most once. An ID can be
      // queued again once it has been dequeued.
      if (_tutorialQue.Contains(ids[i])) {
        continue;
      }
      _tutorialQue.Enqueue(ids[i]);
    }
  }


  /// <summary> 初期化 </summary>
  public void init(
      GameSceneRoot scene, AbstractUIRoot ui, TaskQueue sceneTaskQ,
      bool isStateManage = true,
      TutorialMessageWindowParam.SetTargetPointIcon setTargetPointIcon = null,
      TutorialMessageWindowParam.NotificationSpeakerExRanker notificationSpeakerExRanker = null
      ) {
    _ui = ui;
    _scene = scene;
    _sceneTaskQ = sceneTaskQ;
    // Defaults to true. When false, addDetailTasks ignores completion state and triggers, and no
    // path adds completion tasks or clears the dungeon save IDs.
    _isStateManage = isStateManage;
    _notificationSpeakerExRanker = notificationSpeakerExRanker;
    _setTargetPointIcon = setTargetPointIcon;

    // 委譲先を設定
    scene.tutorialAction = () => {
      // Each call of scene.tutorialAction dequeues and runs a single queued tutorial, so the scene
      // decides the pace at which queued IDs are consumed.
      addTutorialEvent();
    };
  }
  /// <summary> タイミングチェックして、チュートリアルが必要かを判定 </summary>
  public bool isTriggerCheckTiming(TutorialDef.LOCATION location, TutorialDef.TIMING timing, bool msgFlag = true) {
    var tutorialManager = TutorialManager.getInstance();
    var drv = DataManager.getInstance().masterTutorialBase;

    var ids = drv.getTutorialBasePackIdList(location, timing);

    // 未クリア＋トリガー式のもの抽出
    var packs = new List<MasterTutorialBasePack>();
    // Keeps only uncompleted CROSS_BORDER packs, dropping dungeon-only packs whose dungeon or
    // floor does not match. With no match the method returns true and posts nothing.
    for (int i = 0, count = ids.Count; i < count; ++i) {
      var id = (uint)ids[i];
      var pack = drv.getTutorialBasePack(id);
      if (pack.action != TutorialDef.ACTION.CROSS_BORDER) { continue; }
      // クリア済みかどうかで判定？
      if (tutorialManager.isCompleteTutorial(pack.id)) { continue; }
      // ダンジョンかどうか
      if (
          (pack.location == TutorialDef.LOCATION.IN_DUNGEON_EVENT ||
           pack.location == TutorialDef.LOCATION.IN_DUNGEON_WITH_PLAY_EFFECT) &&
          !isEnableTutorialInDungeon(pack)) { continue; }
      packs.Add(pack);
    }
    if (packs.Count == 0) {
      return true;
    }
    // Exactly one matching pack is expected for a location and timing; only packs[0] is used
    // below.
    Sys.assert(packs.Count == 1, "tutorial invalid setting. location:"+location.ToString()+" timing:"+timing.ToString());

    var chara = DataManager.getInstance().player.getMine().getCurrentPlayerCharacter();
    // Crossing is allowed once the pack's trigger tutorial is completed or is still waiting in the
    // character's sumUpSaveTutorialIds to be saved.
    bool flag = tutorialManager.isCompleteTutorial(packs[0].trigger) || chara.sumUpSaveTutorialIds.Contains(packs[0].trigger);

    var tasks = new TaskSystem.Tasks();

    // マスクする条件を満たしていたらマスクしてメッセージを表示した後に、マスクを解除する
    ScreenMask mask = null;
    // When crossing is blocked and msgFlag is true, the screen is masked and the pack's message is
    // queued. With msgFlag false nothing is shown and the caller only gets false. When crossing is
    // allowed, completion is recorded only under state management.
    if (!flag) {
      if (msgFlag) {
        // The mask appears at once, before the batch runs, because dispScreenMask is called
        // directly rather than inside a task.
        mask = OverlayManager.getInstance().dispScreenMask(ScreenMaskDef.ID.TUTORIAL, AbstractScreenMask.ALPHA_TYPE.PALE);
        // ここにメッセージタスクを追加する
        tutorialManager.addDispTutorialMessageTask(tasks,packs[0].getMessageId(), this._setTargetPointIcon, _notificationSpeakerExRanker);
      }
    } else {
      if (_isStateManage) {

        // 完了タスクを追加
        tutorialManager.addCompleteTutorialTask(tasks, packs[0]);
      }
    }

    // The unmask task is appended after the message tasks of the same batch, so the mask stays up
    // while they run.
    if (mask != null) {
      tasks.Add(new Task(() => {
        OverlayManager.getInstance().endDispScreenMask(mask);
      }));
    }

    // シーン用FrameTaskQueueに登録
    _sceneTaskQ.add(tasks);

    return flag;
  }
  /// <summary> タイミングチェックして、チュートリアル中に指定アイテムの所持のチェックを行う </summary>
  public bool isItemCheckTiming(TutorialDef.LOCATION location, TutorialDef.TIMING timing) {
    // Returns true when no tutorial is registered for the timing. Otherwise it asks isExistItem
    // for each ID and stops at the first failure.
    var drv = DataManager.getInstance().masterTutorialBase;
    var tutorialIds = drv.getTutorialBasePackIdList(location, timing);
    if (tutorialIds.Count == 0) {                           // 指定なしの場合はOKとする
      return true;
    }
    bool flag = true;
    // Each isExistItem call posts its own batch to the scene queue, so packs that passed may
    // already have queued completion tasks before a later pack fails.
    for (int i = 0, count = tutorialIds.Count; i < count; ++i) {

      // チュートリアル情報から指定のアイテムが持っているかを確認
      if (!isExistItem(tutorialIds[i])) {
        flag = false;
        break;
      }
    }
    return flag;
  }
  /// <summary> タイミングチェックして、チュートリアル中に指定カードが揃っているか判定 </summary>
  public bool isDeckCheckTiming(TutorialDef.LOCATION location, TutorialDef.TIMING timing) {
    var tutorialManager = TutorialManager.getInstance();
    var drv = DataManager.getInstance().masterTutorialBase;
    var ids = drv.getTutorialBasePackIdList(location, timing);

    // 未クリア＋トリガー式のもの抽出
    var packs = new List<MasterTutorialBasePack>();
    var chara = DataManager.getInstance().player.getMine().getCurrentPlayerCharacter();
    // Unlike isTriggerCheckTiming, a non-zero trigger here is a prerequisite: a pack whose trigger
    // is neither completed nor pending save is skipped, not checked.
    for (int i = 0, count = ids.Count; i < count; ++i) {
      var id = (uint)ids[i];
      var pack = drv.getTutorialBasePack(id);
      if (pack.action != TutorialDef.ACTION.DECK_CHECK) { continue; }
      // クリア済みかどうかで判定？
      if (tutorialManager.isCompleteTutorial(pack.id)) { continue; }
      // トリガー条件があれば確認
      if (pack.trigger != (TutorialDef.ID)0 &&
          !tutorialManager.isCompleteTutorial(pack.trigger) &&
          !chara.sumUpSaveTutorialIds.Contains(pack.trigger)) {
        continue;
      }
      // ダンジョンかどうか
      if (
          (pack.location == TutorialDef.LOCATION.IN_DUNGEON_EVENT ||
           pack.location == TutorialDef.LOCATION.IN_DUNGEON_WITH_PLAY_EFFECT) &&
          !isEnableTutorialInDungeon(pack)) { continue; }
      packs.Add(pack);
    }
    if (packs.Count == 0) {
      return true;
    }

    // Only the first matching pack is evaluated; any others are ignored.
    var onetime = packs[0];
    bool flag = false;

    // ラベル全カードの場合
    var player = DataManager.getInstance().player.getMine();
    var collectionCards = player.cards;
    var useCards = chara.curDeck;

    // values[1] selects the comparison. Empty or 0 compares the number of owned cards with the
    // number of cards in the current deck, so the check passes only when the counts match. Any
    // other number N selects card type N-1 and compares owned cards of that type with deck cards
    // of that type; for example "2" compares cards of (MasterCard.TYPE)1. Text that is not a
    // number makes int.Parse throw.
    var str = onetime.values[1];
    if (string.IsNullOrEmpty(str) || int.Parse(str) == 0) {
      int collectionCardsCount = collectionCards.Count;
      int useCardsCount = player.getCurrentPlayerCharacter().curDeck.getAllCards().Count;
      flag = (collectionCardsCount == useCardsCount);
    } else {
      var type = (MasterCard.TYPE)(int.Parse(str) - 1);     // ラベル＋１してる？
      var collectionIdList = new List<uint>();
      foreach (var card in collectionCards) {
        if (card.m.type != type) { continue; }
        collectionIdList.Add(card.m.cardId);
      }
      var useCardList = useCards.getCards(type);
      flag = (collectionIdList.Count == useCardList.Count);
    }

    var tasks = new TaskSystem.Tasks();

    // マスクする条件を満たしていたらマスクしてメッセージを表示した後に、マスクを解除する
    ScreenMask mask = null;
    // A failed deck check masks the screen and queues the pack's message. A passing check records
    // completion only under state management.
    if (!flag) {
      mask = OverlayManager.getInstance().dispScreenMask(ScreenMaskDef.ID.TUTORIAL, AbstractScreenMask.ALPHA_TYPE.PALE);

      // ここにメッセージタスクを追加する
      tutorialManager.addDispTutorialMessageTask(tasks, onetime.getMessageId(),
      this._setTargetPointIcon, _notificationSpeakerExRanker);
    } else {
      if (_isStateManage) {
        // 完了タスクを追加
        tutorialManager.addCompleteTutorialTask(tasks, onetime);
      }
    }
    // This task is added even when no mask was shown, in which case endDispScreenMask receives
    // null.
    tasks.Add(new Task(() => {
      OverlayManager.getInstance().endDispScreenMask(mask);
    }));

    // シーン用FrameTaskQueueに登録
    _sceneTaskQ.add(tasks);

    return flag;
  }

  /// <summary> チュートリアル中援助カードを召喚している場合のチェック </summary>
  public bool isAssistCheckTiming(TutorialDef.LOCATION location, TutorialDef.TIMING timing) {
    // ダンジョンの時しかこのタイミングは使わないので、ゲームシーンでなければ即抜ける
    var battleScene = _scene as BattleScene;
    // Outside a BattleScene this returns false, whereas the other checks return true when nothing
    // applies.
    if (battleScene == null) {
      return false;
    }

    var tutorialManager = TutorialManager.getInstance();
    var drv = DataManager.getInstance().masterTutorialBase;
    var ids = drv.getTutorialBasePackIdList(location, timing);

    // 未クリア＋トリガー式のもの抽出
    var packs = new List<MasterTutorialBasePack>();
    var chara = DataManager.getInstance().player.getMine().getCurrentPlayerCharacter();
    for (int i = 0, count = ids.Count; i < count; ++i) {
      var id = (uint)ids[i];
      var pack = drv.getTutorialBasePack(id);
      // The filtering matches isDeckCheckTiming but selects FORMATIONCARD_CHECK packs.
      if (pack.action != TutorialDef.ACTION.FORMATIONCARD_CHECK) { continue; }
      // クリア済みかどうかで判定？
      if (tutorialManager.isCompleteTutorial(pack.id)) { continue; }
      // トリガー条件があれば確認
      if (pack.trigger != (TutorialDef.ID)0 &&
          !tutorialManager.isCompleteTutorial(pack.trigger) &&
          !chara.sumUpSaveTutorialIds.Contains(pack.trigger)) {
        continue;
      }
      // ダンジョンかどうか
      if (
          (pack.location == TutorialDef.LOCATION.IN_DUNGEON_EVENT ||
           pack.location == TutorialDef.LOCATION.IN_DUNGEON_WITH_PLAY_EFFECT) &&
          !isEnableTutorialInDungeon(pack)) { continue; }
      packs.Add(pack);
    }
    if (packs.Count == 0) {
      return true;
    }

    var onetime = packs[0];
    // Passes when the cockpit controller reports a formation card in use; the mask, message and
    // completion handling then follow the deck check.
    bool flag = (battleScene.cockpitCtrl.useFormationCard != null);

    var tasks = new TaskSystem.Tasks();

    // マスクする条件を満たしていたらマスクしてメッセージを表示した後に、マスクを解除する
    ScreenMask mask = null;
    if (!flag) {
      mask = OverlayManager.getInstance().dispScreenMask(ScreenMaskDef.ID.TUTORIAL, AbstractScreenMask.ALPHA_TYPE.PALE);

      // ここにメッセージタスクを追加する
      tutorialManager.addDispTutorialMessageTask(tasks, onetime.getMessageId(),
      this._setTargetPointIcon, _notificationSpeakerExRanker);
    } else {
      if (_isStateManage) {
        // 完了タスクを追加
        tutorialManager.addCompleteTutorialTask(tasks, onetime);
      }
    }
    tasks.Add(new Task(() => {
      OverlayManager.getInstance().endDispScreenMask(mask);
    }));

    // シーン用FrameTaskQueueに登録
    _sceneTaskQ.add(tasks);

    return flag;
  }


  /// <summary> チュートリアルイベントのタスク追加(リストで) </summary>
  public void addTutorialEventTasks(ITaskHolder tasks, List<TutorialDef.ID> idList) {
    // A null list is a no-op. Each ID goes through addDetailTasks in list order, and its bool
    // result is dropped.
    if (idList == null) { return; }

    idList.ForEach((id) => {
      addDetailTasks(tasks, id);
    });
  }

  /// <summary> チュートリアルイベントのタスク追加 </summary>
  public void addTutorialEventTasks(ITaskHolder tasks, TutorialDef.LOCATION location, TutorialDef.TIMING timing) {
    var drv = DataManager.getInstance().masterTutorialBase;
    // Unlike addTiming, this builds every registered event straight into the caller's holder
    // instead of queueing the IDs for tutorialAction.
    var idList = drv.getTutorialBasePackIdList(location, timing);

    addTutorialEventTasks(tasks, idList);
  }

  /// <summary> ダンジョン内でチュートリアルを行ってよいかどうか (ダンジョン内限定のチュートリアル用) </summary>
  public static bool isEnableTutorialInDungeon(MasterTutorialBasePack tutorial) {
    // Requires a player whose current character is in a dungeon run that is playing.
    // ALL_DUNGEON_ID and ALL_FLOOR_ID act as wildcards, so a pack with a specific dungeon and
    // ALL_FLOOR_ID matches any floor of that dungeon.
    var player = DataManager.getInstance().player.getMine();
    if (player == null) { return false; }
    var dungeon = player.getCurrentPlayerCharacter().dungeon;
    if (dungeon == null) { return false; }
    if (!dungeon.isPlaying) { return false; }
    var dungeonId = dungeon.dungeonId;
    var floorId = dungeon.floorId;
    if (tutorial.dungeonId != MasterTutorialBasePack.ALL_DUNGEON_ID && tutorial.dungeonId != dungeonId) { return false; }
    if (tutorial.floor != MasterTutorialBasePack.ALL_FLOOR_ID && tutorial.floor != floorId) { return false; }
    return true;
  }
}

public partial class TutorialEventTask {
  /// <summary>
  /// チュートリアルイベントのタスクを追加
  /// </summary>
  void addTutorialEvent() {
    // An empty queue is a no-op. Otherwise one ID is built into a fresh batch and posted to the
    // scene queue.
    if (_tutorialQue.Count == 0) { return; }
    var id = _tutorialQue.Dequeue();
    var tasks = new TaskSystem.Tasks();
    addDetailTasks(tasks, id);
    _sceneTaskQ.add(tasks);
  }
  /// <summary>
  /// イベントの詳細のタスクを追加
  /// </summary>
  bool addDetailTasks(ITaskHolder tasks, TutorialDef.ID tutorialId) {
    var dataManager = DataManager.getInstance();

    var player = dataManager.player.getMine();
    // Nothing runs until playerTutorialState reports isTutorialEnd.
    if (!player.playerTutorialState.isTutorialEnd) { return false; }

    // IDs of 359 or below are refused here and produce no tasks.
    if ((int)tutorialId <= 359) {
      return false;
    }

    var tutorialManager = TutorialManager.getInstance();

    // With state management, completed tutorials are skipped and a non-zero trigger must already
    // be completed. Unlike in the check methods, a trigger that is only pending in
    // sumUpSaveTutorialIds does not count here.
    if (_isStateManage) {
      if (tutorialManager.isCompleteTutorial(tutorialId)) {
        return false;
      }
    }

    var drv = DataManager.getInstance().masterTutorialBase;
    var pack = drv.getTutorialBasePack((uint)tutorialId);

    if (_isStateManage) {
      // トリガー
      if (pack.trigger != (TutorialDef.ID)0
        && !tutorialManager.isCompleteTutorial(pack.trigger)
        ) {
        return false;
      }
    }

    // ダンジョンかどうかをチェック
    if (pack.location == TutorialDef.LOCATION.IN_DUNGEON_EVENT ||
      pack.location == TutorialDef.LOCATION.IN_DUNGEON_WITH_PLAY_EFFECT) {
      // ダメならイベントの処理抜ける
      if (!isEnableTutorialInDungeon(pack)) {
        // A dungeon-only pack outside its dungeon or floor returns true even though no tasks were
        // added.
        return true;
      }
    }

    // 途中で使うやつ
    GameMainDungeonPoint point = null;
    var chara = player.getCurrentPlayerCharacter();
    var gmscene = _scene as GameMainScene;

    // エフェクト表示などで使用する
    ScreenMask mask = null;

    // チュートリアルに設定されていた時はダンジョンのプレイヤからセーブフラグを保存して、行動フラグをクリア
    if (pack.timing == TutorialDef.TIMING.TUTORIAL_DUNGEON) {
      // For TUTORIAL_DUNGEON packs the ID is recorded once in the dungeon's tutorial save data and
      // a local save is queued. This happens before the action checks, so it is kept even if a
      // check below returns false.
      if (!chara.playerDungeon.tutorialSaveData.saveTutorialIds.Contains(pack.id)) {
        chara.playerDungeon.tutorialSaveData.saveTutorialIds.Add(pack.id);
        tasks.add(new LocalSaveTask());
      }
    }

    // The check actions (CHANGE_SCENE, CHECK_LEVEL, CHECK_HP, CHECK_POINT_ID) return false when
    // their condition fails, which skips the completion tasks after the switch. The other actions
    // add their work to the batch or act at once.
    switch (pack.action) {
      case TutorialDef.ACTION.DISPLAY:
        // Only DISPLAY creates a mask. The final task lifts it after the message task, and for
        // every other action that task receives null.
        mask = OverlayManager.getInstance().dispScreenMask(ScreenMaskDef.ID.TUTORIAL, AbstractScreenMask.ALPHA_TYPE.PALE);

        tutorialManager.addDispTutorialMessageTask(tasks, pack.getMessageId(), this._setTargetPointIcon, _notificationSpeakerExRanker);
        break;
      case TutorialDef.ACTION.MODAL:
        changeUiStatus(tasks, pack);
        break;
      case TutorialDef.ACTION.CHANGE_FLAG:
        if (pack.action == TutorialDef.ACTION.CHANGE_FLAG) {
          var updateTutorialId = pack.getChangeFlag();
          // A change flag of 0 adds nothing. Any other ID is marked complete when the task runs,
          // not now.
          if (updateTutorialId != 0) {
            tasks.add(new Task(() => {
              player.playerTutorialState.complete(updateTutorialId);
            }));
          }
        }
        break;
      case TutorialDef.ACTION.CHANGE_SCENE:
        gmscene = _scene as GameMainScene;
        // The event ID in values[0] must equal the event at the character's current dungeon point;
        // _scene is expected to be a GameMainScene here.
        point = gmscene.dungeonCtrl.getPoint(chara.dungeon.pointId);
        var eveId = int.Parse(pack.values[0]);
        if (eveId != (int)point.data.eve.m.eventId) { return false; }
        break;
      case TutorialDef.ACTION.CHECK_LEVEL:
        if (chara.level < pack.getCheckLevel()) { return false; }
        break;
      case TutorialDef.ACTION.CHECK_HP:
        var hpMax = chara.hpMax;
        var hp = chara.hp;
        var prug = int.Parse(pack.values[0]);
        // values[0] is a percentage of max HP, and the check passes only when HP is at or below
        // it. For example, with hpMax 250 and "40" the limit is 250*40/100 = 100, so HP 100 passes
        // and 101 fails. Multiplying as long keeps the product from overflowing before the
        // division.
        if ((hp) > ((long)hpMax * prug / 100)) { return false; }
        break;
      case TutorialDef.ACTION.CHECK_POINT_ID:
        {
          var isHit = false;
          var pointId = chara.dungeon.pointId;
          // values lists candidate point IDs, and the scan stops at the first empty entry, so IDs
          // after a gap are ignored. The check passes if any listed ID equals the current point.
          foreach (var rawId in pack.values) {
            if (string.IsNullOrEmpty(rawId)) { break; }
            if (uint.Parse(rawId) == pointId) {
              isHit = true;
              break;
            }
          }
          if (!isHit) { return false; }
        }
        break;
      case TutorialDef.ACTION.CAMERA_FORCUS:
        // The point is looked up now, but the tasks run later in order: show all dungeon icons,
        // aim the camera at the point at middle distance, then wait for the camera to settle.
        point = gmscene.dungeonCtrl.getPoint(pack.getCheckCameraPoint());
        // ダンジョンのアイコンを表示・・・
        tasks.add(new Task(() => {
          gmscene.dungeonCtrl.dispAllDungeonIcons();
        }));
        tasks.add(new Task(() => {
          gmscene.cameraCtrl.setTarget(point.data.data.pos, GameMainCamera.CAMERA_DISTANCE_TYPE.MIDDLE);
        }));
        tasks.add(gmscene.cameraCtrl.createWaitCameraFixTask());
        break;
      case TutorialDef.ACTION.SUB_HP:
        var apiSubHp = new NetworkApiSubHp();
        // The server request and the local HP change are separate tasks, with the server call
        // first.
        var subValue = uint.Parse(pack.values[0]);
        apiSubHp.value = subValue;
        tasks.add(new NetworkApiTask(apiSubHp));
        tasks.add(new Task(() => {
          /// hpが指定値より小さいなでら、死なない程度に減らす
          var sub = (chara.hp <= subValue) ? chara.hp - (uint)1 : subValue;
          chara.subHp(sub);
        }));

        // ダメージアニメ呼ぶのもついでに
        var gmScene = _scene as GameMainScene;
        // The damage animation and a red hit effect are added only in a GameMainScene, after the
        // HP tasks.
        if (gmScene != null) {
          gmScene.unitCtrl.playerCtrl.addActTasks(tasks, AbstractPlayerController.FLAGED_ANIM.DAMAGE);
          tasks.add(new OneShotEffectTask(PathDef.PACK_TYPE.TARGET_SHOT, "ef_f_target_shot/ef_f_target_shot_e",
            gmScene.unitCtrl.playerCtrl.obj.transform, null, 0f, Color.red)
          );
        }
        break;
      case TutorialDef.ACTION.CHANGE_HADN:
        // values[0] is the card type as a number and values[1] is the card ID. The first matching
        // card in the current deck that is not reloading becomes the tutorial hand card, set
        // immediately rather than through a task.
        var type = (MasterCard.TYPE)(int.Parse(pack.values[0]));
        var cardId = uint.Parse(pack.values[1]);
        var cards = chara.curDeck.getCards(type);
        foreach (var rawCard in cards) {
          var card = rawCard;
          if (card.data.m.cardId != cardId) { continue; }
          if (card.isReloading) { continue; }
          chara.playerDungeon.setTutorialHandCard(card);
          break;
        }
        break;
      case TutorialDef.ACTION.DESIGNATE_POINT_UNLOCK:
        // 指定ポイント開示と、封鎖チュートリアルを同時に実行はしない
        break;
      case TutorialDef.ACTION.DISP_POINT_SELECTION_ICON:
        // With a designated target point only the point ID is passed. Otherwise values[0] to
        // values[2] supply the point and two words. Both are read now and applied when the task
        // runs.
        if (pack.isDesignateTargetPoint()) {
          var targetPoint = pack.getTargetPointIconNullPointId();
          tasks.add(new Task(() => {
            _ui.setTargetPointIcon(targetPoint, null);
          }));
        }
        else {
          var targetPoint = pack.values[0];
          var word1 = pack.values[1];
          var word2 = pack.values[2];
          tasks.add(new Task(() => {
            _ui.setTargetPointIcon(targetPoint, word1, word2);
          }));
        }
        break;
      case TutorialDef.ACTION.CLEAR_POINT_SELECTION_ICON:
        // メッセージをクリックして指定する場合は、すぐに実行する
        addClearTargetPointTasks(tasks, pack);
        break;
      case TutorialDef.ACTION.ADD_CALLBACK_TO_BUTTON:
        addCBToButton(tasks, pack);
        break;
      case TutorialDef.ACTION.FORCE_REMOVE_HANDCARD:
        // Calls tutorialRemoveHandCard immediately for the type in values[0], not through a task.
        var removeCardType = (MasterCard.TYPE)(int.Parse(pack.values[0]));
        chara.playerDungeon.tutorialRemoveHandCard(removeCardType);
        break;

    }

    // Under state management, the dungeon save IDs are cleared and completion is recorded after
    // the action's own tasks. The mask-removal task is always added last.
    if (_isStateManage) {
      // チュートリアル分のセーブフラグを削除する
      tasks.add(new Task(() => {
                          chara.playerDungeon.tutorialSaveData.saveTutorialIds.Clear();
                        }));

      // 完了タスクを追加
      tutorialManager.addCompleteTutorialTask(tasks, pack);
    }
    // エフェクトマスクを解除
    tasks.add(new Task(() => {
      OverlayManager.getInstance().endDispScreenMask(mask);
    }));

    return true;
  }

  /// <summary>
  /// チュートリアル中のアイテムの所持状況を確認
  /// </summary>
  bool isExistItem(TutorialDef.ID tutorialId) {
    // Packs that are not ITEM_CHECK, packs already completed and dungeon-only packs outside their
    // dungeon all pass without posting anything.
    var drv = DataManager.getInstance().masterTutorialBase;
    var pack = drv.getTutorialBasePack((uint)tutorialId);

    // アイテムチェック以外ならとりあえずOK
    if (pack.action != TutorialDef.ACTION.ITEM_CHECK) { return true; }

    // チュートリアルを完了しているのならバイパスできるように
    var tutorialManager = TutorialManager.getInstance();
    if (tutorialManager.isCompleteTutorial(pack.id)) { return true; }

    // ダンジョンかどうか
    if (
      (pack.location == TutorialDef.LOCATION.IN_DUNGEON_EVENT ||
      pack.location == TutorialDef.LOCATION.IN_DUNGEON_WITH_PLAY_EFFECT) &&
      !isEnableTutorialInDungeon(pack)) {
      return true;
    }

    var player = DataManager.getInstance().player.getMine();
    bool flag = false;

    // ITEM checks the player's items and LOST checks the current character's losts map by key. Any
    // other type leaves flag false, so the message is shown.
    switch (pack.getCheckItemType()) {
      case MasterTutorialBasePack.ITEM_TYPE.ITEM:
        flag = player.isExistItem(pack.getCheckItemId());
        break;
      case MasterTutorialBasePack.ITEM_TYPE.LOST:
        var losts = player.getLostsCurrentCharacter();
        flag = losts.ContainsKey(pack.getCheckItemId());
        break;
    }

    // Unlike the other checks, no screen mask is used; the batch is posted straight to the scene
    // queue.
    var tasks = new TaskSystem.Tasks();

    if (!flag) {
      // ここにメッセージタスクを追加する
      tutorialManager.addDispTutorialMessageTask(tasks, pack.getMessageId(),
      this._setTargetPointIcon, _notificationSpeakerExRanker);
    } else {
      if (_isStateManage) {
        // 完了タスクを追加
        tutorialManager.addCompleteTutorialTask(tasks, pack);
      }
    }

    // シーン用FrameTaskQueueに登録
    _sceneTaskQ.add(tasks);

    return flag;
  }

  /// <summary>
  /// UIの状態を変更(タブやボタンなどを切り替える)
  /// </summary>
  void changeUiStatus(ITaskHolder tasks, MasterTutorialBasePack pack) {
    // The button state and the player's UI state change at once; only the local save is deferred
    // to a task.
    var stateId = pack.getUIStateId();

    _ui.setButtonState(stateId);

    var player = DataManager.getInstance().player.getMine();
    player.playerUIState.updateUIState(_ui.uiType, stateId);

    tasks.add(new LocalSaveTask());
  }

  /// <summary> 指定ポイントアイコン解除 </summary>
  void addClearTargetPointTasks(ITaskHolder tasks, MasterTutorialBasePack pack) {
    // Immediate packs clear the icons now, before the batch runs. Otherwise the clearing waits for
    // its task.
    if (pack.isImmediate()) {
      _ui.clearTargetPointIcons();
      return;
    }

    tasks.add(new Task(() => {
      _ui.clearTargetPointIcons();
    }));
  }
}

/// <summary>
/// ボタンへチュートリアルからCBを追加
/// </summary>
public partial class TutorialEventTask {
  void addCBToButton(ITaskHolder tasks, MasterTutorialBasePack pack) {
    // values[2] equal to "immediate" attaches the callback now. Otherwise it is attached when its
    // task runs, after the earlier tasks in the batch.
    var immediate = pack.values[2] == "immediate";
    if (immediate) {
      addCBToButtonProc(pack);
      return;
    }
    addAddCBToButtonTasks(tasks, pack);
  }

  void addCBToButtonProc(MasterTutorialBasePack pack) {
    // values[0] names the GameObject holding a UIButtonCustom. values[1] has the form L$T, where L
    // parses as a LOCATION and T as a TIMING.
    Sys.assert(!string.IsNullOrEmpty(pack.values[0]), "value0 is empty.\nID : " + pack.id + "\nname : " + pack.name);
    Sys.assert(!string.IsNullOrEmpty(pack.values[1]), "value1 is empty.\nID : " + pack.id + "\nname : " + pack.name);

    var gameObjName = pack.values[0];
    var ids = pack.values[1].Split(new char[] { '$' });
    Sys.assert(ids.Length >= 2, "value1 is invalid.ID : " + pack.id + "\nname : " + pack.name + "value1 : " + pack.values[1]);
    var localtion = EnumExtension.Parse<TutorialDef.LOCATION>(ids[0]);
    var timing = EnumExtension.Parse<TutorialDef.TIMING>(ids[1]);

    var gameObj = GameObject.Find(gameObjName);
    // A missing object or button makes the call return without attaching anything.
    if (gameObj == null) { return; }

    var button = gameObj.GetComponent<UIButtonCustom>();
    if (button == null) { return; }

    // Each click only queues that location and timing through addTiming; the events run later,
    // when tutorialAction is invoked.
    button.onClick.Add(new EventDelegate(() => {
      addTiming(localtion, timing);
    }));
  }

  void addAddCBToButtonTasks(ITaskHolder tasks, MasterTutorialBasePack pack) {
    tasks.add(new Task(() => {
      addCBToButtonProc(pack);
    }));
  }
}
