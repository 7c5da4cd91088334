/*
 * Cockpit widget for one enemy. It shows the enemy's HP as a fill ratio every frame, and shows or
 * hides itself with tweens guarded by _displayed. From the detail button it opens an enemy status
 * dialog through its own task queue. It exposes no cockpit buttons of its own.
 */
using static TaskSystem;
using UnityEngine;

public class BalloonMonsterController :
	AbstractPrefab,
	IBattleCockpitPrefab {
    [SerializeField]
    UISprite _spriteHpGauge = null;
    [SerializeField]
    UIButtonCustom _buttonDetail = null;
    [SerializeField]
    TweenersPlayer _tweenersPlayer = null;

    private Enemy _enemy = null;
    private bool _displayed = false;

    TaskQueue _taskQ = new TaskQueue();

    public UIButtonCustom buttonDetail {
        get {
            return _buttonDetail;
        }
    }

    public BattleCockpit.Button[] battleCockpitButtons {
        get {
            return null;
        }
    }

    /// <summary>
    /// 風船バルーンモンスターを表示します
    /// </summary>
    /// <param name="isEnabled">ステータスボタンの有効状態</param>
    public void dispBalloonMonster(bool isEnabled = false) {
        // The detail button state is applied even when already displayed, so a repeated call can
        // still enable or disable it.
        setDetailButtonEnebled(isEnabled);

        //表示済み
        if (_displayed) {
            return;
        }

        // An inactive object is activated and tweened from its start values; an active one tweens
        // from its current values.
        if (!gameObject.activeSelf) {
            gameObject.SetActive(true);
            _tweenersPlayer.playStartTweenerList();
        } else {
            _tweenersPlayer.playStartTweenerListWithCurrentValue();
        }

        _displayed = true;
    }

    /// <summary>
    /// 風船バルーンモンスターを非表示します
    /// </summary>
    public void undispBalloonMonster() {
        //非表示済み
        if (!_displayed) {
            return;
        }

        // The object is left active after hiding; only the end tween runs.
        _tweenersPlayer.playEndTweenerListWithCurrentValue();

        setDetailButtonEnebled(false);

        _displayed = false;
    }


    public void setEnemy(Enemy enemy) {
        _enemy = enemy;
        updateHp();
    }

    public void setDetailButtonEnebled(bool isEnabled) {
        _buttonDetail.enabled = isEnabled;
    }

    /// <summary> [詳細]ボタン押下コールバック </summary>
    public void onClickDetail() {
        var delegates = new UIInteractionUtils.If(() => {
            return dispEnemyStatusDialog();
        });
        UIInteractionUtils.clickIconButtonProc(delegates, null);
    }

    public bool dispEnemyStatusDialog() {
        // Only one dialog task at a time: a click while one is queued returns false.
        if (!_taskQ.isEmpty) {
            return false;
        }

        // 敵詳細ウィンドウ
        _taskQ.add(new GameMainWaitDialogTask(new EnemyStatusDialogParam(_enemy)));

        return true;
    }

    /* [CAUTION] AbstractPrefab */
    public override void setParam(AbstractPrefabParam prefabParam) {
        // Params of another type are ignored; only the local position is taken from this one.
        BalloonMonsterControllerParam param = prefabParam as BalloonMonsterControllerParam;
        if (param == null) {
            return;
        }
        transform.localPosition = param.localPosition;

    }

    public override void end() {
        _taskQ.end();
    }

    void Start() {
        Sys.assert(_spriteHpGauge != null, "SpriteHpGauge is null.");
        Sys.assert(_buttonDetail != null, "ButtonDetail is null.");
        Sys.assert(_tweenersPlayer != null, "TweenersPlayer is null.");
    }

    void Update() {
        // Neither the gauge nor the dialog queue advances until setEnemy supplies an enemy.
        if(_enemy == null) {
            return;
        }

        updateHp();

        _taskQ.execute();
    }

    void updateHp() {
        // With the float cast, hp 30 of hpMax 120 gives a fill of 0.25.
        _spriteHpGauge.fillAmount = (float)_enemy.hp / _enemy.hpMax;
    }
}
