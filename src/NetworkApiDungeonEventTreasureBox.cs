/// <summary>
/// Resolves a treasure box event with the option chosen at construction. The option is sent as
/// selected, the integer value of the SELECTED_TYPE enum, after point_id and floor_ts.
/// </summary>
public class NetworkApiDungeonEventTreasureBox : AbstractNetworkApiDungeonEvent {

	private TreasureBoxDialog.SELECTED_TYPE _selected;

	public NetworkApiDungeonEventTreasureBox( DungeonPoint point, TreasureBoxDialog.SELECTED_TYPE selected ) : base( point ) {
		_selected = selected;
	}
	
	public override string connectPath {
		get { return "app/api/dungeon/event_treasure_box"; }
	}

	public TreasureBoxDialog.SELECTED_TYPE selected {
		get { return _selected; }
	}

	protected override NetworkRequest createRequest () {
		NetworkRequest request = base.createRequest ();
		request.setUrlParam( "selected", (int)_selected );
		return request;
	}
}
