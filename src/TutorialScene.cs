/*
 * Changes game main for the tutorial. It records the cooperative card that was used and the player
 * characters it targeted into the tutorial save data. It builds the controller set with a tutorial
 * unit controller and the tutorial cockpit, and skips the network reply tasks. On entering the
 * reply step, it queues the dungeon-enter tutorial events followed by a task that clears the reply
 * character codes.
 */
using UnityEngine;
using System;

public class TutorialScene : GameMainScene
{
    public override bool addCardEffectLandingTasks(ITaskHolder tasks, CardFunc.Target target, MasterCard card)
    {
        if (card.type == MasterCard.TYPE.COOP)
        {
            // Only COOP cards are recorded; the id stored is the card from the current character's
            // card selection result.
            unitCtrl.playerCtrl.chara.playerDungeon.tutorialSaveData.usedCardId = unitCtrl.playerCtrl.player.getCurrentPlayerCharacter().playerDungeon.cardSelectResult.card.m.cardId;

            var units = target.units;
            if (units != null)
            {
                foreach (var unit in units)
                {
                    var playerUnit = unit as GameMainRealPlayerUnit;
                    if (playerUnit == null)
                    {
                        continue;
                    }
                    // Only real player units are recorded, and each character code is added at
                    // most once.
                    if (unitCtrl.playerCtrl.chara.playerDungeon.tutorialSaveData.targetCharaCodes.Contains(playerUnit.chara.characterCode))
                    {
                        continue;
                    }
                    unitCtrl.playerCtrl.chara.playerDungeon.tutorialSaveData.targetCharaCodes.Add(playerUnit.chara.characterCode);
                }
            }
        }

        // The base effect tasks are still added for every card type.
        return base.addCardEffectLandingTasks(tasks, target, card);
    }

    protected override void Awake()
    {
        base.Awake();

        // Set after base.Awake, so this subclass's full type name replaces anything the base set.
        _className = GetType().FullName;
    }

    /*---

    protected override IGameMainController[] createControllers ()

    ----*/
    protected override IGameMainController[] createControllers()
    {
        if (_cockpitCtrl == null)
        {
            // The cockpit is found once and reused on later calls.
            _cockpitCtrl = GameObject.FindObjectOfType<TutorialCockpit>();
            Sys.assert(_cockpitCtrl != null, "Cockpit controller is not found in TutorialScene.");
        }

        var result = new IGameMainController[] {
            new TutorialUnit(),
            new GameMainDungeon(),
            new GameMainHeritage(),
            new GameMainCamera(),
            _cockpitCtrl,
            new GameMainShadow()
        };

        // The array length must equal the number of entries in GameMainScene.CONTROLLER, so adding
        // or removing a controller without updating that enum fails this assert.
        Sys.assert(result.Length == EnumExtension.Length<GameMainScene.CONTROLLER>(), "Controllers length is invalid in TutorialScene.");

        return result;
    }

    /*---

    protected override void addNetworkApiReplyTasks (TaskSystem tasks, List<ReplyTarget> targets)

    ----*/
    protected override void addNetworkApiReplyTasks(TaskSystem tasks, System.Collections.Generic.List<ReplyTarget> targets)
    {
        // バージョンチェックなどはチュートリアルでは絶対に行わないため、何もしない
    }

    /*---

    protected override void entryReplyProcess (FSMSystem fsm)

    ----*/
    protected override void entryReplyProcess(FSMSystem fsm)
    {
        base.entryReplyProcess(fsm);

        var tasks = new TaskSystem.Tasks();

        // ダンジョン入場後photonルーム再接続前

        tutorial.addTutorialEventTasks(tasks, TutorialDef.LOCATION.DUNGEON, TutorialDef.TIMING.DUNGEON_ENTER);

        // Added after the tutorial event tasks in the same list, so the clearing task comes after
        // those events.
        tasks.Add(new Task((() =>
        {
            unitCtrl.playerCtrl.chara.playerDungeon.tutorialSaveData.enableReplyCharaCodes.Clear();
        })));


        // Queued as a group on the game task queue once the base reply processing has run.
        _gameTaskQ.@add(tasks);
    }
}
