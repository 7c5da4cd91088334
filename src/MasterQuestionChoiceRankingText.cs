/*
 * Holds one ranking text entry from a master CSV row. It has a non-zero ranking id plus a text and
 * a content string, all set by column name through HeaderCSVObj.find in deserializeMaster.
 */
using UnityEngine;

//質問の選択ランキングテキストマスター
public class MasterQuestionChoiceRankingText : AbstractData, IMasterData {
	//--------------------------------------------------------------------------------
	//メンバ変数
	//--------------------------------------------------------------------------------
	private uint _rankingId;
	/// <summary>
	/// Both strings start empty rather than null until deserializeMaster assigns them.
	/// </summary>
	private string _text = string.Empty;
	private string _content = string.Empty;

	//--------------------------------------------------------------------------------
	//メソッド
	//--------------------------------------------------------------------------------
	public MasterQuestionChoiceRankingText(uint rankingId) {
		// Zero is rejected as an id here.
		Sys.assert(rankingId != 0, "ranking id is invalid.");
		this._rankingId = rankingId;
	}
	public uint rankingId { get { return this._rankingId; } }
	public string text { get { return this._text; } }
	public string content { get { return this._content; } }

	public void deserializeMaster(CSVObj.Row header, CSVObj.Row data) {
		Sys.assert(header != null, "header is null.");
		Sys.assert(data != null, "data is null.");
		// The CSV value replaces the id that was passed to the constructor.
		HeaderCSVObj.find(header, data, "rankingId", delegate (string v) { this._rankingId = uint.Parse(v); });
		HeaderCSVObj.find(header, data, "text", delegate (string v) { this._text = v; });
		HeaderCSVObj.find(header, data, "content", delegate (string v) { this._content = v; });
	}
}
