/// <summary>
/// スタッフ名マスタ
/// </summary>
public class MasterStaffPerson : AbstractData, IMasterData
{
	/// <summary> 無効なID（特別な意味） </summary>
	public const uint INVALID_PERSON_ID = 0;
	/// <summary> カラム名：ID </summary>
	public const string COLUMN_PERSON_ID = "personId";
	/// <summary> カラム名：担当プロジェクトID </summary>
	public const string COLUMN_PROJECT_ID = "projectId";
	/// <summary> カラム名：所属会社ID </summary>
	public const string COLUMN_COMPANY_ID = "companyId";
	/// <summary> カラム名：役職ID </summary>
	public const string COLUMN_POST_ID = "postId";
	/// <summary> カラム名：名前 </summary>
	public const string COLUMN_NAME = "name";

	/// <summary> 個人 ID </summary>
	private uint _personId;
	/// <summary> 担当プロジェクト ID </summary>
	private uint _projectId;
	/// <summary> 会社 ID </summary>
	private uint _companyId;
	/// <summary> 役職ID </summary>
	private uint _postId;
	/// <summary> 個人名 </summary>
	private string _name = string.Empty;

	/// <summary>
	/// Every id field starts at 0, which matches the INVALID constants of the matching staff
	/// masters, until deserializeMaster runs.
	/// </summary>
	public MasterStaffPerson()
	{
	}

	/// <summary> 個人 ID </summary>
	public uint personId	{ get { return _personId; }		}
	/// <summary> 担当プロジェクト ID </summary>
	public uint projectId	{ get { return _projectId; }	}
	/// <summary> 会社 ID </summary>
	public uint companyId	{ get { return _companyId; }	}
	/// <summary> 役職 ID </summary>
	public uint postId		{ get { return _postId; }		}
	/// <summary> 個人名 </summary>
	public string name		{ get { return _name; }			}

	/// <summary>
	/// マスタのデシリアライズ処理
	/// </summary>
	/// <param name="header">ヘッダー行</param>
	/// <param name="data">データ行</param>
	public void deserializeMaster(CSVObj.Row header, CSVObj.Row data)
	{
		Sys.assert(header != null, "header is null.");
		Sys.assert(data != null, "data is null.");

		// TryParse writes 0 on failure, so an empty or malformed id reads as the INVALID id (0)
		// instead of throwing. The same rule holds for the project, company and post ids below.
		HeaderCSVObj.find(header, data, COLUMN_PERSON_ID, (string v) =>
			{
				uint.TryParse(v, out _personId);
			});
		HeaderCSVObj.find(header, data, COLUMN_PROJECT_ID, (string v) =>
			{
				uint.TryParse(v, out _projectId);
			});
		// companyId links to MasterStaffCompany.companyId. A value of 0 means no valid company.
		HeaderCSVObj.find(header, data, COLUMN_COMPANY_ID, (string v) =>
			{
				uint.TryParse(v, out _companyId);
			});
		// postId links to MasterStaffPost.postId. A value of 0 means no valid post.
		HeaderCSVObj.find(header, data, COLUMN_POST_ID, (string v) =>
			{
				uint.TryParse(v, out _postId);
			});
		HeaderCSVObj.find(header, data, COLUMN_NAME, (string v) =>
			{
				_name = v;
			});
	}
}
