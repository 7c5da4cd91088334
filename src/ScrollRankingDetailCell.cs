/*
 * Shows the player's standing in one ranking: its name, rank and points, the grade icon for that
 * rank, the rank range of that grade, and a character icon. A loading indicator is shown while the
 * icon texture is missing. Rank and point text come from functions given to init, so init must run
 * before the cell is drawn. The rank text is parsed back to a number to choose the grade from the
 * season data, and the grade prefab is rebuilt only when the grade changes. Data.setCharaIcon lets
 * the owner supply the texture later, and the next updateView shows it.
 */
using System;
using UnityEngine;

/// <summary>
/// ランキング選択用スクロールセル
/// </summary>
public class ScrollRankingDetailCell : AbstractScrollObject<ScrollRankingDetailCell.Data>
{
    /*************************************************************************/
    /* [NOTICE] >> Prefabの設定に合わせること                                  */
    /*************************************************************************/
    /*************************************************************************/
    /* Fields [SerializeField]                                                */
    /*************************************************************************/
    [SerializeField]
    private RankingGradeIcon.DISP_TYPE _iconDispType = RankingGradeIcon.DISP_TYPE.NORMAL;
    [SerializeField]
    private UILabel _rankingName;
    [SerializeField]
    private UILabel _rankVal; 
    [SerializeField]
    private UILabel _rankPointVal; 
    [SerializeField]
    private UILabel _rankHigh; 
    [SerializeField]
    private UILabel _rankLow; 
    [SerializeField]
    private UITexture _charaIcon; 
    [SerializeField]
    private GameObject _gradeParent; 
    [SerializeField]
    private CommonLoading _loadingIcon;
    private Predicate<MasterRanking> _onClick; // クリック時の処理
    private Func<uint, string> _getRank;
    private Func<uint, string> _getPoint;
    /// <summary>
    /// The last grade whose prefab was built under _gradeParent. It is used to skip rebuilding when
    /// the grade has not changed.
    /// </summary>
    private RankingGrade _curGrade;
    
    /// <summary>
    /// 初期化
    /// </summary>
    public void init(Predicate<MasterRanking> onClick, Func<uint, string> getRank, Func<uint, string> getPoint)
    {
        this._onClick = onClick;
        this._getRank = getRank;
        this._getPoint = getPoint;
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
        Sys.assert(this._rankingName != null, "rankingName is null.");
        Sys.assert(this._rankVal != null, "rankVal is null.");
        Sys.assert(this._rankPointVal != null, "rankPointVal is null.");
        Sys.assert(this._rankHigh != null, "curRankHigh is null.");
        Sys.assert(this._rankLow != null, "curRankLow is null.");
        Sys.assert(this._charaIcon != null, "charaIcon is null.");
        Sys.assert(this._gradeParent != null, "gradeParent is null.");
        Sys.assert(this._loadingIcon != null, "loadingIcon is null.");
    }
    
    /// <summary>
    /// 更新
    /// </summary>
    protected override void updateView()
    {
        MasterRanking ranking = data.ranking;
        this._rankingName.text = ranking.name; 
        uint rank = uint.MaxValue;
        this._rankVal.text = this._getRank(ranking.rankingId);
        // TryParse leaves 0 on failure, so rank is reset to uint.MaxValue before the grade lookup.
        // For example, "42" parses to 42, while non-numeric text becomes uint.MaxValue.
        if(!uint.TryParse(this._rankVal.text, out rank))
        {
            rank = uint.MaxValue;
        }
        
        this._rankPointVal.text = this._getPoint(ranking.rankingId);
        
        // キャラクターアイコン
        Texture icon = this.data.charaIcon;
        
        // テクスチャをセットしていない場合はロード中にして非表示にしておく
        if(this._charaIcon.mainTexture != icon)
        {
            // The texture is assigned only when it differs, so repeated redraws with the same icon
            // leave the UITexture alone.
            this._charaIcon.mainTexture = icon;
        }
        // The loading indicator is shown exactly while the icon is null.
        this._loadingIcon.disp(icon == null);
        
        // グレード
        RankingGrade grade = RankingGrade.getByRank(data.season, rank);
        // Because _curGrade starts null, the first redraw always builds a prefab. Later redraws
        // rebuild only when getByRank returns a different grade.
        if((this._curGrade == null) || (this._curGrade != grade))
        {
            UIClassGrade.setGradePrefab(this._gradeParent.transform, grade, this._iconDispType);
            this._curGrade = grade;
        }

        // The upper end of the range is season.getRankHighest for the current grade.
        this._rankHigh.text = data.season.getRankHighest(grade).ToString();

        // 自分の1つ下のランキングを取得
        RankingGrade lowerGrade = RankingGrade.getLower(grade);
        // The lower end is one less than the next lower grade's getRankHighest, so 101 gives 100.
        // When getLower returns null, the player's own rank text is shown instead.
        this._rankLow.text = (lowerGrade != null) ? (data.season.getRankHighest(lowerGrade) - 1).ToString() : this._getRank(ranking.rankingId);
    }
    

    #region モデル
    /// <summary>
    /// データ
    /// </summary>
    public class Data
    {
        /*************************************************************************/
        /* Fields                                                                 */
        /*************************************************************************/
        private RankingSeason _season;  // 戦績情報
        private MasterRanking _ranking;
        private Texture _charaIcon;  // アイコンに使われているキャラクタのアイコン
        
        /*************************************************************************/
        /* Properties                                                             */
        /*************************************************************************/
        public RankingSeason season
        {
            get
            {
                return this._season;
            }
        }
        public MasterRanking ranking
        {
            get
            {
                return this._ranking;
            }
        }
        public Texture charaIcon
        {
            get
            {
                return this._charaIcon;
            }
        }
        
        /*************************************************************************/
        /* Constructor                                                            */
        /*************************************************************************/
        public Data(RankingSeason season, MasterRanking ranking)
        {
            // The character icon is not set here. It stays null, which keeps the loading indicator
            // showing, until setCharaIcon is called.
            this._season = season;
            this._ranking = ranking;
        }
        /// <summary>
        /// アイコンキャラのアイコンを設定
        /// </summary>
        public void setCharaIcon(Texture texture)
        {
            this._charaIcon = texture;
        }
    }
    #endregion
}
