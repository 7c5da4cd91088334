/*
 * Defines the battle kind of master card and fills it from one CSV row. deserializeMaster lets the
 * base class read its shared columns, then reads further columns by header name to set the card
 * type, the attribute strings and the display type. From the effect, weight and subSkill columns,
 * each combined with its companion columns, it builds an Effect, a BattleRate or a SubSkill.
 * Effects and rates go into inherited collections, while sub-skills are kept in a dictionary keyed
 * by their number. SubSkill turns its function name into localized text and an icon name through
 * static lookup tables.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MasterBattleCard : MasterCard
{
    /** バトルカードの効果に渡す最大パラメータ数 */
    private const int BATTLE_EFFECT_PARAM_COUNT_MAX = 10;

    /** サブスキルに渡す最大パラメータ数 */
    private const int SUB_SKILL_PARAM_COUNT_MAX = 5;

    /// <summary>
    /// Passes TYPE.BATTLE to the base so every instance is tagged as a battle card; the remaining
    /// fields are filled later by deserializeMaster.
    /// </summary>
    public MasterBattleCard(uint cardId)
        : base(cardId, TYPE.BATTLE)
    {
    }

    public BATTLE_CARD_TYPE battleCardType { get { return _battleCardType; } }

    public Dictionary<uint, SubSkill> subSkills { get { return _subSkills; } }

    /// <summary>
    /// Reads the second display value as an unsigned number and converts it with BattleAttr.parse;
    /// text that is not a uint, such as "abc" or "-1", gives ATTR.NONE instead of an exception,
    /// while "3" goes on to BattleAttr.parse(3).
    /// </summary>
    public BattleAttr.ATTR dispAttribute
    {
        get {
            uint _temp = 0;
            if (!uint.TryParse(dispValues[1], out _temp))
                return BattleAttr.ATTR.NONE;

            return BattleAttr.parse(_temp);
        }
    }

    public string dispEffectName { get { return dispValues[8]; } }

    public string dispEffectValueMark { get { return dispValues[2]; } }

    public string[] attrStrs { get { return _attrStrs; } }
    
    private string[] _attrStrs;
    
    /// <summary>
    /// Burst cards report themselves as continuous and skill cards do not; since the field starts
    /// as BURST, a card whose row never sets battleCardType counts as continuous.
    /// </summary>
    public override bool continuous { get { return _battleCardType == BATTLE_CARD_TYPE.BURST; } }

    public string battleDispType { get { return _battleDispType; } }

    public override void deserializeMaster(CSVObj.Row header, CSVObj.Row data)
    {
        // The base class reads its own columns first; the effect and weight blocks below append to
        // the inherited effects and _rates collections.
        base.deserializeMaster(header, data);

        // Enum.Parse matches member names case-sensitively and also accepts a number, so "SKILL"
        // or "0" give SKILL; any other text throws ArgumentException and stops deserialization.
        HeaderCSVObj.find(header, data, "battleCardType", delegate(string value) {
            _battleCardType = (MasterBattleCard.BATTLE_CARD_TYPE)System.Enum.Parse(typeof(MasterBattleCard.BATTLE_CARD_TYPE), value);
        });
        // Splits on '$' and keeps empty pieces, so "a$b" gives two entries and "a$$b" gives three
        // with an empty middle one.
        HeaderCSVObj.find(header, data, "attr", delegate(string v) {
            string[] _Temp = v.Split('$');
            List<string> _Result = new List<string>();
            
            foreach (string _S in _Temp) {
                _Result.Add(_S);
            }
            _attrStrs = _Result.ToArray();
        });
        HeaderCSVObj.find(header, data, "battleDispType", delegate(string v) {
            _battleDispType = v;
        });
        // The effect column's value is the effect type; its number, description and up to ten
        // parameters come from companion columns of the same row, and parameter slots that no
        // effectValue column fills stay null.
        HeaderCSVObj.find(header, data, "effect", delegate(string value) {
            uint effectNo = 0;
            string effectType = value;
            string desc = null;
            string[] effectValues = new string[BATTLE_EFFECT_PARAM_COUNT_MAX];

            HeaderCSVObj.find(header, data, "effectNo", delegate(string v) {
                // uint.Parse throws on negative or non-numeric text, so effectNo must hold a valid
                // unsigned number.
                effectNo = uint.Parse(v);
            });
            HeaderCSVObj.find(header, data, "desc", delegate(string v) {
                desc = v;
            });
            for (int i = 0; i < BATTLE_EFFECT_PARAM_COUNT_MAX; i++)
            {
                // Each delegate gets its own copy of the index instead of the shared loop
                // variable, so every callback writes its own slot; _i only supplies the column
                // suffix, giving effectValue0 to effectValue9.
                int index = i;
                uint _i = (uint)i;
                HeaderCSVObj.find(header, data, "effectValue" + _i, delegate(string v) {
                    effectValues[index] = v;
                });
            }
            
            effects.Add(new Effect(effectNo, effectType, desc, effectValues));
        });
        // A weight column starts a BattleRate; its effect numbers come from effectNo0 to
        // effectNo4, which are separate from the single effectNo column read for effects.
        HeaderCSVObj.find(header, data, "weight", delegate(string value) {
            uint groupNo = 0;
            string weight = value;
            uint[] effectNos = new uint[SUB_SKILL_PARAM_COUNT_MAX];
            string cutName = string.Empty;
            uint chainGroupNo = 0;
            bool isNeedHitCheck = false;
            
            HeaderCSVObj.find(header, data, "groupNo", delegate(string v) {
                groupNo = uint.Parse(v);
            });
            for (int i = 0; i < SUB_SKILL_PARAM_COUNT_MAX; i++)
            {
                int index = i;
                uint _i = (uint)i;
                HeaderCSVObj.find(header, data, "effectNo" + _i, delegate(string v) {
                    // Unparsable effect numbers fall back to 0 instead of throwing, unlike groupNo
                    // and chainGroupNo, whose uint.Parse rejects bad text.
                    uint _temp = 0;
                    effectNos[index] = 0;
                    if (uint.TryParse(v, out _temp))
                        effectNos[index] = _temp;
                });
            }
            HeaderCSVObj.find(header, data, "cutName", delegate(string v) {
                cutName = v;
            });
            HeaderCSVObj.find(header, data, "chainGroupNo", delegate(string v) {
                chainGroupNo = uint.Parse(v);
            });
            HeaderCSVObj.find(header, data, "isNeedHitCheck", delegate(string v) {
                // bool.Parse accepts only true or false in any letter case and throws on anything
                // else, such as 1 or yes.
                isNeedHitCheck = bool.Parse(v);
            });
            
            // The effectNos array handed over is the same one the delegates filled, not a copy.
            _rates.Add(new BattleRate(groupNo, weight, effectNos, cutName, chainGroupNo, isNeedHitCheck));
        });
        
        // Sub-skills are keyed by subSkillNo, which is 0 if its callback never runs;
        // Dictionary.Add throws ArgumentException if a card gets two sub-skills with the same
        // number.
        HeaderCSVObj.find(header, data, "subSkill", delegate(string value) {
            uint subSkillNo = 0;
            string funcName = value;
            string[] skillValues = new string[SUB_SKILL_PARAM_COUNT_MAX];
            string grantRate = null;
            string execRate = null;
            
            HeaderCSVObj.find(header, data, "subSkillNo", delegate(string v) {
                subSkillNo = uint.Parse(v);
            });
            for (int i = 0; i < SUB_SKILL_PARAM_COUNT_MAX; i++)
            {
                int index = i;
                uint _i = (uint)i;
                HeaderCSVObj.find(header, data, "skillValue" + _i, delegate(string v) {
                    skillValues[index] = v;
                });
            }
            HeaderCSVObj.find(header, data, "grantRate", delegate(string v) {
                grantRate = v;
            });
            HeaderCSVObj.find(header, data, "execRate", delegate(string v) {
                execRate = v;
            });
            
            
            _subSkills.Add(subSkillNo, new SubSkill(subSkillNo, funcName, skillValues, grantRate, execRate));
        });
    }

    /// <summary>
    /// BURST is the default until the battleCardType column overrides it, and this default is what
    /// continuous reports.
    /// </summary>
    private BATTLE_CARD_TYPE _battleCardType = BATTLE_CARD_TYPE.BURST;
    private Dictionary<uint, SubSkill> _subSkills = new Dictionary<uint, SubSkill>();
    private string _battleDispType = string.Empty;

    public enum BATTLE_CARD_TYPE : uint
    {
        SKILL,
        BURST
    }

    /// <summary>
    /// Adds the cut name, the chain group number and the hit-check flag from the same CSV row to
    /// the base rate; groupNo, weight and effectNos go to Rate unchanged.
    /// </summary>
    public class BattleRate : Rate
    {
        public BattleRate(uint groupNo, string weight, uint[] effectNos, string cutName, uint chainGroupNo, bool isNeedHitCheck) : base(groupNo, weight, effectNos)
        {
            _cutName = cutName;
            _chainGroupNo = chainGroupNo;
            _isNeedHitCheck = isNeedHitCheck;
        }
        
        public string cutName { get { return _cutName; } }

        public uint chainGroupNo { get { return _chainGroupNo; } }

        public bool isNeedHitCheck { get { return _isNeedHitCheck; } }

        private string _cutName;
        private uint _chainGroupNo;
        private bool _isNeedHitCheck;
    }

    /// <summary>
    /// Holds one sub-skill from a card row; grantRate and execRate are kept as raw text, and
    /// funcName is the key into the static tables below.
    /// </summary>
    public class SubSkill
    {
        public SubSkill(uint subSkillNo, string funcName, string[] skillValues, string grantRate, string execRate)
        {
            _subSkillNo = subSkillNo;
            _funcName = funcName;
            // Stores the caller's array reference in place of the field initializer's default
            // array, so later writes to that array are visible here.
            _skillValues = skillValues;
            _grantRate = grantRate;
            _execRate = execRate;
        }
        
        public uint subSkillNo { get { return _subSkillNo; } }
        public string funcName { get { return _funcName; } }
        public string[] skillValues { get { return _skillValues; } }
        public string grantRate { get { return _grantRate; } }
        public string execRate { get { return _execRate; } }
        
        /// <summary>
        /// Asserts that funcName has an entry, then casts the table's boxed value back to
        /// LocaleDef.CARD_SUBSKILL and fetches its message from the DataManager singleton's locale
        /// master.
        /// </summary>
        public string name {
            get {
                Sys.assert(LOCALE_TABLE_SKILL_NAME.ContainsKey(funcName), "unknown locale skill name " + funcName + ".");
                return SingletonBase<DataManager>.getInstance().masterLocale.get((LocaleDef.CARD_SUBSKILL)LOCALE_TABLE_SKILL_NAME[funcName]).msg;
            }
        }
        /// <summary>
        /// Works like name but reads the description table, so both tables must list the same
        /// function names.
        /// </summary>
        public string desc {
            get {
                Sys.assert(LOCALE_TABLE_SKILL_DESC.ContainsKey(funcName), "unknown locale skill desc " + funcName + ".");
                return SingletonBase<DataManager>.getInstance().masterLocale.get((LocaleDef.CARD_SUBSKILL)LOCALE_TABLE_SKILL_DESC[funcName]).msg;
            }
        }
        /// <summary>
        /// Unlike name and desc, the lookup uses as, so a missing key yields null rather than a
        /// cast failure if execution continues past the assert.
        /// </summary>
        public string iconName {
            get {
                Sys.assert(ICON_NAME.ContainsKey(funcName), "unknown func icon " + funcName + ".");
                return ICON_NAME[funcName] as string;
            }
        }
        
        private uint _subSkillNo;
        private string _funcName;
        private string _grantRate;
        private string _execRate;
        private string[] _skillValues = new string[SUB_SKILL_PARAM_COUNT_MAX];
        
        /// <summary>
        /// Each of the nine supported function names maps to a locale key; LOCALE_TABLE_SKILL_DESC
        /// and ICON_NAME use the same nine keys.
        /// </summary>
        private static readonly Hashtable LOCALE_TABLE_SKILL_NAME = new Hashtable()
        {
            {"battleResultBonusMoney", LocaleDef.CARD_SUBSKILL.BatteleResultEffectMoney},
            {"battleResultBonusExp", LocaleDef.CARD_SUBSKILL.BatteleResultEffectExp},
            {"battleResultBonusLuck", LocaleDef.CARD_SUBSKILL.BatteleResultEffectLuck},
            {"stealMoney", LocaleDef.CARD_SUBSKILL.BatteleStealMoney},
            {"stealLuck", LocaleDef.CARD_SUBSKILL.BatteleStealLuck},
            {"stealCard", LocaleDef.CARD_SUBSKILL.BatteleStealCard},
            {"forceClearBuff", LocaleDef.CARD_SUBSKILL.BatteleForceClearBuff},
            {"subSkillHeal", LocaleDef.CARD_SUBSKILL.BatteleHeal},
            {"shortenReloadTime", LocaleDef.CARD_SUBSKILL.BatteleShortenReloadTime},
        };

        private static readonly Hashtable LOCALE_TABLE_SKILL_DESC = new Hashtable()
        {
            {"battleResultBonusMoney", LocaleDef.CARD_SUBSKILL.BatteleResultEffectMoneyDescription},
            {"battleResultBonusExp", LocaleDef.CARD_SUBSKILL.BatteleResultEffectExpDescription},
            {"battleResultBonusLuck", LocaleDef.CARD_SUBSKILL.BatteleResultEffectLuckDescription},
            {"stealMoney", LocaleDef.CARD_SUBSKILL.BatteleStealMoneyDescription},
            {"stealLuck", LocaleDef.CARD_SUBSKILL.BatteleStealLuckDescription},
            {"stealCard", LocaleDef.CARD_SUBSKILL.BatteleStealCardDescription},
            {"forceClearBuff", LocaleDef.CARD_SUBSKILL.BatteleForceClearBuffDescription},
            {"subSkillHeal", LocaleDef.CARD_SUBSKILL.BatteleHealDescription},
            {"shortenReloadTime", LocaleDef.CARD_SUBSKILL.BatteleShortenReloadTimeDescription},
        };

        /// <summary>
        /// All nine function names share one icon name.
        /// </summary>
        private static readonly Hashtable ICON_NAME = new Hashtable()
        {
            {"battleResultBonusMoney", "AttributeSubSkill_00"},
            {"battleResultBonusExp", "AttributeSubSkill_00"},
            {"battleResultBonusLuck", "AttributeSubSkill_00"},
            {"stealMoney", "AttributeSubSkill_00"},
            {"stealLuck", "AttributeSubSkill_00"},
            {"stealCard", "AttributeSubSkill_00"},
            {"forceClearBuff", "AttributeSubSkill_00"},
            {"subSkillHeal", "AttributeSubSkill_00"},
            {"shortenReloadTime", "AttributeSubSkill_00"},
        };
    }
}
