/*
 * Shows one character's line in a ranking detail list: rank, character name and points. Its
 * sprites are switched when the row's rank equals the player's own rank. Rows come in through the
 * IData interface, which has a real Data class and a DummyData class. A dummy row is made fully
 * transparent but keeps its place in the list. init supplies the function that gives the player's
 * rank, and updateView calls it for every non-dummy row, so init must run first.
 */
using System;
using UnityEngine;

/// <summary>
/// ランキング詳細ダイアログ表示用
/// スクロールオブジェクト
/// </summary>
public class ScrollRankingCharacterSimpleCell : AbstractScrollObject<ScrollRankingCharacterSimpleCell.IData>
{
    /*************************************************************************/
    /* [NOTICE] >> Prefabの設定に合わせること                                  */
    /*************************************************************************/
    /*************************************************************************/
    /* Fields [SerializeField]                                                */
    /*************************************************************************/
    [SerializeField]
    private UILabel _rankVal;
    [SerializeField]
    private UILabel _charaName;
    [SerializeField]
    private UILabel _rankPoint;
    [SerializeField]
    private UILabel _rankPointSymbol;
    [SerializeField]
    private UIWidget _parentObj; // 透過用
    /// <summary>
    /// These sprite changers run when the row's rank equals the player's rank.
    /// </summary>
    [SerializeField]
    private SpriteChanger[] _currentRankChanger;
    /// <summary>
    /// These sprite changers run for every row whose rank differs from the player's rank.
    /// </summary>
    [SerializeField]
    private SpriteChanger[] _notCurrentRankChanger;
    
    /// <summary>
    /// Returns the player's own rank, which updateView compares against each row's rank.
    /// </summary>
    private Func<uint> _getMineRank;
    
    /// <summary>
    /// 初期化
    /// </summary>
    public void init(Func<uint> getMineRank)
    {
        this._getMineRank = getMineRank;
    }
    
    /// <summary>
    /// 初期化処理
    /// </summary>
    protected override void Start ()
    {
        base.Start();
        Sys.assert(this._rankVal != null, "rankVal is null.");
        Sys.assert(this._charaName != null, "charaName is null.");
        Sys.assert(this._rankPoint != null, "rankpoint is null.");
        Sys.assert(this._rankPointSymbol != null, "rankPointSymbol is null.");
        Sys.assert(this._parentObj != null, "parentObj is null.");
        
        MasterLocaleDriver driver = SingletonBase<DataManager>.getInstance().masterLocale;
        // The symbol text is the same for every row, so it is set once here.
        this._rankPointSymbol.text = driver.get(LocaleDef.RANKING.MIRAGE_COIN_SHORT).msg;
    }
    
    /// <summary>
    /// 更新
    /// </summary>
    protected override void updateView()
    {
        // ダミーデータの場合は確保分だけ場所を確保しつつ非表示
        bool isDummy = this.data.dataType == DATA_TYPE.DUMMY;
        // A real row sets alpha back to 1, so a cell reused after showing a dummy becomes visible
        // again.
        this._parentObj.alpha = (isDummy) ? 0f : 1f;
        if(isDummy)
        {
            // Dummy rows return before _getMineRank or the labels are used. Their labels keep the
            // text the cell last held, hidden by the zero alpha.
            return;
        }

        uint rank = this.data.rank;
        // A row whose rank equals the player's rank uses the current-rank changers. For example,
        // with the player at rank 12, only the row with rank 12 matches.
        bool isCurrentRank = (rank == this._getMineRank());
        
        // Rank 0 shows the localized not-ranked message instead of a number, so the digit 0 is
        // never displayed as a rank.
        this._rankVal.text = ((rank != 0) ? rank.ToString() : SingletonBase<DataManager>.getInstance().masterLocale.get(LocaleDef.RANKING.PRESELECTION_TIME_CURRENT_NOT_RANKING).msg);
        this._charaName.text = data.characterName;
        uint point = this.data.point;
        this._rankPoint.text = point.ToString();

        // Only the chosen array's changers run, and change() is called once on each non-null
        // changer per redraw.
        SpriteChanger[] changers = (isCurrentRank) ? this._currentRankChanger : this._notCurrentRankChanger;
        foreach(SpriteChanger changer in changers)
        {
            if(changer == null)
            {
                continue;
            }
            
            changer.change();
        }
    }
    

    #region モデル
    /// <summary>
    /// データの種類
    /// </summary>
    public enum DATA_TYPE
    {
        DATA,   // 実データ
        DUMMY,  // ダミーデータ
    }
    /// <summary>
    /// Cellのデータインターフェース.
    /// </summary>
    public interface IData
    {
        /// <summary>
        /// データの種類
        /// </summary>
        DATA_TYPE dataType
        {
            // updateView reads dataType before any other member, and it reads the rest only for
            // DATA rows.
            get;
        }

        /// <summary>
        /// ランキングID.
        /// </summary>
        /// <value>The ranking identifier.</value>
        uint rankingId
        {
            get;
        }

        /// <summary>
        /// キャラクターコード.
        /// </summary>
        /// <value>The character code.</value>
        string characterCode
        {
            get;
        }

        /// <summary>
        /// キャラクター名.
        /// </summary>
        /// <value>The name of the character.</value>
        string characterName
        {
            get;
        }

        /// <summary>
        /// 順位
        /// </summary>
        /// <value>The rank.</value>
        uint rank
        {
            get;
        }

        /// <summary>
        /// ポイント.
        /// </summary>
        /// <value>The point.</value>
        uint point
        {
            get;
        }
    }

    public class DummyData : IData
    {
        /// <summary>
        /// DummyData carries no state. Each member returns a fixed zero or empty value, and
        /// dataType is always DUMMY.
        /// </summary>
        public DummyData()
        {
        }

        /// <summary>
        /// データの種類
        /// </summary>
        /// <value>The type of the data.</value>
        public DATA_TYPE dataType
        {
            get
            {
                return DATA_TYPE.DUMMY;
            }
        }

        /// <summary>
        /// ランキングID.
        /// </summary>
        /// <value>The ranking identifier.</value>
        public uint rankingId 
        { 
            get
            {
                // The zero ID, rank and point are never shown, because updateView returns early
                // for dummy rows.
                return 0;       
            }
        }

        /// <summary>
        /// キャラクターコード.
        /// </summary>
        /// <value>The character code.</value>
        public string characterCode
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// キャラクター名.
        /// </summary>
        /// <value>The name of the character.</value>
        public string characterName
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 順位
        /// </summary>
        /// <value>The rank.</value>
        public uint rank
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// ポイント.
        /// </summary>
        /// <value>The point.</value>
        public uint point
        {
            get
            {
                return 0;
            }
        }
    }

    public class Data : IData
    {
        /*************************************************************************/
        /* Constructor                                                            */
        /*************************************************************************/
        public Data(uint rankingId, string characterCode, string characterName, uint rank, uint point)
        {
            // Values are stored as given, with no validation.
            this._rankingId = rankingId;
            this._characterCode = characterCode;
            this._characterName = characterName;
            this._rank = rank;
            this._point = point;
        }

        /*************************************************************************/
        /* Fields                                                                 */
        /*************************************************************************/
        private uint _rankingId;                                    // ランキングID
        /// <summary>
        /// These empty defaults are overwritten by the constructor, which is the only way to create
        /// a Data.
        /// </summary>
        private string _characterCode = string.Empty;               // キャラクターコード
        private string _characterName = string.Empty;               // キャラクター名
        private uint _rank;                                         // 順位
        private uint _point;                                        // ポイント

        /*************************************************************************/
        /* Properties                                                             */
        /*************************************************************************/
        /// <summary>
        /// データの種類
        /// </summary>
        /// <value>The type of the data.</value>
        public DATA_TYPE dataType
        {
            get
            {
                // Always DATA, so every row built from this class is drawn in full.
                return DATA_TYPE.DATA;
            }
        }

        /// <summary>
        /// ランキングID
        /// </summary>
        public uint rankingId 
        { 
            get
            {
                return this._rankingId;        
            }
        }
        /// <summary>
        /// キャラクターコード
        /// </summary>
        public string characterCode
        {
            get
            {
                return this._characterCode;
            }
        }
        /// <summary>
        /// キャラクター名前
        /// </summary>
        public string characterName
        {
            get
            {
                return this._characterName;
            }
        }
        /// <summary>
        /// 順位
        /// </summary>
        public uint rank
        {
            get
            {
                return this._rank;
            }
        }
        /// <summary>
        /// ポイント
        /// </summary>
        public uint point
        {
            get
            {
                return this._point;
            }
        }
    }
    #endregion
}
