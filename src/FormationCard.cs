/*
 * Formation cards combine the current player's assist or party members into formations and resolve
 * the card's chained effects in battle. selectFormations matches members against each formation
 * master's class and grade slots, building formations whose summed battle-card values feed
 * assignFormationData. In battle, select picks one rate by weight, follows its chain groups and
 * returns the effects of each linked rate. addEffectTasks runs them, optionally after a hit check,
 * and counts uses for a player invoker so that once-per-battle functions are blocked later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FormationCard : Card {

    /// <summary>
    /// A chainGroupNo of 0 ends a chain.
    /// </summary>
    private const uint NOT_CHAIN_GROUP_NO = 0;
    public static readonly Hashtable FORMATION_CARD_TYPE_STRING = new Hashtable() {
        {"FormationCardAtk", "Atk_"},
        {"FormationCardDef", "Def_"}
    };

    /// <summary>
    /// One step of a chained activation: the resolved cut name, the rate's non-null effects and
    /// whether a hit check precedes them.
    /// </summary>
    public class SelectResult {

        private string _cutName;
        private List<MasterCard.Effect> _effects;
        private bool _isNeedHitCheck;

        public SelectResult(string cutName, List<MasterCard.Effect> effects, bool isHitCheck) {

            Sys.assert(cutName != null, "cutName is null.");
            Sys.assert(cutName.Length != 0, "cutName is empty.");
            Sys.assert(effects != null, "effects is null.");
            Sys.assert(effects.Count > 0, "effects is empty.");

            _cutName = cutName;
            _effects = effects;
            _isNeedHitCheck = isHitCheck;
        }

        public string cutName {
            get { return _cutName; }
        }

        public List<MasterCard.Effect> effects {
            get { return _effects; }
        }

        public bool isNeedHitCheck {
            get { return _isNeedHitCheck; }
        }
    }

    public class Formation {

        private MasterFormationCard _m;
        private List<AbstractCharacter> _assists;
        private uint _battleValue;
        private List<BattleCard> _battleCards;

        public Formation(MasterFormationCard m, List<AbstractCharacter> assists, List<BattleCard> battleCards) {
            _m = m;
            _assists = assists;
            _battleCards = battleCards;

            // パーティ編成で、ベースクラスが異なる場合は、効果値はボーナスしない
            MasterClass.ROLE_TYPE roleType = _assists[0].avatar.classInfo.roleType;
            bool lostBonus = false;
            // Each assist is compared with the one before it, so any role differing from the first
            // assist's role sets lostBonus; the list must hold at least one member.
            for (int n = 1;n < assists.Count;n++) {
                AbstractCharacter assist = assists[n];
                bool twinFlag = assist.avatar.classInfo.roleType == roleType;
                roleType = assist.avatar.classInfo.roleType;
                if (twinFlag) {
                    continue;
                }
                // 同じベースクラスに一致しなかった
                lostBonus = true;
                break;
            }

            // カードの効果値を計算
            for (int n = 0;n < battleCards.Count;n++) {

                AbstractCharacter assist = assists[n];
                // Assists and battle cards are index-aligned. Without a shared role only CENTER
                // members' cards count: roles [X, X] with values 10 and 5 give 15, while [CENTER,
                // Y] gives just 10.
                if (lostBonus && assist.avatar.classInfo.roleType != MasterClass.ROLE_TYPE.CENTER) {
                    continue;
                }

                BattleCard battleCard = battleCards[n];
                uint effectValue = 0;
                // 編成時には効果値をすべて含んでる前提
                uint.TryParse(battleCard.dispEffectValue, out effectValue);

                // A display effect value that is not numeric adds 0.
                _battleValue += effectValue;
            }

        }

        public MasterFormationCard m {
            get { return _m; }
        }

        public List<AbstractCharacter> assists {
            get { return _assists; }
        }

        public uint battleValue {
            get { return _battleValue; }
        }

        public List<BattleCard> battleCards {
            get { return _battleCards; }
        }

    }

    private BattleAttr.ATTR[] _attrs;
    private string _battleEffectValue = string.Empty;

    public FormationCard(uint uid, MasterCard master, uint[] randomValues = null)
    : base(uid, master, randomValues) {
        Sys.assert(master.type == MasterCard.TYPE.FORMATION, "type is invalid. " + m.type);

        MasterFormationCard mfc = master as MasterFormationCard;
        // Each attribute string is resolved through getRef; entries that are not unsigned numbers
        // keep the enum's default value.
        _attrs = new BattleAttr.ATTR[mfc.attrStrs.Length];
        for (int n = 0;n < mfc.attrStrs.Length;n++) {
            string v = getRef(mfc.attrStrs[n]);
            uint a = 0;
            if (!uint.TryParse(v, out a)) {
                continue;
            }
            _attrs[n] = (BattleAttr.ATTR)a;

        }
    }

    public FormationCard(FormationCard copyBase)
    : base(copyBase.uid, copyBase.m, copyBase._randValues) {

        // Shares the attribute array with the copy base; the base constructor received the same
        // rand values array, so it reuses the rolls and rebuilds derived text from them.
        this._attrs = copyBase._attrs;
        this._battleEffectValue = copyBase._battleEffectValue;

    }
    
    public string classEmblem {
        get {
            // getRef is applied again to the already resolved display text.
            return getRef(dispValues[(int)MasterFormationCard.DISP_INDEX.DISP_CLASS_EMBLEM]);
        }
    }
    
    public string battleEffectValue {
        get {
            return _battleEffectValue;
        }
    }

    public string dispEffectValueMark {
        get {
            return getRef(dispValues[(int)MasterFormationCard.DISP_INDEX.DISP_EFFECT_VALUE_MARK]);
        }
    }

    public MasterFormationCard cm {
        get {
            return (MasterFormationCard)m;
        }
    }
    
    static public void selectFormations(
        MasterFormationCard.FORMATION_TYPE type,
        out List<Formation> highPriorityFormations,
        out List<Formation> lowPriorityFormations
    ) {
        // The first member set found for a master card goes to highPriorityFormations; later,
        // disjoint sets for the same card go to lowPriorityFormations.
        highPriorityFormations = new List<Formation>();
        lowPriorityFormations = new List<Formation>();

        MasterCard[] cards = SingletonBase<DataManager>.getInstance().masterCard.getCards(MasterCard.TYPE.FORMATION);
            PlayerDriver playerDriver = SingletonBase<DataManager>.getInstance().player;
            Sys.assert(playerDriver != null, "player is null.");
            Player player = playerDriver.getMine();
            Sys.assert(player != null, "mine is null.");
            PlayerCharacter playerCharacter = player.getCurrentPlayerCharacter();
            Sys.assert(playerCharacter != null, "currentPlayerCharacter is null.");
            PlayerDungeonPlay dungeonPlay = playerCharacter.playerDungeon;
            Sys.assert(dungeonPlay != null, "dungeonPlay is null.");

            // 分類ごとの仲間
            List<AbstractCharacter> membersList = new List<AbstractCharacter>();
            // EXRANKER gathers no members and so yields no formations.
            switch (type) {
            case MasterFormationCard.FORMATION_TYPE.ASSIST:
                membersList.AddRange(dungeonPlay.assistCharacters);
                break;
            case MasterFormationCard.FORMATION_TYPE.PARTY:
                membersList.AddRange(dungeonPlay.assistPartyCharacters);
                break;
            case MasterFormationCard.FORMATION_TYPE.EXRANKER:
                break;
            default:
                Sys.assert(false, "Unknown formation type." + type);
                break;
            }

            // 仲間キャラのバトルカード
            Dictionary<uint, Dictionary<MasterClass.GRADE, BattleCard>> iDictionary = new Dictionary<uint, Dictionary<MasterClass.GRADE, BattleCard>>();
            // Caches one battle card per class type and grade, created from the class's battle
            // card id, for the slot matching below.
            foreach (AbstractCharacter member in membersList) {
                MasterClass masterClass = member.avatar.classInfo;
                uint classType = masterClass.type;
                MasterClass.GRADE grade = masterClass.grade;

                if (!iDictionary.ContainsKey(classType)) {
                    iDictionary.Add(classType, new Dictionary<MasterClass.GRADE, BattleCard>());
                }

                if (iDictionary[classType].ContainsKey(grade)) {
                    continue;
                }

                MasterBattleCard masterBattleCard = SingletonBase<DataManager>.getInstance().masterCard.getBattle(masterClass.battleCardId);

                BattleCard battleCard = (CardFactory.create(masterBattleCard.cardId, masterBattleCard) as BattleCard);

                iDictionary[classType].Add(grade, battleCard);
            }

            // 仲間キャラと同一キャラはリストから削除する(スキルバグ修正)
            int memberIndex = 0;
            // Removes later entries sharing a characterCode and keeps the first, so codes a, b, a
            // become a, b. memberIndex is not reset, since earlier entries already have no
            // duplicates.
            while (true) {
                int? duplicationIndex = null;
                for (; memberIndex < membersList.Count; memberIndex++) {
                    AbstractCharacter member1 = membersList[memberIndex];
                    for (int j = 0; j < membersList.Count; j++) {
                        if (memberIndex == j) {
                            continue;
                        }
                        AbstractCharacter member2 = membersList[j];
                        if (!member1.characterCode.Equals(member2.characterCode)) {
                            continue;
                        }
                        duplicationIndex = j;
                        break;
                    }
                    if (duplicationIndex != null) {
                        break;
                    }
                }
                if (duplicationIndex == null) {
                    break;
                }
                membersList.RemoveAt(duplicationIndex.Value);
            }

            // 分類が一致した、キャラとバトルカードのリスト作成
            foreach (MasterFormationCard masterFormationCard in cards) {
                List<AbstractCharacter> tmpMembers = new List<AbstractCharacter>(membersList);
                bool isFirst = true;

                // Repeats while another full set of unused members fits this master card's slots,
                // each set taking its members out of tmpMembers.
                while (true) {
                    List<AbstractCharacter> assistCharacters = new List<AbstractCharacter>();
                    List<BattleCard> assistBattlecards = new List<BattleCard>();

                    uint[] classTypes = masterFormationCard.classTypes;
                    List<MasterClass.GRADE>[] grades = masterFormationCard.grades;
                    // 他メンバーの順にクラス・グレードが一致してる場合に配列に登録
                    for (int i = 0; i < classTypes.Length; i++) {
                        // Each slot takes the first unused member whose class matches and whose
                        // grade is allowed. Grade 0 in a slot accepts any grade.
                        foreach (AbstractCharacter members in tmpMembers) {
                            MasterClass masterClass = members.avatar.classInfo;
                            if (classTypes[i] != masterClass.type) {
                                continue;
                            }
                            if (!grades[i].Contains((MasterClass.GRADE)0) && !grades[i].Contains(masterClass.grade)) {
                                continue;
                            }
                            if (assistCharacters.Contains(members)) {
                                continue;
                            }

                            // The lookup succeeds because every gathered member's class type and
                            // grade was cached above.
                            assistBattlecards.Add(iDictionary[masterClass.type][masterClass.grade]);
                            assistCharacters.Add(members);
                            break;
                        }
                    }

                    // 指定分類を満たすメンバーがいない
                    if (assistCharacters.Count != masterFormationCard.classTypes.Length) {
                        break;
                    }
                    // 該当キャラを除外
                    foreach (AbstractCharacter assist in assistCharacters) {
                        // Removing the picked members makes the next round draw only on the
                        // others.
                        tmpMembers.Remove(assist);
                    }
                    Formation formation = new Formation(
                                              masterFormationCard,
                                              assistCharacters,
                                              assistBattlecards
                                          );

                    // Example: a card needing one class-5 member, with two such members available,
                    // yields one high-priority and one low-priority formation.
                    if (isFirst) {
                        highPriorityFormations.Add(formation);
                        isFirst = false;
                    } else {
                        lowPriorityFormations.Add(formation);
                    }
                }

            }

        }

    // 要件を満たした効果のリストを返す
    public List<SelectResult> select(GameSceneRoot scene) {


        List<SelectResult> effectsList = new List<SelectResult>();
        
        List<MasterCard.Rate> rates = getRatesWithCheckRequirement(scene);

        if (rates.Count == 0) {
            // null, not an empty list, signals that no rate is eligible.
            return null;
        }
        
        MasterCard.Rate effectRate = getFixedEffectRate(rates);
        MasterFormationCard.FormationRate formationRate = effectRate as MasterFormationCard.FormationRate;

        //チェイングループをたどる
        List<MasterFormationCard.FormationRate> fullChainExecRate = appendChainGroup(formationRate);

        // Each rate in the chain becomes one SelectResult in chain order; rates without matching
        // effects are skipped, so the list may be empty.
        foreach (MasterFormationCard.FormationRate execRate in fullChainExecRate) {

            MasterCard.Effect[] effects = createEffectsByRate(execRate);

            List<MasterCard.Effect> availabelEffects = new List<MasterCard.Effect>();
            foreach (MasterCard.Effect effect in effects) {
                if (effect == null) { continue; }

                availabelEffects.Add(effect);
            }
            
            if (availabelEffects.Count <= 0) { continue; }

            // The cut name may be a reference token and is resolved like any other value.
            string cutName = getRef(execRate.cutName);

            effectsList.Add(new SelectResult(cutName, availabelEffects, execRate.isNeedHitCheck));
        }

        return effectsList;
    }

    // Formation 依存値を流し込む
    public void assignFormationData(Formation formation) {

        int value = 0;
        int.TryParse(_dispValues[(int)MasterFormationCard.DISP_INDEX.DISP_EFFECT_VALUE], out value);
        // The battle value is the card's own display effect value plus the formation's summed
        // value: 20 and 15 give "35". Until this runs battleEffectValue stays empty.
        _battleEffectValue = (value + formation.battleValue).ToString();

    }

    // 指定した効果を実行
    public bool addEffectTasks(
        TaskSystem.Tasks destTasks, BattleScene scene, ISceneUnit invoker,
        List<ISceneUnit> targets, SelectResult selectResult, uint effectiveCardUid
    ) {

        // Only the target list is filled; the other target slots stay null.
        CardFunc.Target target = new CardFunc.Target(null, targets, null, null);

        // Exact type check: only a BattlePlayer invoker updates the use counters below.
        bool isInvokerPC = invoker.GetType() == typeof(BattlePlayer);

        // isHit is reset first so that a result without a hit check leaves the invoker marked as
        // hit.
        invoker.unit.isHit = true;

        //命中率計算
        if (selectResult.isNeedHitCheck) {
            invoker.unit.hitCheck();
        }

        foreach (MasterCard.Effect effect in selectResult.effects) {

            CardFunc.Exec(effect.name, destTasks, scene, invoker, target, this.getEffectValues(effect), effectiveCardUid);

            if (!isInvokerPC) {
                continue;
            }

            PlayerDungeonPlay dungeonPlay = SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter().playerDungeon;
            // The battle counter is what getRateBySatisfyFuncCountRequirement reads to reject
            // once-per-battle functions already used.
            dungeonPlay.cardUseCounterInBattle.countUp(effect.name);
            dungeonPlay.cardUseCounterInDungeon.countUp(effect.name);
        }
        return true;
    }

    //チェイングループを辿り、連なる実行対象レートのリストを返す
    protected List<MasterFormationCard.FormationRate> appendChainGroup(MasterFormationCard.FormationRate execRate) {

        List<MasterFormationCard.FormationRate> fullChainExecRate = new List<MasterFormationCard.FormationRate>() { execRate };
        Dictionary<uint, MasterFormationCard.FormationRate> rateDic = new Dictionary<uint, MasterFormationCard.FormationRate>();

        // Chain lookups use each group's first rate in master order.
        foreach (MasterCard.Rate rate in m.rates) {
            MasterFormationCard.FormationRate formationRate = rate as MasterFormationCard.FormationRate;
            // Only the first rate of each groupNo is kept.
            if (rateDic.ContainsKey(rate.groupNo)) {
                continue;
            }
            rateDic.Add(rate.groupNo, formationRate);
        }

        // Follows chainGroupNo links from the chosen rate for at most 20 steps, so the result
        // holds at most 21 rates; a cycle such as 1 to 2 to 1 repeats rates until the cap.
        // Example: a chosen rate chaining to group 3, whose first rate has chainGroupNo 0, gives
        // [chosen rate, group 3 rate].
        MasterFormationCard.FormationRate topRate = execRate;

        //無限ループ抑止で最大20個までしか返さない
        for (int i = 0; i < 20; i++) {
            //チェイングループがなければ終了
            if (topRate.chainGroupNo == NOT_CHAIN_GROUP_NO || !rateDic.ContainsKey(topRate.chainGroupNo)) {
                break;

            }
            topRate = rateDic[topRate.chainGroupNo];
            fullChainExecRate.Add(topRate);
        }

        return fullChainExecRate;

    }
}
