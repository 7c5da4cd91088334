/*
 * Saves an in-progress battle into a local-save dictionary and restores it onto a battle that has
 * already been rebuilt. serializeLocalSave reads the live scene, the current player character's
 * dungeon play state and its deck, and writes card uids, reload waits, character codes and
 * counters under fixed keys. deserializeLocalSave reads the same keys back, then trims or
 * overwrites the live state to match. Both methods reach the live state through the scene field,
 * so it must be set before either runs past its early returns. Restore order matters: the assist
 * lists are trimmed before the formation is rebuilt from them, and the hand arrays are cleared
 * before they are refilled.
 */
using System.Collections.Generic;
using UnityEngine;

public class Battle : AbstractData, ILocalSaveData {
	/// <summary>
	/// Written under "version" on every save, even when the rest of the state is skipped.
	/// </summary>
	public const uint VERSION = 1;

	private List<object> _battleLog;
	private uint _enemyAppearId; // エフェクトを発生させるエネミー編成ID
	private uint _useSkillCardId;
	private bool _fixedItemDrop; // アイテムドロップ確定判定
	private bool _fixedEscape; // 逃走成功確定判定
	private BattleScene _scene; // 再構築に必要なため

	public Battle() {

	}

	public List<object>	battleLog {
		get{ return _battleLog; }
		set{ _battleLog = value; }
	}

	public uint enemyAppearId {
		get{ return _enemyAppearId; }
		set{ _enemyAppearId = value; }
	}

	public uint useSkillCardId {
		get{ return _useSkillCardId; }
		set{ _useSkillCardId = value; }
	}

	public bool fixedItemDrop {
		get{ return _fixedItemDrop; }
		set{ _fixedItemDrop = value; }
	}

	public bool fixedEscape {
		get{ return _fixedEscape; }
		set{ _fixedEscape = value; }
	}

	public BattleScene scene {
		get{ return _scene; }
		set{ _scene = value; }
	}

	/// <summary>
	/// Clears dstData first, so no key from an earlier save survives. When there is no battle log
	/// or the enemy formation id is 0, only "version" is written and every other key is left out.
	/// </summary>
	public void serializeLocalSave(Dictionary<string, object> dstData) {
		dstData.Clear();
		dstData["version"] = VERSION;
		if (_battleLog == null) return;
		if (_enemyAppearId == 0) return;

		// バトルログ
		dstData["battleLog"] = _battleLog;

		// 各IDは基本的にリストに登録されている想定なので、見つからなければそのまま戦闘から抜けていいと思う.

		// エネミー編成
		dstData["enemyAppearId"] = _enemyAppearId;
		// 逃走成功・失敗に影響する
		dstData["useSkillCardId"] = _useSkillCardId;
		dstData["fixedEscape"] = _fixedEscape;
		dstData["fixedItemDrop"] = _fixedItemDrop;

		// From here on scene must be non-null; the player, current character, dungeon play and
		// enemy battle reached through it feed every key below.
		Player player = scene.playerCtrl.player;
		PlayerCharacter playerChar = player.getCurrentPlayerCharacter();
		PlayerDungeonPlay playerDungeon = playerChar.playerDungeon;
		EnemyBattle enemyBattle = playerDungeon.enemyBattle;

		// [フォーメーションカード] ゲージ消費カードリスト.
		List<object> serializedUsingBurstCard = new List<object>();
		// Uids are copied one by one into a List<object>, the element type used for every list in
		// the saved dictionary.
		foreach (uint uid in _scene.usingBurstCard) {
			serializedUsingBurstCard.Add(uid);
		}
		dstData["burstCardIds"] = serializedUsingBurstCard;

		// アシストパーティが減少している場合に備えて、戦闘中のキャラクターを保存する.
		List<AbstractCharacter> inBattleCharacters = enemyBattle.enemy.inBattleCharacters;
		List<object> realAssistsCharacterCodes = new List<object>();
		foreach (AbstractCharacter c in inBattleCharacters) {
			realAssistsCharacterCodes.Add(c.characterCode);
		}
		// Read back under the same key, where each entry is cast to string and compared with the
		// in-battle characters' codes.
		dstData["realAssists"] = realAssistsCharacterCodes;
		
		// バトルデッキのカード.
		List<object> deckCards = new List<object>();
		List<PossessionCard> battleDeckCards = playerChar.curDeck.getCards(MasterCard.TYPE.BATTLE);
		foreach (PossessionCard card in battleDeckCards) {
			// Each battle deck card is stored as its uid plus its reloadWait, so on restore the
			// wait is put back on the same card if that uid is still in the deck.
			Dictionary<string, object> cardDict = new Dictionary<string, object>();
			cardDict.Add("uid", card.data.uid);
			cardDict.Add("reloadWait", card.reloadWait);
			deckCards.Add(cardDict);
		}
		dstData["cards"] = deckCards;

		Dictionary<PossessionCard.TYPE, Dictionary<MasterCard.TYPE, PossessionCard[]>> handCards = playerDungeon.getHandCards();

		List<object> battleDeckHandCards = new List<object>();
		// Empty hand slots are saved as null rather than skipped, so every card keeps its slot
		// index; a hand [A, null, B] is saved as [uidA, null, uidB] and restore refills slots 0
		// and 2.
		PossessionCard[] handCardDatas = handCards[PossessionCard.TYPE.DECK][MasterCard.TYPE.BATTLE];
		foreach (PossessionCard c in handCardDatas) {
			if (c == null || c.data == null) {
				battleDeckHandCards.Add(null);
			}
			else {
				battleDeckHandCards.Add(c.data.uid);
			}
		}
		dstData["deckHandCards"] = battleDeckHandCards;

		List<object> prizeHandCards = new List<object>();
		// Same slot-preserving encoding as the deck hand, applied to the prize hand.
		PossessionCard[] prizeHandCardDatas = handCards[PossessionCard.TYPE.PRIZE][MasterCard.TYPE.BATTLE];
		foreach (PossessionCard c in prizeHandCardDatas) {
			if (c == null || c.data == null) {
				prizeHandCards.Add(null);
			}
			else {
				prizeHandCards.Add(c.data.uid);
			}
		}
		dstData["prizeHandCards"] = prizeHandCards;

		List<object> prizeCards = new List<object>();
		// The character's temporary cards; on restore, any temp card whose uid is missing from
		// this list is removed.
		List<Card> prizeCardDatas = playerChar.getTempCards();
		foreach (Card cd in prizeCardDatas) {
			prizeCards.Add(cd.uid);
		}
		dstData["prizeCards"] = prizeCards;

		// アシスト
		List<AbstractCharacter> assists = playerDungeon.assistCharacters;
		List<object> assistCodes = new List<object>();
		foreach (AbstractCharacter assist in assists) {
			assistCodes.Add(assist.characterCode);
		}
		dstData["assistCharacters"] = assistCodes;

		List<AbstractCharacter> assistParty = playerDungeon.assistPartyCharacters;
		List<object> assistPartyCodes = new List<object>();
		foreach (AbstractCharacter assist in assistParty) {
			assistPartyCodes.Add(assist.characterCode);
		}
		dstData["assistPartyCharacters"] = assistPartyCodes;

		// usingFormationCard and usingFormationCharacters are written only when a formation is in
		// use, so a restore without them leaves the cockpit formation as it is.
		List<object> usingFormationCharacters = new List<object>();
		// フォーメーション.
		FormationCard.Formation formation = _scene.cockpitCtrl.useFormationData;
		if (formation != null) {
			dstData["usingFormationCard"] = formation.m.cardId;
			foreach (AbstractCharacter c in formation.assists) {
				usingFormationCharacters.Add(c.characterCode);
			}
			dstData["usingFormationCharacters"] = usingFormationCharacters;
		}

		// ダンジョン内において戦闘カードを使用した回数.
		LocalSaveDataManager.serializeChild(dstData, "cardUseCounterInDungeon", playerDungeon.cardUseCounterInDungeon);

		// ターン内において戦闘カードを使用した回数.
		LocalSaveDataManager.serializeChild(dstData, "cardUseCounterInBattle", playerDungeon.cardUseCounterInBattle);

		// ダンジョン内において各ダンジョンアクションを行った回数.
		LocalSaveDataManager.serializeChild(dstData, "actionCounterInDungeon", playerDungeon.actionCounterInDungeon);
	}

	/// <summary>
	/// The battle log, enemy formation id and skill card id are parsed first. After that the method
	/// stops unless a battle log is present and scene is set, so everything below runs only against
	/// a live scene.
	/// </summary>
	public void deserializeLocalSave(Dictionary<string, object> data) {
		DataParser.parse<List<object>>(data, "battleLog", delegate(List<object> battleLog) {
			_battleLog = battleLog;
		});
		DataParser.parse<uint>(data, "enemyAppearId", delegate(uint enemyAppearId) {
			_enemyAppearId = enemyAppearId;
		});
		DataParser.parse<uint>(data, "useSkillCardId", delegate(uint useSkillCardId) {
			_useSkillCardId = useSkillCardId;
		});

		if (_battleLog == null) return;
		if (scene == null) return;

		DataParser.parse<bool>(data, "fixedEscape", delegate(bool fixedEscape) {
			_fixedEscape = fixedEscape;
		});
		DataParser.parse<bool>(data, "fixedItemDrop", delegate(bool fixedItemDrop) {
			_fixedItemDrop = fixedItemDrop;
		});

		Player player = scene.playerCtrl.player;
		PlayerCharacter character = player.getCurrentPlayerCharacter();
		PlayerDungeonPlay playerDungeon = character.playerDungeon;
		EnemyBattle enemyBattle = playerDungeon.enemyBattle;

		// [フォーメーションカード] ゲージ消費カードリスト.
		List<uint> returnBurstCardIds = new List<uint>();
		// The null argument passes no count delegate; each uid is collected in order and the whole
		// list goes to restoreBurst in one call.
		DataParser.parseList<uint>(data, "burstCardIds", null, delegate(int i, uint burstCardId) {
			returnBurstCardIds.Add(burstCardId);
		});

		// burstCardの復旧.
		_scene.restoreBurst(returnBurstCardIds);

		// アシストパーティが減少している場合、余分にリストにアシスタントパーティのキャラが存在するため、ここでリストから消しておく.
		List<AbstractCharacter> inBattleCharacters = enemyBattle.enemy.inBattleCharacters;
		// An in-battle character whose code is not in the saved list is removed from the assist
		// controller and then from inBattleCharacters. Removals are collected first because
		// removing from a List while a foreach runs over it throws.
		DataParser.parse<List<object>>(data, "realAssists", delegate(List<object> realAssists) {
			List<AbstractCharacter> removeCharacters = new List<AbstractCharacter>();
			foreach (AbstractCharacter c in inBattleCharacters) {
				bool exist = false;
				foreach (object realAssistCharacterCode in realAssists) {
					// Saved codes are stored as objects, so each one is cast to string for the
					// comparison.
					if (c.characterCode != (string)realAssistCharacterCode) continue;
					exist = true;
					break;
				}

				if (!exist) {
					_scene.assistCtrl.removeRealAssistByCharacterCode(c.characterCode);
					removeCharacters.Add(c);
				}
			}
			foreach (AbstractCharacter c in removeCharacters) {
				inBattleCharacters.Remove(c);
			}
		});
		
		// カード.
		DataParser.parse<List<object>>(data, "cards", delegate(List<object> cards) {
			// Each entry starts at uid 0 and reloadWait 0, and a value changes only when the
			// matching parse delegate sets it.
			foreach (Dictionary<string, object> cardDict in cards) {
				uint cardUid = 0;
				int cardReloadWait = 0;
				DataParser.parse<uint>(cardDict, "uid", delegate(uint uid) {
					cardUid = uid;
				});
				DataParser.parse<int>(cardDict, "reloadWait", delegate(int reloadWait) {
					cardReloadWait = reloadWait;
				});

				// A uid that is no longer in the deck is skipped; getCard asserts on it.
				if (!character.curDeck.isExistCard(cardUid)) continue;
				PossessionCard possessionCard = character.curDeck.getCard(cardUid);
				possessionCard.reloadWait = cardReloadWait;
			}
		});
		
		Dictionary<PossessionCard.TYPE, Dictionary<MasterCard.TYPE, PossessionCard[]>> handCards = playerDungeon.getHandCards();

		// 山札の手札.
		PossessionCard[] deckBattleHandCards = handCards[PossessionCard.TYPE.DECK][MasterCard.TYPE.BATTLE];
		// The struggle card is created before the hand is filled, so a saved uid equal to its uid
		// can be put back as this same object.
		PossessionCard struggle = playerDungeon.createStruggleCard(MasterCard.TYPE.BATTLE);
		// The first delegate blanks every slot before any entry is placed, so a slot whose saved
		// uid is neither the struggle card nor in the deck stays null; the last delegate handles
		// saved null entries.
		DataParser.parseList<uint>(data, "deckHandCards", delegate(int count) {
			// 手札リストをすべてnullにして、まっさらにする.
			for (int i = 0; i < deckBattleHandCards.Length; i++) {
				deckBattleHandCards[i] = null;
			}
		}, delegate(int i, uint uid) {
			Deck deck = character.curDeck;
			if (struggle.data.uid == uid) {
				// あがきカードの場合.
				deckBattleHandCards[i] = struggle;
			} else if (deck.isExistCard(uid)) {
				// デッキに存在する場合は、デッキからカードを取得する.
				deckBattleHandCards[i] = deck.getCard(uid);
			}
			// それ以外は存在しないため、カードは無効とする.
		}, delegate(int i) {
			deckBattleHandCards[i] = null;
		});
		
		// 獲得カードの復旧.
		List<uint> prizeCards = DataParser.parseList<uint>(data, "prizeCards");
		List<Card> tempPrizeCards = character.getTempCards();
		foreach (Card c in tempPrizeCards) {
			bool exist = false;
			foreach (uint uid in prizeCards) {
				if (c.uid != uid) continue;
				exist = true;
				break;
			}
			if (exist) continue;
			character.removeTempPosCard(character.findTempPosCard(c.uid));
		}

		// 獲得の手札.
		PossessionCard[] prizeBattleHandCards = handCards[PossessionCard.TYPE.PRIZE][MasterCard.TYPE.BATTLE];
		DataParser.parseList<uint>(data, "prizeHandCards", delegate(int count) {
			// 手札リストをすべてnullにして、まっさらにする.
			for (int i = 0; i < prizeBattleHandCards.Length; i++) {
				prizeBattleHandCards[i] = null;
			}
		}, delegate(int i, uint uid) {
			// Looked up only among the temp cards that survived the trimming above.
			if (character.isExistTempCard(uid)) {
				prizeBattleHandCards[i] = character.getTempPosCard(character.getTempCard(uid));
			}
			// それ以外は存在しないため、カードは無効とする.
		}, delegate(int i) {
			prizeBattleHandCards[i] = null;
		});

		// アシストキャラクター設定.
		List<AbstractCharacter> assistCharacters = playerDungeon.assistCharacters;
		DataParser.parse<List<object>>(data, "assistCharacters", delegate(List<object> assistCodes) {
			// Characters whose codes were not saved are collected first and removed after the loop.
			List<AbstractCharacter> removeCharacters = new List<AbstractCharacter>();
			foreach (AbstractCharacter c in assistCharacters) {
				// Contains on a List<object> compares with Equals, so a saved code matches when it
				// is an equal string.
				if (assistCodes.Contains(c.characterCode)) continue;
				removeCharacters.Add(c);
			}
			// Removal runs after the loop so the list is not changed while it is being enumerated.
			foreach (AbstractCharacter c in removeCharacters) {
				playerDungeon.removeAssistPlayer(c);
			}
		});

		// アシストパーティーキャラクター設定.
		List<AbstractCharacter> assistPartyCharacters = playerDungeon.assistPartyCharacters;
		DataParser.parse<List<object>>(data, "assistPartyCharacters", delegate(List<object> assistPartyCodes) {
			List<AbstractCharacter> removeCharacters = new List<AbstractCharacter>();
			foreach (AbstractCharacter c in assistPartyCharacters) {
				if (assistPartyCodes.Contains (c.characterCode))
					continue;
				removeCharacters.Add(c);
			}
			foreach (AbstractCharacter c in removeCharacters) {
				playerDungeon.removeAssistPartyPlayer (c);
			}
		});

		// フォーメーション設定. ※アシストキャラクターがセットされた後に復旧する.
		MasterFormationCard usingFomationCard = null;
		// A saved formation card id is looked up in master data; if no id is saved or the lookup
		// gives null, the formation is not restored.
		DataParser.parse<uint>(data, "usingFormationCard", delegate(uint value) {
			usingFomationCard = DataManager.getInstance().masterCard.getFormation(value);
		});
		if (usingFomationCard != null) {
			DataParser.parse<List<object>>(data, "usingFormationCharacters", delegate(List<object> usingFormationCharacters) {
				// アシストリストから対象のキャラクターをピックアップする.
				List<AbstractCharacter> characters = new List<AbstractCharacter>();

				// アシスト.
				foreach (AbstractCharacter c in assistCharacters) {
					// Characters are picked from the assist list first and then from the assist
					// party, each code once; a code found in both lists keeps the assist entry.
					if (!usingFormationCharacters.Contains(c.characterCode)) continue;

					bool exist = false;
					foreach (AbstractCharacter d in characters) {
						if (d.characterCode == c.characterCode) {
							exist = true;
							break;
						}
					}
					if (exist) continue;

					characters.Add(c);
				}

				// アシストパーティ.
				foreach (AbstractCharacter c in assistPartyCharacters) {
					if (!usingFormationCharacters.Contains(c.characterCode)) continue;

					bool exist = false;
					foreach (AbstractCharacter d in characters) {
						if (d.characterCode == c.characterCode) {
							exist = true;
							break;
						}
					}
					if (exist) continue;
					
					characters.Add(c);
				}

				// With no matching characters, no formation is built and the cockpit keeps
				// whatever it already had.
				if (characters.Count <= 0) return;

				List<BattleCard> battleCards = new List<BattleCard>();
				// Each picked character gets a new BattleCard built from its avatar class's battle
				// card id, in the same order as the characters.
				foreach (AbstractCharacter formationCharacter in characters) {
					MasterClass mc = formationCharacter.avatar.classInfo;
					MasterBattleCard mbc = DataManager.getInstance().masterCard.getBattle(mc.battleCardId);
					BattleCard bc = CardFactory.create(mbc.cardId, mbc, null) as BattleCard;
					
					battleCards.Add (bc);
				}

				// The rebuilt formation, plus a new FormationCard wrapped around the player's own
				// card for that id, are set on the cockpit controller.
				FormationCard.Formation formation = new FormationCard.Formation(usingFomationCard, characters, battleCards);
				scene.cockpitCtrl.useFormationData = formation;
				scene.cockpitCtrl.useFormationCard = new FormationCard(player.getUniqueCard(formation.m.cardId) as FormationCard);
			});
		}

		// Each counter restores itself from the sub-dictionary that
		// LocalSaveDataManager.serializeChild wrote under the same key.
		DataParser.parse <Dictionary<string, object>>(data, "cardUseCounterInDungeon", delegate(Dictionary<string, object> saveCardUseCounterInDungeon) {
			playerDungeon.cardUseCounterInDungeon.deserializeLocalSave(saveCardUseCounterInDungeon);
		});

		DataParser.parse <Dictionary<string, object>>(data, "cardUseCounterInBattle", delegate(Dictionary<string, object> saveCardUseCounterInBattle) {
			playerDungeon.cardUseCounterInBattle.deserializeLocalSave(saveCardUseCounterInBattle);
		});

		DataParser.parse <Dictionary<string, object>>(data, "actionCounterInDungeon", delegate(Dictionary<string, object> saveActionCounterInDungeon) {
			playerDungeon.actionCounterInDungeon.deserializeLocalSave(saveActionCounterInDungeon);
		});
	}
}
