/// <summary>
/// キャラクターの行動前に状態を更新する.
/// </summary>
public class NetworkApiDungeonTurnStart : AbstractNetworkApiDungeon
{
	//
	// フィールド
	//
	
	/// <summary>
	/// 撤退開始かどうか.
	/// </summary>
	private bool _isStartEscape;

	/// <summary>
	/// ミッションのカウントアップを無効にするかどうか.
	/// </summary>
	private bool _disableCountUpMission;

	//
	// プロパティ
	//
	
	/// <summary>
	/// API接続先のURLパス.
	/// </summary>
	public override string connectPath
	{
		get { return "app/api/dungeon/turn_start"; }
	}
	
	/// <summary>
	/// isStartEscape
	/// </summary>
    public bool isStartEscape 
	{
		// Both flags are write-only and default to false, and createRequest always sends both of
		// them, so an instance that is never set still reports false for each.
		set {
			_isStartEscape = value;
		}
	}
	
	/// <summary>
	/// disableCountUpMission
	/// </summary>
	public bool disableCountUpMission
	{
		set {
			_disableCountUpMission = value;
		}
	}
	
	//
	// パブリックメソッド
	//
	
	// リクエストのパラメータを作る.
	
	/// <summary>
	/// リクエストのパラメータを作る.
	/// </summary>
	protected override NetworkRequest createRequest()
	{
		NetworkRequest request = base.createRequest();
		// The bools are passed as they are, with no 0/1 conversion, unlike is_escape in the move
		// request.
		request.setUrlParam("is_start_escape", _isStartEscape);
		request.setUrlParam("disable_count_up_mission", _disableCountUpMission);
		return request;
	}
}
