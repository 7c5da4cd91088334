/*
 * Calls the hero dungeon finish endpoint with only the base request parameters.
 */
using MiniJSON;

/// <summary>
/// 小バトル終了処理を投げるAPI.
/// </summary>
public class NetworkApiHeroDungeonFinish : AbstractNetworkGameApi
{
	/// API接続先のURLパス.
	public override string connectPath
	{
		get { return "app/api/hero_dungeon/finish"; }
	}
}
