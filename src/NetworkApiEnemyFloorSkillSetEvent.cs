/*
 * Tells the server which dungeon points an enemy floor skill places a passage event on. The point
 * IDs go as one comma-separated parameter, after the base class adds the enemy appear and skill
 * IDs.
 */
using System.Collections.Generic;

/// <summary>
/// バトル中の敵行動.
/// 通路イベントを設置する.
/// </summary>
public class NetworkApiEnemyFloorSkillSetEvent : AbstractNetworkApiEnemyFloorSkill
{
	/// <summary>
	/// 対象地点ID.
	/// </summary>
	private List<GameMainDungeonPoint> _points;

	/// <summary>
	/// 複数ポイント指定時の区切り文字.
	/// </summary>
	public const string DELIMITER = ",";

	/// <summary>
	/// NetworkApiEnemyFloorSkillSetEventの新しいインスタンスを初期化.
	/// </summary>
	/// <param name="enemyAppearId">Enemy appear identifier.</param>
	/// <param name="skillId">Skill identifier.</param>
	/// <param name="points">Points.</param>
	public NetworkApiEnemyFloorSkillSetEvent(uint enemyAppearId, uint skillId, List<GameMainDungeonPoint> points)
		: base(enemyAppearId, skillId)
	{
		_points = points;
	}

	/// API接続先のURLパス.
	public override string connectPath
	{
		get { return "app/api/enemy/floor_skill_set_event"; }
	}

	/// 対象地点.
	public List<GameMainDungeonPoint> points
	{
		get { return _points; }
	}

	/// リクエストのパラメータを作る.
	protected override NetworkRequest createRequest()
	{
		NetworkRequest request = base.createRequest();

		// The list must be non-empty, because the Substring below trims one trailing comma.
		Sys.assert(_points.Count > 0, "pointIds is empty.");
		string pointIds = string.Empty;
		_points.ForEach(delegate(GameMainDungeonPoint point)
		{
			// The ID is read through point.data.data; points 3 and 8 build "3,8,", and the
			// Substring below trims the final comma to give "3,8".
			pointIds += (point.data.data.pointId.ToString() + DELIMITER);
		});

		request.setUrlParam("point_ids", pointIds.Substring(0, pointIds.Length - DELIMITER.Length));

		return request;
	}
}
