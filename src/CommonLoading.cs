/*
 * Shows or hides a loading indicator through a TweenersPlayer's start, wait and end tween lists.
 * isPlaying is true while either the start list or the wait list has not ended. dispStart ignores
 * calls while isPlaying is true. dispEnd plays the end list only while isPlaying is true and no
 * end list is still running.
 */
using UnityEngine;

/// <summary>
/// 共通コンポーネント: ロード中.
/// </summary>
public class CommonLoading : MonoBehaviour 
{
  /// <summary>
  ///コンテンツによってTweenersPlayerは変える.
  /// </summary>
  [SerializeField]
  private TweenersPlayer _player;

  [SerializeField]
  private UISprite _sprite;

  // Getter.
  public float alpha { get { return _sprite.alpha; } }
  /// <summary>
  /// Uses both the start and the wait lists, so isPlaying stays true after the appear tween
  /// finishes, until the wait list ends too.
  /// </summary>
  public bool isPlaying { get { return !_player.isStartTweenerListEnded() || !_player.isWaitTweenerListEnded(); } }

  /// <summary>
  /// 有効無効を設定.
  /// </summary>
  public void disp(bool enabled)
  {
    if (enabled)
    {
      dispStart();
    }
    else
    {
      dispEnd();
    }
  }

  /// <summary>
  /// 表示開始.
  /// </summary>
  public void dispStart()
  {
    // 表示アニメーション中なら処理しない.
    if (isPlaying)
    {
      return;
    }

    _player.playStartTweenerList();
  }

  /// <summary>
  /// 表示終了.
  /// </summary>
  public void dispEnd()
  {
    // 表示中でない、または終了アニメーションが終わっていなければ処理しない.
    if (isPlaying == false || _player.isEndTweenerListEnded() == false)
    {
      return;
    }

    _player.playEndTweenerList();
  }

  /// <summary>
  /// 最初のセットアップのみ行う処理.
  /// </summary>
  void Start ()
  {
    Sys.assert(_player != null, "player is null.");
    Sys.assert(_sprite != null, "sprite is null.");
	}
}
