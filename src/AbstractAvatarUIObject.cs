using UnityEngine;

/// <summary>
/// アバター画面のUI.
/// </summary>
public abstract class AbstractAvatarUIObject : AbstractPrefab, IAvatarUIObject
{
    /// <summary>
    /// ボタンのフィールド.
    /// </summary>
    [SerializeField]
    protected AvatarUI.Button[] _buttons = null;
    /// <summary>
    /// ボタンのプロパティ.
    /// </summary>
    public AvatarUI.Button[] buttons
    {
        // Null unless set in the inspector; callers should expect null.
        get { return _buttons; }
    }

    /// <summary>
    /// The interface requires these; this screen's objects do nothing on frame in, frame out or
    /// hide.
    /// </summary>
    public void frameIn() {}
    public void frameOut() {}
    public void undisp() {}

    /// <summary>
    /// 開始.
    /// </summary>
    protected virtual void Start() {}
}
