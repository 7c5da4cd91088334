using UnityEngine;

/// <summary>
/// ロゴ用マスクのパラメータ
/// </summary>
public class LogoUIMaskParam : AbstractPrefabParam
{
    /// <summary>
    /// アンカー設定
    /// LogoUIのルートに近い構成を生成して
    /// Rootからの相対位置で任意に移動できるようにしたい
    /// ただパラメータで渡すと重くなるかも。
    /// </summary>
    [SerializeField]
    private UIRect.AnchorPoint _leftAnchor;
    /// <summary>
    /// アンカー設定
    /// LogoUIのルートに近い構成を生成して
    /// Rootからの相対位置で任意に移動できるようにしたい
    /// ただパラメータで渡すと重くなるかも。
    /// </summary>
    [SerializeField]
    private UIRect.AnchorPoint _rightAnchor;
    /// <summary>
    /// アンカー設定
    /// LogoUIのルートに近い構成を生成して
    /// Rootからの相対位置で任意に移動できるようにしたい
    /// ただパラメータで渡すと重くなるかも。
    /// </summary>
    [SerializeField]
    private UIRect.AnchorPoint _bottomAnchor;
    /// <summary>
    /// アンカー設定
    /// LogoUIのルートに近い構成を生成して
    /// Rootからの相対位置で任意に移動できるようにしたい
    /// ただパラメータで渡すと重くなるかも。
    /// </summary>
    [SerializeField]
    private UIRect.AnchorPoint _topAnchor;

    /// <summary>
    /// Read-only views of the serialized anchors, which are set only in the inspector.
    /// </summary>
    public UIRect.AnchorPoint leftAnchor { get { return _leftAnchor; } }
    public UIRect.AnchorPoint rightAnchor { get { return _rightAnchor; } }
    public UIRect.AnchorPoint bottomAnchor { get { return _bottomAnchor; } }
    public UIRect.AnchorPoint topAnchor { get { return _topAnchor; } }

    public LogoUIMaskParam() {
    }
}
