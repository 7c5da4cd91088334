/*
 * Sub-task for an ALL-type select. It offers every point on the floor, or the points found by an
 * area search, and on selection collects units at the chosen points according to the select's
 * target number.
 */
using System.Collections.Generic;

public class CardSelectAllTask : AbstractDungeonPointSelectTask
{
	protected Card _card;

	public CardSelectAllTask(GameMainScene scene, Card card, MasterDungeonCard.Select select)
		: base(scene)
	{
		_select = select;
		_card = card;
	}

	public override void init()
	{
	}

	public override List<uint> getEnablePointIds()
	{
		_enablePointIds = new List<uint>();
		CharacterDungeonFloor playingDungeonFloor = SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter().getPlayingDungeonFloor();
		uint pointId = SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter().dungeon.pointId;
		uint area = uint.Parse(_card.getRef(select.area));
		// An area reference of 0 means the whole current floor. That case returns first, so area -
		// 1 below never wraps around as a uint.
		if (area == 0)
		{
			foreach (CharacterDungeonPoint item in playingDungeonFloor.getAllPoints())
			{
				_enablePointIds.Add(item.data.pointId);
			}
			return _enablePointIds;
		}
		GameMainDungeon dungeonCtrl = _scene.dungeonCtrl;
		List<uint> lockedRoutes;
		List<uint> routes;
		// The search starts at the player's point with area minus 1, so an area of 3 passes 2, and
		// the predicate reports locked points.
		dungeonCtrl.searchArea(pointId, area - 1, null, out _enablePointIds, out lockedRoutes, out routes, delegate(GameMainDungeonPoint p, uint _)
		{
			return p.data.isLocked;
		});
		return _enablePointIds;
	}

	public override List<uint> getTargetPointIds()
	{
		// Returns the base class's target list, which this class does not set.
		return _targetPointIds;
	}

	public override AbstractCardSelect.Result onSelected(List<uint> selectedPointIds)
	{
		GameMainUnit unitCtrl = _scene.unitCtrl;
		AbstractCardSelect.Result result = new AbstractCardSelect.Result();
		result.units = new List<ISceneUnit>();
		if (select != null)
		{
			foreach (uint selectedPointId in selectedPointIds)
			{
				// Each selected point is looked up on its own. Target 0 adds eliminators in APPEAR
				// form there, 1 adds living REAL units and 2 adds living ENEMY units. Target 3
				// adds the player controller once however many points are given, and 4 adds
				// nothing.
				switch (select.target)
				{
				case 0u:
				{
					List<GameMainEliminatorUnit> eliminatorsWithForm = unitCtrl.eliCtrl.getEliminatorsWithForm(Eliminator.FORM.APPEAR, selectedPointId);
					foreach (GameMainEliminatorUnit item in eliminatorsWithForm)
					{
						result.units.Add(item);
					}
					break;
				}
				case 2u:
					result.units.AddRange(unitCtrl.getLivingUnits(GameMainUnit.TYPE.ENEMY, selectedPointId));
					break;
				case 1u:
					result.units.AddRange(unitCtrl.getLivingUnits(GameMainUnit.TYPE.REAL, selectedPointId));
					break;
				case 3u:
					if (!result.units.Contains(unitCtrl.playerCtrl))
					{
						result.units.Add(unitCtrl.playerCtrl);
					}
					break;
				case 4u:
					break;
				default:
					Sys.assert(false, "target invalid ! " + select.target);
					break;
				}
			}
		}
		return result;
	}
}
