using System;
using UnityEngine;

/// <summary>
/// コモンのボタンパラメータ
/// </summary>
public class CommonButtonParam
{
    /// <summary>
    /// 押された時コールバック.
    /// </summary>
    /// <value>The callback.</value>
    public Action callback { get; set; }

    /// <summary>
    /// ボタンに表示するテキスト.
    /// </summary>
    /// <value>The label.</value>
    public string label { get; set; }

    /// <summary>
    /// 有効か
    /// </summary>
    /// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
    public bool enabled { get; set; }

    /// <summary>
    /// 押したらダイアログを閉じるか
    /// </summary>
    /// <value><c>true</c> if close; otherwise, <c>false</c>.</value>
    public bool close { get; set; }

    /// <summary>
    /// 押した時の効果音
    /// </summary>
    /// <value>The state of the se.</value>
    public SoundDef.SE_COMMON se { get; set; }

    //--------------------------------------------------------------
    // 初期化
    public CommonButtonParam(SoundDef.SE_COMMON se)
    {
        // Defaults: empty label rather than null, enabled, and the dialog closes when pressed.
        // callback stays null until set; the sound is fixed by the caller.
        label = string.Empty;
        close = true;
        enabled = true;
        this.se = se;
    }
}
