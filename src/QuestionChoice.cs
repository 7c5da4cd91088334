/*
 * Holds one answer option of a survey question: its index, a value from server data, and the
 * question's selection type, which decides where display text comes from. Both text getters pass
 * _value to the question master as the lookup id. TARGET uses the ranking-text getters, EFFECT
 * uses the coop card strings, and any other type gives an empty string.
 */
using System.Collections.Generic;

//アンケート回答
public class QuestionChoice : AbstractData, IServerSaveData {
	//--------------------------------------------------------------------------------
	//メンバ変数
	//--------------------------------------------------------------------------------
	private uint _index;              //選択肢番号
	private uint _value;              //票数
	private MasterQuestion.SELECT_TYPE _selectType;

	public uint index { get { return this._index; } }
	public uint value { get { return this._value; } }

	public QuestionChoice(uint index, MasterQuestion.SELECT_TYPE selectType) {
		this._index = index;
		// Fixed at construction, so the source of the text lookup cannot change later.
		this._selectType = selectType;
	}

	//サーバデータ取得
	public void deserializeServerSave(Dictionary<string, object> data) {
		DataParser.parse<uint>(data, "value", (uint value) => {
			this._value = value;
		});
	}

	//選択肢テキストを取得
	public string getChoiceText() {
		DataManager dm = SingletonBase<DataManager>.getInstance();
		switch(_selectType) {
		case MasterQuestion.SELECT_TYPE.TARGET :
			return dm.masterQuestion.getQuestionChoiceRankingText(this._value);
		case MasterQuestion.SELECT_TYPE.EFFECT:
			return dm.masterQuestion.getCoopCardDispStr(this._value);
		}
		return string.Empty;
	}

	//選択肢の説明テキストを取得
	public string getChoiceContentText() {
		DataManager dm = SingletonBase<DataManager>.getInstance();
		switch(_selectType) {
		case MasterQuestion.SELECT_TYPE.TARGET :
			return dm.masterQuestion.getQuestionChoiceRankingContent(this._value);
		case MasterQuestion.SELECT_TYPE.EFFECT:
			return dm.masterQuestion.getCoopCardContentStr(this._value);
		}
		return string.Empty;
	}


	public void addDebugValue(uint value) {
	}
}
