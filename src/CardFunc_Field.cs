/*
 * Card effects that act on dungeon map points. They clear, disable or place point events, apply a
 * torch condition that opens points around the player, and place a candle that opens an area
 * around a target point and marks it with an event. The work happens in updateData over
 * target.points or target units. TorchBuff and Candle also send the opened point ids to the server
 * through NetworkApiDungeonLimitOpenPoint. Candle works out its area once in init and keeps it in
 * _openPoints, which both its pre tasks and its updateData read.
 */
using System.Collections.Generic;
using UnityEngine;
using dungeon = GameMainDungeon;

/// <summary>
/// カードイベント一覧
/// </summary>
public static partial class CardFunc
{
    private partial class ClearEvent : AbstractFunc
    {
        //----- method -----

        protected override bool addPreTasks(TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, Target target)
        {
            // No pre tasks are queued; the event is cleared in updateData.
            return false;
        }

        protected override void updateData(GameSceneRoot scene, ISceneUnit invoker, Target target)
        {
            var points = target.points;

            //イベントポイントがなければ終了
            if (points == null || points.Count <= 0)
            {
                return;
            }

            points.ForEach(point =>
            {
                // Each target point clears its event with the arguments false and 1.0f.
                point.clearEvent(false, 1.0f);
            });
        }

        protected override bool addPostTasks(TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, Target target)
        {
            return true;
        }
    }

    private class DisableEvent : AbstractFunc
    {
        //----- method -----
        public DisableEvent()
        {
        }

        public override bool init(GameSceneRoot scene, ISceneUnit invoker, Target target, string[] values, uint effectiveCardUid)
        {
            if (!base.init(scene, invoker, target, values, effectiveCardUid))
            {
                return false;
            }

            return true;
        }

        protected override bool addPreTasks(TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, Target target)
        {
            return false;
        }

        protected override void updateData(GameSceneRoot scene, ISceneUnit invoker, Target target)
        {
            var points = target.points;

            //イベントポイントがなければ終了
            if (points == null || points.Count <= 0)
            {
                return;
            }

            points.ForEach(point =>
            {
                // Every target point has its event disabled, whether or not it holds a trap.
                point.disableEvent();
            });
        }

        protected override bool addPostTasks(TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, Target target)
        {
            return true;
        }
    }

    private class DisableEventDebuff : DisableEvent
    {
        //----- method -----
        protected override void updateData(GameSceneRoot scene, ISceneUnit invoker, Target target)
        {
            var points = target.points;

            //イベントポイントがなければ終了
            if (points == null || points.Count <= 0)
            {
                return;
            }

            points.ForEach(point =>
            {
                // Unlike DisableEvent, only points holding a trap are disabled; points without one
                // keep their event.
                if(!point.data.isExistsTrap)
                {
                    return;
                }
                point.disableEvent();
            });
        }
    }

    private class SetEvent : AbstractFunc
    {
        //----- field -----
        private uint _limitTime = 0;
        private AbstractMasterDungeonEvent.EVENT_ID _eventId;
        private List<uint> _eveValues = new List<uint>();

        //----- method -----
        public SetEvent()
        {
        }

        public override bool init(GameSceneRoot scene, ISceneUnit invoker, Target target, string[] values, uint effectiveCardUid)
        {
            if(!base.init(scene, invoker, target, values, effectiveCardUid))
            {
                return false;
            }

            // values[0] is the event's time limit and values[1] is the event id. If either fails
            // to parse, init fails.
            if(!tryParseUInt(values, 0, out _limitTime))
            {
                return false;
            }

            if(!tryParseEnum(values, 1, out _eventId))
            {
                return false;
            }

            uint optionParam1 = 0;
            uint optionParam2 = 0;
            // The two option parameters are optional because their parse results are ignored.
            // Exactly two entries are added to _eveValues on each successful init.
            tryParseUInt(values, 2, out optionParam1);
            tryParseUInt(values, 3, out optionParam2);
            _eveValues.Add(optionParam1);
            _eveValues.Add(optionParam2);

            return true;
        }

        protected override bool addPreTasks(TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, Target target)
        {
            return false;
        }

        protected override void updateData(GameSceneRoot scene, ISceneUnit invoker, Target target)
        {

            var points = target.points;
            //イベントポイントがなければ終了
            if (points == null || points.Count <= 0)
            {
                return;
            }

            points.ForEach(point =>
            {
                // Points that already hold an event keep it. Only points without one get the new
                // event id, time limit and option values.
                if(point.data.isExistsEvent)
                {
                    return;
                }
                point.setNewEvent(_eventId, _limitTime, _eveValues);
            });
        }

        protected override bool addPostTasks(TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, Target target)
        {
            // Adds a one-second wait after the data change.
            tasks.Add(new WaitTimeTask(1.0f));

            return true;
        }
    }

    private class TorchBuff : ConditionBase
    {
        //----- method -----
        public TorchBuff()
        {
            condition = AbstractUnit.CONDITION.TORCH;
            selTarget = CONDITION_TARGET.UNIT;
        }

        protected override void updateData(GameSceneRoot scene, ISceneUnit invoker, Target target)
        {
            base.updateData(scene, invoker, target);

            var gmp = invoker as GameMainPlayer;
            if (gmp == null)
            {
                return;
            }

            // Nothing is opened unless the invoker is a GameMainPlayer who holds TORCH after the
            // base update.
            if (!gmp.chara.isCondition(AbstractUnit.CONDITION.TORCH))
            {
                return;
            }

            var gms = scene as GameMainScene;
            var pointId = gmp.player.getCurrentPlayerCharacter().dungeon.pointId;

            var charaPoints = new List<uint>();
            charaPoints.Add(pointId);

            var openPoints = new List<uint>();
            var currentRouts = new List<uint>();
            var searchedPoints = new List<uint>();

            // Searches from the player's current point out to the torch range, seeded with that
            // point and passing a predicate on each point's locked flag. The resulting openPoints
            // are the ids sent to the server.
            gms.dungeonCtrl.searchArea(pointId, gmp.chara.getConditionParam(AbstractUnit.CONDITION.TORCH).torchRange, charaPoints, out openPoints,
                out currentRouts, out searchedPoints, (p, s) => p.data.isLocked);

            // Only the request is sent; no point is opened locally here.
            NetworkApiDungeonLimitOpenPoint api = new NetworkApiDungeonLimitOpenPoint();
            openPoints.ForEach(point =>
            {
                api.pointIds.Add(point);
            });
            api.addRequest();
        }

        protected override bool addPostTasks(TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, Target target)
        {
            var units = target.units;
            var gms = scene as GameMainScene;
            units.ForEach(sceneUnit =>
            {
                var ap = sceneUnit as AbstractPlayerController;
                if(ap == null)
                {
                    return;
                }

                // After each player controller's torch effect, a task refreshes its condition
                // display. The local GameMainPlayer updates the effect at its current point, and a
                // GameMainRealPlayerUnit is updated through dungeonCtrl when the scene is a
                // GameMainScene.
                ap.addTorchEffectTasks(tasks);
                tasks.Add(new Task(() =>
                {
                    var player = sceneUnit as GameMainPlayer;
                    var realPlayer = sceneUnit as GameMainRealPlayerUnit;
                    if(player != null)
                    {
                        player.updateEffectPointWithCondition(player.player.getCurrentPlayerCharacter().dungeon.pointId);
                    }
                    else if(realPlayer != null && gms != null)
                    {
                        gms.dungeonCtrl.updateRealPlayerConditionEffect(realPlayer);
                    }

                    return;
                }));
            });

            return true;
        }
    }

    private class Candle : AbstractFunc
    {
        //----- field -----
        private uint _limitTime = 0;
        private uint _step = 0;
        private List<GameMainDungeonPoint> _openPoints = new List<GameMainDungeonPoint>();

        //----- method -----
        public Candle()
        {
        }

        public override bool init(GameSceneRoot scene, ISceneUnit invoker, Target target, string[] values, uint effectiveCardUid)
        {
            if(!base.init(scene, invoker, target, values, effectiveCardUid))
            {
                return false;
            }

            if(!tryParseUInt(values, 0, out _limitTime))
            {
                return false;
            }

            if (!tryParseUInt(values, 1, out _step))
            {
                return false;
            }
            // The card's step count includes the base point, so the search range is one less.
            // Example: a step of 3 searches 2 steps out from the base point.
            --_step;

            var points = target.points;

            if (points == null || points.Count <= 0)
            {
                // With no target point there is nothing to search around, so init fails.
                return false;
            }

            var gms = scene as GameMainScene;
            var basePoint = points.First<GameMainDungeonPoint>();

            List<uint> restArround;
            List<uint> currentRout;
            List<uint> charaRouts = new List<uint>();
            List<uint> searchedPoints = new List<uint>();

            // Searches from the first target point with an empty start route and a predicate on
            // each point's locked flag. The points returned in restArround, plus the base point
            // itself added last, make up _openPoints.
            gms.dungeonCtrl.searchArea(basePoint.data.data.pointId, _step, charaRouts, out restArround, out currentRout, out searchedPoints, (p, s) => p.data.isLocked);

            foreach (uint pointId in restArround)
            {
                _openPoints.Add(gms.dungeonCtrl.getPoint(pointId));
            }
            _openPoints.Add(basePoint);

            return true;
        }

        protected override bool addPreTasks(TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, Target target)
        {
            var gmscene = scene as GameMainScene;

            if (_openPoints.Count <= 0)
            {
                return false;
            }

            // Moves the camera, lerping to the far distance, to the centre of the positions of all
            // _openPoints, and waits for the camera to settle. Half a second then passes.
            tasks.Add(new Task(() =>
            {
                List<Vector3> poses = new List<Vector3>();
                _openPoints.ForEach(p =>
                {
                    poses.Add(p.data.data.pos);
                });

                gmscene.cameraCtrl.setTarget(poses.ToArray().Center(), GameMainCamera.CAMERA_DISTANCE_TYPE.FAR, AbstractCameraController.Target.TYPE.LERP, null);
                gmscene.cameraCtrl.createWaitCameraFixTask();
            }));

            tasks.Add(new WaitTimeTask(0.5f));
            return false;
        }

        protected override void updateData(GameSceneRoot scene, ISceneUnit invoker, Target target)
        {
            var points = target.points;
            if (points == null || points.Count <= 0)
            {
                return;
            }
            var point = points.First<GameMainDungeonPoint>();

            // If the base point already holds an event, no point is opened and no candle event is
            // placed.
            if (point.data.isExistsEvent)
            {
                return;
            }
            //すでに開かれている位置にある先ほどのポイント以外のポイントを一定時間開時固定してカード効果があったものとしておく
            if (_openPoints.Count <= 0)
            {
                return;
            }
            _openPoints.ForEach(p =>
            {
                // Force-opened points are left alone. The rest open for _limitTime with the flag
                // true, where EnemyFaint and EnemyWeak pass false.
                if (p.data.isForceOpen)
                {
                    return;
                }
                p.limitOpen(_limitTime, true);
            });

            //立っている位置にイベントを追加する
            List<uint> eveValues = new List<uint>();
            // The candle event goes on the first target point, using the card's time limit and an
            // empty value list.
            point.setNewEvent(AbstractMasterDungeonEvent.EVENT_ID.CANDLE_EVNENT, _limitTime, eveValues);

            var gmp = invoker as GameMainPlayer;
            if(gmp == null)
            {
                return;
            }

            //カンテラで開いたポイントをサーバに送る
            NetworkApiDungeonLimitOpenPoint api = new NetworkApiDungeonLimitOpenPoint();
            // Every point in _openPoints is reported, including the force-opened ones skipped
            // above. The request is sent only when the invoker is a GameMainPlayer.
            _openPoints.ForEach(p =>
            {
                api.pointIds.Add(p.data.data.pointId);
            });
            api.addRequest();
        }

        protected override bool addPostTasks(TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, Target target)
        {
            return true;
        }
    }
}
