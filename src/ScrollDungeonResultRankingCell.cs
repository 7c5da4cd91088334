/*
 * Shows one row of a dungeon result's ranking list: the ranking's emblem and name, the point total
 * after the run, the points gained, and which bonus icons apply. A Data object works out the
 * displayed total and the isUp flag once, when it is constructed. updateView only copies those
 * values into the widgets, and it tints both point labels with _getPointColor when isUp holds. The
 * owner must call init with a task-queue function before the detail button can open anything.
 * Start fills the point symbol label once from the locale master, so it is not refreshed for each
 * data item.
 */
using System;
using UnityEngine;

public class ScrollDungeonResultRankingCell : AbstractScrollObject<ScrollDungeonResultRankingCell.Data>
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
    private UILabel _ranknigName;
    [SerializeField]
    private UILabel _currentPoint; 
    [SerializeField]
    private UILabel _deltaLabel; 
    [SerializeField]
    private UILabel _additionalPoint;
    [SerializeField]
    private UILabel _rankPointSymbol; 
    [SerializeField]
    private UISprite _clearBonus;
    [SerializeField]
    private UISprite _comboBonus;
    [SerializeField]
    private UISprite _masterBonus;
    [SerializeField]
    private UISprite _plate; 
    [SerializeField]
    private Color _normalColor = Color.white; 
    [SerializeField]
    private Color _getPointColor = Color.yellow; 
    /// <summary>
    /// Receives the task list built by addRankingDetailDialogTasks, and its return value becomes
    /// the result of the detail button's action. It stays null until init runs, and while it is
    /// null the button action returns false.
    /// </summary>
    private Func<TaskSystem.Tasks, bool> _addTasks;
    
    /*************************************************************************/
    /* Properties                                                             */
    /*************************************************************************/
    public int height
    {
        get
        {
            // The plate sprite's height stands for the height of the whole row.
            return _plate.height;
        }
    }
    
    /// <summary>
    /// 初期化
    /// </summary>
    public void init(Func<TaskSystem.Tasks, bool> addTasks)
    {
        _addTasks = addTasks;
    }

    /// <summary>
    /// 詳細ボタンが押された際の処理
    /// </summary>
    public void onClickRankingDetail()
    {
        // The lambda reports whether a dialog task was queued. UIInteractionUtils receives that
        // result along with the detail sound and the two error sounds.
        UIInteractionUtils.clickIconButtonProc(
            () =>
            {
                return addRankingDetailDialogTasks();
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
    protected override void Start()
    {
        base.Start();
        // Each serialized reference that updateView uses is checked here, after base.Start.
        Sys.assert(this._emblem != null, "emblem is null.");
        Sys.assert(this._ranknigName != null, "rankingName is null.");
        Sys.assert(this._currentPoint != null, "currentPoint is null.");
        Sys.assert(this._rankPointSymbol != null, "rankPointSymbol is null.");
        Sys.assert(this._deltaLabel != null, "deltaLabel is null.");
        Sys.assert(this._additionalPoint != null, "additionalPoint is null.");
        Sys.assert(this._clearBonus != null, "clearBonus is null.");
        Sys.assert(this._comboBonus != null, "comboBonus is null.");
        Sys.assert(this._masterBonus != null, "masterBonus is null.");
        Sys.assert(this._plate != null, "plate is null.");

        // The coin symbol does not depend on the row's data, so it is looked up once here instead
        // of in updateView.
        MasterLocaleDriver driver = SingletonBase<DataManager>.getInstance().masterLocale;
        this._rankPointSymbol.text = driver.get(LocaleDef.DUNGEON_RESULT.MIRAGE_COIN_SHORT).msg;
    }

    /// <summary>
    /// 更新
    /// </summary>
    protected override void updateView()
    {   
        // isUp picks one colour for both point labels and also decides whether the delta label is
        // shown. For example, when isUp is false both labels use _normalColor and the delta label
        // is hidden.
        bool isUp = data.isUp;
        Color color = isUp ? this._getPointColor : this._normalColor;
        
        this._emblem.set(this.data.ranking, AbstractRankingImage.TYPE.LARGE);
        this._ranknigName.text = this.data.ranking.name;
        this._deltaLabel.gameObject.SetActive(isUp);
        this._currentPoint.text = this.data.currentPoint.ToString();
        this._currentPoint.color = color;
        this._additionalPoint.text = this.data.additionalPoint.ToString();
        this._additionalPoint.color = color;
        this.setBonusDisp(this._clearBonus, this.data.isClear);
        this.setBonusDisp(this._masterBonus, this.data.isMaster);
        // This method always hides the combo bonus icon; only the clear and master flags come from
        // Data.
        this.setBonusDisp(this._comboBonus, false);
    }
    
    /// <summary>
    /// ボーナスのアイコンを表示するか
    /// </summary>
    private void setBonusDisp(UISprite sprite, bool isBonus)
    {
        // The sprite's GameObject is shown when the flag is true and hidden otherwise, so a
        // recycled cell does not keep the previous row's icon.
        sprite.gameObject.SetActive(isBonus);
    }

    /// <summary>
    /// 順位帯詳細詳細ダイアログ表示
    /// </summary>
    private bool addRankingDetailDialogTasks()
    {
        // Without a task sink nothing is queued, and the click reports false.
        if (_addTasks == null)
        {
            return false;
        }

        // A new task list holds a single wait-dialog task for this row's ranking, shown on the
        // overlay camera layer.
        TaskSystem.Tasks tasks = new TaskSystem.Tasks();
        RankingPointUpConditionDialogParam param = new RankingPointUpConditionDialogParam(data.ranking);
        tasks.Add(
            new GameMainWaitDialogTask(
                param,
                CameraManager.LAYER.OVERLAY
            )
        );
        
        // The sink decides whether the tasks are accepted, and its result is returned unchanged.
        return _addTasks(tasks);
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
        private MasterRanking _ranking;
        private uint _currentPoint;             // 反映後ポイント
        private uint _additionalPoint;          // 獲得ポイント 
        private bool _isClear;                  // クリア報酬か
        private bool _isMaster;                 // マスボーナスを受け取っているか
        private bool _isUp;                     // ポイントが上がっているか
        /*************************************************************************/
        /* Constructor                                                            */
        /*************************************************************************/
        public Data(MasterRanking ranking, uint currentPoint, uint additionalPoint, bool isClear, bool isMaster)
        {
            // ranking must not be null, because the lines below read isUpdateMaxPoint from it.
            this._ranking = ranking;
            this._isClear = isClear;
            this._isMaster = isMaster;
            
            // There are two ways to total points. When the ranking keeps a maximum
            // (isUpdateMaxPoint), the shown total is the larger of the stored and new scores, so
            // current 120 and additional 150 gives 150. Otherwise the new points are added, so 120
            // + 30 gives 150.
            this._currentPoint = ranking.isUpdateMaxPoint ? (uint)Mathf.Max(currentPoint, additionalPoint) : currentPoint + additionalPoint;
            this._additionalPoint = additionalPoint;
            
            // isUp follows the same two modes. A max-type ranking counts as up only when the new
            // score beats the stored one: 120 against 150 is up, 200 against 150 is not. An
            // additive ranking is up whenever any points were gained, so additionalPoint 0 means
            // not up.
            this._isUp = ranking.isUpdateMaxPoint ? currentPoint < additionalPoint : additionalPoint != 0;
        }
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
        public uint currentPoint
        {
            get
            {
                return this._currentPoint;
            }
        }
        public uint additionalPoint
        {
            get
            {
                return this._additionalPoint;
            }
        }
        public bool isClear
        {
            get
            {
                return this._isClear;
            }
        }
        public bool isMaster
        {
            get
            {
                return this._isMaster;
            }
        }
        public bool isUp
        {
            get
            {
                return this._isUp;
            }
        }
    }
#endregion
}
