using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// スクロールビュー
/// </summary>
public class CommonDialogScrollviewParam : AbstractDialogParam, ICommonDialogScrollviewParam, ICommonDialogSingleButtonParam {
    /// <summary>セル の初期高さ</summary>
    public const uint DEFAULT_CELL_HEIGHT = 50;
    /// <summary>スクロールビューの幅</summary>
    public const float DEFAULT_SCROLL_VIEW_WIDTH = 700f;

    /// <summary>
    /// セルの横幅
    /// </summary>
    /// <value>The width of the cell.</value>
    public uint cellWidth { get; set; }

    /// <summary>
    /// タイトルラベル.
    /// </summary>
    /// <value>The title label.</value>
    public string titleLabel { get; set; }

    /// <summary>
    /// テキストのラベル.
    /// </summary>
    /// <value>
    /// The content label.
    /// </value>
    public string contentLabel { get; set; }

    /// <summary>
    /// 閉じるボタンパラメータ
    /// </summary>
    /// <value>The button.</value>
    public CommonButtonParam button { get; set; }

    /// <summary>
    /// セルの高さ デフォルトは50
    /// <see cref="CommonDialogScrollviewParam.DEFAULT_CELL_HEIGHT"/>
    /// </summary>
    /// <value>
    /// The height of the cell.
    /// </value>
    public uint cellHeight { get; set; }

    /// <summary>
    /// スクロールビューの中に入れる物.
    /// </summary>
    /// <value>The scroll strings.</value>
    public List<CommonButtonParam> scrollStrings { get; set; }

    /// <summary>
    /// スクロールビューの幅
    /// </summary>
    /// <value>The width of the scroll view.</value>
    public float scrollViewWidth { get; set; }

    /// <summary>
    /// スクロールビューにオリジナルオブジェクトを追加する場合のコールバック
    /// </summary>
    public Action<Transform> createScrollObj { get; set; }

    //---------------------------------------------------------------

    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="CommonDialogScrollviewParam"/> class.
    /// </summary>
    public CommonDialogScrollviewParam()
    {
        // button acts as the single close button with the decide sound. cellWidth is not set here
        // and stays 0; cellHeight starts at 50 and width at 700.
        button = new CommonButtonParam(SoundDef.SE_COMMON.DECIDE);
        titleLabel = string.Empty;
        contentLabel = string.Empty;
        cellHeight = DEFAULT_CELL_HEIGHT;
        // Starts as an empty list, never null, so items can be added directly. createScrollObj
        // stays null unless a caller sets it.
        scrollStrings = new List<CommonButtonParam>();
        scrollViewWidth = DEFAULT_SCROLL_VIEW_WIDTH;
    }
}
