/*
 * Positions this top bar from a prefab parameter and passes back-button clicks to the
 * LostArchiveUI given to init.
 */
using UnityEngine;

public class LostArchiveUITopObject : AbstractLostArchiveUIObject
{
    private LostArchiveUI _ui;

    public void init(LostArchiveUI ui)
    {
        _ui = ui;
    }
    
    public void onClickBack()
    {
        // The lambda reads _ui only at click time, so init must run before any back click; its
        // result goes to clickCloseButtonProc with the close and cancel sounds.
        UIInteractionUtils.clickCloseButtonProc(
                () => { return _ui.onClickReturnButton(); },
                null, null, SoundDef.SE_COMMON.WINDOW_CLOSE, SoundDef.SE_COMMON.CANCEL, SoundDef.SE_COMMON.CANCEL);
    }

    public override void setParam(AbstractPrefabParam prefabParam)
    {
        // 初期設定.
        AvatarUITopCenterObjectParam param = prefabParam as AvatarUITopCenterObjectParam;
        // Any other parameter type leaves the position unchanged.
        if (param == null)
        {
            return;
        }
        
        // 基準配置座標の指定.
        transform.localPosition = param.localPosition;
    }

    protected override void Start()
    {
        base.Start();
    }
}
