//効果協力カードマスター
public class MasterQuestionCoopCard : AbstractData, IMasterData {
	//--------------------------------------------------------------------------------
	//メンバ変数
	//--------------------------------------------------------------------------------
	private uint _coopCardId;
	/// <summary>
	/// Holds the display name read from the CSV "name" column; it starts empty rather than null.
	/// </summary>
	private string _dispStr = string.Empty;
	private string _dispContentStr = string.Empty;

	/// <summary>
	/// The id comes only from this constructor, because deserializeMaster reads no id column, so it
	/// must be non-zero here.
	/// </summary>
	public MasterQuestionCoopCard(uint coopCardId) {
		Sys.assert(coopCardId != 0, "coop card id is invalid.");
		this._coopCardId = coopCardId;
	}

	public uint coopCardId { get { return this._coopCardId; } }
	public string dispStr { get { return this._dispStr; } }
	public string dispContentStr { get { return this._dispContentStr; } }

	public void deserializeMaster(CSVObj.Row header, CSVObj.Row data) {
		Sys.assert(header != null, "header is null.");
		Sys.assert(data != null, "data is null.");
		HeaderCSVObj.find(header, data, "name", delegate (string v) { this._dispStr = v; });
		// The CSV "content" column fills the description string exposed as dispContentStr.
		HeaderCSVObj.find(header, data, "content", delegate (string v) { this._dispContentStr = v; });
	}
}
