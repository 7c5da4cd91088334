/*
 * Base for cut-ins that show two labels, a line sprite and small cat icons. Each serialized part
 * is reached through a property that asserts it was assigned, and cutOut is replaced by an empty
 * one. createIcons turns one already-placed icon into several copies stacked by widget depth.
 */
using System;
using UnityEngine;

public abstract class AbstractConditionCutIn : AbstractCutInEffect
{
    // 演出用のラベル
    [SerializeField]
    private UILabel _labelTop = null;
    [SerializeField]
    private UILabel _labelUnder = null;
    [SerializeField]
    private UISprite _line = null;

    // 演出用ペット
    [SerializeField]
    private TweenersPlayer _iconPlayer = null;
    [SerializeField]
    private ConditionDialogSmallCatIcon _icon = null;

    [SerializeField]
    private uint _iconDepthDelta = 0;

    //========================================================
    // プロパティ
    //========================================================
    protected UILabel labelTop { get { Sys.assert(this._labelTop != null, "labelTop is null."); return this._labelTop; } }
    protected UILabel labelUnder { get { Sys.assert(this._labelUnder != null, "labelUnder is null."); return this._labelUnder; } }
    protected UISprite line { get { Sys.assert(this._line != null, "line is null."); return this._line; } }
    protected TweenersPlayer iconPlayer { get { Sys.assert(this._iconPlayer != null, "IconPlayer is null."); return this._iconPlayer; } }
    protected ConditionDialogSmallCatIcon icon { get { Sys.assert(this._icon != null, "Icon is null."); return this._icon; } }

    //========================================================
    // 実装
    //========================================================

    // 終了演出（トゥイーンは終了まで行わきったら指定）
    public override void cutOut()
    {
    }

    //========================================================
    // 内部関数
    //========================================================
    /// <summary>
    /// 指定したペットアイコンを複数体に増やす
    /// </summary>
    /// <param name="org">複製するペットアイコン</param>
    /// <param name="count">増やす数</param>
    /// <returns>生成したアイコン群</returns>
    protected ConditionDialogSmallCatIcon[] createIcons(ConditionDialogSmallCatIcon org, int count)
    {
        // ペットの数が1未満なら意味がない
        if (count <= 0) { return null; }

        // 引数に指定したアイコンは既に生成されているので先頭に格納
        ConditionDialogSmallCatIcon[] icons = new ConditionDialogSmallCatIcon[count];
        icons[0] = org;
        // 生成されていないアイコンを生成
        for (int i = 1; i < count; ++i)
        {
            Transform orgTrans = org.transform;
            // Each clone gets org's parent and copies its scale, world position and rotation, so
            // it starts exactly on top of the original.
            var icon = UnityEngine.Object.Instantiate(org) as ConditionDialogSmallCatIcon;
            icon.transform.SetParent(org.transform.parent);
            icon.transform.localScale = orgTrans.localScale;
            icon.transform.position = orgTrans.position;
            icon.transform.rotation = orgTrans.rotation;

            //かさねかた
            var widgets = icon.GetComponentsInChildren<UIWidget>();
            foreach (var widget in widgets)
            {
                // Clone i raises every child widget's depth by i times _iconDepthDelta; with delta
                // 10 the third icon (i = 2) draws 20 above the original, and a delta of 0 leaves
                // all copies at one depth.
                widget.depth += i * (int)this._iconDepthDelta;
            }

            icons[i] = icon;
        }

        return icons;
    }
}
