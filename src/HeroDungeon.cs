/*
 * Keeps the extra per-dungeon state a player receives from the server: audience count, display
 * number, finish flag, refresh interval, the current question and the results of answered
 * questions. deserializeServerSave only overwrites fields whose keys are present, and question
 * results accumulate across calls rather than being replaced.
 */
using System.Collections;
using System.Collections.Generic;

// ダンジョン中にプレイヤーが得られる追加情報.
public class HeroDungeon : AbstractData, IServerSaveData {
    private uint _audienceCount;
    private uint _displayNo;
    private bool _finishFlag;
	private Question _question;
	private Hashtable _questionResult = new Hashtable();

    /// <summary>
    /// The default of 30 is used until a server response carries updateTime.
    /// </summary>
    private uint _updateTime = 30;
    public HeroDungeon() : base() {
    }

    public uint audienceCount { get { return _audienceCount; } }
    public uint displayNo { get { return _displayNo; } }
    public bool finishFlag { get { return _finishFlag; } }
    public uint updateTime { get { return _updateTime; } }

    // サーバー応答からモデルにデータを書き込む.
    public void deserializeServerSave(Dictionary<string, object> data) {
        DataParser.parse<uint>(data, "audienceCount", (audienceCount) => { _audienceCount = audienceCount; });
        DataParser.parse<uint>(data, "displayNo", (displayNo) => { _displayNo = displayNo; });
        DataParser.parse<bool>(data, "finishFlag", (finishFlag) => { _finishFlag = finishFlag; });
        DataParser.parse<uint>(data, "updateTime", (updateTime) => { _updateTime = updateTime; });

		DataParser.parse<Dictionary<string, object>>(data, "question", (question) => {
			var uid = DataParser.parse<uint>(question, "uid");
			var qId = DataParser.parse<uint>(question, "questionId");
			var qm = SingletonBase<DataManager>.getInstance().masterQuestion.get(qId);
			// A question with the same uid keeps the existing object and ignores the new data;
			// only a first or different uid builds and deserializes a fresh Question.
			if (_question == null) { 
				_question = new Question(uid, qm);
				_question.deserializeServerSave(question);
			} else if (_question.uid != uid) { 
				_question = null;
				_question = new Question(uid, qm);
				_question.deserializeServerSave(question); 
			}
		
		});

		DataParser.parse<List<object>>(data, "questionResults", (questionResults) => {
			foreach(Dictionary<string, object> qResult in questionResults) {
				var qRUid = DataParser.parse<uint>(qResult, "uid");
				var questionResult = new QuestionResult();
				questionResult.deserializeServerSave(qResult);
				// Results are keyed by uid and the first stored one wins; a later entry with the
				// same uid is parsed but discarded.
				if(!_questionResult.ContainsKey(qRUid)) { 
					_questionResult.Add(qRUid, questionResult); 
				}
			}
		});

    }

	public Question getQuestion() { 
		return _question; 
	}

	public Dictionary<uint, QuestionResult> getAllQuestionResult() {
		return _questionResult.ToDictionary<uint, QuestionResult>();
	}

	/// <summary>
	/// Returns null for a uid that has no stored result.
	/// </summary>
	public QuestionResult getQuestionResult(uint uid) { 
		if(!_questionResult.ContainsKey(uid)) { 
			return null; 
		}
		return (QuestionResult)_questionResult[uid]; 
	}

	public void addDebugQuestions (uint questionId) {
	}

}
