/*
 * Sends a list of action log IDs to the dungeon reflect_action_log endpoint as one comma-separated
 * "ids" URL parameter.
 */
using System.Collections.Generic;

using MiniJSON;

/// <summary>
/// 行動ログを反映するAPI.
/// </summary>
public class NetworkApiDungeonReflectActionLog : AbstractNetworkApiDungeon
{
	private const string DELIM = ","; 

	/// <summary>
	/// 行動ログのID.
	/// </summary>
	private List<uint> _ids = new List<uint>() ;
	
	/// API接続先のURLパス.
	public override string connectPath
	{
		get { return "app/api/dungeon/reflect_action_log"; }
	}

	/// <summary>
	/// 行動ログのID.
	/// </summary>
	public List<uint> ids
	{
		get {
			return _ids;
		}
		set {
			_ids = value;
		}
	}

	/// リクエストのパラメータを作る.
	protected override NetworkRequest createRequest()
	{
		NetworkRequest request = base.createRequest();

		Sys.assert(_ids != null, "ids is null.");
		Sys.assert(_ids.Count > 0, "id count is zero.");
		string idsStr = string.Empty;
		_ids.ForEach(delegate(uint id){
			// Each ID is followed by a comma, so IDs 4, 7 and 9 build "4,7,9,", and the Substring
			// below drops the last comma to give "4,7,9"; the asserts above require at least one
			// ID.
			idsStr += (id + DELIM);
		});
		request.setUrlParam("ids", idsStr.Substring( 0, idsStr.Length - DELIM.Length ));

		return request;
	}
}
