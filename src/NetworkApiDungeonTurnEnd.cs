/// <summary>
/// フロア移動可/ダメージ/ステート処理を行う.
/// </summary>
public class NetworkApiDungeonTurnEnd : AbstractNetworkApiDungeon
{
	//
	// プロパティ
	//
	
	/// <summary>
	/// API接続先のURLパス.
	/// </summary>
	public override string connectPath
	{
		// No parameters beyond those of the base class are added.
		get { return "app/api/dungeon/turn_end"; }
	}
}
