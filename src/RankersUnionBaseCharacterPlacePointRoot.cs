/*
 * Groups the place points on this object's direct children into one list per category when the
 * object wakes, then answers lookups by category and, optionally, by the two numbers. Awake builds
 * a new array and replaces any serialized contents, so lookups only work after it runs.
 */
using System.Collections.Generic;
using UnityEngine;

public class RankersUnionBaseCharacterPlacePointRoot : AbstractPrefab
{
	[SerializeField] private List<RankersUnionBaseCharacterPlacePoint>[] _pointsList;

	public List<RankersUnionBaseCharacterPlacePoint> getPoints(RankersUnionBaseCharacterPlacePoint.TYPE type)
	{
		// Returns the stored list itself, not a copy, so changes a caller makes to it alter later
		// lookups.
		return _pointsList[(int)type];
	}

	public List<RankersUnionBaseCharacterPlacePoint> getPoints(RankersUnionBaseCharacterPlacePoint.TYPE type, int? groupId, int? subId)
	{
		// The filtered overload builds a new list on every call, so callers can change the result
		// freely.
		List<RankersUnionBaseCharacterPlacePoint> result = new List<RankersUnionBaseCharacterPlacePoint>();

		//キャラを検索して返す
		foreach(RankersUnionBaseCharacterPlacePoint point in getPoints(type))
		{
			// A null filter matches any value; with groupId 2 and subId null, every point of that
			// type whose id is 2 is returned, whatever its subId.
			if(groupId != null && groupId != point.id) continue;
			if(subId != null && subId != point.subId) continue;

			result.Add(point);
		}

		//返す
		return result;
	}

	public override void setParam(AbstractPrefabParam prefabParam){}

	//Awake
	void Awake()
	{
		//リストをセットする
		_pointsList = new List<RankersUnionBaseCharacterPlacePoint>[EnumExtension.Length<RankersUnionBaseCharacterPlacePoint.TYPE>()];
		foreach(RankersUnionBaseCharacterPlacePoint.TYPE type in EnumExtension.Values<RankersUnionBaseCharacterPlacePoint.TYPE>())
		{
			int typeIdx = (int)type;
			_pointsList[typeIdx] = new List<RankersUnionBaseCharacterPlacePoint>();
		}

		// Only direct children are scanned; deeper descendants and children without the component
		// are skipped.
		foreach(Transform child in transform)
		{
			//どのリストに追加すればいいのかを確認
			RankersUnionBaseCharacterPlacePoint point = child.GetComponent<RankersUnionBaseCharacterPlacePoint>();
			if(point == null) continue;

			RankersUnionBaseCharacterPlacePoint.TYPE type = point.type;

			//追加
			List<RankersUnionBaseCharacterPlacePoint> list = _pointsList[(int)type];
			list.Add(point);
		}
	}
}
