/*
 * Shows the ranking board as a row of jukebox stands, one for each ranking present in the last
 * season. Each stand carries the rank-1 character model, a UI icon and a colored effect. A
 * three-state FSM, stepped from Update, waits for effect packs, the UI and two prefabs, builds the
 * character list and moves to page 0; after that it only runs the task queue. Paging queues a
 * camera move whose callbacks build objects around the new page and queue removal of the old ones.
 * Per-ranking objects are tracked by rankingId in three hashtables, which are emptied at scene
 * end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/**
 * ランキングボードシーン
 */
public class RankingBoardScene : GameSceneRoot {

  /** ステート */
  enum STATE {
    /// <summary>
    /// initFsm links START to LOADING, LOADING to IDLE, and IDLE back to itself.
    /// </summary>
    START,
    LOADING,
    IDLE,
  }

  [SerializeField]
  private RankingBoardUI _ui;

  [SerializeField]
  private GameObject _3dRoot;

  /// <summary>
  /// The camera is placed here at scene start; paging later changes only its x.
  /// </summary>
  [SerializeField]
  private Vector3 _cameraPos = CAMERA_POS;

  [SerializeField]
  private Vector3 _cameraRot = CAMERA_ROT;

  /** 一度に表示するキャラクター数 */
  [SerializeField]
  private int _charaDispCnt = 5;

  /** キャラクターのX座標オフセット */
  [SerializeField]
  private float _charaAlignmentOffset = 100.0f;

  /** キャラクターの回転値 */
  [SerializeField]
  private Vector3 _charaRot = CHARA_ROT;

  /** 1秒当たりのカメラ移動量 */
  [SerializeField]
  private float _movingSpeed = 1200.0f;

  /** メダル受取り済みカラー */
  [SerializeField]
  private Color _recievedColor = new Color(1.0f, 0.345f, 0.902f);
  
  /** メダル未受取りカラー */
  [SerializeField]
  private Color _unreceivedColor = new Color(0.212f, 1.0f, 0.643f);
  
  /** 無効状態のカラー */
  [SerializeField]
  private Color _disabledColor = new Color(0.25f, 0.25f, 0.25f);

  /** ボードキャラクター一覧 */
  private List<RankingBoardCharacter> _characters = new List<RankingBoardCharacter>();
  
  /** ランキングパーツ一覧 */
  private Hashtable _icons = new Hashtable();

  /** ボード上のエフェクト一覧 */
  private Hashtable _effects = new Hashtable();

  /** 歴代総選挙筐体一覧 */
  private Hashtable _jukeBoxs = new Hashtable();

  /** 歴代総選挙筐体のプレファブ */
  private GameObject _jukeBoxPrefab;
  
  /// <summary>
  /// Ranking id of the medal the player holds. It is set from inventory in entryStart and after a
  /// successful receive request, and it drives effect colors and the UI callback. It stays 0 until
  /// one of those sets it.
  /// </summary>
  private uint _recievedMedalRankingId;

  private TutorialEventTask _tutorial = new TutorialEventTask();

  private FSMSystem _fsm = new FSMSystem();
  private TaskQueue _taskQ = new TaskQueue();
  private Camera _far3dCamera;
  /// <summary>
  /// Current page index, starting at 0.
  /// </summary>
  private int _curDisp;
  /// <summary>
  /// Incremented together with each _characters.Add, so it bounds character indices and page
  /// counts.
  /// </summary>
  private int _avatarCnt;
  private IHandle _tapCB;

  private IHandle _jukeBoxHandle;

  private IHandle _iconResHandle;

  private GameObject _iconPrefab;

  /// <summary>
  /// Set at scene end so that model-load callbacks arriving later unload their model instead of
  /// attaching it.
  /// </summary>
  private bool _isEndedScene;
  
  /// <summary>
  /// Lets only the first moveToRankersUnionBase call start a transition.
  /// </summary>
  private bool _isMovingScene = false;

  public const float CAMERA_DISTANCE = 1100.0f;
  private static readonly Vector3 CAMERA_POS = new Vector3(200, 100, -1100);
  private static readonly Vector3 CAMERA_ROT = new Vector3(0, 0, 0);
  private static readonly Vector3 CHARA_ROT = new Vector3(0, 170, 0);
  private const float CAMERA_MOVE_OFFSET = 500.0f;
  private const float CHARA_OFFSET = 100.0f;

  public override CameraManager.LAYER listenLayer {
    get { return CameraManager.LAYER.FAR_3D; }
  }

  //=====================================================================================
  /**
    シーン開始のコール
    */
  public override void onSceneStartAfterUiLoaded(AbstractSceneParam param) {
    base.onSceneStartAfterUiLoaded(param);

    // Update calls _fsm.execute every frame, and that drives the states set up here.
    initFsm();

    _far3dCamera = CameraManager.getInstance().getCamera(CameraManager.LAYER.FAR_3D);
    _far3dCamera.transform.position = _cameraPos;
    _far3dCamera.transform.SetEulerAngles(_cameraRot.x, _cameraRot.y, _cameraRot.z);

    // Aspect比が高く、よりワイドな場合はカメラのフィールドを指定することで表示を制御する
    float aspect = (float)Screen.width / Screen.height;
    // At or above MANUAL_ASPECT the viewport keeps full height. On narrower screens it shrinks
    // from the top; for example, an aspect at 0.8 of MANUAL_ASPECT gives a rect covering the
    // bottom 80%.
    float height = Mathf.Min(1.0f, aspect / FixedUIRootScale.MANUAL_ASPECT);
    Rect rect = new Rect(0, 0, 1, height);
    _far3dCamera.rect = rect;

    // This handle is removed in onSceneEnd.
    _tapCB = InputReceiver.getInstance().addCB(InputReceiver.TYPE.SINGLE_TAP, onTap);

    _tutorial.init(this, _ui, _taskQ, true);
  }

  /**
   * シーン破棄
   */
  public override void onSceneEnd() {
    // Set first so that pending loadModel callbacks see the scene has ended.
    _isEndedScene = true;
    _ui.end();

    // Values are cast back from the untyped table, and entries that are null or of another type
    // are skipped.
    foreach (var o in _icons.Values) {
      RankingBoardUIIcon avatar = o as RankingBoardUIIcon;
      if (avatar == null) {
        continue;
      }
      Destroy(avatar.gameObject);
    }
    _icons.Clear();

    foreach (var o in _effects.Values) {
      AbstractEffect effect = o as AbstractEffect;
      if (effect == null) {
        continue;
      }
      Destroy(effect.gameObject);
    }
    _effects.Clear();

    foreach (var o in _jukeBoxs.Values) {
      RankersUnionBaseJukeBox jukeBox = o as RankersUnionBaseJukeBox;
      if (jukeBox == null) {
        continue;
      }
      Destroy(jukeBox.gameObject);
    }
    _jukeBoxs.Clear();

    // unloadModel does nothing for characters whose model never loaded.
    foreach (RankingBoardCharacter chara in _characters) {
      chara.unloadModel();
    }
    _characters.Clear();

    if (_tapCB != null) {
      InputReceiver.getInstance().rmCB(_tapCB);
      _tapCB = null;
    }

    // リソースを破棄
    var resourceManager = ResourceManager.getInstance();
    if (resourceManager == null) {
      // 終了時に失敗することがある
      return;
    }

    if (_jukeBoxHandle != null) {
      resourceManager.unload(_jukeBoxHandle);
      _jukeBoxHandle = null;
    }

    if (_iconResHandle != null) {
      resourceManager.unload(_iconResHandle);
      _iconResHandle = null;
    }

    var effectManager = EffectManager.getInstance();
    // Releases the packs loaded in entryLoading, but only once they report as loaded.
    if (effectManager.isLoadedRankesBasePasks()) {
      effectManager.unloadRankesBasePacks();
    }

    base.onSceneEnd();
  }

  /**
   * 歴代総選挙ベースシーンへ移動する
   */
  public bool moveToRankersUnionBase() {
    // Later calls return false, because the flag is only ever set in this class.
    if (this._isMovingScene) {
      return false;
    }
    this._isMovingScene = true;

    DataManager.getInstance().player.clearRealPlayers();

    SectionManager.SectionParam sectionParam = new SectionManager.SectionParam ();
    NetworkApiRankersUnionBaseEntry api = new NetworkApiRankersUnionBaseEntry ();
    sectionParam.networkApi = api;
    sectionParam.nextSceneName = "RankersUnionBase";
    // Hands the entry request and the target scene name to the section manager.
    SectionManager.getInstance ().moveSection (sectionParam);
    return true;
  }

	/**
	 * 左矢印
	 */
  public bool moveLeft() {
    // Paging is refused while any queued task, such as a camera move or a model load, is still
    // pending, so a new move cannot start during the previous one.
    if (!_taskQ.isEmpty) {
      return false;
    }
    return move(-1);
  }

	/**
	 * 右矢印
	 */
  public bool moveRight() {
    if (!_taskQ.isEmpty) {
      return false;
    }
    return move(1);
  }

  /**
   * メダル受取りタスクを追加する
   */
  public void addReceiveMasterMedalTasks(TaskSystem.Tasks tasks, MasterRanking ranking){
    // The request is only appended to the caller's task list. On success it recolors the board and
    // stores the id, so later model loads and the UI callback see it.
    NetworkApiRankersUnionBaseReceiveMedal api = new NetworkApiRankersUnionBaseReceiveMedal();
    api.ranking = ranking;
    api.successConnectCallback = (NetworkRequest req, NetworkResponse res) => {
      // ボード上の表示を更新する
      changeReceivedRanking(ranking);

      // 受け取った表彰を保持
      _recievedMedalRankingId = ranking.rankingId;
    };
    tasks.Add(new NetworkApiTask(api));
  }

  /**
   * 交換タスクを追加する
   */
  public void addExchangeMasterMedalTasks(TaskSystem.Tasks tasks, MasterRanking ranking){
    // Exchanging uses the same receive request.
    addReceiveMasterMedalTasks(tasks, ranking);
  }

  //=====================================================================================
  /** スタート */
  protected override void Start() {
    base.Start();
    Sys.assert(_ui != null, "ui is null.");
    Sys.assert(_3dRoot != null, "3dRoot is null.");
  }
  
  /** アップデート */
  protected override void Update() {
    base.Update();
    _fsm.execute();
  }

  //=====================================================================================
  /**
   * FSMの初期化
   */
  private void initFsm() {
    // Each entry names the state that fsm.next() moves to.
    _fsm.init<STATE>(new Dictionary<STATE, FSMSystem.LinkedState<STATE>>() {
      { STATE.START, new FSMSystem.LinkedState<STATE>(new FSMState(entryStart, executeStart, exitStart), STATE.LOADING) },
      { STATE.LOADING, new FSMSystem.LinkedState<STATE>(new FSMState(entryLoading, executeLoading, exitLoading), STATE.IDLE) },
      { STATE.IDLE, new FSMSystem.LinkedState<STATE>(new FSMState(entryIdle, executeIdle, exitIdle), STATE.IDLE) },
    });
  }

  /**
   * STATE.STARTのエントリ
   */
  private void entryStart(FSMSystem fsm) {
    SoundManager.getInstance().replaceBGM( SoundDef.BGM.BGM_MENU_10 );

    // 受取り済みかの確認
    Dictionary<uint, AbstractItem> items = DataManager.getInstance().player.getMine().getItems();
    // If several medal items have a positive count, the last one enumerated wins.
    foreach (AbstractItem item in items.Values) {
      if (item.m.effectType != MasterItem.EFFECT_TYPE.MASTER_MEDAL) {
        continue;
      }

      ItemMasterMedal medal = item as ItemMasterMedal;
      if (medal == null) {
        continue;
      }

      if (medal.count <= 0) {
        continue;
      }

      _recievedMedalRankingId = medal.effectRankingId;
    }
  }

  /**
   * STATE.STARTのエグゼキュート
   */
  private FSMSystem.ACTION executeStart(FSMSystem fsm) {
    // START advances on its first execute.
    fsm.next();
    return FSMSystem.ACTION.PROCESSED;
  }

  /**
   * STATE.STARTのエグジット
   */
  private void exitStart(FSMSystem fsm) {
  }

  /**
   * STATE.LOADINGのエントリ
   */
  private void entryLoading(FSMSystem fsm) {
    // 歴代総選挙エフェクト用素材のロード
    EffectManager.getInstance().loadRankesBasePacks();

    // The callback reads the field each time it is called, so the UI sees ids stored after a
    // receive.
    _ui.init(delegate() {
      // コールバック
      return _recievedMedalRankingId;
    });

    var resourceManager = ResourceManager.getInstance();
    // Both prefabs load asynchronously. Their callbacks store the prefabs, which executeLoading
    // polls for.
    _jukeBoxHandle = resourceManager.loadAsync<GameObject>(
      PathDef.TYPE.Common_Parts,
      "jukebox_001",
      (GameObject prefab) => {
        Sys.assert(prefab != null, "Load failed prefab");
        _jukeBoxPrefab = prefab;
        Sys.assert(_jukeBoxHandle != null, "failed get component");
      },
      ResourceManager.IMPORTANCE.HIGH
    );
    _iconResHandle = resourceManager.loadAsync<GameObject>(
      PathDef.PACK_TYPE.Rankings,
      "RankingBoardUIIcon",
      delegate(GameObject iconPrefab) {
        Sys.assert(iconPrefab != null, "Load failed prefab");
        _iconPrefab = iconPrefab;
        Sys.assert(_jukeBoxHandle != null, "failed get component");
      },
      ResourceManager.IMPORTANCE.HIGH
    );
  }

  /**
   * STATE.LOADINGのエグゼキュート
   */
  private FSMSystem.ACTION executeLoading(FSMSystem fsm) {
    // The queue keeps running while loading. The state advances only once effect packs, UI, both
    // prefabs and an empty queue are all ready.
    _taskQ.execute();

    if (!EffectManager.getInstance().isLoadedRankesBasePasks()) {
      return FSMSystem.ACTION.NOT_PROCESSED;
    }

    if (!_ui.isLoaded) {
      return FSMSystem.ACTION.NOT_PROCESSED;
    }
    if (_jukeBoxPrefab == null) {
      return FSMSystem.ACTION.NOT_PROCESSED;
    }
    if (_iconPrefab == null) {
      return FSMSystem.ACTION.NOT_PROCESSED;
    }

    if (!_taskQ.isEmpty) {
      return FSMSystem.ACTION.NOT_PROCESSED;
    }

    fsm.next();
    return FSMSystem.ACTION.PROCESSED;
  }

  /**
   * STATE.LOADINGのエグジット
   */
  private void exitLoading(FSMSystem fsm) {
    DataManager dm = DataManager.getInstance();
    Player player = dm.player.getMine();

    // ボタンの表示を変更
    uint uiState = player.playerUIState.getUIState(_ui.uiType);
    _ui.setButtonState(uiState);

    // Must run before move(0), because move bounds pages by _avatarCnt. With zero characters,
    // (0-1)/5+1 is 1 page, and createModel's range is empty.
    createCharacters();

    // 初期位置に移動する
    move(0);

    _tutorial.addTiming(TutorialDef.LOCATION.Rankers_Union_Board, TutorialDef.TIMING.Location_Change);
    SectionManager.getInstance().openSection();
  }

  /**
   * STATE.IDLEのエントリ
   */
  private void entryIdle(FSMSystem fsm) {
  }

  /**
   * STATE.IDLEのエグゼキュート
   */
  private FSMSystem.ACTION executeIdle(FSMSystem fsm) {
    // IDLE never advances; it only runs queued moves and model loads.
    _taskQ.execute();
    return FSMSystem.ACTION.NOT_PROCESSED;
  }

  /**
   * STATE.IDLEのエグジット
   */
  private void exitIdle(FSMSystem fsm) {
  }

  /**
   * 選挙キャラクターを生成する
   */
  private void createCharacters() {
    RankingDriver ranking = DataManager.getInstance().ranking;
    PlayerDriver playerDriver = DataManager.getInstance().player;
    // Master rankings are walked in display order, and only those present in the last season get
    // an entry.
    foreach (MasterRanking masterRanking in DataManager.getInstance().masterRanking.getAllSortedDispId()) {
      RankingSeason season = ranking.getLastSeason();
      if (!season.isExistRanking(masterRanking.rankingId)) {
        continue;
      }

      Ranking r = season.getRanking(masterRanking.rankingId);
      Ranking.Rank rank = r.getRank(1);
      AbstractCharacter chara = null;
      // With no rank-1 entry the character stays null, and loadModel then reports a null
      // transform.
      if (rank != null) {
        string code = rank.characterCode;
        chara = playerDriver.get(code).findCharacterByCode(code);
      }
      RankingBoardCharacter rbChara = new RankingBoardCharacter(chara, masterRanking);
      _characters.Add(rbChara);
      ++_avatarCnt;
    }
  }

  /**
   * 3Dモデルの作成
   */
  private void createModel(int curDisp) {
    // 作成対象
    int begin = Mathf.Max(curDisp - 1, 0);
    // curDisp here is a character index. The range adds one neighbour on each side, end exclusive.
    // For example, index 5 with 5 per page and 12 characters gives indices 4..10.
    int end = Mathf.Min(curDisp + _charaDispCnt + 1, _avatarCnt);
    
    var player = DataManager.getInstance().player.getMine();
    for (int i = begin; i < end; ++i) {
      var rankingBoardCharacter = _characters [i];
      
      // モデルの表示
      Vector3 pos = new Vector3(i * _charaAlignmentOffset, 0, 0);
      
      MasterRanking masterRanking = rankingBoardCharacter.ranking;
      uint rankingId = masterRanking.rankingId;
      
      bool isEnd = false;
      GameObject go = Instantiate(_jukeBoxPrefab) as GameObject;
      RankersUnionBaseJukeBox jukeBox = go.GetComponent<RankersUnionBaseJukeBox>();
      jukeBox.init(masterRanking);
      go.transform.parent = _3dRoot.transform;
      go.transform.localPosition = pos;
      go.transform.localRotation = Quaternion.Euler(_charaRot);
      go.SetLayerRecursively(_3dRoot.gameObject.layer);
      // A stand left over for this ranking from an earlier page visit is destroyed before the new
      // one is stored, so each ranking keeps one entry.
      if (_jukeBoxs.ContainsKey(rankingId)) {
        RankersUnionBaseJukeBox tmpJukeBox = _jukeBoxs[rankingId] as RankersUnionBaseJukeBox;
        if (tmpJukeBox != null) {
          Destroy(tmpJukeBox.gameObject);
        }
        _jukeBoxs.Remove(rankingId);
      }
      _jukeBoxs.Add(rankingId, jukeBox);
      
      // ランキングパーツの表示
      RankingBoardUIIcon icon = _ui.createIcon(rankingBoardCharacter, go, _iconPrefab);
      // The loading indicator stays on until this character's model callback runs.
      icon.loadingDispCtrl(true);
      if (_icons.ContainsKey(rankingId)) {
        RankingBoardUIIcon tmpIcon = _icons[rankingId] as RankingBoardUIIcon;
        if (tmpIcon != null) {
          Destroy(tmpIcon.gameObject);
        }
        _icons.Remove(rankingId);
      }
      _icons.Add(rankingId, icon);
      
      // モデルとエフェクトの作成
      _taskQ.add(
        new Task(
          delegate() {
            // rankingBoardCharacter, icon and go are declared inside the loop body, so each queued
            // task keeps its own.
            rankingBoardCharacter.loadModel(delegate(RankingBoardCharacter chara, Transform model) {
              if (_isEndedScene) {
                rankingBoardCharacter.unloadModel();
                return;
              }
              
              icon.loadingDispCtrl(false);
              
              // A null model means there is no character. The effect and parenting are skipped,
              // but the indicator is still hidden and the task still finishes.
              if (model != null) {
                EffectManager em = EffectManager.getInstance();
                IHandle h = em.emitByName(
                  PathDef.PACK_TYPE.RankersBase_RES_EFFECT, 
                  "ef_b_champion_screen/ef_b_champion_screen", 
                  go.transform);
                AbstractEffect effect = em.getEffect(h);
                effect.transform.SetParentKeepingLocalWithoutLayer(go.transform);
                
                // Received rankings use _recievedColor. Others use _disabledColor when the player
                // cannot receive medals, and _unreceivedColor otherwise.
                bool didRecieve = _recievedMedalRankingId == chara.ranking.rankingId;
                Color color = _unreceivedColor;
                if( ! player.isEnabledMedalReceive ){
                  // 受け取り不可能なら全部不活性色
                  color = didRecieve ? _recievedColor : _disabledColor;
                }else{
                  // 受け取り可能なら受取り済み/未受取り色
                  color = didRecieve ? _recievedColor : _unreceivedColor;
                }
                effect.setColor(color);
                
                // モデル作成後にエフェクト追加（左右移動で再作成されるタイミングで一時的に２コできることがある。）
                if (_effects.ContainsKey(rankingId)) {
                  AbstractEffect eff = _effects[rankingId] as AbstractEffect;
                  if (eff != null) {
                    Destroy(eff.gameObject);
                  }
                  _effects.Remove(rankingId);
                }
                _effects.Add(rankingId, effect);

                // The model is parented under its jukebox, keeping its local transform.
                model.transform.SetParentKeepingLocalWithoutLayer(go.transform);
              }
              
              isEnd = true;
            });
          },
          delegate() {
            // Polled by the queue; the task finishes once the load callback has run.
            return isEnd ? TaskSystem.RESULT.FINISHED : TaskSystem.RESULT.CONTINUE;
          }
        )
      );
    }
  }

  /**
   * 3Dモデルの削除
   */
  private void deleteModel(int prevDisp, int curDisp) {
    // 作成対象
    int diff = curDisp - prevDisp;
    // move(0) at startup gives a diff of 0, so nothing is removed.
    if (diff == 0) {
      return;
    }
    
    _taskQ.add(
      new Task(
        delegate() {
          // 右向き左向きでどっちにあるモデルを削除するか変わる
          bool rightMove = diff < 0;
          
          int beginOfst = 1;
          int endOfst = 1;
          if (!rightMove) {
            beginOfst = -1;
            endOfst = -1;
          }
          // Example with 5 per page and 20 characters. Going forward from index 0 to 5 clears
          // 0..3, while createModel built 4..10. Going back from 5 to 0 clears 6..10, while
          // createModel built 0..5.
          int begin = Mathf.Max(prevDisp + beginOfst, 0);
          int end = Mathf.Min(prevDisp + _charaDispCnt + endOfst, _avatarCnt - 1);
          for (int i = begin; i < end; ++i) {
            RankingBoardCharacter chara = _characters[i];
            chara.destroyModel();
            chara.unloadModel();
            
            // Each ranking's jukebox, effect and icon are looked up by rankingId and removed if
            // present.
            uint rankingId = chara.ranking.rankingId;
            
            // Jukebox除去
            if (_jukeBoxs.ContainsKey(rankingId)) {
              RankersUnionBaseJukeBox tmpJukeBox = _jukeBoxs[rankingId] as RankersUnionBaseJukeBox;
              Destroy(tmpJukeBox.gameObject);
              _jukeBoxs.Remove(rankingId);
            }
            
            // エフェクトの除去
            if (_effects.ContainsKey(rankingId)) {
              AbstractEffect tmpEffect = _effects[rankingId] as AbstractEffect;
              Destroy(tmpEffect.gameObject);
              _effects.Remove(rankingId);
            }
            
            // アイコンの除去
            if (_icons.ContainsKey(rankingId)) {
              RankingBoardUIIcon icon = _icons[rankingId] as RankingBoardUIIcon;
              Destroy(icon.gameObject);
              _icons.Remove(rankingId);
            }
          }
        },
        null
      )
    );
  }

  //=====================================================================================
  bool move(int moveOffset) {
    int disp = _curDisp + moveOffset;
    // Page count is (_avatarCnt-1)/_charaDispCnt+1; for example, 12 characters at 5 per page give
    // pages 0..2.
    if (disp < 0 || disp >= (_avatarCnt - 1) / _charaDispCnt + 1) {
      return false;
    }

    int prevDisp = _curDisp;
    _curDisp = disp;

    // カメラの移動
    Vector3 camPos = _far3dCamera.transform.position;
    // For example, page 1 with offset 100, 5 per page and base x 200 puts the camera at x 700.
    camPos.x = _curDisp * _charaAlignmentOffset * _charaDispCnt + _cameraPos.x;
    int prevDispAvatar = prevDisp * _charaDispCnt;
    int curDispAvatar = _curDisp * _charaDispCnt;

    // The move task carries two callbacks: one builds models around the new page, and the other
    // queues removal of the old page and refreshes the arrows.
    _taskQ.add(
      new GameMainEntityMoveTask(
        _far3dCamera.gameObject,
        new List<Vector3>() { camPos },
        _movingSpeed,
        0,
        delegate() {
          createModel(curDispAvatar);
        },
        delegate() {
          deleteModel(prevDispAvatar, curDispAvatar);
          // The left arrow shows except on page 0, and the right arrow shows except on the last
          // page.
          _ui.setButtonDisp(_curDisp != 0, _curDisp != (_avatarCnt - 1) / _charaDispCnt);
        }
      )
    );
    return true;
  }
  
  void onTap(object obj) {
    InputReceiver.TouchArg tArg = obj as InputReceiver.TouchArg;
    UICamera.MouseOrTouch touch = tArg.touch;
    
    _characters.ForEach(
      delegate(RankingBoardCharacter character) {
        // Hit判定
        Collider col = character.collider;
        // Characters without a loaded model have no collider and cannot be tapped.
        if (col == null) {
          return;
        };
        
        // Every character whose collider is hit gets the click.
        if (InputReceiver.isHit(touch, col, _far3dCamera)) {
          // キャラクタータップ
          _ui.onClickCharacter(character);
        }
      }
    );
  }
  
  void changeReceivedRanking(MasterRanking ranking) {
    Action<RankingBoardCharacter> check = delegate(RankingBoardCharacter unit) {
      uint rankingId = unit.ranking.rankingId;
      // Only the just-received ranking counts as received. Every other loaded effect is set to
      // _disabledColor.
      bool recieved = rankingId == ranking.rankingId;
      // Only rankings whose icon and jukebox currently exist, meaning those around the visible
      // page, get their icon refreshed.
      if (_icons.ContainsKey(rankingId) && _jukeBoxs.ContainsKey(rankingId)) {
        RankingBoardUIIcon icon = _icons[rankingId] as RankingBoardUIIcon;
        RankersUnionBaseJukeBox jbox = _jukeBoxs[rankingId] as RankersUnionBaseJukeBox;
        icon.init(unit.character, jbox.gameObject, recieved);
      }
      if (_effects.ContainsKey(rankingId)) {
        AbstractEffect effect = _effects[rankingId] as AbstractEffect;
        effect.setColor(recieved ? _recievedColor : _disabledColor);
      }
    };
    
    foreach (RankingBoardCharacter unit in _characters) {
      check(unit);
    }
  }
}  // class RankingBoardScene
