/*
 * Card logic shared by every card type: a card keeps its uid, its master definition and one rolled
 * value per random slot. It derives its reload, display values and description by resolving the
 * master's reference tokens (rN, rminN, rmaxN, rmidN and fix-value tokens) against those rolls.
 * When a class-type callback is set and reports the card's stored class id, per-slot corrections
 * from the master are added to rolled and fixed values. Derived text must be rebuilt through
 * updateRandomParams whenever the rolls or the class id change. Rate selection drops rates whose
 * once-per-battle effects were already used, applies priority-tiered requirements, then picks one
 * rate by weight for subclasses to turn into effects.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Text;
using static Rpn;

public abstract class Card : AbstractData, IServerSaveData {
    public const uint INVALID_UID = 0;
    public const uint ARGS_MAX_COUNT = 5;
	public const String RAND_PREFIX = "r";
	public const String RAND_MIN_PREFIX = "min";
	public const String RAND_MAX_PREFIX = "max";
	public const String RAND_MID_PREFIX = "mid";
    public const string NONE_DRAW_TOLERANCES = "False";
    public const int COLOR_LENGTH = 6;
    private uint _uid;
    private MasterCard _m;
    protected string _desc;
    /// <summary>
    /// One value per random slot, filled by the constructor or by deserialization; getRandRef and
    /// the &lt;&lt;rN&gt;&gt; substitution read it.
    /// </summary>
    protected uint[] _randValues = new uint[MasterCard.RAND_COUNT_MAX];
    protected uint _reload;
    /// <summary>
    /// Resolved text for each of the thirteen display slots, rebuilt by updateDispValues; the
    /// master must provide at least thirteen display templates.
    /// </summary>
    protected string[] _dispValues = new string[13];
    protected uint _classTypeId;
    /// <summary>
    /// Supplies the class type id currently in use; while it is unset, no corrections are applied.
    /// </summary>
    private Func<uint> _getCurrentClassTypeIdCb;

    public Card(uint uid, MasterCard master, uint[] randomValues = null) {

        // A fresh roll needs a valid uid; only a card built from existing random values may use
        // INVALID_UID.
        Sys.assert(randomValues != null || uid != INVALID_UID, "uid is invalid.");
        Sys.assert (master != null, "master is null.");

        _uid = uid;
        _m = master;
        if (randomValues == null) {

            for (int n = 0;n < MasterCard.RAND_COUNT_MAX;n++) {

                int min = (int)master.randValuesMin[n];
                int max = (int)master.randValuesMax[n];

                // Unity's integer Random.Range excludes its upper bound, hence max + 1: with min 2
                // and max 5 the roll is one of 2, 3, 4 or 5.
                _randValues[n] = (uint)UnityEngine.Random.Range(min, max + 1);

            }

        } else {

            Sys.assert(randomValues.Length == MasterCard.RAND_COUNT_MAX, "random values count is invalid.");

            // The caller's array is stored by reference, so the card and the caller share it.
            _randValues = randomValues;

        }

        // Builds reload, display values and description from the rolls just set; until this runs
        // they hold no resolved text.
        updateRandomParams();

    }

    //--------------------------------
    // アクセサ
    public uint uid {
        get {
            return _uid;
        }
    }

    public MasterCard m {
        get {
            return _m;
        }
    }

    public string desc {
        get {
            return _desc;
        }
    }

    public uint[] randValues {
        get {
            return _randValues;
        }
    }

    public string[] dispValues {
        get {
            return _dispValues;
        }
    }

    public uint reload {
        get {
            return _reload;
        }
    }

    public uint classTypeId {
        get {
            return _classTypeId;
        }
    }

    /// <summary>
    /// True only when the callback exists and returns the class id stored on this card; getRandRef
    /// and getFixRef then add the master's corrections.
    /// </summary>
    protected bool isCorrected {
        get {
            if (_getCurrentClassTypeIdCb == null) {
                return false;
            }
            return _classTypeId == _getCurrentClassTypeIdCb();
        }
    }

    public bool isDrawTolerances {
        get {
            // A tolerances display slot holding exactly "False" turns tolerance drawing off; any
            // other text turns it on.
            return dispValues[(int)MasterCard.DISP_INDEX.TOLERANCES] != NONE_DRAW_TOLERANCES;
        }
    }
    /// <summary>
    /// Values listed in overrideValues under the effect's name replace the card's resolved values
    /// outright; otherwise the values are resolved through the card's getRef.
    /// </summary>
    public static string[] getEffectValues(MasterCard.Effect eff, Card card, Dictionary<string, List<string>> overrideValues) {
        string[] effectValues;
        string funcName = eff.name;
        if (overrideValues.ContainsKey(funcName)) {
            // 置き換え
            effectValues = overrideValues[funcName].ToArray();
        } else {
            effectValues = card.getEffectValues(eff);
        }
        return effectValues;
    }
    // IServerSaveData
    virtual public void deserializeServerSave(Dictionary<string, object> data) {
        // 変身クラスID
        DataParser.parse<uint> (data, "classId", delegate (uint classTypeId) {
            // Parsed ahead of the random values so that, when the refresh below runs, isCorrected
            // compares against the loaded class id.
            _classTypeId = classTypeId;
        });
        // ランダムに決定した値たち
        DataParser.parse<List<object>> (data, "randValues", delegate (List<object> randValues) {
            int i = 0;
            // Saved numbers arrive as longs and are cast to uint, filling slots from index 0 in
            // list order; slots past the end of the list keep their earlier values.
            foreach (long randValue in randValues) {
                _randValues[i++] = (uint)randValue;
            }
            // Recomputing here keeps reload, display values and description in step with the
            // loaded rolls.
            updateRandomParams();
        });

    }
    // -------------------------------------------------

    public void setGetCurrentClassTypeIdCb(Func<uint> getCurrentClassTypeIdCb) {
        // Changing the callback can switch corrections on or off, so derived text is rebuilt at
        // once via reflesh.
        _getCurrentClassTypeIdCb = getCurrentClassTypeIdCb;
        // 変身クラスを更新させたらリフレッシュさせる
        reflesh();
    }
    public void reflesh() {
        updateRandomParams();
    }
    // 参照名解決
    public string getRandRef(string v) {
        // r(数値)
        uint n;
        // Reads only the single character after the prefix, so "r3" selects slot 3 and "r12"
        // selects slot 1; strings under two characters, a non-digit there or a slot past the array
        // come back unchanged.
        if (v.Length < 2 || !uint.TryParse(v.Substring(1, 1), out n)) {
            return v;
        }
        if (n >= _randValues.Length) {
            return v;
        }
        if (!isCorrected) {
            return _randValues[n].ToString();
        }
        // The corrected value is roll plus master correction: a roll of 7 with correction 2 yields
        // "9".
        return (_randValues[n] + _m.randValuesCor[n]).ToString();
    }
    public string getRandMinRef(string v) {
        // rmin(数値)
        uint n;
        // Index 4 is the digit right after "rmin", as in "rmin2"; this and the rmax variant return
        // the master's bound for that slot, ignoring the card's roll and any correction.
        if (!uint.TryParse(v.Substring(4, 1), out n)) {
            return v;
        }
        if (n >= _m.randValuesMin.Length) {
            return v;
        }
        return _m.randValuesMin[n].ToString();
    }
    public string getRandMaxRef(string v) {
        // rmax(数値)
        uint n;
        if (!uint.TryParse(v.Substring(4, 1), out n)) {
            return v;
        }
        if (n >= _m.randValuesMax.Length) {
            return v;
        }
        return _m.randValuesMax[n].ToString();
    }
    public string getRandMidRef(string v) {
        // rmid(数値)
        uint n;
        if (!uint.TryParse(v.Substring(4, 1), out n)) {
            return v;
        }
        if (n >= _m.randValuesMin.Length) {
            return v;
        }
        if (n >= _m.randValuesMax.Length) {
            return v;
        }
        // Midpoint as a float string: bounds 3 and 8 give "5.5", bounds 2 and 6 give "4".
        return ((_m.randValuesMin[n] + _m.randValuesMax[n]) * 0.5f).ToString();
    }

    public string getFixRef(string v) {
        // f(数値)
        if (!Regex.IsMatch(v, @"^f\d+$")) {
            return v;
        }
        uint n = uint.Parse(v.Substring(1, 1));
        if (n >= m.fixValues.Length) {
            return v;
        }
        if (!isCorrected) {
            return m.fixValues[n];
        }
        int value = 0;
        // With corrections active, a fix value that is not an integer is returned as is; an
        // integer one gets its correction added, so "10" with correction 3 yields "13".
        if (!int.TryParse(m.fixValues[n], out value)) {
            return m.fixValues[n];
        }
        return (value + m.fixValuesCor[n]).ToString();
    }

    public string getRef(string v) {
        if (String.IsNullOrEmpty(v)) {
            return v;
        }

        // Dispatch is on the first character; an r string longer than four characters is checked
        // for a min, max or mid marker in characters 1 to 3, and anything else falls back to a
        // plain rN lookup.
        switch (v.Substring(0, 1)) {
        case RAND_PREFIX:
            if (v.Length > 4) { // 平均化処理の識別子があれば
                switch (v.Substring(1, 3)) {
                case RAND_MIN_PREFIX:
                    return getRandMinRef(v);
                case RAND_MAX_PREFIX:
                    return getRandMaxRef(v);
                case RAND_MID_PREFIX:
                    return getRandMidRef(v);
                }
            }
            return getRandRef(v);
        case MasterCard.FIX_PREFIX:
            // Strings of exactly COLOR_LENGTH characters are passed through rather than resolved
            // as fix references.
            if (v.Length == COLOR_LENGTH) { // fffff は色指定
                return v;
            }
            return getFixRef(v);
        default:
            return v;
        }
    }
    public string[] getRef(string[] values) {
        string[] refs = new string[values.Length];
        for (int i = 0;i < values.Length;i++) {
            refs[i] = getRef (values[i]);
        }
        return refs;
    }

    public string[] getEffectValues(MasterCard.Effect effect) {
        return getRef(effect.values);
    }

    public virtual bool isEffective(GameSceneRoot scene, List<string> notEffectiveRequirementStateDescs = null) {
        List<MasterCard.Rate> rates = getRatesWithCheckRequirement(scene, notEffectiveRequirementStateDescs);

        // A card is effective when at least one rate survives the usage and requirement filters;
        // descriptions of failed requirements are collected into the optional list.
        return rates.Count != 0;
    }

    //--------------------------------
    protected virtual void updateRandomParams() {
        // Display values are rebuilt before the description, so an overridden updateDesc can read
        // current display values.
        updateReload();
        updateDispValues();
        updateDesc();
    }

    protected virtual void updateReload() {

        string reloadStr = getRef(_m.reload);

        if (!uint.TryParse(reloadStr, out _reload)) {
            // A reload that does not resolve to an unsigned number becomes uint.MaxValue.
            _reload = uint.MaxValue;

            if (m.type == MasterCard.TYPE.FORMATION) {
                return;
            }
        }

    }

    protected virtual void updateDispValues() {

        for (int n = 0;n < _dispValues.Length;n++) {
            // Each slot goes through four stages: the master's reference replacement plus <<rN>>
            // substitution, getRef on the whole string so a slot holding a bare token such as "r0"
            // resolves, the master's effect-string update with getRef as resolver, and finally RPN
            // evaluation.
            string rawString = replaceRefStr(_m.dispValues[n]);
            string refedString = getRef(rawString);
            rawString = m.updateEffectStr(refedString, getRef);
            rawString = m.calcRpnAndReplace(rawString);
            _dispValues[n] = rawString;
        }

    }

    protected virtual void updateDesc() {

        string rawDesc = replaceRefStr(_m.desc);
        // Same pipeline as the display values minus the whole-string getRef step, since the
        // description is treated as running text.
        rawDesc = m.updateEffectStr(rawDesc, getRef);
        rawDesc = m.calcRpnAndReplace(rawDesc);

        _desc = rawDesc;

    }

    private string replaceRefStr(string str) {
        
        string strFromLower = m.replaceRefStr (str);

        // Skips the rebuild when the text is empty or holds no <<r marker.
        if (String.IsNullOrEmpty (strFromLower) || !strFromLower.Contains ("<<r")) {
            return strFromLower;
        }
        
        StringBuilder builder = new StringBuilder (strFromLower);

        for (int n = 0; n < MasterCard.RAND_COUNT_MAX; n++) {
            string returding = "r" + n;
            // Each <<rN>> tag becomes the card's value for slot N including any correction, so
            // <<r0>> with roll 7 becomes "7".
            builder.Replace("<<" + returding + ">>", getRandRef(returding));
        }

        return builder.ToString();
    }

    protected string[] getRequirementValues(MasterCard.Requirement requirement) {
        
        string[] requirementValues = new string[requirement.requimentValues.Length];
        for (int i = 0;i < requirement.requimentValues.Length;i++) {
            requirementValues[i] = getRef(requirement.requimentValues[i]);
        }

        return requirementValues;
    }

    protected List<MasterCard.Rate> getRatesWithCheckRequirement
    (GameSceneRoot scene, List<string> notEffectiveRequirementStateDescs = null) {

        // Outside a BattleScene this returns the master's rate list itself, not a filtered copy.
        List<MasterCard.Rate> rates = getRateBySatisfyFuncCountRequirement(scene, _m.rates);

        // 前の方にある要件を満たしてたら、後ろの奴を抹殺
        List<Dictionary<uint, List<MasterCard.Requirement>>> prioritySortedRequirements = _m.getPrioritySortedRequirements();
        // With no requirement tiers every remaining rate stays eligible.
        if (prioritySortedRequirements.Count <= 0) {
            return rates;
            
        }

        // Groups that requirements target; a group is removed once its requirements pass, and
        // whatever remains at the end is filtered out of the rates.
        HashSet<uint> requirementTargetGroupSet = _m.getRequirementTargetGroups();

        foreach (Dictionary<uint, List<MasterCard.Requirement>> requirementSets in prioritySortedRequirements) {
            bool hit = false;
            foreach (KeyValuePair<uint, List<MasterCard.Requirement>> requirementSet in requirementSets) {
                uint targetGroupNo = requirementSet.Key;
                List<MasterCard.Requirement> requirements = requirementSet.Value;
                bool fulfilled = true;
                foreach (MasterCard.Requirement requirement in requirements) {
                    string outNotEffectiveRequirementStateDesc = string.Empty;

                    // Requirements of one group are checked in order and checking stops at the
                    // first failure, whose state description is collected when a list is supplied.
                    if (!CardRequirement.Exec(requirement.requirement, this, scene, getRequirementValues(requirement), out outNotEffectiveRequirementStateDesc)) {
                        if (notEffectiveRequirementStateDescs != null) {
                            notEffectiveRequirementStateDescs.Add(outNotEffectiveRequirementStateDesc);
                        }
                        fulfilled = false;
                        break;
                    }
                }

                if (fulfilled) {
                    if (requirementTargetGroupSet.Contains(targetGroupNo)) {
                        requirementTargetGroupSet.Remove(targetGroupNo);
                        // 同じないし上位の優先順位の要件を満たしてる場合のみ
                        // 下位優先順位の要件を無視
                        hit = true;
                    }
                }

            }
            if (hit) {
                break;
            }
        }

        // Worked case: tiers [{1: A}, {2: B}] with target groups {1, 2}. If A passes, group 1 is
        // removed and tier 2 is never checked, so rates of group 2 are dropped. If A fails and B
        // passes, rates of group 1 are dropped. Rates whose group is not a target are always kept.
        if (requirementTargetGroupSet.Count > 0) {
            List<MasterCard.Rate> newRates = new List<MasterCard.Rate>();
            //要件を満たしていないグループに含まれないレートのみ返す
            foreach (MasterCard.Rate rate in rates) {
                if (requirementTargetGroupSet.Contains(rate.groupNo)) {
                    // 満たしていないグループに所属する場合は実行対象から抜く（棄却）
                    continue;
                }
                newRates.Add(rate);
            }

            return newRates;
        }

        return rates;
    }

    // 関数実行回数に従って条件を満たせるかどうかチェックする
    private List<MasterCard.Rate> getRateBySatisfyFuncCountRequirement(GameSceneRoot scene, List<MasterCard.Rate> rates) {

        List<MasterCard.Rate> satisfyRates = new List<MasterCard.Rate>();
        // Exact type comparison: only a BattleScene itself, not a subclass, triggers the
        // once-per-battle check.
        if (scene.GetType() != typeof(BattleScene)) {
            return rates;
        }
        BattleScene battleScene = scene as BattleScene;

        foreach (MasterCard.Rate rate in rates) {
            bool isSatisfy = isSatisfyFuncCountRequirement(battleScene, rate);
            if (isSatisfy) {

                satisfyRates.Add(rate);
            }
        }

        return satisfyRates;
    }

    private bool isSatisfyFuncCountRequirement(BattleScene battleScene, MasterCard.Rate rate) {
        MasterCard.Effect[] effects = createEffectsByRate(rate);

        foreach (MasterCard.Effect effect in effects) {
            if (effect == null) {
                continue;
            }
            // //1バトル で 1 回しか使えないものだけチェックします
            int index = System.Array.IndexOf(CardFunc.USED_ONLY_ONCE_IN_BATTLE_FUNC, effect.name);
            if (index >= 0) {
                // 使われたかどうかはmyCurrentPlayerCharacter依存
                PlayerDungeonPlay dungeonPlay = SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter().playerDungeon;
                // Any earlier use of a once-per-battle function by the current player character in
                // this battle rejects the whole rate.
                uint useCount = dungeonPlay.cardUseCounterInBattle.getCount(effect.name);
                if (useCount > 0) {
                    return false;
                }

            }
        }

        return true;
    }

    protected MasterCard.Rate getFixedEffectRate( List<MasterCard.Rate> rates ) {

        Sys.assert(rates.Count >= 1, "rates is null.");
        
        MasterCard.Rate effectRate = null;

        int sumWeight = 0;
        foreach (MasterCard.Rate rate in rates) {
            // Each weight must resolve through getFixRef to an integer string, otherwise int.Parse
            // throws.
            int weight = int.Parse(getFixRef(rate.weight));
            sumWeight += weight;
        }
        
        // The point lies in [0, sumWeight - 1] and is reduced by each weight until negative:
        // weights 3 and 1 give points 0 to 2 for the first rate and 3 for the second.
        int selectRatesPoint = UnityEngine.Random.Range(0, sumWeight + 0);
        foreach (MasterCard.Rate rate in rates) {
            
            int weight = int.Parse(getFixRef(rate.weight));
            
            selectRatesPoint -= weight;
            if (selectRatesPoint < 0) {

                effectRate = rate;
                break;

            }
            
        }
        
        return effectRate;
    }

    protected MasterCard.Effect[] createEffectsByRate(MasterCard.Rate rate) {

        Sys.assert(rate != null, "rate is null in Card.createEffectsByRate.");

        // Matching effects fill the array from the front in master order; trailing slots stay
        // null, which is why callers skip null entries.
        MasterCard.Effect[] effects = new MasterCard.Effect[MasterCard.EFFECT_COUNT_MAX];
        
        int n = 0;
        foreach (MasterCard.Effect effect in _m.effects) {
            
            if (!rate.isExists(effect.no)) {
                continue;
            }
            
            effects[n] = effect;
            n++;
            
        }

        return effects;
    }

}
