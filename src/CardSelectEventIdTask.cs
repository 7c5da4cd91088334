/*
 * Sub-task for an EVENT_ID select. Among the floor or area points, it keeps the opened points
 * whose event's master id equals the select's target.
 */
using System.Collections.Generic;

public class CardSelectEventIdTask : AbstractDungeonPointSelectTask
{
	protected Card _card;

	public CardSelectEventIdTask(GameMainScene scene, Card card, MasterDungeonCard.Select select)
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
		uint pointId = SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter().dungeon.pointId;
		uint area = uint.Parse(_card.getRef(select.area));
		if (area == 0)
		{
			foreach (CharacterDungeonPoint item2 in playingDungeonFloor.getAllPoints())
			{
				list.Add(item2.data.pointId);
			}
		}
		else
		{
			GameMainDungeon dungeonCtrl = _scene.dungeonCtrl;
			List<uint> lockedRoutes;
			List<uint> routes;
			dungeonCtrl.searchArea(pointId, area - 1, null, out list, out lockedRoutes, out routes, delegate(GameMainDungeonPoint p, uint _)
			{
				return p.data.isLocked;
			});
		}
		_enablePointIds = new List<uint>();
		foreach (uint item in list)
		{
			GameMainDungeonPoint point = _scene.dungeonCtrl.getPoint(item);
			// A point is kept only if it is opened, has an event, and that event's id matches.
			// isExistsEvent is tested before point.data.eve is read, so points without an event
			// are skipped without touching it.
			if (!point.isOpened() || !point.data.isExistsEvent || select.target != (uint)point.data.eve.m.eventId)
			{
				continue;
			}
			_enablePointIds.Add(item);
		}
		return _enablePointIds;
	}

	public override List<uint> getTargetPointIds()
	{
		// For target 21 the targets are all the enabled points, so getEnablePointIds must have run
		// first; any other target returns the base list.
		if (select.target == 21)
		{
			return _enablePointIds;
		}
		return _targetPointIds;
	}

	public override AbstractCardSelect.Result onSelected(List<uint> selectedPointIds)
	{
		return new AbstractCardSelect.Result();
	}
}
