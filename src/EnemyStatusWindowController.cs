/*
 * Enemy status panel for the battle cockpit. It shows name, level, HP and attack through
 * RandomLabel values, an HP gauge and an attribute icon. disp and undisp tween the panel in and
 * out, with _dispFlg guarding against repeat calls. The end of the frame-out deactivates the
 * object, and Start hides it on load. isEndRandomLabels and forceEndRandomLabels let callers wait
 * for, or skip, the four label animations.
 */
using UnityEngine;

public class EnemyStatusWindowController : AbstractPrefab, IBattleCockpitPrefab {
	[SerializeField] private TweenersPlayer _player = null;
	[SerializeField] private GameObject _iconTarget = null;
	[SerializeField] private UILabel _labelName = null;
	[SerializeField] private RandomLabel _labelLevel = null;
	[SerializeField] private RandomLabel _labelHpMax = null;
	[SerializeField] private RandomLabel _labelHpCurrent = null;
	[SerializeField] private RandomLabel _labelAttack = null;
	[SerializeField] private GaugeSprite _hpGauge = null;
	[SerializeField] private UISprite _iconSprite = null;

	/// <summary>
	/// Starts as true even though Start hides the object.
	/// </summary>
	private bool _dispFlg = true;

	public BattleCockpit.Button[] battleCockpitButtons {
		get {
			return null;
		}
	}

	//==============================
	// 公開関数
	//==============================
	//戦闘開始
	public void dispEnemyStatusWindow() {
		// Repeat calls while shown do nothing, so the start tween is not restarted.
		if(_dispFlg == true) {
			return;
		}

		_dispFlg = true;
		this.gameObject.SetActive(true);
		_player.playStartTweenerList();
	}

	public void undispEnemyStatusWindow() {
		// Likewise, a second hide call does not replay the end tween.
		if(_dispFlg == false) {
			return;
		}

		_dispFlg = false;
		_player.playEndTweenerList();
	}

	public void setEnemy(Enemy enemy) {
		MasterLocaleDriver locale = DataManager.getInstance().masterLocale;

		_labelName.text = enemy.m.name;
		// Only NORMAL enemies show level and attack; other types get an empty string.
		_labelLevel.dispValue = (enemy.m.type == MasterEnemy.TYPE.NORMAL) ? enemy.level.ToString() : string.Empty;
		_labelAttack.dispValue = (enemy.m.type == MasterEnemy.TYPE.NORMAL) ? enemy.attack.ToString() : string.Empty;
		string hideValue = locale.get(LocaleDef.BATTLE.MSG_UNKNOW).msg;
		// For a NORMAL enemy, current HP is shown only at full health and becomes the unknown text
		// once damaged. Other types hide both HP values.
		if(enemy.m.type == MasterEnemy.TYPE.NORMAL) {
			_labelHpMax.dispValue = enemy.hpMax.ToString();
			_labelHpCurrent.dispValue = (enemy.hp == enemy.hpMax) ? enemy.hpMax.ToString() : hideValue;
		} else {
			_labelHpMax.dispValue = hideValue;
			_labelHpCurrent.dispValue = hideValue;
		}
		
		// Example: hp 30 of hpMax 120 sets the gauge goal to 0.25. An hpMax of 0 gives NaN or
		// infinity from the float division rather than an exception.
		_hpGauge.setGoalValue((float)enemy.hp / (float)enemy.hpMax, false);

		// The icon is always set to the NONE attribute, whatever the enemy.
		_iconSprite.spriteName = BattleAttr.getIconName(BattleAttr.ATTR.NONE);
	}

	public void setWindowActive(bool active) {
		this.gameObject.SetActive(active);
	}

	public void setIconTargetActive(bool active) {
		_iconTarget.SetActive(active);
	}
		
	public bool isEndRandomLabels() {
		// True only when all four labels have finished.
		return _labelLevel.isEnd && _labelHpMax.isEnd && _labelHpCurrent.isEnd && _labelAttack.isEnd;
	}

	public void forceEndRandomLabels() {
		// forceEnd is called only on labels still running.
		if(_labelLevel.isEnd == false) {
			_labelLevel.forceEnd();
		}
		if(_labelHpMax.isEnd == false) {
			_labelHpMax.forceEnd();
		}
		if(_labelHpCurrent.isEnd == false) {
			_labelHpCurrent.forceEnd();
		}
		if(_labelAttack.isEnd == false) {
			_labelAttack.forceEnd();
		}
	}

	//==============================
	// AbstractPrefabのメソッド
	//==============================
	public override void setParam(AbstractPrefabParam prefabParam) {
		// A null or differently typed parameter is ignored.
		EnemyStatusWindowControllerParam param = prefabParam as EnemyStatusWindowControllerParam;
		if(param == null) {
			return;
		}

		//ポジションの初期化
		base.transform.localPosition = param.localPosition;

		return;
	}

	//==============================
	// Unityのメソッド
	//==============================
	private void Start() {
		Sys.assert(_player != null, "Multiple Tween Player is not added.");
		Sys.assert(_iconTarget != null, "iconTarget is null.");
		Sys.assert(_labelName != null, "labelName is null.");
		Sys.assert(_labelLevel != null, "labelLevel is null.");
		Sys.assert(_labelHpMax != null, "labelHpMax is null.");
		Sys.assert(_labelHpCurrent != null, "labelHpCurrent is null.");
		Sys.assert(_labelAttack != null, "labelAttack is null.");
		Sys.assert(_hpGauge != null, "hpGauge is null.");
		Sys.assert(_iconSprite != null, "iconSprite is null.");
		
		//フレームアウト終了時にゲームオブジェクトを非表示にする
		EventDelegate delegateEndFrameOut = new EventDelegate(this.onEndFrameOut);
		// The frame-out's end deactivates the object, so undisp leaves the panel inactive.
		_player.onEndTweenerFinished.Add(delegateEndFrameOut);
		// The panel starts hidden.
		this.setWindowActive(false);
	}
		
	//フレームアウト後の動作
	private void onEndFrameOut() {
		this.gameObject.SetActive(false);
		return;
	}
}
