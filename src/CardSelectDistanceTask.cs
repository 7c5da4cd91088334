/*
 * Sub-task for a DISTANCE select. It offers every floor point when the card's area reference is 0,
 * and otherwise every point that lies within a radius of area times 1000 of the player's point.
 * Nothing is added on selection.
 */
using System.Collections.Generic;
using UnityEngine;

public class CardSelectDistanceTask : AbstractDungeonPointSelectTask
{
	protected Card _card;

	public CardSelectDistanceTask(GameMainScene scene, Card card, MasterDungeonCard.Select select)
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
		CharacterDungeonPoint[] allPoints = playingDungeonFloor.getAllPoints();
		uint pointId = SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter().dungeon.pointId;
		uint area = uint.Parse(_card.getRef(select.area));
		if (area == 0)
		{
			CharacterDungeonPoint[] array = allPoints;
			foreach (CharacterDungeonPoint characterDungeonPoint in array)
			{
				_enablePointIds.Add(characterDungeonPoint.data.pointId);
			}
			return _enablePointIds;
		}
		// Straight-line radius: for area 2, a point counts if it is less than 2000 units from the
		// player's point, which always includes that point itself. No route or lock check is made,
		// unlike the area searches in the other select tasks.
		uint num = area * 1000u;
		GameMainDungeon dungeonCtrl = _scene.dungeonCtrl;
		CharacterDungeonPoint data = dungeonCtrl.getPoint(pointId).data;
		CharacterDungeonPoint[] array2 = allPoints;
		foreach (CharacterDungeonPoint characterDungeonPoint2 in array2)
		{
			if (Vector3.Distance(data.data.pos, characterDungeonPoint2.data.pos) < num)
			{
				_enablePointIds.Add(characterDungeonPoint2.data.pointId);
			}
		}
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
