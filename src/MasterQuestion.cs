/*
 * Holds one survey question taken from a master CSV row: id, title, body text, selection type and
 * group id. The constructor fixes a non-zero id, then deserializeMaster sets all five fields by
 * column name through HeaderCSVObj.find callbacks. Every field is private and exposed only through
 * getters, so after construction the object changes only through deserializeMaster.
 */
using UnityEngine;

//運営アンケートマスター
public class MasterQuestion : AbstractData, IMasterData {
	//--------------------------------------------------------------------------------
	//enum
	//--------------------------------------------------------------------------------
	public enum SELECT_TYPE {
		NONE,                 //なし
		TARGET,               //対象
		EFFECT,               //効果
	}

	//--------------------------------------------------------------------------------
	//定数
	//--------------------------------------------------------------------------------
	public const uint INVALID_QUESTION_ID = 0;
	private uint _questionId;
	private SELECT_TYPE _selectType;
	private uint _groupId;
	private string _title = string.Empty;
	private string _content = string.Empty;

	//--------------------------------------------------------------------------------
	//メソッド
	//--------------------------------------------------------------------------------
	public MasterQuestion(uint questionId) {
		// Zero is reserved as INVALID_QUESTION_ID, so a question must start with a real id.
		Sys.assert(questionId != MasterQuestion.INVALID_QUESTION_ID, "question id is invalid.");
		this._questionId = questionId;
	}
	public uint questionId { get { return this._questionId; } }
	public string title { get { return this._title; } }
	public string content { get { return this._content; } }
	public SELECT_TYPE selectType { get { return this._selectType; } }
	public uint groupId { get { return this._groupId; } }

	public void deserializeMaster(CSVObj.Row header, CSVObj.Row data) {
		Sys.assert(header != null, "header is null.");
		Sys.assert(data != null, "data is null.");
		HeaderCSVObj.find(header, data, "questionId", delegate (string v) { this._questionId = uint.Parse(v); });
		HeaderCSVObj.find(header, data, "title", delegate (string v) { this._title = v; });
		HeaderCSVObj.find(header, data, "content", delegate (string v) { this._content = v; });
		// The column holds the enum's integer value: 0 is NONE, 1 is TARGET and 2 is EFFECT. The
		// cast is unchecked, so any other integer is kept as an undefined SELECT_TYPE value.
		HeaderCSVObj.find(header, data, "selectType", delegate (string v) { this._selectType = (SELECT_TYPE)int.Parse(v); });
		HeaderCSVObj.find(header, data, "groupId", delegate (string v) { this._groupId = uint.Parse(v); });
	}
}
