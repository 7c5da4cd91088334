/*
 * Escapes the dungeon by sending the exit payload: point id, treasure lists and floor timestamp.
 */
using System;

public class NetworkApiDungeonEscape : AbstractNetworkApiDungeonExit {
	
	public bool _isDebug;

	public override string connectPath {
		get { return "app/api/dungeon/escape"; }
	}

	public bool isDebug {
		get { return _isDebug; }
		set { _isDebug = value; }
	}

	protected override NetworkRequest createRequest() {
		NetworkRequest request = base.createRequest();

		// The debug flag is sent as 1 or 0.
		int isDebug = Convert.ToInt32( _isDebug );
		request.setUrlParam( "is_debug", isDebug.ToString() );
		
		return request;
	}
}
