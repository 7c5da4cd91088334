/*
 * A battle or formation card that turns its master rates into effects to play and queues them as
 * tasks. select checks the requirements, picks one rate, follows its chain group links and returns
 * one SelectResult per rate, each with a cut-in name and its non-null effects. addEffectTasks
 * queues a hit task followed by every effect of one result, and addSubSkillTasks may add the sub
 * skill chosen when server data was loaded. Attributes are rebuilt each time random params update,
 * and isEffective uses them for the seal check.
 */
using System.Collections.Generic;

public class BattleCard : Card {
	public class SelectResult {
		private string _cutName;
		private List<MasterCard.Effect> _effects;
		private bool _isNeedHitCheck;

		/// <summary>
		/// Asserts a non-empty cut name and at least one effect.
		/// </summary>
		public SelectResult(string cutName, List<MasterCard.Effect> effects, bool isHitCheck) {
			Sys.assert(cutName != null, "cutName is null.");
			Sys.assert(cutName.Length != 0, "cutName is empty.");
			Sys.assert(effects != null, "effects is null.");
			Sys.assert(effects.Count > 0, "effects is empty.");
			
			_cutName	= cutName;
			_effects	= effects;
			_isNeedHitCheck = isHitCheck;
		}

		// カットイン名
		public string cutName {
			get{ return _cutName; }
		}

		// 発動効果リスト
		public List<MasterCard.Effect> effects {
			get{ return _effects; }
		}

		public bool isNeedHitCheck {
			get{ return _isNeedHitCheck; }
		}
	}

	/// <summary>
	/// A saved subSkillNo of 0 means no sub skill, and a chainGroupNo of 0 means the rate chains to
	/// nothing.
	/// </summary>
	private const uint INVALID_SUB_SKILL_NO = 0;
	// 連続判定リストではないものを表す
	private const uint NOT_CHAIN_GROUP_NO = 0;

	private BattleAttr.ATTR[] _attrs; // 属性
	private MasterBattleCard.SubSkill _subSkill; // 抽選スキル

	// コンストラクタ
	public BattleCard(uint uid, MasterCard master, uint[] randomValues=null) : base(uid, master, randomValues) {
		// Only the BATTLE and FORMATION master types are accepted.
		Sys.assert(master.type == MasterCard.TYPE.BATTLE || master.type == MasterCard.TYPE.FORMATION, "type is invalid. " + master.type.ToString());
	}

	public MasterBattleCard cm {
		get{ return m as MasterBattleCard; }
	}

	public string dispEffectValue {
		get{ return dispValues[0]; }
	}

	public BattleAttr.ATTR[] attrs {
		get{ return _attrs; }
	}

	public MasterBattleCard.SubSkill subSkill {
		get{ return _subSkill; }
	}

	/// <summary>
	/// A subSkillNo of 0, or a number not among the master's subSkills, leaves the sub skill null,
	/// and addSubSkillTasks then returns false.
	/// </summary>
	public override void deserializeServerSave(Dictionary<string, object> data) {
		base.deserializeServerSave(data);
		// 抽選スキルはデシリアライズのみ行う.
		DataParser.parse<uint>(data, "subSkillNo", delegate(uint subSkillNo) {
			if (subSkillNo == INVALID_SUB_SKILL_NO) {
				_subSkill = null;
				return;
			}
			if(!cm.subSkills.ContainsKey(subSkillNo)) {
				_subSkill = null;
				return;
			}
			_subSkill = cm.subSkills[subSkillNo];
		});
	}

	protected override void updateRandomParams() {
		// 基礎パラメータ
		base.updateRandomParams();

		// 属性
		_attrs = new BattleAttr.ATTR[cm.attrStrs.Length];
		// The array has one slot per attribute string; a resolved string that does not parse as
		// uint leaves its slot at the enum's 0 value.
		for (int i = 0; i < cm.attrStrs.Length; ++i) {
			string attrStr = getRef(cm.attrStrs[i]);
			uint attr = 0;
			if (!uint.TryParse(attrStr, out attr)) continue;
			_attrs[i] = (BattleAttr.ATTR)attr;
		}
	}

	// 演出. 再生ボタンおされた時に呼び出し
	public List<SelectResult> select(GameSceneRoot scene) {
		List<SelectResult> selects = new List<SelectResult>();
		
		// If no rate meets its requirements, the result is empty. Otherwise one rate is fixed and
		// followed by its chain, so a rate chained to one other rate gives two SelectResults.
		List<MasterCard.Rate> rates = getRatesWithCheckRequirement(scene);
		if (rates.Count == 0) return selects;

		MasterCard.Rate rate = getFixedEffectRate(rates);
		
		MasterBattleCard.BattleRate nf = rate as MasterBattleCard.BattleRate;
		// 連続判定するものを追加する
		List<MasterBattleCard.BattleRate> rs = appendChainGroup(nf);
		
		foreach (MasterBattleCard.BattleRate br in rs) {
			MasterCard.Effect[] effects = createEffectsByRate(br);
			List<MasterCard.Effect> cmEffects = new List<MasterCard.Effect>();
			// Null effects are dropped; because SelectResult asserts a non-empty list, a rate must
			// yield at least one non-null effect.
			foreach (MasterCard.Effect c in effects) {
				if (c == null) continue;
				cmEffects.Add (c);
			}
			string cutName = getRef(br.cutName);
			
			selects.Add(new SelectResult(cutName, cmEffects, br.isNeedHitCheck));
		}
		
		return selects;
	}
	
	public override bool isEffective(GameSceneRoot scene, List<string> notEffectiveRequirementStateDescs=null) {
		BattleScene bs = scene as BattleScene;

		// シールのチェック
		if (bs != null && cm.battleCardType == MasterBattleCard.BATTLE_CARD_TYPE.SKILL) {
			bool isSealed = false;
			foreach(BattleAttr.ATTR attr in attrs){
				if(bs.playerCtrl.unit.isSealAttr(attr)){
					isSealed = true;
					break;
				}
			}
			
			if(isSealed){
				return false;
			}
		}
		
		// The card is effective when at least one rate meets its requirements; the description
		// list is passed through to that check.
		List<MasterCard.Rate> rates = getRatesWithCheckRequirement(scene, notEffectiveRequirementStateDescs);
		return rates.Count != 0;
	}

	public bool addEffectTasks(TaskSystem.Tasks destTasks, BattleScene scene, ISceneUnit invoker, List<ISceneUnit> targets,  SelectResult selectResult, uint effectiveCardUid){
		CardFunc.Target actualTargets = new CardFunc.Target(null, targets, null, null);

		// バトルプレイヤーが使ってきた場合はカードの使った回数を加算する
		bool isPlayerCard = invoker.GetType() == typeof(BattlePlayer);

		// Queued ahead of the effect tasks; it marks the invoker as hit and then runs the unit's
		// hit check when the result asks for one.
		destTasks.Add(new Task(
			delegate() {
				invoker.unit.isHit = true;
				
				// シーンユニットによるヒットチェック
				if(selectResult.isNeedHitCheck) {
					invoker.unit.hitCheck();
				}
			},
			null,
			null
		));;

		foreach (MasterCard.Effect effect in selectResult.effects) {
			CardFunc.Exec(effect.name, destTasks, scene, invoker, actualTargets, getEffectValues(effect), effectiveCardUid);

			// 使ってきた場合はカードカウントを加算しておく
			if (isPlayerCard) {
				PlayerDungeonPlay playerDungeon = DataManager.getInstance().player.getMine().getCurrentPlayerCharacter().playerDungeon;
				playerDungeon.cardUseCounterInBattle.countUp(effect.name);
				playerDungeon.cardUseCounterInDungeon.countUp(effect.name);
			}
		}

		return true;
	}

	public bool addSubSkillTasks(TaskSystem.Tasks destTasks, BattleScene scene, ISceneUnit invoker, List<ISceneUnit> targets, uint effectiveCardUid){
		CardFunc.Target actualTargets = new CardFunc.Target(null, targets, null, null);

		if (_subSkill == null) {
			return false;
		}
		
		// execRate is resolved, parsed as an int and passed as a probability; a non-numeric value
		// makes int.Parse throw.
		int execRate = int.Parse(getRef(_subSkill.execRate));
		bool active = MathExtension.simulateProbability((uint)execRate);
		if (active) {
			CardFunc.Exec(_subSkill.funcName, destTasks, scene, invoker, actualTargets, getRef(_subSkill.skillValues), effectiveCardUid);
			
			// サブスキル発動名、説明を設定
			scene.enemyBattle.executedSubSkillName = _subSkill.name;
			scene.enemyBattle.executedSubSkillMessage = string.Empty;
			return true;
		}
		return false;
	}

	protected List<MasterBattleCard.BattleRate> appendChainGroup(MasterBattleCard.BattleRate execRate){
		
		List<MasterBattleCard.BattleRate> rs = new List<MasterBattleCard.BattleRate>();
		// 実行中リストに追加
		rs.Add(execRate);

		// Maps each groupNo to its first rate in master order.
		Dictionary<uint, MasterBattleCard.BattleRate> dic = new Dictionary<uint, MasterBattleCard.BattleRate>();
		
		foreach (MasterCard.Rate t in m.rates) {
			MasterBattleCard.BattleRate b = t as MasterBattleCard.BattleRate;
			// Only the first rate of each groupNo is kept.
			if (dic.ContainsKey(t.groupNo)) {
				continue;
			}
			dic.Add(t.groupNo, b);
		}
		
		MasterBattleCard.BattleRate check = execRate;
		// Follows at most 20 links, so the list holds at most 21 rates, and once a rate has no
		// chain the remaining passes do nothing. Example: A chains to group 3, whose first rate B
		// has chainGroupNo 0, giving [A, B]. A chain that leads back to an earlier group keeps
		// adding rates until the 20 passes end.
		for (int i = 0; i < 20; i++) {
			// 連続判定リストが存在しない
			if (check.chainGroupNo == NOT_CHAIN_GROUP_NO || !dic.ContainsKey (check.chainGroupNo)){  
				continue;
			}
			check = dic[check.chainGroupNo];
			rs.Add (check);
		}
		
		
		return rs;
		
	}
}
