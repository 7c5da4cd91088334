/// <summary>
/// Fetches the dungeon result, sending is_finish as "1" or "0" together with the current floor
/// timestamp.
/// </summary>
public class NetworkApiDungeonGetResult : AbstractNetworkApiDungeon {
	private bool _isFinish;
	
	public override string connectPath {
		get { return "app/api/dungeon/get_result"; }
	}

	public bool isFinish {
		get { return _isFinish; }
		set { _isFinish = value; }
	}
	protected override NetworkRequest createRequest () {
		NetworkRequest request = base.createRequest ();
		request.setUrlParam( "is_finish", _isFinish ? "1" : "0" );
		return request;
	}
}
