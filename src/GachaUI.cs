/*
 * Screen controller for the gacha UI. onCreatedPrefab collects the panel prefabs, initUi fills up
 * to three gacha buttons from the gacha data, and choosing a button switches the centre panel to
 * that gacha. Pressing an execute button checks the player's currency, opens character selection
 * and a confirm dialog, then hides the top panels and asks GachaScene to start its effect. The
 * scene later calls addGachaExecApiTasks and initCostumeSelectScroll. Dialogs run through one
 * local task queue ticked in Update, and several entry points refuse to open one while that queue
 * is busy.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class GachaUI : AbstractUIRoot {
  public delegate void OnClickExecButton(uint gachaTypeId);

  public enum TYPE {
    LEFT,
    CENTER,
    RIGHT,
  }

  /// <summary>
  /// Number of TYPE values, three. It caps how many gachas get buttons and sizes _datas.
  /// </summary>
  private static readonly int TYPE_LENGTH = EnumExtension.Length<TYPE>();

  /// <summary>
  /// Button payload for one gacha. label and category both return the name given to the
  /// constructor, and bits holds the single TYPE the button stands for.
  /// </summary>
  public class GachaSelect : IOrderChoices, ICategorySelectOrder<TYPE> {
    public string       label { get { return category; } }
    public string       category      { get { return _label; } }
    public EnumBit32<TYPE> bits        { get { return _gacha; } }
    public bool         isChangeSprite{ get { return false; } }

    private string  _label = string.Empty;
    private EnumBit32<TYPE> _gacha = new EnumBit32<TYPE>();

    public GachaSelect( string label, EnumBit32<TYPE> bits ) {
      _label = label;
      _gacha = bits;
    }
  }

  public override AbstractMasterUIButtonStateBase.TYPE uiType { get { return AbstractMasterUIButtonStateBase.TYPE.GACHA; } }
  public GachaScene scene { get { return _scene; } }
  /// <summary>
  /// True only when every panel has finished both tween lists and no dialog task is queued;
  /// selectGacha drops presses until then.
  /// </summary>
  public bool isEmptyTask { get { return _centerObject.isEndTweeners && _topLeftObject.isEndTweeners && _topObject.isEndTweeners && _topRightObject.isEndTweeners && _resultTopPbject.isEndTweeners && _resultBottomPbject.isEndTweeners && _taskQ.isEmpty; } }
  /// <summary>
  /// _dispGachaCnt is the number of buttons initGachaButtons filled, so this is false when there is
  /// no gacha data.
  /// </summary>
  public bool isOpenAnyCampaign { get { return _dispGachaCnt > 0; } }

  [SerializeField]
  private GachaScene     _scene = null;

  // ui object ------------------------------------------------
  // UI
  private GachaUICenterObject _centerObject = null;
  private GachaUITopLeftObject _topLeftObject = null;
  private GachaUITopObject _topObject = null;
  private GachaUITopRightObject _topRightObject = null;

  // result UI
  private GachaResultUITopObject     _resultTopPbject = null;
  private GachaResultUIBottomObject     _resultBottomPbject = null;

  // ui object ------------------------------------------------

  // controll
  private CategorySelectChoicesController<TYPE> _gachaController = null;

  // gacha data.
  private AbstractCharacter _selectChara = null;
  /// <summary>
  /// _execGachaId and _currentType are set when a gacha is shown, and _execGachaTypeId is set when
  /// an execute button is pressed. The API task, cost check and result list read them later.
  /// </summary>
  private uint _execGachaId = 0;
  private uint _execGachaTypeId = 0;
  private int _dispGachaCnt = 0;
  private GachaUI.TYPE _currentType;
  /// <summary>
  /// Indexed by (int)TYPE; slot i holds the gacha shown on button i.
  /// </summary>
  private Gacha[] _datas = new Gacha[TYPE_LENGTH];
  private string  _rateListUrl = string.Empty; // 排出率リストのURL.

  // タスク管理
  private TaskQueue _taskQ = new TaskQueue();

  // ui
  private List<IGachaUIObject> _uiObjects = new List<IGachaUIObject>();


  //------------------------------------------------------------
  // prefab callback
  //------------------------------------------------------------
  public override void init() {
    base.init();
  }

  /// <summary>
  /// Needs every panel prefab to be created first, because it reads _topObject. With at least one
  /// gacha it selects the first button, so the screen opens on the first gacha.
  /// </summary>
  public void initUi() {
    this.initGachaButtons();
    if (this.isOpenAnyCampaign) {
      _gachaController.select(_topObject.gachaButtons[0].orderChoices);
    }
  }

  /// <summary>
  /// Each created prefab is tried against all six panel types. Every initUiObj overload ignores
  /// null, so only the matching field is set, and a later prefab of the same type replaces an
  /// earlier one.
  /// </summary>
  public override void onCreatedPrefab(AbstractPrefab obj) {
    IGachaUIObject gachaObj = obj as IGachaUIObject;

    if(gachaObj != null) {
      _uiObjects.Add(gachaObj);
    }

    initUiObj(obj as GachaUITopLeftObject);
    initUiObj(obj as GachaUITopObject);
    initUiObj(obj as GachaUITopRightObject);
    initUiObj(obj as GachaUICenterObject);
    initUiObj(obj as GachaResultUITopObject);
    initUiObj(obj as GachaResultUIBottomObject);
  }

  public bool onClickReturnButton() {
    return this.moveToUnionBase();
  }

  /// <summary>
  /// Slides the result panels out and the top panels in, then lets executeResult move the scene
  /// back to IDLE on its next tick.
  /// </summary>
  public bool onClickCloseResultButton() {
    this.frameOutResultObjects();
    this.frameInTopObjects();
    _scene.setResultClose();
    return true;
  }

  // 排出率リスト表示
  public bool onClickRateListButton() {
    // The URL stays empty until addSwitchGachaDispTasks has shown a gacha; false means nothing was
    // opened.
    if (_rateListUrl.Equals(string.Empty)) {
      return false;
    }

    return this.addWebViewTasks(_rateListUrl, string.Empty);
  }
  

  //------------------------------------------------------------
  // 演出
  //------------------------------------------------------------
  public void frameInTopObjects() {
    _centerObject.frameIn();
    _topLeftObject.frameIn();
    _topObject.frameIn();
    _topRightObject.frameIn();
  }

  public void frameOutTopObjects() {
    _centerObject.frameOut();
    _topLeftObject.frameOut();
    _topObject.frameOut();
    _topRightObject.frameOut();
  }

  public void frameInResultObjects() {
    _resultTopPbject.frameIn();
    _resultBottomPbject.frameIn();
  }

  public void frameOutResultObjects() {
    _resultTopPbject.frameOut();
    _resultBottomPbject.frameOut();
  }

  /// <summary>
  /// The list dialog gets selectChara as its callback, so picking a character leads on to the
  /// confirm dialog.
  /// </summary>
  public bool characterListOpen() {
    // ほかのタスクが走っていたら何もしない
    if(!_taskQ.isEmpty) {
      return false;
    }

    // キャラクタリストのウィンドウを出して待つ
    _taskQ.add(new GameMainWaitDialogTask(
      new CharacterSelectDialogParam(SingletonBase<DataManager>.getInstance().player.getMine(), this.selectChara, CharacterSelectDialog.DISPMODE.SELECT)
    ));

    return true;
  }//end - characterListOpen()

  //石購入ダイアログを開く
  public bool dispBillingShopDialog() {

    // ほかのタスクが走っていたら何もしない
    if (!_taskQ.isEmpty) {
      return false;
    }

    ShopDialogParam param = new ShopDialogParam(0, //unionId
                                                    0,  //result
                                                    0, //currentPlayerStatus
                                                    ShopDialog.TYPE.BILLING,
                                                    null); //onClose

    // ショップのウィンドウを出して待つ
    _taskQ.add(new GameMainWaitDialogTask(param));

    return true;
  }//end dispBillingShopDialog()



  /// <summary>
  /// Builds the execute request from the gacha, type and character chosen earlier. _selectChara is
  /// set by the confirm dialog before the effect starts. Always returns true, so entryGachaEffect
  /// always queues the API task.
  /// </summary>
  public bool addGachaExecApiTasks(TaskSystem.Tasks tasks) {
    NetworkApiGachaExecute api = new NetworkApiGachaExecute();
    api.gachaId = _execGachaId;
    api.gachaTypeId = _execGachaTypeId;
    api.selectedCccode = _selectChara.characterCode;

    tasks.Add(new NetworkApiTask(api));

    return true;
  }

  /// <summary>
  /// Turns each result of the executed gacha into a cell. Exchanged results also raise a count and
  /// add their class exchange rate to a total. For example, three results with two exchanged at
  /// rates 10 and 20 give count 2 and value 30, which are passed on as true and 30.
  /// </summary>
  public void initCostumeSelectScroll() {
    GachaDriver gachaDriver =  SingletonBase<DataManager>.getInstance().gacha;
    Dictionary<uint, Gacha> gachas = gachaDriver.getAll();

    var costumes = new List<CostumeSelectScrollCell.Data>();

		MasterAvatarDriver avatarDriver = SingletonBase<DataManager>.getInstance().masterAvatar;

    int exchangeValue = 0;
    int exchangeCnt = 0;

    // Only the gacha whose id matches _execGachaId contributes; every other entry is skipped.
    foreach (KeyValuePair<uint, Gacha> pair in gachas) {
      if (pair.Value.gachaId != _execGachaId) {
        continue; // すばやく探索
      }

      foreach (GachaResult data in pair.Value.results) {
        MasterClass.GRADE grade = (MasterClass.GRADE)data.classGrade;
        uint patternValue = data.pattern;
        costumes.Add(new CostumeSelectScrollCell.Data(
                                data.classId, 
                                (MasterClass.GRADE)(data.classGrade),
                                _selectChara.avatar.gender,
                                patternValue,
                                data.exchanged,
                                0,
                                0
                              )
                    );

        if (!data.exchanged) {
          continue;
        }

        exchangeCnt++;
        
        MasterClass classInfo = avatarDriver.getClass(data.classId, grade, patternValue);

        exchangeValue += classInfo.exchangeRate;
      }
    }

    // ---------------------------------------------------------

    // スクロールビューにデータを格納.
    _resultTopPbject.setResultData(costumes, exchangeCnt > 0, exchangeValue);
  }

  public void setAvatarSkill(MasterClass classInfo) {
    _resultBottomPbject.setAvatarSkill(classInfo);
  }

  //------------------------------------------------------------
  // behaviour
  //------------------------------------------------------------
  // implements IUIManagable
  public override void setButtonState(AbstractMasterUIButtonStateBase data) {}// nop
  public override void setButtonSelectionIcon(AbstractMasterUIButtonStateBase data, Action<CommonSelectionTargetIcon> onEnd) {}// nop

  //------------------------------------------------------------
  // monobehaviour
  //------------------------------------------------------------
  protected override void Start() {
    base.Start();

    Sys.assert(_scene != null, "gacha scene is null.");
  }

  protected override void Update() {
    base.Update();

    _taskQ.execute();
  }

  //------------------------------------------------------------
  // private
  //------------------------------------------------------------
  // キャラクターを選択した
  private bool selectChara(AbstractCharacter selectChara) {
    // Shows a yes/no confirmation naming the character. Only Yes stores the choice, hides the top
    // panels and asks the scene to start the effect. No leaves everything unchanged.
    MasterLocaleDriver mld = DataManager.getInstance().masterLocale;

    var param = new CommonDialogDoubleButtonParam();

    param.titleLabel    = mld.get(LocaleDef.GACHA.USE_CLAENDULA_CONFIRM).msg;
    param.contentLabel  = UIFormat.replaceCharacterName(mld.get(LocaleDef.GACHA.USE_CLAENDULA_EXEC).msg, selectChara.name);
    param.leftButton.label  = mld.get(LocaleDef.COMMON.NO).msg;
    param.rightButton.label = mld.get(LocaleDef.COMMON.YES).msg;

    param.rightButton.callback = () => {
      // キャラクターを選択した
      _selectChara = selectChara;
      // ボタン類を全部引っ込める
      this.frameOutTopObjects();
      // 演出開始
      _scene.startEffect();
    };

    _taskQ.add(new GameMainWaitDialogTask(param));

		return true;
  }

  // ガチャ画面から抜けます
  private bool moveToUnionBase() {
    _scene.moveToUnionBase();
    return true;
  }

  // ガチャボタンの各種設定
  private void initGachaButtons() {

    // 選択したガチャに応じた表示にするので、ボタンの初期化をセットする
    _gachaController = new CategorySelectChoicesController<TYPE>( false, this.selectGacha, null, true);
   
    // 状態を表示する.
    GachaDriver gachaDriver =  SingletonBase<DataManager>.getInstance().gacha;
    // Buttons are filled in the dictionary's enumeration order, stopping at the number of TYPE
    // values or of buttons, whichever is smaller. For example, five gachas with three buttons fill
    // slots 0 to 2, and _dispGachaCnt becomes 3.
    Dictionary<uint, Gacha> gachas = gachaDriver.getAll();
    int idx = 0;
    int buttonMax = _topObject.gachaButtons.Length;

    foreach (KeyValuePair<uint, Gacha> pair in gachas) {
      if (TYPE_LENGTH <= idx || buttonMax <= idx) {
        break;
      }

      OrderChoicesButton button = _topObject.gachaButtons[idx];
      GachaUI.TYPE       type   = (TYPE)idx;
      var        order  = new GachaSelect(pair.Value.name, new EnumBit32<TYPE>(type));

      _gachaController.init(button);
      button.setData(order);
      _datas[idx] = pair.Value;
      ++idx;
    }

    _dispGachaCnt = idx;
    // The gacha buttons are made active only when more than one gacha is shown.
    _topObject.setButtonsActive(_dispGachaCnt > 1);
  }

  // ガチャTypeボタンを押したときの挙動
  private void selectGacha(EnumBit32<TYPE> gacha) {
    // Presses made during tweens or dialogs are dropped, not queued for later.
    if( !isEmptyTask ) {
      return; // ごめんなさい、やっぱりまってて
    }

    //ガチャの表示内容を切り替える
    _centerObject.switchGacha(this.addSwitchGachaDispTasks, gacha);
  }

  // 実行ボタンを押した時の挙動
  private void onClickExecButton(uint gachaTypeId) {
    // The type id is stored before the check because checkPosCost looks it up in the current
    // gacha's type list.
    _execGachaTypeId = gachaTypeId;

    // ここでPOS代チェック
    if (!this.checkPosCost()) {
      return;
    }
    this.characterListOpen();
  }

  // ---------------------------------------------------------
  // 個別のPrefab反映用
  // ---------------------------------------------------------
  private void initUiObj(GachaUITopLeftObject topLeftObject) {
    if(topLeftObject == null) {
      return;
    }

    _topLeftObject = topLeftObject;
  }

  private void initUiObj(GachaUITopObject topObject) {
    if(topObject == null) {
      return;
    }

    _topObject = topObject;
  }

  private void initUiObj(GachaUITopRightObject topRightObject) {
    if(topRightObject == null) {
      return;
    }

    _topRightObject = topRightObject;
  }

  private void initUiObj(GachaUICenterObject centerObject) {
    if(centerObject == null) {
      return;
    }

    _centerObject = centerObject;
  }

  private void initUiObj(GachaResultUITopObject resultTopPbject) {
    if (resultTopPbject == null) {
      return;
    }
    _resultTopPbject = resultTopPbject;
  }

  private void initUiObj(GachaResultUIBottomObject resultBottomPbject) {
    if (resultBottomPbject == null) {
      return;
    }
    _resultBottomPbject = resultBottomPbject;
  }

  //ガチャ表示を切り替えるタスクを追加する
  private bool addSwitchGachaDispTasks(TaskSystem.Tasks tasks, EnumBit32<TYPE> gacha) {
    // 選択されたガチャの情報で表示を更新する
    tasks.Add( new Task(() => {
      // The body runs when the task executes, not when it is queued, so the shown gacha and the
      // exec fields change only then. Every TYPE whose bit is up is applied in turn; a button sets
      // one bit, so one gacha is shown.
      foreach( TYPE type in EnumExtension.Values<TYPE>() ) {
        if( !gacha.isUp(type)) {
          continue;
        }

        // Reads the slot that initGachaButtons filled for this type; buttons are only bound for
        // filled slots.
        int     typeValue   = (int)type;
        Gacha   gachaData   = _datas[typeValue];
        _execGachaId = gachaData.gachaId;
        _currentType = type;

        // １つの共通のガチャ画面で、情報を更新して見せていく
        _topLeftObject.setTitle( gachaData.name ); // 説明文入りのタイトル
        _centerObject.initExecButtons( gachaData.gachaTypes, onClickExecButton ); // ガチャ実行のボタン
        _centerObject.setLabels( gachaData.desc, gachaData.attention, gachaData.subAttention);
        _centerObject.initBannerWindow( gachaData.getAllGachaBanner().ToValueArray() );
        _centerObject.initRecommendBannerWindow( gachaData.getAllGachaRecommendBanner().ToValueArray() );
        // URL_ROOT is prefixed to the gacha's path, and onClickRateListButton later opens the
        // result in a web view dialog.
        _rateListUrl = NetworkConfig.URL_ROOT + gachaData.rateListUrl;   // 排出率リストのURLを取得.

      }
    }) );
    
    return true;
  }

  // pos代と所持エラチ数を確認
  private bool checkPosCost() {
    // Finds the GachaType matching the pressed id in the currently shown gacha; no match fails the
    // assert.
    var gachaType = _datas[(int)_currentType].gachaTypes;
    GachaType selectData = null;
    foreach (GachaType data in gachaType) {
      if(data.gachaTypeId == _execGachaTypeId) {
        selectData = data;
        break;
      }
    }
    Sys.assert(selectData != null, "exec gacha type is null.");

    var player = DataManager.getInstance().player.getMine();
    switch( selectData.consumptionType ) {
    case GachaType.CONSUMPTION_TYPE.POS: // 石なし。石があるか確認し、負ければ警告。
      // When stones fall short, a yes/no dialog is queued whose Yes queues the billing shop.
      // Either way false stops the execute flow before character selection.
      if( player.getStone() < selectData.price ) {
        MasterLocaleDriver mld = DataManager.getInstance().masterLocale;

        var param = new CommonDialogDoubleButtonParam ();

        param.titleLabel    = mld.get (LocaleDef.GACHA.USE_BLUE_STONE_ALT1).msg;
        param.contentLabel  = mld.get (LocaleDef.GACHA.USE_BLUE_STONE_ALT2).msg;
        param.leftButton.label  = mld.get (LocaleDef.COMMON.NO).msg;
        param.rightButton.label = mld.get (LocaleDef.COMMON.YES).msg;
        param.rightButton.callback = () => {
          // 石購入ダイアログを出す
          ShopDialogParam dialogParam2 = new ShopDialogParam(0, //unionId
                                                          0,  //result
                                                          0, //currentPlayerStatus
                                                          ShopDialog.TYPE.BILLING,
                                                          null); //onClose

          _taskQ.add(new GameMainWaitDialogTask(dialogParam2));
        };

        _taskQ.add(new GameMainWaitDialogTask(param));
        return false;
      }
      return true;

    case GachaType.CONSUMPTION_TYPE.ERASER: // エラチなし。エラチがあるか確認し、負ければ警告。
      // The count of item 3001 is compared with the price. When it falls short, only a one-button
      // notice is queued and execution stops.
      if( player.getItemCnt (3001) < selectData.price ) {
        MasterLocaleDriver mld = DataManager.getInstance().masterLocale;
        var param = new CommonDialogSingleButtonParam ();
        param.titleLabel    = mld.get (LocaleDef.GACHA.USE_BLUE_STONE_ALT1).msg;
        param.contentLabel  = mld.get (LocaleDef.GACHA.USE_BLUE_STONE_ALT3).msg;
        param.button.label  = mld.get (LocaleDef.COMMON.CLOSE).msg;

        _taskQ.add(new GameMainWaitDialogTask(param));
        return false;
      }
      return true;

    // Other consumption types pass with no currency check.
    default:
      return true;
    }// enf of switch
  }

  /// <summary>
  /// Like the other dialog openers, returns false without opening anything while any task is
  /// queued.
  /// </summary>
  protected bool addWebViewTasks(string url, string data) {

    if (!_taskQ.isEmpty) {
      return false;
    }

    CommonDialogWebViewParam param = new CommonDialogWebViewParam(url, data);

    _taskQ.add( new GameMainWaitDialogTask(param));

    return true;
  }
}
