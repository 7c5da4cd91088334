/// <summary>
/// スタッフ担当プロジェクトマスタ
/// </summary>
public class MasterStaffProject : AbstractData, IMasterData
{
	/// <summary> 無効なID（特別な意味） </summary>
	public const uint INVALID_PROJECT_ID = 0;
	/// <summary> カラム名：ID </summary>
	public const string COLUMN_ID = "projectId";
	/// <summary> カラム名：名前 </summary>
	public const string COLUMN_NAME = "projectName";

	/// <summary> プロジェクト ID </summary>
	private uint _projectId;
	/// <summary> プロジェクト名 </summary>
	private string _projectName = string.Empty;

	/// <summary>
	/// _projectId starts at INVALID_PROJECT_ID (0) and _projectName is empty until
	/// deserializeMaster runs.
	/// </summary>
	public MasterStaffProject()
	{
	}

	/// <summary> プロジェクト ID </summary>
	public uint projectId		{ get { return _projectId; }	}
	/// <summary> プロジェクト名 </summary>
	public string projectName	{ get { return _projectName; }	}

	/// <summary>
	/// マスタのデシリアライズ処理
	/// </summary>
	/// <param name="header">ヘッダー行</param>
	/// <param name="data">データ行</param>
	public void deserializeMaster(CSVObj.Row header, CSVObj.Row data)
	{
		Sys.assert(header != null, "header is null.");
		Sys.assert(data != null, "data is null.");

		// TryParse writes 0 on failure, so empty or malformed text gives INVALID_PROJECT_ID and no
		// exception is thrown.
		HeaderCSVObj.find(header, data, COLUMN_ID, (string v) =>
			{
				uint.TryParse(v, out _projectId);
			});
		HeaderCSVObj.find(header, data, COLUMN_NAME, (string v) =>
			{
				_projectName = v;
			});
	}
}
