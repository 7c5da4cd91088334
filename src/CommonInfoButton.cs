using UnityEngine;

/// <summary>
/// 共通情報ボタン.
/// </summary>
public class CommonInfoButton : AbstractPrefab, IBattleCockpitPrefab, IGameMainCockpitPrefab
{
  /// <summary>
  /// 管理するコックピットのボタン.
  /// </summary>
  public BattleCockpit.Button[] battleCockpitButtons
  {
    get
    {
      // A new array is built on each access, with the info button bound to INFO.
      return new BattleCockpit.Button[]
      {
        new BattleCockpit.Button(MasterBattleCockpitUIButtonState.BUTTON.INFO, _infoButton),
      };
    }
  }

  /// <summary>
  /// 管理するコックピットのボタン.
  /// </summary>
  public GameMainCockpit.Button[] gameMainCockpitButtons
  {
    get
    {
      return new GameMainCockpit.Button[]
      {
        new GameMainCockpit.Button(MasterGameMainCockpitUIButtonState.BUTTON.INFO, _infoButton),
      };
    }
  }

  /// <summary>
  /// コンテンツによってTweenersPlayerは変える.
  /// </summary>
  [SerializeField]
  private TweenersPlayer _player;

  /// <summary>
  /// ボタン.
  /// </summary>
  [SerializeField]
  private UIButtonCustom _infoButton;

  private AbstractUIRoot _ui;

  public void init(AbstractUIRoot ui)
  {
    _ui = ui;
  }

  /// <summary>
  /// Parameter設定
  /// </summary>
  public override void setParam(AbstractPrefabParam prefabParam)
  {
    CommonInfoButtonParam param = prefabParam as CommonInfoButtonParam;

    if (param == null)
    {
      return;
    }

    this.transform.localPosition = param.localPosition;
  }

  /// <summary>
  /// 情報ボタンのUnityイベント.
  /// </summary>
  public void onClickInfoButton()
  {
    UIInteractionUtils.clickIconButtonProc(() =>
      {
        // If init was never called, _ui is null and the click is refused.
        return _ui != null && _ui.dispInfoDialog();
      }, null, null, 
      SoundDef.SE_COMMON.CANCEL, 
      SoundDef.SE_COMMON.TAP2, 
      SoundDef.SE_COMMON.TAP2);
  }

  /// <summary>
  /// 情報ボタン有効設定.
  /// </summary>
  public void setInfoButtonEnabled(bool enabled)
  {
    _infoButton.isEnabled = enabled;
  }

  /// <summary>
  /// 情報ボタンを表示.
  /// </summary>
  public void frameIn()
  {
    _player.playStartTweenerListWithCurrentValue();
  }

  /// <summary>
  /// 情報ボタンを非表示.
  /// </summary>
  public void frameOut()
  {
    _player.playEndTweenerListWithCurrentValue();
  }

  /// <summary>
  /// 最初のセットアップのみ行う処理.
  /// </summary>
  void Start()
  {
    Sys.assert(_player != null, "player is null.");
    Sys.assert(_infoButton != null, "infoButton is null.");
  }
}
