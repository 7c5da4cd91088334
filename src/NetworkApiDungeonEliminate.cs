/// <summary>
/// Sends eliminator_appear_id, which must be nonzero, together with the current floor timestamp.
/// </summary>
public class NetworkApiDungeonEliminate : AbstractNetworkApiDungeon {
	private uint _eliminatorAppearId;
	public override string connectPath {
		get { return "app/api/dungeon/eliminate"; }
	}
	public uint eliminatorAppearId {
		get { return _eliminatorAppearId; }
		set { _eliminatorAppearId = value; }
	}

	protected override NetworkRequest createRequest () {
		NetworkRequest request = base.createRequest ();
		Sys.assert( _eliminatorAppearId != 0, "eliminatorAppearId is invalid." );
		request.setUrlParam( "eliminator_appear_id", _eliminatorAppearId.ToString() );
		return request;
	}
}
