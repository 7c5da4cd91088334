/*
 * Holds the class a player currently wears, with its grade, pattern, season and rank, built either
 * directly from values or from server save data.
 */
using System.Collections.Generic;	// Dictionary

//#==========================================
// ゲームで共通のプレイヤーが所持するクラス着脱情報クラス
// [PlayerParams]
//#==========================================
public class PossessionClass : AbstractData, IServerSaveData {
	private uint _classId;
	private uint _pattern;
	private uint _season;
	private uint _rank;
	/// <summary>
	/// Starts at GRADE_1 so a default-built instance still has a grade that
	/// MasterClass.getGradeParam accepts.
	/// </summary>
	private MasterClass.GRADE _grade = MasterClass.GRADE.GRADE_1;


	public PossessionClass(){
	}


	public PossessionClass(uint classId, MasterClass.GRADE grade, uint pattern, uint season, uint rank){
		_classId = classId;
		_grade = grade;
		// クライアントは現状type管理はしない
		_pattern = pattern;
		_season  = season;
		_rank    = rank;
	}


	public uint classId {
		get { return _classId; }
	}

	public MasterClass.GRADE grade {
		get { return _grade; }
	}

	public uint pattern {
		get { return _pattern; }
	}

	public uint season {
		get { return _season; }
	}

	public uint rank {
		get { return _rank; }
	}

	public void deserializeServerSave(Dictionary<string, object> data){
		// Set first so save data without classPattern gives RANKERS_PATTERN (1), as in
		// MasterClass.deserializeMaster; the other fields are assigned only inside their
		// callbacks.
		_pattern = MasterClass.RANKERS_PATTERN;
		// クラスId
		DataParser.parse(data, "classId", delegate(uint classId) { _classId = classId; });
		// クラスランク
		DataParser.parse(data, "classGrade", delegate(uint classGrade) { _grade = (MasterClass.GRADE)classGrade; });
		// クラスパターン
		DataParser.parse(data, "classPattern", delegate(uint classPattern) { _pattern = classPattern; });
		// うえをめざせ対戦履歴ID
		DataParser.parse(data, "season", delegate(uint season) { _season = season; });
		// ランク
		DataParser.parse(data, "rank", delegate (uint rank) { _rank = rank; });
	}
}
