/*
 * Sub-task for an EVENT_CATEGORY select. It gathers candidate points from the whole floor, or from
 * an area search around the player, then keeps those that pass a point predicate picked by the
 * select's target. Selection returns a new Result with no fields set.
 */
using System.Collections.Generic;

public class CardSelectEventCategoryTask : AbstractDungeonPointSelectTask
{
	protected Card _card;

	public CardSelectEventCategoryTask(GameMainScene scene, Card card, MasterDungeonCard.Select select)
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
		List<uint> list = new List<uint>();
		CharacterDungeonFloor playingDungeonFloor = SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter().getPlayingDungeonFloor();
		uint currentPointId = SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter().dungeon.pointId;
		uint area = uint.Parse(_card.getRef(select.area));
		if (area == 0)
		{
			foreach (CharacterDungeonPoint item in playingDungeonFloor.getAllPoints())
			{
				list.Add(item.data.pointId);
			}
		}
		else
		{
			GameMainDungeon dungeonCtrl = _scene.dungeonCtrl;
			List<uint> lockedRoutes;
			List<uint> routes;
			// Passes area minus 1, as the other select tasks do; an area of 0 never reaches this
			// branch, so the value cannot wrap.
			dungeonCtrl.searchArea(currentPointId, area - 1, null, out list, out lockedRoutes, out routes, delegate(GameMainDungeonPoint p, uint _)
			{
				return p.data.isLocked;
			});
		}
		// Chosen once per call and applied to every candidate point.
		System.Func<GameMainDungeonPoint, bool> checkFunc = getCheckFunc(select.target);
		Sys.assert(checkFunc != null, "checkFunc is null");
		_enablePointIds = new List<uint>();
		list.ForEach(delegate(uint pointId)
		{
			GameMainDungeonPoint point = _scene.dungeonCtrl.getPoint(pointId);
			if (checkFunc(point))
			{
				_enablePointIds.Add(pointId);
			}
		});
		return _enablePointIds;
	}

	public override List<uint> getTargetPointIds()
	{
		return _targetPointIds;
	}

	public override AbstractCardSelect.Result onSelected(List<uint> selectedPointIds)
	{
		return new AbstractCardSelect.Result();
	}

	/// <summary>
	/// Target 0 maps to isEmpty, 1 to isBuff, 2 to isDebuff and 3 to isUnlockedTreasure. Any other
	/// value asserts and then falls back to isEmpty, so points are still filtered.
	/// </summary>
	private System.Func<GameMainDungeonPoint, bool> getCheckFunc(uint target)
	{
		switch (target)
		{
		case 0u:
			return GameMainDungeonPoint.isEmpty;
		case 1u:
			return GameMainDungeonPoint.isBuff;
		case 2u:
			return GameMainDungeonPoint.isDebuff;
		case 3u:
			return GameMainDungeonPoint.isUnlockedTreasure;
		default:
			Sys.assert(false, "target invalid ! " + target);
			return GameMainDungeonPoint.isEmpty;
		}
	}
}
