/*
 * Shows one floor choice in a dungeon floor list. It fills two labels from localized templates
 * using the floor number, and it enables the button only when the owner's retry check allows that
 * floor. init supplies both the click handler and the retry check. updateView calls the retry
 * check directly, so init must run before the cell is first drawn. A click forwards the floor ID
 * to the click handler through UIInteractionUtils.
 */
using System;
using UnityEngine;

/// <summary>
/// ダンジョンフロア選択用スクロールセル
/// </summary>
public class ScrollFloorCell : AbstractScrollObject<ScrollFloorCell.Data>
{
    /*************************************************************************/
    /* [NOTICE] >> Prefabの設定に合わせること                                  */
    /*************************************************************************/
    /*************************************************************************/
    /* Fields [SerializeField]                                                */
    /*************************************************************************/  
    [SerializeField]
    private UILabel _escapePoint;
    [SerializeField]
    private UILabel _floor;
    [SerializeField]
    private UIButtonCustom _button; // 選択可能か
    private Func<uint, bool> _onClick; // クリック時の処理
    private Func<uint, bool> _isEnableRetry; // 再挑戦可能かのチェック関数

    
    /// <summary>
    /// 初期化
    /// </summary>
    public void init(Func<uint, bool> onClick, Func<uint, bool> isEnableRetry)
    {
        this._onClick = onClick;
        this._isEnableRetry = isEnableRetry;
    }
    /// <summary>
    /// クリック時の処理
    /// </summary>
    public void onClick()
    {
        UIInteractionUtils.clickDecideButtonProc(() =>
        {
            // Returns false when no handler was set, so the decide-button handling gets a failed
            // result instead of a call on null.
            return this._onClick != null && this._onClick(data.floorId);
        });        
    }
    /// <summary>
    /// 更新
    /// </summary>
    protected override void updateView()
    {
        uint floorId = data.floorId;
        // The same floor number string fills both templates. For example, floorId 5 is formatted
        // into both the escape-point template and the floor template.
        string floorString = floorId.ToString();
        MasterLocaleDriver driver = SingletonBase<DataManager>.getInstance().masterLocale;
        
        _escapePoint.text = string.Format(driver.get(LocaleDef.WORLD_MAP.FLOOR_ESCAPE_VALUE).msg, floorString);
        _floor.text = string.Format(driver.get(LocaleDef.WORLD_MAP.FLOOR_VALUE).msg, floorString);
        // Only the button component is toggled; the labels stay visible for floors that the retry
        // check rejects.
        _button.enabled = _isEnableRetry(floorId);              
    }
    /// <summary>
    /// 初期化処理
    /// </summary>
    protected override void Start ()
    {
        base.Start();
        Sys.assert(_escapePoint != null, "escapePoint is null.");
        Sys.assert(_floor != null, "floor is null.");
    }
    
    /// <summary>
    /// データ
    /// </summary>
    public class Data 
    {
        /*************************************************************************/
        /* Fields                                                                 */
        /*************************************************************************/     
        private uint _floorId; 

        /*************************************************************************/
        /* Properties                                                             */
        /*************************************************************************/
        public uint floorId 
        { 
            get
            {
                return this._floorId;
            }
        }
        
        /*************************************************************************/
        /* Constructor                                                            */
        /*************************************************************************/
        public Data(uint floorId)
        {
            // The floor ID is fixed at construction, and Data offers no way to change it.
            this._floorId = floorId;
        }
    }
}
