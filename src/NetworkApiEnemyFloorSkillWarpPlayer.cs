/// <summary>
/// バトル中の敵行動.
/// プレイヤーを指定地点へ移動させる.
/// </summary>
public class NetworkApiEnemyFloorSkillWarpPlayer : AbstractNetworkApiEnemyFloorSkill
{
	/// <summary>
	/// 移動先地点.
	/// </summary>
	DungeonPoint _point;
	
	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public NetworkApiEnemyFloorSkillWarpPlayer( uint enemyAppearId, uint skillId, DungeonPoint point )
		: base( enemyAppearId, skillId )
	{
		// The destination is required at construction and is read-only, so one instance always
		// warps to the same point.
		Sys.assert(point != null, "point is null.");
		_point = point;
	}
	
	/// <summary>
	/// API接続先のURLパス.
	/// </summary>
	public override string connectPath
	{
		get { return "app/api/enemy/floor_skill_warp_player"; }
	}
	
	/// <summary>
	/// point
	/// </summary>
    public DungeonPoint point 
	{
		get { return _point; }
	}
	
	// リクエストのパラメータを作る.
	protected override NetworkRequest createRequest()
	{
		NetworkRequest request = base.createRequest();
		request.setUrlParam("point_id", _point.pointId);
		return request;
	}
}
