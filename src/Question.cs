/*
 * Holds one survey question instance: a uid and its MasterQuestion, plus a display number, a coop
 * card id and vote data for each choice, all sent by the server. deserializeServerSave reads these
 * values and builds or updates one QuestionChoice per "index", giving each choice the master's
 * selection type.
 */
using System.Collections.Generic;

//アンケート
public class Question : AbstractData, IServerSaveData {
	//--------------------------------------------------------------------------------
	//メンバ変数
	//--------------------------------------------------------------------------------
	private uint _uid;
	private MasterQuestion _m; //アンケート文などを含むマスタ
	private uint _displayNo;
	private uint _coopCardId;
	private Dictionary<uint, QuestionChoice> _choices = new Dictionary<uint, QuestionChoice>();

	public uint uid { get { return this._uid; } }
	public MasterQuestion m { get { return this._m; } }
	public uint displayNo { get { return this._displayNo; } }
	public uint coopCardId { get { return this._coopCardId; } }
	public Dictionary<uint, QuestionChoice> choices { get { return this._choices; } }

	public Question(uint uid, MasterQuestion master) {
		// The master is dereferenced when choices are created, so it must not be null.
		Sys.assert(master != null, "master is null.");
		this._uid = uid;
		this._m = master;
	}

	//サーバデータ取得
	public void deserializeServerSave(Dictionary<string, object> data) {
		DataParser.parse<uint>(data, "coopCardId", (uint coopCardId) => {
			this._coopCardId = coopCardId;
		});
		DataParser.parse<uint>(data, "displayNo", (uint displayNo) => {
			this._displayNo = displayNo;
		});
		DataParser.parse<List<object>>(data, "choices", (List<object> choices) => {
			foreach (Dictionary<string, object> choice in choices) {
				uint index = DataParser.parse<uint>(choice, "index");
				// Choices are keyed by index and reused on later loads. Repeated data updates an
				// existing choice, and a choice missing from new data stays in the table.
				if (!this._choices.ContainsKey(index)) {
					this._choices.Add(index, new QuestionChoice(index, this._m.selectType));
				}
				this._choices[index].deserializeServerSave(choice);
			}
		});
	}

	public void addDebugChoices() {
	}
}
