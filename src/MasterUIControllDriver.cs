/*
 * Holds eleven master tables of UI button states, one Hashtable per screen, keyed by uint id.
 * updateFromMaster receives the CSVs in the order getResPaths lists them, checks each name and
 * loads each CSV into its table, one table per step of the coroutine. getUiButtonState maps a
 * screen type to its table and returns the entry for an id. The path list, the csv indices and the
 * update calls must stay in the same order.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class MasterUIControllDriver : AbstractDriver, IMasterDriver {
	//================================================================================
	// Member
	//================================================================================
	private Hashtable						_battleCockpitUiButtonState = new Hashtable();
	private Hashtable						_binderUiButtonState = new Hashtable();
	private Hashtable						_charaMakeUiBUttonState = new Hashtable();
	private Hashtable						_classChangeUiButtonState = new Hashtable();
	private Hashtable						_deckEditUiButtonState = new Hashtable();
	private Hashtable						_gameMainCockpitUiButtonState = new Hashtable();
	private Hashtable						_lostArchiveUiButtonState = new Hashtable();
	private Hashtable						_noticeUiButtonState = new Hashtable();
	private Hashtable						_rankersUnionBaseUiButtonState = new Hashtable();
	private Hashtable						_rankingBoardUiButtonState = new Hashtable();
	private Hashtable						_worldMapUiButtonState = new Hashtable();


	//================================================================================
	// 実装
	//================================================================================
	public MasterUIControllDriver() : base(AbstractDriver.DRIVER_TYPE.MASTER) {;}
	//============================================================
	// データ取得
	//------------------------------
	public override List<AbstractData>						getDatas() { return null; }

	//============================================================
	// ResourcesPathインタフェース
	//------------------------------
	public string[]													getResPaths(string[] keys) {
		// keys is ignored. updateFromMaster checks the csv count against this array's length, so a
		// new table needs a path here, a csv index, a name check, an update call and a switch
		// case.
		return new string[]{
                            "UIControll/MasterBattleCockpitUiButtonState"
				,"UIControll/MasterBinderUiButtonState"
				,"UIControll/MasterCharaMakeUiButtonState"
				,"UIControll/MasterClassChangeUiButtonState"
				,"UIControll/MasterDeckEditUiButtonState"
				,"UIControll/MasterGameMainCockpitUiButtonState"
				,"UIControll/MasterLostArchiveUiButtonState"
				,"UIControll/MasterNoticeUiButtonState"
				,"UIControll/MasterRankersUnionBaseUiButtonState"
				,"UIControll/MasterRankingBoardUiButtonState"
				,"UIControll/MasterWorldMapUiButtonState"};
	}

	//============================================================
	// IMasterDriverインタフェース
	//------------------------------
	public IEnumerator										updateFromMaster(HeaderCSVObj[] csvs) {
		//引数チェック
		Sys.assert((csvs.Length == getResPaths(null).Length), "There is not enough csv or it isnt uicontroll csvs.");
		// Indices 0–10 follow the path order above; the name checks below catch a csv placed at
		// the wrong index.
		var battleCockpitUiButtonState = csvs[0]; 
		var binderUiButtonState = csvs[1]; 
		var charaMakeUiBUttonState = csvs[2]; 
		var classChangeUiButtonState = csvs[3]; 
		var deckEditUiButtonState = csvs[4]; 
		var gameMainCockpitUiButtonState = csvs[5]; 
		var lostArchiveUiButtonState = csvs[6]; 
		var noticeUiButtonState = csvs[7]; 
		var rankersUnionBaseUiButtonState = csvs[8]; 
		var rankingBoardUiButtonState = csvs[9]; 
		var worldMapUiButtonState = csvs[10]; 
		Sys.assert(battleCockpitUiButtonState.name.Equals("MasterBattleCockpitUiButtonState"), "csvs index 0 is not master battle cockpit ui button state.");
		Sys.assert(binderUiButtonState.name.Equals("MasterBinderUiButtonState"), "csvs index 1 is not master binder ui button state.");
		Sys.assert(charaMakeUiBUttonState.name.Equals("MasterCharaMakeUiButtonState"), "csvs index 2 is not master chara make ui button state.");
		Sys.assert(classChangeUiButtonState.name.Equals("MasterClassChangeUiButtonState"), "csvs index 3 is not master class change ui button state.");
		Sys.assert(deckEditUiButtonState.name.Equals("MasterDeckEditUiButtonState"), "csvs index 4 is not master deck edit ui button state.");
		Sys.assert(gameMainCockpitUiButtonState.name.Equals("MasterGameMainCockpitUiButtonState"), "csvs index 5 is not master game main cockpit ui button state.");
		Sys.assert(lostArchiveUiButtonState.name.Equals("MasterLostArchiveUiButtonState"), "csvs index 6 is not master lost archive ui button state.");
		Sys.assert(noticeUiButtonState.name.Equals("MasterNoticeUiButtonState"), "csvs index 7 is not master notice ui button state.");
		Sys.assert(rankersUnionBaseUiButtonState.name.Equals("MasterRankersUnionBaseUiButtonState"), "csvs index 8 is not master rankers union base ui button state.");
		Sys.assert(rankingBoardUiButtonState.name.Equals("MasterRankingBoardUiButtonState"), "csvs index 9 is not master ranking board ui button state.");
		Sys.assert(worldMapUiButtonState.name.Equals("MasterWorldMapUiButtonState"), "csvs index 10 is not master world map ui button state.");

		//各マスターのアップデート
		update<MasterBattleCockpitUIButtonState>(_battleCockpitUiButtonState, battleCockpitUiButtonState);
		// Each yield hands control back to whoever drives the enumerator, so the load is spread
		// over eleven steps. Tables already updated hold new data while the later ones still hold
		// the old.
		yield return null;

		update<MasterBinderUIButtonState>(_binderUiButtonState, binderUiButtonState);
		yield return null;

		update<MasterCharaMakeUIBUttonState>(_charaMakeUiBUttonState, charaMakeUiBUttonState);
		yield return null;

		update<MasterClassChangeUIButtonState>(_classChangeUiButtonState, classChangeUiButtonState);
		yield return null;

		update<MasterDeckEditUIButtonState>(_deckEditUiButtonState, deckEditUiButtonState);
		yield return null;

		update<MasterGameMainCockpitUIButtonState>(_gameMainCockpitUiButtonState, gameMainCockpitUiButtonState);
		yield return null;

		update<MasterLostArchiveUIButtonState>(_lostArchiveUiButtonState, lostArchiveUiButtonState);
		yield return null;

		update<MasterNoticeUIButtonState>(_noticeUiButtonState, noticeUiButtonState);
		yield return null;

		update<MasterRankersUnionBaseUIButtonState>(_rankersUnionBaseUiButtonState, rankersUnionBaseUiButtonState);
		yield return null;

		update<MasterRankingBoardUIButtonState>(_rankingBoardUiButtonState, rankingBoardUiButtonState);
		yield return null;

		// The last table is filled on the final MoveNext; a table is loaded only if the enumerator
		// is driven that far.
		update<MasterWorldMapUIButtonState>(_worldMapUiButtonState, worldMapUiButtonState);
	}

	//============================================================
	// メソッド
	//------------------------------
	public AbstractMasterUIButtonStateBase					getUiButtonState(AbstractMasterUIButtonStateBase.TYPE type, uint id) {
		// FIRST_LOAD, and any type missing from the switch, yields no table and fails the
		// assertions here and in getUiButtonStateTable.
		Hashtable table = getUiButtonStateTable(type);
		Sys.assert(table != null, "unknown ui type " + type);
		Sys.assert(table.ContainsKey(id), "unkonwn id " + id);
		// The as cast gives null instead of throwing for a non-button-state entry, and Hashtable's
		// indexer also gives null for an absent id.
		return (table[id] as AbstractMasterUIButtonStateBase);
	}


	/// <summary>
	/// T must be a button-state type with a public parameterless constructor, because the factory
	/// uses new T().
	/// </summary>
	private void															update<T>(Hashtable hashtable, HeaderCSVObj csv) where T : AbstractMasterUIButtonStateBase, new() {
		Sys.assert(hashtable != null, "hashtable is null.");
		Sys.assert(csv != null, "csv is null.");
		// Rows are keyed by the "id" column parsed with uint.Parse, so a non-numeric id throws.
		// Each entry is created with T's parameterless constructor; the header, row and key passed
		// to the factory are not used.
		hashtable.Update("id", key => uint.Parse(key), (h, r, k) => new T(), csv);
	}

	private Hashtable																getUiButtonStateTable(AbstractMasterUIButtonStateBase.TYPE type) {
		Hashtable table = null;

		// Twelve cases are handled, and each of the eleven tables is returned for exactly one
		// type.
		switch(type) {
		case AbstractMasterUIButtonStateBase.TYPE.CHANGE_CLASS:
			table = _classChangeUiButtonState;
			break;

		case AbstractMasterUIButtonStateBase.TYPE.CHARA_MAKE:
			table = _charaMakeUiBUttonState;
			break;

		case AbstractMasterUIButtonStateBase.TYPE.GAME_MAIN_COCKPIT:
			table = _gameMainCockpitUiButtonState;
			break;

		case AbstractMasterUIButtonStateBase.TYPE.BATTLE_COCKPIT:
			table = _battleCockpitUiButtonState;
			break;

		case AbstractMasterUIButtonStateBase.TYPE.BINDER:
			table = _binderUiButtonState;
			break;

		case AbstractMasterUIButtonStateBase.TYPE.DECK_EDIT:
			table = _deckEditUiButtonState;
			break;

		// FIRST_LOAD has no table, so it reaches the assertion below in the same way as a type
		// missing from the switch.
		case AbstractMasterUIButtonStateBase.TYPE.FIRST_LOAD:
			table = null;
			break;

		case AbstractMasterUIButtonStateBase.TYPE.LOST_ARCHIVE:
			table = _lostArchiveUiButtonState;
			break;

		case AbstractMasterUIButtonStateBase.TYPE.NOTICE:
			table = _noticeUiButtonState;
			break;

		case AbstractMasterUIButtonStateBase.TYPE.RANKERS_UNION_BASE:
			table = _rankersUnionBaseUiButtonState;
			break;

		case AbstractMasterUIButtonStateBase.TYPE.RANKING_BOARD:
			table = _rankingBoardUiButtonState;
			break;

		case AbstractMasterUIButtonStateBase.TYPE.WORLD_MAP:
			table = _worldMapUiButtonState;
			break;
		}

		Sys.assert(table != null, "unknown button state" + type);

		return table;
	}
}
