/*
 * Turns a card's list of select rules into one point-and-unit selection for the dungeon scene.
 * addSelectTasks queues a SelectTask, whose constructor builds one sub-task per select and buckets
 * them by andStatus. getEnablePointIds and getTargetPointIds merge the sub-tasks' point lists,
 * intersecting inside a bucket and uniting across buckets, and the enabled set is cached in
 * _enablePointIds for later calls. onSelected sends the chosen point ids back through every
 * sub-task, merges their units the same way, and stores the Result on the player's current
 * character. The confirm button can detour through a second dialog that warns about the
 * recommended level before the sequence ends.
 */
using System.Collections.Generic;
using System.Linq;

public class CardSelect : AbstractCardSelect
{
	/// <summary>
	/// Queues exactly one SelectTask and reports true in every case.
	/// </summary>
	public override bool addSelectTasks(ITaskHolder tasks, GameMainScene scene, DungeonCard card, DungeonCard.EffectsOnSelects effectsOnSelects)
	{
		tasks.add(new SelectTask(scene, card, effectsOnSelects));
		return true;
	}

	public class SelectTask : AbstractCardSelect.AbstractSelectTask
	{
		/// <summary>
		/// A select whose targetCount equals this value makes the whole task target-all; see
		/// isTargetAll.
		/// </summary>
		public static readonly uint TARGET_ALL = 0u;

		/// <summary>
		/// Key is the select's andStatus; tasks sharing a key are ANDed together, and separate keys
		/// are ORed. Tasks with DEFAULT_AND_STATUS share one key like any other status.
		/// </summary>
		private Dictionary<int, List<AbstractDungeonPointSelectTask>> _selectTasksDic = new Dictionary<int, List<AbstractDungeonPointSelectTask>>();

		/// <summary>
		/// Together with _effects, copied from the EffectsOnSelects in the constructor and handed
		/// back unchanged in every Result built by onSelected.
		/// </summary>
		private uint _groupNo;

		private List<MasterCard.Effect> _effects;

		/// <summary>
		/// Set when any select has targetCount TARGET_ALL; the player's own point is then the only
		/// target, and selection uses every enabled point.
		/// </summary>
		private bool _isTargetAll;

		/// <summary>
		/// True when at least one andStatus group has every select's area reference equal to 0;
		/// only getContentLabel reads it.
		/// </summary>
		private bool _isAreaAll;

		public SelectTask(GameMainScene scene, Card card, DungeonCard.EffectsOnSelects effectsOnSelects)
			: base(scene, card)
		{
			// Each select becomes a sub-task chosen by its targetType, and that sub-task does its
			// own point filtering and unit lookup.
			foreach (MasterDungeonCard.Select select2 in effectsOnSelects.selects)
			{
				AbstractDungeonPointSelectTask abstractDungeonPointSelectTask = null;
				switch (select2.targetType)
				{
				case MasterDungeonCard.TARGET_TYPE.ALL:
					abstractDungeonPointSelectTask = new CardSelectAllTask(scene, card, select2);
					break;
				case MasterDungeonCard.TARGET_TYPE.JUST:
					abstractDungeonPointSelectTask = new CardSelectJustTask(scene, card, select2);
					break;
				case MasterDungeonCard.TARGET_TYPE.EVENT_ID:
					abstractDungeonPointSelectTask = new CardSelectEventIdTask(scene, card, select2);
					break;
				case MasterDungeonCard.TARGET_TYPE.EVENT_CATEGORY:
					abstractDungeonPointSelectTask = new CardSelectEventCategoryTask(scene, card, select2);
					break;
				case MasterDungeonCard.TARGET_TYPE.UNIT:
					abstractDungeonPointSelectTask = new CardSelectUnitTask(scene, card, select2);
					break;
				case MasterDungeonCard.TARGET_TYPE.UNIT_CONDITION:
					abstractDungeonPointSelectTask = new CardSelectUnitConditionTask(scene, card, select2);
					break;
				case MasterDungeonCard.TARGET_TYPE.UNIT_BUFF:
					abstractDungeonPointSelectTask = new CardSelectUnitBuffTask(scene, card, select2);
					break;
				case MasterDungeonCard.TARGET_TYPE.UNIT_DEBUFF:
				{
					// UNIT_DEBUFF targets below the DEBUFF enum count go to the debuff task; any
					// value at or past that count is handled as an attribute-tolerance select
					// instead.
					int num = EnumExtension.Length<AbstractUnit.DEBUFF>();
					if (select2.target < num)
					{
						abstractDungeonPointSelectTask = new CardSelectUnitDebuffTask(scene, card, select2);
					}
					else
					{
						abstractDungeonPointSelectTask = new CardSelectUnitAttrToleranceTask(scene, card, select2);
					}
					break;
				}
				case MasterDungeonCard.TARGET_TYPE.OPEN:
					abstractDungeonPointSelectTask = new CardSelectOpenTask(scene, card, select2);
					break;
				case MasterDungeonCard.TARGET_TYPE.DISTANCE:
					abstractDungeonPointSelectTask = new CardSelectDistanceTask(scene, card, select2);
					break;
				case MasterDungeonCard.TARGET_TYPE.ATTR:
					abstractDungeonPointSelectTask = new CardSelectAttrTask(scene, card, select2);
					break;
				}
				// Selects with the same andStatus, including DEFAULT_AND_STATUS, join one group,
				// matching how getEnablePointIds groups them.
				if (_selectTasksDic.ContainsKey(select2.andStatus))
				{
					_selectTasksDic[select2.andStatus].Add(abstractDungeonPointSelectTask);
				}
				else
				{
					List<AbstractDungeonPointSelectTask> list = new List<AbstractDungeonPointSelectTask>();
					list.Add(abstractDungeonPointSelectTask);
					_selectTasksDic.Add(select2.andStatus, list);
				}
			}
			// A group counts as skipping if any of its tasks skips. The loop stops with false at
			// the first group that has no skipping task, so the flag stays true only when every
			// group skips.
			foreach (List<AbstractDungeonPointSelectTask> value in _selectTasksDic.Values)
			{
				bool skipSelect = false;
				foreach (AbstractDungeonPointSelectTask item in value)
				{
					if (item.skipSelect)
					{
						skipSelect = true;
						break;
					}
				}
				if (skipSelect)
				{
					_skipSelect = true;
					continue;
				}
				_skipSelect = false;
				break;
			}
			// When skipping, the state machine is re-initialised so SELECT runs entryConfirm and
			// skipUserSelect instead of waiting for a pick, and the other states get no handler.
			if (_skipSelect)
			{
				_fsm.init(new Dictionary<AbstractDungeonPointSelectTask.SEQ, FSMState>
				{
					{
						AbstractDungeonPointSelectTask.SEQ.SELECT,
						new FSMState(entryConfirm, null, skipUserSelect)
					},
					{
						AbstractDungeonPointSelectTask.SEQ.CONFIRM,
						null
					},
					{
						AbstractDungeonPointSelectTask.SEQ.SECOND_CONFIRM,
						null
					},
					{
						AbstractDungeonPointSelectTask.SEQ.END,
						null
					}
				});
			}
			_isTargetAll = isTargetAll(effectsOnSelects.selects);
			// Must run after the grouping loop above, because isAreaAll reads _selectTasksDic.
			_isAreaAll = isAreaAll();
			_groupNo = effectsOnSelects.groupNo;
			_effects = effectsOnSelects.effects;
		}

		public override void init()
		{
			base.init();
			// The failure dialog appears only when the player would be asked to pick and no point
			// is enabled; closing it cancels the player's input task, which abandons the card use.
			if (_skipSelect || _enablePointIds.Count > 0)
			{
				return;
			}
			MasterLocaleDriver masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
			_taskQ.add(new GameMainWaitDialogTask(new CommonDialogSingleButtonParam
			{
				titleLabel = masterLocale.get(LocaleDef.DUNGEON.DUNGEON_CARD_USE_FAILED).msg,
				contentLabel = masterLocale.get(LocaleDef.DUNGEON.DUNGEON_CARD_USE_FAILED_DESC_1).msg,
				button = 
				{
					label = masterLocale.get(LocaleDef.COMMON.COMMON_CLOSE).msg,
					callback = delegate
					{
						_scene.cancelPlayerInputTask();
					}
				}
			}));
		}

		public override List<uint> getEnablePointIds()
		{
			// Rebuilds the enabled set on each call, with one list per sub-task under its
			// andStatus. For example, key 0 lists {1,2,3} and {2,3,4} give {2,3}, and with key 1
			// giving {7} the result is {2,3,7}.
			Dictionary<int, List<List<uint>>> dictionary = new Dictionary<int, List<List<uint>>>();
			using (Dictionary<int, List<AbstractDungeonPointSelectTask>>.ValueCollection.Enumerator enumerator = _selectTasksDic.Values.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					foreach (AbstractDungeonPointSelectTask item in enumerator.Current)
					{
						List<uint> enablePointIds = item.getEnablePointIds();
						if (dictionary.ContainsKey(item.select.andStatus))
						{
							dictionary[item.select.andStatus].Add(enablePointIds);
							continue;
						}
						List<List<uint>> list = new List<List<uint>>();
						list.Add(enablePointIds);
						dictionary.Add(item.select.andStatus, list);
					}
				}
			}
			// Cached because getTargetPointIds filters against it and onSelected uses it for
			// target-all, so this method must run before those two.
			_enablePointIds = getIdsWithAndOrCondition(dictionary);
			return _enablePointIds;
		}

		public override List<uint> getTargetPointIds()
		{
			List<uint> list = new List<uint>();
			// A target-all card highlights only the player's current point.
			if (_isTargetAll)
			{
				GameMainPlayer playerCtrl = _scene.unitCtrl.playerCtrl;
				list.Add(playerCtrl.chara.dungeon.pointId);
				return list;
			}
			Dictionary<int, List<List<uint>>> dictionary = new Dictionary<int, List<List<uint>>>();
			using (Dictionary<int, List<AbstractDungeonPointSelectTask>>.ValueCollection.Enumerator enumerator = _selectTasksDic.Values.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					foreach (AbstractDungeonPointSelectTask item in enumerator.Current)
					{
						List<uint> targetPointIds = item.getTargetPointIds();
						// Sub-tasks with no target list are left out entirely, so they do not
						// empty their group's intersection.
						if (targetPointIds == null)
						{
							continue;
						}
						if (dictionary.ContainsKey(item.select.andStatus))
						{
							dictionary[item.select.andStatus].Add(targetPointIds);
							continue;
						}
						List<List<uint>> list2 = new List<List<uint>>();
						list2.Add(targetPointIds);
						dictionary.Add(item.select.andStatus, list2);
					}
				}
			}
			// Targets are kept only if they are also enabled; for example, combined targets {2,5}
			// with enabled points {2,3} give {2}.
			foreach (uint pointId in getIdsWithAndOrCondition(dictionary))
			{
				if (_enablePointIds.Contains(pointId))
				{
					list.Add(pointId);
				}
			}
			// If nothing survives the filter, every enabled point is offered as a target instead.
			if (list.Count == 0 && !_isTargetAll)
			{
				return _enablePointIds;
			}
			return list;
		}

		public override AbstractCardSelect.Result onSelected(List<uint> selectedPointIds)
		{
			GameMainDungeon dCtrl = _scene.dungeonCtrl;
			AbstractCardSelect.Result result = new AbstractCardSelect.Result();
			result.card = _card;
			result.groupNo = _groupNo;
			result.effects = _effects;
			result.points = new List<GameMainDungeonPoint>();
			result.units = new List<ISceneUnit>();
			// In the skip path the given ids go straight to each sub-task, and actSelects visits
			// all of them because the callback always returns false.
			if (skipSelect)
			{
				actSelects(delegate(AbstractDungeonPointSelectTask selectTask)
				{
					AbstractCardSelect.Result result2 = selectTask.onSelected(selectedPointIds);
					if (result2.units == null)
					{
						return false;
					}
					foreach (ISceneUnit unit in result2.units)
					{
						if (!result.units.Contains(unit))
						{
							result.units.Add(unit);
							break;
						}
					}
					// A first id of 0 means no point was chosen, so no point is added. The list
					// must not be empty, since First throws on an empty sequence.
					if (selectedPointIds.First() != 0)
					{
						result.points.Add(dCtrl.getPoint(selectedPointIds.First()));
					}
					return false;
				});
			}
			else
			{
				// Target-all uses every enabled point rather than the one picked; otherwise only
				// the first selected id counts.
				if (_isTargetAll)
				{
					_enablePointIds.ForEach(delegate(uint pId)
					{
						result.points.Add(dCtrl.getPoint(pId));
					});
				}
				else if (selectedPointIds.First() != 0)
				{
					result.points.Add(dCtrl.getPoint(selectedPointIds.First()));
				}
				// Sub-tasks receive the resolved point ids, not the raw selection, so under
				// target-all they see every enabled point.
				List<uint> resultSelectPointIds = new List<uint>();
				result.points.ForEach(delegate(GameMainDungeonPoint p)
				{
					resultSelectPointIds.Add(p.data.data.pointId);
				});
				// Sub-task results are grouped by andStatus so that their units can be combined
				// with the same AND/OR rule used for points.
				Dictionary<int, List<AbstractCardSelect.Result>> resultsDic = new Dictionary<int, List<AbstractCardSelect.Result>>();
				foreach (KeyValuePair<int, List<AbstractDungeonPointSelectTask>> item in _selectTasksDic)
				{
					foreach (AbstractDungeonPointSelectTask item2 in item.Value)
					{
						AbstractCardSelect.Result value = item2.onSelected(resultSelectPointIds);
						if (resultsDic.ContainsKey(item.Key))
						{
							resultsDic[item.Key].Add(value);
							continue;
						}
						List<AbstractCardSelect.Result> list = new List<AbstractCardSelect.Result>();
						list.Add(value);
						resultsDic.Add(item.Key, list);
					}
				}
				// Route data is taken only for a single-point selection, from the first sub-result
				// that has routes; the immediately invoked delegate lets return leave both loops
				// at once.
				if (result.points.Count == 1)
				{
					new System.Action(delegate
					{
						foreach (List<AbstractCardSelect.Result> results in resultsDic.Values)
						{
							foreach (AbstractCardSelect.Result routeResult in results)
							{
								if (routeResult.routes == null)
								{
									continue;
								}
								result.routes = routeResult.routes;
								result.moveRoute = routeResult.moveRoute;
								result.isConfuse = routeResult.isConfuse;
								return;
							}
						}
					})();
				}
				// Within a group, results with null units are ignored, an empty unit list empties
				// the group and ends its loop, and the first non-null list seeds the set that
				// later lists intersect. Across groups the units are united without duplicates:
				// groups giving {A,B} and {B,C}, then {D}, produce {B,D}.
				foreach (List<AbstractCardSelect.Result> groupResults in resultsDic.Values)
				{
					List<ISceneUnit> groupUnits = new List<ISceneUnit>();
					bool flag = true;
					foreach (AbstractCardSelect.Result groupResult in groupResults)
					{
						if (groupResult.units == null)
						{
							continue;
						}
						if (groupResult.units.Count == 0)
						{
							groupUnits = new List<ISceneUnit>();
							break;
						}
						if (flag)
						{
							groupUnits = groupResult.units;
							flag = false;
							continue;
						}
						List<ISceneUnit> prevUnits = groupUnits;
						groupUnits = new List<ISceneUnit>();
						{
							foreach (ISceneUnit unit in groupResult.units)
							{
								if (prevUnits.Contains(unit))
								{
									groupUnits.Add(unit);
								}
							}
							continue;
						}
					}
					if (result.units.Count == 0)
					{
						result.units = groupUnits;
						continue;
					}
					foreach (ISceneUnit unit in groupUnits)
					{
						if (!result.units.Contains(unit))
						{
							result.units.Add(unit);
						}
					}
				}
			}
			// The finished result is also stored on the player's current character, so every call
			// leaves it there, including the call made from the confirm button.
			_scene.unitCtrl.playerCtrl.player.getCurrentPlayerCharacter().playerDungeon.setCardSelectResult(result);
			return result;
		}

		public override string getContentLabel()
		{
			MasterLocaleDriver masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
			// Skip mode, and a target-all card whose area covers everything, both fall back to the
			// generic unknown-error message; other target-all cards and normal picks get their own
			// dungeon prompts.
			if (_skipSelect)
			{
				return masterLocale.get(LocaleDef.COMMON.MSG_ERROR_UNKNOWN).msg;
			}
			if (_isTargetAll)
			{
				if (_isAreaAll)
				{
					return masterLocale.get(LocaleDef.COMMON.MSG_ERROR_UNKNOWN).msg;
				}
				return masterLocale.get(LocaleDef.DUNGEON.DUNGEON_TURN_END_CONTEXT_2).msg;
			}
			return masterLocale.get(LocaleDef.DUNGEON.DUNGEON_TURN_END_CONTEXT_3).msg;
		}

		public override CommonButtonParam getRightButtonParam()
		{
			return new CommonButtonParam(SoundDef.SE_COMMON.COMMON_BUTTON)
			{
				callback = delegate
				{
					// The default outcome is END. It becomes SECOND_CONFIRM only for a SOLO card
					// when the relax-restrictions skip option is off and the state is not already
					// SECOND_CONFIRM, and only if some point on the move route has a recommended
					// level above the character's level.
					SingletonBaseWithGameObject<NewTutorialManager>.getInstance().setEndWaitButton();
					_isDialogOpen = false;
					_nextSeq = AbstractDungeonPointSelectTask.SEQ.END;
					Uuid uuid = SingletonBase<DataManager>.getInstance().uuid.uuid;
					AbstractDungeonPointSelectTask.SEQ curState = _fsm.getCurState<AbstractDungeonPointSelectTask.SEQ>();
					if (!uuid.isSkip(Uuid.SKIP_OPTIONS.RELAX_RESTRICTIONS) && curState != AbstractDungeonPointSelectTask.SEQ.SECOND_CONFIRM && _card != null && _card.m.type == MasterCard.TYPE.SOLO)
					{
						List<uint> obj = new List<uint>
						{
							_selectedPointId
						};
						// The route is computed from the single point held in _selectedPointId.
						AbstractCardSelect.Result result = onSelected(obj);
						PlayerCharacter chara = _scene.unitCtrl.playerCtrl.chara;
						if (result.moveRoute != null)
						{
							foreach (uint item in result.moveRoute)
							{
								GameMainDungeonPoint point = _scene.dungeonCtrl.getPoint(item);
								uint recommendLevel = point.data.data.recommendLevel;
								if (recommendLevel > chara.level)
								{
									_nextSeq = AbstractDungeonPointSelectTask.SEQ.SECOND_CONFIRM;
								}
							}
						}
					}
				},
				label = SingletonBase<DataManager>.getInstance().masterLocale.get(LocaleDef.COMMON.MSG_YES).msg
			};
		}

		protected override void entrySecondConfirm(FSMSystem fsm)
		{
			// Yes ends the sequence, and No returns to SELECT so the player can pick another
			// point.
			MasterLocaleDriver masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
			_taskQ.add(new GameMainWaitDialogTask(new CommonDialogDoubleButtonParam
			{
				titleLabel = masterLocale.get(LocaleDef.COMMON.CONFIRM_TITLE).msg,
				contentLabel = masterLocale.get(LocaleDef.DUNGEON.DUNGEON_CARD_RECOMMEND_LEVEL_CONFIRM).msg,
				rightButton = 
				{
					label = masterLocale.get(LocaleDef.COMMON.MSG_YES).msg,
					callback = delegate
					{
						_nextSeq = AbstractDungeonPointSelectTask.SEQ.END;
					}
				},
				leftButton = 
				{
					label = masterLocale.get(LocaleDef.COMMON.MSG_NO).msg,
					callback = delegate
					{
						_nextSeq = AbstractDungeonPointSelectTask.SEQ.SELECT;
					}
				},
				onClose = getCloseCallback()
			}));
		}

		/// <summary>
		/// True if any select has targetCount equal to TARGET_ALL; an empty list gives false.
		/// </summary>
		private bool isTargetAll(List<MasterDungeonCard.Select> selects)
		{
			foreach (MasterDungeonCard.Select select in selects)
			{
				if (select.targetCount == TARGET_ALL)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// True when some group has every select's area reference parse to 0, and a group with no
		/// tasks also counts. uint.Parse throws if a reference is not an unsigned number.
		/// </summary>
		private bool isAreaAll()
		{
			foreach (List<AbstractDungeonPointSelectTask> value in _selectTasksDic.Values)
			{
				bool flag = true;
				foreach (AbstractDungeonPointSelectTask item in value)
				{
					if (uint.Parse(_card.getRef(item.select.area)) != 0)
					{
						flag = false;
						break;
					}
				}
				if (flag)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Dictionaries serve as sets here. Within each key, the first list seeds the set and each
		/// later list keeps only the ids it also contains; the first key's set becomes the result
		/// and later keys add their ids. Empty input gives an empty list. A key's first list must
		/// not repeat an id, because Dictionary.Add throws on a duplicate key.
		/// </summary>
		private List<uint> getIdsWithAndOrCondition(Dictionary<int, List<List<uint>>> andOrIdsDic)
		{
			Dictionary<uint, uint> dictionary = new Dictionary<uint, uint>();
			bool flag = true;
			using (Dictionary<int, List<List<uint>>>.ValueCollection.Enumerator enumerator = andOrIdsDic.Values.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					bool flag2 = true;
					Dictionary<uint, uint> dictionary2 = new Dictionary<uint, uint>();
					foreach (List<uint> item in enumerator.Current)
					{
						if (flag2)
						{
							foreach (uint item2 in item)
							{
								dictionary2.Add(item2, item2);
							}
							flag2 = false;
							continue;
						}
						List<uint> remainIds = new List<uint>(dictionary2.Values);
						dictionary2.Clear();
						foreach (uint item3 in remainIds)
						{
							if (item.Contains(item3))
							{
								dictionary2.Add(item3, item3);
							}
						}
					}
					if (flag)
					{
						dictionary = dictionary2;
						flag = false;
						continue;
					}
					foreach (uint value in dictionary2.Values)
					{
						if (!dictionary.ContainsKey(value))
						{
							dictionary.Add(value, value);
						}
					}
				}
			}
			return new List<uint>(dictionary.Values);
		}

		/// <summary>
		/// Calls func on each sub-task, group by group, and stops at the first call that returns
		/// true.
		/// </summary>
		private void actSelects(System.Func<AbstractDungeonPointSelectTask, bool> func)
		{
			foreach (List<AbstractDungeonPointSelectTask> value in _selectTasksDic.Values)
			{
				foreach (AbstractDungeonPointSelectTask item in value)
				{
					if (func(item))
					{
						return;
					}
				}
			}
		}
	}
}
