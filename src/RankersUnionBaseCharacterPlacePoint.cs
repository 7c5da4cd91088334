/*
 * Marks a scene object as a spot where a character can stand, tagged with a category and two
 * numbers that the root's lookups filter on.
 */
using UnityEngine;

public class RankersUnionBaseCharacterPlacePoint : MonoBehaviour
{
	/// <summary>
	/// Each value's integer position indexes the root's per-category lists, so reordering or
	/// inserting values changes which list a point lands in.
	/// </summary>
	public enum TYPE
	{
		MINE,           //自分
		EX_RANKER,      //ランキング上位者
		PRIMARY_RIVAL,
		OTHER_RIVAL,
		PASSING,
		FRIEND,         //フレンド
	}

	[SerializeField] private TYPE _charaType;
	[SerializeField] private int _id;
	[SerializeField] private int _subId;

	public TYPE type { get{ return _charaType; } }
	public int id { get{ return _id; } }
	public int subId { get{ return _subId; } }
}
