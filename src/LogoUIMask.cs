/*
 * Logo mask prefab that applies the four anchors from a LogoUIMaskParam to its widget; setParam
 * ignores null or any other parameter type.
 */
using UnityEngine;

/// <summary>
/// ロゴ用マスク
/// </summary>
public class LogoUIMask : AbstractPrefab, ILogoUIObject {

    [SerializeField]
    UIWidget _widget;

    public override void setParam(AbstractPrefabParam prefabParam)
    {
        var param = prefabParam as LogoUIMaskParam;
        if(param == null) {
            return;
        }
        _widget.setAncher(param.leftAnchor, param.rightAnchor, param.bottomAnchor, param.topAnchor);
    }

    void Start() {
    }
}
