/// <summary>
/// スタッフ所属会社マスタ
/// </summary>
public class MasterStaffCompany : AbstractData, IMasterData
{
	/// <summary> 無効なID（特別な意味） </summary>
	public const uint INVALID_COMPANY_ID = 0;
	/// <summary> カラム名：ID </summary>
	public const string COLUMN_ID = "companyId";
	/// <summary> カラム名：名前 </summary>
	public const string COLUMN_NAME = "companyName";

	/// <summary> 会社 ID </summary>
	private uint _companyId;
	/// <summary> 会社名 </summary>
	private string _companyName = string.Empty;

	/// <summary>
	/// Fields stay at INVALID_COMPANY_ID and an empty name until deserializeMaster runs.
	/// </summary>
	public MasterStaffCompany()
	{
	}

	/// <summary> 会社 ID </summary>
	public uint companyId		{ get { return _companyId; }	}
	/// <summary> 会社名 </summary>
	public string companyName	{ get { return _companyName; }	}

	/// <summary>
	/// マスタのデシリアライズ処理
	/// </summary>
	/// <param name="header">ヘッダー行</param>
	/// <param name="data">データ行</param>
	public void deserializeMaster(CSVObj.Row header, CSVObj.Row data)
	{
		Sys.assert(header != null, "header is null.");
		Sys.assert(data != null, "data is null.");

		// If TryParse fails, _companyId becomes 0, which equals INVALID_COMPANY_ID. Bad text
		// therefore reads as the invalid id instead of throwing.
		HeaderCSVObj.find(header, data, COLUMN_ID, (string v) =>
			{
				uint.TryParse(v, out _companyId);
			});
		HeaderCSVObj.find(header, data, COLUMN_NAME, (string v) =>
			{
				_companyName = v;
			});
	}
}
