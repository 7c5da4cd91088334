/*
 * A progress bar whose current, maximum and percent values come from three delegates read in every
 * Update. Awake installs delegates that return zero. init replaces them, deactivates the player's
 * object and can register a callback for when the end tweens finish. start reactivates the object
 * and plays the start tweens, and end plays the end tweens; isStartEnded and isEndEnded report
 * when each has finished.
 */
using UnityEngine;

public class CommonLoadingBar : MonoBehaviour
{
  // 要素数取得用のデリゲート.
  public delegate uint GetCount();

  [SerializeField]
  private TweenersPlayer _player;

  /// <summary>
  /// バー.
  /// </summary>
  [SerializeField]
  private Transform _bar;

  /// <summary>
  /// 現在の要素数.
  /// </summary>
  [SerializeField]
  private UILabel _cur;

  /// <summary>
  /// 最大要素数.
  /// </summary>
  [SerializeField]
  private UILabel _max;

  /// <summary>
  /// 現在の進行度.
  /// </summary>
  [SerializeField]
  private UILabel _per;

  private GetCount _getCur;
  private GetCount _getMax;
  private GetCount _getPer;

  public void init(GetCount getCur, GetCount getMax, GetCount getPer, System.Action onEndAnim = null)
  {
    _getCur = getCur;
    _getMax = getMax;
    _getPer = getPer;

    // 無効にしておく.
    _player.gameObject.SetActive(false);

    // 初期化時に処理を登録しておく.
    if (onEndAnim != null)
    {
      // Handlers are added, not replaced, so each init call with a callback registers one more.
      _player.onEndTweenerFinished.Add(new EventDelegate(() =>
          {
            onEndAnim();
          }));
    }
  }

  /// <summary>
  /// 開始.
  /// </summary>
  public void start()
  {
    if (!_player.gameObject.activeSelf)
    {
      _player.gameObject.SetActive(true);
    }
    _player.playStartTweenerList();
  }

  /// <summary>
  /// 開始が終了しているか.
  /// </summary>
  public bool isStartEnded()
  {
    return _player.isStartTweenerListEnded();
  }

  /// <summary>
  /// 終了.
  /// </summary>
  public void end()
  {
    _player.playEndTweenerList();
  }

  /// <summary>
  /// 終了アニメーションが終了したかを返却.
  /// </summary>
  public bool isEndEnded()
  {
    return _player.isEndTweenerListEnded();
  }

  /// <summary>
  /// 初期化処理.
  /// </summary>
  void Awake()
  {
    Sys.assert(_player != null, "player is null.");
    Sys.assert(_bar != null, "bar is null.");
    Sys.assert(_cur != null, "cur is null.");
    Sys.assert(_max != null, "max is null.");
    Sys.assert(_per != null, "per is null.");

    // These zero-returning defaults let Update run before init supplies real delegates.
    _getCur = () => { return 0; };
    _getMax = () => { return 0; };
    _getPer = () => { return 0; };
  }

  /// <summary>
  /// 更新.
  /// </summary>
  private void Update()
  {
    uint cur = _getCur();
    uint max = _getMax();
    // The percent is clamped to 0–100 before display, and the bar's x scale is percent/100. For
    // example, 130 is displayed as 100 with scale 1.0, and 45 gives scale 0.45.
    uint per = (uint)Mathf.Clamp(_getPer(), 0, 100);

    _cur.text = cur.ToString();
    _max.text = max.ToString();
    _per.text = per.ToString();

    _bar.SetLocalScaleX(Mathf.Clamp01(per * 0.01f));
  }
}
