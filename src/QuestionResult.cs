/*
 * Holds the outcome of a survey question: the rebuilt Question, vote counts per choice id, a list
 * of character codes and a coop card id, all read in deserializeServerSave. The nested "question"
 * object becomes a Question built on the master looked up by its questionId. isAdopt then picks
 * the choice with the most votes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//マスタアンケート結果
public class QuestionResult : AbstractData, IServerSaveData {
	//--------------------------------------------------------------------------------
	//メンバ変数
	//--------------------------------------------------------------------------------
	private Question _question;
	private Dictionary<uint, uint> _voteValues = new Dictionary<uint, uint>();
	private List<string> _characterCodes = new List<string>();
	private uint _coopCardId;

	/// <summary>
	/// Dereferences _question, so a "question" entry must have been loaded first or this throws
	/// NullReferenceException.
	/// </summary>
	public uint uid { get { return this._question.uid; } }
	public Question question { get { return this._question; } }
	public List<string> characterCodes { get { return this._characterCodes; } }
	public uint coopCardId { get { return this._coopCardId; } }

	//サーバデータ取得
	public void deserializeServerSave(Dictionary<string, object> data) {
		DataParser.parse<Dictionary<string, object>>(data, "question", (Dictionary<string, object> question) => {
			uint uid = DataParser.parse<uint>(question, "uid");
			uint questionId = DataParser.parse<uint>(question, "questionId");
			MasterQuestion master = DataManager.getInstance().masterQuestion.get(questionId);
			this._question = new Question(uid, master);
			this._question.deserializeServerSave(question);
		});
		DataParser.parse<List<object>>(data, "voteValues", (List<object> voteValues) => {
			foreach (Dictionary<string, object> voteValue in voteValues) {
				uint key = DataParser.parse<uint>(voteValue, "id");
				uint value = DataParser.parse<uint>(voteValue, "value");
				// When an id appears twice, the first value read is kept.
				if (!this._voteValues.ContainsKey(key)) {
					this._voteValues.Add(key, value);
				}
			}
		});
		DataParser.parse<List<object>>(data, "characterCodes", (List<object> characterCodes) => {
			characterCodes.ForEach((object achieve) => {
				string characterCode = (string)achieve;
				// Codes are de-duplicated and keep the order in which they were first seen.
				if (!this._characterCodes.Contains(characterCode)) {
					this._characterCodes.Add(characterCode);
				}
			});
		});
		DataParser.parse<uint>(data, "coopCardId", (uint coopCardId) => {
			this._coopCardId = coopCardId;
		});
	}

	public uint getVoteValue(uint questionChoiceId) {
		Sys.assert(this._voteValues.ContainsKey(questionChoiceId), "There is no key in vote value." + questionChoiceId);
		return this._voteValues[questionChoiceId];
	}

	//指定の選択肢のchoiceNoが採用であるか
	public bool isAdopt(uint choiceNo) {
		//最も大きい票数を取る
		uint maxValue = 0;
		uint maxChoiceNo = 0;
		// Only a strictly larger count replaces the leader, so a tie keeps the key reached first
		// in enumeration. With votes {1:4, 2:7}, isAdopt(2) is true. If no count is above 0,
		// choice 0 is reported as adopted.
		foreach (KeyValuePair<uint, uint> kvp in this._voteValues) {
			if (maxValue < kvp.Value) {
				maxValue = kvp.Value;
				maxChoiceNo = kvp.Key;
			}
		}
		return maxChoiceNo == choiceNo;
	}
}
