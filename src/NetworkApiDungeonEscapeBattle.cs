/// <summary>
/// Escapes a battle, sending appear_id, battle_log and floor_ts through the shared battle base.
/// </summary>
public class NetworkApiDungeonEscapeBattle : AbstractNetworkApiDungeonBattleExec{

	public override string connectPath {
		get { return "app/api/dungeon/escape_battle"; }
	}

	public NetworkApiDungeonEscapeBattle( uint appearId, string battleLog ) : base( appearId, battleLog ) {
	}
}
