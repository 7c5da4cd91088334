/*
 * Base for UI screens that owns their resources and tutorial highlight icons. init starts loading
 * the shared selection-icon prefab and the optional PrefabLoader. Start separately loads every
 * configured UI prefab in parallel, then a coroutine instantiates each under its attach object,
 * hands it its parameter and calls onCreatedPrefab. isLoaded reports ready only when the base, the
 * loader and, after init, the icon prefab are done; end releases handles and destroys what was
 * created. Button state and selection icons come from master data looked up by uiType and an id,
 * and icons are tracked in _tutorialDisps until clearTargetPointIcons closes them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static TaskSystem;

/// <summary>
/// UIパーツ/エレメント管理
/// </summary>
public abstract class AbstractUIRoot : AbstractPrefab
{
    //! @brief 選択枝アイコン名称
    private const string SELECTION_ICON_NAME = "CommonSelectionTargetIcon";
    //! @brief チュートリアル指示アイコン名称
    private const string TUTORIAL_HAND_ICON_NAME = "IconTutorialHand";

    /// <summary>
    /// 生成するprefab: ロードするパス、付ける親、生成後に渡すパラメータ
    /// </summary>
    [Serializable]
    public class PrefabCreateParam
    {
        /// <summary>
        /// Resource path; loadUiResources uses it both as the load path and as the key into
        /// _uiResourceHdls, so entries that share a path share one recorded handle.
        /// </summary>
        [SerializeField]
        private string _path = string.Empty;
        /// <summary>
        /// Parent for the instantiated prefab; _onLoadedUiResources dereferences it for every entry
        /// whose prefab instantiates, so such entries need it set.
        /// </summary>
        [SerializeField]
        private GameObject _attachGo = null;
        /// <summary>
        /// Passed to the created part's setParam only after every part of the batch has been
        /// instantiated.
        /// </summary>
        [SerializeField]
        private AbstractPrefabParam _prefabParam = null;

        public string path { get { return _path; } }
        public GameObject attachGo { get { return _attachGo; } }
        public AbstractPrefabParam prefabParam { get { return _prefabParam; } }
    }

    /// <summary>
    /// ボタン操作用I/F
    /// </summary>
    /// <typeparam name="E">ボタンキー</typeparam>
    protected interface IButton<E>
        where E : struct, IComparable, IFormattable, IConvertible
    {
        /// <summary>
        /// ボタンキー
        /// </summary>
        E key { get ; }
        /// <summary>
        /// ボタン
        /// </summary>
        UIButtonCustom button { get ; }
    }


    // インスペクタ参照
    [SerializeField]
    private PrefabLoader _prefabLoader;             //!< prefab読込
    /// <summary>
    /// Each entry is loaded in Start and instantiated once all loads have finished; a null entry
    /// stops the instantiation coroutine at that point.
    /// </summary>
    [SerializeField]
    private PrefabCreateParam[] _prefabCreateParams;//!< ロードするprefabパラメータ
    /// <summary>
    /// Transforms whose name ends in a numeric id after the last '_' are matched by
    /// setTargetPointIcon(uint); setTargetPoints appends to this array.
    /// </summary>
    [SerializeField]
    private Transform[] _targetPoints;              //!< 個別生成の情報指定
    /// <summary>
    /// Supplies the nine anchors and the panel used by the string overload of setTargetPointIcon;
    /// Start asserts it is assigned.
    /// </summary>
    [SerializeField]
    private CommonUIAnchorPoint _anchorPoints;      //!< アンカー基準

    /// <summary>
    /// Set only at the very end of the instantiation coroutine, after every onCreatedPrefab call.
    /// </summary>
    private bool _isLoadedUiResources = false;  //!< リソースロード済みフラグ. true:済. false:未.
    /// <summary>
    /// Filled by the load callbacks in loadUiResources, read by getPrefab and released in end.
    /// </summary>
    private Dictionary<string, IHandle> _uiResourceHdls = new Dictionary<string, IHandle>();    //!< Resourceハンドル. key:UI用リソースパス名.

    /// <summary>
    /// Null until loadPrefab starts the async load; instantiateTargetIcon returns null while it is
    /// null, so no icons can be made before init.
    /// </summary>
    private IHandle _tutorialDispHdl = null;       //!< チュートリアル(選択枝)表示系リソースハンドル.
    /// <summary>
    /// Also set true at once when no async load is started, so isLoaded does not wait on it in that
    /// case.
    /// </summary>
    private bool _isLoadedTutorialDisp = false;    //!< チュートリアル(選択枝)表示系ロード済みフラグ. true:済. false:未.
    /// <summary>
    /// Gates the icon check in isLoaded, so before init that check is skipped.
    /// </summary>
    private bool _isInitialized = false;           //!< 初期化済みフラグ. true:済. false:未.

    /// <summary>
    /// Every instantiated UI part; end destroys and clears them.
    /// </summary>
    private List<GameObject> _createdGos = new List<GameObject>();  //!< 生成したゲームオブジェクト.

    /// <summary>
    /// ボタン状態取得種別.
    /// </summary>
    public abstract AbstractMasterUIButtonStateBase.TYPE uiType { get; }

    /// <summary>
    /// UIボタン状態を操作します.
    /// </summary>
    /// <param name="data">ボタン状態データ</param>
    public abstract void setButtonState(AbstractMasterUIButtonStateBase data);

    /// <summary>
    /// UIボタンに枠アイコンを設定します.
    /// </summary>
    /// <param name="data">ボタン状態データ</param>
    /// <param name="onEnd">IconObj読込終了コールバック</param>
    public abstract void setButtonSelectionIcon(AbstractMasterUIButtonStateBase data, Action<CommonSelectionTargetIcon> onEnd);

    /// <summary>
    /// Icons kept here are closed by clearTargetPointIcons; icons handed to an onCreated or
    /// onLoaded callback are not added and stay with the caller to close.
    /// </summary>
    protected List<ITutorialDisp> _tutorialDisps = new List<ITutorialDisp>();   //!< 選択枝リスト

    /// <summary>
    /// リソースロード済みフラグ. true:済. false:未.
    /// </summary>
    public bool isLoadedUiResources { get { return _isLoadedUiResources; } }

    /// <summary>
    /// ロード済みフラグ. true:準備済. false:未. @Override AbstractPrefab.
    /// </summary>
    public override bool isLoaded
    {
        get
        {
            if(base.isLoaded == false)
            {
                return false;
            }
            
            if(_prefabLoader != null && _prefabLoader.isLoaded == false)
            {
                return false;
            }

            // The icon prefab only counts once init has run: before init this passes although
            // nothing is loaded; after init it blocks until the async load callback sets the flag.
            if (false != _isInitialized && _isLoadedTutorialDisp == false)
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// 初期化.
    /// </summary>
    public override void init()
    {
        // 初期化.
        _isInitialized = true;

        // Resourceロード開始.
        loadPrefab();
    }

    /// <summary>
    /// 終了.
    /// </summary>
    public override void end()
    {
        // resource unload.
        unloadPrefab();

        // 生成obj delete.
        foreach (GameObject created in _createdGos)
        {
            // Parts already destroyed elsewhere compare equal to null under Unity's overloaded ==,
            // so they are skipped.
            if (created == null)
            {
                continue;
            }
            GameObject.Destroy(created);
        }
        _createdGos.Clear();

        // UIリソースの開放.
        ResourceManager rm = SingletonBaseWithGameObject<ResourceManager>.getInstance();
        // Without a ResourceManager the method returns here, leaving _uiResourceHdls,
        // _isInitialized and _isLoadedTutorialDisp as they were.
        if (rm == null)
        {
            return;
        }

        foreach(KeyValuePair<string, IHandle> hdls in _uiResourceHdls)
        {
            rm.unload(hdls.Value);
        }
        _uiResourceHdls.Clear();
        // Resetting both flags puts isLoaded's icon check back in its pre-init state, so a later
        // init starts over.
        _isInitialized = false;
        _isLoadedTutorialDisp = false;
    }

    /// <summary>
    /// 説明ダイアログを開く.
    /// </summary>
    public virtual bool dispInfoDialog()
    {
        return false;
    }

    /// <summary>
    /// アイテムダイアログを開く.
    /// </summary>
    public virtual bool dispItemDialog(EnumBit32<MasterItem.EFFECT_TYPE> dispEffectTypes = null)
    {
        return false;
    }

    /// <summary>
    /// UIボタン表示状態を操作します.
    /// @tips id-subId形式にも対応.<br/>
    /// </summary>
    /// <param name="id">ボタンID</param>
    public void setButtonState(uint id)
    {
        // Looks up the state for this screen's uiType and the id in master data, then lets the
        // derived override apply it.
        MasterUIControllDriver masterUi = SingletonBase<DataManager>.getInstance().masterUiControll;
        setButtonState(masterUi.getUiButtonState(uiType, id));
    }
    /// <summary>
    /// UIボタンに選択枠アイコンを表示します.
    /// @tips id-subId形式にも対応.<br/>
    /// </summary>
    /// <param name="id">ボタンID</param>
    /// <param name="onEnd">CommonSelectionTargetIcon Object取得コールバック</param>
    public void setButtonSelectionIcon(uint id, Action<CommonSelectionTargetIcon> onEnd)
    {
        MasterUIControllDriver masterUi = SingletonBase<DataManager>.getInstance().masterUiControll;
        setButtonSelectionIcon(masterUi.getUiButtonState(uiType, id), onEnd);
    }
    /// <summary>
    /// id-subId形式に対応.
    /// </summary>
    public void addSetButtonSelectionIconTasks(TaskSystem.Tasks dst, uint id, Action<CommonSelectionTargetIcon> onEnd)
    {
        Sys.assert(onEnd != null, "addIcons is null.");

        AbstractMasterUIButtonStateBase data = SingletonBase<DataManager>.getInstance().masterUiControll.getUiButtonState(uiType, id);
        Sys.assert(data != null, "data is null.");

        // endCount is captured by both lambdas: each onEnd call raises it, and the task ends once
        // it reaches data.enabledCount. Example: enabledCount 3 ends on the first update after the
        // third icon callback; enabledCount 0 ends on the first update even if no icon was made.
        int endCount = 0;
        int enabledCount = data.enabledCount;

        // Only queues the task; the icons are requested when the task system runs its init step,
        // not here.
        dst.Add(new Task(
            // Init.
            () =>
            {
                // アイコン表示.
                setButtonSelectionIcon(data,
                    (CommonSelectionTargetIcon icon) =>
                    {
                        onEnd(icon);
                        ++endCount;
                    });
            },
            // Update.
            () =>
            {
                return (endCount >= enabledCount) ? RESULT.ENDED : RESULT.CONTINUE;
            },
            // End.
            null));
    }

    /// <summary>
    /// ターゲットのポイント情報を更新する
    /// </summary>
    public void setTargetPoints(Transform[] points)
    {
        if (points == null)
        {
            return;
        }

        // Existing points are kept and the non-null new ones are appended after them; duplicates
        // are not filtered.
        List<Transform> targets = new List<Transform>(_targetPoints);
        foreach (Transform t in points)
        {
            if (t == null)
            {
                continue;
            }
            targets.Add(t);
        }
        _targetPoints = targets.ToArray();
    }

    /// <summary>
    /// ターゲットのポイント情報からID指定で、ターゲティング生成を行う
    /// </summary>
    public void setTargetPointIcon(uint id, Action<ITutorialDisp> onCreated)
    {
        if (_targetPoints == null)
        {
            return;
        }

        foreach (Transform i in _targetPoints)
        {
            Transform t = i;
            // The id is the text after the last underscore: "Point_12" yields 12, a name with no
            // underscore is parsed whole, and names whose tail is not a uint are skipped.
            string[] split = t.name.Split('_');
            if (split.Length <= 0)
            {
                continue;
            }
            string idStr = split[split.Length - 1];
            uint stayId = 0;
            if(false == uint.TryParse(idStr, out stayId))
            {
                continue;
            }
            // Every point matching the id gets its own icon, so several points with the same
            // number produce several icons.
            if (id != stayId)
            {
                continue;
            }
            // 対象が見つかったら表示アイコンを作成する
            CommonSelectionTargetIcon obj = instantiateTargetIcon();
            // Null while the icon prefab is not loaded; nothing is shown for this point then.
            if (obj == null)
            {
                continue;
            }
            // The icon is attached to the point's transform, then either given to onCreated or
            // tracked in _tutorialDisps for clearTargetPointIcons.
            obj.init(t);
            // 非同期に呼ばれる可能性があるので使い分け
            if (onCreated != null)
            {
                onCreated(obj);
            }
            else
            {
                _tutorialDisps.Add(obj);
            }
        }
    }

    /// <summary>
    /// ターゲットのポイント情報から個別指定で、ターゲティング生成を行う
    /// </summary>
    public virtual void setTargetPointIcon(string targetPoint, string value1, string value2)
    {
        // The icon is created before the keyword and values are checked.
        CommonSelectionTargetIcon obj = instantiateTargetIcon();
        if (obj == null)
        {
            return;
        }

        // マスタ値の取得
        Vector3 pos = Vector3.zero;
        Vector3 rot = Vector3.zero;
        Vector3 scale = Vector3.zero;
        // value1 holds nine '$'-separated numbers for position, rotation and scale; see
        // getTargetPointIconLocation.
        getTargetPointIconLocation(value1, out pos, out rot, out scale);

        // どこをアンカーにするか確定する
        Transform parent = null;
        // targetPoint must be one of these nine exact, case-sensitive keywords; anything else
        // leaves parent null and trips the assert below.
        switch(targetPoint)
        {
            case "TopLeft":
                parent = _anchorPoints.topLeftAnchor;
                break;
            case "TopCenter":
                parent = _anchorPoints.topCenterAnchor;
                break;
            case "TopRight":
                parent = _anchorPoints.topRightAnchor;
                break;
            case "MiddleLeft":
                parent = _anchorPoints.middleLeftAnchor;
                break;
            case "MiddleCenter":
                parent = _anchorPoints.middleCenterAnchor;
                break;
            case "MiddleRight":
                parent = _anchorPoints.middleRightAnchor;
                break;
            case "BottomLeft":
                parent = _anchorPoints.bottomLeftAnchor;
                break;
            case "BottomCenter":
                parent = _anchorPoints.bottomCenterAnchor;
                break;
            case "BottomRight":
                parent = _anchorPoints.bottomRightAnchor;
                break;
        }
        Sys.assert(parent != null, "unknown parent keyword");

        // レイヤー等の反映
        if (string.IsNullOrEmpty(value2) == false)
        {
            // value2 is "layer$depth", each part optional: "5$10" puts the whole panel hierarchy
            // on layer 5 and sets panel depth 10, "5" changes only the layer, and a part that is
            // not an int is ignored. Both changes apply to the shared panel, not just this icon.
            string[] str = value2.Split('$');
            if (0 < str.Length)
            {
                int layer = 0;
                if (true == int.TryParse(str[0], out layer))
                {
                    _anchorPoints.panel.gameObject.SetLayerRecursively(layer);
                }
            }
            if (1 < str.Length)
            {
                int depth = 0;
                if (true == int.TryParse(str[1], out depth))
                {
                    _anchorPoints.panel.depth = depth;
                }
            }
        }

        // 生成したアイコンを設定する
        obj.init(parent);
        // setTransform follows init; when value1 has fewer than nine fields the scale passed here
        // is zero.
        obj.setTransform(pos, rot, scale);

        // コレクションに追いやっていく
        _tutorialDisps.Add(obj);
    }

    /// <summary>
    /// ターゲットのポイント情報からの生成を全て削除する
    /// </summary>
    public void clearTargetPointIcons()
    {
        // Closes and forgets every tracked icon; icons given to callbacks are not touched.
        foreach(ITutorialDisp i in _tutorialDisps)
        {
            i.close();
        }
        _tutorialDisps.Clear();
    }

    /// <summary>
    /// 初期化.
    /// </summary>
    protected virtual void Start()
    {
        // UI用リソースロード処理.
        loadUiResources();

        Sys.assert(_anchorPoints != null, "anchorPoints is null.");
    }

    /// <summary>
    /// 更新.
    /// </summary>
    protected virtual void Update()
    {
    }

    /// <summary>
    /// 破棄.
    /// </summary>
    protected virtual void OnDestroy()
    {
    }

    /// <summary>
    /// Shorthand that fixes T and U to the base state type and the button interface.
    /// </summary>
    protected void setButtonState<E>(AbstractMasterUIButtonState<E> state, IButton<E>[] buttons)
        where E : struct, IComparable, IFormattable, IConvertible
    {
        setButtonState<E, AbstractMasterUIButtonState<E>, IButton<E>>(state, buttons);
    }

    /// <summary>
    /// ボタンごとにユーザー状態を反映させます.
    /// 
    /// 使用例として派生クラスに以下のようにラップして利用します.
    /// protected void XXX_XXXUi.setButtonState(XXX_XXXUiButtonState状態, XXX_XXXUI.XXX_XXXButton[] ボタン群)
    /// {
    ///     setButtonState<XXX_XXXUI.XXX_XXXButton, XXX_XXXUiButtonState, XXX_XXXUI.XXX_XXXButton>(状態, ボタン群);
    /// }
    /// </summary>
    /// <typeparam name="E">ボタン種別</typeparam>
    /// <typeparam name="T">状態種別</typeparam>
    /// <typeparam name="U">ボタン種別</typeparam>
    /// <param name="state">状態参照</param>
    /// <param name="button">ボタン群参照</param>
    protected void setButtonState<E, T, U>(T state, U[] buttons)
        where E : struct, IComparable, IFormattable, IConvertible
        where T : AbstractMasterUIButtonState<E>
        where U : AbstractUIRoot.IButton<E>
    {
        // A null buttons array returns without change, and null entries are skipped below.
        Sys.assert(state != null, "button status is null.");
        if (buttons == null)
        {
            return;
        }
        foreach (U button in buttons)
        {
            if (button == null)
            {
                continue;
            }
            AbstractMasterUIButtonStateBase.STATE stay = state.getState(button.key);

            // DELETE leaves the button entirely untouched: neither its enabled flag nor its active
            // state changes.
            if (stay == AbstractMasterUIButtonStateBase.STATE.DELETE)
            {
                continue;
            }

            // Only ENABLED makes the button clickable. isDisplayable is true only for INVISIBLE;
            // the toggle below runs when activeSelf equals it and sets the opposite, so INVISIBLE
            // buttons end inactive and every other non-DELETE state ends active. Example: an
            // inactive button in state ENABLED has isDisplayable false, equal to activeSelf, so it
            // is set active.
            bool isEnabled = (stay == AbstractMasterUIButtonStateBase.STATE.ENABLED);
            bool isDisplayable = (stay == AbstractMasterUIButtonStateBase.STATE.INVISIBLE);

            UIButtonCustom cstmBtn = button.button;
            if (cstmBtn == null)
            {
                continue;
            }
            cstmBtn.enabled = isEnabled;
            
            // 状態変更
            if (cstmBtn.gameObject.activeSelf == isDisplayable)
            {
                // true→falseなどの変更
                cstmBtn.gameObject.SetActive(isDisplayable == false);
            }
        }
    }

    /// <summary>
    /// Shorthand fixing T and U, as for setButtonState.
    /// </summary>
    protected void instantiateSelectionIcons<E>(AbstractMasterUIButtonState<E> state, IButton<E>[] buttons, Action<CommonSelectionTargetIcon> onEnd)
        where E : struct, IComparable, IFormattable, IConvertible
    {
        instantiateSelectionIcons<E, AbstractMasterUIButtonState<E>, IButton<E>>(state, buttons, onEnd);
    }

    /// <summary>
    /// Button領域にアイコン配置を行います.
    /// </summary>
    /// <typeparam name="E">ボタン種別</typeparam>
    /// <typeparam name="T">状態種別</typeparam>
    /// <typeparam name="U">ボタン種別</typeparam>
    /// <param name="state">状態</param>
    /// <param name="button">ボタン</param>
    /// <param name="onEnd">setter完了コールバック</param>
    protected void instantiateSelectionIcons<E, T, U>(T state, U[] buttons, Action<CommonSelectionTargetIcon> onEnd)
        where E : struct, IComparable, IFormattable, IConvertible
        where T : AbstractMasterUIButtonState<E>
        where U : AbstractUIRoot.IButton<E>
    {
        Sys.assert(state != null, "button status is null.");

        // Only ENABLED buttons get an icon, one per button, placed on the button's widget.
        foreach (U button in buttons)
        {
            AbstractMasterUIButtonStateBase.STATE stay = state.getState(button.key);

            if (stay != AbstractMasterUIButtonStateBase.STATE.ENABLED)
            {
                continue;
            }
            instantiateSelectionIcon(button.button.widget, onEnd);
        }
    }

    /// <summary>
    /// アイコンオブジェクトの作成を行います.
    /// </summary>
    /// <param name="widget">ボタン</param>
    /// <param name="onLoaded">読込終了コールバック</param>
    protected void instantiateSelectionIcon(UIWidget widget, Action<CommonSelectionTargetIcon> onLoaded)
    {
        // Null while the selection icon prefab is unavailable; then onLoaded is never called for
        // this widget.
        CommonSelectionTargetIcon obj = instantiateTargetIcon();
        if (obj == null)
        {
            return;
        }

        // 生成したアイコンを設定する
        obj.init(widget);

        // 非同期に呼ばれる可能性があるので使い分け
        if (onLoaded != null)
        {
            onLoaded(obj);
        }
        else
        {
            _tutorialDisps.Add(obj);
        }
    }

    /// <summary>
    /// UI用リソース共通初期ロード処理.
    /// </summary>
    private void loadPrefab()
    {
        // The icon prefab is loaded only when the GENERAL pack is ready and no handle exists yet;
        // otherwise the flag is set at once, so a second init does not reload it and an unready
        // pack does not hold up isLoaded, though instantiateTargetIcon then returns null.
        if(SingletonBaseWithGameObject<ResourceManager>.getInstance().isLoaded(PathDef.PACK_TYPE.GENERAL) && _tutorialDispHdl == null)
        {
            _tutorialDispHdl = SingletonBaseWithGameObject<ResourceManager>.getInstance().loadAsync<GameObject>(
                PathDef.PACK_TYPE.GENERAL, SELECTION_ICON_NAME,
                (GameObject obj) =>
                {
                    _isLoadedTutorialDisp = true;
                });
        }
        else
        {
            _isLoadedTutorialDisp = true;
        }

        if (_prefabLoader == null)
        {
            return;
        }

        // The optional PrefabLoader is loaded too; isLoaded waits on it.
        _prefabLoader.load();
    }

    /// <summary>
    /// UI用リソース共通破棄処理.
    /// </summary>
    private void unloadPrefab()
    {
        ResourceManager rm = SingletonBaseWithGameObject<ResourceManager>.getInstance();
        if (_tutorialDispHdl != null && rm != null)
        {
            // Clearing the handle lets a later init start a fresh load.
            rm.unload(_tutorialDispHdl);
            _tutorialDispHdl = null;
        }

        if (_prefabLoader == null)
        {
            return;
        }

        _prefabLoader.unload();
    }

    /// <summary>
    /// UI用リソースロード処理.
    /// </summary>
    private void loadUiResources()
    {
        // ロードするリソースがない.
        if (_prefabCreateParams == null)
        {
            return;
        }

        // Each entry becomes one action that starts an async load and signals completion from its
        // callback; the MultipleAction calls onLoadedUiResources once all of them have signalled.
        ResourceManager rm = SingletonBaseWithGameObject<ResourceManager>.getInstance();

        MultipleAction action = new MultipleAction();

        List<Action<Action>> actions = new List<Action<Action>>();

        foreach (PrefabCreateParam pathInfo in _prefabCreateParams)
        {
            PrefabCreateParam prefabInfo = pathInfo;

            actions.Add((Action onFinishedOne) =>
            {
                string path = prefabInfo.path;

                // ロード.
                IHandle hdl = null;
                hdl = rm.loadAsync<UnityEngine.Object>(
                    path,
                    (UnityEngine.Object prefab) =>
                    {
                        Sys.assert(prefab != null, "load failed prefab . " + path);

                        // When several entries share a path, the first completed load keeps its
                        // handle here and later handles for that path are not recorded.
                        if (!_uiResourceHdls.ContainsKey(path))
                        {
                            _uiResourceHdls.Add(path, hdl);
                        }

                        onFinishedOne();
                    });
            });
        }

        // 並列実行.
        action.execute(actions, onLoadedUiResources);
    }

    /// <summary>
    /// UI用リソースロード済みコールバック.
    /// </summary>
    private void onLoadedUiResources()
    {
        // Instantiation runs as a coroutine on this component so the work can spread over frames.
        this.StartCoroutine(_onLoadedUiResources());
    }

    /// <summary>
    /// UI用リソースロード済みコールバック.
    /// </summary>
    private System.Collections.IEnumerator _onLoadedUiResources()
    {
        // A null entry aborts the whole coroutine: parts made so far stay in _createdGos but get
        // no setParam or onCreatedPrefab call, and _isLoadedUiResources stays false.
        PrefabCreateParam[] prefabInfos = _prefabCreateParams;

        // 生成したuiパーツを保持しておく
        List<PrefabCreateParam> listPrefab = new List<PrefabCreateParam>();
        List<AbstractPrefab> listUI = new List<AbstractPrefab>();

        foreach (PrefabCreateParam prefabInfo in prefabInfos)
        {
            if (prefabInfo == null)
            {
                listPrefab.Clear();
                listUI.Clear();
                listPrefab = null;
                listUI = null;
                yield break;
            }

            // getPrefab asserts that a load callback recorded this path; a missing resource or a
            // non-GameObject result skips the entry.
            UnityEngine.Object prefab = getPrefab(prefabInfo);
            if (prefab == null)
            {
                continue;
            }

            GameObject go = UnityEngine.Object.Instantiate(prefab) as GameObject;
            if (go == null)
            {
                continue;
            }

            // Recorded before the component check, so a part without AbstractPrefab is still
            // parented and destroyed in end but gets no parameter or callback.
            _createdGos.Add(go);
            go.transform.SetParentKeepingLocalWithoutLayer(prefabInfo.attachGo.transform);
            
            AbstractPrefab ui = go.GetComponent<AbstractPrefab>();
            if (ui == null)
            {
                continue;
            }

            // Unity resumes a coroutine that yields a plain number on the next frame, so each kept
            // part costs one frame, and one more frame passes before setup.
            listPrefab.Add(prefabInfo);
            listUI.Add(ui);
            
            // 負荷軽減の意味で数フレーム待たせる
            yield return 3;
        }

        // 数フレーム待つ
        yield return 3;

        // 各uiのセットアップが終了したら
        for (int i = 0; i < listPrefab.Count; ++i)
        {
            // 初期化を行いたい引数(Object)を渡す
            listUI[i].setParam(listPrefab[i].prefabParam);
            // UI生成完了コールバックを投げる
            onCreatedPrefab(listPrefab[i], listUI[i]);
        }

        listPrefab.Clear();
        listUI.Clear();
        listPrefab = null;
        listUI = null;

        // Set last, so isLoadedUiResources turns true only after every part has received setParam
        // and onCreatedPrefab.
        _isLoadedUiResources = true;
    }

    /// <summary>
    /// ロードしたリソースを取得 & 読込チェック
    /// </summary>
    /// <param name="pathInfo"></param>
    /// <returns></returns>
    private UnityEngine.Object getPrefab(PrefabCreateParam pathInfo)
    {
        // Only valid after loadUiResources recorded a handle for this path; otherwise the assert
        // fires.
        string path = pathInfo.path;
        // Object取得.
        Sys.assert(_uiResourceHdls.ContainsKey(path) && _uiResourceHdls[path] != null, "unknown ui resource " + path);
        return SingletonBaseWithGameObject<ResourceManager>.getInstance().getResource<UnityEngine.Object>(_uiResourceHdls[path]);
    }

    /// <summary>
    /// 独自Prefabに対して交差する処理をさせる為のやつ
    /// </summary>
    /// <param name="prefabInfo"></param>
    /// <param name="go"></param>
    protected virtual void onCreatedPrefab(PrefabCreateParam prefabInfo, AbstractPrefab go)
    {
        // AbstractUIRootを継承するクラスでオーバーライドして使う
    }

    /// <summary>
    /// 選択枝を生成する処理
    /// </summary>
    protected CommonSelectionTargetIcon instantiateTargetIcon()
    {
        // Returns null until loadPrefab has started the icon load and the resource manager can
        // return the loaded prefab; callers treat null as no icon.
        if (_tutorialDispHdl == null)
        {
            return null;
        }

        // この中でInstantiateして渡す
        GameObject loaded = SingletonBaseWithGameObject<ResourceManager>.getInstance().getResource<GameObject>(_tutorialDispHdl);
        if (loaded == null)
        {
            return null;
        }

        // Each call instantiates a fresh copy; callers attach it by calling its init.
        GameObject go = UnityEngine.Object.Instantiate(loaded) as GameObject;
        Sys.assert(go != null, "go is null.");
        CommonSelectionTargetIcon obj = go.GetComponent<CommonSelectionTargetIcon>();
        Sys.assert(obj != null, "icon is null.");

        return obj;
    }

    /// <summary>
    /// 選択枝のマスタ値からVector情報を取得
    /// </summary>
    protected void getTargetPointIconLocation(string value, out Vector3 pos, out Vector3 rot, out Vector3 scale)
    {
        pos = Vector3.zero;
        rot = Vector3.zero;
        scale = Vector3.zero;

        // Expects nine '$'-separated floats: pos x,y,z, rot x,y,z, scale x,y,z. Example:
        // "0$10$0$0$0$90$1$1$1" gives pos (0,10,0), rot (0,0,90), scale (1,1,1); extra fields are
        // ignored.
        string[] str = value.Split('$');
        // Fewer than nine fields returns all three vectors as zero, scale included.
        if (str.Length < 9)
        {
            return;
        }

        bool parseFlg = false;
        // posのパーズ
        parseFlg = float.TryParse(str[0], System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out pos.x);
        Sys.assert(parseFlg, "pos x parse error (float). " + str[0]);
        parseFlg = float.TryParse(str[1], System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out pos.y);
        Sys.assert(parseFlg, "pos y parse error (float). " + str[1]);
        parseFlg = float.TryParse(str[2], System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out pos.z);
        Sys.assert(parseFlg, "pos z parse error (float). " + str[2]);

        // rotのパーズ
        parseFlg = float.TryParse(str[3], System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out rot.x);
        Sys.assert(parseFlg, "rot x parse error (float). " + str[3]);
        parseFlg = float.TryParse(str[4], System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out rot.y);
        Sys.assert(parseFlg, "rot y parse error (float). " + str[4]);
        parseFlg = float.TryParse(str[5], System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out rot.z);
        Sys.assert(parseFlg, "rot z parse error (float). " + str[5]);

        // scaleのパーズ
        parseFlg = float.TryParse(str[6], System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out scale.x);
        Sys.assert(parseFlg, "scale x parse error (float). " + str[6]);
        parseFlg = float.TryParse(str[7], System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out scale.y);
        Sys.assert(parseFlg, "scale y parse error (float). " + str[7]);
        parseFlg = float.TryParse(str[8], System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out scale.z);
        Sys.assert(parseFlg, "scale z parse error (float). " + str[8]);
    }
}
