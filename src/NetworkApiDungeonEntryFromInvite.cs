/// <summary>
/// Enters a dungeon through an invite code, which must be non-empty. As a plain game API call it
/// sends no floor timestamp.
/// </summary>
public class NetworkApiDungeonEntryFromInvite : AbstractNetworkGameApi {

	private string _inviteCode = string.Empty;
		
	public override string connectPath{
		get{ return "app/api/dungeon/entry_from_invite"; }
	}

	public string inviteCode {
		get{ return _inviteCode; }
		set{ _inviteCode = value; }
	}
	
	protected override NetworkRequest createRequest(){
		NetworkRequest request = base.createRequest();
		
		Sys.assert( !string.IsNullOrEmpty( _inviteCode ), "inviteCode is invalid." );

		request.setUrlParam( "invite_code", _inviteCode );
		
		return request; 
	}
}
