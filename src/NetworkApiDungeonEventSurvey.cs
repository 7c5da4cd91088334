/// <summary>
/// Resolves a survey event and adds the challenge count to the point id and floor timestamp. Unlike
/// the ids, challengeCount is not checked, so zero is allowed.
/// </summary>
public class NetworkApiDungeonEventSurvey : AbstractNetworkApiDungeonEvent {

	private uint _challengeCount;

	public NetworkApiDungeonEventSurvey( DungeonPoint point, uint challengeCount ) : base( point ) {
		_challengeCount = challengeCount;
	}

	public override string connectPath {
		get { return "app/api/dungeon/event_survey"; }
	}
	public uint challengeCount {
		get { return _challengeCount; }
	}

	protected override NetworkRequest createRequest () {
		NetworkRequest request = base.createRequest ();
		request.setUrlParam( "challenge_count", _challengeCount );
		return request;
	}
}
