/*
 * Kill-enemy request: adds a treasure box choice and the ids of the items used to the battle
 * parameters.
 */
using System.Collections.Generic;

public class NetworkApiDungeonKillEnemy : AbstractNetworkApiDungeonBattleExec {
	
	/// <summary>
	/// Defaults to CANCEL; selected is always sent as its integer value.
	/// </summary>
	private TreasureBoxDialog.SELECTED_TYPE _selected = TreasureBoxDialog.SELECTED_TYPE.CANCEL;
	private List<uint> _useItemIds = new List<uint>();

	public NetworkApiDungeonKillEnemy( uint appearId, string battleLog ) : base( appearId, battleLog ) {
	}

	public override string connectPath {
		get { return "app/api/dungeon/kill_enemy"; }
	}

	public TreasureBoxDialog.SELECTED_TYPE selected {
		get { return _selected; }
		set { _selected = value; }
	}

	public List<uint> useItemIds {
		get { return _useItemIds; }
		set { _useItemIds = value; }
	}

	protected override NetworkRequest createRequest () {
		NetworkRequest request = base.createRequest ();

		request.setUrlParam( "selected", (int)_selected );
		// Item ids are sent as a JSON array through MiniJSON, such as [3,8], and only when the
		// list is not empty.
		if( _useItemIds.Count > 0 ) {
			request.setUrlParam( "item_ids", MiniJSON.Json.Serialize( _useItemIds ) );
		}

		return request;
	}
}
