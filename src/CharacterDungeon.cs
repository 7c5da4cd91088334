/*
 * Holds one player character's state for a single dungeon appearance: status flags, the current
 * floor, answers to questions and a table of notices whose ids keep rising. Local save data is
 * loaded first, and its floor part is only stashed in _curFloorSave. The next server load that
 * carries "floors" builds or reuses the floor, applies the server data, then applies that stash
 * once and drops it. CharacterDungeonFloor keeps per-point state built from the floor master,
 * fixed enemies taken from point events, moving enemies synced with server lists, reply targets
 * and character snapshots. The nested DecoyData is a countdown item that is drawn as a point icon.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;


/**
 * @brief プレイヤーキャラのダンジョン情報
 */
public class CharacterDungeon : AbstractData, ILocalSaveData, IServerSaveData
{
	/// <summary>
	/// Given at construction and never replaced; deserializeServerSave uses its dungeonId to look
	/// up floors.
	/// </summary>
	private MasterDungeon _masterDungeon = null;
	/// <summary>
	/// Never zero (asserted). It is written to local save, and deserializeLocalSave ignores any
	/// data whose appearId differs from it.
	/// </summary>
	private uint _appearId = 0;

	/// <summary>
	/// Null until initFloor runs or a server load brings "floors". It is replaced only when the
	/// incoming floorId differs from the current one.
	/// </summary>
	private CharacterDungeonFloor _curFloor = null;

	/// <summary>
	/// Keys are boxed uint ids made by pre-incrementing _curInformationId, so the first notice gets
	/// id 1.
	/// </summary>
	private Hashtable _informations = new Hashtable();	// key = informationId, value = Information

	private uint _curInformationId = 0;
	/// <summary>
	/// Ids at or below this value count as already shown in getNewInformations.
	/// </summary>
	private uint _shownInformationId = 0;	// 表示済みの通知情報情報

	private bool _isOpened = false;
	private bool _isEnabled = false;
	private bool _isAccepted = false;	// 依頼受注済み
	/// <summary>
	/// Written both by escapeDungeon and by the "continueFloorId" key of server data, whichever
	/// comes last.
	/// </summary>
	private uint _exitFloor = 0;	// 脱出した階層

	/// <summary>
	/// Local save data for the floor, held until a server load has created a floor to apply it to.
	/// </summary>
	private Dictionary<string, object> _curFloorSave = null;

	/// <summary>
	/// Boxed uint keys in memory; in local save they are written as decimal strings and parsed back
	/// with uint.Parse.
	/// </summary>
	private Hashtable _questionVotes = new Hashtable();	// key = 設問UID, value = 選んだ選択肢
    private Hashtable _questionResults = new Hashtable();	// key = 設問UID, value = 結果を見たか

	/**
	 * @brief コンストラクタ
	 */
	public CharacterDungeon(
		MasterDungeon dungeon,
		uint appearId
	) {
		Sys.assert(dungeon != null, "dungeon is null.");
		Sys.assert(appearId != 0, "appearId is invalid.");
		_masterDungeon = dungeon;
		_appearId = appearId;
	}

	/**
	 * @brief ダンジョンマスターを取得する.
	 */
	public MasterDungeon m {
		get {
			return _masterDungeon;
		}
	}

	/**
	 * @brief 現在の階情報を取得する.
	 */
	public CharacterDungeonFloor curFloor {
		get {
			return _curFloor;
		}
	}
	
	/**
	 * @brief 出現IDを取得する.
	 */
	public uint appearId {
		get {
			return _appearId;
		}
	}
	
	/**
	 * @brief 開始済みか.
	 */
	public bool isOpened {
		get {
			return _isOpened;
		}
	}
	
	/**
	 * @brief 有効か.(true：まだアクセス可能)
	 */
	public bool isEnabled {
		get {
			return _isEnabled;
		}
	}
	
	/**
	 * @brief 依頼受注済みか.
	 */
	public bool isAccepted {
		get {
			return _isAccepted;
		}
	}
	
	/**
	 * @brief 脱出した階層を取得する.
	 */
	public uint exitedFloor {
		get {
			return _exitFloor;
		}
	}
	
	/**
	 * @brief サーバセーブデータのデシリアライズを行う.
	 */
	public void deserializeServerSave(Dictionary<string, object> data)
	{
		var dm = SingletonBase<DataManager>.getInstance();
		
		DataParser.parse<bool>(data, "isOpened",
			(isOpened) => {
				_isOpened = isOpened;
			}
		);
		
		DataParser.parse<bool>(data, "isEnabled",
			(isEnabled) => {
				_isEnabled = isEnabled;
			}
		);

		DataParser.parse<bool>(data, "isAccepted",
			(isAccepted) => {
				_isAccepted = isAccepted;
			}
		);
		
		DataParser.parse<uint>(data, "continueFloorId",
			(exitFloor) => {
				_exitFloor = exitFloor;	// コンティニュー階層が記録されるのは仕様です。
			}
		);
		
		DataParser.parse<List<object>>(data, "floors",
			(floors) => {
				// 現在の階層だけだが、配列でくるので、その辺は汲んであげて下さい…
				var floorData = (Dictionary<string, object>)floors.First();
				var floorId = DataParser.parse<uint>(floorData, "floorId");
				
				// An existing floor object with the same id is reused, so its points, enemies and
				// reply state survive and only the new server values are merged in.
				if (_curFloor == null || floorId != _curFloor.data.floorId) {
					DungeonFloor floor = dm.dungeon.getFloor(m.dungeonId, floorId);
					initFloor(floor);
				}
				// Server data goes in first and stashed local data after it, so local point values
				// land on top. The stash is cleared so it is applied only once; a stash from
				// another floorId is ignored inside the floor's own loader.
				_curFloor.deserializeServerSave(floorData);
				
				if (_curFloorSave != null) {
					_curFloor.deserializeLocalSave(_curFloorSave);
					_curFloorSave = null;
				}
			}
		);
	}
	
	/**
	 * @brief ローカルセーブデータのシリアライズを行う.
	 */
	public void serializeLocalSave(Dictionary<string, object> dstData)
	{
		// Stored so a later load can reject data saved for a different appearance.
		dstData["appearId"] = _appearId;
		
		Dictionary<string, object> questionVotes = new Dictionary<string, object>();
		Dictionary<uint, uint> voteDicts = _questionVotes.ToDictionary<uint, uint>();
		foreach (KeyValuePair<uint, uint> questionVote in voteDicts) {
			// Key 12 becomes "12" here and is turned back into 12 by uint.Parse on load.
			questionVotes.Add( questionVote.Key.ToString(), questionVote.Value);
		}
		dstData["questionVotes"] = questionVotes;

		Dictionary<string, object> questionResults = new Dictionary<string, object>();
		Dictionary<uint, bool> resultDicts = _questionResults.ToDictionary<uint, bool>();
        foreach (KeyValuePair<uint, bool> questionResult in resultDicts)
        {
            questionResults.Add(questionResult.Key.ToString(), questionResult.Value);
        }
        dstData["questionResults"] = questionResults;
	
		// Written under "curFloor", which deserializeLocalSave reads back into _curFloorSave
		// rather than into the floor.
		LocalSaveDataManager.serializeChild(dstData, "curFloor", _curFloor);
	}
	
	/**
	 * @brief ローカルセーブデータのデシリアライズを行う.
	 */
	public void deserializeLocalSave(Dictionary<string, object> srcData)
	{

		var appearId = DataParser.parse<uint>(srcData, "appearId");
		// On a mismatch nothing is loaded: no votes, no results and no floor stash.
		if (appearId != _appearId) {
			return;
		}

        DataParser.parse<Dictionary<string, object>>(srcData, "questionVotes",
			(questionVotes) => {
				foreach (KeyValuePair<string, object> questionVote in questionVotes) {
					uint questionUid = uint.Parse(questionVote.Key);
					// Entries already in memory win; local data only fills question UIDs that have
					// no vote yet.
					if( ! _questionVotes.ContainsKey(questionUid)) {
						// Converts the parsed value to uint so it has the same type as the values
						// addQuestionVote stores.
						object questionUidValue = System.Convert.ChangeType(questionVote.Value, typeof(uint));
						_questionVotes.Add(questionUid, questionUidValue);
					}
				}
			}
		  );

		DataParser.parse<Dictionary<string, object>>(srcData, "questionResults",
			(questionResults) => {
				foreach (KeyValuePair<string, object> questionResult in questionResults) {
					uint questionUid = uint.Parse(questionResult.Key);
					// Unlike setQuestionResult, loading never overwrites an existing result.
					if (!_questionResults.ContainsKey(questionUid)) {
						object questionUidValue = System.Convert.ChangeType(questionResult.Value, typeof(bool));
						_questionResults.Add(questionUid, questionUidValue);
					}
				}
			}
		  );

		DataParser.parse<Dictionary<string, object>>(srcData, "curFloor",
			(saveValue) => {
				// Only stashed; it is applied by the next deserializeServerSave that carries
				// "floors", even if a floor already exists.
				_curFloorSave = saveValue;
			}
		 );
    }
	
	/**
	 * @brief 通知情報を取得する.
	 */
	public Information getInformation(uint informationId) 
	{
		Sys.assert(
			_informations.ContainsKey(informationId),
			"unknown informationId. " + informationId
		);
		
		// If execution continues past the assert, a missing key gives null, because a Hashtable
		// returns null for absent keys.
		return (Information)_informations[informationId];
	}
	
	/**
	 * @brief すべての通知情報を取得する.
	 */
	public List<Information> getAllInformations() 
	{
		// Hashtable order is not key order, so callers must not rely on ids being ascending.
		return _informations.ToValueList<Information>();
	}
	
	/**
	 * @brief 指定タイプの通知情報を取得する.
	 */
	public List<Information> getInformations(Information.TYPE type) 
	{
		List<Information> informations = new List<Information>();
		
		getAllInformations().ForEach((Information information) => {
			if (information.type != type) {
				return;
			}
			
			informations.Add(information);
		});
		
		return informations;
	}
	
	/**
	 * @brief すべての新着通知情報を取得する.
	 */
	public List<Information> getNewInformations() 
	{
		List<Information> informations = new List<Information>();
		
		// The loop compares against the old _shownInformationId and tracks the maximum separately,
		// so every newer notice is found whatever the table order. Example: shown is 3 and ids 1
		// to 6 exist; the call returns 4, 5 and 6 and sets shown to 6, and a second call returns
		// an empty list.
		uint newShownInfomationId = _shownInformationId;
		
		getAllInformations().ForEach((Information information) => {
			if (information.informationId <= _shownInformationId) {
				return;
			}
			
			informations.Add(information);
			newShownInfomationId = newShownInfomationId > information.informationId ? newShownInfomationId : information.informationId;
		});
		
		_shownInformationId = newShownInfomationId;
		
		return informations;
	}
	
	/**
	 * @brief 共闘カードの知らせを追加する.
	 */
	public void addInformationUseCoopCard(AbstractCharacter chara, uint cardId, List<AbstractCharacter> targetCharacters = null)
	{
		var dm = SingletonBase<DataManager>.getInstance();
		
		var mDungeonCard = dm.masterCard.getDungeon(cardId);
		
		// Pre-increment makes each new id one higher than the last one issued.
		var information = new Information(++_curInformationId, Information.TYPE.COOP);
		// The timestamp is the TimeManager's current time as text; targetCharacters may be null
		// when omitted.
		information.setDetail(SingletonBaseWithGameObject<TimeManager>.getInstance().now().ToString(), chara.name + "が共闘カード「" + mDungeonCard.name + "」を使用しました。", targetCharacters);
		
		_informations.Add(information.informationId, information);
	}
	
	/**
	 * @brief リプライの知らせを追加する.
	 */
	public void addInformationReply(AbstractCharacter chara)
	{
		var information = new Information(++_curInformationId, Information.TYPE.REPLY);
		information.setDetail(SingletonBaseWithGameObject<TimeManager>.getInstance().now().ToString(), chara.name + "があなたにリプライを送りました。");
		
		_informations.Add(information.informationId, information);
	}
	
	/**
	 * @brief 救援要請の知らせを追加する.
	 */
	public void addInformationRescue(AbstractCharacter chara, AbstractMasterDungeonEvent.EVENT_ID eventId, MasterEnemy enemy = null)
	{
		var dm = SingletonBase<DataManager>.getInstance();
		
		string str = string.Empty;
		
		// Trap events take their display name from the event master. ENEMY needs a non-null enemy
		// argument, because enemy.name is read. For any other id str stays empty, and if the
		// assert lets execution continue, a notice with empty text is still added.
		switch (eventId) {
		case AbstractMasterDungeonEvent.EVENT_ID.WEAK_TRAP:
		case AbstractMasterDungeonEvent.EVENT_ID.FRACTURE_TRAP:
		{
			var eve = dm.masterDungeonEvent.get((uint)eventId);
			
			str = chara.name + "が" + eve.name + "にかかり救援を求めています。";
			break;
		}
		case AbstractMasterDungeonEvent.EVENT_ID.ENEMY: {
			str = chara.name + "が" + enemy.name + "に遭遇しました。";
			break;
		}
		default: {
			Sys.assert(false, "Unknown Event ID. : " + eventId);
			break;
		}
		}
		
		var information = new Information(++_curInformationId, Information.TYPE.RESCUE);
		information.setDetail(SingletonBaseWithGameObject<TimeManager>.getInstance().now().ToString(), str);
		
		_informations.Add(information.informationId, information);
	}
	
	/// <summary>
	/// 通知情報追加（汎用）.
	/// </summary>
	public void addInformationStr(Information.TYPE type, string str)
	{
		// Same id and timestamp handling as the specific add methods, with caller-supplied type
		// and text.
		var information = new Information(++_curInformationId, type);
		information.setDetail(SingletonBaseWithGameObject<TimeManager>.getInstance().now().ToString(), str);
		
		_informations.Add(information.informationId, information);
	}
	
	/**
	 * @brief 通知情報の件数を数える.
	 */
	public int getUnreadInformationCount()
	{
		var unreadInformationCount = 0;
		
		foreach (Information information in _informations.Values) {
			// Counts every notice whose isRead is false, whatever its type or shown state.
			if (information.isRead)	{ continue; }
			unreadInformationCount++;
		}
		
		return unreadInformationCount;
	}
	
	/**
	 * @brief ダンジョンを離脱した情報を追加する.
	 * @note 離脱した階層IDを記録する.
	 */
	public void escapeDungeon(uint floorId)
	{
		// この時点まで進んでいたことが確定する
		_exitFloor = floorId;
	}
	
	/**
	 * @brief 階情報を（新規で）設定する.
	 */
	public void initFloor(DungeonFloor floor)
	{
		// Discards all point, enemy and reply state of the previous floor; _curFloorSave is left
		// unchanged.
		_curFloor = new CharacterDungeonFloor(floor);
	}
	
	
	/// <summary>
	/// 設問に選んだ選択肢を記録する.
	/// </summary>
	/// <param name="questionUid">Question UID.</param>
	/// <param name="choiceNo">Choice no.</param>
	public void addQuestionVote(uint questionUid, uint choiceNo)
	{
		// The first vote for a question is kept; later votes are ignored until clearQuestionVotes.
		if (_questionVotes.ContainsKey(questionUid)) {
			return;
		}
		
		_questionVotes.Add(questionUid, choiceNo);
	}
	
	/// <summary>
	/// Returns a typed dictionary built from the Hashtable by the ToDictionary extension.
	/// </summary>
	public Dictionary<uint, uint> getQuestionVotes()
	{
		return _questionVotes.ToDictionary<uint, uint>();
	}
	
	public void clearQuestionVotes()
	{
		_questionVotes.Clear();
	}
	
    /// <summary>
    /// 設問の結果を見たかを記録する.
    /// </summary>
    /// <param name="questionUid">Question UID.</param>
    /// <param name="looked">If set to <c>true</c> as Looking.</param>
    public void setQuestionResult(uint questionUid, bool looked)
    {
        // Unlike votes, a later call replaces the earlier value.
        if (_questionResults.ContainsKey(questionUid)) {
            _questionResults[questionUid] = looked;
        }
        else {
            _questionResults.Add(questionUid, looked);
        }
    }

    public Dictionary<uint, bool> getQuestionResults()
    {
        return _questionResults.ToDictionary<uint, bool>();
    }

    public void clearQuestionResults()
    {
        _questionResults.Clear();
    }

    /// <summary>
    /// 観戦中かを判定する.
    /// </summary>
    /// <param name="dungeonId">判定対象のダンジョンID.</param>
    /// <returns>観戦中なら <c>true</c>.</returns>
    public bool isPublicViewing(uint dungeonId)
    {
        // Checks run in order: a hero dungeon, not enabled, and accepted. For example, an enabled
        // entry returns false even when accepted. Only after all three pass is the current
        // character asserted to be an audience member.
        var dm = SingletonBase<DataManager>.getInstance();

        // ヒーローダンジョンでなければ管理外.
        if (!dm.masterDungeonRequire.isHeroDungeon(dungeonId)) {
            return false;
		}

		// 有効なら観戦中ではない
		if (_isEnabled) {
			return false;
		}

		// 依頼受注済みであること
		if (!_isAccepted) {
			return false;
		}

        //------------

        var characterData = dm.player.getMine().getCurrentPlayerCharacter();

        // 観戦者であること
        Sys.assert(characterData.heroDungeonEntry.isAudience, "is not audience.");

        return true;
    }
}

/**
 * @brief ダンジョン階情報.
 */
public class CharacterDungeonFloor : AbstractData, ILocalSaveData, IServerSaveData
{
	/// <summary>
	/// The floor master; its floorId and point set decide which save data this object accepts.
	/// </summary>
	private DungeonFloor _data;									// 階情報
	/// <summary>
	/// Filled once in the constructor from the floor master and never added to later, so getPoint
	/// asserts on ids outside the master.
	/// </summary>
	private Hashtable _points = new Hashtable();				// key = pointId, value = CharacterDungeonPoint

	private uint _trailSum = 0;
	private uint _replySum = 0;
	/// <summary>
	/// Makes initEnemys run only once per floor object, although every server load with "points"
	/// calls it.
	/// </summary>
	private bool _isInitEnemys = false;

	/// <summary>
	/// Exposed by reference through decoys, so callers add and remove entries directly.
	/// </summary>
	private System.Collections.Generic.List<DecoyData> _decoys = new System.Collections.Generic.List<DecoyData>();														// おとりダンジョン情報のリスト
	/// <summary>
	/// May hold several entries for one character; replyTargetCharacters keeps only the first per
	/// characterCode.
	/// </summary>
	private System.Collections.Generic.List<ReplyTarget> _replyTargets = new System.Collections.Generic.List<ReplyTarget>();
	private Dictionary<string, AbstractCharacter> _replySelectedCharacters = new Dictionary<string, AbstractCharacter>();				// key = characterCode, value = AbstractCharacter
	
	/// <summary>
	/// Keys run 1, 2, 3 in the order non-null characters were passed to updateRealPCList.
	/// </summary>
	private Dictionary<uint, RealPlayerCharacter> _dispRealPCList = new Dictionary<uint, RealPlayerCharacter>();	// 表示中の実PCリスト
	/// <summary>
	/// Enemies placed on points by ENEMY events, collected by initEnemys.
	/// </summary>
	private Dictionary<uint, Enemy> _immobileEnemys = new Dictionary<uint, Enemy>();		// key = appearId, value = Enemy
	/// <summary>
	/// Enemies listed in the server's "enemys" data that are not fixed ones; added, updated and
	/// removed on every such load.
	/// </summary>
	private Hashtable _elusiveEnemys = new Hashtable();		// key = appearId, value = Enemy
	/// <summary>
	/// Key is characterCode, value a DungeonActionLog.Snapshot; rebuilt on each server load.
	/// </summary>
	private Hashtable _realPcSnaps = new Hashtable();

	/**
	 * @brief コンストラクタ
	 */
	public CharacterDungeonFloor(DungeonFloor data)
	{
		Sys.assert(data != null, "data is null.");
		_data = data;
		initPoints();
	}

	/**
	 * @brief 階のデータを取得する.
	 */
	public DungeonFloor data {
		get {
			return _data;
		}
	}

	/**
	 * @brief 次の階IDを返す.
	 */
	public uint nextFloorId {
		get {
			// Current id plus one, e.g. floor 4 gives 5.
			return _data.floorId + 1;
		}
	}

	/**
	 * @brief おとりダンジョン情報の参照を取得する.
	 */
	public System.Collections.Generic.List<DecoyData> decoys {
		get {
			return _decoys;
		}
	}

	/**
	 * @brief 総足跡数のプロパティ.
	 */
	public uint trailSum {
		get {
			return _trailSum;
		}
		set {
			_trailSum = value;
		}
	}
	
	/**
	 * @brief 総リプライ数のプロパティ.
	 */
	public uint replySum {
		get {
			return _replySum;
		}
		set {
			_replySum = value;
		}
	}
	
	/**
	 * @brief 表示中の実PCリストを取得する.
	 */
	public Dictionary<uint, RealPlayerCharacter> dispRealPCList {
		get {
			return _dispRealPCList;
		}
	}

	/**
	 * @brief 静止している敵のリストを取得する.
	 */
	public Dictionary<uint, Enemy> immobileEnemys {
		get {
			return _immobileEnemys;
		}
	}
	
	/*
	 * @brief 通知情報のリプライ対象キャラクタのリスト
	 */
	public Dictionary<string, AbstractCharacter> replyTargetCharacters {
		get {
			// A new dictionary is built on every read, so changes to it do not reach
			// _replyTargets.
			var characters = new Dictionary<string, AbstractCharacter>();

			_replyTargets.ForEach(delegate(ReplyTarget replyTarget) {
				var characterCode = replyTarget.character.characterCode;
				if (characters.ContainsKey(characterCode)) {
					return;
				}
				characters.Add(characterCode, replyTarget.character);
			});
			
			return characters;
		}
	}
	
	/*
	 * @brief 通知情報のリプライ対象に選択した、キャラクタのリスト
	 */
	public Dictionary<string, AbstractCharacter> replySelectedCharacters {
		get {
			return _replySelectedCharacters;
		}
	}

	/*
	 * @brief 実PCのスナップショット (key = characterCode)
	 */
	public Hashtable realPcSnaps {
		get {
			return _realPcSnaps;
		}
	}

	/**
	 * @brief サーバセーブデータのデシリアライズを行う.
	 */
	public void deserializeServerSave(Dictionary<string, object> data)
	{
		DataParser.parse<List<object>>(data, "points",
			(points) => {
				// Each listed point must exist in this floor, or getPoint asserts.
				foreach (Dictionary<string, object> point in points) {
					DataParser.parse<uint>(point, "pointId",
						(pointId) => {
							getPoint(pointId).deserializeServerSave(point);
						}
					);
				}
		
				// Runs after point data is applied, so the point events it reads are the ones just
				// loaded.
				initEnemys();
			}
		);
		
		DataParser.parse<List<object>>(data, "enemys",
			(elusiveEnemys) => {
				// Every current moving enemy starts as a removal candidate. Example: moving {7, 8}
				// and the server lists 8 and 9, so 8 is updated, 9 is added, and 7 is removed at
				// the end.
				List<uint> vanishAppearanceIds = new List<uint>();
				foreach (Enemy enemy in getAllElusiveEnemy()) {
					vanishAppearanceIds.Add(enemy.appearId);
				}
				
				foreach (Dictionary<string, object> enemy in elusiveEnemys) {
					DataParser.parse<uint>(enemy, "appearId",
						(appearId) => {
							// Relies on initEnemys having filled _immobileEnemys in the points
							// step above, which comes earlier in this same call.
							if (_immobileEnemys.ContainsKey(appearId)) {
								_immobileEnemys[appearId].deserializeServerSave(enemy);
							}
							else {
								if (!_elusiveEnemys.ContainsKey(appearId)) {
									addEnemy(appearId, enemy);
								}
								getElusiveEnemy(appearId).deserializeServerSave(enemy);
								vanishAppearanceIds.Remove(appearId);
							}
						}
					);
				}

				vanishAppearanceIds.ForEach(delegate(uint appearId) {
					removeEnemy(appearId);
				});
			}
		);

		// Cleared even when "characters" is absent, so only the latest data remains. Hashtable.Add
		// throws if one characterCode appears twice in the list.
		_realPcSnaps.Clear();
		DataParser.parse<List<object>>(data, "characters",
			(characters) => {
				foreach (Dictionary<string, object> snap in characters) {
					string characterCode = DataParser.parse<string>(snap, "characterCode");
					DungeonActionLog.Snapshot snapshot = new DungeonActionLog.Snapshot();
					snapshot.deserializeServerSave(snap);
					_realPcSnaps.Add(characterCode, snapshot);
				}
			}
		);
	}

	/**
	 * @brief ローカルセーブデータのシリアライズを行う.
	 */
	public void serializeLocalSave(Dictionary<string, object> dstData)
	{
		// Stored so deserializeLocalSave can reject data saved for another floor.
		dstData["floorId"] = _data.floorId;
		
		Dictionary<string, object> serializeValue = new Dictionary<string, object>();
		CharacterDungeonPoint[] points = getAllPoints();
		foreach (CharacterDungeonPoint point in points) {
			string pointKey = point.data.pointId.ToString();
			LocalSaveDataManager.serializeChild(serializeValue, pointKey, point);
		}
		dstData["characterPointSave"] = serializeValue;
	}

	/**
	 * @brief ローカルセーブデータのデシリアライズを行う.
	 */
	public void deserializeLocalSave(Dictionary<string, object> srcData)
	{
		var floorId = DataParser.parse<uint>(srcData, "floorId");
		if (floorId != _data.floorId) {
			return;
		}

		DataParser.parse<Dictionary<string, object>>(srcData, "characterPointSave",
			(saveValues) => {
				foreach (KeyValuePair<string, object> pair in saveValues) {
					// Point ids that no longer exist in this floor are skipped instead of
					// asserted.
					var pointId = (uint)System.Convert.ChangeType(pair.Key, typeof(uint));
					var saveValue = (Dictionary<string, object>)System.Convert.ChangeType(pair.Value, typeof(Dictionary<string, object>));
					
					if (isExistPoint(pointId) == false){
						continue;
					}
                    getPoint(pointId).deserializeLocalSave(saveValue);
				}
			}
		);
	}

	/**
	 * @brief 指定ポイントIDのポイント情報を取得する.
	 */
	public CharacterDungeonPoint getPoint(uint pointId)
	{
		Sys.assert(
			_points.ContainsKey(pointId), 
			"unknown pointId. " + pointId
		);
		
		// The as cast gives null for a missing id if execution continues past the assert.
		return _points[pointId] as CharacterDungeonPoint;
	}
	
	/**
	 * @brief すべてのポイント情報を取得する.
	 */
	public CharacterDungeonPoint[] getAllPoints()
	{
		// A fresh array of the values; its order follows the Hashtable, not pointId.
		CharacterDungeonPoint[] points = new CharacterDungeonPoint[_points.Count];
		_points.Values.CopyTo(points, 0);
		return points;
	}

	/**
	 * @brief 指定ポイントIDのポイント情報が存在するか.
	 */
	public bool isExistPoint(uint pointId)
	{
		return _points.ContainsKey(pointId);
	}

	/**
	 * @brief 対象のキャラを知らせる追加.
	 */
	public void addReplyTarget(ReplyTarget replyTarget)
	{
		// No duplicate check; the same character may be added more than once.
		_replyTargets.Add(replyTarget);
	}
	
	/*
	 * @brief 回答対象キャラ情報の削除.
	 */
	public void removeReplyTarget(AbstractCharacter character)
	{
		var deleteReplyTargets = new List<ReplyTarget>();
		
		// Matches are collected first, so _replyTargets is not changed while ForEach walks it;
		// then every entry with that characterCode is removed.
		_replyTargets.ForEach(delegate(ReplyTarget replyTarget) {
			if (replyTarget.character.characterCode != character.characterCode) {
				return;
			}
			
			deleteReplyTargets.Add(replyTarget);
		});

		deleteReplyTargets.ForEach(delegate(ReplyTarget replyTarget) {
			_replyTargets.Remove(replyTarget);
		});
	}
	
	/*
	 * @brief 指定キャラに対する回答対象のリストを取得する.
	 */
	public List<ReplyTarget> getReplyTargets(AbstractCharacter character)
	{
		var replyTargets = new List<ReplyTarget>();
		
		_replyTargets.ForEach(delegate(ReplyTarget replyTarget) {
			if (replyTarget.character.characterCode != character.characterCode) {
				return;
			}
			
			replyTargets.Add(replyTarget);
		});
		
		return replyTargets;
	}
	
	/*
	 * @brief 回答情報のクリア.
	 */
	public void clearReplyTargets()
	{
		_replyTargets.Clear();
	}
	
	/*
	 * @brief リプライ情報登録対象キャラクタを追加する.
	 */
	public void addReplySelectedCharacter(AbstractCharacter character)
	{
		var characterCode = character.characterCode;
		
		// Adding a character already selected does nothing.
		if (_replySelectedCharacters.ContainsKey(characterCode)) {
			return;
		}
		
		_replySelectedCharacters.Add(characterCode, character);
	}
	
	/*
	 * @brief リプライ情報登録対象キャラクタを削除する.
	 */
	public void removeReplySelectedCharacter(AbstractCharacter character)
	{
		var characterCode = character.characterCode;
		
		if (!_replySelectedCharacters.ContainsKey(characterCode)) {
			return;
		}
		
		_replySelectedCharacters.Remove(characterCode);
	}
	
	/**
	 * @brief 指定キャラクタがリプライ情報登録対象かを判定する.
	 */
	public bool isReplySelectedCharacter(AbstractCharacter character)
	{
		return _replySelectedCharacters.ContainsKey(character.characterCode);
	}
	
	/*
	 * @brief リプライ情報の対象キャラクタをクリアする.
	 */
	public void clearReplySelectedCharacter()
	{
		_replySelectedCharacters.Clear();
	}
	
	/**
	 * @brief 表示する実PCリストを更新する.
	 */
	public void updateRealPCList(List<RealPlayerCharacter> characters)
	{
		// Rebuilt from scratch. A null entry is skipped without using an index, so [A, null, B]
		// gives {1: A, 2: B}.
		_dispRealPCList.Clear();
	
		uint index = 1;
		foreach (RealPlayerCharacter chara in characters) {
			if (chara == null) {
				continue;
			}
		
			_dispRealPCList.Add(index++, chara);
		}
	}
	
	/**
	 * @brief おとりダンジョンのデータをIDで検索する
	 * @return データがなければnullを返す
	 */
	public DecoyData getDecoyData(uint pointId)
	{
		// Linear search that returns the first decoy on the point, or null when none matches.
		foreach (DecoyData data in _decoys) {
			if (data.pointId == pointId)	{ return data; }
		}
		
		return null;
	}
	
	/**
	 * @brief 逃げ出す敵を取得する.
	 * @note 足跡座標が同一の敵ではなく、出現IDが同一の敵であることに注意されたし.
	 */
	public Enemy getElusiveEnemy(uint appearId)
	{
		Sys.assert(
			_elusiveEnemys.ContainsKey(appearId), 
			"unknown appearId. " + appearId
		);
		
		return (Enemy)_elusiveEnemys[appearId];
	}

	/**
	 * @brief すべての逃げ出す敵を取得する.
	 */
	public Enemy[] getAllElusiveEnemy()
	{
		Enemy[] enemys = new Enemy[_elusiveEnemys.Count];
		_elusiveEnemys.Values.CopyTo(enemys, 0);
		return enemys;
	}
	
	
	/**
	 * @brief 逃げ出す敵が存在するか.
	 * @note 足跡座標が同一の敵ではなく、出現IDが同一の敵であることに注意されたし.
	 */
	public bool isExistsElusiveEnemy(uint appearId) {
		return _elusiveEnemys.ContainsKey(appearId);
	}
	
	/**
	 * @brief 足跡の座標と同一の敵を取得する.
	 */
	public Enemy findEnemyByPointId(uint pointId)
	{
		// Searches only moving enemies; fixed enemies on a point are not returned.
		foreach (Enemy enemy in _elusiveEnemys.Values) {
			if (enemy.pointId == pointId) {
				return enemy;
			}
		}
		return null;
	}

	/**
	 * @brief 階のデータから、ポイントの情報を初期化する.
	 */
	private void initPoints()
	{
		foreach (KeyValuePair<uint, DungeonPoint> pair in _data.getAllPoints()) {
			// One CharacterDungeonPoint per master point, under the same id.
			_points.Add(pair.Key, new CharacterDungeonPoint(pair.Value));
		}

	}
	
	/**
	 * @brief 静止する敵を生成する.
	 */
	private void initEnemys()
	{
		if (_isInitEnemys) {
			return;
		}
		
		foreach (CharacterDungeonPoint point in _points.Values) {
			// Skips points with no event or with an event other than ENEMY; ENEMY events are cast
			// to DungeonEventEnemy.
			if (point.eve == null || point.eve.m.eventId != AbstractMasterDungeonEvent.EVENT_ID.ENEMY)	{ continue; }

            DungeonEventEnemy event_enemy = (DungeonEventEnemy)point.eve;
            // Gives the enemy its point id, since the event itself holds no position.
            event_enemy.enemy.pointId = point.data.pointId;
            // Dictionary.Add throws if two points carry enemies with the same appearId.
            _immobileEnemys.Add(event_enemy.enemy.appearId, event_enemy.enemy);
        }
		
		// Set only after the loop has finished.
		_isInitEnemys = true;
	}

	/**
	 * @brief 逃げ出す敵を追加する.
	 */
	private void addEnemy(uint appearId, Dictionary<string, object> response)
	{
		var enemyId = DataParser.parse<uint>(response, "enemyId");
		
		var dm = SingletonBase<DataManager>.getInstance();
		// The enemy is built from the master entry named by "enemyId", and its drop rate is copied
		// from that master.
		var masterEnemy = dm.masterEnemy.get(enemyId);
		
		var enemy = new Enemy(appearId, masterEnemy);
		enemy.drop.rate = masterEnemy.itemDropRate;
		
		_elusiveEnemys.Add(appearId, enemy);
	}

	/**
	 * @brief 逃げ出す敵を削除する.
	 */
	private void removeEnemy(uint appearId)
	{
		// Removing an absent appearId does nothing.
		_elusiveEnemys.Remove(appearId);
	}

	/**
	 * @brief おとりダンジョン情報.
	 */
	public class DecoyData : IDungeonPointIconInfo
	{
		public const uint INVALID_ID = 0;

		private uint _id;
		private uint _pointId;
		private float _time;		// 経過時間
		private float _timeLimit;	// 制限時間

		/**
		 * @brief コンストラクタ
		 */
		public DecoyData(uint id, uint pointId, float time)
		{
			_id = id;
			_pointId = pointId;
			// Elapsed time always starts at zero; the time argument becomes the limit.
			_time = 0.0f;
			_timeLimit = time;
		}

		public uint id {
			get {
				return _id;
			}
		}

		public uint pointId {
			get {
				return _pointId;
			}
		}

		/// <summary>
		/// Elapsed seconds, advanced by the caller; label and overrideTimeLimit compare against it.
		/// </summary>
		public float time {
			get {
				return _time;
			}
			set {
				_time = value;
			}
		}

		public float timeLimit {
			get {
				return _timeLimit;
			}
		}

		public CockpitIconDungeonPoint.ICON_TYPE iconType {
			get {
				return CockpitIconDungeonPoint.ICON_TYPE.DECOY;
			}
		}

		public CockpitIconDungeonPoint.LEFT_BOTTOM_ICON leftBottomIcon {
			get {
				return CockpitIconDungeonPoint.LEFT_BOTTOM_ICON.NONE;
			}
		}

		public CockpitIconDungeonPoint.RIGHT_TOP_ICON rightTopIcon {
			get {
				return CockpitIconDungeonPoint.RIGHT_TOP_ICON.NONE;
			}
		}

		public CockpitIconDungeonPoint.CENTER_BOTTOM_ICON centerBottomIcon {
			get {
				return CockpitIconDungeonPoint.CENTER_BOTTOM_ICON.NONE;
			}
		}

		public CockpitIconDungeonPoint.FRAME_TYPE frameType {
			get {
				return CockpitIconDungeonPoint.FRAME_TYPE.OTHER;
			}
		}

		/**
		 * @brief 残り時間を「分:秒」で返す.
		 */
		public string label {
			get {
				float remain = 0.0f;
				// Remaining time is clamped at zero once elapsed reaches the limit.
				if (timeLimit > time) {
					remain = timeLimit - time;
				}
				
				// Rounded up to whole seconds. Example: limit 90 and elapsed 29.4 give 60.6, then
				// 61, shown as "01:01". Only the Minutes and Seconds parts are printed, so hours
				// do not appear.
				var span = new TimeSpan(0, 0, Mathf.CeilToInt(remain));
				
				string str = string.Empty;
				str += string.Format("{0:D2}", span.Minutes);
				str += ":";
				str += string.Format("{0:D2}", span.Seconds);
				return str;
			}
		}

		public bool isEnabled {
			get {
				return true;
			}
		}

		public bool buff {
			get {
				return false;
			}
		}

		public bool debuff {
			get {
				return false;
			}
		}

		/**
		 * @brief 制限時間を上書きする.
		 */
		public void overrideTimeLimit(float time)
		{
			// Here time means the argument, which hides the property, so remain is the current
			// limit minus the new value.
			float remain = 0.0f;
			if (timeLimit > time) {
				remain = timeLimit - time;
			}
			
			// Worked cases: limit 100 and new 30 give remain 70, so the limit stays. Limit 50 and
			// new 30 give remain 20, so the limit becomes 30. Limit 20 and new 30 give remain 0,
			// so it also becomes 30.
			if (remain > time) {
				return;
			}
			
			_timeLimit = time;
		}
	}
}
