/*
 * Models the player-controlled character on top of AbstractCharacter. It holds luck, experience
 * and level-driven limits, four selectable decks plus a class deck, loot carried only for the
 * current dungeon run, per-dungeon progress, an escape route and action-log snapshots. Server
 * saves overwrite these fields and rebuild the temporary collections, while local saves store
 * dungeon progress, play state and the escape route. Every HP, luck and experience change is
 * reported to one listener set through onSetParam as a typed info object. Action logging works in
 * pairs: updateActionLogCache records a "before" snapshot, and a later delta compares the current
 * state against it. The risk-bet methods act on playerDungeon.enemyBattle and do nothing when
 * there is none.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerCharacter : AbstractCharacter {
	/// <summary>
	/// Base of the payloads sent to the onSetParam listener; infoType tells the receiver which
	/// concrete subclass (SetHPValueInfo, SetLuckValueInfo or SetExpValueInfo) to cast to.
	/// </summary>
	public abstract class AbstractSetValueInfo {
		public enum INFO_TYPE {
			HP,
			LUCK,
			EXP,
		}

		public abstract INFO_TYPE infoType { get; }
	}
	

	public const uint DEFAULT_LUCK = 0U;
	public const uint DEFAULT_LUCK_MAX = 100U;
	public const int DECK_COUNT_MAX = 4;
	public const int DECK_CARD_COUNT_MAX = 100;
	public const float LUCK_BONUS_RATE = 1.5f;
	/// <summary>
	/// Hard ceiling for luck. setLuck and addLuck clamp to it when ignoreLimit is set, and
	/// updateLevelParams stops raising _luckMax here.
	/// </summary>
	public const uint LUCK_MAX_LIMIT = 999U;

	/// <summary>
	/// Index into _decks of the active deck; curDeck asserts it lies in 0..DECK_COUNT_MAX-1.
	/// </summary>
	int _currentDeckId;
	/// <summary>
	/// Prize cards keyed by uid. Kept in step with _tempPosCards, which wraps the same Card
	/// objects, so removal paths update both collections.
	/// </summary>
	Dictionary<uint, Card> _tempCards = new Dictionary<uint, Card>();
	/// <summary>
	/// Keys are boxed uint item ids, so lookups must pass a uint; a boxed int with the same value
	/// is not an equal key in a Hashtable.
	/// </summary>
	Hashtable _tempItems = new Hashtable();
	/// <summary>
	/// Same keying rule as _tempItems, with uint lost ids.
	/// </summary>
	Hashtable _tempLosts = new Hashtable();
	Deck[] _decks = new Deck[DECK_COUNT_MAX];
	Deck _classDeck;
	uint _luckMax = DEFAULT_LUCK_MAX;
	uint _luck;
	uint _exp;
	Dictionary<uint, CharacterDungeon> _dungeonInfos = new Dictionary<uint, CharacterDungeon>();
	List<PossessionCard> _tempPosCards = new List<PossessionCard>();
	uint _tempMoney;
	uint _tempStones;
	/// <summary>
	/// Point ids recorded as the player moves, with the starting point first; createEscapeRoute
	/// reads it back from the front.
	/// </summary>
	List<uint> _escapeRoute = new List<uint>();
	List<PossessionClass> _classes = new List<PossessionClass>();
	/// <summary>
	/// Snapshot taken before an action; null until updateActionLogCache first runs, and the delta
	/// and network-task methods depend on it.
	/// </summary>
	PlayerCharacter.ActionLogCache _actLogCache;
	DateTime _enableRetryTime = DateTime.MinValue;
	DungeonResult _dungeonResult;
    List<TutorialDef.ID> _sumUpSaveTutorialIds = new List<TutorialDef.ID>();
	string _dungeonInviteCharacterCode;
	/// <summary>
	/// Serialized copy of playerDungeon taken by backUpPlayerDungeon. It is written to local save
	/// only when non-null and replayed on load.
	/// </summary>
	Dictionary<string, object> _savePlayerDungeon;
	HeroDungeonEntry _heroDungeonEntry = new HeroDungeonEntry();
	/// <summary>
	/// Set by calcDefence and cleared only by resetCalcDefenced, so it records whether a defence
	/// value was computed since the last reset.
	/// </summary>
	bool _isCalcDefence;
	
	Action<AbstractSetValueInfo> _onSetParam;



	public PlayerCharacter(uint characterId) : base(characterId) {
		initPlayerDungeon();
	}

// property
	public uint luck { get { return _luck; } }

	public uint luckMax { get { return _luckMax; } }

	public uint exp { get { return _exp; } }

	public List<PossessionCard> tempPosCards { get { return _tempPosCards; } }

	public uint tempMoney { get { return _tempMoney; } }

	public uint tempStones { get { return _tempStones; } }

	public PlayerDungeonPlay playerDungeon { get { return _dungeon as PlayerDungeonPlay; } }

	public DungeonResult dungeonResult { get { return _dungeonResult; } }

	/// <summary>
	/// Card capacity of a deck at the current level, read from the level table on every access so
	/// it follows level changes.
	/// </summary>
	public int deckCardMax { get { return SingletonBase<DataManager>.getInstance().masterPlayer.getLevel(_level).deckCardNum; } }

    public List<TutorialDef.ID> sumUpSaveTutorialIds
    {
        get { return _sumUpSaveTutorialIds; }
        set { _sumUpSaveTutorialIds = value; }
    }

	public DateTime enableRetryTime { get { return _enableRetryTime; } }

	/// <summary>
	/// _enableRetryTime starts at DateTime.MinValue, so retry is allowed until a later time is
	/// loaded from the server's dungeonContinueTime.
	/// </summary>
	public bool isEnableRetry {
		get {
			return ( SingletonBaseWithGameObject<TimeManager>.getInstance().now() >= _enableRetryTime );
		}
	}

	public string dungeonInviteCharacterCode { get { return _dungeonInviteCharacterCode; } }

	/// <summary>
	/// Base hand size is 5. The CONSTRAINT condition lowers it to 4, and playerDungeon reads it
	/// through a callback so the reduction applies as soon as the condition is active.
	/// </summary>
	public uint handCardCount {
		get {
			uint count = 5;
			if ( _conditions.ContainsKey( CONDITION.CONSTRAINT ) ) {
				count -= 1;
			}
			return count;
		}
	}

	/// <summary>
	/// Experience threshold of the current level, taken from the level table.
	/// </summary>
	public uint prevLevelExp {
		get {
			MasterLevel level = SingletonBase<DataManager>.getInstance().masterPlayer.getLevel( _level );
			return level.exp;
		}
	}

	/// <summary>
	/// Threshold of the next level, or 0 once the level has reached masterPlayer.levelMax.
	/// </summary>
	public uint nextLevelExp {
		get {
			MasterPlayerDriver masterPlayer = SingletonBase<DataManager>.getInstance().masterPlayer;
			if ( _level >= masterPlayer.levelMax ) {
				return 0;
			}

			MasterLevel level = masterPlayer.getLevel( _level + 1 );
			return level.exp;
		}
	}

	/// <summary>
	/// Progress through the current level as a fraction. For example, with prevLevelExp 100,
	/// nextLevelExp 200 and _exp 150, it computes (150-100)/(200-100) = 0.5; a zero span returns 0
	/// instead of dividing.
	/// </summary>
	public float expRatio {
		get {
			uint maxExp = nextLevelExp - prevLevelExp;
			if ( maxExp == 0 ) {
				return 0;
			}
			else {
				return (float)( _exp - prevLevelExp ) / (float)( maxExp );
			}
		}
	}

	public Deck curDeck {
		get {
			Sys.assert( _decks.Length > _currentDeckId && _currentDeckId >= 0, "out of range decks. current deck id : " + _currentDeckId );
			return _decks[ _currentDeckId ];
		}
	}

	public int curDeckId { get{ return _currentDeckId; } }

	public Deck classDeck { get { return _classDeck; } }

	public HeroDungeonEntry heroDungeonEntry { get { return _heroDungeonEntry; } }

	public bool isCalcDefence { get { return _isCalcDefence; } }



	public Action<AbstractSetValueInfo> onSetParam {
		set { _onSetParam = value; }
	}

// public
#region AbstractCharacterオーバーライド
	public override void init() {
		base.init();
		string format = SingletonBase<DataManager>.getInstance().masterLocale.get(LocaleDef.COMMON.DECK).msg;
		for ( int i = 0; i < DECK_COUNT_MAX; ++i ) {
			_decks[ i ] = createDeck();
			_decks[ i ].name = format + i;
		}
		_classDeck = createDeck();
		_luck = DEFAULT_LUCK;
		_luckMax = DEFAULT_LUCK_MAX;
		_exp = 0U;
		_tempPosCards.Clear();
		clearTempMoney();
	}

	/// <summary>
	/// Per-run reset. Unlike init it keeps the decks and experience, clearing only luck, prize
	/// cards, temporary money and the reload state of the active and class decks.
	/// </summary>
	public override void initState() {
		base.initState();
		_luck = DEFAULT_LUCK;
		_luckMax = DEFAULT_LUCK_MAX;
		_tempPosCards.Clear();
		clearTempMoney();

		curDeck.clearReload();
		classDeck.clearReload();
	}

	/// <summary>
	/// The three HP overrides delegate to the base and then report the new HP, so the listener sees
	/// every change; addHp also forwards ignoreCondition into the payload.
	/// </summary>
	public override void setHp( uint value ) {
		base.setHp( value );
		execSetHPParam();
	}

	public override void addHp( uint value, bool ignoreCondition = false ) {
		base.addHp( value, ignoreCondition );
		execSetHPParam( ignoreCondition );
	}

	public override void subHp( uint value ) {
		base.subHp( value );
		execSetHPParam();
	}
#endregion


#region バトルオーバーライド
	/// <summary>
	/// Clears the battle log, enemy appearance id and skill-card id in the stored battle data, then
	/// persists it so a new battle starts from empty values.
	/// </summary>
	public void initBattle() {
		DataManager dm = SingletonBase<DataManager>.getInstance();
		Battle battle = dm.battle.getData();
		battle.battleLog = null;
		battle.enemyAppearId = 0;
		battle.useSkillCardId = 0;
		dm.saveBattle();
	}
#endregion

	/// <summary>
	/// プレイヤーダンジョン初期化.
	/// </summary>
	public void initPlayerDungeon() {
		// Hand size is passed as a lambda rather than a number so the dungeon reads handCardCount
		// live as conditions change.
		_dungeon = new PlayerDungeonPlay(() => { return handCardCount; } );
	}

	/// <summary>
	/// サーバーからのセーブデータ情報を反映.
	/// プレイヤーキャラのみ別処理が必要
	/// </summary>
	/// <param name="data">Data.</param>
	public override void deserializeServerSave( Dictionary<string, object> data ) {
		// Each key is passed to DataParser.parse with a callback that applies it. currentDeckId is
		// handled before cardReloads, so curDeck there is the server's active deck, and decks is
		// handled before cardReloads so reload data lands on cards that are already updated.
		base.deserializeServerSave( data );

		// HP itself is applied by the base call above; this only reports it to the listener.
		DataParser.parse<uint>( data, "hp", (hp) => {
			execSetHPParam();
		});

		DataManager dm = SingletonBase<DataManager>.getInstance();
		MasterCardDriver mcd = dm.masterCard;
		MasterItemDriver mid = dm.masterItem;
		MasterLostDriver mld = dm.masterLost;


		DataParser.parse<uint>( data, "exp", (uint exp) => {
			_exp = exp;
			execSetExpParam();
		} );
		
		DataParser.parse<uint>( data, "luck", (uint luck) => {
			_luck = luck;
			execSetLuckParam();
		} );

		DataParser.parse<uint>( data, "luckMax", (uint luckMax) => {
			_luckMax = luckMax;
			execSetLuckParam();
		} );

		DataParser.parse<int>( data, "currentDeckId", (currentDeckId) => {
			_currentDeckId = currentDeckId;
		} );

		DataParser.parse<string>( data, "dungeonInviteCharacterCode", (dungeonInviteCharacterCode) => {
			_dungeonInviteCharacterCode = dungeonInviteCharacterCode;
		} );

		DataParser.parse<string>( data, "dungeonContinueTime", (enableRetryTime) => {
			_enableRetryTime = SingletonBaseWithGameObject<TimeManager>.getInstance().parse( enableRetryTime );
		} );


		// Each deck entry names its slot by deckId, which must be 0..3, and is deserialized into
		// the existing Deck object in that slot.
		DataParser.parse<List<object>>( data, "decks", (decks) => {
			foreach( Dictionary<string, object> deck in decks ) {
				DataParser.parse<int>( deck, "deckId", (deckId) => {
					Sys.assert( 0 <= deckId && deckId < DECK_COUNT_MAX, "deckId is invalid." );
					getDeck( deckId ).deserializeServerSave( deck );
				});
			}
		});

		DataParser.parse<Dictionary<string, object>>( data, "classDeck", (deck) => {
			_classDeck.deserializeServerSave( deck );
		});

		// Reload state is matched by uid to a card in the active deck first and then in the class
		// deck; uids found in neither are ignored.
		DataParser.parse<List<object>>( data, "cardReloads", (cardReloads) => {
			Deck deck = curDeck;
			foreach( Dictionary<string, object> cardReload in cardReloads ) {
				DataParser.parse<uint>( cardReload, "uid", (uid) => {
					if ( deck.isExistCard( uid ) ) {
						deck.getCard( uid ).deserializeServerSave( cardReload );
					}
					else if ( _classDeck.isExistCard( uid ) ) {
						_classDeck.getCard( uid ).deserializeServerSave( cardReload );
					}
				});
			}
		});

		// Existing prize cards are updated in place and new uids get a new Card wrapped as a PRIZE
		// PossessionCard. Cards already held but absent from the response stay in both
		// collections.
		DataParser.parse<List<object>>( data, "tempCards", (resCards) => {
			foreach( Dictionary<string, object> resCard in resCards ) {
				DataParser.parse<uint>( resCard, "uid", (uid) => {
					Card card = null;    // 指し替え可能
					PossessionCard posCard = null;    // 指し替え可能
					// 新規.
					if ( !_tempCards.ContainsKey( uid ) ) {
						uint cardId = DataParser.parse<uint>( resCard, "cardId" );
						MasterCard mc = mcd.get( cardId );
						card      = CardFactory.create( uid, mc );
						posCard   = new PossessionCard( card, PossessionCard.TYPE.PRIZE );
						_tempCards.Add( uid, card );
						_tempPosCards.Add( posCard );
					}
					// 以前から持っている
					else {
						// _tempPosCardsにあるはずなので、取っておく
						card = _tempCards[ uid ];
						// Matching is by Card reference, so this finds the PossessionCard wrapping
						// this exact object.
						_tempPosCards.ForEach( ( PossessionCard pc ) => {
							if ( pc.data != card ) {
								return;
							}
							posCard = pc;
						} );
						Sys.assert( posCard != null, "posCard is null." );
					}

					// Each prize card gets a callback reporting the current class type of the
					// local player's character before its fields are read.
					card.setGetCurrentClassTypeIdCb( dm.player.getMine().getCurrentCharacterClassTypeId );
					card.deserializeServerSave( resCard );
				});
			}
		});
		
		// Rebuilds the table from the response. An item present before reuses its object, a new id
		// gets a fresh item from the master data, and ids missing from the response are dropped.
		DataParser.parse<List<object>>( data, "tempItems", (resItems) => {
			Hashtable srcTempItems = (Hashtable)( _tempItems.Clone() );
			_tempItems.Clear();
			foreach( Dictionary<string, object> resItem in resItems ) {
				DataParser.parse<uint>( resItem, "itemId", (itemId) => {
					AbstractItem item = null;
					if ( !srcTempItems.ContainsKey( itemId ) ) {
						MasterItem mi = mid.get( itemId );
						item = ItemFactory.create( mi );
					}
					else {
						item = (AbstractItem)( srcTempItems[ itemId ] );
					}
					item.deserializeServerSave( resItem );
					_tempItems.Add( itemId, item );
				});
			}
		});

		// Same rebuild rule as tempItems: existing Lost objects are reused, new ids are created
		// from master data, and ids missing from the response are dropped.
		DataParser.parse<List<object>>( data, "tempLosts", ( resLosts ) => {
			Hashtable srcTempLosts = (Hashtable)( _tempLosts.Clone() );
			_tempLosts.Clear();
			foreach( Dictionary<string, object> resLost in resLosts ) {
				DataParser.parse<uint>( resLost, "lostId", ( lostId ) => {
					Lost lost = null;
					if ( !srcTempLosts.ContainsKey( lostId ) ) {
						MasterSeriesLost ml = mld.getLost( lostId );
						lost = new Lost( ml );
					}
					else {
						lost = (Lost)( srcTempLosts[ lostId ] );
					}
					lost.deserializeServerSave( resLost );
					_tempLosts.Add( lostId, lost );
				} );
			}
		} );

		DataParser.parse<uint>( data, "tempMoney", (resMoney) => {
			_tempMoney = resMoney;
		});

		DataParser.parse<uint>( data, "tempStone", (resStones) => {
			_tempStones = resStones;
		});

		// A missing dungeon entry is created with the given appearId before deserializing. Unlike
		// the local-save path, an existing entry is updated whatever its stored appearId.
		DataParser.parse<List<object>>( data, "dungeons", (dungeons) => {
			foreach( Dictionary<string, object> dungeon in dungeons ) {
				uint dungeonId = DataParser.parse<uint>( dungeon, "dungeonId" );
				uint appearId = DataParser.parse<uint>( dungeon, "appearId" );
				if ( !_dungeonInfos.ContainsKey( dungeonId ) ) {
					resetCharacterDungeon( dungeonId, appearId );
				}
				getCharacterDungeon( dungeonId ).deserializeServerSave( dungeon );
			}
		});

		// The class list is replaced entirely, never merged.
		DataParser.parse<List<object>>( data, "classes", (avatarClasses) => {
			_classes.Clear();
			foreach( Dictionary<string, object> avatarClass in avatarClasses ) {
				PossessionClass possession = new PossessionClass();
				possession.deserializeServerSave( avatarClass );
				_classes.Add( possession );	
			}
		});

		// A new DungeonResult replaces the previous one each time the key is handled.
		DataParser.parse<Dictionary<string, object>>( data, "dungeonResult", (dungeonResult) => {
			_dungeonResult = new DungeonResult();
			_dungeonResult.deserializeServerSave( dungeonResult );
		} );

		DataParser.parse<Dictionary<string, object>>( data, "heroDungeonEntry", (heroDungeonEntry) => {
			_heroDungeonEntry.deserializeServerSave( heroDungeonEntry );
		} );
	}

	/// <summary>
	/// ローカルセーブ用データ情報作成.
	/// プレイヤーキャラのみ別処理
	/// </summary>
	/// <param name="dstData">Destination data.</param>
	public override void serializeLocalSave( Dictionary<string, object> dstData ) {
		// Dungeon progress is stored as a dictionary keyed by dungeonId in string form;
		// deserializeLocalSave converts the keys back to uint.
		base.serializeLocalSave( dstData );

		Dictionary<string, object> saveDungeons = new Dictionary<string, object>();
		CharacterDungeon[] characterDungeons = getAllCharacterDungeon();
		foreach( CharacterDungeon cd in characterDungeons ) {
			string idStr = cd.m.dungeonId.ToString();
			LocalSaveDataManager.serializeChild( saveDungeons, idStr, cd );
		}
		dstData[ "dungeons" ] = saveDungeons;

		LocalSaveDataManager.serializeChild( dstData, "playerDungeon", playerDungeon );

		List<object> saveEscapeRoute = new List<object>();
		// uint values are boxed into a List<object> so the save dictionary holds only generic
		// containers; tutorial ids below are stored as int for the same reason.
		_escapeRoute.ForEach((escapePoint) => { saveEscapeRoute.Add( escapePoint ); });
		dstData[ "escapeRoute" ] = saveEscapeRoute;

        List<object> saveSumUpSaveTutorialIds = new List<object>();
        foreach( TutorialDef.ID sumUpSaveTutorialId in _sumUpSaveTutorialIds )
        {
            saveSumUpSaveTutorialIds.Add( (int)sumUpSaveTutorialId );
        }
        dstData[ "sumUpSaveTutorialIds" ] = saveSumUpSaveTutorialIds;

		dstData[ "causeOfDeathCondition" ] = (int)_causeOfDeathCondition;

		if ( _savePlayerDungeon != null ) {
			dstData[ "savePlayerDungeon" ] = _savePlayerDungeon;
		}

		LocalSaveDataManager.serializeChild( dstData, "heroDungeonEntry", _heroDungeonEntry );
	}


	/// <summary>
	/// セーブデータを反映
	/// </summary>
	/// <param name="srcData">Src data.</param>
	public override void deserializeLocalSave( Dictionary<string, object> srcData ) {
		// Restores the fields written by serializeLocalSave. _escapeRoute and
		// _sumUpSaveTutorialIds are cleared first, so a missing key leaves them empty rather than
		// stale.
		base.deserializeLocalSave( srcData );

		DataParser.parse<Dictionary<string, object>>( srcData, "dungeons", (saveDungeons) =>{
			foreach( KeyValuePair<string, object> keyValue in saveDungeons ) {
				uint dungeonId = (uint)System.Convert.ChangeType( keyValue.Key, typeof(uint) );
				Dictionary<string, object> saveDungeon = (Dictionary<string, object>)( keyValue.Value );
				uint appearId = DataParser.parse<uint>( saveDungeon, "appearId" );
	
				if ( !_dungeonInfos.ContainsKey( dungeonId ) ) {
					resetCharacterDungeon( dungeonId, appearId );
				}
				CharacterDungeon dungeon = getCharacterDungeon( dungeonId );
				// A stored entry whose appearId differs from the live dungeon's is skipped. For
				// example, if the live entry has appearId 3 and the save says 2, the saved floor
				// data is not applied.
				if ( dungeon.appearId != appearId ) {
					continue;
				}
				dungeon.deserializeLocalSave( saveDungeon );
			}
		} );

		DataParser.parse<Dictionary<string, object>>( srcData, "playerDungeon", ( savePlayerDungeon ) => {
			playerDungeon.deserializeLocalSave( savePlayerDungeon );
		} );

		_escapeRoute.Clear();
		DataParser.parseList<uint>( srcData, "escapeRoute", null, (i, saveEscapePoint) => {
			_escapeRoute.Add( saveEscapePoint );
		}, null );

        _sumUpSaveTutorialIds.Clear();
        DataParser.parseList<int>( srcData, "sumUpSaveTutorialIds", null, (i, saveSumUpSaveTutorialId) =>
        {
            TutorialDef.ID sumUpSaveTutorialId = (TutorialDef.ID)saveSumUpSaveTutorialId;
            _sumUpSaveTutorialIds.Add( sumUpSaveTutorialId );
        }, null );

		DataParser.parse<int>( srcData, "causeOfDeathCondition", ( saveCauseOfDeathCondition ) => {
			_causeOfDeathCondition = (CONDITION)saveCauseOfDeathCondition;
		} );

		// Handled after "playerDungeon", so when a backup exists its state overwrites what was
		// just loaded into playerDungeon.
		DataParser.parse<Dictionary<string, object>>( srcData, "savePlayerDungeon", ( savePlayerDungeon  ) => {
			_savePlayerDungeon = savePlayerDungeon;
			playerDungeon.deserializeLocalSave( _savePlayerDungeon );
		} );

		DataParser.parse<Dictionary<string, object>>( srcData, "heroDungeonEntry", ( heroDungeonEntry  ) => {
			_heroDungeonEntry.deserializeLocalSave( heroDungeonEntry );
		} );
	}


	/// <summary>
	/// Clamps to luckMax, or to LUCK_MAX_LIMIT when ignoreLimit is set. For example, with luckMax
	/// 100 a value of 150 becomes 100, or stays 150 with ignoreLimit.
	/// </summary>
	public void setLuck( uint value, bool ignoreLimit=false ) {
		uint max = ( ignoreLimit ) ? LUCK_MAX_LIMIT : luckMax;
		value = (uint)Mathf.Min( value, max );
		_luck = value;
		execSetLuckParam();
	}

	/// <summary>
	/// Unless ignoreCondition is set, BAD_LUCK blocks the gain, the amount is scaled by
	/// getLuckUpValue, and AROUND_HEAVEN costs HP and records that condition as cause of death. The
	/// HP cost comes before the cap check, so it applies even when luck is already full. The gain
	/// is then cut to the remaining headroom: with luck 90, max 100 and 20 scaled by BONUS_LUCK to
	/// 30, only 10 is added.
	/// </summary>
	public void addLuck( uint value, bool ignoreCondition=false, bool ignoreLimit=false ) {
		if ( !ignoreCondition ) {
			if ( isCondition( CONDITION.BAD_LUCK ) ) {
				return;
			}

			value = getLuckUpValue( value );
			if ( isCondition( CONDITION.AROUND_HEAVEN ) && value > 0 ) {
				subHp( getConditionParam( CONDITION.AROUND_HEAVEN ).aroundHeavenDamage );
				setCauseOfDeathCondition( CONDITION.AROUND_HEAVEN );
			}
		}
				
		uint max = ( ignoreLimit ) ? LUCK_MAX_LIMIT : _luckMax;
		if ( _luck >= max ) {
			return;
		}
		value = (uint)Mathf.Min( value, max - _luck );
		_luck += value;

		execSetLuckParam(ignoreCondition: ignoreCondition);
	}

	/// <summary>
	/// Floors at zero: luck 5 minus 8 gives 0, so the uint never wraps.
	/// </summary>
	public void subLuck( uint value ) {
		value = (uint)Mathf.Min( value, _luck );
		_luck -= value;

		execSetLuckParam();
	}

	/// <summary>
	/// Lowering the maximum below current luck pulls luck down through setLuck, which reports once;
	/// the final call reports the new maximum again.
	/// </summary>
	public void setLuckMax( uint value ) {
		_luckMax = value;
		if ( _luckMax < _luck ) {
			setLuck( _luckMax );
		}

		execSetLuckParam();
	}

	/// <summary>
	/// Raises the maximum without clamping to LUCK_MAX_LIMIT.
	/// </summary>
	public void addLuckMax( uint value ) {
		_luckMax += value;

		execSetLuckParam();
	}

	public Card getTempCard( uint uid ) {
		Sys.assert( _tempCards.ContainsKey( uid ), "unknown card uid. " + uid );
		return _tempCards[ uid ];
	}
	
	public List<Card> getTempCards() {
		List<Card> rlst = new List<Card>();
		foreach( Card card in _tempCards.Values ) {
			rlst.Add( card );
		}
		return rlst;
	}

	public bool isExistTempCard( uint uid ) {
		return _tempCards.ContainsKey( uid );
	}

	/// <summary>
	/// A dungeonId of 0 means no dungeon is being played.
	/// </summary>
	public Dungeon getPlayingDungeon() {
		if ( dungeon.dungeonId == 0 ) {
			return null;
		}
		return SingletonBase<DataManager>.getInstance().dungeon.get( dungeon.dungeonId );
	}

	/// <summary>
	/// Returns null only when both ids are 0. Otherwise the playing CharacterDungeon must exist,
	/// because getCharacterDungeon asserts on unknown ids.
	/// </summary>
	public CharacterDungeonFloor getPlayingDungeonFloor() {
		if ( dungeon.dungeonId == 0 && dungeon.floorId == 0 ) {
			return null;
		}
		
		return getPlayingCharacterDungeon().curFloor;
	}

	/// <summary>
	/// Returns an empty list when no floor is active; a null filter accepts every point.
	/// </summary>
	public List<CharacterDungeonPoint> getPlayingDungeonPoints( Func<CharacterDungeonPoint, bool> filter = null ) {
		List<CharacterDungeonPoint> points = new List<CharacterDungeonPoint>();

		CharacterDungeonFloor floor = getPlayingDungeonFloor();
		if ( floor == null ) {
			return points;
		}

		if ( filter == null ) {
			filter = ( p ) => { return true; };
		}
		foreach ( var p in floor.getAllPoints() ) {
			if ( !filter( p ) ) {
				continue;
			}
			points.Add( p );
		}

		return points;
	}
	
	/// <summary>
	/// ID指定でキャラのダンジョン情報取得
	/// </summary>
	/// <returns>The character dungeon.</returns>
	/// <param name="dungeonId">Dungeon identifier.</param>
	public CharacterDungeon getCharacterDungeon( uint dungeonId ) {
		Sys.assert( _dungeonInfos.ContainsKey( dungeonId ), "unknown dungeonId " + dungeonId );
		return _dungeonInfos[ dungeonId ];
	}

	/// <summary>
	/// キャラダンジョン情報全て取得
	/// </summary>
	/// <returns>The all character dungeon.</returns>
	public CharacterDungeon[] getAllCharacterDungeon() {
		// Copies into a new array, so callers may add or remove dungeons while iterating the
		// result.
		CharacterDungeon[] rst = new CharacterDungeon[ _dungeonInfos.Values.Count ];
		_dungeonInfos.Values.CopyTo( rst, 0 );
		return rst;
	}

	/// <summary>
	/// プレイ中のキャラダンジョン情報取得
	/// </summary>
	/// <returns>The playing character dungeon.</returns>
	public CharacterDungeon getPlayingCharacterDungeon() {
		return getCharacterDungeon( dungeon.dungeonId );
	}

	/// <summary>
	/// ダンジョンID指定でキャラダンジョン情報削除
	/// </summary>
	/// <param name="dungeonId">Dungeon identifier.</param>
	public void removeCharacterDungeon( uint dungeonId ) {
		_dungeonInfos.Remove( dungeonId );
	}

	/// <summary>
	/// プレイ中のキャラダンジョン情報削除
	/// </summary>
	public void removePlayingCharacterDungeon() {
		removeCharacterDungeon( dungeon.dungeonId );
	}

	/// <summary>
	/// ダンジョンIDを指定して、存在するか確認
	/// </summary>
	/// <returns><c>true</c>, if exist character dungeon was ised, <c>false</c> otherwise.</returns>
	/// <param name="dungeonId">Dungeon identifier.</param>
	public bool isExistCharacterDungeon( uint dungeonId ) {
		return _dungeonInfos.ContainsKey( dungeonId );
	}

	/// <summary>
	/// プレイ中のダンジョンが存在するか確認
	/// </summary>
	/// <returns><c>true</c>, if exist playing character dungeon was ised, <c>false</c> otherwise.</returns>
	public bool isExistPlayingCharacterDungeon() {
		return isExistCharacterDungeon( dungeon.dungeonId );
	}

	public DungeonGroup getPlayingDungeonGroup() {
		if ( dungeon.groupId == 0 ) {
			return null;
		}

		Dungeon dm = getPlayingDungeon();
		return dm.getGroup( dungeon.groupId );
	}

	/// <summary>
	/// Matches by uid, unlike findPosCard(Card), which compares Card references.
	/// </summary>
	public PossessionCard getTempPosCard( Card card ) {
		foreach ( PossessionCard posCard in _tempPosCards ) {
			if ( posCard.data.uid != card.uid ) {
				continue;
			}
			return posCard;
		}
		return null;
	}

	public List<PossessionCard> getTempPosCards() {
		List<PossessionCard> list = new List<PossessionCard>( _tempPosCards );
		return list;
	} 

	public List<PossessionCard> getTempPosCards( MasterCard.TYPE type ) {
		List<PossessionCard> list = new List<PossessionCard>();
		foreach ( PossessionCard posCard in _tempPosCards ) {
			if ( posCard.data.m.type != type ) {
				continue;
			}
			list.Add( posCard );
		}
		return list;
	}

	public PossessionCard findTempPosCard( uint uid ) {
		foreach ( PossessionCard posCard in _tempPosCards ) {
			if ( posCard.data.uid != uid ) {
				continue;
			}
			return posCard;
		}
		return null;
	}

	/// <summary>
	/// Removes the card from both temp collections and tolerates it being absent from either.
	/// </summary>
	public void removeTempPosCard( PossessionCard posCard ) {
		if ( _tempPosCards.Contains( posCard ) ) {
			_tempPosCards.Remove( posCard );
		}
		if ( _tempCards.ContainsKey( posCard.data.uid ) ) {
			_tempCards.Remove( posCard.data.uid );
		}
	}

	public void clearTempCards() {
		_tempPosCards.Clear();
		_tempCards.Clear();
	}

	public void setExp( uint value ) {
		_exp = value;
		execSetExpParam();
	}

	/// <summary>
	/// Only adds experience; the level changes only when updateLevel or levelUp is called.
	/// </summary>
	public void addExp( uint value ) {
		_exp += value;
		execSetExpParam();
	}
	
	/// <summary>
	/// Sets the level from the table entry that matches the accumulated experience, then reapplies
	/// that level's limits.
	/// </summary>
	public void updateLevel() {
		MasterPlayerDriver masterPlayer = SingletonBase<DataManager>.getInstance().masterPlayer;
		MasterLevel level = masterPlayer.getLevelByExp( _exp );
		_level = level.level;

		updateLevelParams();
	}

	/// <summary>
	/// Advances exactly one level and does nothing at levelMax.
	/// </summary>
	public void levelUp() {
		MasterPlayerDriver masterPlayer = SingletonBase<DataManager>.getInstance().masterPlayer;
		if ( _level >= masterPlayer.levelMax ) {
			return;
		}
		_level ++;

		updateLevelParams();
	}

	public bool isLevelMax() {
		if ( _level >= SingletonBase<DataManager>.getInstance().masterPlayer.levelMax ) {
			return true;
		}
		return false;
	}

	public bool isExistTempItem( uint itemId ) {
		return _tempItems.ContainsKey( itemId );
	}

	/// <summary>
	/// Creates and stores an item on first access, so use isExistTempItem to test without adding
	/// one.
	/// </summary>
	public AbstractItem getTempItem( uint itemId ) {
		// なければ作る
		if ( !_tempItems.ContainsKey( itemId ) ) {
			MasterItem mItem = SingletonBase<DataManager>.getInstance().masterItem.get( itemId );
			_tempItems.Add( itemId, ItemFactory.create( mItem ) );
		}
		return (AbstractItem)( _tempItems[ itemId ] );
	}

	public Dictionary<uint, AbstractItem> getTempItems() {
		return _tempItems.ToDictionary<uint, AbstractItem>();
	}

	public void removeTempItem( uint itemId ) {
		Sys.assert( _tempItems.ContainsKey( itemId ), "haven't item" );
		_tempItems.Remove( itemId );
	}

	public void clearTempItems() {
		_tempItems.Clear();
	}


	public bool isExistTempLost( uint lostId ) {
		return _tempLosts.ContainsKey( lostId );
	}

	/// <summary>
	/// Like getTempItem, creates and stores a Lost on first access.
	/// </summary>
	public Lost getTempLost( uint lostId ) {
		if ( !_tempLosts.ContainsKey( lostId ) ) {
			MasterSeriesLost ml = SingletonBase<DataManager>.getInstance().masterLost.getLost( lostId );
			_tempLosts.Add( lostId, new Lost( ml ) );
		}
		return (Lost)( _tempLosts[ lostId ] );
	}

	public Dictionary<uint, Lost> getTempLosts() {
		return _tempLosts.ToDictionary<uint, Lost>();
	}

	public void removeTempLost( uint lostId ) {
		Sys.assert( _tempLosts.ContainsKey( lostId ), "haven't lost" );
		_tempLosts.Remove( lostId );
	}

	public void clearTempLosts() {
		_tempLosts.Clear();
	}

	public Deck getDeck( int deckId ) {
		Sys.assert( ( 0 <= deckId && deckId < DECK_COUNT_MAX ), "out of range. " + deckId );
		return _decks[ deckId ];
	}

	public void setCurDeck( int deckId ) {
		Sys.assert( ( 0 <= deckId && deckId < DECK_COUNT_MAX ), "out of range. " + deckId );
		_currentDeckId = deckId;
	}

	/// <summary>
	/// Replaces the slot with a fresh empty Deck whose capacity tracks deckCardMax.
	/// </summary>
	public void createDeck( int deckId ) {
		Sys.assert( ( 0 <= deckId && deckId < DECK_COUNT_MAX ), "out of range. " + deckId );
		_decks[ deckId ] = createDeck();
	}

	/// <summary>
	/// Clears the slot; if it was the active deck, slot 0 becomes active.
	/// </summary>
	public void removeDeck( int deckId ) {
		_decks[ deckId ] = null;
		if ( _currentDeckId == deckId ) {
			_currentDeckId = 0;
		}
	}

	/// <summary>
	/// 設定した行路を保持(現在地を外して、記録する)
	/// </summary>
	/// <param name="curPointId">Cur point identifier ( 現在地 ).</param>
	/// <param name="moveRoute">Move route ( 行路 ).</param>
	public void setEscapeRoute( uint curPointId, List<uint> moveRoute ) {
		// An empty or null route is ignored. The first call seeds the record with the current
		// point, and later calls drop the new route's first point when it repeats the last
		// recorded one. For example, [10] plus [11,12] gives [10,11,12], and a later [12,13] gives
		// [10,11,12,13].
		if ( moveRoute == null || moveRoute.Count <= 0 ) {
			return;
		}

		List<uint> newRoute = new List<uint>( moveRoute );
		if ( _escapeRoute.Count <= 0 ) {
			_escapeRoute.Add( curPointId );
		}
		else if ( newRoute.First() == _escapeRoute.Last() ) {
			newRoute.RemoveAt( 0 );
		}
		
		_escapeRoute.AddRange( newRoute );
	}

	/// <summary>
	/// 保持した行路から脱出用の行路を作成する.
	/// </summary>
	/// <returns>The escape route.</returns>
	public List<uint> createEscapeRoute() {
		List<uint> escRoute = new List<uint>();
		
		// Keeps as many recorded points from the front as there are remaining steps, then reverses
		// them. With stepMax 5, step 2 and a record [10,11,12,13], it takes [10,11,12] and returns
		// [12,11,10].
		uint stepCount = playerDungeon.stepMax - playerDungeon.step;
		for ( int i = 0; i < stepCount; ++i ) {
			if ( _escapeRoute.Count <= i ) {
				break;
			}
			escRoute.Add( _escapeRoute[ i ] );
		}
		escRoute.Reverse();
		return escRoute;
	}

	/// <summary>
	/// 脱出用の行路をクリア.
	/// </summary>
	public void clearEscapeRoute() {
		_escapeRoute.Clear();
	}


// ダンジョンのアクションログ用. クライアント側で作ったものがない場合はとりあえずこれを使用
	public void updateActionLogCache() {
		// Starts a new snapshot with the same type as the current cache, so a cache must already
		// exist.
		updateActionLogCache( _actLogCache.type );
	}
	/// <summary>
	/// Captures exp, HP, luck, current point, conditions, attribute tolerances and force-opened
	/// points as the "before" state for the next delta.
	/// </summary>
	public void updateActionLogCache( DungeonActionLog.DeltaData.TYPE cacheType ) {
		_actLogCache = new ActionLogCache(
			cacheType,
			new DungeonActionLog.Snapshot(
				exp, hp, luck, dungeon.pointId, _conditions, _tmpAttrTolerance,
				getPlayingDungeonPoints( ( point ) => { return point.isForceOpen; } )
				)
			);
	}
	/// <summary>
	/// Compares the current state against the cached snapshot; the cache itself is left unchanged.
	/// </summary>
	public DungeonActionLog.DeltaData createActionLogDeltaFromCache() {
		Sys.assert( _actLogCache != null, "action log cache is not seted." );
		DungeonActionLog.DeltaData delta = _actLogCache.createDelta(
			new DungeonActionLog.Snapshot(
				exp, hp, luck, dungeon.pointId, _conditions, _tmpAttrTolerance,
				getPlayingDungeonPoints( ( point ) => { return point.isForceOpen; } )
				)
			);
		return delta;	// 変わってないならnull
	}
	/// <summary>
	/// A point id of 0 is ignored; otherwise the point is appended to the move option of a USE_MOVE
	/// cache.
	/// </summary>
	public void addActionLogCacheMovePoint( uint toPointId ) {
		if ( toPointId == 0 ) {
			return;
		}
		Sys.assert( _actLogCache != null, "action log cache is not seted." );
		Sys.assert( _actLogCache.type == DungeonActionLog.DeltaData.TYPE.USE_MOVE, "action log cache type is not MOVE." );
		DungeonActionLog.DeltaData.MoveOption opt = ( _actLogCache.option as DungeonActionLog.DeltaData.MoveOption );
		Sys.assert( opt != null, "action log cache option is invalid." );
		opt.add( toPointId );
	}
	/// <summary>
	/// Fills the coop option of a USE_COOP cache with the card id, target point ids, the character
	/// codes of player-controller targets, the appear ids of enemy targets, and a copy of the
	/// card's random values.
	/// </summary>
	public void setActionLogCacheCoopCard( Card card, CardFunc.Target target ) {
		Sys.assert( _actLogCache != null, "action log cache is not seted." );
		Sys.assert( _actLogCache.type == DungeonActionLog.DeltaData.TYPE.USE_COOP, "action log cache type is not COOP." );
		DungeonActionLog.DeltaData.CoopCardOption opt = ( _actLogCache.option as DungeonActionLog.DeltaData.CoopCardOption );
		Sys.assert( opt != null, "action log cache option is invalid." );

		List<uint> targetPointIds = new List<uint>();
		target.points.ForEach( ( point ) => { targetPointIds.Add( point.data.data.pointId ); } );
		List<string> targetCharaCodes = new List<string>();
		List<uint> targetEnemyAppearIds = new List<uint>();
		// Units are scanned twice, once per target kind; a unit that fails either cast is skipped
		// in that pass.
		if ( target.units != null ) { 
			target.units.ForEach( ( unit ) => {
				AbstractPlayerController a0 = ( unit as AbstractPlayerController );
				if ( a0 == null ) {
					return;
				}
				AbstractCharacter a1 = ( a0.unit as AbstractCharacter );
				if ( a1 == null ) {
					return;
				}
				targetCharaCodes.Add( a1.characterCode );
			});
			target.units.ForEach( ( unit ) => {
				GameMainEnemyUnit a0 = ( unit as GameMainEnemyUnit );
				if ( a0 == null ) {
					return;
				}
				Enemy a1 = ( a0.unit as Enemy );
				if ( a1 == null ) {
					return;
				}
				targetEnemyAppearIds.Add( a1.appearId ); 
			});
		}

		List<uint> randVals = new List<uint>( card.randValues );

		opt.set(
			cardId: card.m.cardId,
			targetPointIds: targetPointIds,
			targetCharaCodes: targetCharaCodes,
			targetEnemyAppearIds: targetEnemyAppearIds,
			randValues: randVals
			);
	}

	/// <summary>
	/// Searches the active deck, then the class deck, then prize cards of the same type by
	/// reference, returning the first match.
	/// </summary>
	public PossessionCard findPosCard( Card card ) {
		PossessionCard dst = null;
		
		dst = curDeck.findDeckCard( card );
		if ( dst != null ) {
			return dst;
		}
		dst = classDeck.findDeckCard( card );
		if ( dst != null ) {
			return dst;
		}
		List<PossessionCard> posCards = getTempPosCards( card.m.type );
		dst = posCards.Find( ( c ) => { return c.data == card; } );
		if ( dst != null ) {
			return dst;
		}
		return null;
	}
	
	public PossessionCard findPosCard( uint uid ) {
		PossessionCard dst = null;
		
		dst = curDeck.findDeckCard( uid );
		if ( dst != null ) {
			return dst;
		}
		dst = classDeck.findDeckCard( uid );
		if ( dst != null ) {
			return dst;
		}

		dst = findTempPosCard( uid );
		if ( dst != null ) {
			return dst;
		}
		return null;
	}

	/// <summary>
	/// カードを使用した場合はisUsedCardをtrueに、
	/// 使用せず捨てた場合はisUsedCardをfalseにする.
	/// カードを使用した時だけ、リロード回数が減る
	/// </summary>
	/// <param name="card">Card.</param>
	/// <param name="isUsedCard">If set to <c>true</c> is used card.</param>
	/// <param name="isShuffle">If set to <c>true</c> is shuffle.</param>
	public void throwCard( PossessionCard card, bool isUsedCard = true, bool isShuffle = false  ) {
		// cond is true under AVOIDANCE_RELOAD unless the card id is in
		// NOT_AVOIDANCE_RELOAD_CARD_IDS, and it is passed to the owning deck's throwCard. Prize
		// cards are instead removed from both temp collections, and every card is taken out of the
		// hand.
		bool cond = ( isCondition( CONDITION.AVOIDANCE_RELOAD ) && !NOT_AVOIDANCE_RELOAD_CARD_IDS.Contains( card.data.m.cardId ) );
		switch ( card.posType ) {
		case PossessionCard.TYPE.DECK:
			curDeck.throwCard( card, isUsedCard, cond, isShuffle );
			break;
		case PossessionCard.TYPE.CLASS:
			classDeck.throwCard( card, isUsedCard, cond, isShuffle );
			break;
        case PossessionCard.TYPE.PRIZE:
			if ( _tempCards.ContainsKey( card.data.uid ) ) {
				_tempCards.Remove( card.data.uid );
			}
			if ( _tempPosCards.Contains( card ) ) {
				_tempPosCards.Remove( card );
			}
        	break;
    	default:
        	Sys.assert( false, "unknown type = " + card.posType );
			break;
		}

		playerDungeon.removeHandCard( card );
	}

	public List<PossessionClass> getClasses() {
		return _classes;
	}

	/// <summary>
	/// Returns 0 without DOWN_DAMAGE. Otherwise it returns the condition's base reduction plus a
	/// burst bonus derived from the defence risk bet, and marks that a defence value was computed.
	/// </summary>
	public override uint calcDefence() {
		if ( !isCondition( CONDITION.DOWN_DAMAGE ) ) {
			return 0;
		}
		ConditionParam param = getConditionParam( CONDITION.DOWN_DAMAGE );
		uint defAc = 0;

		// 加護はリスクベッドを参照
		defAc = (uint)getBurstValue( (int)param.downDamageValue, getDefenceRiskBet );

		_isCalcDefence = true;
		return param.downDamageValue + defAc;
	}

	public void resetCalcDefenced() {
		_isCalcDefence = false;
	}

	// 現在のベッド額を直前のベッド額にして0にする
	public override void useRiskBet() {
		EnemyBattle eb = playerDungeon.enemyBattle;
		if ( eb == null ) {
			return;
		}
		eb.prevRiskBet = eb.totalRiskBet;
		eb.turnRiskBet += eb.totalRiskBet;
		clearRiskBet();
	}

	public override void clearRiskBet() {
		EnemyBattle eb = playerDungeon.enemyBattle;
		if ( eb == null ) {
			return;
		}
		eb.totalRiskBet = 0;
	}

	// 初期化
	public void clearPrevRiskBet() {
		EnemyBattle eb = playerDungeon.enemyBattle;
		if ( eb == null ) {
			return;
		}
		eb.prevRiskBet = 0;
	}

	// 初期化
	public void clearTurnRiskBet() {
		EnemyBattle eb = playerDungeon.enemyBattle;
		if ( eb == null ) {
			return;
		}
		eb.turnRiskBet = 0;
	}

	// ベッド無し
	public void clearDefenceRiskBet() {
		EnemyBattle eb = playerDungeon.enemyBattle;
		if ( eb == null ) {
			return;
		}
		eb.defenceRiskBet = 0;
	}

	public override uint getRiskBet() {
		EnemyBattle eb = playerDungeon.enemyBattle;
		if ( eb == null ) {
			return 0;
		}
		return eb.totalRiskBet;
	}

	public uint getDefenceRiskBet() {
		EnemyBattle eb = playerDungeon.enemyBattle;
		if ( eb == null ) {
			return 0;
		}
		return eb.defenceRiskBet;
	}

	public override void addRiskBet( uint bet ) {
		EnemyBattle eb = playerDungeon.enemyBattle;
		if ( eb == null ) {
			return;
		}
		eb.totalRiskBet += bet;
	}

	public override void addDefenceRiskBet( uint bet ) {
		EnemyBattle eb = playerDungeon.enemyBattle;
		if ( eb == null ) {
			return;
		}
		eb.defenceRiskBet += bet;
	}

	/// <summary>
	/// データキャッシュから、ダンジョン行動ログ作成のネットワ＝クタスクを追加.
	/// </summary>
	/// <param name="tasks">Tasks.</param>
	/// <param name="parallelTasks">Parallel tasks.</param>
	public bool addNetworkApiActionLogTasksFromCache( ITaskHolder tasks, TaskSystem.Tasks parallelTasks=null ) {
		// Returns false and queues nothing when no snapshot has been taken.
		if ( _actLogCache == null ) {
			return false;
		}

		TaskQueue actLogTasks = new TaskQueue();
		actLogTasks.add(
			new NetworkApiTask(
				() => {
					// The delta is computed when the task runs, not when it is queued, so state
					// changes in between are included; returning null sends nothing when nothing
					// changed.
					DungeonActionLog.DeltaData delta = createActionLogDeltaFromCache();
					if ( delta == null ) {
						return null;
					}
					return new NetworkApiDungeonCreateActionLog( delta.type, characterCode ) {
						exp = delta.exp,
						hp = delta.hp,
						luck = delta.luck,
						pointId = delta.pointId,
						option = delta.option,
						enabledConditions = new List<ConditionParam>( delta.enabledConditions.Values ),
						disabledConditionTypes = delta.disabledConditions,
						enabledAttrs = new List<AttrParam>( delta.enabledAttrs.Values ),
						disabledAttrs = delta.disabledAttrs,
						openedPointIds = delta.openedPointIds
					};
				}
				)
			);
		// After the log request, the local save runs and then the snapshot is refreshed, so the
		// next delta starts from the state that was just logged.
		actLogTasks.add( new LocalSaveTask() );
		actLogTasks.add(
			new Task(
				()=>{
					updateActionLogCache();
				}
				)
			);

		// Caller-supplied tasks go into a second queue added to the same TaskSystem as the
		// action-log queue.
		TaskQueue parallelQueue = new TaskQueue();
		if ( parallelTasks != null ) {
			parallelQueue.add( parallelTasks );
		}


		TaskSystem tasksSystem = new TaskSystem();
		tasksSystem.add( actLogTasks );
		tasksSystem.add( parallelQueue );

		tasks.add( tasksSystem );
		
		return true;
	}

	public void addTempMoney( uint value ) {
		_tempMoney += value;
	}

	/// <summary>
	/// Floors at zero: 50 minus 80 leaves 0.
	/// </summary>
	public void subTempMoney( uint value ) {
		if ( _tempMoney < value ) {
			_tempMoney = 0;
			return;
		}
		_tempMoney -= value;
	}

	public void clearTempMoney() {
		_tempMoney = 0;
	}

	/// <summary>
	/// Prize cards have no reload cycle, so PRIZE yields an empty list; an unknown position type
	/// yields null.
	/// </summary>
	public List<PossessionCard> getReloadingCards( MasterCard.TYPE type, PossessionCard.TYPE posType ) {
		switch( posType ) {
		case PossessionCard.TYPE.DECK:
			return curDeck.getReloadingCards( type );
		case PossessionCard.TYPE.CLASS:
			return classDeck.getReloadingCards( type );
		case PossessionCard.TYPE.PRIZE:
			return new List<PossessionCard>();
		default:
			return null;
		}
	}
	public List<PossessionCard> getReloadedCards( MasterCard.TYPE type, PossessionCard.TYPE posType ) {
		switch( posType ) {
		case PossessionCard.TYPE.DECK:
			return curDeck.getReloadedCards( type );
		case PossessionCard.TYPE.CLASS:
			return classDeck.getReloadedCards( type );
		case PossessionCard.TYPE.PRIZE:
			return getTempPosCards( type );
		default:
			return null;
		}
	}

	public List<PossessionCard> getCards( MasterCard.TYPE type, PossessionCard.TYPE posType ) {
		switch( posType ) {
		case PossessionCard.TYPE.DECK:
			return curDeck.getCards( type );
		case PossessionCard.TYPE.CLASS:
			return classDeck.getCards( type );
		case PossessionCard.TYPE.PRIZE:
			return getTempPosCards( type );
		default:
			return null;
		}
	}


	public void setTempMoney( uint tempMoney ) {
		_tempMoney = tempMoney;
	}

	/// <summary>
	/// Makes isEnableRetry true from now.
	/// </summary>
	public void setCurrentTimeToEnableRetryTime() {
		_enableRetryTime = SingletonBaseWithGameObject<TimeManager>.getInstance().now();
	}

	// ダンジョンからの脱出
	public void escapeDungeon( uint dungeonId, uint floorId ) {
		CharacterDungeon cd = getCharacterDungeon( dungeonId );
		cd.escapeDungeon( floorId );

		exitDungeon();
	}

	// 一時的に所持しているアイテムをクリア
	public void exitDungeon() {
		curDeck.clearReload();	// ダンジョン中に使ったものと&捨ててるものはクリア
		classDeck.clearReload();
		clearTempCards();
		clearTempItems();
		clearTempLosts();
	}

	/// <summary>
	/// Stores a fresh serialized copy of playerDungeon, which serializeLocalSave writes out and
	/// deserializeLocalSave replays.
	/// </summary>
	public void backUpPlayerDungeon() {
		Dictionary<string, object> data = new Dictionary<string, object>();
		playerDungeon.serializeLocalSave( data );
		_savePlayerDungeon = data;
	}

	public void clearBackUpPlayerDungeon() {
		_savePlayerDungeon = null;
	}

	/// <summary>
	/// LESSER_GOOD_LUCK halves first, then BONUS_LUCK multiplies by 1.5, truncating at each step: 7
	/// becomes 3, then 4. With only BONUS_LUCK, 7 becomes 10.
	/// </summary>
	public uint getLuckUpValue( uint value ) {
		uint v = value;
		if ( isCondition( CONDITION.LESSER_GOOD_LUCK ) ) {
			v = (uint)( (float)v * 0.5f );
		}
		if ( isCondition( CONDITION.BONUS_LUCK ) ) {
			v = (uint)( (float)v * LUCK_BONUS_RATE );
		}
		return v;
	}

	public void clearOnSetParam() {
		if ( _onSetParam == null ) {
			return;
		}
		_onSetParam = null;
	}


// private
	Deck createDeck() {
		// Capacity is passed as a callback so existing decks follow level changes.
		return new Deck( () => { return deckCardMax; } );
	}

	/// <summary>
	/// Replaces any existing entry for the dungeon with fresh progress built from master data and
	/// the given appearId.
	/// </summary>
	void resetCharacterDungeon( uint dungeonId, uint appearId ) {
		_dungeonInfos.Remove( dungeonId );
		MasterDungeon md = SingletonBase<DataManager>.getInstance().masterDungeon.get( dungeonId );
		_dungeonInfos.Add( dungeonId, new CharacterDungeon( md, appearId ) );
	}
	

//  プレイヤーレベルの更新時
	void updateLevelParams() {
		MasterPlayerDriver masterPlayer = SingletonBase<DataManager>.getInstance().masterPlayer;
		MasterLevel level = masterPlayer.getLevel( _level );

		_hpMax = level.hpMax;
		fixHp();
		if ( _level > 1 ) {
			MasterLevel prevLevel = masterPlayer.getLevel( _level - 1 );
			if ( _luckMax < LUCK_MAX_LIMIT ) {
				_luckMax += level.luckMax - prevLevel.luckMax;
				if ( _luckMax >= LUCK_MAX_LIMIT ) {
					_luckMax = LUCK_MAX_LIMIT;
				}
			}
		}

		if ( _level >= masterPlayer.levelMax ) {
			_exp = level.exp;
		}
		execSetHPParam();
		execSetLuckParam();

		execSetExpParam();
	}

	/// <summary>
	/// The three notifiers do nothing without a listener; otherwise each sends a new payload
	/// carrying the current values.
	/// </summary>
	void execSetHPParam( bool ignoreCondition = false ) {
		if ( _onSetParam == null ) {
			return;
		}
		_onSetParam( new SetHPValueInfo( hp, hpMax, ignoreCondition ) );
	}

	void execSetLuckParam( bool ignoreCondition = false ) {
		if ( _onSetParam == null ) {
			return;
		}
		_onSetParam( new SetLuckValueInfo( _luck, _luckMax, ignoreCondition ) );
	}

	void execSetExpParam() {
		if ( _onSetParam == null ) {
			return;
		}
		_onSetParam( new SetExpValueInfo( _exp, expRatio, _level ) );
	}


// override
	protected override void fixHp() {
		base.fixHp();
		execSetHPParam();
	}


	/// <summary>
	/// Holds the action type, the "before" snapshot and an option object created for that type;
	/// move and coop data are added to the option before the delta is built.
	/// </summary>
	class ActionLogCache {
		DungeonActionLog.DeltaData.TYPE _type;
		DungeonActionLog.Snapshot _before;
		DungeonActionLog.DeltaData.AbstractOption _option;
		public ActionLogCache( DungeonActionLog.DeltaData.TYPE cacheType, DungeonActionLog.Snapshot cacheBefore ) {
			_type = cacheType;
			_before = cacheBefore;
			_option = DungeonActionLog.DeltaData.createOption( cacheType );
		}
		public DungeonActionLog.DeltaData.TYPE type { get { return _type; } }
		public DungeonActionLog.DeltaData.AbstractOption option { get { return _option; } }
		
		public DungeonActionLog.DeltaData createDelta( DungeonActionLog.Snapshot cacheAfter ) {
			bool dummy = false;
			// The constructor's out flag decides the result: when it comes back false, null is
			// returned.
			DungeonActionLog.DeltaData delta = new DungeonActionLog.DeltaData( out dummy, type, _before, cacheAfter, option ); 
			if ( !dummy ) {
				return null;
			}
			return delta;
		}
	}


	/// <summary>
	/// Payloads are immutable and built at notification time, so each one reflects the values at
	/// the moment of the change.
	/// </summary>
	public class SetHPValueInfo : AbstractSetValueInfo {
		uint _hp;
		uint _hpMax;
		bool _ignoreCondition;
		public SetHPValueInfo( uint hp, uint hpMax, bool ignoreCondition ) {
			_hp = hp;
			_hpMax = hpMax;
			_ignoreCondition = ignoreCondition;
		}

		public override INFO_TYPE infoType { get { return AbstractSetValueInfo.INFO_TYPE.HP; } }

		public uint hp { get { return _hp; } }

		public uint hpMax { get { return _hpMax; } }

		public bool ignoreCondition {
			get { return _ignoreCondition; } 
		}
	}


	public class SetLuckValueInfo : AbstractSetValueInfo {
		uint _luck;
		uint _luckMax;
		bool _ignoreCondition;
		public SetLuckValueInfo( uint luck, uint luckMax, bool ignoreCondition ) {
			_luck = luck;
			_luckMax = luckMax;
			_ignoreCondition = ignoreCondition;
		}

		public override INFO_TYPE infoType { get { return AbstractSetValueInfo.INFO_TYPE.LUCK; } }

		public uint luck { get { return _luck; } }

		public uint luckMax { get { return _luckMax; } }

		public bool ignoreCondition { 
			get { return _ignoreCondition; } 
		}
	}


	public class SetExpValueInfo : AbstractSetValueInfo {
		uint _exp;
		float _expRatio;
		uint _level;
		public SetExpValueInfo( uint exp, float expRatio, uint level ) {
			_exp = exp;
			_expRatio = expRatio;
			_level = level;
		}

		public override INFO_TYPE infoType { get { return AbstractSetValueInfo.INFO_TYPE.EXP; } }

		public uint exp { get { return _exp; } }

		public float expRatio { get { return _expRatio; } }

		public uint level { get { return _level; } }
	}
}
