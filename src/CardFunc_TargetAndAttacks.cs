/*
 * Implements card effects: three dungeon warps for the player, a Target that holds what an effect
 * aims at, and a family of battle attack functions. Callers run AbstractFunc.init first, which
 * stores the scene, invoker, target and card uid; then addPreTasks, updateData and addPostTasks
 * pass that stored state to the abstract overloads. Battle functions parse their string values in
 * init, and updateData branches to hitAction or missAction on the invoker's isHit flag. A Target
 * saves its references as IDs with serializeLocalSave; deserializeLocalSave reads those IDs back,
 * and restoreSceneData must then run to turn them into live scene objects. updateSceneReference
 * rebinds an existing Target to the objects of another scene.
 */
using System;
using System.Collections.Generic;
using static TaskSystem;
using UnityEngine;

public static partial class CardFunc
{
	/// <summary>
	/// Moves the player to the first target point, but only if that point is opened and its event
	/// is a meeting point. It returns false and changes nothing when the invoker is not a
	/// GameMainPlayer, when step is zero, during a battle escape, or when there are no points. On
	/// success it queues the destination id, sets step to 0 and counts a MOVE_STEP. It then runs
	/// checkInvocateEvent. A BACK_PREV result queues the previous point after the destination, so
	/// movePointIds reads destination, then back.
	/// </summary>
	private static bool warpMeeting(GameMainScene scene, ISceneUnit invoker, Target target, MoveOption option) {
		var player = invoker as GameMainPlayer;
		if (player == null) return false;
		if (player.chara.playerDungeon.step == 0) return false;
		if (player.chara.playerDungeon.isBattleEscaping) return false;
		if (target.points == null || target.points.Count <= 0) return false;

		// Only the first point counts. Any further points in the target are ignored.
		var destPoint = ListExtension.First(target.points);
		if (!destPoint.isOpened()) return false;
		if (destPoint.data.eve == null) return false;
		if (destPoint.data.eve.m.eventId != AbstractMasterDungeonEvent.EVENT_ID.MEETING_POINT) return false;

		// The previous point must be read here, while dungeon.pointId still names the point being
		// left, because it is needed later if the event sends the player back.
		var prevPoint = scene.dungeonCtrl.getPoint(player.chara.dungeon.pointId);
		player.chara.playerDungeon.effProc.movePointIds.Add(destPoint.data.data.pointId);
		// Because step is now 0, any further warp call fails at its step check until step is set
		// to a non-zero value again.
		player.chara.playerDungeon.step = 0;
		player.chara.playerDungeon.actionCounterInDungeon.tmpCountUp(ActionCounter.TYPE.MOVE_STEP);

		var moveResult = checkInvocateEvent(scene, player, destPoint, true, option);
		if (moveResult == MOVE_OPT_RESULT.BACK_PREV) {
			player.chara.playerDungeon.effProc.movePointIds.Add(prevPoint.data.data.pointId);
		}
		return true;
	}

	/// <summary>
	/// Warps to the first target point only if a living unit there carries RESCUE_REQUEST. Unlike
	/// warpMeeting, it does not check whether the point is opened or what event it has. It returns
	/// false when no unit there is asking for rescue.
	/// </summary>
	private static bool warpResque(GameMainScene scene, ISceneUnit invoker, Target target, MoveOption option) {
		var player = invoker as GameMainPlayer;
		if (player == null) return false;
		if (player.chara.playerDungeon.step == 0) return false;
		if (player.chara.playerDungeon.isBattleEscaping) return false;
		if (target.points == null || target.points.Count <= 0) return false;

		var destPoint = ListExtension.First(target.points);
		var prevPoint = scene.dungeonCtrl.getPoint(player.chara.dungeon.pointId);
		var livingUnits = scene.unitCtrl.getLivingUnits(destPoint.data.data.pointId);
		if (livingUnits.Count == 0) return false;

		// The method returns on the first unit that requests rescue. The move is therefore queued
		// once, even when several units there ask for rescue.
		foreach (var livingUnit in livingUnits) {
			if (!livingUnit.unit.isCondition(AbstractUnit.CONDITION.RESCUE_REQUEST)) continue;

			player.chara.playerDungeon.effProc.movePointIds.Add(destPoint.data.data.pointId);
			player.chara.playerDungeon.step = 0;
			player.chara.playerDungeon.actionCounterInDungeon.tmpCountUp(ActionCounter.TYPE.MOVE_STEP);

			var moveResult = checkInvocateEvent(scene, player, destPoint, true, option);
			if (moveResult == MOVE_OPT_RESULT.BACK_PREV) {
				player.chara.playerDungeon.effProc.movePointIds.Add(prevPoint.data.data.pointId);
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// A plain warp gated by the move option, which must be WARP with PARAM.NONE. It skips the
	/// battle-escape check and all checks on the point's state that the other two warps make.
	/// </summary>
	private static bool warpMove(GameMainScene scene, ISceneUnit invoker, Target target, MoveOption option) {
		if (!option.isSet(MoveOption.TYPE.WARP, MoveOption.PARAM.NONE)) return false;

		var player = invoker as GameMainPlayer;
		if (player == null) return false;
		if (player.chara.playerDungeon.step == 0) return false;
		if (target.points == null || target.points.Count <= 0) return false;

		var destPoint = ListExtension.First(target.points);
		var prevPoint = scene.dungeonCtrl.getPoint(player.chara.dungeon.pointId);
		player.chara.playerDungeon.effProc.movePointIds.Add(destPoint.data.data.pointId);
		player.chara.playerDungeon.step = 0;
		player.chara.playerDungeon.actionCounterInDungeon.tmpCountUp(ActionCounter.TYPE.MOVE_STEP);

		var moveResult = checkInvocateEvent(scene, player, destPoint, true, option);
		if (moveResult == MOVE_OPT_RESULT.BACK_PREV) {
			player.chara.playerDungeon.effProc.movePointIds.Add(prevPoint.data.data.pointId);
		}
		return true;
	}

	/// <summary>
	/// Holds the points, units, single move route and alternative routes an effect aims at. Each of
	/// these lists may be null. The _save lists are never null and stay empty until
	/// deserializeLocalSave fills them.
	/// </summary>
	public class Target : ILocalSaveData
	{
		List<GameMainDungeonPoint>		_points;
		List<ISceneUnit>				_units;
		List<uint>						_moveRoute;
		List<List<uint>>				_routes;
        
        /// <summary>
        /// IDs read back from a save are kept here until restoreSceneData turns them into live
        /// points and units.
        /// </summary>
        List<uint>						_savePointIds		= new List<uint>();
        List<string>					_saveCharacterCodes	= new List<string>();
        List<uint>						_saveEnemyAppearIds	= new List<uint>();
        List<uint>						_saveEliminatorAppearIds	= new List<uint>();

		/// <summary>
		/// Every argument is optional. A null list is treated the same as an empty one when saving.
		/// </summary>
		public Target(List<GameMainDungeonPoint> targetPoints = null, List<ISceneUnit> targetUnits = null, List<uint> targetMoveRoute = null, List<List<uint>> targetRoutes = null)	{
			_points			= targetPoints;
			_units			= targetUnits;
			_moveRoute		= targetMoveRoute;
			_routes			= targetRoutes;
		}



		public List<GameMainDungeonPoint> points {
			get { return _points; }
			set { _points = value; }
		}

		public List<ISceneUnit> units {
			get { return _units; }
			set { _units = value; }
		}

        public List<uint> moveRoute {
			get { return _moveRoute; }
			set { _moveRoute = value; }
		}

		public List<List<uint>> routes {
			get { return _routes; }
			set { _routes = value; }
		}


		/// <summary>
		/// Writes each non-empty list under a fixed key and removes the key when the list is null
		/// or empty, so a reused dictionary keeps no stale entries. Units are split across three
		/// keys by controller type: player controllers store a characterCode, and enemy and
		/// eliminator units store an appearId. Units of any other type are not saved. If there are
		/// units but none of a given type, that key is written as an empty list.
		/// </summary>
		public void		serializeLocalSave(Dictionary<string, object> dstData) {
			if (_points != null && _points.Count > 0) {
				List<object> savePoints = new List<object>();
				_points.ForEach(point => savePoints.Add(point.data.data.pointId));
				dstData["points"] = savePoints;
			} else {
				dstData.Remove("points");
			}

			if (_units != null && _units.Count > 0) {
				List<object> saveCharacterCodes = new List<object>();
				// A player controller whose unit is not an AbstractCharacter is skipped, because
				// it has no character code to store.
				units.ForEach(unit => {
								var controller = unit as AbstractPlayerController;
								if (controller == null) return;
								var unit2 = controller.unit as AbstractCharacter;
								if (unit2 == null) return;
								saveCharacterCodes.Add(unit2.characterCode);
				});
				dstData["characterCodes"] = saveCharacterCodes;

				List<object> saveEnemyAppearIds = new List<object>();
				units.ForEach(unit => {
								var controller = unit as GameMainEnemyUnit;
								if (controller == null) return;
								var unit2 = controller.unit as Enemy;
								if (unit2 == null) return;
								saveEnemyAppearIds.Add(unit2.appearId);
				});
				dstData["enemyAppearIds"] = saveEnemyAppearIds;

				List<object> saveEliminatorAppearIds = new List<object>();
				units.ForEach(unit => {
								var controller = unit as GameMainEliminatorUnit;
								if (controller == null) return;
								var unit2 = controller.unit as Enemy;
								if (unit2 == null) return;
								saveEliminatorAppearIds.Add(unit2.appearId);
				});
				dstData["eliminatorAppearIds"] = saveEliminatorAppearIds;

			} else {
				dstData.Remove("characterCodes");
				dstData.Remove("enemyAppearIds");
				dstData.Remove("eliminatorAppearIds");
			}

			if (_moveRoute != null && _moveRoute.Count > 0) {
				List<object> saveMoveRoute = new List<object>();
				_moveRoute.ForEach(point => saveMoveRoute.Add(point));
				dstData["moveRoute"] = saveMoveRoute;
			} else {
				dstData.Remove("moveRoute");
			}

			if (_routes != null && _routes.Count > 0) {
				List<object> saveRoutes = new List<object>();
				// Each route is saved as its own list of objects, so the nesting survives the
				// round trip. For example, [[1,2],[3]] is stored as two inner lists.
				_routes.ForEach(route => {
										List<object> saveRoute = new List<object>();
										route.ForEach(point => saveRoute.Add(point));
										saveRoutes.Add(saveRoute);
				});
				dstData["routes"] = saveRoutes;
			} else {
				dstData.Remove("routes");
			}
		}

		/// <summary>
		/// Rebuilds no objects. Point and unit IDs go only into the _save lists, each cleared first
		/// so that repeated loads do not pile up. _moveRoute and _routes are replaced outright,
		/// while _points and _units stay as they were until restoreSceneData runs.
		/// </summary>
		public void		deserializeLocalSave(Dictionary<string, object> data) {
            _savePointIds.Clear();
			DataParser.parseList<uint>(data, "points",
										null,
										(i, savePoint) => _savePointIds.Add(savePoint),
										null);

            _saveCharacterCodes.Clear();
			DataParser.parseList<string>(data, "characterCodes",
										null,
										(i, saveCharacterCode) => _saveCharacterCodes.Add(saveCharacterCode),
										null);

            _saveEnemyAppearIds.Clear();
			DataParser.parseList<uint>(data, "enemyAppearIds",
										null,
										(i, saveEnemyAppearId) => _saveEnemyAppearIds.Add(saveEnemyAppearId),
										null);

            _saveEliminatorAppearIds.Clear();
			DataParser.parseList<uint>(data, "eliminatorAppearIds",
										null,
										(i, saveEliminatorAppearId) => _saveEliminatorAppearIds.Add(saveEliminatorAppearId),
										null);

			_moveRoute = DataParser.parseList<uint>(data, "moveRoute");

			_routes = new List<List<uint>>();
			// Each saved route is cast back to List<object>, and every entry is converted to uint
			// with Convert.ChangeType. For example, the stored [[1,2],[3]] becomes two uint lists.
			DataParser.parse<List<object>>(data, "routes", saveRoutes => {
												saveRoutes.ForEach(saveRoute => {
																			var s = (List<object>)Convert.ChangeType(saveRoute, typeof(List<object>));
																			var tmpRoute = new List<uint>();
																			s.ForEach(point => tmpRoute.Add((uint)Convert.ChangeType(point, typeof(uint))));
																			_routes.Add(tmpRoute);
												});
			});
		}

		/// <summary>
		/// Each helper returns at once when the cast gives null, so only the one matching the
		/// scene's type does any work.
		/// </summary>
		public void		restoreSceneData(AbstractSceneRoot scene) {
            restoreGameMainData(scene as GameMainScene);
            restoreBattleData(scene as BattleScene);
        }

        /// <summary>
        /// Adds to any existing _points and _units rather than replacing them, so calling it twice
        /// adds the saved entries twice.
        /// </summary>
        private void restoreGameMainData(GameMainScene scene) {
            if (scene == null)  return;

            var didx = scene.dungeonCtrl;
            var uidx = scene.unitCtrl;
            var pidx = uidx.playerCtrl;
            var ridx = uidx.realCtrl;
            var eneidx = uidx.enemyCtrl;
            var eliidx = uidx.eliCtrl;
	
			if (_points == null) _points = new List<GameMainDungeonPoint>();
            if (_units == null) _units = new List<ISceneUnit>();
            _savePointIds.ForEach(savePointId => _points.Add(didx.getPoint(savePointId)));
			// A saved code is checked against the local player first and then looked up among real
			// players. A code that matches neither is dropped.
			_saveCharacterCodes.ForEach(saveCharacterCode => {
	                        if (pidx.chara.characterCode.Equals(saveCharacterCode)) _units.Add(pidx);
	                        else {
	                            var getRidx = ridx.getRealPlayer(saveCharacterCode);
	                            if (getRidx != null) _units.Add(getRidx);
	                        }
			});

            _saveEnemyAppearIds.ForEach(saveEnemyAppearId => {
                            var getEneidx = eneidx.getEnemy(saveEnemyAppearId);
                            if (getEneidx != null) _units.Add(getEneidx);
            });

            _saveEliminatorAppearIds.ForEach(saveEliminatorAppearId => {
                            var getEliidx = eliidx.getEliminator(saveEliminatorAppearId);
                            if (getEliidx != null) _units.Add(getEliidx);
            });
        }

        /// <summary>
        /// A battle scene has one player controller and one enemy controller, and each saved ID
        /// either matches one of them or is dropped. Points are not restored here.
        /// </summary>
        private void restoreBattleData(BattleScene scene) {
            if (scene == null) return;

            var pidx = scene.playerCtrl;
            var eneidx = scene.enemyCtrl;

            if (_units == null) _units = new List<ISceneUnit>();
            _saveCharacterCodes.ForEach(saveCharacterCode => {
				if (pidx.chara.characterCode.Equals(saveCharacterCode)) _units.Add(pidx);
			});
            // Enemy IDs and eliminator IDs are both compared against the same single enemy
            // controller.
            _saveEnemyAppearIds.ForEach(saveEnemyAppearId => {
				if (eneidx.enemy.appearId == saveEnemyAppearId) _units.Add(eneidx);
			});
            _saveEliminatorAppearIds.ForEach(saveEliminatorAppearId => {
				if (eneidx.enemy.appearId == saveEliminatorAppearId) _units.Add(eneidx);
			});
        }

		/// <summary>
		/// Swaps each held object for its counterpart in the given scene, matching them by point
		/// id, character code or appearId.
		/// </summary>
		public void		updateSceneReference(AbstractSceneRoot scene) {
            updateGameMainReference(scene as GameMainScene);
            updateBattleReference(scene as BattleScene);
		}

        /// <summary>
        /// Points are looked up again by id, and any that no longer exist are dropped. Characters
        /// are matched to the local player first, then to real players. Enemies are looked up in
        /// the enemy controller before the eliminator controller, so an appearId found in both
        /// resolves to the enemy. Units that match nothing are removed from the list.
        /// </summary>
        private void updateGameMainReference(GameMainScene scene) {
            if (scene == null) return;

            var didx = scene.dungeonCtrl;
            var uidx = scene.unitCtrl;
            var pidx = uidx.playerCtrl;
            var ridx = uidx.realCtrl;
            var eneidx = uidx.enemyCtrl;
            var eliidx = uidx.eliCtrl;

            if (_points != null && _points.Count > 0) {
                var tmp = new List<GameMainDungeonPoint>();
                _points.ForEach(p => {
                    var point = didx.getPoint(p.data.data.pointId);
                    if (point != null) tmp.Add(point);
                });
                _points = tmp;
            }

			// A character that is not found falls through to the Enemy cast below, which fails for
			// it, so it is dropped.
			if (_units != null && _units.Count > 0) {
				var tmp = new List<ISceneUnit>();
				_units.ForEach(u => {
                    var ch = u.unit as AbstractCharacter;
                    if (ch != null) {
                        if (pidx.chara.characterCode.Equals(ch.characterCode)) {
                            tmp.Add(pidx);
                            return;
                        } else {
                            var getRidx = ridx.getRealPlayer(ch.characterCode);
                            if (getRidx != null) {
                                tmp.Add(getRidx);
                                return;
                            }
                        }
                    }

                    var eni = u.unit as Enemy;
                    if (eni != null) {
                        var getEneidx = eneidx.getEnemy(eni.appearId);
                        if (getEneidx != null) {
                            tmp.Add(getEneidx);
                            return;
                        }

                        var getEliidx = eliidx.getEliminator(eni.appearId);
                        if (getEliidx != null) tmp.Add(getEliidx);
                    }
                });
                _units = tmp;
			}
        }

        /// <summary>
        /// Keeps only the units that match this scene's single player or single enemy, replacing
        /// each with that controller. Points are left untouched.
        /// </summary>
        private void updateBattleReference(BattleScene scene) {
            if (scene == null) return;

            var pidx = scene.playerCtrl;
            var eneidx = scene.enemyCtrl;

            if (_units != null && _units.Count > 0) {
                var tmp = new List<ISceneUnit>();
                _units.ForEach(u => {
                    var ch = u.unit as AbstractCharacter;
                    if (ch != null && pidx.chara.characterCode.Equals(ch.characterCode)) {
                        tmp.Add(pidx);
                        return;
                    }

                    var eni = u.unit as Enemy;
                    if (eni != null && eneidx.enemy.appearId == eni.appearId) {
                        tmp.Add(eneidx);
                    }
                });
                _units = tmp;
            }
        }
	}

	/// <summary>
	/// Base of every card function. Its fields stay null or zero until init runs.
	/// </summary>
	abstract class AbstractFunc {
        GameSceneRoot _scene;
        ISceneUnit _invoker;
        Target _target;
        uint _effectiveCardUid;

		public AbstractFunc() {
            _scene = null;
            _invoker = null;
            _target = null;
            _effectiveCardUid = 0;
		}

		/// <summary>
		/// Defaults to END. Subclasses may override it.
		/// </summary>
		public virtual RESULT result {
			get { return RESULT.END; }
		}

        public uint effectiveCardUid {
            get { return _effectiveCardUid; }
        }

		/// <summary>
		/// The base version always succeeds. An override can return false to reject the card's
		/// values.
		/// </summary>
		public virtual bool init(GameSceneRoot scene, ISceneUnit invoker, Target target, string[] values, uint effectiveCardUid) {
            _scene = scene;
            _invoker = invoker;
            _target = target;
            _effectiveCardUid = effectiveCardUid;
			return true;
		}


		/// <summary>
		/// The no-argument wrappers pass on the state stored by init. Called before init, they pass
		/// nulls to the overloads.
		/// </summary>
		public bool addPreTasks(TaskSystem.Tasks tasks) {
			return addPreTasks(tasks, _scene, _invoker, _target);
		}

		public void updateData() {
			updateData(_scene, _invoker, _target);
		}

		public bool addPostTasks(TaskSystem.Tasks tasks) {
			return addPostTasks(tasks, _scene, _invoker, _target);
		}

        /// <summary>
        /// By default an effect targets no cards, so this returns a new empty list.
        /// </summary>
        public virtual List<uint> getTargetCardUids(GameSceneRoot scene, ISceneUnit invoker, Target target, List<uint> ignoreCardUids = null) {
            return new List<uint>();
        }


        protected abstract bool addPreTasks(TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, Target target);
		protected abstract void updateData(GameSceneRoot scene, ISceneUnit invoker, Target target);
		protected abstract bool addPostTasks(TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, Target target);
	}
	
	/// <summary>
	/// Adds value parsing to init and a hit-or-miss split to updateData. It adds no pre or post
	/// tasks: both return false.
	/// </summary>
	abstract class AbstractBattleFunc : AbstractFunc {
		public override bool init(GameSceneRoot scene, ISceneUnit invoker, Target target, string[] values, uint effectiveCardUid)	{
			// init fails if either the base init or parseValue fails. Any missing or unparsable
			// value therefore rejects the whole effect.
			if (!base.init(scene, invoker, target, values, effectiveCardUid)) return false;
			return parseValue(values);
		}

		protected override void updateData(GameSceneRoot scene, ISceneUnit invoker, Target target) {

			// isHit is read at the moment updateData runs, so the hit roll must already be set on
			// the invoker's unit.
			if (invoker.unit.isHit) {
				hitAction(scene, invoker, target);

			} else {
				missAction(scene, invoker, target);
			}


		}

		protected abstract bool parseValue(string[] values);
		protected abstract void hitAction(GameSceneRoot scene, ISceneUnit invoker, Target target);
		protected abstract void missAction(GameSceneRoot scene, ISceneUnit invoker, Target target);
		protected override bool addPreTasks(TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, Target target) {
			return false;
		}
		protected override bool addPostTasks(TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, Target target) {
			return false;
		}
	}
	
	/// <summary>
	/// Damage attack whose values are [atk, attr, critical probability]. For example, "30","1","10"
	/// gives _atk 30, the attribute BattleAttr.parse(1) and a critical probability of 10.
	/// </summary>
	class Attack : AbstractBattleFunc
	{
		protected int						_atk;
		protected BattleAttr.ATTR			_attr;
		protected uint						_criticalProbability;

		public Attack() : base() {
		}


		protected override bool parseValue(string[] values) {
			// Returns false when the entry at index 0 is missing or does not parse. Each later
			// entry is handled the same way.
			if (!tryParseInt(values, 0, out _atk)) return false;

			uint attr;
			if (!tryParseUInt(values, 1, out attr)) return false;

			if (!tryParseUInt(values, 2, out _criticalProbability)) return false;

            _attr = BattleAttr.parse(attr);

            return true;
        }
        

		/// <summary>
		/// Calls attackProc once per target. The ninth argument is true except during a bonus
		/// action, and the tenth is true. The attribute effect is added to the attacker once, after
		/// all targets are done.
		/// </summary>
		protected override void hitAction(GameSceneRoot scene, ISceneUnit invoker, Target target) {
			if (target == null) return;

            var idx = invoker as AbstractBattleUnitController;
            if (idx == null) return;

			// The typed foreach casts each unit to AbstractBattleUnitController, and a unit of any
			// other type throws InvalidCastException.
			foreach (AbstractBattleUnitController tg in target.units) {
				CardFunc.attackProc(idx,
                                    tg,
									_atk,
									_attr,
									_criticalProbability,
									false,
									false,
									false,
									!idx.scene.isBonusAction,
									true);
			}
            idx.addEffectAttr(_attr);
		}

		/// <summary>
		/// Clears the invoker's risk bet before showing the miss on every target.
		/// </summary>
		protected override void missAction(GameSceneRoot scene, ISceneUnit invoker, Target target) {
			invoker.unit.clearRiskBet();
			addMissActionAlltarget(invoker, target);
		}

        /// <summary>
        /// Each target takes 0 damage shown as MISS, and the attacker receives the attribute
        /// effect.
        /// </summary>
        protected void addMissActionAlltarget(ISceneUnit invoker, Target target) {
			var type = Battle2DEffectTask.ValueInfo.TYPE.MISS;

            foreach (AbstractBattleUnitController tg in target.units) {
				tg.receiveAttack(0, type);
            }

            var idx = invoker as AbstractBattleUnitController;
			idx.addEffectAttr(_attr);
        }
	}

    /// <summary>
    /// Same values and hit logic as Attack, except that attackProc's last argument is false. On a
    /// miss it shows MISS without clearing the risk bet.
    /// </summary>
    class NoConsumptionBurstAttack : Attack 
    {
		public NoConsumptionBurstAttack() : base()  {
		}

		protected override void hitAction(GameSceneRoot scene, ISceneUnit invoker, Target target) {
            var bIdx = invoker as AbstractBattleUnitController;
			foreach (AbstractBattleUnitController tg in target.units) {
				CardFunc.attackProc(bIdx, 
                                    tg, 
									_atk, 
									_attr,
									_criticalProbability,
									false,
									false,
									false,
									!bIdx.scene.isBonusAction,
									false);

			}
            bIdx.addEffectAttr(_attr);
        }

		protected override void missAction(GameSceneRoot scene, ISceneUnit invoker, Target target) {
            addMissActionAlltarget(invoker, target);
        }
    }

	/// <summary>
	/// Values are [min atk, max atk, attr, critical probability].
	/// </summary>
	class RandomAttack : Attack
	{
        protected int					_minAtk;
        protected int					_maxAtk;

		public RandomAttack() : base() {
		}

		protected override bool parseValue(string[] values) {
			if (!tryParseInt(values, 0, out _minAtk)) return false;

			if (!tryParseInt(values, 1, out _maxAtk)) return false;

			uint attr;
			if (!tryParseUInt(values, 2, out attr)) return false;

			if (!tryParseUInt(values, 3, out _criticalProbability)) return false;

            _attr = BattleAttr.parse(attr);

			return true;
		}


		protected override void hitAction(GameSceneRoot scene, ISceneUnit invoker, Target target) {
            var bIdx = invoker as AbstractBattleUnitController;
			foreach (AbstractBattleUnitController tg in target.units) {
				// The integer Random.Range excludes its upper bound, so adding 1 makes max
				// inclusive. For example, 10 and 20 give a roll from 10 to 20. A new roll is made
				// for each target, and _atk keeps the last one.
				_atk = UnityEngine.Random.Range(_minAtk, _maxAtk+1);
                CardFunc.attackProc(bIdx, 
                                    tg, 
									_atk, 
									_attr,
									_criticalProbability,
									false,
									false,
									false,
									!bIdx.scene.isBonusAction,
									true);

			}
            bIdx.addEffectAttr(_attr);
		}
	}

	class AllAttributeWeakAttack : Attack
	{
		public AllAttributeWeakAttack() : base() {
		}

		/// <summary>
		/// Same as Attack, except that attackProc's sixth argument, isAttrWeakness, is true.
		/// </summary>
		protected override void hitAction(GameSceneRoot scene, ISceneUnit invoker, Target target) {
			bool isAttrWeakness = true;
            var bIdx = invoker as AbstractBattleUnitController;
			foreach (AbstractBattleUnitController tg in target.units) {
				CardFunc.attackProc(bIdx, 
                                    tg, 
									_atk, 
									_attr,
									_criticalProbability,
									isAttrWeakness,
									false,
									false,
									!bIdx.scene.isBonusAction,
									true);

			}
            bIdx.addEffectAttr(_attr);
		}

	}
	
	/// <summary>
	/// Base for attacks whose subclasses parse their own values. The default parseValue accepts any
	/// input.
	/// </summary>
	abstract class SpecialAttack : AbstractBattleFunc {
		protected BattleAttr.ATTR			_attr;

		protected SpecialAttack() : base() {
		}

		protected override bool parseValue(string[] values) {
			return true;
		}

        /// <summary>
        /// Unlike Attack, a miss here also adds the attribute effect to every target, not only to
        /// the attacker.
        /// </summary>
        protected override void missAction(GameSceneRoot scene, ISceneUnit invoker, Target target) {
			uint atk = 0;
			var type = Battle2DEffectTask.ValueInfo.TYPE.MISS;

            invoker.unit.clearRiskBet();

            foreach (AbstractBattleUnitController tg in target.units) {
				tg.receiveAttack(atk, type);
				
				tg.addEffectAttr(_attr);
            }

            var idx = invoker as AbstractBattleUnitController;
			idx.addEffectAttr(_attr);
        }
	}
	
	/// <summary>
	/// Base for non-damage actions. A miss does nothing.
	/// </summary>
	abstract class SpecialAction : AbstractBattleFunc {
		protected SpecialAction() : base() {
		}

		protected override bool parseValue(string[] values) {
			return true;
		}

        protected override void missAction(GameSceneRoot scene, ISceneUnit invoker, Target target) {
        }


        /// <summary>
        /// Returns the character of the first BattlePlayer among the target units, or null if there
        /// is none.
        /// </summary>
        protected PlayerCharacter findPlayerCharacter(Target target) {
			foreach (var tg in target.units) {
                var player = tg as BattlePlayer;
                if (player == null) continue;

				return player.chara;
			}
			return null;
        }
	}

	/// <summary>
	/// An Attack that heals the attacker. Index 3 adds the absorption rate, a percentage of the
	/// damage dealt.
	/// </summary>
	class HpAbsorptionAttack : Attack
	{
		uint						_absorptionRate;

		public HpAbsorptionAttack() : base() {
		}

		protected override bool parseValue(string[] values) {
			// The base Attack parser reads indices 0 to 2 first, so index 3 is the only new value.
			if (!base.parseValue(values)) return false;

			if (!tryParseUInt(values, 3, out _absorptionRate)) return false;

			return true;
		}


		protected override void hitAction(GameSceneRoot scene, ISceneUnit invoker, Target target) {

			uint atk;
            var bIdx = invoker as AbstractBattleUnitController;
			foreach (AbstractBattleUnitController tg in target.units) {
                atk = CardFunc.attackProc(bIdx, 
                                        tg, 
                                        _atk, 
                                        _attr,
                                        _criticalProbability,
                                        false,
                                        false,
                                        false,
                                        !bIdx.scene.isBonusAction,
                                        true);
				// Damage times rate, divided by 100 and floored. For example, 45 damage at rate 30
				// gives 13.5, which becomes 13. Healing is applied per target, so hitting several
				// targets heals several times.
				var heal = (uint)Mathf.FloorToInt(atk * _absorptionRate * 0.01f);
                bIdx.receiveHeal(heal);
			}
            bIdx.addEffectAttr(_attr);
		}
	}

	/// <summary>
	/// Values are [ratio, attr]. The ratio goes to attackProc in the slot where other attacks pass
	/// their attack value.
	/// </summary>
	class HpRatioDamage : SpecialAttack
	{
		uint						_ratio;

		public HpRatioDamage()	: base()  {
		}

		protected override bool parseValue(string[] values) {

			if (!tryParseUInt(values, 0, out _ratio)) return false;
			// The ratio must lie strictly between 0 and 100. For example, 25 passes, while 0 and
			// 100 fail the assert.
			Sys.assert(0 < _ratio && _ratio < 100, "invalid ratio. " + _ratio);

			uint attr;
			if (!tryParseUInt(values, 1, out attr)) return false;

			_attr = BattleAttr.parse(attr);

            return true;
        }

		protected override void hitAction(GameSceneRoot scene, ISceneUnit invoker, Target target) {
			uint atk = 0;
			var isAttrWeakness = false;
			var is2DEffectStack = true;
            var isCounterOnly = false;

            var bIdx = invoker as AbstractBattleUnitController;
			foreach (AbstractBattleUnitController tg in target.units) {
                // attackProc decides how the ratio becomes damage. Here it gets 0 as the critical
                // probability, no weakness, stacked 2D effects and isCounterOnly false.
                CardFunc.attackProc(bIdx, 
                                        tg, 
                                        (int)_ratio, 
                                        _attr,
                                        atk,
                                        isAttrWeakness,
                                        is2DEffectStack,
                                        isCounterOnly,
                                        !bIdx.scene.isBonusAction,
                                        true);
            }
            bIdx.addEffectAttr(_attr);
		}
	}

	/// <summary>
	/// Values are [atk, kill probability]. On a hit, each target either dies outright or takes a
	/// fixed amount of damage.
	/// </summary>
	class InstantKill : SpecialAttack
	{
		protected int						_atk;
		protected uint						_killProbability;

		public InstantKill() : base() {
		}

		protected override bool parseValue(string[] values) {
			if (!tryParseInt(values, 0, out _atk)) return false;

			if (!tryParseUInt(values, 1, out _killProbability)) return false;

            return true;
        }


		protected override void hitAction(GameSceneRoot scene, ISceneUnit invoker, Target target) {
            uint atk = 0;

            var bIdx = invoker as AbstractBattleUnitController;
			foreach (AbstractBattleUnitController tg in target.units) {
				var type = Battle2DEffectTask.ValueInfo.TYPE.NORMAL_DAMAGE;
				// The kill chance is rolled separately for each target, so one card can kill some
				// targets and only damage others.
				var resultProbability = MathExtension.simulateProbability(_killProbability);
				if (resultProbability) {
					type = Battle2DEffectTask.ValueInfo.TYPE.DEATH;
					// A kill deals damage equal to the target's current hp, shown as DEATH.
					atk = tg.unit.hp;

				} else {
					atk = (uint)(_atk);
				}
				tg.receiveAttack(atk, type);
				
				tg.addEffectAttr(_attr);
			}
            bIdx.addEffectAttr(_attr);
        }
    }

	partial class LuckAttack : SpecialAttack
	{
        /// <summary>
        /// A special attack whose values are [atk, critical probability].
        /// </summary>
        protected int					_atk;
        protected uint					_criticalProbability;
        BattlePlayer				_player;

		public LuckAttack() : base() {
		}

		/// <summary>
		/// Returns false if either value is missing or fails to parse.
		/// </summary>
		protected override bool parseValue(string[] values) {
			if (!tryParseInt(values, 0, out _atk)) return false;

			if (!tryParseUInt(values, 1, out _criticalProbability)) return false;

            return true;
        }

    }

}
