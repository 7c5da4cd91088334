/*
 * Holds the local player's state within a dungeon: hand cards by possession type, card type and
 * slot, step counts, the selected card and the effect in progress, assist characters, received
 * replies, escape and mission flags, a status snapshot and avoided events. deserializeServerSave
 * merges server data into this state, while serializeLocalSave and deserializeLocalSave share the
 * same key names. Hand cards loaded from a local save stay as UIDs until the hand is first read or
 * written, and are then rebuilt from the current decks. Slots are refilled by drawing cards whose
 * effect can fire, and the DECK move and battle hands receive a struggle card when needed.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/**
 * ダンジョンプレイプレイヤーデータ
 */
public class PlayerDungeonPlay : DungeonPlay, ILocalSaveData {
	/** ハンドカードの最大数 */
	public const int HAND_CARD_COUNT_MAX = 5;
	/** 援護者の最大人数 */
	public const int ASSIST_COUNT_MAX = 10;
	/** カードの再セットを行う順番（再セットしない） */
	public const int RELOAD_PRIORITY_NOT_EFFECTIVE = -1;
	/** カードの再セットを行う順番（同じカード使用時） */
	public const int RELOAD_PRIORITY_SAME_MASTERCARD = -1;
	/** 無効なハンドカードのインデックス */
	public const int INVALID_HAND_CARD_INDEX = -1;
	/** アクション用ストラグルカードのUID */
	private const uint ACTION_STRUGGLE_CARD_UID = 1;
	/** バトル用ストラグルカードのUID */
	private const uint BATTLE_STRUGGLE_CARD_UID = 2;

	/** 現在選ばれているエフェクト */
	private AbstractCardSelect.Result _cardSelectResult = null;
	/** 移動位置 */
	private uint _step;
	/** 移動した歩数 */
	private uint _usedStep;
	/** 最後に接続した時の移動可能歩数 */
	private uint _prevConnectStep;
	/** 最後に接続した時の移動した歩数 */
	private uint _prevConnectUsedStep;
	/** 移動歩数MAX */
	private uint _stepMax;
	/** ハンドカードのセット数取得用 */
	private Func<uint> _getHandCardCount;
	/** 逃走フラグ(ソート用) */
	private bool _isBattleEscaping;
	/** エフェクト（移動経路決定中を含む）処理情報 */
	private EffectProc _effProc;
	/** 逃走フラグ */
	private bool _isEscape;
	/** 逃走させるかフラグ */
	private bool _isEscapeFromServer;
	/** 逃走までのターン数 */
	private uint _escapeTurn;
	/** 逃走開始までのターン数 */
	private uint _escapeTurnMax;
	/** 攻略中ミッションUID */
	private uint _processingMissionUid;
	/** 攻略中サブミッションUID */
	private uint _processingSubMissionUid;
	/** 攻略挑戦フラグ */
	private bool _isEntryProcessingMission;
	/** サブミッション開始演出済みフラグ */
	private bool _isDispMissionStart;
	/** 警告演出済みフラグ */
	private bool _isDispWarning;
	/** 発生したミッションUID */
	private uint _encounterMissionUid;
	/** 発生したサブミッションUID */
	private uint _encounterSubMissionUid;
	/** 発生したサブミッション挑戦フラグ */
	private bool _isEntryEncounterMission;
	/** 発生したサブミッション報酬値 */
	private uint _encounterSubMissionRewardValue;
	/** プレイヤー情報（状態異常、状態変化）のスナップショット */
	private ConditionSnapShot _conditionSnapShot;
	/** 情報共有したポイントID */
	private uint _infoExchangePointId;
	/** 接続後の停止ポイントID */
	private uint _startPointId;

	/** 戦闘 */
	private EnemyBattle _enemyBattle = new EnemyBattle();
	/** ポジションタイプ/カードタイプ/定位置保持数分のハンドカード情報 */
	private Dictionary<PossessionCard.TYPE, Dictionary<MasterCard.TYPE, PossessionCard[]>> _handCards = new Dictionary<PossessionCard.TYPE, Dictionary<MasterCard.TYPE, PossessionCard[]>>();
	/** ターン中カードタイプごとの累計使用回数 */
	private Dictionary<MasterCard.TYPE, uint> _cardUseCountInTurn = new Dictionary<MasterCard.TYPE, uint>();
	/** カードの発動結果 */
	private CardResult _cardResult = new CardResult();
	/** 応援者情報（コードのみの情報はデッキに依存しているため） */
	private List<AbstractCharacter> _assistCharacters = new List<AbstractCharacter>();
	/** 応援者情報（現在のデッキから応援者に設定可能な情報） */
	private List<AbstractCharacter> _assistPartyCharacters = new List<AbstractCharacter>();
	/** ダンジョン内カードの累計使用回数 */
	private CardUseCounter _cardUseCounterInDungeon = new CardUseCounter();
	/** バトル内カードの累計使用回数 */
	private CardUseCounter _cardUseCounterInBattle = new CardUseCounter();
	/** ダンジョン内アクションの累計使用回数 */
	private ActionCounter _actionCounterInDungeon = new ActionCounter();
	/** 受け取っている返獣一覧 */
	private Hashtable _receivedReplys = new Hashtable();
	/** 受け取っている遺産一覧 */
	private List<uint> _receivedHeritageIds = new List<uint>();
	/** バトルに遭遇する前に保存したハンドカードデータ（途中保存後、保存したハンドカードを再生成する） */
	private Dictionary<PossessionCard.TYPE, Dictionary<MasterCard.TYPE, List<uint>>> _saveHandCards = new Dictionary<PossessionCard.TYPE, Dictionary<MasterCard.TYPE, List<uint>>>();
	/** バトルに遭遇する前に保存したエネミー情報（途中保存後、保存したエネミー情報を再生成する） */
	private Dictionary<uint, Eliminator> _saveEliminators = new Dictionary<uint, Eliminator>();
	/** 移動可能な状態 */
	private EnumBit32<SCENE_CONNECT_STATE> _connectState = new EnumBit32<SCENE_CONNECT_STATE>();
	/** チュートリアルが一時停止するときに保存に保存するデータ */
	private TutorialSaveData _tutorialSaveData = new TutorialSaveData();
	/** 情報共有したキャラクターコード */
	private string _infoExchangeCharaCode = string.Empty;
	/** 回避しているイベント一覧 */
	private Dictionary<uint, List<GameMainPlayer.EVENT>> _avoidanceEvents = new Dictionary<uint, List<GameMainPlayer.EVENT>>();

	/**
	 * コンストラクタ
	 */
	public PlayerDungeonPlay( Func<uint> getHandCardCount ) : base() {
		// The callback is read on each reload to decide how many of the HAND_CARD_COUNT_MAX slots
		// are in use, so the in-use count can change between calls without rebuilding the slot
		// arrays.
		_getHandCardCount = getHandCardCount;

		// 枚数を指定してコレクションを設定
		foreach( PossessionCard.TYPE posType in EnumExtension.Values<PossessionCard.TYPE>() ) {
			// Every possession type gets an inner map up front so indexing by posType finds a key;
			// this whole layout is replaced if saved hand cards are later restored.
			_handCards.Add( posType, new Dictionary<MasterCard.TYPE, PossessionCard[]>() );
			foreach( MasterCard.TYPE cardType in Player.DECK_TYPES ) {
				// Each card type in Player.DECK_TYPES gets a fixed array of five slots; an empty
				// slot is null, and slot order is the order of the hand.
				_handCards[posType].Add( cardType, new PossessionCard[HAND_CARD_COUNT_MAX] );
			}
		}
		// Every declared card type starts at zero, so incCardUseCountInTurn can increment without
		// first adding the key.
		foreach( MasterCard.TYPE type in EnumExtension.Values<MasterCard.TYPE>() ) {
			_cardUseCountInTurn.Add( type, 0 );
		}
	}

	// プロパティ ------------------------------------------------
	/** 戦闘 */
	public EnemyBattle enemyBattle { get { return _enemyBattle; } }
	/** ターン中カードタイプごとの累計使用回数 */
	public Dictionary<MasterCard.TYPE, uint> cardUseCountInTurn { get { return _cardUseCountInTurn; } }
	/** 現在選ばれているエフェクト */
	public AbstractCardSelect.Result cardSelectResult { get{ return _cardSelectResult; } }
	/** カードの発動結果 */
	public CardResult cardResult { get { return _cardResult; } }
	/** 移動位置 */
	public uint step {
		get{ return _step; }
		set { _step = value; }
	}
	/** 移動した歩数 */
	public uint usedStep { get { return _usedStep; } set { _usedStep = value; } }
	/** 最後に接続した時の移動可能歩数 */
	public uint prevConnectStep { get { return _prevConnectStep; } set { _prevConnectStep = value; } }
	/** 最後に接続した時の移動した歩数 */
	public uint prevConnectUsedStep { get { return _prevConnectUsedStep; } set { _prevConnectUsedStep = value; } }
	/** 移動歩数MAX */
	public uint stepMax { get { return _stepMax; } set { _stepMax = value; } }
	/**
	 * 応援者情報（コードのみの情報はデッキに依存しているため）
	 */
	public List<AbstractCharacter> assistCharacters { get { return _assistCharacters; } }
	/** ダンジョン内カードの累計使用回数 */
	public CardUseCounter cardUseCounterInDungeon { get { return _cardUseCounterInDungeon; } }
	/** バトル内カードの累計使用回数 */
	public CardUseCounter cardUseCounterInBattle { get { return _cardUseCounterInBattle; } }
	/** ダンジョン内アクションの累計使用回数 */
	public ActionCounter actionCounterInDungeon { get { return _actionCounterInDungeon; } }
	/** 逃走フラグ(ソート用) */
	public bool isBattleEscaping { get { return _isBattleEscaping; } set { _isBattleEscaping = value; } }
	/** エフェクト（移動経路決定中を含む）処理情報 */
	public EffectProc effProc { get { return _effProc; } }
	/**
	 * 応援者の情報（現在のデッキから応援者に設定可能な情報）
	 */
	public List<AbstractCharacter> assistPartyCharacters { get { return _assistPartyCharacters; } }
	/** 再戦エネミー情報 */
	public Dictionary<uint, Eliminator> saveEliminators { get { return _saveEliminators; } }
	/** 逃走フラグ */
	public bool isEscape { get { return _isEscape; } }
	/** 逃走させるかフラグ */
	public bool isEscapeFromServer { get { return _isEscapeFromServer; } }
	/** 逃走までのターン数 */
	public uint escapeTurn { get { return _escapeTurn; } }
	/** 逃走開始までのターン数 */
	public uint escapeTurnMax { get { return _escapeTurnMax; } }
	/** 攻略中ミッションUID */
	public uint processingMissionUid { get { return _processingMissionUid; } set { _processingMissionUid = value; } }
	/** 攻略中サブミッションUID */
	public uint processingSubMissionUid { get { return _processingSubMissionUid; } set { _processingSubMissionUid = value; } }
	/** 攻略挑戦フラグ */
	public bool isEntryProcessingMission { get { return _isEntryProcessingMission; } }
	/** サブミッション開始演出済みフラグ */
	public bool isDispStartMission { get{ return _isDispMissionStart; } set{ _isDispMissionStart = value; } }
	/** 警告演出済みフラグ */
	public bool isDispWarning { get { return _isDispWarning; } set { _isDispWarning = value; } }
	/** 発生したミッションUID */
	public uint encounterMissionUid { get { return _encounterMissionUid; } }
	/** 発生したサブミッションUID */
	public uint encounterSubMissionUid { get { return _encounterSubMissionUid; } }
	/** 発生したサブミッション挑戦フラグ */
	public bool isEntryEncounterMission { get { return _isEntryEncounterMission; } }
	/** 発生したサブミッション報酬値 */
	public uint encounterSubMissionRewardValue { get { return _encounterSubMissionRewardValue; } }
	/** 受け取っている返獣一覧 */
	public Hashtable receivedReplys { get { return _receivedReplys; } }
	/** チュートリアルが一時停止するときに保存に保存するデータ */
	public TutorialSaveData tutorialSaveData { get { return _tutorialSaveData; } }
	/** 情報共有したキャラクターコード */
	public string infoExchangeCharaCode {
		get { return _infoExchangeCharaCode; } 
		set { _infoExchangeCharaCode = value;}}

	/** 情報共有したポイントID */
	public uint infoExchangePointId{ get{ return _infoExchangePointId; } set{ _infoExchangePointId = value; } }
	/** 接続後の停止ポイントID */
	public uint startPointId{ get{ return _startPointId; } }
	
	//! サーバセーブデータとのデシリアライズ
	public override void deserializeServerSave( Dictionary<string, object> data ) {
		// The base class reads its own fields first; each section below is then applied through a
		// DataParser callback keyed by the server field name.
		base.deserializeServerSave( data );
		// 返獣情報
		DataParser.parse<List<object>>( data, "dungeonReplys", ( List<object> replys ) => {
			// 削除予定の返獣IDを集める
			List<uint> deletedReplyIds = new List<uint>();
			// Replies are merged rather than rebuilt: every id held now is marked for deletion and
			// unmarked when the server sends it again. Example: held {3, 5}, server sends {5, 7};
			// 5 is updated in place, 7 is created, and 3 is removed afterwards.
			foreach( Reply reply in getReceivedReplys() ) {
				deletedReplyIds.Add( reply.replyId );
			}
			// 返獣情報を上書きしていく
			foreach( Dictionary<string, object> reply in replys ) {
				// 返獣IDから返獣インスタンスを取得し、サーバセーブデータをデシリアライズ
				DataParser.parse<uint>( reply, "replyId", ( uint replyId ) => {
					// New ids get an empty Reply first so the single lookup below works for both
					// new and existing entries.
					if( !_receivedReplys.ContainsKey( replyId ) ) {
						_receivedReplys.Add( replyId, new Reply( replyId ) );
					}
					// Going through getReceivedReply also counts a GET_REPLY action in
					// actionCounterInDungeon for each merged entry, because that getter counts
					// every lookup.
					getReceivedReply( replyId ).deserializeServerSave( reply );
					deletedReplyIds.Remove( replyId );
				} );
			}
			// 削除予定の返獣があるか調べて削除する
			deletedReplyIds.ForEach( ( uint replyId ) => {
				// Only ids the server did not send are still in the list at this point.
				removeReceivedReply( replyId );
			} );
		} );
		// 受け取っている遺産ID
		DataParser.parse<List<object>>( data, "receivedDungeonHeritageIds", ( List<object> heritageIds ) => {
			// Heritage ids are replaced outright; the parsed numbers arrive as long and are
			// narrowed to uint.
			_receivedHeritageIds.Clear();
			foreach( long heritageId in heritageIds ) {
				_receivedHeritageIds.Add( ( uint )heritageId );
			}
		} );
		// カードの累積発動回数
		DataParser.parse<List<object>>( data, "cardUseCounts", ( List<object> cardUseCounts ) => {
			// Only the per-turn count is taken from each entry; the cardType number is cast
			// straight to MasterCard.TYPE and that entry is overwritten.
			foreach( Dictionary<string, object> cardUseCount in cardUseCounts ) {
				// カードタイプごとのターン中使用回数を更新
				DataParser.parse<uint>( cardUseCount, "cardType", ( uint cardType ) => {
					_cardUseCountInTurn[( MasterCard.TYPE )cardType] = DataParser.parse<uint>( cardUseCount, "turn" );
				} );
			}
		} );
		// カードの発動結果
		DataParser.parse<Dictionary<string, object>>( data, "cardResult", ( Dictionary<string, object> cardResult ) => {
			_cardResult.deserializeServerSave( cardResult );
		} );
		// カードのエフェクト（エフェクト情報用）
		DataParser.parse<Dictionary<string, object>>( data, "cardEffect", ( Dictionary<string, object> cardEffect ) => {
			DataParser.parse<Dictionary<string, object>>( cardEffect, "card", ( Dictionary<string, object> cardSave ) => {
				// The uid of the card the server is processing decides whether the local effect
				// and selection still belong to it.
				uint cardUid = DataParser.parse<uint>( cardSave, "uid" );

				// 処理中のエフェクトが同じカードのものなら更新し、
				// そうでなければ削除する
				if( _effProc != null ) {
					// An effect in progress is kept and refreshed only if it holds a card with the
					// same uid; an effect without a card, or for another card, is dropped.
					if( ( _effProc.card != null ) && ( _effProc.card.uid == cardUid ) ) {
						_effProc.deserializeServerSave( cardEffect );
					} else {
						deleteEffectProc();
					}
				}

				// 選択中のカードが同じカードのものなら更新し、
				// そうでなければ選択を消去する
				if( _cardSelectResult != null ) {
					if( _cardSelectResult != null ) {
						// A selection that has no card yet is treated as matching and takes the
						// server data. On a mismatch clearSelectedCard also zeroes the step counts
						// and forgets the avoided events, not just the selection.
						if( _cardSelectResult.card == null || ( _cardSelectResult.card.uid == cardUid ) ) {
							_cardSelectResult.deserializeServerSave( cardEffect );
						} else {
							clearSelectedCard();
						}
					}
				}
			} );
		} );
		// ダンジョン逃走
		DataParser.parse<Dictionary<string, object>>( data, "dungeonEscape", ( Dictionary<string, object> escape ) => {
			// Each escape field is applied on its own, so a payload carrying only some of them
			// updates just those.
			DataParser.parse<bool>( escape, "flg", ( bool isEscapeFromServer ) => {
				_isEscapeFromServer = isEscapeFromServer;
			} );
			DataParser.parse<uint>( escape, "turn", ( uint escapeTurn ) => {
				_escapeTurn = escapeTurn;
			} );
			DataParser.parse<uint>( escape, "turnMax", ( uint escapeTurnMax ) => {
				_escapeTurnMax = escapeTurnMax;
			} );
		} );
		// ダンジョンミッション発生
		DataParser.parse<Dictionary<string, object>>( data, "dungeonMission", ( Dictionary<string, object> dungeonMission ) => {
			// The encounter ids must be parsed before the comparison below, which reads them.
			DataParser.parse<uint>( dungeonMission, "missionAppearId", ( uint v ) => {
				_encounterMissionUid = ( v );
			} );
			DataParser.parse<uint>( dungeonMission, "subMissionAppearId", ( uint v ) => {
				_encounterSubMissionUid = ( v );
			} );
			DataParser.parse<bool>( dungeonMission, "isEntry", ( bool v ) => {
				_isEntryEncounterMission = ( v );
			} );
			// 移動中に置き換わっていなければ、ミッション攻略を行っている最中
			if( ( _encounterMissionUid == _processingMissionUid ) && ( _encounterSubMissionUid == _processingSubMissionUid ) ) {
				_isEntryProcessingMission = _isEntryEncounterMission;
			}
			DataParser.parse<uint>( dungeonMission, "missionRewardValue", ( uint v ) => {
				_encounterSubMissionRewardValue = v;
			} );
		} );
	}

	// ローカルセーブとのシリアライズ
	public void serializeLocalSave( Dictionary<string, object> dstData ) {
		// カードの効果情報
		LocalSaveDataManager.serializeChild( dstData, "cardSelectResult", _cardSelectResult );
		// 移動数
		dstData[ "step" ] = _step;
		// Step fields are written under the same keys deserializeLocalSave reads; the two methods
		// must change together.
		dstData[ "usedStep" ] = _usedStep;
		dstData[ "stepMax" ] = _stepMax;
		dstData[ "prevConnectStep" ] = _prevConnectStep;
		dstData[ "prevConnectUsedStep" ] = _prevConnectUsedStep;
		// カード・アクション使用回数
		LocalSaveDataManager.serializeChild( dstData, "cardUseCounterInDungeon", _cardUseCounterInDungeon );
		LocalSaveDataManager.serializeChild( dstData, "cardUseCounterInBattle", _cardUseCounterInBattle );
		LocalSaveDataManager.serializeChild( dstData, "actionCounterInDungeon", _actionCounterInDungeon );
		// カードのエフェクト
		LocalSaveDataManager.serializeChild( dstData, "effProc", _effProc );
		// ハンドカード
		Dictionary<string, object> dstHandCardsWithPosType = new Dictionary<string, object>();
		// While UIDs from a local load are still pending because the hand has not been touched
		// since, they are written back unchanged instead of the slot arrays, so a save made before
		// the rebuild keeps them.
		if( _saveHandCards.Count > 0 ) {
			// バトル遭遇前のハンドカード
			foreach( KeyValuePair<PossessionCard.TYPE, Dictionary<MasterCard.TYPE, List<uint>>> dstHandCardsItemWithCardType in _saveHandCards ) {
				Dictionary<string, object> dstHandCardsWithCardType = new Dictionary<string, object>();
				foreach( KeyValuePair<MasterCard.TYPE, List<uint>> dstHandCardsItem in dstHandCardsItemWithCardType.Value ) {
					List<object> dstHandCards = new List<object>();
					foreach( uint dstHandCardUid in dstHandCardsItem.Value ) {
						dstHandCards.Add( dstHandCardUid );
					}
					// Enum keys are written as their integer value in string form;
					// deserializeLocalSave turns them back into ints with Convert.ChangeType.
					dstHandCardsWithCardType.Add( ( ( int )dstHandCardsItem.Key ).ToString(), dstHandCards );
				}
				dstHandCardsWithPosType.Add( ( ( int )dstHandCardsItemWithCardType.Key ).ToString(), dstHandCardsWithCardType );
			}
		} else {
			// カードの位置からシリアライズ
			foreach( KeyValuePair<PossessionCard.TYPE, Dictionary<MasterCard.TYPE, PossessionCard[]>> posItem in _handCards ) {
				Dictionary<string, object> dstHandCardsWithCardType = new Dictionary<string, object>();
				foreach( KeyValuePair<MasterCard.TYPE, PossessionCard[]> item in posItem.Value ) {
					List<object> dstHandCards = new List<object>();
					foreach( PossessionCard card in item.Value ) {
						// Empty slots are dropped, so slot positions are not saved; on load the
						// cards are packed from slot 0 in list order.
						if( card == null ) {
							continue;
						}
						dstHandCards.Add( card.data.uid );
					}
					dstHandCardsWithCardType.Add( ( ( int )item.Key ).ToString(), dstHandCards );
				}
				dstHandCardsWithPosType.Add( ( ( int )posItem.Key ).ToString(), dstHandCardsWithCardType );
			}
		}
		dstData[ "handCards" ] = dstHandCardsWithPosType;
		// 応援者情報（コードのみの情報はデッキに依存しているため）
		List<object> dstAssistPartyCharacters = new List<object>();
		// Only character codes are written here; on load each code is looked up among the player's
		// own characters and a code that no longer resolves is dropped.
		foreach( AbstractCharacter character in _assistPartyCharacters ) {
			if( character == null ) {
				continue;
			}
			dstAssistPartyCharacters.Add( character.characterCode );
		}
		dstData[ "assistPartyCharacters" ] = dstAssistPartyCharacters;
		// 応援者情報
		List<object> dstAssistCharacters = new List<object>();
		// Assist characters are written with their full character info, so they can be rebuilt
		// without the current deck.
		foreach( AbstractCharacter character in _assistCharacters ) {
			dstAssistCharacters.Add( character.serializeCharacterInfo() );
		}
		dstData[ "assistCharacters" ] = dstAssistCharacters;
		// バトル前スナップショットの保存
		Dictionary<string, object> dstEliminatorsWithAppearId = new Dictionary<string, object>();
		// Eliminators are keyed by their appear id as a string, and each serializes itself under
		// that key.
		foreach( KeyValuePair<uint, Eliminator> item in _saveEliminators ) {
			string dstEliminatorAppearId = item.Key.ToString();
			LocalSaveDataManager.serializeChild( dstEliminatorsWithAppearId, dstEliminatorAppearId, item.Value );
		}
		dstData[ "eliminators" ] = dstEliminatorsWithAppearId;

		// Mission ids go under missionId and subMissionId and load back into the processing
		// fields; the encounter fields are set only from server data.
		dstData[ "isEscape" ] = _isEscape;
		dstData[ "missionId" ] = _processingMissionUid;
		dstData[ "subMissionId" ] = _processingSubMissionUid;
		dstData[ "isEntry" ] = _isEntryProcessingMission;
		dstData[ "isDispMissionStart" ] = _isDispMissionStart;
		dstData[ "isDispWarning" ] = _isDispWarning;
		LocalSaveDataManager.serializeChild( dstData, "tutorialSaveData", _tutorialSaveData );
		// The connect state is stored as its raw bit mask and rebuilt from that mask on load.
		dstData[ "connectState" ] = _connectState.bits;

		Dictionary<string, object> avoidanceEventsDataDic = new Dictionary<string, object>();
		// Avoided events are stored as a map from point id string to a list of event integers.
		foreach( var avoidanceEventDic in _avoidanceEvents ) {
			List<object> dataList = new List<object>();
			foreach( var avoidanceEventType in avoidanceEventDic.Value ) {
				dataList.Add( ( int )avoidanceEventType );
			}
			avoidanceEventsDataDic.Add( avoidanceEventDic.Key.ToString(), dataList );
		}
		dstData["avoidanceEvents"] = avoidanceEventsDataDic;

		// 情報共有情報
		dstData[ "infoExchangeCharaCode" ] = _infoExchangeCharaCode;
		dstData[ "infoExchangePointId" ] = _infoExchangePointId;
		dstData[ "startPointId" ] = _startPointId;
	}

	//! ローカルセーブとのデシリアライズ
	public void deserializeLocalSave( Dictionary<string, object> srcData ) {
		// カードの効果情報
		DataParser.parse<Dictionary<string, object>>( srcData, "cardSelectResult", ( Dictionary<string, object> saveCardSelectResult ) => {
			// カードの効果情報データが存在している場合データを作成
			if( saveCardSelectResult.Count > 0 ) {
				// An empty dictionary means no selection was saved; in that case the current
				// selection is left as it is rather than cleared.
				_cardSelectResult = new AbstractCardSelect.Result();
				_cardSelectResult.deserializeLocalSave( saveCardSelectResult );
			}
		} );
		// 移動先
		DataParser.parse<uint>( srcData, "step", ( uint saveStep ) => {
			_step = saveStep;
		} );
		DataParser.parse<uint>( srcData, "usedStep", ( uint saveUsedStep ) => {
			_usedStep = saveUsedStep;
		} );
		DataParser.parse<uint>( srcData, "stepMax", ( uint saveStepMax ) => {
			_stepMax = saveStepMax;
		} );
		DataParser.parse<uint>( srcData, "prevConnectStep", ( uint savePrevConnectStep ) => {
			_prevConnectStep = savePrevConnectStep;
		} );
		DataParser.parse<uint>( srcData, "prevConnectUsedStep", ( uint savePrevConnectUsedStep ) => {
			_prevConnectUsedStep = savePrevConnectUsedStep;
		} );
		// カード・アクション使用回数
		DataParser.parse<Dictionary<string, object>>( srcData, "cardUseCounterInDungeon", ( Dictionary<string, object> saveCardUseCounterInDungeon ) => {
			_cardUseCounterInDungeon.deserializeLocalSave( saveCardUseCounterInDungeon );
		} );
		DataParser.parse<Dictionary<string, object>>( srcData, "cardUseCounterInBattle", ( Dictionary<string, object> saveCardUseCounterInBattle ) => {
			_cardUseCounterInBattle.deserializeLocalSave( saveCardUseCounterInBattle );
		} );
		DataParser.parse<Dictionary<string, object>>( srcData, "actionCounterInDungeon", ( Dictionary<string, object> saveActionCounterInDungeon ) => {
			_actionCounterInDungeon.deserializeLocalSave( saveActionCounterInDungeon );
		} );
		// カードのエフェクト
		DataParser.parse<Dictionary<string, object>>( srcData, "effProc", ( Dictionary<string, object> saveEffectProc ) => {
			// EffectProc.serializeLocalSave writes an empty dictionary unless its card is a MOVE
			// card, so effects of other card types are not recreated from a local save.
			if( saveEffectProc.Count > 0 ) {
				_effProc = new EffectProc( saveEffectProc );
			}
		} );
		// 保存されたハンドカードのUIDを読み込み、
		// ハンドカード参照時に再生成する
		DataParser.parse<Dictionary<string, object>>( srcData, "handCards", ( Dictionary<string, object> saveHandCardsWithPosType ) => {
			// Loaded hand cards go only into _saveHandCards as UIDs; restoreSaveHandCards turns
			// them into PossessionCard objects on the next hand access.
			_saveHandCards.Clear();
			// ポジションタイプ別のハンドカード情報をパース
			foreach( KeyValuePair<string, object> saveHandCardsPosItem in saveHandCardsWithPosType ) {
				// ポジションタイプのキーを作成
				PossessionCard.TYPE posType = ( PossessionCard.TYPE )Convert.ChangeType( saveHandCardsPosItem.Key, typeof( int ) );
				if( !_saveHandCards.ContainsKey( posType ) ) {
					_saveHandCards.Add( posType, new Dictionary<MasterCard.TYPE, List<uint>>() );
				}
				// カードタイプ別のハンドカード情報をパース
				Dictionary<string, object> saveHandCardsWithCardType = ( Dictionary<string, object> )Convert.ChangeType( saveHandCardsPosItem.Value, typeof( Dictionary<string, object> ) );
				foreach( KeyValuePair<string, object> saveHandCardsWithCard in saveHandCardsWithCardType ) {
					// カードタイプのキーを作成
					MasterCard.TYPE cardType = ( MasterCard.TYPE )Convert.ChangeType( saveHandCardsWithCard.Key, typeof( int ) );
					if( !_saveHandCards[posType].ContainsKey( cardType ) ) {
						_saveHandCards[posType].Add( cardType, new List<uint>() );
					}
					// カードの情報をパース
					List<object> saveHandCards = ( List<object> )Convert.ChangeType( saveHandCardsWithCard.Value, typeof( List<object> ) );
					foreach( object saveHandCard in saveHandCards ) {
						// カードUIDの記録
						uint uid = ( uint )Convert.ChangeType( saveHandCard, typeof( uint ) );
						// A uid listed twice under one position and card type is kept once.
						if( _saveHandCards[posType][cardType].Contains( uid ) ) {
							continue;
						}
						_saveHandCards[posType][cardType].Add( uid );
					}
				}
			}
		} );
		// 応援者情報はコードのみしか保存していないので、現在のデッキに依存している。
		DataParser.parse<List<object>>( srcData, "assistPartyCharacters", ( List<object> saveAssistPartyCharacters ) => {
			_assistPartyCharacters.Clear();
			PlayerDriver pd = SingletonBase<DataManager>.getInstance().player;
			saveAssistPartyCharacters.ForEach( ( save ) => {
				// キャラクターコードからキャラクターを検索して応援者に設定する
				string characterCode = ( string )Convert.ChangeType( save, typeof( string ) );
				// Each code is resolved against the local player's characters; codes with no match
				// are skipped, so the restored list may be shorter than the saved one.
				Player me = pd.getMine();
				AbstractCharacter character = me.findCharacterByCode( characterCode );
				if( character == null ) {
					return;
				}
				_assistPartyCharacters.Add( character );
			});
		} );
		// 応援者の情報
		DataParser.parse<List<object>>( srcData, "assistCharacters", ( List<object> saveAssistCharacters ) => {
			_assistCharacters.Clear();
			saveAssistCharacters.ForEach( ( save ) => {
				// Each assist character is built as a RealPlayerCharacter created with 0 and then
				// filled from its saved info.
				RealPlayerCharacter character = new RealPlayerCharacter( 0 );
				Dictionary<string, object> saveCharacterInfo = save as Dictionary<string, object>;
				character.deserializeCharacterInfo( saveCharacterInfo );
				_assistCharacters.Add(character);
			});
		} );
		// バトル中遭遇時にスナップショットした再戦リスト
		DataParser.parse<Dictionary<string, object>>( srcData, "eliminators", ( Dictionary<string, object> saveEliminators ) => {
			// The snapshot is replaced, not merged.
			_saveEliminators.Clear();
			foreach( KeyValuePair<string, object> saveEliminator in saveEliminators ) {
				uint appearId = ( uint )Convert.ChangeType( saveEliminator.Key, typeof( uint ) );
				Dictionary<string, object> saveEliminatorInfo = ( Dictionary<string, object> )Convert.ChangeType( saveEliminator.Value, typeof( Dictionary<string, object> ) );

				// マスターエネミーデータからエリミを作成
				uint enemyId = 0;
				DataParser.parse<uint>( saveEliminatorInfo, "enemyId", ( uint saveValue ) => { enemyId = saveValue; } );
				// Entries without an enemyId, or with 0, are skipped and so are absent from the
				// restored snapshot.
				if( enemyId == 0 ) {
					continue;
				}
				// The master enemy record is cast to MasterEliminator, and the eliminator is built
				// with the saved appear id before its own state is loaded.
				MasterEliminator masterEliminator = ( MasterEliminator )SingletonBase<DataManager>.getInstance().masterEnemy.get( enemyId );
				Eliminator eliminator = new Eliminator( appearId, masterEliminator );
				eliminator.deserializeLocalSave( saveEliminatorInfo );
				_saveEliminators.Add( appearId, eliminator );
			}
		} );
		// 逃走したかどうか
		DataParser.parse<bool>( srcData, "isEscape", ( bool isEscape ) => { _isEscape = isEscape; } );


		// ミッション情報
		DataParser.parse<uint>( srcData, "missionId", ( uint saveValue ) => { _processingMissionUid = ( saveValue ); } );
		DataParser.parse<uint>( srcData, "subMissionId", ( uint saveValue ) => { _processingSubMissionUid = ( saveValue ); } );
		DataParser.parse<bool>( srcData, "isEntry", ( bool saveValue ) => { _isEntryProcessingMission = ( saveValue ); } );
		DataParser.parse<bool>( srcData, "isDispMissionStart", ( bool saveValue ) => {
			_isDispMissionStart = ( saveValue );
		}  );
		DataParser.parse<bool>( srcData, "isDispWarning", ( bool saveValue ) => {
			_isDispWarning = ( saveValue );
		} );

		// チュートリアルデータのスナップショットを持っているので、復元する
		DataParser.parse<Dictionary<string, object>>( srcData, "tutorialSaveData",
			( Dictionary<string, object> saveTutorialSaveData ) => {
				_tutorialSaveData.deserializeLocalSave( saveTutorialSaveData );
			} );
				
		DataParser.parse<uint>( srcData, "connectState", ( uint saveValue ) => {
			_connectState.clear();
			// The bit set is rebuilt from the saved mask.
			_connectState = new EnumBit32<PlayerDungeonPlay.SCENE_CONNECT_STATE>( saveValue );
		} );

		// 回避したポイントの保存データを復元する
		DataParser.parse<Dictionary<string, object>>( srcData, "avoidanceEvents", ( Dictionary<string, object>saveAvoidanceEvents ) => {
			// Events are re-added through addAvoidanceEvent, which creates the list for each point
			// and drops repeats.
			_avoidanceEvents.Clear();
			foreach( var avoidanceEvents in saveAvoidanceEvents ) {
				uint pointId = ( uint )System.Convert.ChangeType( avoidanceEvents.Key, typeof( uint ) );
				var avoidanceEventList = ( List<object>)System.Convert.ChangeType( avoidanceEvents.Value, typeof( List<object> ) );
				foreach( var avoidanceEventData in avoidanceEventList ) {
					int avoidanceEventType = ( int )System.Convert.ChangeType( avoidanceEventData, typeof( int ) );
					addAvoidanceEvent( pointId, ( GameMainPlayer.EVENT )avoidanceEventType );
				}
			}
		} );
		
		// 情報共有情報
		DataParser.parse<string>( srcData, "infoExchangeCharaCode", ( string saveValue ) => { _infoExchangeCharaCode = saveValue; } );
		DataParser.parse<uint>( srcData, "infoExchangePointId", ( uint saveValue ) => { _infoExchangePointId = saveValue; } );
		DataParser.parse<uint>( srcData, "startPointId", ( uint saveValue ) => { _startPointId = saveValue; } );
	}

	// メソッド --------------------------------------------------
	public void setBattle( EnemyBattle enemyBattle ) {
		_enemyBattle = enemyBattle;
	}
	// 戦闘終了時にバトル内容をクリアする
	public void clearBattle() {
		// After this, enemyBattle returns null until setBattle supplies a new battle.
		_enemyBattle = null;
	}
	/**
	 * ハンドカードの全情報を取得
	 * ポジションタイプ、カードタイプ、定位置保持数分のカード情報
	 */
	public Dictionary<PossessionCard.TYPE, Dictionary<MasterCard.TYPE, PossessionCard[]>> getHandCards() {
		// Pending saved UIDs are rebuilt first, so the returned map reflects a restored save;
		// callers get the live map and arrays, and writes through them change the hand directly.
		restoreSaveHandCards();
		return _handCards;
	}
	/** ハンドカードを取得 */
	public Dictionary<MasterCard.TYPE, PossessionCard[]> getHandCards( PossessionCard.TYPE posType ) {
		restoreSaveHandCards();
		// Checks that posType is a declared enum value before indexing the map.
		Sys.assert( Enum.IsDefined( typeof( PossessionCard.TYPE ), posType ), "pos type is invalid." + posType );
		return _handCards[posType];
	}
	/** ハンドカードを取得 */
	public PossessionCard[] getHandCards( PossessionCard.TYPE posType, MasterCard.TYPE cardType ) {
		restoreSaveHandCards();
		Sys.assert( Enum.IsDefined( typeof( PossessionCard.TYPE ), posType ), "pos type is invalid." + posType );
		Sys.assert( Enum.IsDefined( typeof( MasterCard.TYPE ), cardType ), "type is invalid." + cardType );
		return _handCards[posType][cardType];
	}
	/**
	 * ハンドカードを取得
	 * index 0からはじまる
	 */
	public PossessionCard getHandCard( PossessionCard.TYPE posType, MasterCard.TYPE cardType, uint index ) {
		restoreSaveHandCards();
		Sys.assert( Enum.IsDefined( typeof( PossessionCard.TYPE ), posType ), "pos type is invalid." + posType );
		Sys.assert( Enum.IsDefined( typeof( MasterCard.TYPE ), cardType ), "type is invalid." + cardType );
		Sys.assert( ( 0 <= index ) && ( index < HAND_CARD_COUNT_MAX ), "invalid hand card index. " + index );
		return _handCards[posType][cardType][index];
	}
	/** ハンドカードを取得 */
	public PossessionCard getHandCard( Card card ) {
		// Searches every position's slots for the card's master type and returns the first slot
		// whose uid matches, or null.
		if( card == null ) {
			return null;
		}

		// 同じuidのカードを探す
		foreach( KeyValuePair<PossessionCard.TYPE, Dictionary<MasterCard.TYPE, PossessionCard[]>> posItem in _handCards ) {
			for( uint i = 0; i < HAND_CARD_COUNT_MAX; i++ ) {
				PossessionCard posCard = posItem.Value[card.m.type][i];
				if( ( posCard == null ) ) {
					continue;
				}
				if( posCard.data.uid != card.uid ) {
					continue;
				}
				return posCard;
			}
		}
		return null;
	}

	/** カード選択を消去 */
	public void clearSelectedCard() {
		// Dropping the selection also resets step, stepMax and the last-connect counts and forgets
		// every avoided event at every point; usedStep is left untouched.
		_cardSelectResult = null;
		_step = 0;
		_stepMax = 0;
		_prevConnectStep = 0;
		_prevConnectUsedStep = 0;
		// 回避しているポイントをクリアする
		_avoidanceEvents.Clear();
	}
	
	// 移動歩数を初期化する
	public void initSteps( uint setStep, bool initUsedStep = true ) {
		// Example: initSteps(6) sets step, stepMax and prevConnectStep to 6 and, by default,
		// usedStep and prevConnectUsedStep to 0; passing false keeps the used counts.
		_step = _stepMax = _prevConnectStep = setStep;
		if( initUsedStep ) {
			_usedStep = 0;
			_prevConnectUsedStep = 0;
		}
	}

	// 全体の移動値が変わるときに使用する
	public void initDiffStep( uint setStep ) {
		// 移動歩数MAXとの差分を計算する
		uint diffStep = ( _stepMax > setStep ) ? ( _stepMax - setStep ) : ( setStep - _stepMax );
		bool isIncrease = ( setStep > _stepMax );
		_stepMax = setStep;
		_step = isIncrease ? ( _step + diffStep ) : ( _step - diffStep );
		_prevConnectStep = isIncrease ? ( _prevConnectStep + diffStep ) : ( _prevConnectStep - diffStep );
	}

	// 現在の発動情報
	public void setCardSelectResult( AbstractCardSelect.Result result ) {
		_cardSelectResult = result;
	}

	// 応援者の情報をクリア
	public void clearAssistPlayers() {
		_assistCharacters.Clear();
	}

	// 応援者の情報をセット
	public void addAssistPlayer( AbstractCharacter player ) {
		// At ASSIST_COUNT_MAX (10) further players are ignored without any error.
		if( _assistCharacters.Count >= ASSIST_COUNT_MAX ) {
			return;
		}
		_assistCharacters.Add( player );
	}

	// 応援者の情報を削除
	public void removeAssistPlayer( AbstractCharacter player ) {
		if( _assistCharacters.Count <= 0 ) {
			return;
		}
		// Removing a player that is not in the list does nothing.
		if( !_assistCharacters.Contains( player ) ) {
			return;
		}
		_assistCharacters.Remove( player );
	}

	// 応援者の情報を削除
	public void removeAssistPartyPlayer( AbstractCharacter player ) {
		if( _assistPartyCharacters.Count <= 0 ) {
			return;
		}
		if( !_assistPartyCharacters.Contains( player ) ) {
			return;
		}
		_assistPartyCharacters.Remove( player );
	}

	// ハンドカードをすべてクリアして、抽選しなおす
	public void reloadHandCards( GameSceneRoot scene, PossessionCard.TYPE posType, MasterCard.TYPE type, bool willShuffle ) {
		// UI表示しているカードを一時クリアして、再抽選する
		for( uint i = 0; i < HAND_CARD_COUNT_MAX; i++ ) {
			// All five slots are emptied first so reloadHandCard, which skips cards already in the
			// hand, draws from the full pool.
			removeHandCard( posType, type, i );
		}
		// Only the first cardCount slots are refilled; each draw excludes cards already placed, so
		// the refilled slots hold distinct cards while the pool has enough.
		uint cardCount = _getHandCardCount();
		for( uint i = 0; i < cardCount; i++ ) {
			reloadHandCard( scene, posType, type, i, willShuffle );
		}

		// With the default index 0, if every in-use slot is filled and none is effective, slot 0
		// is replaced by the struggle card.
		addStruggleCardWithCheck( scene, posType, type );
	}
	// ハンドカードをクリア
	public void removeHandCard( PossessionCard card ) {
		// Looks only in the card's own position and card type, matches by uid and clears the first
		// slot holding it.
		if( card == null ) {
			return;
		}
		// 同じuidのカードを探す
		for( uint i = 0; i < HAND_CARD_COUNT_MAX; i++ ) {
			PossessionCard posCard = getHandCard( card.posType, card.data.m.type, i );
			if( ( posCard == null ) ) {
				continue;
			}
			if( posCard.data.uid != card.data.uid ) {
				continue;
			}
			removeHandCard( card.posType, card.data.m.type, i );
			return;
		}
	}

	// ハンドカードをクリア
	public void removeHandCard( PossessionCard.TYPE posType, MasterCard.TYPE type, uint index ) {
		// Clearing is writing null through setHandCard, which rebuilds pending saved cards first.
		setHandCard( posType, type, index, null );
	}

	/**
	 * 空いているハンドカードスロットにカードを補充する
	 * セット数を超えるスロットのカードはクリアする
	 */
	public void reloadEmptyHandCard( GameSceneRoot scene, PossessionCard.TYPE posType, MasterCard.TYPE type ) {
		Sys.assert( Enum.IsDefined( typeof( MasterCard.TYPE ), type ), "type is invalid." + type );
		Sys.assert( Enum.IsDefined( typeof( PossessionCard.TYPE ), posType ), "type is invalid." + type );

		// 含むストラグルカードをすべて削除してから再セット
		removeStruggleCards( posType, type );

		// 現在の抽選済みハンドカード
		PossessionCard[] posCards = getHandCards( posType, type );

		// The in-use slot count is read once here and used by every step below.
		uint cardCount = _getHandCardCount();
		if( cardCount < HAND_CARD_COUNT_MAX ) {
			for( uint i = cardCount; i < HAND_CARD_COUNT_MAX; i++ ) {
				if( posCards[i] != null ) {
					continue;
				}
				// カードの空位置を探す
				for( uint j = 0; j < cardCount; j++ ) {
					if( posCards[j] != null ) {
						continue;
					}
					posCards[j] = posCards[i];
					break;
				}
			}
		}

		// セット数を超えるスロットのハンドカードをクリア
		for( uint i = cardCount; i < HAND_CARD_COUNT_MAX; i++ ) {
			// 残っていた場合はクリア
			if( posCards[i] == null ) {
				continue;
			}
			// Cards left in slots at or past cardCount are cleared; removeHandCard finds them by
			// uid in their own position and type. Example: cardCount 3 with cards in slots 3 and 4
			// leaves those two slots null.
			removeHandCard( posCards[i] );
		}

		// 空いているスロットにカードを補充する
		for( uint i = 0; i < cardCount; i++ ) {
			// Only empty in-use slots are drawn for, so cards already held keep their slots.
			if( _handCards[posType][type][i] != null ) {
				continue;
			}
			reloadHandCard( scene, posType, type, i );
		}

		// Struggle cards were removed at the start, so this check can place one again in the first
		// empty in-use slot or, if none is empty and nothing is effective, in slot 0.
		addStruggleCardWithCheck( scene, posType, type );
	}
	// カードを再セットして、ストラグルカードの挿入確認を行う
	public void reloadHandCardWithStruggleCardCheck( GameSceneRoot scene, PossessionCard.TYPE posType, MasterCard.TYPE type, int index ) {
		// The index is cast to uint, so INVALID_HAND_CARD_INDEX (-1) is rejected first; the same
		// index is the slot a struggle card may take when the hand is full and nothing in it is
		// effective.
		Sys.assert( index != INVALID_HAND_CARD_INDEX, "index is invalid." );
		reloadHandCard( scene, posType, type, ( uint )index );
		addStruggleCardWithCheck( scene, posType, type, index );
	}
	/**
	 * 抽選に残っていない・カード使用条件を満たすカードを探す
	 * @param posType ポジションタイプ（デッキ・クラスアビリティ）
	 * @param type カードの種類
	 * @param index 対象のハンドカードスロットINDEX
	 */
	public void reloadHandCard( GameSceneRoot scene, PossessionCard.TYPE posType, MasterCard.TYPE type, uint index, bool willShuffle = false ) {
		Sys.assert( Enum.IsDefined( typeof( MasterCard.TYPE ), type ), "type is invalid." + type );
		Sys.assert( Enum.IsDefined( typeof( PossessionCard.TYPE ), posType ), "psoType is invalid." + type );
		Sys.assert( ( 0 <= index ) && ( index < HAND_CARD_COUNT_MAX ), "invalid hand card index. " + index );

		// 残っているカードから抽選してハンドカードに与える
		PlayerCharacter playerDeck = SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter();
		List<PossessionCard> cards = new List<PossessionCard>();

		switch( posType ) {
		case PossessionCard.TYPE.DECK: cards = playerDeck.curDeck.getCards( type ); break;
		case PossessionCard.TYPE.CLASS: cards = playerDeck.classDeck.getCards( type ); break;
		case PossessionCard.TYPE.PRIZE: cards = playerDeck.getTempPosCards( type ); break;
		default:
			Sys.assert( false, "Unknown type." + posType );
			break;
		}

		// リストをシャッフルして当たりを引く
		PossessionCard lotCard = null;
		// Without shuffling, the first qualifying card in list order wins, so repeated draws
		// return the same card.
		if( willShuffle ) {
			cards.Shuffle();
		}

		// エフェクト発動の条件を満たすカードを選択する
		// ない場合は、用意されているカードから選択する
		PossessionCard backupCard = null;
		// Selection rule: skip cards still reloading, the selected card and cards already in this
		// hand; take the first remaining card whose effect can fire now, else the first remaining
		// card. Example: [A waiting, B not effective, C effective] yields C; if C were not
		// effective, B.
		foreach( PossessionCard card in cards ) {
			// リロード不可能な場合を除外
			if( card.reloadWait > 0 ) {
				continue;
			}
			// 選択中の発動カードは除外
			if( ( cardSelectResult != null )
				&& ( cardSelectResult.card != null )
				&& ( cardSelectResult.card.uid == card.data.uid )
			) {
				continue;
			}

			// すでにハンドカードに設定されている場合は、除外
			bool isSame = false;
			// The duplicate check is by uid within the same position and card type only.
			for( uint i = 0; i < HAND_CARD_COUNT_MAX; i++ ) {
				PossessionCard handCard = getHandCard( posType, type, i );
				if( ( handCard == null ) ) {
					continue;
				}
				if( handCard.data.uid != card.data.uid ) {
					continue;
				}
				// すでに設定されているハンドカードのuidとリロード用のuidが同じなら、除外
				isSame = true;
				break;
			}
			if( isSame ) {
				continue;
			}

			// 使用条件を満たすカードがあればそちらをハンドカードに設定する
			if( card.data.isEffective( scene, null ) ) {
				lotCard = card;
				break;
			}
			if( backupCard == null ) {
				backupCard = card;
			}
		}

		// 使用条件を満たすカードが見つからない場合は、
		// 条件を満たしていないカードを設定する
		if( lotCard == null ) {
			lotCard = backupCard;
		}

		// ハンドカードにセットする
		setHandCard( posType, type, index, lotCard );
	}
	// 受け取っている返獣を削除
	public void removeReceivedReply( uint replyId ) {
		_receivedReplys.Remove( replyId );
	}
	// 受け取っている返獣を削除して空にする
	public void clearReceivedReplys() {
		_receivedReplys.Clear();
	}
	// 受け取っている返獣を取得
	public Reply getReceivedReply( uint replyId ) {
		// Unknown ids fail the assert; each successful call also counts a GET_REPLY action, so
		// getReceivedReplys reads replies without counting.
		Sys.assert( _receivedReplys.ContainsKey( replyId ), "unknown replyId. " + replyId );
		// 返獣の取得をアクションとしてカウントする
		actionCounterInDungeon.countUp( ActionCounter.TYPE.GET_REPLY );
		return ( Reply )_receivedReplys[replyId];
	}
	// 受け取っている返獣すべてを取得
	public List<Reply> getReceivedReplys() {
		List<Reply> replys = new List<Reply>();
		// Returns a new list, so callers can remove replies from the Hashtable while iterating the
		// result.
		foreach( Reply reply in _receivedReplys.Values ) {
			replys.Add( reply );
		}
		return replys;
	}
	// 指定キャラクターから受け取っている返獣すべてを取得
	public List<Reply> getReceivedReplys( AbstractCharacter character ) {
		List<Reply> replys = new List<Reply>();
		foreach( Reply reply in _receivedReplys.Values ) {
			// Matches by characterCode, not by object reference.
			if( reply.character.characterCode != character.characterCode ) {
				continue;
			}
			replys.Add( reply );
		}
		return replys;
	}
	/** 受け取り済みの遺産かどうか */
	public bool isReceivedHeritage( uint heritageId ) {
		// Heritage ids come only from the server's receivedDungeonHeritageIds section.
		return _receivedHeritageIds.Contains( heritageId );
	}

	/** ハンドカードINDEXを取得する */
	public int getHandCardIndex( Card card ) {
		// Returns only the slot index, not the position it was found in; positions are searched in
		// dictionary order using the card's master type and the first uid match wins, or -1 when
		// absent.
		foreach( KeyValuePair<PossessionCard.TYPE, Dictionary<MasterCard.TYPE, PossessionCard[]>> posItem in _handCards ) {
			for( uint handCardIndex = 0; handCardIndex < HAND_CARD_COUNT_MAX; handCardIndex++ ) {
				PossessionCard posCard = getHandCard( posItem.Key, card.m.type, handCardIndex );
				if( ( posCard == null ) ) {
					continue;
				}
				if( posCard.data.uid != card.uid ) {
					continue;
				}
				return ( int )handCardIndex;
			}
		}
		return INVALID_HAND_CARD_INDEX;
	}
	
	// ハンドカードすべてにリロード停止回数を加算する
	public void addNextReloadOffHandCard( uint count ) {
		// Adds to every non-null card in every position and card type, struggle cards in the hand
		// included.
		foreach( KeyValuePair<PossessionCard.TYPE, Dictionary<MasterCard.TYPE, PossessionCard[]>> posItem in _handCards ) {
			foreach( KeyValuePair<MasterCard.TYPE, PossessionCard[]> item in posItem.Value ) {
				foreach( PossessionCard posCard in item.Value ) {
					if( posCard == null ) {
						continue;
					}
					posCard.addNextReloadOff( count );
				}
			}
		}
	}

	// カード効果の処理情報を作成する
	public void createEffectProc( AbstractCardSelect.Result result ) {
		// Only one effect can be in progress: a call while one exists is ignored, so
		// deleteEffectProc must run before another can start.
		if( _effProc != null ) {
			return;
		}
		_effProc = new EffectProc( result );
	}

	// カード効果の処理を終了
	public void deleteEffectProc() {
		_effProc = null;
	}

	// 応援者の情報を初期化
	public void initAssistPartyCharacters() {
		// Every enabled character of the local player except the current one, compared by
		// characterCode, becomes a possible assist.
		_assistPartyCharacters.Clear();
		Player mine = SingletonBase<DataManager>.getInstance().player.getMine();
		PlayerCharacter playerCharacter = mine.getCurrentPlayerCharacter();
		List<AbstractCharacter> characters = mine.getEnableCharacters();

		foreach( AbstractCharacter character in characters ) {
			// 自分は除く
			if( playerCharacter.characterCode.Equals( character.characterCode ) ) {
				continue;
			}
			_assistPartyCharacters.Add( character );
		}
	}

	// プレイヤー共通のストラグルカードを作成
	public PossessionCard createStruggleCard( MasterCard.TYPE type ) {
		// Each call wraps the player's unique struggle card in a new PossessionCard of DECK
		// position, so struggle cards in the hand are compared by uid, never by reference.
		Card card = getStruggleCard( type );
		return new PossessionCard( card, PossessionCard.TYPE.DECK );
	}

	/** ハンドカードの中からストラグルカードを取得する */ 
	public PossessionCard getHandStruggleCard( MasterCard.TYPE type ) {
		// Looks up the hand by the struggle card's uid and master type; returns null when no slot
		// holds it.
		Card card = getStruggleCard( type );
		return getHandCard( card );
	}

	// バトル前スナップショット：エネミー情報を追加
	public void addSaveEliminator( Eliminator eliminator ) {
		// 登録済みなら上書きする
		if( !_saveEliminators.ContainsKey( eliminator.appearId ) ) {
			// Keyed by appearId; an eliminator with an appear id already present replaces the
			// earlier one.
			_saveEliminators.Add( eliminator.appearId, eliminator );
			return;
		}
		_saveEliminators[eliminator.appearId] = eliminator;
	}

	// バトル前スナップショット：エネミー情報を削除
	public void removeSaveEliminator( Eliminator eliminator ) {
		// Removing an appear id that is not in the snapshot does nothing.
		if( !_saveEliminators.ContainsKey( eliminator.appearId ) ) {
			return;
		}
		_saveEliminators.Remove( eliminator.appearId );
	}

	// バトル前スナップショット：エネミー情報をすべて削除
	public void clearSaveEliminators() {
		_saveEliminators.Clear();
	}

	// 逃走を開始する
	public void startEscape() {
		// Escape only turns on here; within this class only a local load can set it back to false.
		if( _isEscape ) {
			return;
		}
		_isEscape = true;
	}

	/** チュートリアルが一時停止するときに保存に保存するデータを初期化 */
	public void clearTutorialSaveData() {
		// A fresh instance is used because TutorialSaveData.deserializeLocalSave merges into its
		// lists instead of clearing them.
		_tutorialSaveData = new TutorialSaveData();
	}

	/** フロアが変わる時にダンジョンのデータをクリアする */
	public void clearDataWhenMoveNextFloor() {
		// Resets the selection, step counts and avoided events via clearSelectedCard, then the
		// tutorial pause data; the connect state and start point are cleared separately by
		// clearDataWhenMoveNextFloorConnect.
		clearSelectedCard();
		clearTutorialSaveData();
	}
	
	/** フロアが変わる時に接続状態と開始地点をクリアする */
	public void clearDataWhenMoveNextFloorConnect() {
		_connectState.clear();
		// Zero marks no start point, which lets setStartPointId record the next one.
		_startPointId = 0;
	}

	/**
	 * キャラクターのコンディションのスナップショットを取っておく。
	 */
	public void setPlayerConditionSnapShot( PlayerCharacter character ) {
		// コンディションのスナップショットを取る
		_conditionSnapShot = new ConditionSnapShot( character );
	}

	/// <summary>
	/// Null until setPlayerConditionSnapShot has run; the diff methods below return empty lists in
	/// that case.
	/// </summary>
	public ConditionSnapShot getPlayerConditionSnapShot() {
		return _conditionSnapShot;
	}

	/** スナップショットから追加・変化した状態異常を取得する */
	public List<AbstractUnit.ConditionParam> getAddedConditions( PlayerCharacter character ) {
		List<AbstractUnit.ConditionParam> conditionList = new List<AbstractUnit.ConditionParam>();
		if( _conditionSnapShot == null ) {
			return conditionList;
		}

		AbstractUnit.Conditions dungeonPlayConditions = _conditionSnapShot.conditions;
		List<AbstractUnit.ConditionParam> characterConditions = character.getConditionParams();
		// A current condition is reported when the snapshot lacks its type or its turnMax or
		// restTurn differs. Example: the snapshot holds a condition with restTurn 3 and the
		// character now shows 2 for that type; it is returned as added.
		foreach( AbstractUnit.ConditionParam characterCondition in characterConditions ) {
			if( dungeonPlayConditions.ContainsKey( characterCondition.type )
				&& ( dungeonPlayConditions[characterCondition.type].turnMax == characterCondition.turnMax )
				&& ( dungeonPlayConditions[characterCondition.type].restTurn == characterCondition.restTurn ) ) {
				continue;
			}
			conditionList.Add( characterCondition );
		}
		return conditionList;
	}

	/** スナップショットの時点から減った・変化した状態異常を取得する */
	public List<AbstractUnit.ConditionParam> getDecreasedConditions( PlayerCharacter character ) {
		List<AbstractUnit.ConditionParam> conditionList = new List<AbstractUnit.ConditionParam>();
		if( _conditionSnapShot == null ) {
			return conditionList;
		}

		AbstractUnit.Conditions dungeonPlayConditions = _conditionSnapShot.conditions;
		// Walks the snapshot rather than the character and returns the snapshot's entries, with
		// their old values, for types now gone or whose restTurn changed.
		foreach( AbstractUnit.ConditionParam dungeonPlayCondition in dungeonPlayConditions.Values ) {
			if( character.isCondition( dungeonPlayCondition.type ) ) {
				AbstractUnit.ConditionParam characterCondition = character.getConditionParam( dungeonPlayCondition.type );
				if( characterCondition.restTurn == dungeonPlayCondition.restTurn ) {
					continue;
				}
			}
			conditionList.Add( dungeonPlayCondition );
		}
		return conditionList;
	}

	/** スナップショットの時点から減った・変わった状態異常を取得する */
	public List<AbstractUnit.ConditionParam> getDiffConditions( PlayerCharacter character ) {
		List<AbstractUnit.ConditionParam> conditionList = new List<AbstractUnit.ConditionParam>();
		if( _conditionSnapShot == null ) {
			return conditionList;
		}

		AbstractUnit.Conditions dungeonPlayConditions = _conditionSnapShot.conditions;
		// Uses the same rule as getDecreasedConditions: a snapshot entry is returned when its type
		// is gone or its restTurn differs.
		foreach( AbstractUnit.ConditionParam dungeonPlayCondition in dungeonPlayConditions.Values ) {
			if( character.isCondition( dungeonPlayCondition.type ) ) {
				AbstractUnit.ConditionParam characterCondition = character.getConditionParam( dungeonPlayCondition.type );
				if( characterCondition.restTurn == dungeonPlayCondition.restTurn ) {
					continue;
				}
			}
			conditionList.Add( dungeonPlayCondition );
		}
		return conditionList;
	}

	/** スナップショットから追加された属性耐性を取得する */
	public List<AbstractUnit.AttrParam> getAddedAttrs( PlayerCharacter character ) {
		List<AbstractUnit.AttrParam> attrList = new List<AbstractUnit.AttrParam>();
		if( _conditionSnapShot == null ) {
			return attrList;
		}

		var dungeonPlayConditions = _conditionSnapShot.attrs;
		List<AbstractUnit.AttrParam> characterAttrs = character.getTmpAttrTolerances();
		// Only turnMax is compared for attributes, so a change in remaining turns alone is not
		// reported as added.
		foreach( AbstractUnit.AttrParam characterAttr in characterAttrs ) {
			if( dungeonPlayConditions.ContainsKey( characterAttr.attr )
				&& ( dungeonPlayConditions[characterAttr.attr].turnMax == characterAttr.turnMax ) ) {
				continue;
			}
			attrList.Add( characterAttr );
		}
		return attrList;
	}

	/** スナップショットの時点から変化した属性耐性を取得する */
	public List<AbstractUnit.AttrParam> getDecreasedAttrs( PlayerCharacter character ) {
		List<AbstractUnit.AttrParam> attrList = new List<AbstractUnit.AttrParam>();
		if( _conditionSnapShot == null ) {
			return attrList;
		}

		var dungeonPlayConditions = _conditionSnapShot.attrs;
		foreach( AbstractUnit.AttrParam dungeonPlayAttr in dungeonPlayConditions.Values ) {
			// Compares restTurn with the character's current parameter for the same attribute and
			// returns the snapshot entry when they differ.
			AbstractUnit.AttrParam characterAttr = character.getAttrParam( dungeonPlayAttr.attr );
			if( characterAttr.restTurn == dungeonPlayAttr.restTurn ) {
				continue;
			}
			attrList.Add( dungeonPlayAttr );
		}
		return attrList;
	}

	/** チュートリアル用ハンドカード入替 */
	public void setTutorialHandCard( PossessionCard posCard ) {
		// If the card is in the hand it is swapped into slot 0 and the card from slot 0 takes its
		// old slot; otherwise slot 0 is overwritten and its previous card is dropped.
		int index = getHandCardIndex( posCard.data );
		if( index != INVALID_HAND_CARD_INDEX ) {
			// カードが手札にあるとき、スワップさせて先頭に表示する
			switchHandCard( posCard.posType, posCard.data.m.type, 0, ( uint )index );
		} else {
			// カードが手札にないとき、先頭に設定する
			setHandCard( posCard.posType, posCard.data.m.type, 0, posCard );
		}
	}

	/** チュートリアル用に先頭以外のハンドカードを削除 */
	public void tutorialRemoveHandCard( MasterCard.TYPE cardType ) {
		// Slot 0 is kept and slots 1 to 4 of the DECK hand for that card type are emptied.
		for( int i = 1; i < HAND_CARD_COUNT_MAX; i++ ) {
			removeHandCard( PossessionCard.TYPE.DECK, cardType, ( uint )i );
		}
	}

	/** 指定したポイントで回避しているイベントがあるかどうか */
	public bool isExistAvoidanceEvent( uint pointId ) {
		return _avoidanceEvents.ContainsKey( pointId );
	}

	/** 指定したポイントで指定したイベントを回避しているかどうか */
	public bool isAvoidEvent( uint pointId, GameMainPlayer.EVENT avoidEvent ) {
		if( !_avoidanceEvents.ContainsKey( pointId ) ) {
			return false;
		}
		List<GameMainPlayer.EVENT> avoidEvents = _avoidanceEvents[pointId];
		return avoidEvents.Contains( avoidEvent );
	}

	/** 回避イベントを追加する */
	public void addAvoidanceEvent( uint pointId, GameMainPlayer.EVENT avoidEvent ) {
		// The list for a point is created on first use; an event already listed is not added
		// twice, so repeated saving and loading does not grow the lists.
		if( !_avoidanceEvents.ContainsKey( pointId ) ) {
			// リストがないので追加
			_avoidanceEvents.Add( pointId, new List<GameMainPlayer.EVENT>() );
		}

		List<GameMainPlayer.EVENT> avoidEvents = _avoidanceEvents[pointId];
		if( avoidEvents.Contains( avoidEvent ) ) {
			// 追加済み
			return;
		}

		avoidEvents.Add( avoidEvent );
	}

	// シーンを進められる状態なのかを取得する
	public bool isAlreadyConnect( SCENE_CONNECT_STATE connect ) {
		// States are flags in a 32-bit set, so several can be up at once; they stay up until
		// clearAlreadyConnect or clearDataWhenMoveNextFloorConnect.
		return _connectState.isUp( connect );
	}
	
	// シーンを進められる状態を設定する
	public void setAlreadyConnect( SCENE_CONNECT_STATE connect ) {
		_connectState.up( connect );
	}
	
	// シーンを進められる状態をクリアする
	public void clearAlreadyConnect() {
		_connectState.clear();
	}
	
	/**
	 * ターン内の使用カードの使用回数の計測
	 */
	public void incCardUseCountInTurn( MasterCard.TYPE type ) {
		// The key check only matters for a value outside the declared enum, since the constructor
		// seeds every declared type.
		if( !_cardUseCountInTurn.ContainsKey( type ) ) {
			return;
		}
		_cardUseCountInTurn[type]++;
	}

	/**
	 * 開始地点ポイントIDを設定
	 */
	public void setStartPointId( uint setStartPointId ) {
		// Only the first point after a reset is kept; later calls are ignored until
		// clearDataWhenMoveNextFloorConnect sets it back to 0.
		if( _startPointId != 0 ) {
			return;
		}
		_startPointId = setStartPointId;
	}
	
	/** ハンドカードにバーストカードが存在しているかを取得 */
	public bool isExistBurstCardInHandCard() {
		// Only the DECK battle hand is scanned; a slot whose master card is not a MasterBattleCard
		// is ignored.
		PossessionCard[] cards = getHandCards( PossessionCard.TYPE.DECK, MasterCard.TYPE.BATTLE );
		foreach( PossessionCard posCard in cards ) {
			if( posCard == null ) {
				continue;
			}
			MasterBattleCard masterCard = posCard.data.m as MasterBattleCard;
			if( ( masterCard == null )
				|| ( masterCard.battleCardType != MasterBattleCard.BATTLE_CARD_TYPE.BURST ) ) {
				continue;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Maps MOVE to the action struggle uid and BATTLE to the battle struggle uid and fetches that
	/// unique card from the local player; any other type leaves struggle null and fails the assert.
	/// </summary>
	private Card getStruggleCard( MasterCard.TYPE type ) {
		DataManager dm = SingletonBase<DataManager>.getInstance();

		Player me = dm.player.getMine();
		Card struggle = null;
		switch( type ) {
		case MasterCard.TYPE.MOVE: struggle = me.getUniqueCard( ACTION_STRUGGLE_CARD_UID ); break;
		case MasterCard.TYPE.BATTLE: struggle = me.getUniqueCard( BATTLE_STRUGGLE_CARD_UID ); break;
		}
		Sys.assert( struggle != null, "unknown struggle card type. " + type );
		return struggle;
	}
	/// <summary>
	/// Struggle cards go only into the DECK MOVE and DECK BATTLE hands. If the hand already holds
	/// one, nothing changes. If a slot below the set count is empty, the first such slot gets it.
	/// If no slot is empty and no card in the hand is effective, slot `index` is overwritten with
	/// it.
	/// </summary>
	private void addStruggleCardWithCheck( GameSceneRoot scene, PossessionCard.TYPE posType, MasterCard.TYPE type, int index = 0 ) {
		// ストラグルカードはデッキのアクション・バトルにのみ挿入する
		if( ( ( type != MasterCard.TYPE.MOVE ) && ( type != MasterCard.TYPE.BATTLE ) ) || ( posType != PossessionCard.TYPE.DECK ) ) {
			return;
		}

		PossessionCard struggleCard = createStruggleCard( type );

		// 空いているハンドカードスロットを探す
		int useableHandCardIndex = INVALID_HAND_CARD_INDEX;
		uint cardCount = _getHandCardCount();
		// ハンドカードに有効なカードがあるかどうか
		bool hasEffectiveCard = false;
		// Only slots below cardCount are inspected. Example: cardCount 3 with slots [X, null, Y]
		// puts the struggle card in slot 1; slots [X, Y, Z] with none effective put it in slot
		// index instead.
		for( uint j = 0; j < cardCount; j++ ) {
			PossessionCard posCard = getHandCard( posType, type, j );
			if( posCard == null ) {
				if( useableHandCardIndex < 0 ) {
					// 空いている先頭のハンドカードスロットを記録しておく
					useableHandCardIndex = ( int )j;
				}
				continue;
			}
			// A struggle card already in an in-use slot ends the method before any slot is chosen.
			if( posCard.data.uid == struggleCard.data.uid ) {
				// 含まれていたらストラグルカードを挿入しない
				return;
			}
			// Effectiveness is checked on every in-use card, so one effective card anywhere
			// prevents the overwrite.
			if( posCard.data.isEffective( scene, null ) ) {
				hasEffectiveCard = true;
			}
		}
		// An empty slot takes priority; the caller's index is overwritten only when every in-use
		// slot is filled and none is effective.
		if( useableHandCardIndex >= 0 ) {
			// ハンドカードスロットに空白があれば、ストラグルカードを挿入
			setHandCard( posType, type, ( uint )useableHandCardIndex, struggleCard );
		} else if( !hasEffectiveCard ) {
			// 有効なカードがないため、ストラグルカードを挿入
			setHandCard( posType, type, ( uint )index, struggleCard );
		}
	}
	private void removeStruggleCards( PossessionCard.TYPE posType, MasterCard.TYPE type ) {
		// ストラグルカードはデッキのアクション・バトルにのみ挿入される
		if( ( ( type != MasterCard.TYPE.MOVE ) && ( type != MasterCard.TYPE.BATTLE ) ) || ( posType != PossessionCard.TYPE.DECK ) ) {
			return;
		}
		// All five slots, including those past the in-use count, are checked and each struggle
		// card found is cleared.
		PossessionCard struggleCard = createStruggleCard( type );
		for( uint i = 0; i < HAND_CARD_COUNT_MAX; i++ ) {
			PossessionCard posCard = getHandCard( posType, type, i );
			if( ( posCard == null ) || ( posCard.data.uid != struggleCard.data.uid ) ) {
				continue;
			}
			removeHandCard( posType, type, i );
		}
	}
	/// <summary>
	/// Every single-slot write goes through here, so pending saved cards are rebuilt before the
	/// slot changes; the rebuild replaces the whole map and would otherwise discard the write.
	/// </summary>
	private void setHandCard( PossessionCard.TYPE posType, MasterCard.TYPE cardType, uint index, PossessionCard setCard ) {
		restoreSaveHandCards();
		Sys.assert( Enum.IsDefined( typeof( PossessionCard.TYPE ), posType ), "pos type is invalid." + posType );
		Sys.assert( Enum.IsDefined( typeof( MasterCard.TYPE ), cardType ), "type is invalid." + cardType );
		Sys.assert( ( 0 <= index ) && ( index < HAND_CARD_COUNT_MAX ), "invalid hand card index. " + index );
		_handCards[posType][cardType][index] = setCard;
	}
	/// <summary>
	/// Swaps two slots of one hand; equal indices return before any restore or assert.
	/// </summary>
	private void switchHandCard( PossessionCard.TYPE posType, MasterCard.TYPE cardType, uint index1, uint index2 ) {
		if( index1 == index2 ) {
			return;
		}
		restoreSaveHandCards();
		Sys.assert( Enum.IsDefined( typeof( PossessionCard.TYPE ), posType ), "pos type is invalid." + posType );
		Sys.assert( Enum.IsDefined( typeof( MasterCard.TYPE ), cardType ), "type is invalid." + cardType );
		Sys.assert( ( 0 <= index1 ) && ( index1 < HAND_CARD_COUNT_MAX ), "invalid hand card index. " + index1 );
		Sys.assert( ( 0 <= index2 ) && ( index2 < HAND_CARD_COUNT_MAX ), "invalid hand card index. " + index2 );
		PossessionCard buffCard = _handCards[posType][cardType][index1];
		PossessionCard setCard  = _handCards[posType][cardType][index2];
		_handCards[posType][cardType][index1] = setCard;
		_handCards[posType][cardType][index2] = buffCard;
	}
	/// <summary>
	/// Rebuilds the hand from UIDs loaded by deserializeLocalSave on first access and then clears
	/// them, so it runs once per load. The whole map is replaced and holds only the position and
	/// card type pairs that were saved.
	/// </summary>
	private void restoreSaveHandCards() {
		if( _saveHandCards.Count > 0 ) {
			_handCards = new Dictionary<PossessionCard.TYPE, Dictionary<MasterCard.TYPE, PossessionCard[]>>();
			PlayerCharacter playerCharacter = SingletonBase<DataManager>.getInstance()
				.player.getMine().getCurrentPlayerCharacter();

			// 保存したUIDから、空白を詰めてハンドカードを再度作成する
			foreach( KeyValuePair<PossessionCard.TYPE, Dictionary<MasterCard.TYPE, List<uint>>> saveHandCardsItemWithCardType in _saveHandCards ) {
				PossessionCard.TYPE posType = saveHandCardsItemWithCardType.Key;
				if( !_handCards.ContainsKey( posType ) ) {
					_handCards.Add( posType, new Dictionary<MasterCard.TYPE, PossessionCard[]>() );
				}
				foreach( KeyValuePair<MasterCard.TYPE, List<uint>> saveHandCardsItem in saveHandCardsItemWithCardType.Value ) {
					MasterCard.TYPE cardType = saveHandCardsItem.Key;
					if( !_handCards[posType].ContainsKey( cardType ) ) {
						// ハンドカードがセットされていないスロット分はnullで初期化
						_handCards[posType].Add( cardType, new PossessionCard[HAND_CARD_COUNT_MAX] );
					}
					// ストラグルカード以外を入れる
					List<PossessionCard> saveHandCards = new List<PossessionCard>();
					foreach( uint saveHandCard in saveHandCardsItem.Value ) {
						// Struggle uids are skipped; a struggle card comes back only through
						// addStruggleCardWithCheck.
						if( isStruggleCard( saveHandCard ) ) {
							continue;
						}
						// Each uid is resolved against the current character's deck for its
						// position; uids no longer present are dropped.
						switch( posType ) {
							case PossessionCard.TYPE.DECK:
								if( playerCharacter.curDeck.isExistCard( saveHandCard ) ) {
									saveHandCards.Add( playerCharacter.curDeck.getCard( saveHandCard ) );
								}
								break;
							case PossessionCard.TYPE.PRIZE:
								if( playerCharacter.isExistTempCard( saveHandCard ) ) {
									saveHandCards.Add( playerCharacter.getTempPosCard( playerCharacter.getTempCard( saveHandCard ) ) );
								}
								break;
							case PossessionCard.TYPE.CLASS:
								if( playerCharacter.classDeck.isExistCard( saveHandCard ) ) {
									saveHandCards.Add( playerCharacter.classDeck.getCard( saveHandCard ) );
								}
								break;
							default:
								Sys.assert( false, "Unknown pos type." + posType );
								break;
						}
					}
					// Cards still reloading are dropped and the rest are packed from slot 0.
					// Example: saved DECK MOVE uids [1, 10, 11, 12], where 1 is the action
					// struggle uid, 11 is reloading and 12 has left the deck, give slots [10,
					// null, null, null, null].
					int handCardIndex = 0;
					foreach( PossessionCard saveHandCard in saveHandCards ) {
						if( saveHandCard.isReloading ) {
							continue;
						}
						_handCards[posType][cardType][handCardIndex] = saveHandCard;
						handCardIndex++;
					}
				}
			}
			// 再生成が済んだので保存データは破棄する
			_saveHandCards.Clear();
		}
	}


	/// <summary>
	/// Struggle cards are recognised by the two fixed uids, whatever the card type.
	/// </summary>
	private bool isStruggleCard( uint uid ) {
		if( uid == ACTION_STRUGGLE_CARD_UID || uid == BATTLE_STRUGGLE_CARD_UID ) {
			return true;
		}
		return false;
	}

	// サブクラス ------------------------------------------------
	// カード効果
	public class EffectProc : ILocalSaveData, IServerSaveData {
		/** カード */
		private Card _card;
		/** 効果 */
		private MasterCard.Effect[] _effects;
		/** 目標 */
		private CardFunc.Target _target;
		/** 発動中のエフェクトindex */
		private int _effectIndex = 0;
		/** 現在地点からの計算かどうか */
		private bool _currentPointCheck;
		/** 経路移動後のＨＰ変化 */
		private uint _afterMoveHp;
		/** スキル移動用のルート情報 */
		private List<uint> _movePointIds = new List<uint>();
		/** 移動済み歩数 */
		private uint _moveStep;

		// プロパティ --------------------------------------------
		/** 目標 */
		public CardFunc.Target target { get { return _target; } }
		/** 発動する効果の数値 */
		public string[] values {
			get {
				// Without a card the raw values of the current effect are used; with one, the card
				// supplies the values for that effect.
				return ( _card == null ) ? effects[_effectIndex].values : card.getEffectValues( effects[_effectIndex] );
			}
		}
		/** ルート */
		public List<uint> movePointIds { get { return _movePointIds; } }
		/** 現在地点からの計算かどうか */
		public bool currentPointCheck { get { return _currentPointCheck; } set { _currentPointCheck = value; } }
		/** 経路移動後のＨＰ変化 */
		public uint afterMoveHp { get { return _afterMoveHp; } set { _afterMoveHp = value; } }
		/** 移動済み歩数 */
		public uint moveStep { get { return _moveStep; } set { _moveStep = value; } }
		/** カード */
		public Card card { get { return _card; } }
		/** カードの効果 */
		public MasterCard.Effect[] effects {
			get {
				// Effects are taken from the card's master data on first read when no constructor
				// has set them.
				if( _effects == null ) {
					_effects = card.m.effects.ToArray();
				}
				return _effects;
			}
		}
		
		// メソッド ---------------------------------------------
		/** コンストラクタ */
		public EffectProc( AbstractCardSelect.Result select ) : base() {
			// A null moveRoute becomes an empty list, so the target is always given a route list.
			Sys.assert( select != null, "select is null." );
			_card = select.card;
			_effects = select.effects.ToArray();
			// 目標
			_target = new CardFunc.Target(
				select.points,
				select.units,
				( select.moveRoute != null ) ? select.moveRoute : new List<uint>(),
				select.routes
			);
		}
		/// <summary>
		/// Builds an effect that has no card, from explicit effects and an explicit target.
		/// </summary>
		public EffectProc( List<MasterCard.Effect> procEffects, CardFunc.Target procTarget ) {
			Sys.assert( procEffects != null, "proc effects is null." );
			Sys.assert( procTarget != null, "proc target is null." );
			_effects = procEffects.ToArray();
			_target = procTarget;
		}
		public EffectProc( Dictionary<string, object> data ) {
			// After a local load the calculation is flagged to start from the current point; the
			// card itself is not part of the local save.
			deserializeLocalSave( data );
			_currentPointCheck = true;
		}

		//! サーバセーブデータとのデシリアライズ
		public void deserializeServerSave( Dictionary<string, object> data ) {
			// デシリアライズ元データにカード情報が存在していない場合、カードはなし
			DataManager dm = SingletonBase<DataManager>.getInstance();
			MasterCardDriver mcd = dm.masterCard;
			// The card is reset first, so a payload without a card section leaves the effect with
			// no card.
			_card = null;
			DataParser.parse<Dictionary<string, object>>( data, "card", ( Dictionary<string, object> cardSave ) => {
				// カードのbase情報作成
				uint cardUid = DataParser.parse<uint>( cardSave, "uid" );
				uint cardId = DataParser.parse<uint>( cardSave, "cardId" );
				MasterCard masterCard = mcd.get( cardId );
				Card card = CardFactory.create( cardUid, masterCard, null );
				// The class type callback is set on the new card before its saved data is applied.
				card.setGetCurrentClassTypeIdCb( dm.player.getMine().getCurrentCharacterClassTypeId );
				// カードデータをデシリアライズ
				card.deserializeServerSave( cardSave );
				_card = card;
			} );
		}

		//! ローカルセーブとのシリアライズ
		public void serializeLocalSave( Dictionary<string, object> dstData ) {
			// The dictionary is emptied first, so an effect with no card or a non-MOVE card is
			// saved as an empty dictionary, which the outer deserializeLocalSave treats as no
			// effect.
			dstData.Clear();
			// カードが渡されていない処理では、作成しません
			if( card == null ) {
				return;
			}
			// アクションカード以外では、作成しません
			if( card.m.type != MasterCard.TYPE.MOVE ) {
				return;
			}
			// 目標
			LocalSaveDataManager.serializeChild( dstData, "target", _target );
			dstData[ "effectIndex" ] = _effectIndex;
		}

		//! ローカルセーブとのデシリアライズ
		public void deserializeLocalSave( Dictionary<string, object> srcData ) {
			// 目標
			DataParser.parse<Dictionary<string, object>>( srcData, "target", ( Dictionary<string, object> saveTarget ) => {
				// The target is created empty and then filled from the save; without a target
				// section _target stays unset.
				_target = new CardFunc.Target( null, null, null, null );
				_target.deserializeLocalSave( saveTarget );
			} );
			// 効果のインデックス
			DataParser.parse<int>( srcData, "effectIndex", ( int saveEffectIndex ) => {
				_effectIndex = saveEffectIndex;
			} );
		}

		// 次の効果に進める
		public bool moveNextEffect() {
			// Stops at the last effect without moving the index. Example: with 3 effects the index
			// goes 0, 1, 2 and the next call returns false.
			if( ( _effectIndex + 1 ) >= effects.Length ) {
				return false;
			}
			_effectIndex++;
			return true;
		}
		// 現在の効果を取得
		public MasterCard.Effect getCurrentEffect() {
			return effects[_effectIndex];
		}
	}

	// カードでの結果
	public class CardResult : IServerSaveData {
		/** グループ番号 */
		private uint _groupNo;
		/** 発生したデバフ状態異常のタイプ */
		private uint _occurDebuffType;

		public CardResult() {}

		public uint groupNo { get { return _groupNo; } }
		public uint occurDebuffType { get { return _occurDebuffType; } }

		//! サーバセーブデータとのデシリアライズ
		public void deserializeServerSave( Dictionary<string, object> data ) {
			DataParser.parse<uint>( data, "groupNo", ( uint groupNo ) => {
				_groupNo = groupNo;
			} );
			DataParser.parse<uint>( data, "occurDebuffType", ( uint occurDebuffType ) => {
				_occurDebuffType = occurDebuffType;
			} );
		}
	}

	//! チュートリアルが一時停止するときに保存に保存するデータ
	public class TutorialSaveData : ILocalSaveData {
		/** 直近で使ったカードUID */
		private uint						_usedCardId;
		/** チュートリアル対象キャラクターコード */
		private List<string>				_targetCharaCodes = new List<string>();
		/** 進行させているチュートリアルID */
		private List<TutorialDef.ID>		_activeTutorialIds = new List<TutorialDef.ID>();
		/** 完了したチュートリアルID */
		private List<TutorialDef.ID>		_finishTutorialIds = new List<TutorialDef.ID>();
		/** 返事インデックス(キャラクターコード:インデックス) */
		private Dictionary<string, uint>	_enableReplyCharaCodes = new Dictionary<string, uint>();
		/** セーブする要求のあるチュートリアルID */
		private List<TutorialDef.ID>		_saveTutorialIds = new List<TutorialDef.ID>();
		/** バトル系のカードを使ったかどうか */
		private bool _whetherBattle;
	
		//! コンストラクタ
		public TutorialSaveData() {
		}

		//! 直近で使ったカードUID
		public uint usedCardId { get { return _usedCardId; } set { _usedCardId = value; } }
		//! チュートリアル対象キャラクターコード
		public List<string> targetCharaCodes { get { return _targetCharaCodes; } set { _targetCharaCodes = value; } }
		//! 進行させているチュートリアルID
		public List<TutorialDef.ID> activeTutorialIds { get { return _activeTutorialIds; } set { _activeTutorialIds = value; } }
		//! 完了したチュートリアルID
		public List<TutorialDef.ID> finishTutorialIds { get { return _finishTutorialIds; } set { _finishTutorialIds = value; } }
		//! 返事インデックス(キャラクターコード:インデックス)
		public Dictionary<string, uint> enableReplyCharaCodes { get { return _enableReplyCharaCodes; } set { _enableReplyCharaCodes = value; } }
		//! セーブする要求のあるチュートリアルID
		public List<TutorialDef.ID> saveTutorialIds { get { return _saveTutorialIds; } set { _saveTutorialIds = value; } }
		//! バトル系のカードを使ったかどうか
		public bool whetherBattle { get { return _whetherBattle; } set { _whetherBattle = value; } }

		//##########################################
		//! ローカルセーブとのシリアライズ
		public void serializeLocalSave( Dictionary<string, object> dstData ) {
			// Enum ids are written as int and each collection is copied into plain object lists or
			// maps for the save format.
			dstData["usedCardId"] = _usedCardId;
			
			List<System.Object> targetCharaCodesObj = new List<System.Object>();
			foreach(var charaCode in _targetCharaCodes) {
				targetCharaCodesObj.Add(charaCode);
			}
			dstData["targetCharaCodes"] = targetCharaCodesObj;
			
			List<System.Object> activeTutorialObj = new List<System.Object>();
			foreach(var tutorialId in _activeTutorialIds) {
				activeTutorialObj.Add((int)tutorialId);
			}			
			dstData["activeTutorialIds"] = activeTutorialObj;
			
			List<System.Object> finishTutorialObj = new List<System.Object>();
			foreach(var tutorialId in _finishTutorialIds) {
				finishTutorialObj.Add((int)tutorialId);
			}		
			dstData["finishTutorialIds"] = finishTutorialObj;
			
			Dictionary<string, System.Object> enableReplyObj = new Dictionary<string, System.Object>();
			foreach(var enableReply in _enableReplyCharaCodes) {
				enableReplyObj.Add(enableReply.Key, enableReply.Value);
			}	
			dstData["enableReplyCharaCodes"] = enableReplyObj;
			
			List<System.Object> saveTutorialObj = new List<System.Object>();
			foreach(var tutorialId in _saveTutorialIds) {
				saveTutorialObj.Add((int)tutorialId);
			}
			dstData["saveTutorialIds"] = saveTutorialObj;

			dstData["whetherBattle"] = _whetherBattle;
		}

		//##########################################
		//! ローカルセーブとのデシリアライズ
		public void deserializeLocalSave( Dictionary<string, object> srcData ) {
			// チュートリアル直近に使用したカードの復元
			DataParser.parse<uint>( srcData, "usedCardId", ( uint saveUsedCardId ) => { _usedCardId = saveUsedCardId; } );
			
			// チュートリアル進行キャラクターコードの復元
			DataParser.parseList<string>( srcData, "targetCharaCodes",  null, (int i, string saveTargetCharaCode ) => {
				// Loading merges into the existing lists and skips values already present; nothing
				// is cleared first.
				if(_targetCharaCodes.Contains(saveTargetCharaCode)) {
					return;
				}
				_targetCharaCodes.Add(saveTargetCharaCode);
			}, null);
			
			// チュートリアル進行中IDの復元
			DataParser.parseList<int>( srcData, "activeTutorialIds", null, (int i, int saveActiveTutorialId ) => {
				TutorialDef.ID tutorialId = (TutorialDef.ID)saveActiveTutorialId;
				if(_activeTutorialIds.Contains(tutorialId)) {
					return;
				}
				_activeTutorialIds.Add(tutorialId);
			}, null);
			
			// チュートリアル完了IDの復元
			DataParser.parseList<int>( srcData, "finishTutorialIds", null, (int i, int saveFinishTutorialId ) => {
				TutorialDef.ID tutorialId = (TutorialDef.ID)saveFinishTutorialId;
				if(_finishTutorialIds.Contains(tutorialId)) {
					return;
				}
				_finishTutorialIds.Add(tutorialId);
			}, null);
			
			// 返事インデックスの復元
			DataParser.parse<Dictionary<string, object>>( srcData, "enableReplyCharaCodes", ( Dictionary<string, object> saveEnableReplyCharaCodes ) => {
				foreach(var enableReply in saveEnableReplyCharaCodes) {
					// An existing key keeps its current value; saved values arrive as long and are
					// narrowed to uint.
					if(_enableReplyCharaCodes.ContainsKey(enableReply.Key) == true) {
						continue;
					}
					uint charaCode = (uint)((long)enableReply.Value);
					_enableReplyCharaCodes.Add(enableReply.Key, charaCode);
				}
			} );
			
			// セーブする要求のあるチュートリアルIDの復元
			DataParser.parseList<int>( srcData, "saveTutorialIds", null, (int i, int saveSaveTutorialId ) => {
				TutorialDef.ID tutorialId = (TutorialDef.ID)saveSaveTutorialId;
				if(_saveTutorialIds.Contains(tutorialId)) {
					return;
				}
				_saveTutorialIds.Add(tutorialId);
			}, null);

			DataParser.parse<bool>( srcData, "whetherBattle", ( bool saveIsEndBattle ) => { _whetherBattle = saveIsEndBattle; } );
		}
	}

	// 状態異常・状態変化のスナップショット
	public class ConditionSnapShot {
		/** プレイヤー状態異常スナップショット */
		private AbstractUnit.Conditions _conditions = new AbstractUnit.Conditions();
		/** プレイヤー属性耐性スナップショット */
		private Dictionary<BattleAttr.ATTR, AbstractUnit.AttrParam> _attrs = new Dictionary<BattleAttr.ATTR, AbstractUnit.AttrParam>();

		/// <summary>
		/// Captures the character's conditions and temporary attribute tolerances at this moment;
		/// each entry is a new parameter object built from the character's one, so the snapshot
		/// holds its own instances.
		/// </summary>
		public ConditionSnapShot( PlayerCharacter character ) {
			// プレイヤー状態異常スナップショット作成
			AbstractUnit.Conditions conditions = character.conditions;
			foreach( KeyValuePair<AbstractUnit.CONDITION, AbstractUnit.ConditionParam> conditionItem in conditions ) {
				_conditions.Add( conditionItem.Key, new AbstractUnit.ConditionParam( conditionItem.Value ) );
			}
			// プレイヤー属性耐性スナップショット作成
			Dictionary<BattleAttr.ATTR, AbstractUnit.AttrParam> tmpAttrTolerances = character.tmpAttrTolerance;
			foreach( KeyValuePair<BattleAttr.ATTR, AbstractUnit.AttrParam> tmpAttrTolerance in tmpAttrTolerances ) {
				_attrs.Add( tmpAttrTolerance.Key, new AbstractUnit.AttrParam( tmpAttrTolerance.Value ) );
			}
		}

		public AbstractUnit.Conditions conditions { get { return _conditions; } }
		public Dictionary<BattleAttr.ATTR, AbstractUnit.AttrParam> attrs { get { return _attrs; } }

		/** 状態異常の持続ターン効果を取得 */
		public List<AbstractUnit.AbstractTurnContinueEffectParam> getDebuffTurnContinueEffects() {
			List<AbstractUnit.AbstractTurnContinueEffectParam> debuffList = new List<AbstractUnit.AbstractTurnContinueEffectParam>();
			foreach( KeyValuePair<AbstractUnit.CONDITION, AbstractUnit.ConditionParam> condition in _conditions ) {
				// Collects debuff conditions and attributes whose tolerance is WEAKNESS into one
				// list of turn-continue effects.
				if( !AbstractUnit.isDebuff( condition.Value.type ) ) {
					continue;
				}
				debuffList.Add( condition.Value );
			}
			foreach( KeyValuePair<BattleAttr.ATTR, AbstractUnit.AttrParam> attr in _attrs ) {
				if( attr.Value.tolerance != BattleAttr.TOLERANCE.WEAKNESS ) {
					continue;
				}
				debuffList.Add( attr.Value );
			}
			return debuffList;
		}
	}

	// シーンの接続状態
	public enum SCENE_CONNECT_STATE {
		/** ターンスタート */
		TURN_START = 0,
		/** 移動カード効果発動 */
		MOVE_CARD_USE = 1,
		/** ターン終了 */
		TURN_END = 2
	}
}
