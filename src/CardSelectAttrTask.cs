/*
 * Sub-task for an ATTR select. It keeps only the points, within the card's area or across the
 * whole floor, whose attribute bits have the target attribute raised, and it adds nothing on
 * selection.
 */
using System.Collections.Generic;

public class CardSelectAttrTask : AbstractDungeonPointSelectTask
{
	protected Card _card;

	public CardSelectAttrTask(GameMainScene scene, Card card, MasterDungeonCard.Select select)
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
		// The select's target number is read directly as an attribute type.
		DungeonPointAttr.TYPE targetAttr = (DungeonPointAttr.TYPE)select.target;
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
			dungeonCtrl.searchArea(currentPointId, area - 1, null, out list, out lockedRoutes, out routes, delegate(GameMainDungeonPoint p, uint _)
			{
				// The predicate is true only for locked points that lack the attribute, so locked
				// points carrying it are reported differently to the search.
				return p.data.isLocked && !p.data.attrBits.isUp(targetAttr);
			});
		}
		// Whatever the area step returned is filtered again, so only points with the attribute
		// remain.
		_enablePointIds = new List<uint>();
		list.ForEach(delegate(uint pointId)
		{
			GameMainDungeonPoint point = _scene.dungeonCtrl.getPoint(pointId);
			if (point.data.attrBits.isUp(targetAttr))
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
		// Returns a new Result with no fields set here.
		return new AbstractCardSelect.Result();
	}
}
