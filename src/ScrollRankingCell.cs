/*
 * Shows one ranking in a selection list: its small emblem, its name and a rank string. The rank
 * arrives in Data already formatted as text, so this cell does no number formatting. updateView
 * copies the three values straight into the widgets.
 */
using UnityEngine;

/// <summary>
/// ランキング選択用スクロールセル
/// </summary>
public class ScrollRankingCell : AbstractScrollObject<ScrollRankingCell.Data>
{
    /*************************************************************************/
    /* [NOTICE] >> Prefabの設定に合わせること                                  */
    /*************************************************************************/
    /*************************************************************************/
    /* Fields [SerializeField]                                                */
    /*************************************************************************/
    [SerializeField]
    private RankingImage2D _rankingImage;
    [SerializeField]
    private UILabel _rankingName;
    [SerializeField]
    private UILabel _rankingVal;
    
    /// <summary>
    /// データ
    /// </summary>
    public class Data
    {
        /*************************************************************************/
        /* Fields                                                                 */
        /*************************************************************************/
        private MasterRanking _ranking;
        /// <summary>
        /// Starts empty, but the constructor overwrites it with the string passed in.
        /// </summary>
        private string _rank = string.Empty;
        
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
        public string rank
        {
            get
            {
                return this._rank;
            }
        }
        
        /*************************************************************************/
        /* Constructor                                                            */
        /*************************************************************************/
        public Data(MasterRanking ranking, string rank)
        {
            // Data cannot be changed after construction, so a new Data is needed to change what a
            // cell shows.
            this._ranking = ranking;
            this._rank = rank;
        }
    }
    
    /// <summary>
    /// 初期化処理
    /// </summary>
    protected override void Start ()
    {
        base.Start();
        Sys.assert(this._rankingImage != null, "rankingImage is null.");
        Sys.assert(this._rankingName != null, "rankingName is null.");
        Sys.assert(this._rankingVal != null, "rankingVal is null.");
    }
    
    /// <summary>
    /// 更新
    /// </summary>
    protected override void updateView()
    {
        MasterRanking ranking = data.ranking;
        // This cell uses the SMALL image type, while the dungeon result and emblem cells in this
        // document use LARGE.
        this._rankingImage.set(ranking, AbstractRankingImage.TYPE.SMALL);
        this._rankingName.text = ranking.name;
        // The rank string is shown exactly as the caller gave it.
        this._rankingVal.text = data.rank;
    }
}
