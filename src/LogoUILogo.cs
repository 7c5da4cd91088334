using UnityEngine;

/// <summary>
/// ロゴ表示
/// </summary>


/// <summary>
/// ロゴ用クラス
/// </summary>
public class LogoUILogo : AbstractPrefab, ILogoUIObject {

    [SerializeField]
    private TweenersPlayer _player;

    /// <summary>
    /// Counts as playing until the start tweener list reports ended.
    /// </summary>
    public bool isPlaying {
        get {
            return !_player.isStartTweenerListEnded();
        }
    }

    /// <summary>
    /// ロゴの再生をする
    /// </summary>
    public void playStart() {
        _player.playStartTweenerList();
    }

    void Start() {
    }
}
