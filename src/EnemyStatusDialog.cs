/*
 * Dialog that fills in one enemy's name, level, attack, HP, elemental tolerances and buff and
 * debuff counts from its parameter during initDialog. The buff and debuff buttons queue a
 * condition dialog task on a private TaskQueue, which Update drives each frame and onEnd ends. A
 * new condition dialog is queued only while the queue is empty and the matching count is positive,
 * so repeated taps do not stack tasks. Tolerance icons are filled in ATTRS order, and each icon
 * receives getToleranceColor to map a tolerance to a serialized colour.
 */
using UnityEngine;
using System.Collections;

public class EnemyStatusDialog : AbstractDialog<EnemyStatusDialogParam>
{
    [SerializeField]
    private TweenersPlayer _tweenersPlayer; //!< TweenPlayer

    [SerializeField]
    private UILabel _labelName; //!< 名前のラベル

    [SerializeField]
    private UILabel _labelLevel; //!< レベルのラベル

    [SerializeField]
    private UILabel _labelHpMax; //!< HP最大値のラベル

    [SerializeField]
    private UILabel _labelHpCurrent; //!< 現在HPのラベル

    [SerializeField]
    private GaugeSprite _hpGauge; //!< HPゲージ

    [SerializeField]
    private UILabel _labelAttack; //!< 攻撃力のラベル

    [SerializeField]
    private ToleranceIcon[] _iconTolerance; //!< 耐性のアイコン

    [SerializeField]
    private UIButtonCustom _buttonBuff; //!< 加護のボタン

    [SerializeField]
    private UILabel _labelBuffCount; //!< 加護の数

    [SerializeField]
    private UIButtonCustom _buttonDebuff; //!< 呪いのボタン

    [SerializeField]
    private UILabel _labelDebuffCount; //!< 呪いの数

    [SerializeField]
    private Color[] _toleranceColors; //!< 耐性アイコンの色設定

    private int _buffCnt; //!< 加護の数

    private int _debuffCnt; //!< 呪いの数

    /// <summary>
    /// Attributes checked for tolerance, in display order. The icon array must have at least this
    /// many entries, as initDialog asserts.
    /// </summary>
    private static readonly BattleAttr.ATTR[] ATTRS =
    {
        BattleAttr.ATTR.NONE,
        BattleAttr.ATTR.FIRE,
        BattleAttr.ATTR.ICE,
        BattleAttr.ATTR.THUNDER,
        BattleAttr.ATTR.EARTH,
        BattleAttr.ATTR.WIND,
    };

    private TaskQueue _taskQ = new TaskQueue();


    /// <summary>
    /// 加護ボタンタップ時.
    /// </summary>
    public void onClickBuff()
    {
        UIInteractionUtils.clickDecideButtonProc(() => dispBuffDialog());
    }

    // 加護の状態ダイアログを表示
    public bool dispBuffDialog()
    {
        // A task still in the queue blocks a second one, so a repeated tap returns false instead
        // of queuing another dialog.
        if (!_taskQ.isEmpty) return false;
        if (_buffCnt <= 0) return false;

        _taskQ.add(new GameMainWaitDialogTask(
            new ConditionDialogParam(ConditionDialog.DISP_MODE.BUFF, param.enemy)));
        return true;
    }

    /// <summary>
    /// 呪いボタンタップ時.
    /// </summary>
    public void onClickDebuff()
    {
        UIInteractionUtils.clickDecideButtonProc(() => dispDebuffDialog());
    }

    // 呪いの状態ダイアログを表示
    public bool dispDebuffDialog()
    {
        if (!_taskQ.isEmpty) return false;
        if (_debuffCnt <= 0) return false;

        _taskQ.add(new GameMainWaitDialogTask(
            new ConditionDialogParam(ConditionDialog.DISP_MODE.DEBUFF, param.enemy)));
        return true;
    }

    /// <summary>
    /// ダイアログの初期化処理。
    /// </summary>
    /// <returns>初期化処理用コルーチー.</returns>
    protected override IEnumerator initDialog()
    {
        Sys.assert(_tweenersPlayer != null, "TweenersPlayer is null.");
        Sys.assert(_labelName != null, "LabelName is null.");
        Sys.assert(_labelLevel != null, "LabelLevel is null.");
        Sys.assert(_hpGauge != null, "HpGauge is null.");
        Sys.assert(_labelAttack != null, "LabelAttack is null.");
        Sys.assert(_iconTolerance != null, "IconTolerance is null.");
        Sys.assert(_iconTolerance.Length >= ATTRS.Length, "Length of IconTolerance is too few: " + _iconTolerance.Length);
        Sys.assert(_buttonBuff != null, "ButtonBuff is null.");
        Sys.assert(_labelBuffCount != null, "LabelBuffCount is null.");
        Sys.assert(_buttonDebuff != null, "ButtonDebuff is null.");
        Sys.assert(_labelDebuffCount != null, "LabelDebuffCount is null.");

        // 各種情報の割り当て
        setEnemyInfo();

        yield break;
    }

    /// <summary>
    /// 更新処理.
    /// </summary>
    void Update()
    {
        // Advances the queued condition dialog task once per frame.
        _taskQ.execute();
    }


    /// <summary>
    /// 終了時の処理.
    /// </summary>
    protected override void onEnd()
    {
        base.onEnd();
        // Ends the queue after the base end handling, so a pending condition dialog task is ended
        // together with this dialog.
        _taskQ.end();
    }

    /// <summary>
    /// 敵の情報を割り当てる.
    /// </summary>
    protected void setEnemyInfo()
    {

        Enemy enemy = param.enemy;
        Sys.assert (enemy != null, "Enemy is null.");

        MasterLocaleDriver localeDriver = DataManager.getInstance().masterLocale;
        // 名前
        _labelName.text = enemy.m.name;

        // レベル
        _labelLevel.text = enemy.level.ToString();

        // 攻撃力
        _labelAttack.text = enemy.attack.ToString();

        // 不明HP用の文字列
        string unknownHpString = localeDriver.get(LocaleDef.BATTLE.HP_UNKNOWN).msg;

        // HP
        if (enemy.m.type == MasterEnemy.TYPE.NORMAL)
        {
            _labelHpMax.text = enemy.hpMax.ToString();
            // For normal enemies, the current HP shows a number only while it equals the maximum;
            // once damaged, it shows the unknown string. Other enemy types hide both values.
            _labelHpCurrent.text = enemy.hp == enemy.hpMax ? enemy.hpMax.ToString() : unknownHpString;
        }
        else
        {
            _labelHpMax.text = unknownHpString;
            _labelHpCurrent.text = unknownHpString;
        }
        // The gauge uses the real ratio even when the labels hide the numbers; for example, hp 30
        // of hpMax 120 sets it to 0.25.
        _hpGauge.setGoalValue((float)enemy.hp / (float)enemy.hpMax, false);

        // 耐性アイコンを設定
        int iconIndex = 0;
        foreach(BattleAttr.ATTR attr in ATTRS)
        {
            BattleAttr.TOLERANCE tolerance = enemy.getAttrToleranceByAttr(attr);
            // Only non-normal tolerances take an icon, so icons are packed from index 0 without
            // gaps. For example, if only ICE and WIND differ, icons 0 and 1 show them.
            if (tolerance != BattleAttr.TOLERANCE.NORMAL)
            {
                ToleranceIcon icon = _iconTolerance[iconIndex++];
                // Icons ask this dialog for their colours instead of holding their own table.
                icon.getToleranceColor = getToleranceColor;
                icon.setTolerance(attr, tolerance);
            }
        }
        // 余ったアイコンは非表示にする
        while (iconIndex < _iconTolerance.Length)
        {
            // Clears icons left over when fewer tolerances are non-normal than there are icons.
            _iconTolerance[iconIndex++].unsetTolerance();
        }
        
            // 加護と呪いの数
        _buffCnt = enemy.getBuffConditionParamCount() + enemy.getTmpBuffAttrToleranceCount();
        _labelBuffCount.text = _buffCnt.ToString();
        // Buttons are disabled at zero, and dispBuffDialog and dispDebuffDialog also check the
        // counts, so a direct call returns false at zero.
        _buttonBuff.enabled = _buffCnt > 0;
        _debuffCnt = enemy.getDebuffConditionParamCount() + enemy.getTmpDebuffAttrToleranceCount();
        _labelDebuffCount.text = _debuffCnt.ToString();
        _buttonDebuff.enabled = _debuffCnt > 0;
    }

    /// <summary>
    /// 耐性の色を取得する.
    /// </summary>
    /// <returns>The tolerance color.</returns>
    /// <param name="tolerance">Tolerance.</param>
    private Color getToleranceColor(BattleAttr.TOLERANCE tolerance)
    {
        // The tolerance's enum value indexes the serialized colour array, so the array order must
        // match the enum.
        int index = (int)tolerance;
        Sys.assert(index < _toleranceColors.Length && index >= 0, "unknown tolerance color");
        return _toleranceColors[index];
    }
}
