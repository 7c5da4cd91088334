/*
 * Builds and drives the helper units shown in battle. There are two groups: the player's assist
 * characters, and the characters met among the enemy's in-battle list. init fills both lists from
 * the current player's dungeon data. update ticks every unit and then the task queue. The init*
 * methods create models under scene.assistObjRoot, and destroyModels tears them down.
 * createAssistTurns splits the encountered units into attack turns and records each unit's best
 * attack power, which initResult later ranks to show up to three survivors.
 * startEnemyRealAssistAttack picks the damage target that initProtect, initKO, destroyKO and
 * realAssistIsDead then read.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class BattleAssist : IBattleController
{

    // ================================================================================
    // 定数/静的変数
    // ================================================================================

    private const int RESULT_ASSIST_COUNT_MAX = 3;
    /// <summary>
    /// Passed to MathExtension.simulateProbability by judgeProtect, but only while at least one
    /// encountered unit remains.
    /// </summary>
    public const int PROTECT_PROBABILITY = 30;
    
    /// <summary>
    /// Indexed by rank in initResult, where index 0 goes to the highest effectValue; init asserts
    /// three entries so the RESULT_ASSIST_COUNT_MAX models never index past the end.
    /// </summary>
    private static readonly Vector3[] RESULT_POS_LIST = new Vector3[]{ new Vector3(-260, 0, -350), new Vector3(-135, 0, -240), new Vector3(-170, 0, -110) };
    private static readonly Vector3[] RESULT_ROT_LIST = new Vector3[]{ new Vector3(0, 15, 0), new Vector3(0, 10, 0), new Vector3(0, 20, 0) };


    // ================================================================================
    // 変数
    // ================================================================================

    private BattleScene _scene;
    private List<RealPlayerUnit> _assistUnits; //! 救援キャラ
    private List<RealPlayerUnit> _realAssistUnits; //! 救援対象キャラ
    /// <summary>
    /// Filled by startEnemyRealAssistAttack with one randomly chosen encountered unit; initProtect,
    /// initKO, destroyKO and realAssistIsDead all read it.
    /// </summary>
    private List<RealPlayerUnit> _damageUnits = new List<RealPlayerUnit>();
    /// <summary>
    /// Rebuilt by each initFormation call, holding matched assist units in the order the characters
    /// were passed.
    /// </summary>
    private List<RealPlayerUnit> _formationUnits = new List<RealPlayerUnit>();
    /// <summary>
    /// Replaced in init by a separate copy of _realAssistUnits, so later removals from that list
    /// leave this one unchanged.
    /// </summary>
    private List<RealPlayerUnit> _gangUpUnits = new List<RealPlayerUnit>();
    private bool _isProtect = false;
    /// <summary>
    /// Holds one entry per encountered unit with the highest attack power seen across
    /// createAssistTurns calls; initResult sorts it in place.
    /// </summary>
    private List<RealAssistHistory> _realAssistHistorys = new List<RealAssistHistory>();


    // ================================================================================
    // プロパティ
    // ================================================================================
    
    public BattleScene scene { get { return _scene; } }
    /// <summary>
    /// These properties hand out the live lists, so a caller that edits one changes this
    /// controller's state.
    /// </summary>
    public List<RealPlayerUnit> damageUnits { get { return _damageUnits; } }
    public List<RealPlayerUnit> formationUnits { get { return _formationUnits; } }
    public List<RealPlayerUnit> gangUpUnits { get { return _gangUpUnits; } }
    public List<RealPlayerUnit> realAssistUnits { get { return _realAssistUnits; } }
    public List<RealPlayerUnit> assistUnits { get { return _assistUnits; } }
    public bool isProtect { get { return _isProtect; } }


    // ================================================================================
    // 関数(タスク処理関連)
    // ================================================================================

    private TaskQueue _taskQ = new TaskQueue();


    // ================================================================================
    // 関数(IBattleController)
    // ================================================================================

    public void init(BattleScene scene)
    {
        // initResult indexes both arrays by rank up to RESULT_ASSIST_COUNT_MAX, so they must hold
        // exactly three entries.
        Sys.assert(RESULT_POS_LIST.Length == 3, "RESULT_POS_LIST.Length is invalid.");
        Sys.assert(RESULT_ROT_LIST.Length == 3, "RESULT_ROT_LIST.Length is invalid.");

        _scene = scene;

        // Reads the current character's dungeon through the DataManager singleton, so player data
        // must be loaded before init.
        var dataMgr = SingletonBase<DataManager>.getInstance();
        var player = dataMgr.player.getMine();
        var dungeon = player.getCurrentPlayerCharacter().playerDungeon;
        var enemy = dungeon.enemyBattle.enemy;

        // 救援キャラ
        _assistUnits = new List<RealPlayerUnit>();
        // Assist characters come first and assist party characters after them; each unit's init
        // clears that character's conditions and temporary tolerances.
        foreach(var chara in dungeon.assistCharacters)
        {
            var unit = new RealPlayerUnit(chara);
            unit.init(_scene);

            _assistUnits.Add(unit);
        }

        foreach(var chara in dungeon.assistPartyCharacters)
        {
            var unit = new RealPlayerUnit(chara);
            unit.init(_scene);

            _assistUnits.Add(unit);
        }

        // 救援遭遇キャラ
        _realAssistUnits = new List<RealPlayerUnit>();
        // Gives one unit per enemy in-battle character, in the same order.
        foreach(var chara in enemy.inBattleCharacters)
        {
            var unit = new RealPlayerUnit(chara);
            unit.init(_scene);

            _realAssistUnits.Add(unit);
        }

        _gangUpUnits = new List<RealPlayerUnit>(_realAssistUnits);
    }

    public void update()
    {
        foreach(var unit in _realAssistUnits)
        {
            unit.update();
        }

        foreach(var unit in _assistUnits)
        {
            unit.update();
        }

        // Queued tasks run only after every unit has updated this frame.
        _taskQ.execute();
    }

    public void destroy()
    {
    }

    public virtual void onLoaded()
    {
    }


    // ================================================================================
    // 関数
    // ================================================================================

    /// <summary>
    /// 編成時用モデル初期化
    /// </summary>
    public void initFormation(List<AbstractCharacter> assistCharas, Vector3[] positions = null, Vector3[] rotations = null)
    {
        // index counts matched characters only, so a character missing from _assistUnits uses no
        // slot. For [A, X, B] with X unmatched, A gets positions[0] and B gets positions[1].
        var index = 0;
        _formationUnits.Clear();
        foreach(var chara in assistCharas)
        {
            foreach(var originalUnit in _assistUnits)
            {
                // Matches by reference against the unit's character, not by code.
                if(originalUnit.character != chara) { continue; }

                var pos = Vector3.zero;
                // A null or too-short array leaves the zero vector; the same holds for rotations.
                if(positions != null && positions.Length > index)
                {
                    pos = positions[index];
                }

                var rot = Vector3.zero;
                if(rotations != null && rotations.Length > index)
                {
                    rot = rotations[index];
                }

                // The model is created once; later calls only move the existing avatar, so
                // repeated formation setup does not stack models.
                if(originalUnit.model.avatar == null)
                {
                    originalUnit.createModel(scene.assistObjRoot.transform, pos, rot, Vector3.one);
                }
                else
                {
                    originalUnit.model.root.transform.localPosition = pos;
                    originalUnit.model.root.transform.localEulerAngles = rot;
                }

                index++;

                _formationUnits.Add(originalUnit);

                break;
            }
        }
    }

    /// <summary>
    /// 救援する敵キャラクターモデル初期化
    /// </summary>
    public void initRealAssistAppear()
    {
        for(var i = 0; i < _realAssistUnits.Count; i++)
        {
            // Every encountered unit is placed at the root's origin with no rotation.
            _realAssistUnits[i].createModel(scene.assistObjRoot.transform, Vector3.zero, Vector3.zero, Vector3.one);
        }
    }

    /// <summary>
    /// Battle avatar unit built from an AbstractCharacter, which it passes to the base constructor
    /// with a null first argument.
    /// </summary>
    public class RealPlayerUnit : AbstractBattleAvatarUnitController
    {
        /// <summary>
        /// Maps each attribute to a left-hand link effect path; the on* handlers pass it with the
        /// matching COMMON_DEBUFF path to effectSupporter.emitEffectFromAttr.
        /// </summary>
        public static readonly Hashtable COMMON_L_ATTACK_LINK_EFFECT_TABLE = new Hashtable()
        {
            { BattleAttr.ATTR.NONE, "player/gun_muz/L_hand_normal_muz_link" },
            { BattleAttr.ATTR.FIRE, "player/gun_muz/L_hand_fire_muz_link" },
            { BattleAttr.ATTR.THUNDER, "player/gun_muz/L_hand_thunder_muz_link" },
            { BattleAttr.ATTR.ICE, "player/gun_muz/L_hand_ice_muz_link" },
            { BattleAttr.ATTR.WIND, "player/gun_muz/L_hand_wind_muz_link" },
            { BattleAttr.ATTR.EARTH, "player/gun_muz/L_hand_tuchi_muz_link" },
        };
        public static readonly Hashtable COMMON_R_ATTACK_LINK_EFFECT_TABLE = new Hashtable()
        {
            { BattleAttr.ATTR.NONE, "player/gun_muz/R_hand_normal_muz_link" },
            { BattleAttr.ATTR.FIRE, "player/gun_muz/R_hand_fire_muz_link" },
            { BattleAttr.ATTR.THUNDER, "player/gun_muz/R_hand_thunder_muz_link" },
            { BattleAttr.ATTR.ICE, "player/gun_muz/R_hand_ice_muz_link" },
            { BattleAttr.ATTR.WIND, "player/gun_muz/R_hand_wind_muz_link" },
            { BattleAttr.ATTR.EARTH, "player/gun_muz/R_hand_tuchi_muz_link" },
        };

        public static readonly Hashtable COMMON_L_ATTACK_EFFECT_TABLE = new Hashtable()
        {
            { BattleAttr.ATTR.NONE, "player/gun_muz/L_hand_normal_muz" },
            { BattleAttr.ATTR.FIRE, "player/gun_muz/L_hand_fire_muz" },
            { BattleAttr.ATTR.THUNDER, "player/gun_muz/L_hand_thunder_muz" },
            { BattleAttr.ATTR.ICE, "player/gun_muz/L_hand_ice_muz" },
            { BattleAttr.ATTR.WIND, "player/gun_muz/L_hand_wind_muz" },
            { BattleAttr.ATTR.EARTH, "player/gun_muz/L_hand_tuchi_muzk" },
        };

        public static readonly Hashtable COMMON_R_ATTACK_EFFECT_TABLE = new Hashtable()
        {
            { BattleAttr.ATTR.NONE, "player/gun_muz/R_hand_normal_muz" },
            { BattleAttr.ATTR.FIRE, "player/gun_muz/R_hand_fire_muz" },
            { BattleAttr.ATTR.THUNDER, "player/gun_muz/R_hand_thunder_muz" },
            { BattleAttr.ATTR.ICE, "player/gun_muz/R_hand_ice_muz" },
            { BattleAttr.ATTR.WIND, "player/gun_muz/R_hand_wind_muz" },
            { BattleAttr.ATTR.EARTH, "player/gun_muz/R_hand_tuchi_muz" },
        };

        public static readonly string COMMON_DEBUFF_L_ATTACK_EFFECT      = "player/gun_muz/L_hand_bad_muz";
        public static readonly string COMMON_DEBUFF_R_ATTACK_EFFECT      = "player/gun_muz/R_hand_bad_muz";
        public static readonly string COMMON_DEBUFF_L_ATTACK_LINK_EFFECT = "player/gun_muz/L_hand_bad_muz_link";
        public static readonly string COMMON_DEBUFF_R_ATTACK_LINK_EFFECT = "player/gun_muz/R_hand_bad_muz_link";

        public RealPlayerUnit(AbstractCharacter c) : base(null, c)
        {
        }

        /// <summary>
        /// Casts the base unit back to AbstractCharacter with as.
        /// </summary>
        public AbstractCharacter character { get { return unit as AbstractCharacter; } }

        /// <summary>
        /// After base init, clears the character's conditions and temporary attribute tolerances,
        /// so status from earlier fights does not show on the assist unit.
        /// </summary>
        public override void init(BattleScene scene)
        {
            base.init(scene);

            // 状態異常をリセット
            character.conditions.Clear();
            character.tmpAttrTolerance.Clear(); 
        }

        public override void update()
        {
            base.update();
        }

        public override void destroy()
        {
            base.destroy();
        }

        /// <summary>
        /// Maps animation event names to handlers. HealPlayer and HealEnemy route to the scene's
        /// player and enemy controllers, so both must exist when the table is built.
        /// </summary>
        protected override Dictionary<string, System.Action> createAnimEventCBTable()
        {
            var table = new Dictionary<string, System.Action>();

            table.Add("DamageAssist", this.on2DEffect);
            table.Add("CommonLAttackEffect", this.onCommonLAttackEffect);
            table.Add("CommonRAttackEffect", this.onCommonRAttackEffect);
            table.Add("CommonLAttackLinkEffect", this.onCommonLAttackLinkEffect);
            table.Add("CommonRAttackLinkEffect", this.onCommonRAttackLinkEffect);
            table.Add("HealPlayer", scene.playerCtrl.on2DEffect);
            table.Add("HealEnemy", scene.enemyCtrl.on2DEffect);
            
            return table;
        }

        public void onCommonLAttackLinkEffect()
        {
            effectSupporter.emitEffectFromAttr(
                bodyReceiver.transform,
                COMMON_L_ATTACK_LINK_EFFECT_TABLE,
                COMMON_DEBUFF_L_ATTACK_LINK_EFFECT);
        }

        public void onCommonRAttackLinkEffect()
        {
            effectSupporter.emitEffectFromAttr(
                bodyReceiver.transform,
                COMMON_R_ATTACK_LINK_EFFECT_TABLE,
                COMMON_DEBUFF_R_ATTACK_LINK_EFFECT);
        }

        public void onCommonLAttackEffect()
        {
            effectSupporter.emitEffectFromAttr(
                bodyReceiver.transform,
                COMMON_L_ATTACK_EFFECT_TABLE,
                COMMON_DEBUFF_L_ATTACK_EFFECT);
        }

        public void onCommonRAttackEffect()
        {
            effectSupporter.emitEffectFromAttr(
                bodyReceiver.transform,
                COMMON_R_ATTACK_EFFECT_TABLE,
                COMMON_DEBUFF_R_ATTACK_EFFECT);
        }

        /// <summary>
        /// 2Dエフェクト表示
        /// </summary>
        public void on2DEffect()
        {
            // Returns early when nothing is queued. Otherwise the infos are copied into a new list
            // before the clear, so the task keeps its values.
            if(effectViewInfos.Count <= 0) { return; }

            var viewInfo = new Battle2DEffectTask.ViewInfo();
            viewInfo.valueInfos = new List<Battle2DEffectTask.ValueInfo>(effectViewInfos);

            var task = new Battle2DEffectTask(viewInfo, scene, model.root);
            addTasks(task);
            effectViewInfos.Clear();
        }

        /// <summary>
        /// These overrides give a fixed zero rate and return false without adding condition or cure
        /// tasks.
        /// </summary>
        protected override uint getTryHealFaintDamageRate()
        {
            return 0;
        }

        protected override bool addConditionTasks(TaskSystem.Tasks tasks)
        {
            return false;
        }

        protected override bool addCureConditionTasks(TaskSystem.Tasks tasks)
        {
            return false;
        }
    }




    // ================================================================================
    // 関数
    // ================================================================================

    /// <summary>
    /// 救援攻撃モデル初期化
    /// </summary>
    public void initRealAssistAttack(EnemyBattle.RealAssistTurn realAssistTurn)
    {
        // Creates models only for this turn's units, all at the root's origin.
        var units = realAssistTurn.units;
        for(var i = 0; i < units.Count; i++)
        {
            units[i].createModel(scene.assistObjRoot.transform, Vector3.zero, Vector3.zero, Vector3.one);
        }
    }
    
    /// <summary>
    /// 救援キャラ開始
    /// </summary>
    public void startEnemyRealAssistAttack()
    {
        // Each enemy in-battle character is matched by characterCode to the first encountered unit
        // not already collected. If two enemies share a code and two units carry it, each enemy
        // gets a different unit.
        _damageUnits.Clear();

        // 敵ターンのキャラクター一覧と救援キャラクター一覧から重複しているキャラ
        var set = new List<RealPlayerUnit>();
        foreach(var enemyChara in scene.enemyCtrl.enemy.inBattleCharacters)
        {
            foreach(var unit in _realAssistUnits)
            {
                if(unit.character.characterCode != enemyChara.characterCode) { continue; }

                if(set.Contains(unit)) { continue; }
                
                set.Add(unit);

                break;
            }
        }

        // ターゲットを取得
        var selectUnit = set.Rand();
        _damageUnits.Add(selectUnit);
    }

    /// <summary>
    /// 対象キャラ表示
    /// </summary>
    public void initProtect()
    {
        // First() throws InvalidOperationException when _damageUnits is empty, so
        // startEnemyRealAssistAttack must run first.
        var unit = _damageUnits.First();
        unit.createModel(scene.assistObjRoot.transform, Vector3.zero, Vector3.zero, Vector3.one);
    }

    /// <summary>
    /// 対象キャラが戦闘不能の場合の表示
    /// </summary>
    public void initKO()
    {
        // Shows the first dead unit in _damageUnits and does nothing when none is dead.
        RealPlayerUnit unit = null;
        foreach(var damageUnit in _damageUnits)
        {
            if(!damageUnit.character.isDead()) { continue; }

            unit = damageUnit;

            break;
        }

        if(unit == null) { return; }

        unit.createModel(scene.assistObjRoot.transform, Vector3.zero, Vector3.zero, Vector3.one);
    }

    /// <summary>
    /// 戦闘不能のキャラの破棄
    /// </summary>
    public void destroyKO()
    {
        // All assist models and effects go first. Then the first dead damage unit is dropped from
        // the encountered list, the damage list and the enemy's in-battle list. This expects a
        // dead unit in _damageUnits, as realAssistIsDead reports, since the last line dereferences
        // selectUnit.
        destroyModels();

        // 戦闘不能のキャラ
        RealPlayerUnit selectUnit = null;
        foreach(var damageUnit in _damageUnits)
        {
            if(!damageUnit.character.isDead()) { continue; }

            selectUnit = damageUnit;

            break;
        }

        // 救援キャラから消す
        _realAssistUnits.Remove(selectUnit);
        _damageUnits.Remove(selectUnit);
        // Removing the character here keeps later startEnemyRealAssistAttack calls from matching
        // it again.
        scene.enemyCtrl.enemy.inBattleCharacters.Remove(selectUnit.character);
    }

    /// <summary>
    /// キャラモデルを破棄
    /// </summary>
    public void destroyModels()
    {
        removeEffects();

        // Both lists are processed before the check, and the root's children are destroyed only
        // when at least one model was destroyed.
        bool first = destroyModels(_assistUnits);
        bool second = destroyModels(_realAssistUnits);

        if(!first && !second) { return; }

        scene.assistObjRoot.transform.DestroyChildren();
    }

    /// <summary>
    /// 救援キャラクターモデル初期化
    /// </summary>
    public void initResult()
    {
        var assistUnits = new List<RealPlayerUnit>();

        // Sorts in place by descending effectValue: 300, 500, 100 becomes 500, 300, 100.
        _realAssistHistorys.Sort((left, right) => right.effectValue - left.effectValue);
        _realAssistHistorys.ForEach(history =>
        {
            // 戦闘不能は出さない
            if(history.unit.character.isDead()) { return; }

            assistUnits.Add(history.unit);
        });

        // With five surviving histories cnt is 3, so models go to RESULT_POS_LIST[0] through [2];
        // with no survivors the loop never runs.
        var cnt = Mathf.Min(assistUnits.Count, RESULT_ASSIST_COUNT_MAX);
        var index = 0;
        foreach(var unit in assistUnits)
        {
            unit.createModel(scene.assistObjRoot.transform, RESULT_POS_LIST[index], RESULT_ROT_LIST[index], Vector3.one);

            index++;

            // The loop stops once index reaches cnt.
            if(index < cnt) { continue; }

            break;
        }
    }

    public string[] getDamageUnitNames()
    {
        var names = new string[_damageUnits.Count];
        // Names follow _damageUnits order.
        foreach(var index in Enumerable.Range(0, _damageUnits.Count))
        {
            names[index] = _damageUnits[index].character.name;
        }
        return names;
    }

    /// <summary>
    /// キャラクターのユニット配列を取得
    /// フォーメーション,救援含む
    /// </summary>
    public RealPlayerUnit[] getCharacterUnits()
    {
        // Formation units come first, then encountered units, keeping only those whose model
        // currently has an avatar.
        var units = new List<RealPlayerUnit>(_formationUnits);
        units.AddRange(_realAssistUnits);

        var retUnits = new List<RealPlayerUnit>();
        foreach(var unit in units)
        {
            if(unit == null) { continue; }
            if(unit.model == null) { continue; }
            if(unit.model.avatar == null) { continue; }

            retUnits.Add(unit);
        }
        
        return retUnits.ToArray();
    }

    /// <summary>
    /// かばうのを消費するか判定
    /// </summary>
    public void judgeProtect()
    {
        // 救援キャラがいなければかばうのは成立しない
        if(_realAssistUnits.Count <= 0)
        {
            _isProtect = false;

            return;
        }

        // Rerolled on every call while encountered units remain.
        _isProtect = MathExtension.simulateProbability(PROTECT_PROBABILITY);
    }

    /// <summary>
    /// 救援キャラが戦闘不能になってないか
    /// </summary>
    public bool realAssistIsDead()
    {
        // True when any damage unit is dead.
        foreach(var unit in _damageUnits)
        {
            if(!unit.character.isDead()) { continue; }

            return true;
        }

        return false;
    }

    public void removeEffects()
    {
        removeEffects(_assistUnits);
        removeEffects(_realAssistUnits);
    }

    public void removeRealAssistByCharacterCode(string removeCharacterCode)
    {
        // Only the first unit with the given code leaves _realAssistUnits; _damageUnits,
        // _gangUpUnits and the histories keep theirs.
        RealPlayerUnit removeTarget = null;
        foreach(var unit in _realAssistUnits)
        {
            if(removeCharacterCode != unit.character.characterCode) { continue; }

            removeTarget = unit;

            break;
        }

        if(removeTarget == null) { return; }

        _realAssistUnits.Remove(removeTarget);
    }

    /// <summary>
    /// 敵の救援ターンを作る
    /// </summary>
    public void createAssistTurns()
    {
        var dataMgr = SingletonBase<DataManager>.getInstance();
        var player = dataMgr.player.getMine();
        var dungeon = player.getCurrentPlayerCharacter().playerDungeon;
        // Turns are appended to the dungeon's enemyBattle.realAssistTurns without clearing earlier
        // ones.
        var enemy = dungeon.enemyBattle;
        
        // 遭遇したキャラから9人ずつログ攻撃情報を作成していく
        var count = _realAssistUnits.Count;
        // Groups of up to nine: 20 units give turns of 9, 9 and 2 (i = 0, 9, 18).
        for(var i = 0; i < count; i += 9)
        {
            var realAssistTurn = new EnemyBattle.RealAssistTurn();
            realAssistTurn.effectValues = new List<int>();
            
            // 9人まで
            for(var j = 0; j < 9; j++)
            {
                // Indexes past the end are skipped, which only happens in the last group.
                if(i + j >= count) { continue; }

                realAssistTurn.units.Add(_realAssistUnits[i + j]);
            }

            // 救援攻撃ログ用
            foreach(var unit in realAssistTurn.units)
            {
                var effectValue = 0;
                // The value logged is the character's class attack power.
                effectValue = unit.character.avatar.classInfo.attackPower;

                realAssistTurn.effectValues.Add(effectValue);

                // 救援キャラから以前のリストを探す
                var isAlready = false;
                // An existing history keeps the higher of its stored value and this one.
                foreach(var history in _realAssistHistorys)
                {
                    if(unit != history.unit) { continue; }

                    // 上書き
                    if(effectValue > history.effectValue)
                    {
                        history.effectValue = effectValue;
                    }

                    isAlready = true;

                    break;
                }

                if(isAlready) { continue; }

                // リストに持ったことがなければ今回値を入れる
                _realAssistHistorys.Add(new RealAssistHistory(unit, effectValue));
            }

            enemy.realAssistTurns.Add(realAssistTurn);
        }
    }


    // ================================================================================
    // 内部関数
    // ================================================================================

    private bool destroyModels(List<RealPlayerUnit> units)
    {
        bool ret = false;

        foreach(var unit in units)
        {
            if(unit == null) { continue; }
            if(unit.model == null) { continue; }
            if(unit.model.avatar == null) { continue; }

            unit.destroyModel();

            ret = true;
        }

        return ret;
    }

    private void removeEffects(List<RealPlayerUnit> units)
    {
        foreach(var unit in units)
        {
            if(unit.bodyReceiver == null) { continue; }
            
            unit.removeEffects();
        }
    }

    /// <summary>
    /// Pairs an encountered unit with its highest attack value; the setter lets createAssistTurns
    /// raise it in place.
    /// </summary>
    class RealAssistHistory
    {
        private RealPlayerUnit _unit;
        private int _effectValue;

        public RealAssistHistory(RealPlayerUnit unit,
                                 int effectValue)
        {
            _unit = unit;
            _effectValue = effectValue;
        }

        public RealPlayerUnit unit { get { return _unit; } }
        public int effectValue { get { return _effectValue; } set { _effectValue = value; } }
    }

}
