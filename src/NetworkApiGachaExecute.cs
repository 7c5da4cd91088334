/*
 * Executes a gacha draw by sending the gacha ID, the gacha type ID and a selected code, all of
 * which must be set before the request is built. A zero ID or a null code fails the asserts in
 * createRequest.
 */
using System;
/// <summary>
/// ガチャ実行.
/// </summary>
public class NetworkApiGachaExecute : AbstractNetworkGameApi
{
	//
	// フィールド
	//
	
	/// <summary>
	/// gachaId
	/// </summary>
	private uint _gachaId;
	
	/// <summary>
	/// gachaTypeId
	/// </summary>
	private uint _gachaTypeId;
	
	/// <summary>
	/// selectedCccode
	/// </summary>
	private String _selectedCccode;
	
	//
	// プロパティ
	//
	
	/// <summary>
	/// API接続先のURLパス.
	/// </summary>
	public override string connectPath
	{
		get { return "app/api/gacha/execute"; }
	}
	
	/// <summary>
	/// gachaId
	/// </summary>
    public uint gachaId 
	{
		get {
			return _gachaId;
		}
		set {
			_gachaId = value;
		}
	}
	
	/// <summary>
	/// gachaTypeId
	/// </summary>
    public uint gachaTypeId 
	{
		get {
			return _gachaTypeId;
		}
		set {
			_gachaTypeId = value;
		}
	}
	
	/// <summary>
	/// selectedCccode
	/// </summary>
    public String selectedCccode 
	{
		get {
			return _selectedCccode;
		}
		set {
			_selectedCccode = value;
		}
	}
	
	/// リクエストのパラメータを作る.
	protected override NetworkRequest createRequest()
	{
		NetworkRequest request = base.createRequest();
		Sys.assert(_gachaId != 0, "gacha id is invalid.");
		Sys.assert(_gachaTypeId != 0, "gacha type id is invalid.");
		// Only null is rejected; an empty string passes the assert and is sent unchanged.
		Sys.assert(_selectedCccode != null, "selected character code is null.");
		// The IDs are sent as decimal text, so 12 becomes "12".
		request.setUrlParam("gacha_id", _gachaId.ToString());
		request.setUrlParam("gacha_type_id", _gachaTypeId.ToString());
		request.setUrlParam("selected_cccode", _selectedCccode);
		
		return request;
	}
}
