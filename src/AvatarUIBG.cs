/*
 * Background of the avatar screen; when created, setParam anchors its widget using the four anchor
 * points carried by an AvatarUIBGParam.
 */
using UnityEngine;

/// <summary>
/// アバター画面の背景UI.
/// </summary>
public class AvatarUIBG : AbstractAvatarUIObject
{
    [SerializeField]
    private UIWidget _widget = null;

    /// <summary>
    /// 生成された時に呼ばれるメソッド.
    /// </summary>
    /// <param name="prefabParam">外部から入ってくるパラメータ.</param>
    public override void setParam(AbstractPrefabParam prefabParam)
    {
        var param = prefabParam as AvatarUIBGParam;
        // A param of any other type, or null, leaves the widget's anchors unchanged.
        if (param == null)
        {
            return;
        }

        // Widgetのアンカー設定.
        _widget.setAncher(param.leftAnchor, param.rightAnchor, param.bottomAnchor, param.topAnchor);
    }

    /// <summary>
    /// 開始.
    /// </summary>
    protected override void Start()
    {
        // Base Start is not called here; it is empty in AbstractAvatarUIObject.
        Sys.assert(_widget != null, "widget is null.");
    }
}
