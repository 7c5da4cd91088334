/*
 * Implements card effects that act on a player's hand, their debuffs, dungeon points and the
 * events on those points, each as a nested CardFunc.AbstractFunc subclass. Each effect reads its
 * parameters from the string array in init, changes game state in updateData, and queues dialogs,
 * visual effects or waits in addPostTasks. Every addPreTasks override here adds nothing and
 * returns false. The hand and debuff effects change data only for the first qualifying
 * GameMainPlayer in target.units, while the point effects go over target.points. OpenArea and
 * ReduceEventDebuff reuse the fields that OpenPoint and ReduceEvent parse, and the point-opening
 * effects open points locally and, when the invoker is a GameMainPlayer, also send the opened
 * point ids through NetworkApiDungeonLimitOpenPoint.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class CardFunc {
	private partial class DiscardAll : CardFunc.AbstractFunc
	{
		/// <summary>
		/// Collects the uids of every non-null hand card held by the first GameMainPlayer whose
		/// unit is a PlayerCharacter. It skips PRIZE possessions, BATTLE master cards and any uid
		/// in ignoreCardUids. Players whose unit is not a PlayerCharacter are passed over. A null
		/// or empty unit list yields an empty list, never null.
		/// </summary>
		public override List<uint> getTargetCardUids(GameSceneRoot scene, ISceneUnit invoker, CardFunc.Target target, List<uint> ignoreCardUids = null)
		{
			List<uint> list = new List<uint>();
			List<ISceneUnit> units = target.units;
			if (units == null || units.Count <= 0)
			{
				return list;
			}
			using (List<ISceneUnit>.Enumerator enumerator = units.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					ISceneUnit sceneUnit = enumerator.Current;
					GameMainPlayer gameMainPlayer = sceneUnit as GameMainPlayer;
					if (gameMainPlayer != null)
					{
						PlayerCharacter playerCharacter = gameMainPlayer.unit as PlayerCharacter;
						if (playerCharacter == null)
						{
							continue;
						}
						using (Dictionary<PossessionCard.TYPE, Dictionary<MasterCard.TYPE, PossessionCard[]>>.Enumerator handEnumerator = playerCharacter.playerDungeon.getHandCards().GetEnumerator())
						{
							while (handEnumerator.MoveNext())
							{
								KeyValuePair<PossessionCard.TYPE, Dictionary<MasterCard.TYPE, PossessionCard[]>> cardsByPossession = handEnumerator.Current;
								// Hand cards are grouped first by possession type and then by
								// master card type. For example, a SOLO card under DECK is
								// collected, while any card under PRIZE and any BATTLE card are
								// not.
								if (cardsByPossession.Key != PossessionCard.TYPE.PRIZE)
								{
									using (Dictionary<MasterCard.TYPE, PossessionCard[]>.Enumerator typeEnumerator = cardsByPossession.Value.GetEnumerator())
									{
										while (typeEnumerator.MoveNext())
										{
											KeyValuePair<MasterCard.TYPE, PossessionCard[]> cardsByType = typeEnumerator.Current;
											if (cardsByType.Key != MasterCard.TYPE.BATTLE)
											{
												foreach (PossessionCard card in cardsByType.Value)
												{
													// Null array slots are skipped, so the result holds
													// only real cards.
													if (card != null)
													{
														if (ignoreCardUids != null && ignoreCardUids.Contains(card.data.uid))
														{
															continue;
														}
														list.Add(card.data.uid);
													}
												}
											}
										}
									}
								}
							}
						}
						// Stops after the first player whose hand was read, so later units never
						// add uids.
						break;
					}
				}
			}
			return list;
		}

		protected override bool addPreTasks(TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, CardFunc.Target target)
		{
			return false;
		}

		/// <summary>
		/// Discards each card that getTargetCardUids reports for the first qualifying player, one
		/// at a time, and after each discard refills the emptied hand slot. All uids are gathered
		/// before any discard happens, so throwing cards does not disturb the enumeration. A uid
		/// that findPosCard no longer resolves is skipped.
		/// </summary>
		protected override void updateData(GameSceneRoot scene, ISceneUnit invoker, CardFunc.Target target)
		{
			List<ISceneUnit> units = target.units;
			if (units == null || units.Count <= 0)
			{
				return;
			}
			using (List<ISceneUnit>.Enumerator enumerator = units.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					ISceneUnit sceneUnit = enumerator.Current;
					GameMainPlayer gameMainPlayer = sceneUnit as GameMainPlayer;
					if (gameMainPlayer != null)
					{
						PlayerCharacter playerCharacter = gameMainPlayer.unit as PlayerCharacter;
						if (playerCharacter == null)
						{
							continue;
						}
						// The target is passed on unchanged, so the uids come from the first
						// qualifying player in target.units. Because the loop breaks after one
						// player, that is the same player.
						List<uint> list = this.getTargetCardUids(scene, invoker, target, null);
						using (List<uint>.Enumerator uidEnumerator = list.GetEnumerator())
						{
							while (uidEnumerator.MoveNext())
							{
								uint current = uidEnumerator.Current;
								PossessionCard possessionCard = playerCharacter.findPosCard(current);
								if (possessionCard != null)
								{
									playerCharacter.throwCard(possessionCard, true, false);
									// The refill uses the posType and master card type of the card
									// just thrown, so only that card's slot group is reloaded.
									playerCharacter.playerDungeon.reloadEmptyHandCard(scene, possessionCard.posType, possessionCard.data.m.type);
								}
							}
							// This break leaves the unit loop, not just the uid loop, so only one
							// player is ever processed.
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Queues a single-button dialog, built from locale entries, when it finds the first
		/// qualifying player. It returns false only for a null or empty unit list.
		/// </summary>
		protected override bool addPostTasks(TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, CardFunc.Target target)
		{
			List<ISceneUnit> units = target.units;
			if (units == null || units.Count <= 0)
			{
				return false;
			}
			// The locale driver is taken once from the DataManager singleton, before the loop.
			MasterLocaleDriver masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
			using (List<ISceneUnit>.Enumerator enumerator = units.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					ISceneUnit sceneUnit = enumerator.Current;
					GameMainPlayer gameMainPlayer = sceneUnit as GameMainPlayer;
					if (gameMainPlayer != null)
					{
						PlayerCharacter playerCharacter = gameMainPlayer.unit as PlayerCharacter;
						if (playerCharacter == null)
						{
							continue;
						}
						CommonDialogSingleButtonParam commonDialogSingleButtonParam = new CommonDialogSingleButtonParam();
						commonDialogSingleButtonParam.titleLabel = masterLocale.get((LocaleDef.COMMON)21).msg;
						commonDialogSingleButtonParam.contentLabel = masterLocale.get((LocaleDef.COMMON)167).msg;
						commonDialogSingleButtonParam.button.label = masterLocale.get((LocaleDef.COMMON)63).msg;
						tasks.Add(new GameMainWaitDialogTask(commonDialogSingleButtonParam, null, true, false));
						break;
					}
				}
			}
			return true;
		}
	}

	private class EraceDebuff : CardFunc.AbstractFunc
	{
		public EraceDebuff()
		{
		}

		/// <summary>
		/// Reads no parameters of its own, so success depends only on the base init.
		/// </summary>
		public override bool init(GameSceneRoot scene, ISceneUnit invoker, CardFunc.Target target, string[] values, uint effectiveCardUid)
		{
			return base.init(scene, invoker, target, values, effectiveCardUid);
		}

		protected override bool addPreTasks(TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, CardFunc.Target target)
		{
			return false;
		}

		/// <summary>
		/// Clears debuffs on the first GameMainPlayer in the unit list only; all other units are
		/// left alone.
		/// </summary>
		protected override void updateData(GameSceneRoot scene, ISceneUnit invoker, CardFunc.Target target)
		{
			List<ISceneUnit> units = target.units;
			if (units == null || units.Count <= 0)
			{
				return;
			}
			using (List<ISceneUnit>.Enumerator enumerator = units.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					ISceneUnit sceneUnit = enumerator.Current;
					GameMainPlayer gameMainPlayer = sceneUnit as GameMainPlayer;
					if (gameMainPlayer != null)
					{
						gameMainPlayer.removeAllDebuffs();
						break;
					}
				}
			}
		}

		/// <summary>
		/// Builds one TaskQueue for each AbstractPlayerController in the unit list, which covers
		/// more units than updateData touches. All queues go into a single TaskSystem that is
		/// appended to tasks. Each queue plays the controller's JOY action, then an up-arrow emit
		/// at the unit, then a green one-shot effect.
		/// </summary>
		protected override bool addPostTasks(TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, CardFunc.Target target)
		{
			List<ISceneUnit> units = target.units;
			if (units == null || units.Count <= 0)
			{
				return false;
			}
			EffectManager em = SingletonBaseWithGameObject<EffectManager>.getInstance();
			TaskSystem taskSystem = new TaskSystem(null, null);
			using (List<ISceneUnit>.Enumerator enumerator = units.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					// unit is declared inside the loop body, so each delegate created below
					// captures its own unit rather than the last one.
					ISceneUnit unit = enumerator.Current;
					AbstractPlayerController abstractPlayerController = unit as AbstractPlayerController;
					if (abstractPlayerController != null)
					{
						TaskQueue taskQueue = new TaskQueue(null, null);
						TaskSystem.Tasks tasks2 = new TaskSystem.Tasks();
						abstractPlayerController.addActTasks(tasks2, AbstractPlayerController.FLAGED_ANIM.JOY, new float?(0f));
						taskQueue.add(tasks2);
						// The emit is wrapped in a Task delegate so it runs when the queue reaches
						// it, not while the tasks are being built.
						taskQueue.add(new ITask[]
						{
							new Task(delegate
							{
								em.emitByName(PathDef.PACK_TYPE.GAME_MAIN, "ef_f_arrow/ef_f_arrow_up", unit.obj.transform, null, 0f);
							}, null, null)
						});
						taskQueue.add(new OneShotEffectTask(PathDef.PACK_TYPE.GAME_MAIN, "ef_f_target_shot/ef_f_target_shot_bufu", unit.obj.transform, null, 0f, Color.green));
						taskSystem.add(new TaskQueue[]
						{
							taskQueue
						});
					}
				}
			}
			// The TaskSystem is added even when no controller matched; in that case it holds no
			// queues.
			tasks.Add(taskSystem);
			return true;
		}
	}

	private class OccurDebuff : CardFunc.ConditionBase
	{
		/// <summary>
		/// Sets only the inherited selTarget and type fields. What is done with them is up to
		/// CardFunc.ConditionBase.
		/// </summary>
		public OccurDebuff()
		{
			this.selTarget = CardFunc.CONDITION_TARGET.PLAYER;
			this.type = AbstractUnit.CONDITION_TYPE.DEBUFF;
		}
	}

	private class ShuffleCard : CardFunc.AbstractFunc
	{
		public ShuffleCard()
		{
		}

		/// <summary>
		/// Reads no parameters of its own, so success depends only on the base init.
		/// </summary>
		public override bool init(GameSceneRoot scene, ISceneUnit invoker, CardFunc.Target target, string[] values, uint effectiveCardUid)
		{
			return base.init(scene, invoker, target, values, effectiveCardUid);
		}

		protected override bool addPreTasks(TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, CardFunc.Target target)
		{
			return false;
		}

		/// <summary>
		/// For the first GameMainPlayer, reloads the hand from the DECK possession for each of the
		/// four master card types in turn: SOLO, MOVE, COOP, then BATTLE. The dungeon state comes
		/// from player.getCurrentPlayerCharacter(), not from the unit cast that DiscardAll uses.
		/// </summary>
		protected override void updateData(GameSceneRoot scene, ISceneUnit invoker, CardFunc.Target target)
		{
			List<ISceneUnit> units = target.units;
			if (units == null || units.Count <= 0)
			{
				return;
			}
			using (List<ISceneUnit>.Enumerator enumerator = units.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					ISceneUnit sceneUnit = enumerator.Current;
					GameMainPlayer gameMainPlayer = sceneUnit as GameMainPlayer;
					if (gameMainPlayer != null)
					{
						PlayerDungeonPlay playerDungeon = gameMainPlayer.player.getCurrentPlayerCharacter().playerDungeon;
						playerDungeon.reloadHandCards(scene, PossessionCard.TYPE.DECK, MasterCard.TYPE.SOLO, true);
						playerDungeon.reloadHandCards(scene, PossessionCard.TYPE.DECK, MasterCard.TYPE.MOVE, true);
						playerDungeon.reloadHandCards(scene, PossessionCard.TYPE.DECK, MasterCard.TYPE.COOP, true);
						playerDungeon.reloadHandCards(scene, PossessionCard.TYPE.DECK, MasterCard.TYPE.BATTLE, true);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Queues a single-button dialog for the first GameMainPlayer. The title and button use the
		/// same locale entries as DiscardAll, and only the content entry differs.
		/// </summary>
		protected override bool addPostTasks(TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, CardFunc.Target target)
		{
			List<ISceneUnit> units = target.units;
			if (units == null || units.Count <= 0)
			{
				return false;
			}
			using (List<ISceneUnit>.Enumerator enumerator = units.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					ISceneUnit sceneUnit = enumerator.Current;
					GameMainPlayer gameMainPlayer = sceneUnit as GameMainPlayer;
					if (gameMainPlayer != null)
					{
						MasterLocaleDriver masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
						CommonDialogSingleButtonParam commonDialogSingleButtonParam = new CommonDialogSingleButtonParam();
						commonDialogSingleButtonParam.titleLabel = masterLocale.get((LocaleDef.COMMON)21).msg;
						commonDialogSingleButtonParam.contentLabel = masterLocale.get((LocaleDef.COMMON)165).msg;
						commonDialogSingleButtonParam.button.label = masterLocale.get((LocaleDef.COMMON)63).msg;
						tasks.Add(new GameMainWaitDialogTask(commonDialogSingleButtonParam, null, true, false));
						break;
					}
				}
			}
			return true;
		}
	}

	private class OpenPoint : CardFunc.AbstractFunc
	{
		/// <summary>
		/// Selects which target points updateData opens and is parsed from values[1]. ALL, and any
		/// value without its own case, opens every target point.
		/// </summary>
		protected enum EVENT_TYPE
		{
			ALL,
			TRAP,
			ENEMY,
			TREASURE_BOX,
			RANDOM,
			SURVEY,
			HERITAGE
		}

		/// <summary>
		/// Parsed from values[0] and passed to limitOpen for each point that is opened.
		/// </summary>
		protected float _limitTime;

		protected CardFunc.OpenPoint.EVENT_TYPE _eventType;

		public OpenPoint()
		{
		}

		/// <summary>
		/// Parses values[0] as the limit time and values[1] as EVENT_TYPE. The &amp;&amp; chain
		/// stops at the first failure, leaving later fields unparsed, and returns false.
		/// </summary>
		public override bool init(GameSceneRoot scene, ISceneUnit invoker, CardFunc.Target target, string[] values, uint effectiveCardUid)
		{
			return base.init(scene, invoker, target, values, effectiveCardUid) && CardFunc.tryParseFloat(values, 0u, out this._limitTime) && CardFunc.tryParseEnum<CardFunc.OpenPoint.EVENT_TYPE>(values, 1u, out this._eventType);
		}

		protected override bool addPreTasks(TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, CardFunc.Target target)
		{
			return false;
		}

		/// <summary>
		/// Filters target.points by _eventType and calls limitOpen with _limitTime on each
		/// remaining point. Only when the invoker is a GameMainPlayer does it also send the
		/// remaining point ids in one NetworkApiDungeonLimitOpenPoint request. The points are
		/// opened locally before that check and whatever its result.
		/// </summary>
		protected override void updateData(GameSceneRoot scene, ISceneUnit invoker, CardFunc.Target target)
		{
			GameMainScene gameMainScene = scene as GameMainScene;
			if (gameMainScene == null)
			{
				return;
			}
			List<GameMainDungeonPoint> points = target.points;
			if (points == null || points.Count <= 0)
			{
				return;
			}
			List<GameMainDungeonPoint> openPoints = new List<GameMainDungeonPoint>();
			switch (this._eventType)
			{
			case CardFunc.OpenPoint.EVENT_TYPE.TRAP:
				using (List<GameMainDungeonPoint>.Enumerator enumerator = points.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						GameMainDungeonPoint current = enumerator.Current;
						// Traps are matched with TRAP_ID_BITS.isUp rather than the exact equality
						// that checkPointEvent uses. isExistsEvent is tested first, so the &&
						// short-circuit keeps eve from being read on points without an event.
						if (current.data.isExistsEvent && AbstractMasterDungeonEvent.TRAP_ID_BITS.isUp(current.data.eve.m.eventId))
						{
							openPoints.Add(current);
						}
					}
					// This break sits after the while loop inside the using block, so it ends the
					// switch case.
					break;
				}
			case CardFunc.OpenPoint.EVENT_TYPE.ENEMY:
			{
				GameMainEnemy enemyCtrl = gameMainScene.unitCtrl.enemyCtrl;
				points.ForEach(delegate(GameMainDungeonPoint point)
				{
					// Enemy presence comes from the enemy controller by point id, not from the
					// point's event data.
					if (enemyCtrl.isExistsEnemy(point.data.data.pointId, true))
					{
						openPoints.Add(point);
					}
				});
				break;
			}
			case CardFunc.OpenPoint.EVENT_TYPE.TREASURE_BOX:
				openPoints = this.checkPointEvent(points, AbstractMasterDungeonEvent.EVENT_ID.TREASURE_BOX);
				break;
			case CardFunc.OpenPoint.EVENT_TYPE.RANDOM:
				openPoints = this.checkPointEvent(points, AbstractMasterDungeonEvent.EVENT_ID.RANDOM);
				break;
			case CardFunc.OpenPoint.EVENT_TYPE.SURVEY:
				openPoints = this.checkPointEvent(points, AbstractMasterDungeonEvent.EVENT_ID.SURVEY);
				break;
			case CardFunc.OpenPoint.EVENT_TYPE.HERITAGE:
			{
				GameMainHeritage heritageCtrl = gameMainScene.heritageCtrl;
				using (List<GameMainDungeonPoint>.Enumerator enumerator = points.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						GameMainDungeonPoint current = enumerator.Current;
						if (heritageCtrl.isExistsHeritage(current.data.data.pointId))
						{
							openPoints.Add(current);
						}
					}
					break;
				}
			}
			default:
				// For ALL, the target list itself is used rather than a copy.
				openPoints = points;
				break;
			}
			points = openPoints;
			// If filtering left nothing, neither limitOpen nor the network request happens.
			if (points.Count <= 0)
			{
				return;
			}
			points.ForEach(delegate(GameMainDungeonPoint point)
			{
				point.limitOpen(this._limitTime, true);
			});
			GameMainPlayer gameMainPlayer = invoker as GameMainPlayer;
			if (gameMainPlayer == null)
			{
				return;
			}
			NetworkApiDungeonLimitOpenPoint networkApiDungeonLimitOpenPoint = new NetworkApiDungeonLimitOpenPoint();
			points.ForEach(delegate(GameMainDungeonPoint point)
			{
				networkApiDungeonLimitOpenPoint.pointIds.Add(point.data.data.pointId);
			});
			networkApiDungeonLimitOpenPoint.addRequest();
		}

		/// <summary>
		/// Returns a new list of the points that have an event whose id equals eventId exactly,
		/// kept in input order.
		/// </summary>
		private List<GameMainDungeonPoint> checkPointEvent(List<GameMainDungeonPoint> points, AbstractMasterDungeonEvent.EVENT_ID eventId)
		{
			List<GameMainDungeonPoint> list = new List<GameMainDungeonPoint>();
			using (List<GameMainDungeonPoint>.Enumerator enumerator = points.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					GameMainDungeonPoint current = enumerator.Current;
					if (current.data.isExistsEvent && current.data.eve.m.eventId == eventId)
					{
						list.Add(current);
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Adds only a 1f WaitTimeTask and always returns true.
		/// </summary>
		protected override bool addPostTasks(TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, CardFunc.Target target)
		{
			tasks.Add(new WaitTimeTask(1f, null));
			return true;
		}
	}

	private class OpenArea : CardFunc.OpenPoint
	{
		/// <summary>
		/// Search depth handed to searchArea, stored as the parsed values[2] minus one.
		/// </summary>
		private uint _step;

		public OpenArea()
		{
		}

		/// <summary>
		/// Reuses OpenPoint's parsing of values[0] and values[1], then reads values[2]. For
		/// example, 3 is stored as 2. A 0 would wrap to uint.MaxValue under C#'s default unchecked
		/// arithmetic.
		/// </summary>
		public override bool init(GameSceneRoot scene, ISceneUnit invoker, CardFunc.Target target, string[] values, uint effectiveCardUid)
		{
			if (!base.init(scene, invoker, target, values, effectiveCardUid))
			{
				return false;
			}
			if (!CardFunc.tryParseUInt(values, 2u, out this._step))
			{
				return false;
			}
			this._step -= 1u;
			return true;
		}

		/// <summary>
		/// Grows each target point into an area with dungeonCtrl.searchArea and pools the returned
		/// enabled point ids, plus the seed point itself, into areaPoints without duplicates. It
		/// then applies the same event-type filter, limitOpen call and network request as
		/// OpenPoint.
		/// </summary>
		protected override void updateData(GameSceneRoot scene, ISceneUnit invoker, CardFunc.Target target)
		{
			GameMainScene gameMainScene = scene as GameMainScene;
			if (gameMainScene == null)
			{
				return;
			}
			List<GameMainDungeonPoint> points = target.points;
			List<GameMainDungeonPoint> areaPoints = new List<GameMainDungeonPoint>();
			// A single ignore list instance is shared by every searchArea call across all seed
			// points.
			List<uint> ignorePointIds = new List<uint>();
			points.ForEach(delegate(GameMainDungeonPoint point)
			{
				List<uint> enablePointIds = new List<uint>();
				List<uint> disablePointIds = new List<uint>();
				List<uint> disableLinkIds = new List<uint>();
				// The predicate given to searchArea tests only whether a point is locked and
				// ignores its uint argument. Of the three out lists, only enablePointIds is used
				// afterwards.
				gameMainScene.dungeonCtrl.searchArea(point.data.data.pointId, this._step, ignorePointIds, out enablePointIds, out disablePointIds, out disableLinkIds, (GameMainDungeonPoint p, uint s) => p.data.isLocked);
				using (List<uint>.Enumerator enumerator = enablePointIds.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						uint current = enumerator.Current;
						GameMainDungeonPoint enablePoint = gameMainScene.dungeonCtrl.getPoint(current);
						// Contains keeps areaPoints free of duplicates when areas from different
						// seeds overlap. Each check scans the whole list.
						if (!areaPoints.Contains(enablePoint))
						{
							areaPoints.Add(enablePoint);
						}
					}
				}
				// The seed point is always included, after its area, even when searchArea did not
				// return it.
				if (!areaPoints.Contains(point))
				{
					areaPoints.Add(point);
				}
			});
			if (areaPoints == null || areaPoints.Count <= 0)
			{
				return;
			}
			List<GameMainDungeonPoint> openPoints = new List<GameMainDungeonPoint>();
			switch (this._eventType)
			{
			case CardFunc.OpenPoint.EVENT_TYPE.TRAP:
				using (List<GameMainDungeonPoint>.Enumerator enumerator = areaPoints.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						GameMainDungeonPoint current = enumerator.Current;
						if (current.data.isExistsEvent && AbstractMasterDungeonEvent.TRAP_ID_BITS.isUp(current.data.eve.m.eventId))
						{
							openPoints.Add(current);
						}
					}
					break;
				}
			case CardFunc.OpenPoint.EVENT_TYPE.ENEMY:
			{
				GameMainEnemy enemyCtrl = gameMainScene.unitCtrl.enemyCtrl;
				areaPoints.ForEach(delegate(GameMainDungeonPoint point)
				{
					if (enemyCtrl.isExistsEnemy(point.data.data.pointId, true))
					{
						openPoints.Add(point);
					}
				});
				break;
			}
			case CardFunc.OpenPoint.EVENT_TYPE.TREASURE_BOX:
				openPoints = this.checkPointEvent(areaPoints, AbstractMasterDungeonEvent.EVENT_ID.TREASURE_BOX);
				break;
			case CardFunc.OpenPoint.EVENT_TYPE.RANDOM:
				openPoints = this.checkPointEvent(areaPoints, AbstractMasterDungeonEvent.EVENT_ID.RANDOM);
				break;
			case CardFunc.OpenPoint.EVENT_TYPE.SURVEY:
				openPoints = this.checkPointEvent(areaPoints, AbstractMasterDungeonEvent.EVENT_ID.SURVEY);
				break;
			case CardFunc.OpenPoint.EVENT_TYPE.HERITAGE:
			{
				GameMainHeritage heritageCtrl = gameMainScene.heritageCtrl;
				using (List<GameMainDungeonPoint>.Enumerator enumerator = areaPoints.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						GameMainDungeonPoint current = enumerator.Current;
						if (heritageCtrl.isExistsHeritage(current.data.data.pointId))
						{
							openPoints.Add(current);
						}
					}
					break;
				}
			}
			default:
				// For ALL, the collected area list is used as it is.
				openPoints = areaPoints;
				break;
			}
			areaPoints = openPoints;
			if (areaPoints.Count <= 0)
			{
				return;
			}
			areaPoints.ForEach(delegate(GameMainDungeonPoint point)
			{
				point.limitOpen(this._limitTime, true);
			});
			GameMainPlayer gameMainPlayer = invoker as GameMainPlayer;
			if (gameMainPlayer == null)
			{
				return;
			}
			NetworkApiDungeonLimitOpenPoint networkApiDungeonLimitOpenPoint = new NetworkApiDungeonLimitOpenPoint();
			areaPoints.ForEach(delegate(GameMainDungeonPoint p)
			{
				networkApiDungeonLimitOpenPoint.pointIds.Add(p.data.data.pointId);
			});
			networkApiDungeonLimitOpenPoint.addRequest();
		}

		/// <summary>
		/// A separate copy of the filter is needed because OpenPoint's checkPointEvent is private
		/// and not visible here.
		/// </summary>
		private List<GameMainDungeonPoint> checkPointEvent(List<GameMainDungeonPoint> points, AbstractMasterDungeonEvent.EVENT_ID eventId)
		{
			List<GameMainDungeonPoint> list = new List<GameMainDungeonPoint>();
			using (List<GameMainDungeonPoint>.Enumerator enumerator = points.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					GameMainDungeonPoint current = enumerator.Current;
					if (current.data.isExistsEvent && current.data.eve.m.eventId == eventId)
					{
						list.Add(current);
					}
				}
			}
			return list;
		}
	}

	private class TellOpenPoint : CardFunc.AbstractFunc
	{
		/// <summary>
		/// Seconds added to the current time, parsed from values[0] as a float and truncated to an
		/// int when used.
		/// </summary>
		protected float _limitTime;

		public TellOpenPoint()
		{
		}

		public override bool init(GameSceneRoot scene, ISceneUnit invoker, CardFunc.Target target, string[] values, uint effectiveCardUid)
		{
			return base.init(scene, invoker, target, values, effectiveCardUid) && CardFunc.tryParseFloat(values, 0u, out this._limitTime);
		}

		protected override bool addPreTasks(TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, CardFunc.Target target)
		{
			return false;
		}

		/// <summary>
		/// Requires a GameMainScene and an invoker whose unit is a RealPlayerCharacter. For each
		/// GameMainPlayer in target.units, it looks up every point id in the invoker's
		/// openedPointIds on that player's playing floor and sets the point's limit time. The point
		/// ids come from the invoker, while the floor comes from each target player.
		/// </summary>
		protected override void updateData(GameSceneRoot scene, ISceneUnit invoker, CardFunc.Target target)
		{
			GameMainScene gameMainScene = scene as GameMainScene;
			if (gameMainScene == null)
			{
				return;
			}
			RealPlayerCharacter chara = invoker.unit as RealPlayerCharacter;
			if (chara == null)
			{
				return;
			}
			if (target.units == null || target.units.Count == 0)
			{
				return;
			}
			target.units.ForEach(delegate(ISceneUnit sceneUnit)
			{
				GameMainPlayer gameMainPlayer = sceneUnit as GameMainPlayer;
				if (gameMainPlayer == null)
				{
					return;
				}
				CharacterDungeonFloor floor = gameMainPlayer.chara.getPlayingDungeonFloor();
				chara.openedPointIds.ForEach(delegate(uint pointId)
				{
					CharacterDungeonPoint point = floor.getPoint(pointId);
					// The current time is read again for each point, and the float is cast to int
					// seconds. For example, 30.9 gives now plus 30 seconds; TimeSpan(0, 0, s)
					// takes hours, minutes and seconds.
					DateTime limitTime = SingletonBaseWithGameObject<TimeManager>.getInstance().now() + new TimeSpan(0, 0, (int)this._limitTime);
					point.setLimitTime(limitTime);
				});
			});
		}

		/// <summary>
		/// Adds only a 1f WaitTimeTask.
		/// </summary>
		protected override bool addPostTasks(TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, CardFunc.Target target)
		{
			tasks.Add(new WaitTimeTask(1f, null));
			return true;
		}
	}

	private class SetDecoy : CardFunc.AbstractFunc
	{
		/// <summary>
		/// Parsed from values[0] and passed to createDecoy with each point id.
		/// </summary>
		private uint _time;

		public SetDecoy()
		{
		}

		public override bool init(GameSceneRoot scene, ISceneUnit invoker, CardFunc.Target target, string[] values, uint effectiveCardUid)
		{
			return base.init(scene, invoker, target, values, effectiveCardUid) && CardFunc.tryParseUInt(values, 0u, out this._time);
		}

		protected override bool addPreTasks(TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, CardFunc.Target target)
		{
			return false;
		}

		/// <summary>
		/// Creates one decoy per target point through the dungeon controller. It does nothing
		/// outside a GameMainScene or when there are no points.
		/// </summary>
		protected override void updateData(GameSceneRoot scene, ISceneUnit invoker, CardFunc.Target target)
		{
			GameMainScene gameMainScene = scene as GameMainScene;
			if (gameMainScene == null)
			{
				return;
			}
			List<GameMainDungeonPoint> points = target.points;
			if (points == null || points.Count <= 0)
			{
				return;
			}
			points.ForEach(delegate(GameMainDungeonPoint point)
			{
				gameMainScene.dungeonCtrl.createDecoy(point.data.data.pointId, this._time);
			});
		}

		/// <summary>
		/// Queues nothing but returns true.
		/// </summary>
		protected override bool addPostTasks(TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, CardFunc.Target target)
		{
			return true;
		}
	}

	private class SealEli : CardFunc.AbstractFunc
	{
		/// <summary>
		/// Parsed from values[0] and passed to addSealTasks for each eliminator unit.
		/// </summary>
		private uint _turn;

		public SealEli()
		{
		}

		public override bool init(GameSceneRoot scene, ISceneUnit invoker, CardFunc.Target target, string[] values, uint effectiveCardUid)
		{
			return base.init(scene, invoker, target, values, effectiveCardUid) && CardFunc.tryParseUInt(values, 0u, out this._turn);
		}

		protected override bool addPreTasks(TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, CardFunc.Target target)
		{
			return false;
		}

		/// <summary>
		/// Units that are not a GameMainEliminatorUnit are skipped; the return inside the ForEach
		/// delegate acts as continue.
		/// </summary>
		protected override void updateData(GameSceneRoot scene, ISceneUnit invoker, CardFunc.Target target)
		{
			List<ISceneUnit> units = target.units;
			if (units == null || units.Count <= 0)
			{
				return;
			}
			units.ForEach(delegate(ISceneUnit unit)
			{
				GameMainEliminatorUnit gameMainEliminatorUnit = unit as GameMainEliminatorUnit;
				if (gameMainEliminatorUnit == null)
				{
					return;
				}
				gameMainEliminatorUnit.addSealTasks(this._turn);
			});
		}

		/// <summary>
		/// Each eliminator unit adds its seal effect tasks directly into tasks, in unit order, and
		/// a single 1f wait follows them all.
		/// </summary>
		protected override bool addPostTasks(TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, CardFunc.Target target)
		{
			List<ISceneUnit> units = target.units;
			if (units == null || units.Count <= 0)
			{
				return false;
			}
			units.ForEach(delegate(ISceneUnit unit)
			{
				GameMainEliminatorUnit gameMainEliminatorUnit = unit as GameMainEliminatorUnit;
				if (gameMainEliminatorUnit == null)
				{
					return;
				}
				gameMainEliminatorUnit.addSealEffectTasks(tasks);
			});
			tasks.Add(new WaitTimeTask(1f, null));
			return true;
		}
	}

	private class ReduceEvent : CardFunc.AbstractFunc
	{
		/// <summary>
		/// Parsed from values[0].
		/// </summary>
		protected uint _limitTime;

		/// <summary>
		/// Parsed from values[1].
		/// </summary>
		protected uint _incidence;

		public ReduceEvent()
		{
		}

		/// <summary>
		/// Parses values[0] into _limitTime and values[1] into _incidence, stopping at the first
		/// failure. reduceEvent takes them in the opposite order, with incidence first.
		/// </summary>
		public override bool init(GameSceneRoot scene, ISceneUnit invoker, CardFunc.Target target, string[] values, uint effectiveCardUid)
		{
			return base.init(scene, invoker, target, values, effectiveCardUid) && CardFunc.tryParseUInt(values, 0u, out this._limitTime) && CardFunc.tryParseUInt(values, 1u, out this._incidence);
		}

		protected override bool addPreTasks(TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, CardFunc.Target target)
		{
			return false;
		}

		protected override void updateData(GameSceneRoot scene, ISceneUnit invoker, CardFunc.Target target)
		{
			GameMainScene gameMainScene = scene as GameMainScene;
			if (gameMainScene == null)
			{
				return;
			}
			List<GameMainDungeonPoint> points = target.points;
			if (points == null || points.Count <= 0)
			{
				return;
			}
			// Applies the reduction to every target point, whatever event it holds.
			points.ForEach(delegate(GameMainDungeonPoint point)
			{
				point.reduceEvent(this._incidence, this._limitTime);
			});
		}

		/// <summary>
		/// Builds one effect queue per point that has an event and collects all queues into one
		/// TaskSystem appended to tasks. Each effect is tinted with the debuff table's color for
		/// that event id, or white when the table has no entry. Points with a null eve get no
		/// effect.
		/// </summary>
		protected override bool addPostTasks(TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, CardFunc.Target target)
		{
			List<GameMainDungeonPoint> points = target.points;
			if (points == null || points.Count <= 0)
			{
				return false;
			}
			TaskSystem multiTasks = new TaskSystem(null, null);
			EffectManager em = SingletonBaseWithGameObject<EffectManager>.getInstance();
			points.ForEach(delegate(GameMainDungeonPoint point)
			{
				Color color = Color.white;
				if (point.eve == null)
				{
					return;
				}
				AbstractMasterDungeonEvent.EVENT_ID eventId = point.eve.data.m.eventId;
				if (GameMainDungeonEventDebuff.EVENT.ContainsKey(eventId))
				{
					// EVENT is indexed only after the ContainsKey check, and its value is cast to
					// EventDetail to read the color.
					GameMainDungeonEventDebuff.EventDetail eventDetail = (GameMainDungeonEventDebuff.EventDetail)GameMainDungeonEventDebuff.EVENT[eventId];
					color = eventDetail.color;
				}
				TaskQueue taskQueue = new TaskQueue(null, null);
				taskQueue.add(new ITask[]
				{
					new Task(delegate
					{
						// Both effects are anchored at the point's openedObj transform.
						em.emitByName(PathDef.PACK_TYPE.GAME_MAIN, "ef_f_arrow/ef_f_arrow_down", point.openedObj.transform, null, 0f);
					}, null, null)
				});
				taskQueue.add(new OneShotEffectTask(PathDef.PACK_TYPE.GAME_MAIN, "ef_f_trap_cancel/ef_f_trap_down", point.openedObj.transform, null, 0f, color));
				multiTasks.add(new TaskQueue[]
				{
					taskQueue
				});
			});
			tasks.Add(multiTasks);
			return true;
		}
	}

	private class ReduceEventDebuff : CardFunc.ReduceEvent
	{
		public ReduceEventDebuff()
		{
		}

		/// <summary>
		/// Unlike ReduceEvent, only points that have a trap are reduced, and each one that is not
		/// already force-opened is then opened with LIMIT_OPEN_TIME. The limit time and incidence
		/// come from the inherited ReduceEvent init.
		/// </summary>
		protected override void updateData(GameSceneRoot scene, ISceneUnit invoker, CardFunc.Target target)
		{
			GameMainScene gameMainScene = scene as GameMainScene;
			if (gameMainScene == null)
			{
				return;
			}
			List<GameMainDungeonPoint> points = target.points;
			if (points == null || points.Count <= 0)
			{
				return;
			}
			points.ForEach(delegate(GameMainDungeonPoint point)
			{
				if (!point.data.isExistsTrap)
				{
					return;
				}
				point.reduceEvent(base._incidence, base._limitTime);
				if (point.isForceOpened())
				{
					return;
				}
				// The second argument is false here, while OpenPoint passes true.
				point.limitOpen(LIMIT_OPEN_TIME, false);
			});
		}

		/// <summary>
		/// Builds the same effect queues as ReduceEvent.addPostTasks, but skips points without a
		/// trap before the eve check.
		/// </summary>
		protected override bool addPostTasks(TaskSystem.Tasks tasks, GameSceneRoot scene, ISceneUnit invoker, CardFunc.Target target)
		{
			List<GameMainDungeonPoint> points = target.points;
			if (points == null || points.Count <= 0)
			{
				return false;
			}
			TaskSystem multiTasks = new TaskSystem(null, null);
			EffectManager em = SingletonBaseWithGameObject<EffectManager>.getInstance();
			points.ForEach(delegate(GameMainDungeonPoint point)
			{
				if (!point.data.isExistsTrap)
				{
					return;
				}
				Color color = Color.white;
				if (point.eve == null)
				{
					return;
				}
				AbstractMasterDungeonEvent.EVENT_ID eventId = point.eve.data.m.eventId;
				if (GameMainDungeonEventDebuff.EVENT.ContainsKey(eventId))
				{
					GameMainDungeonEventDebuff.EventDetail eventDetail = (GameMainDungeonEventDebuff.EventDetail)GameMainDungeonEventDebuff.EVENT[eventId];
					color = eventDetail.color;
				}
				TaskQueue taskQueue = new TaskQueue(null, null);
				taskQueue.add(new ITask[]
				{
					new Task(delegate
					{
						em.emitByName(PathDef.PACK_TYPE.GAME_MAIN, "ef_f_arrow/ef_f_arrow_down", point.openedObj.transform, null, 0f);
					}, null, null)
				});
				taskQueue.add(new OneShotEffectTask(PathDef.PACK_TYPE.GAME_MAIN, "ef_f_trap_cancel/ef_f_trap_down", point.openedObj.transform, null, 0f, color));
				multiTasks.add(new TaskQueue[]
				{
					taskQueue
				});
			});
			tasks.Add(multiTasks);
			return true;
		}
	}

	private partial class ClearEvent : CardFunc.AbstractFunc
	{
		public ClearEvent()
		{
		}

		/// <summary>
		/// Reads no parameters of its own and returns whatever the base init returns.
		/// </summary>
		public override bool init(GameSceneRoot scene, ISceneUnit invoker, CardFunc.Target target, string[] values, uint effectiveCardUid)
		{
			return base.init(scene, invoker, target, values, effectiveCardUid);
		}
	}
}
