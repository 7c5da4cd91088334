/// <summary>
/// Gives up a battle, sending appear_id, battle_log and floor_ts through the battle base.
/// </summary>
public class NetworkApiDungeonGiveUpBattle : AbstractNetworkApiDungeonBattleExec{

	public override string connectPath {
		get { return "app/api/dungeon/give_up_battle"; }
	}

	public NetworkApiDungeonGiveUpBattle( uint appearId, string battleLog ) : base( appearId, battleLog ) {
	}
}
