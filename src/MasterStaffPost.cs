/// <summary>
/// スタッフ役職マスタ
/// </summary>
public class MasterStaffPost : AbstractData, IMasterData
{
	/// <summary> 無効なID（特別な意味） </summary>
	public const uint INVALID_POST_ID = 0;
	/// <summary> カラム名：ID </summary>
	public const string COLUMN_ID = "postId";
	/// <summary> カラム名：名前 </summary>
	public const string COLUMN_NAME = "postName";

	/// <summary> 役職 ID </summary>
	private uint _postId;
	/// <summary> 役職名 </summary>
	private string _postName = string.Empty;

	/// <summary>
	/// _postId starts at INVALID_POST_ID (0) and _postName is empty until deserializeMaster runs.
	/// </summary>
	public MasterStaffPost()
	{
	}

	/// <summary> 役職 ID </summary>
	public uint postId		{ get { return _postId; }	}
	/// <summary> 役職名 </summary>
	public string postName	{ get { return _postName; }	}

	/// <summary>
	/// マスタのデシリアライズ処理
	/// </summary>
	/// <param name="header">ヘッダー行</param>
	/// <param name="data">データ行</param>
	public void deserializeMaster(CSVObj.Row header, CSVObj.Row data)
	{
		Sys.assert(header != null, "header is null.");
		Sys.assert(data != null, "data is null.");

		// TryParse writes 0 on empty or malformed text, so such a row gets INVALID_POST_ID and no
		// exception is thrown.
		HeaderCSVObj.find(header, data, COLUMN_ID, (string v) =>
			{
				uint.TryParse(v, out _postId);
			});
		HeaderCSVObj.find(header, data, COLUMN_NAME, (string v) =>
			{
				_postName = v;
			});
	}
}
