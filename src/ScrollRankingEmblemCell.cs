/*
 * Shows one ranking as a large emblem, with a bonus effect when the ranking is flagged as a bonus.
 * Its label is the owner's text for that ranking followed by a localized suffix. init supplies the
 * click handler and the text function. updateView calls the text function directly, so init must
 * run before the cell is drawn. A click passes the ranking to the handler through
 * UIInteractionUtils, together with the detail and error sound effects.
 */
using System;
using UnityEngine;

/// <summary>
/// ランキングエンブレム用スクロールセル
/// </summary>
public class ScrollRankingEmblemCell : AbstractScrollObject<ScrollRankingEmblemCell.Data>
{
    /*************************************************************************/
    /* [NOTICE] >> Prefabの設定に合わせること                                  */
    /*************************************************************************/
    /*************************************************************************/
    /* Fields [SerializeField]                                                */
    /*************************************************************************/
    [SerializeField]
    private RankingImage2D _emblem;  
    [SerializeField]
    private TweenersPlayer _bonusPlayer; 
    [SerializeField]
    private UILabel _point;
    private Predicate<MasterRanking> _onClick; // クリック時の処理
    /// <summary>
    /// Returns the text for a ranking ID, which becomes the start of the point label.
    /// </summary>
    private Func<uint, string> _getRank;
    
    /// <summary>
    /// 初期化
    /// </summary>
    public void init(Predicate<MasterRanking> onClick, Func<uint, string> getRank)
    {
        this._onClick = onClick;
        this._getRank = getRank;
    }
    
    /// <summary>
    /// クリック時の処理
    /// </summary>
    public void onClick()
    {
        UIInteractionUtils.clickIconButtonProc(
            () =>
            {
                // Returns false when no click handler was set.
                return (this._onClick == null) ? false : this._onClick(data.ranking);
            },
            null, 
            null,
            SoundDef.SE_COMMON.BUTTON_DETAIL, 
            SoundDef.SE_COMMON.SYSTEM_ERROR, 
            SoundDef.SE_COMMON.SYSTEM_ERROR);
    }
    
    /// <summary>
    /// 初期化処理
    /// </summary>
    protected override void Start ()
    {
        base.Start();
        Sys.assert(this._emblem != null, "emblem is null.");
        Sys.assert(_bonusPlayer != null, "bonusPlayer is null.");
        Sys.assert(_point != null, "point is null.");
    }
    
    /// <summary>
    /// 更新
    /// </summary>
    protected override void updateView()
    {
        this._emblem.set(data.ranking, AbstractRankingImage.TYPE.LARGE);
        
        // The bonus object is hidden for non-bonus rows, so a recycled cell does not keep a
        // previous bonus effect. For bonus rows, the start tweeners are replayed on every redraw.
        _bonusPlayer.gameObject.SetActive(data.isBonus);
        if(data.isBonus)
        {
            _bonusPlayer.playStartTweenerList();
        }

        // For example, if _getRank returns "350", the label becomes "350" followed by the
        // CURRENCY_POINT_1 locale message.
        _point.text = _getRank(data.ranking.rankingId) + SingletonBase<DataManager>.getInstance().masterLocale.get(LocaleDef.RANKING.CURRENCY_POINT_1).msg;
    }
    
    /// <summary>
    /// データ
    /// </summary>
    public class Data
    {
        /*************************************************************************/
        /* Fields                                                                 */
        /*************************************************************************/
        private MasterRanking _ranking;
        private bool _isBonus; // ボーナスかどうか
        
        /*************************************************************************/
        /* Properties                                                             */
        /*************************************************************************/
        public MasterRanking ranking
        {
            get
            {
                return this._ranking;
            }
        }
        public bool isBonus
        {
            get
            {
                return this._isBonus;
            }
        }
        
        /*************************************************************************/
        /* Constructor                                                            */
        /*************************************************************************/
        public Data(MasterRanking ranking, bool isBonus)
        {
            this._ranking = ranking;
            // Both values are fixed at construction, so changing the bonus flag needs a new Data.
            this._isBonus = isBonus;
        }
    }
}
