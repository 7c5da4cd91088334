/*
 * Drives the status frame for the current player character: name, level, HP, luck and experience
 * labels and gauges, buff and debuff buttons with counts, and a master medal icon.
 * initByCurrentCharacter binds the character and hooks onSetParam, which routes HP, luck and
 * experience changes to the gauge setters. Those setters compare against cached previous values
 * and either snap the gauge or start tweens. Update then moves the luck gauge frame by frame,
 * refreshes condition counts and the medal, and runs a task queue that shows condition dialogs one
 * at a time. The labels double as state, because the gauge math parses their current text.
 */
using System.Collections.Generic;
using UnityEngine;

/**
 * ステータス・フレーム
 */
public class StatusFrameController : AbstractPrefab, IBattleCockpitPrefab, IGameMainCockpitPrefab
{
	[SerializeField]
	private UILabel _nameLabel;
	[SerializeField]
	private UILabel _hpLabel;
	[SerializeField]
	private UILabel _hpMaxLabel;
	[SerializeField]
	private UILabel _luckLabel;
	[SerializeField]
	private UILabel _luckMaxLabel;
	[SerializeField]
	private UILabel _levelLabel;

	[SerializeField]
	private UISprite _hpGaugeSprite; 
	[SerializeField]
	private UISprite _hpGaugeAdditiveSprite;
	[SerializeField]
	private UISprite _hpGaugeRedSprite; 
	[SerializeField]
	private UISprite _hpGaugeBlueSprite;

	[SerializeField]
	private UISprite _luckGaugeSprite;
	[SerializeField]
	private UISprite _luckCircleAdditiveSprite; 
	[SerializeField]
	private UISprite _luckGaugeAdditiveSprite; 
	[SerializeField]
	private UISprite _luckGaugeRedSprite; 
	/// <summary>
	/// Color of the luck additive gauge when conditions are ignored or none of the listed
	/// conditions apply.
	/// </summary>
	[SerializeField]
	private Color _luckGaugeDefaultColor = Color.white;
	/// <summary>
	/// Checked in array order; the first condition the character has decides the additive gauge
	/// color.
	/// </summary>
	[SerializeField]
	private LuckAdditiveColor[] _luckGaugeAdditiveColor;

	[System.Serializable]
	public class LuckAdditiveColor
	{
		public AbstractUnit.CONDITION condition;
		public Color color = Color.white;
	}

	[System.Serializable]
	public class HpBarColor
	{
		public float colorChangeRatio;
		public Color color;
	}

	/// <summary>
	/// Scanned in array order by prepareHPGaugeAnim. The first entry whose colorChangeRatio the HP
	/// ratio reaches sets the gauge color, so with thresholds 0.5 then 0.2, a ratio of 0.3 takes
	/// the second color. With no match, the color stays as it was.
	/// </summary>
	[SerializeField]
	private HpBarColor[] _colors;

	[SerializeField]
	private TweenersPlayer _hpMtp;
	/// <summary>
	/// Each entry gets its from and to X scales from prepareHPGaugeAnim before the HP tweens play.
	/// </summary>
	[SerializeField]
	private TweenScale[] _hpTweenList;
	
	[SerializeField]
	private TweenersPlayer _luckMtp; 
	/// <summary>
	/// Seconds the luck gauge takes to reach its target; it must be nonzero because
	/// calcChangeLuckRatio divides by it.
	/// </summary>
	[SerializeField]
	private float _luckAnimTime;
	
	[SerializeField]
	private TweenersPlayer _expMtp;
	
	[SerializeField]
	private UIButtonCustom _conditionButtonBuff;
	[SerializeField]
	private UILabel _buffCount;
	[SerializeField]
	private UIButtonCustom _conditionButtonDebuff;
	[SerializeField]
	private UILabel _debuffCount;
	[SerializeField]
	private UISprite _expGaugeSprite;
	[SerializeField]
	private TweenersPlayer _buffTp;
	[SerializeField]
	private TweenersPlayer _debuffTp;
	[SerializeField]
	private RankingImage2D _masterMedalIcon;

	/// <summary>
	/// The widget and its saved color belong to onBuff, which stores the color before flashing
	/// white; the Start callback restores it when the start tweens finish.
	/// </summary>
	private UIWidget _buffWidget;
	private Color _buffPreColor = Color.white;
	private UIWidget _debuffWidget;
	private Color _debuffPreColor = Color.white;
	
	public GameObject conditionButtonBuff { get { return this._conditionButtonBuff.gameObject; } }
	public GameObject conditionButtonDebuff { get { return this._conditionButtonDebuff.gameObject; } }

	/// <summary>
	/// Character whose values are shown. It stays null until initByCurrentCharacter, and while it
	/// is null Update does nothing.
	/// </summary>
	private PlayerCharacter _character;

	/// <summary>
	/// Last HP and max already reflected on screen. setHpGauge uses them to skip unchanged updates,
	/// and the old HP is the tween start value.
	/// </summary>
	private uint _prevHp;
	private uint _prevHpMax;

	private uint _prevExp;

	private uint _prevLuck;
	private uint _prevLuckMax;
	/// <summary>
	/// True while updateLuckGauge is moving _dispLuckRatio toward _targetLuckRatio at
	/// _changeLuckRatioVal per second.
	/// </summary>
	private bool _dirtyLuck;
	private bool _ignoreLuckCondition;
	private float _targetLuckRatio;
	private float _dispLuckRatio;
	private float _changeLuckRatioVal;
	
	/// <summary>
	/// Set after the first initByCurrentCharacter; until then, HP changes snap instead of
	/// animating.
	/// </summary>
	private bool _isInit;

	/// <summary>
	/// Defaults to false, so the buff and debuff buttons stay disabled until
	/// setConditionBittpmEnable(true) is called.
	/// </summary>
	private bool _conditionButtonAllEnable;
	
	private bool _stopUpdateHp;
	public bool stopUpdateHp { get { return _stopUpdateHp; } set { _stopUpdateHp = value; } }
	private bool _stopUpdateBuff;
	public bool stopUpdateBuff { get { return _stopUpdateBuff; } set { _stopUpdateBuff = value; } }
	private bool _stopUpdateDebuff;
	public bool stopUpdateDebuff { get { return _stopUpdateDebuff; } set { _stopUpdateDebuff = value; } }

	/// <summary>
	/// Holds at most one dialog task, because the disp methods add only when it is empty; Update
	/// executes it each frame.
	/// </summary>
	private TaskQueue _taskQ = new TaskQueue();
	
	/// <summary>
	/// Builds a new array on every read.
	/// </summary>
	public BattleCockpit.Button[] battleCockpitButtons
	{
		get
		{
			return new BattleCockpit.Button[]
			{
				new BattleCockpit.Button(MasterBattleCockpitUIButtonState.BUTTON.BUFF, _conditionButtonBuff),
				new BattleCockpit.Button(MasterBattleCockpitUIButtonState.BUTTON.DEBUFF, _conditionButtonDebuff)
			};
		}
	}
	
	public GameMainCockpit.Button[] gameMainCockpitButtons
	{
		get
		{
			return new GameMainCockpit.Button[]
			{
				new GameMainCockpit.Button(MasterGameMainCockpitUIButtonState.BUTTON.BUFF, _conditionButtonBuff),
				new GameMainCockpit.Button(MasterGameMainCockpitUIButtonState.BUTTON.DEBUFF, _conditionButtonDebuff)
			};
		}
	}

	public void Start()
	{
		Sys.assert(this._nameLabel != null, "Name Label is null.");
		Sys.assert(this._hpLabel != null, "Hp Label is null.");
		Sys.assert(this._hpMaxLabel != null, "Hp Max Label is null.");
		Sys.assert(this._luckLabel != null, "Luck Label is null.");
		Sys.assert(this._luckMaxLabel != null, "Luck Max Label is null.");
		
		Sys.assert(this._hpGaugeSprite != null, "Hp Gauge Sprite is null.");
		Sys.assert(this._hpGaugeAdditiveSprite != null, "Hp Gauge Additive Sprite is null.");
		Sys.assert(this._hpGaugeRedSprite != null, "Hp Gauge Red is null.");
		
		Sys.assert(this._luckGaugeSprite != null, "Luck Gauge Sprite is null.");
		Sys.assert(this._luckCircleAdditiveSprite != null, "Luck Circle Additive Sprite is null.");
		Sys.assert(this._luckGaugeAdditiveSprite != null, "Luck Gauge Additive Sprite is null.");
		Sys.assert(this._luckGaugeRedSprite != null, "Luck Gauge Red Sprite is null.");
		Sys.assert(this._luckGaugeAdditiveColor != null, "Luck Gauge Additive Color is null.");
		
		Sys.assert(this._hpMtp != null, "Hp Mtp is null.");
		Sys.assert(this._hpTweenList != null, "Hp Tween List is null.");
		
		Sys.assert(this._luckMtp != null, "Luck Mtp is null.");

		Sys.assert(this._conditionButtonBuff != null, "Condition ButtonBuff is null.");
		Sys.assert(this._buffCount != null, "Buff Count is null.");
		Sys.assert(this._conditionButtonDebuff != null, "Condition ButtonDebuff is null.");
		Sys.assert(this._debuffCount != null, "DebuffCount is null.");
		Sys.assert(this._expGaugeSprite != null, "ExpGaugeSprite is null.");
		Sys.assert(this._buffTp != null, "buffTp is null.");
		Sys.assert(this._debuffTp != null, "debuffTp is null.");
		
		// These start-list callbacks put back the color that onBuff and onDebuff saved before
		// flashing the widget white.
		this._buffWidget = this._conditionButtonBuff.GetComponent<UIWidget>();
		this._buffTp.onStartTweenerFinished.Add(new EventDelegate(() => {
			this._buffWidget.color = this._buffPreColor;
		}));
		this._debuffWidget = this._conditionButtonDebuff.GetComponent<UIWidget>();
		this._debuffTp.onStartTweenerFinished.Add(new EventDelegate(() => {
			this._debuffWidget.color = this._debuffPreColor;
		}));
		// Calls Update once right away; it does nothing if no character is bound yet.
		this.Update();
	}

	public void onClickBuff()
	{
		UIInteractionUtils.clickDecideButtonProc(() =>
		{
			return this.dispBuffDialog();
		});
	}
	
	/// <summary>
	/// Returns false without queuing while a dialog task is still pending. Otherwise it queues a
	/// buff dialog for the bound character and returns true.
	/// </summary>
	public bool dispBuffDialog()
	{
		if(!this._taskQ.isEmpty)
		{
			return false;
		}
		this._taskQ.add(new GameMainWaitDialogTask(new ConditionDialogParam(ConditionDialog.DISP_MODE.BUFF, this._character)));
		return true;
	}
	public void onClickDebuff()
	{
		UIInteractionUtils.clickDecideButtonProc(() =>
		{
			return this.dispDebuffDialog();
		});
	}
	
	public bool dispDebuffDialog()
	{
		if(!this._taskQ.isEmpty)
		{
			return false;
		}
		this._taskQ.add(new GameMainWaitDialogTask(new ConditionDialogParam(ConditionDialog.DISP_MODE.DEBUFF, this._character)));
		return true;
	}

	/// <summary>
	/// Only stores the flag; updateCondition applies it to both buttons on the next frame.
	/// </summary>
	public void setConditionBittpmEnable(bool isEnable)
	{
		this._conditionButtonAllEnable = isEnable;
	}
	
	/// <summary>
	/// Saves the current widget color, sets it to white and plays the tweens; the callback
	/// registered in Start restores the saved color when the start tweens finish.
	/// </summary>
	public void onBuff()
	{
		this._buffPreColor = this._buffWidget.color;
		this._buffWidget.color = Color.white;
		this._buffTp.playStartTweenerList();
	}
	public void onDebuff()
	{
		this._debuffPreColor = this._debuffWidget.color;
		this._debuffWidget.color = Color.white;
		this._debuffTp.playStartTweenerList();
	}
		
	public override void setParam(AbstractPrefabParam prefabParam)
	{
		StatusFrameControllerParam param = prefabParam as StatusFrameControllerParam;
		if(param == null)
		{
			return;
		}
		this.transform.localPosition = param.localPosition;
	}
	
	public void frameIn()
	{
		this.gameObject.SetActive(true);
	}
	
	public void frameOut()
	{
		this.gameObject.SetActive(false);
	}
	
	public void undisp()
	{
		this.gameObject.SetActive(false);
	}

	/// <summary>
	/// Calls clearOnSetParam on the bound character and ends the task queue.
	/// </summary>
	public override void end()
	{
		if(this._character != null)
		{
			this._character.clearOnSetParam();
		}
		this._taskQ.end();
	}

	public void setLevelLabel()
	{
		if(this._character == null)
		{
			return;
		}
		this._levelLabel.text = this._character.level.ToString();
	}

	/// <summary>
	/// Order matters here. The old HP and luck are read from the labels before the labels are
	/// overwritten, so the gauges can move from the values previously shown to the new character's
	/// values. The labels must hold numeric text at this point, because uint.Parse throws
	/// otherwise.
	/// </summary>
	public void initByCurrentCharacter()
	{
		if(this._character != null)
		{
			this._character.clearOnSetParam();
		}
		
		this._character = SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter();
		this._character.onSetParam = this.onSetParam;
		this._nameLabel.text = this._character.name;
		this._levelLabel.text = this._character.level.ToString();

		this._prevHp = uint.Parse(this._hpLabel.text);
		this._prevLuck = uint.Parse(this._luckLabel.text);
	
		this._hpLabel.text = this._character.hp.ToString();
		this._hpMaxLabel.text = this._character.hpMax.ToString();
		this._prevHpMax = uint.Parse(this._hpMaxLabel.text);
		this._luckLabel.text = this._character.luck.ToString(); 
		this._luckMaxLabel.text = this._character.luckMax.ToString(); 
		// _prevLuckMax now equals the new max, so initLuckGauge's dirty check passes only when
		// luck itself changed.
		this._prevLuckMax = uint.Parse(this._luckMaxLabel.text);
		
		initHpGauge(this._character.hp);
		initLuckGauge(this._character.luck, this._character.luckMax);
		
		this.setExpGauge(this._character.exp, this._character.expRatio, this._character.level);
		
		this._isInit = true;
	}
	
	/// <summary>
	/// Dispatches on infoType and casts to the matching info class; other info types are ignored.
	/// </summary>
	public void onSetParam(PlayerCharacter.AbstractSetValueInfo setVallueInfo)
	{
		switch(setVallueInfo.infoType)
		{
		case PlayerCharacter.AbstractSetValueInfo.INFO_TYPE.HP:
			PlayerCharacter.SetHPValueInfo setHpInfo = setVallueInfo as PlayerCharacter.SetHPValueInfo;
			Sys.assert(setHpInfo != null, "setHPValueInfo cast failed");
			setHpGauge(setHpInfo.hp, setHpInfo.hpMax);
			break;
		case PlayerCharacter.AbstractSetValueInfo.INFO_TYPE.LUCK:
			PlayerCharacter.SetLuckValueInfo setLuckInfo = setVallueInfo as PlayerCharacter.SetLuckValueInfo;
			Sys.assert(setLuckInfo != null, "setLuckValueInfo cast failed");
			setLuckGauge(setLuckInfo.luck, setLuckInfo.luckMax, setLuckInfo.ignoreCondition);
			break;
		case PlayerCharacter.AbstractSetValueInfo.INFO_TYPE.EXP:
			PlayerCharacter.SetExpValueInfo setExpInfo = setVallueInfo as PlayerCharacter.SetExpValueInfo;
			Sys.assert(setExpInfo != null, "setExpValueInfo cast failed");
			setExpGauge(setExpInfo.exp, setExpInfo.expRatio, setExpInfo.level);
			break;
		}
	}

	/// <summary>
	/// Order each frame: one luck animation step, the condition buttons, the master medal, then any
	/// queued dialog task.
	/// </summary>
	private void Update()
	{
		if(this._character == null)
		{
			return;
		}
		
		this.updateLuckGauge();
		this.updateCondition();
		Player mine = SingletonBase<DataManager>.getInstance().player.getMine();
		this.updateMasterMedal(ref mine);
		this._taskQ.execute();
	}

	private void setExpGauge(uint dispExp, float dispExpRatio, uint dispLevel)
	{
		// The level label and the experience tween change only when exp differs from the cached
		// value; the fill ratio is written on every call.
		if(this._prevExp != dispExp)
		{
			if(this._expMtp != null)
			{
				this._expMtp.playStartTweenerList();
			}
			this._prevExp = dispExp;
			this._levelLabel.text = dispLevel.ToString();
		}
		
		this._expGaugeSprite.fillAmount = dispExpRatio;
	}

	/// <summary>
	/// Unlike setHpGauge, this has no dirty check and shows only the red overlay when animating.
	/// </summary>
	private void initHpGauge(uint dispHP)
	{
		float change_val = this.prepareHPGaugeAnim(dispHP);

		// On the first bind (_isInit false), or while HP start or end tweens are still playing,
		// the gauge is scaled straight to the new ratio with the overlays hidden.
		if(!this._isInit || !this._hpMtp.isStartTweenerListEnded() || !this._hpMtp.isEndTweenerListEnded())
		{
			this._hpGaugeAdditiveSprite.gameObject.SetActive(false);
			this._hpGaugeRedSprite.gameObject.SetActive(false);
			this._hpGaugeSprite.transform.SetLocalScaleX(change_val);
			return;
		}
		
		// let's animation.
		this._hpGaugeAdditiveSprite.gameObject.SetActive(false);
		this._hpGaugeRedSprite.gameObject.SetActive(true);
		this._hpMtp.playWaitTweenerList();
	}

	private void setHpGauge(uint dispHP, uint dispHPMax)
	{
		// While frozen, neither the labels nor _prevHp change, so the first call after unfreezing
		// compares against the last value shown.
		if(this._stopUpdateHp)
		{
			return;
		}

		uint hp = dispHP;
		uint hpMax = dispHPMax;
		
		// Dirtyチェック
		if(this._prevHp == hp && this._prevHpMax == hpMax)
		{
			return;
		}
		
		// set
		this._hpLabel.text = hp.ToString();
		this._hpMaxLabel.text = hpMax.ToString();
		this._prevHpMax = hpMax;
		
		float change_val = this.prepareHPGaugeAnim(dispHP);

		// Snaps when not yet initialized or while earlier HP tweens are unfinished, instead of
		// restarting them.
		if(!this._isInit || !this._hpMtp.isStartTweenerListEnded() || !this._hpMtp.isEndTweenerListEnded())
		{
			this._hpGaugeAdditiveSprite.gameObject.SetActive(false);
			this._hpGaugeRedSprite.gameObject.SetActive(false);
			this._hpGaugeSprite.transform.SetLocalScaleX(change_val);
			return;
		}
		
		// let's animation.
		this._hpGaugeAdditiveSprite.gameObject.SetActive(true);
		this._hpGaugeRedSprite.gameObject.SetActive(true);
		this._hpMtp.playWaitTweenerList();
	}

	private void initLuckGauge(uint dispLuck, uint dispLuckMax)
	{
		uint luck = dispLuck;
		uint luckMax = dispLuckMax;
		
		// Dirtyチェック
		if(this._prevLuck == luck && this._prevLuckMax == luckMax)
		{
			return;
		}
		
		// set
		this._ignoreLuckCondition = true;
		this.prepareLuckGaugeAnim(dispLuck);

		// If luck tweens are still running, the gauge jumps to the target and no frame-by-frame
		// animation starts.
		if(!this._luckMtp.isStartTweenerListEnded() || !this._luckMtp.isEndTweenerListEnded())
		{
			this._luckCircleAdditiveSprite.gameObject.SetActive(false);
			this._luckGaugeAdditiveSprite.gameObject.SetActive(false);
			this._luckGaugeRedSprite.gameObject.SetActive(false);
			this._luckGaugeSprite.fillAmount = this._targetLuckRatio;
			this._dirtyLuck = false;
			return;
		}
		
		// let's animation.
		this._changeLuckRatioVal = this.calcChangeLuckRatio();
		this._luckCircleAdditiveSprite.gameObject.SetActive(false);
		this._luckGaugeAdditiveSprite.gameObject.SetActive(false);
		this._luckGaugeRedSprite.gameObject.SetActive(true);
		this._luckGaugeRedSprite.fillAmount = this._dispLuckRatio;
		this._luckMtp.playWaitTweenerList();
		this._dirtyLuck = true;
	}
	
	private void setLuckGauge(uint dispLuck, uint dispLuckMax, bool ignoreCondition)
	{
		// Returns quietly if any overlay sprite is unassigned, leaving the labels and caches
		// unchanged.
		if(this._luckCircleAdditiveSprite == null
		   || this._luckGaugeAdditiveSprite == null
		   || this._luckGaugeRedSprite == null)
		{
			return;
		}
		
		uint luck = dispLuck;
		uint luckMax = dispLuckMax;
		
		// Dirtyチェック
		if(this._prevLuck == luck && this._prevLuckMax == luckMax)
		{
			return;
		}
		
		// set
		this._ignoreLuckCondition = ignoreCondition;
		this._luckLabel.text = luck.ToString();
		this._luckMaxLabel.text = luckMax.ToString();
		// Called after the labels are written, since it derives the target ratio from their text.
		this.prepareLuckGaugeAnim(dispLuck);

		if(!this._luckMtp.isStartTweenerListEnded() || !this._luckMtp.isEndTweenerListEnded())
		{
			this._luckCircleAdditiveSprite.gameObject.SetActive(false);
			this._luckGaugeAdditiveSprite.gameObject.SetActive(false);
			this._luckGaugeRedSprite.gameObject.SetActive(false);
			this._luckGaugeSprite.fillAmount = this._targetLuckRatio;
			this._dirtyLuck = false;
			return;
		}
		
		// let's animation.
		this._changeLuckRatioVal = this.calcChangeLuckRatio();
		this._luckCircleAdditiveSprite.gameObject.SetActive(true);
		this._luckGaugeAdditiveSprite.gameObject.SetActive(true);
		this._luckGaugeRedSprite.gameObject.SetActive(true);
		this._luckGaugeRedSprite.fillAmount = this._dispLuckRatio;
		this._luckMtp.playWaitTweenerList();
		this._dirtyLuck = true;
	}
	
	/// <summary>
	/// Worked example: a display ratio of 0.2, a target of 0.6 and a _luckAnimTime of 0.5 give a
	/// rate of 0.8 per second. At 60 frames per second, each step adds about 0.013. After roughly
	/// 0.5 seconds the ratio passes 0.6 and is set to it, the overlays hide and the animation
	/// stops. It also stops early when the wait tweens end.
	/// </summary>
	private void updateLuckGauge()
	{
		if(!this._dirtyLuck)
		{
			return;
		}
		this._dispLuckRatio += this._changeLuckRatioVal * Time.deltaTime;
		// && binds tighter than ||, so this means an overshoot upward, an overshoot downward, or
		// the wait tweens having ended.
		if(this._changeLuckRatioVal > 0 && this._dispLuckRatio > this._targetLuckRatio
				|| this._changeLuckRatioVal < 0 && this._dispLuckRatio < this._targetLuckRatio
				|| this._luckMtp.isWaitTweenerListEnded())
		{
			this._luckCircleAdditiveSprite.gameObject.SetActive(false);
			this._luckGaugeAdditiveSprite.gameObject.SetActive(false);
			this._luckGaugeRedSprite.gameObject.SetActive(false);
			this._dispLuckRatio = this._targetLuckRatio;
			this._dirtyLuck = false;
		}
		
		// ゲージの色を調整する
		bool is_change_color = false;
		if(!this._ignoreLuckCondition)
		{
			foreach (LuckAdditiveColor check_data in this._luckGaugeAdditiveColor)
			{
				if(!this._character.isCondition(check_data.condition))
				{
					continue;
				}
				is_change_color = true;
				this._luckGaugeAdditiveSprite.color = check_data.color;
				break;
			}
		}
		// 変更しない場合は、デフォルト色とする
		if(!is_change_color)
		{
			this._luckGaugeAdditiveSprite.color = this._luckGaugeDefaultColor;
		}
		this._luckGaugeAdditiveSprite.fillAmount = this._dispLuckRatio;
		this._luckGaugeSprite.fillAmount = this._dispLuckRatio;
	}

	private void updateCondition()
	{
		if(this._character == null)
		{
			return;
		}
		// The counts include temporary attribute tolerance entries. A button is enabled only with
		// a nonzero count and the all-enable flag set.
		int buff_cnt = this._character.getBuffConditionParamCount() + this._character.getTmpBuffAttrToleranceCount();
		this._conditionButtonBuff.enabled = buff_cnt > 0 && this._conditionButtonAllEnable;
		int debuff_cnt = this._character.getDebuffConditionParamCount() + this._character.getTmpDebuffAttrToleranceCount();
		this._conditionButtonDebuff.enabled = debuff_cnt > 0 && this._conditionButtonAllEnable;
		// The stop flags freeze the count labels but not the enabling of the buttons.
		if(!this._stopUpdateBuff)
		{
			this._buffCount.text = buff_cnt.ToString();
		}
		if(!this._stopUpdateDebuff)
		{
			this._debuffCount.text = debuff_cnt.ToString();
		}
	}

	/// <summary>
	/// Clamped to the range 0 to 1, so 150 of 100 gives 1; a max of 0 trips the assert.
	/// </summary>
	private float calcRatio(float current, float max)
	{
		Sys.assert(max != 0, "Max is zero.");
		float ratio = current / max;
		return Mathf.Clamp(ratio, 0f, 1f);
	}

	private void updateMasterMedal(ref Player player)
	{
		ItemMasterMedal equip_item = player.getPossessionMasterMedal();
		bool exists = equip_item != null;
		// SetActive is called only when the state changes; the icon receives a null ranking when
		// no medal is held.
		if(exists != this._masterMedalIcon.gameObject.activeSelf)
		{
			this._masterMedalIcon.gameObject.SetActive(exists);
		}
		
		MasterRanking master_ranking = exists ? SingletonBase<DataManager>.getInstance().masterRanking.get(equip_item.effectRankingId) : null;
		this._masterMedalIcon.set(master_ranking, AbstractRankingImage.TYPE.MEDAL);
	}

	/// <summary>
	/// Reads the new HP and max from the labels, which the caller has already updated, and the old
	/// HP from _prevHp. It sets every HP tween to scale from the old ratio to the new one and picks
	/// the gauge color. It returns the new ratio, which callers use when they snap the gauge.
	/// </summary>
	private float prepareHPGaugeAnim(uint dispHP)
	{
		// もはやアニメじゃなくDirtyで描きかえちゃうのでとりあえずHPの増減バーは常にオフとする。
		this._hpGaugeBlueSprite.gameObject.SetActive(false);
		
		// Anim Value
		float hp = float.Parse(this._hpLabel.text);
		float hpMax = float.Parse(this._hpMaxLabel.text);
		Sys.assert(hpMax > 0, "Hp Max is zero.");
		float hpToRatio = this.calcRatio(hp, hpMax);
		float prevHpToRatio = this.calcRatio(this._prevHp, hpMax);

		// ゲージアニメパラメータ設定
		foreach(TweenScale ts in this._hpTweenList)
		{
			ts.from = new Vector3(prevHpToRatio, 1f, 1f);
			ts.to = new Vector3(hpToRatio, 1f, 1f);
		}
		
		// ゲージ色設定
		if(this._colors != null)
		{
			for(int i = 0; i < this._colors.Length; ++i)
			{
				if(hpToRatio >= this._colors[i].colorChangeRatio)
				{
					this._hpGaugeSprite.color = this._colors[i].color;
					break;
				}
			}
		}
		
		// Sequenceで使用するのでこのタイミングまで更新を遅らせます
		this._prevHp = dispHP;
		
		return hpToRatio;
	}
	
	/// <summary>
	/// The target comes from the luck label and the display start from _prevLuck, both divided by
	/// the max label. The caches are updated afterward, so the next dirty check compares against
	/// this value.
	/// </summary>
	private void prepareLuckGaugeAnim(uint dispLuck)
	{
		// Anim Value
		float luckMax = float.Parse(this._luckMaxLabel.text);
		this._targetLuckRatio = this.calcRatio(float.Parse(this._luckLabel.text), luckMax);
		this._dispLuckRatio = this.calcRatio(this._prevLuck, luckMax);
		
		// Sequenceで使用するのでこのタイミングまで更新を遅らせます
		this._prevLuck = dispLuck;
		this._prevLuckMax = uint.Parse(this._luckMaxLabel.text);
	}
	
	/// <summary>
	/// Positive when luck rises and negative when it falls.
	/// </summary>
	private float calcChangeLuckRatio()
	{
		Sys.assert(this._luckAnimTime != 0, "Luck Anim Time is zero.");
		return (this._targetLuckRatio - this._dispLuckRatio) / this._luckAnimTime;
	}
}
