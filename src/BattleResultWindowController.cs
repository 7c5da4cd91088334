/*
 * Shows the post-battle result window and animates the rewards. setBattleResult has to run before
 * the window plays its start tween. It records the displayed and target exp, adds the exp to the
 * player right away, and works out a digit range for the money roll. dispBattleResultWindow opens
 * the window directly, or only after OK on a dialog that lists rewards that will not be granted.
 * When the frame-in ends, a chain of tasks on _taskQ runs in turn: exp bar fill, luck, money roll,
 * then either the treasure dialog or the scene end. Level-up dialogs and pauses go on _subTaskQ,
 * and the main tasks wait while it is non-empty. Update drives both queues each frame, and end
 * stops both.
 */
using UnityEngine;

public class BattleResultWindowController : AbstractPrefab, IBattleCockpitPrefab {
	[SerializeField] private TweenersPlayer _player = null;
	[SerializeField] private GameObject _battleResultWindow = null;
	[SerializeField] private UILabel _labelLevel = null;
	[SerializeField] private UILabel _labelExp = null;
	[SerializeField] private UISprite _spriteExpBar = null;
	[SerializeField] private float _expIncTime = 0f;
	[SerializeField] private TweenersPlayer _expAddMtp = null;
	[SerializeField] private UILabel _labelMoney = null;
	[SerializeField] private float _incMoneyInterval = 0f;

	private BattleCockpit _battleCockpit = null;
	/// <summary>
	/// Main reward sequence; each task's exit adds the next one.
	/// </summary>
	private TaskQueue _taskQ = new TaskQueue();
	/// <summary>
	/// Interruptions such as level-up dialogs, pauses and the final step; a non-empty queue pauses
	/// the exp and money tasks.
	/// </summary>
	private TaskQueue _subTaskQ = new TaskQueue();
	/// <summary>
	/// Exp is tracked as float so the per-frame increments scaled by deltaTime are not truncated.
	/// </summary>
	private float _dispExp = 0f;
	private float _incExp = 0f;
	private float _targetExp = 0f;
	/// <summary>
	/// Bounds for the random money roll, chosen so the rolled numbers have as many digits as the
	/// real amount.
	/// </summary>
	private int _maxRandomValue = 0;
	private int _minRandomValue = 0;
	private uint _targetMoney = 0;
	/// <summary>
	/// Time spent in the money roll, compared against _incMoneyInterval.
	/// </summary>
	private float _animCnt = 0f;
	private bool _fixedItemDrop = false;

	public BattleCockpit.Button[] battleCockpitButtons {
		get {
			return null;
		}
	}

	public void init(BattleCockpit cokcpit) {
		_battleCockpit = cokcpit;
	}

	//==============================
	// 公開関数
	//==============================
	public void dispBattleResultWindow() {
		PlayerCharacter player = DataManager.getInstance().player.getMine().getCurrentPlayerCharacter();
		EnemyBattle battle = player.playerDungeon.enemyBattle;

		MasterLocaleDriver locale = DataManager.getInstance().masterLocale;
		string alertMsg = string.Empty;

		// Each reward that cannot be gained adds one line, formatted from the enemy's base value
		// and the fixed value actually granted.
		if(battle.gettableMoney == false) {
			uint fixMoney = battle.getFixMoney();
			alertMsg += string.Format(locale.get(LocaleDef.BATTLE.MSG_NOT_GET_MONEY).msg, battle.enemy.money, fixMoney);
			alertMsg += "\n";
		}

		if(battle.gettableExp == false) {
			uint fixExp = battle.getFixExp();
			alertMsg += string.Format(locale.get(LocaleDef.BATTLE.MSG_NOT_GET_EXP).msg, battle.enemy.exp, fixExp);
			alertMsg += "\n";
		}

		if(battle.gettableLuck == false) {
			uint fixLuck = battle.getFixLuck();
			alertMsg += string.Format(locale.get(LocaleDef.BATTLE.MSG_NOT_GET_LUCK).msg, battle.enemy.m.luck, fixLuck);
			alertMsg += "\n";
		}

		if(battle.gettableItem == false) {
			// The treasure line has no numbers to insert.
			alertMsg += locale.get(LocaleDef.BATTLE.MSG_NOT_GET_TREASURE).msg;
			alertMsg += "\n";
		}

		// TrimEnd with an empty char array trims white space, so the last newline goes, and a
		// message made only of newlines becomes empty.
		alertMsg = alertMsg.TrimEnd(new char[0]);

		// An empty message means every reward is obtainable, so no dialog is shown.
		if(string.IsNullOrEmpty(alertMsg)) {
			_battleResultWindow.SetActive(true);
			_player.playStartTweenerList();
		} else {
			//入手できないパラメータがある場合は通知するためのダイアログを表示する
			CommonDialogSingleButtonParam dialogParam = new CommonDialogSingleButtonParam();
			dialogParam.contentLabel = alertMsg;
			dialogParam.titleLabel = locale.get(LocaleDef.BATTLE.MSG_RESULT_ALERT).msg;
			dialogParam.button.label = locale.get(LocaleDef.COMMON.BTN_OK).msg;
			// With the dialog, the window opens only when OK is pressed.
			dialogParam.button.callback = () => {
				_battleResultWindow.SetActive(true);
				_player.playStartTweenerList();
			};
			// The dialog runs as a task on _taskQ, so it advances through Update.
			_taskQ.add(new GameMainWaitDialogTask(dialogParam));
		}

		return;
	}
	public void undispBattleResultWindow() {
		_player.playEndTweenerList();
	}
	public void setBattleResult(Enemy enemy,bool fixedItemDrop) {
		Sys.assert(_labelLevel != null, "Label Level is null.");
		Sys.assert(_labelExp != null, "Label Exp is null.");
		Sys.assert(enemy != null, "enemy is null.");

		_fixedItemDrop = fixedItemDrop;

		//レベルと経験値の計算
		PlayerCharacter player = DataManager.getInstance().player.getMine().getCurrentPlayerCharacter();
		EnemyBattle battle = player.playerDungeon.enemyBattle;
		// The exp actually granted after battle rules, not the enemy's base exp.
		uint addExp = battle.getFixExp();

		_labelLevel.text = player.level.ToString();
		_labelExp.text = addExp.ToString();
		setExpBar(player.expRatio);

		// The bar animates from the exp held before this battle.
		_dispExp = (float)player.exp;
		_targetExp = _dispExp + addExp;

		// The exp is applied to the player model now, so the data already holds the final value
		// while the bar is still catching up.
		player.addExp(addExp);

		//金と経験値
		_targetMoney = battle.getFixMoney();
		_labelMoney.text = "0";

		// Example: 4520 has four digits, so min becomes 1000 and max 9999. Unity's integer
		// Random.Range excludes max, so rolls run from 1000 to 9998. At zero the range is left as
		// it was, and executeIncMoney returns before using it. A ten-digit amount makes the max
		// string 9999999999, which is beyond int range, so int.Parse throws.
		if(_targetMoney > 0) {
			string randomMin = "1";
			randomMin = randomMin.PadRight(_targetMoney.ToString().Length,'0');
			_minRandomValue = int.Parse(randomMin);

			string randomMax = string.Empty;
			randomMax = randomMax.PadLeft(_targetMoney.ToString().Length,'9');
			_maxRandomValue = int.Parse(randomMax);
		}

		return;
	}

	//==============================
	// AbstractPrefabのメソッド
	//==============================
	public override void setParam(AbstractPrefabParam prefabParam) {
		// A null or differently typed parameter is ignored and leaves the position unchanged.
		BattleResultWindowControllerParam param = prefabParam as BattleResultWindowControllerParam;
		if(param == null) {
			return;
		}

		//ポジションの初期化
		base.transform.localPosition = param.localPosition;

		return;
	}

	public override void end() {
		_taskQ.end();
		_subTaskQ.end();
		return;
	}

	//==============================
	// Unityのメソッド
	//==============================
	private void Start() {
		Sys.assert(_player != null, "player is null.");
		Sys.assert(_battleResultWindow != null, "Battle Result Window is null.");
			
		// The end of the frame-in starts the whole reward sequence.
		EventDelegate delegateEndFrameIn = new EventDelegate(this.onEndFrameIn);
		_player.onStartTweenerFinished.Add(delegateEndFrameIn);

		EventDelegate delegateEndFrameOut = new EventDelegate(this.onEndFrameOut);
		_player.onEndTweenerFinished.Add(delegateEndFrameOut);
		// The window starts hidden until dispBattleResultWindow or its dialog callback activates
		// it.
		_battleResultWindow.SetActive(false);
	}
	/// <summary>
	/// The main queue runs before the sub queue within the same frame.
	/// </summary>
	private void Update() {
		_taskQ.execute();
		_subTaskQ.execute();
	}

	//==============================
	// private関数
	//==============================
	//フレームイン後の動作
	private void onEndFrameIn() {
		// The uint casts drop any fractional part of the stored float exp.
		startIncExpBar((uint)_dispExp, (uint)_targetExp);
		return;
	}

	//フレームアウト後の動作
	private void onEndFrameOut() {
		_battleResultWindow.SetActive(false);
		return;
	}

	//経験値ゲージを設定
	private void setExpBar(float expRatio) {
		Sys.assert(_spriteExpBar != null, "Sprite Exp Bar is null.");
		
		_spriteExpBar.transform.SetLocalScaleX(expRatio);
		return;
	}

	//経験値ゲージをインクリメントしていくように
	private void startIncExpBar(uint startExp,uint targetExp) {
		_dispExp = startExp;
		_targetExp = targetExp;

		// A non-positive duration is replaced by 1 second and the field keeps that value for later
		// runs.
		if(_expIncTime <= 0f) {
			_expIncTime = 1f;
		}
		// This is a rate in exp per second. Example: going from 120 to 180 over 2 seconds gives 30
		// per second.
		_incExp = (_targetExp - _dispExp) / _expIncTime;
		
		_taskQ.add(new Task(null, executeIncExp, exitIncExp));
	}

	private TaskSystem.RESULT executeIncExp() {
		// Waits while a level-up dialog or pause is still pending.
		if(_subTaskQ.isEmpty == false) {
			return TaskSystem.RESULT.RUN;
		}

		PlayerCharacter player = DataManager.getInstance().player.getMine().getCurrentPlayerCharacter();
		// At max level the bar stops where it is and the chain moves on.
		if(player.isLevelMax() == true) {
			return TaskSystem.RESULT.SUCCEED;
		}

		float addExp = _incExp;
		// The exp span of the current level, used both as a cap on the rate and as the divisor for
		// the bar ratio.
		float nextLvUpNeedExp = (float)(player.nextLevelExp - player.prevLevelExp);
		// The per-second rate is capped at one level's span.
		if(addExp > (nextLvUpNeedExp)) {
			addExp = nextLvUpNeedExp;
		}

		//割る0保護
		if(nextLvUpNeedExp == 0f) {
			return TaskSystem.RESULT.SUCCEED;
		}

		_dispExp += addExp * Time.deltaTime;

		if(_dispExp >= _targetExp) {
			_dispExp = _targetExp;
		}

		// Example: with prevLevelExp 100, nextLevelExp 200 and a displayed value of 150, the ratio
		// is 0.5.
		float expRatio = (_dispExp - player.prevLevelExp) / nextLvUpNeedExp;

		//レベルアップのための処理
		if(expRatio >= 1) {
			addLevelUpSubTasks();
			expRatio = 1f;
		}

		setExpBar(expRatio);

		// The task completes only when the target is reached and no level-up subtask is left.
		if(_dispExp >= _targetExp && _subTaskQ.isEmpty == true) {
			_dispExp = _targetExp;
			return TaskSystem.RESULT.SUCCEED;
		} else {
			return TaskSystem.RESULT.RUN;
		}
	}

	private void exitIncExp() {
		_taskQ.add(new Task(null,executeIncLuck,exitIncLuck));
	}

	/// <summary>
	/// This task completes in a single frame; it adds luck once and plays the sound.
	/// </summary>
	private TaskSystem.RESULT executeIncLuck() {
		PlayerCharacter player = DataManager.getInstance().player.getMine().getCurrentPlayerCharacter();
		// Bad luck forces the battle's luck flag off before the fixed luck is read, so that read
		// reflects the condition.
		if(player.isCondition(AbstractUnit.CONDITION.BAD_LUCK) == true) {
			//バッドラック状態の場合は運を獲得しない
			_battleCockpit.scene.enemyBattle.gettableLuck = false;
		}

		uint fixLuck = _battleCockpit.scene.enemyBattle.getFixLuck();
		// The sound plays only when luck is gained and the player is below the cap; addLuck is
		// still called either way.
		if(fixLuck > 0 && player.luck < player.luckMax){
			SoundManager.getInstance().playSE(SoundDef.SE_COMMON.INC_LUCK);
		}

		player.addLuck(fixLuck);
		return TaskSystem.RESULT.SUCCEED;
	}

	private void exitIncLuck() {
		_taskQ.add(new Task(null,executeIncMoney,exitIncMoney));
	}

	private TaskSystem.RESULT executeIncMoney() {
		//サブタスクが実行中の場合は処理させない
		if(_subTaskQ.isEmpty == false) {
			return TaskSystem.RESULT.RUN;
		}

		//金がなければ終了
		if(_targetMoney == 0) {
			return TaskSystem.RESULT.SUCCEED;
		}

		//足りない時は上げて終了
		_animCnt = _animCnt + Time.deltaTime;
		if(_animCnt >= _incMoneyInterval) {
			_labelMoney.text = string.Format("{0:#,0}", _targetMoney);
			// If subtasks are still pending, control falls through and the next lines overwrite
			// the label with a random roll again.
			if(_subTaskQ.isEmpty == true) {
				return TaskSystem.RESULT.SUCCEED;
			}
		}
			
		int randomValue = Random.Range(_minRandomValue,_maxRandomValue);
		_labelMoney.text = string.Format("{0:#,0}", randomValue);
		return TaskSystem.RESULT.RUN;
	}

	private void exitIncMoney() {
		//ここで間を作る
		_subTaskQ.add(new WaitTimeTask(0.1f));

		PlayerCharacter player = DataManager.getInstance().player.getMine().getCurrentPlayerCharacter();
		EnemyBattle battle = player.playerDungeon.enemyBattle;
		Treasure[] treasures = battle.enemy.drop.treasures;

		//入手できない場合 or 入手できても他の入手不可の理由で抽選に参加できない場合は何も出さない
		if(battle.gettableItem == false || _fixedItemDrop == false || treasures == null || treasures.Length <= 0 ) {
			//ちょい待って終わる
			_subTaskQ.add(new WaitTimeTask(0.75f));
			// This task has only an init action, so it runs the scene end once.
			_subTaskQ.add(new Task(() => { _battleCockpit.scene.onEnd(TreasureBoxDialog.SELECTED_TYPE.CANCEL, null); }, null, null));
		} else {
			//入手できる場合はダイアログ出す
			_subTaskQ.add(new Task(() => { _battleCockpit.dispTreasureDialog(); }, null, null));
		}
		return;
	}

	//レベルアップ時のサブタスクを追加する
	private void addLevelUpSubTasks() {
		SoundManager.getInstance().playSE(SoundDef.SE_COMMON.LV_UP);

		//無条件でLvUp。上限あると厄介なので
		PlayerCharacter player = DataManager.getInstance().player.getMine().getCurrentPlayerCharacter();

		// Level and base max HP are captured before levelUp so the dialog can show
		// before-and-after values.
		uint prevLv = player.level;
		uint prevHpMaxBase = player.hpMaxBase;

		//Lvアップ
		player.levelUp();

		MasterLocaleDriver locale = DataManager.getInstance().masterLocale;

		//ダイアログ出す
		CommonDialogSingleButtonParam levelUpDialogParam = new CommonDialogSingleButtonParam();
		levelUpDialogParam.titleLabel = locale.get(LocaleDef.BATTLE.LEVEL_UP_TITLE).msg;

		//各文言差し込む
		string levelUpMsg = locale.get(LocaleDef.BATTLE.LEVEL_UP_TEXT).msg;
		levelUpMsg = UIFormat.replaceLevelUpMsg(levelUpMsg,prevLv.ToString(),player.level.ToString(),prevHpMaxBase.ToString(),player.hpMaxBase.ToString());
		
		levelUpDialogParam.contentLabel = levelUpMsg;
		levelUpDialogParam.button.label = locale.get(LocaleDef.COMMON.BTN_NEXT).msg;

		//チュートリアル（タスク登録）
		levelUpDialogParam.onClose = () => {
			NewTutorialManager.getInstance().setEndWaitButton();
		};

		// Queued on the sub queue, so the exp and money tasks wait until it closes.
		_subTaskQ.add(new GameMainWaitDialogTask(levelUpDialogParam));

		// The level label and the cockpit update right away, before the dialog is dismissed.
		_labelLevel.text = player.level.ToString();
		_expAddMtp.playStartTweenerList();
		_battleCockpit.setLevelLabel();
	}
}
