/*
 * Drives a shop dialog with a paid shop and a free item shop, switching between a loading view, a
 * wait for paid products, the paid product list, the free-shop category list and the free item
 * list through a state machine (_fsm) and a task queue (_taskQ). Update steps both each frame.
 * Most state entry methods rebuild one scroll view and toggle panels through initUIs. Purchases
 * and info pages are queued as dialog tasks and accepted only while the queue is empty. The paid
 * list waits until a billing callback either fills _billingProducts or sets
 * _billingErrDialogParam.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShopDialog :
    AbstractDialog<ShopDialogParam>,
    IShopDialog
{
    //! 有料ショップエリア.
    [SerializeField]
    private int _billingCellCount = 4;

    /// <summary>
    /// Y value of the fixed offset given to every paid-shop cell in createBillingShop;
    /// _billingCellCount just above is passed to the scroll view as its cell count.
    /// </summary>
    [SerializeField]
    private float _billingCellOffset = 200f;

    //! カテゴリ仕切りエリア.
    [SerializeField]
    private int _categoryCellCount = 4;

    /// <summary>
    /// Y value of the offset given to every category cell. Free item cells take their offsets from
    /// the cell prefab instead.
    /// </summary>
    [SerializeField]
    private float _categoryCellOffset = 200f;

    //! 無料ショップエリア.
    [SerializeField]
    private int _nonBillingCellCount = 4;


    /// <summary>
    /// Divisor for the remaining-money count-down speed in remainMoneyRefleshProc. For example,
    /// paidNum 120 gives a step of 4 per frame, so the count-down lasts about 30 frames.
    /// </summary>
    const uint REMAINING_MONEY_COUNT_DOWN_FRAME = 30;


    /// <summary>
    /// 状態.
    /// </summary>
    private enum STATE
    {
        /// <summary>
        /// Title is empty here because SHOP_TITLES has no entry for this state.
        /// </summary>
        LOADING,
        /// <summary>
        /// Shows the paid shop panel and polls isBillingReady each frame. Its FSM entry is linked
        /// to BILLING.
        /// </summary>
        WAIT_BILLING_READY,
        /// <summary>
        /// Has no initUIs call in its entry method, so the title and panels set during
        /// WAIT_BILLING_READY stay as they are.
        /// </summary>
        BILLING,
        NON_BILLING_CATEGORY,
        /// <summary>
        /// The only state where the back button replaces the close button.
        /// </summary>
        NON_BILLING,
    }


    /// <summary>
    /// タイプ.
    /// </summary>
    public enum TYPE
    {
        /// <summary>
        /// Passed in the dialog param as defaultShop and by the free purchase dialog callback to
        /// pick the next state.
        /// </summary>
        BILLING,
        NON_BILLING,
    }


    #region STATIC VARIABLE

    /// <summary>
    /// ショップタイトル.
    /// </summary>
    private static readonly Hashtable SHOP_TITLES = new Hashtable()
    {
        { STATE.WAIT_BILLING_READY  , LocaleDef.SHOP.TITLE_BILLING },
        { STATE.NON_BILLING_CATEGORY, LocaleDef.SHOP.TITLE_NON_BILLING_CATEGORY },
        { STATE.NON_BILLING         , LocaleDef.SHOP.TITLE_NON_BILLING },
    };

    #endregion // STATIC VARIABLE


    #region VARIABLE

    [SerializeField]
    private UILabel _title;

    [SerializeField]
    private UIButtonCustom _closeButton;

    [SerializeField]
    private UIButtonCustom _backButton;

    [SerializeField]
    private CurrencyDialog _currencyDisp;

    [SerializeField]
    private UIButtonCustom _billingShopButton;

    [SerializeField]
    private UIButtonCustom _nonBillingShopButton;

    [SerializeField]
    private GameObject _dispAdult;  //!< この年齢での表示.

    [SerializeField]
    private GameObject _dispYoung;  //!< この年齢での表示.

    [SerializeField]
    private UILabel _curRemainingMoney;

    [SerializeField]
    private UILabel _highestRemainingMoney;

    /// <summary>
    /// ローディングアイコン.
    /// </summary>
    [SerializeField]
    private CommonLoading _loadingIcon;

    [SerializeField]
    private GameObject _billingShopGo;

    [SerializeField]
    private SavingObjectScrollView _billingScrollview;

    [SerializeField]
    private ShopBillingCell _billingCellPrefab;

    [SerializeField]
    private GameObject _categorySelectGo;

    [SerializeField]
    private SavingObjectScrollView _categoryScrollview;

    [SerializeField]
    private ShopNonBillingCategoryCell _categoryCellPrefab;

    [SerializeField]
    private GameObject _nonBillingShopGo;

    [SerializeField]
    private SavingObjectScrollView _nonBillingScrollview;

    [SerializeField]
    private ShopNonBillingCell _nonBillingCellPrefab;

    /// <summary>
    /// States are registered in initDialog and driven by _fsm.execute in Update.
    /// </summary>
    private FSMSystem _fsm = new FSMSystem();

    /// <summary>
    /// Holds network, dialog and tutorial tasks. Many user actions check isEmpty, so a pending task
    /// blocks new purchases, the info page and closing.
    /// </summary>
    private TaskQueue _taskQ = new TaskQueue();

    /// <summary>
    /// Tutorial tasks held back until the first of entryBilling, entryNonBillingCategory or
    /// entryNonBilling runs. While this is non-null the close button does nothing.
    /// </summary>
    private TaskSystem.Tasks _tutorialTasks = null;

    /// <summary>
    /// Category to show in the free item list. 0 means none chosen, and entryNonBillingCategory
    /// resets it to 0 after scrolling to it.
    /// </summary>
    private uint _dispCategoryId;
    /// <summary>
    /// Set by the PURCHASE billing callback with at least one product. It stays null on every error
    /// path.
    /// </summary>
    private List<Product> _billingProducts;
    /// <summary>
    /// Set when billing can't be used. entryBilling then shows this dialog instead of building the
    /// list.
    /// </summary>
    private CommonDialogSingleButtonParam _billingErrDialogParam;

    /// <summary>
    /// True once billing has finished either way, product list or error. execWaitBillingReady waits
    /// on this.
    /// </summary>
    private bool isBillingReady
    {
        get
        {
            return _billingProducts != null || _billingErrDialogParam != null;
        }
    }
    #endregion // VARIABLE

    #region ABSTRACT_DIALOG
    /// <summary>
    /// ダイアログ初期化.
    /// </summary>
    public override void onStart(System.Action<AbstractOverlay> endCallback = null)
    {
        // The base call comes first so that param is set before tutorialCallBack is read.
        base.onStart(endCallback);

        if(param.tutorialCallBack != null)
        {
            TaskSystem.Tasks tasks = param.tutorialCallBack();
            // An empty task list is dropped, so closing is not blocked by a tutorial that has
            // nothing to run.
            if(tasks.Count > 0)
            {
                _tutorialTasks = tasks;
            }
        }
    }

    public override void onClickClose()
    {
        // Closing is refused while tutorial tasks are still held back.
        if (_tutorialTasks != null)
        {
            return;
        }

        UIInteractionUtils.clickCloseButtonProc(
        () =>
        {
            // The close call is skipped while tasks are pending, because && short-circuits.
            return _taskQ.isEmpty && close();
        });
    }

    /// <summary>
    /// クリック時の挙動.
    /// </summary>
    public void onClickBack()
    {
        UIInteractionUtils.clickCancelButtonProc(
        () =>
        {
            return true;
        },
        () =>
        {
            // Back is only visible in NON_BILLING. It returns to the category list when categories
            // are enabled and otherwise closes the whole dialog.
            if (param.dispCategoryEnabled)
            {
                setState(STATE.NON_BILLING_CATEGORY);
            }
            else
            {
                close();
            }

        });
    }

    /// <summary>
    /// クリック時の挙動.
    /// </summary>
    public void onClickLawInfo()
    {
        UIInteractionUtils.clickIconButtonProc(
        () =>
        {
            // The info page opens only when no other task is pending.
            return _taskQ.isEmpty;
        },
        () =>
        {
            // 表示タスク追加.
            string lawPageUrl = NetworkConfig.URL_ROOT + "static/as.html";
            // This local named param hides the dialog's own param member inside the lambda.
            CommonDialogWebViewParam param = new CommonDialogWebViewParam(lawPageUrl, false, false, false);

            _taskQ.add(new GameMainWaitDialogTask(param));
        });
    }

    /// <summary>
    /// クリック時の挙動.
    /// </summary>
    public void onClickNonBillingShop()
    {
        UIInteractionUtils.clickIconButtonProc(
        () =>
        {
            return true;
        },
        () =>
        {
            // Reopens the last chosen category if one is stored. For example, NON_BILLING, then
            // the paid shop, then this button returns to the same item list.
            if (_dispCategoryId == 0)
            {
                setState(STATE.NON_BILLING_CATEGORY);
            }
            else
            {
                setState(STATE.NON_BILLING);
            }
        });
    }

    /// <summary>
    /// クリック時の挙動.
    /// </summary>
    public void onClickBillingShop()
    {
        UIInteractionUtils.clickIconButtonProc(
        () =>
        {
            return true;
        },
        () =>
        {
            // Always goes through the wait state, which shows the loading icon until billing is
            // ready.
            setState(STATE.WAIT_BILLING_READY);
        });
    }

    public void addTask(ITask task)
    {
        // Lets outside code push work into this dialog's queue, so it blocks purchases and closing
        // like internal tasks do.
        _taskQ.add(task);
    }

    public void refleshRemainingMoney()
    {
        Player player = SingletonBase<DataManager>.getInstance().player.getMine();
        ChargeMoney cm = player.chargeMoney;
        // Without charge data neither age panel is touched.
        if (cm == null)
        {
            return;
        }

        // isLimitUsing picks the young panel. Only that panel gets numbers: the money left this
        // month and the monthly limit.
        bool isYoung = cm.isLimitUsing;
        _dispAdult.SetActive(!isYoung);
        _dispYoung.SetActive(isYoung);

        if (isYoung)
        {
            _curRemainingMoney.text = cm.remainderThisMonth.ToString();
            _highestRemainingMoney.text = cm.limitMonth.ToString();
        }
    }

    /// <summary>
    /// ダイアログ初期化.
    /// </summary>
    protected override IEnumerator initDialog()
    {
        Sys.assert(_title != null, "title is null.");
        Sys.assert(_closeButton != null, "closeButton is null.");
        Sys.assert(_backButton != null, "backButton is null.");
        Sys.assert(_currencyDisp != null, "currencyDisp is null.");

        Sys.assert(_dispAdult != null, "dispAdult is null.");
        Sys.assert(_dispYoung != null, "dispYoung is null.");
        Sys.assert(_curRemainingMoney != null, "curRemainingMoney is null.");
        Sys.assert(_highestRemainingMoney != null, "highestRemainingMoney is null.");

        Sys.assert(_loadingIcon != null, "loadingIcon is null.");

        Sys.assert(_billingShopGo != null, "billingShopGo is null.");
        Sys.assert(_billingScrollview != null, "billingScrollview is null.");

        Sys.assert(_categorySelectGo != null, "categorySelectGo is null.");
        Sys.assert(_categoryScrollview != null, "categoryScrollview is null.");

        Sys.assert(_nonBillingShopGo != null, "nonBillingShopGo is null.");
        Sys.assert(_nonBillingScrollview != null, "nonBillingScrollview is null.");

        Sys.assert(_billingCellPrefab != null, "billingCellPrefab is null.");
        Sys.assert(_nonBillingCellPrefab != null, "nonBillingCellPrefab is null.");
        Sys.assert(_categoryCellPrefab != null, "categoryCellPrefab is null.");

        // Each state gets entry and execute handlers plus a linked STATE. All link to themselves
        // except WAIT_BILLING_READY, which links to BILLING. executeTaskQ calls fsm.next once the
        // queue drains.
        _fsm.init(
            new Dictionary<STATE, FSMSystem.LinkedState<STATE>>()
            {
                { STATE.LOADING              , new FSMSystem.LinkedState<STATE>(
                    new FSMState(entryLoading, executeTaskQ, null)                 , STATE.LOADING)                 },
                { STATE.WAIT_BILLING_READY   , new FSMSystem.LinkedState<STATE>(
                    new FSMState(entryWaitBillingReady, execWaitBillingReady, null), STATE.BILLING)                 },
                { STATE.BILLING              , new FSMSystem.LinkedState<STATE>(
                    new FSMState(entryBilling, executeTaskQ, null)                 , STATE.BILLING)                 },
                { STATE.NON_BILLING_CATEGORY , new FSMSystem.LinkedState<STATE>(
                    new FSMState(entryNonBillingCategory, executeTaskQ, null)      , STATE.NON_BILLING_CATEGORY)},
                { STATE.NON_BILLING          , new FSMSystem.LinkedState<STATE>(
                    new FSMState(entryNonBilling, executeTaskQ, null)              , STATE.NON_BILLING)             },
            });

        yield break;
    }

    /// <summary>
    /// 更新.
    /// </summary>
    private void Update()
    {
        // The state machine runs before the queue each frame, so tasks added by entry handlers can
        // start in the same frame.
        _fsm.execute();
        _taskQ.execute();
    }

    /// <summary>
    /// ダイアログ終了.
    /// </summary>
    protected override void onEnd()
    {
        base.onEnd();

        // Ends the queue after the base teardown, so pending tasks are stopped once the dialog
        // ends.
        _taskQ.end();
    }

    /// <summary>
    /// クローズ処理.
    /// </summary>
    protected override bool close(System.Action callback = null)
    {
        // The caller's callback runs first. The currency display is then hidden and the tutorial
        // manager is told the shop closed.
        return base.close(() =>
        {
            callCallback(callback);

            _currencyDisp.undisp();
            SingletonBaseWithGameObject<NewTutorialManager>.getInstance().setEndWaitButton();
            SingletonBaseWithGameObject<NewTutorialManager>.getInstance()
                .execTutorial(NewTutorialDef.TIMING.TIMING_CLOSE_SHOP_DIALOG);
        });
    }
    #endregion // ABSTRACT_DIALOG

    #region FSM
    /// <summary>
    /// ロード状態の初期化.
    /// </summary>
    private void entryLoading(FSMSystem fsm)
    {
        // UIを初期化.
        initUIs(STATE.LOADING);

        _loadingIcon.dispStart();
        // Both age panels stay hidden during loading. dispRemainingMoney or refleshRemainingMoney
        // shows one later.
        _dispAdult.gameObject.SetActive(false);
        _dispYoung.gameObject.SetActive(false);

        // 有料ショップの初期化.
        initBillingShop();
        // ショップカテゴリの初期化.
        initNonBillingShopCategory();
        // 無料ショップの初期化.
        initNonBillingShop();

        // サーバ通販に接続して通販情報を取得.
        _taskQ.add(new NetworkApiTask(new NetworkApiShopUpdate()));

        // Queued after the shop update request, so the first state is chosen only after the
        // network task has finished and the queue reaches this task.
        _taskQ.add(new Task(
        () =>
        {
            STATE defaultState = param.defaultShop == TYPE.BILLING
                                 ? STATE.WAIT_BILLING_READY
                                 : STATE.NON_BILLING_CATEGORY;
            // For example, defaultShop NON_BILLING with defaultItemShopCategoryId 5 opens the item
            // list of category 5 directly. With id 0 it opens the category list.
            if (defaultState == STATE.NON_BILLING_CATEGORY &&
                param.defaultItemShopCategoryId != 0)
            {
                defaultState = STATE.NON_BILLING;
                _dispCategoryId = param.defaultItemShopCategoryId;
            }


            // Shows the adult panel by default. Later entry methods switch to the young panel when
            // the player has a registered birth date.
            dispRemainingMoney();
            setState(defaultState);
        }));
    }

    /// <summary>
    /// 有料ショップ状態の初期化.
    /// </summary>
    private void entryWaitBillingReady(FSMSystem fsm)
    {
        initUIs(STATE.WAIT_BILLING_READY);

        // The loading icon is started only if billing is not ready yet and the icon is not already
        // running, as it is right after loading.
        if (!isBillingReady && !_loadingIcon.isPlaying)
        {
            _loadingIcon.dispStart();
        }

        Player player = SingletonBase<DataManager>.getInstance().player.getMine();
        ChargeMoney cm = player.chargeMoney;
        // Remaining money is refreshed only for players with a registered birth date.
        if (cm.isRegisteredBirth)
        {
            refleshRemainingMoney();
        }
    }

    /// <summary>
    /// 有料ショップ状態の実行.
    /// </summary>
    private FSMSystem.ACTION execWaitBillingReady(FSMSystem fsm)
    {
        // EXEC keeps polling every frame until a billing callback or an init error makes billing
        // ready.
        if (!isBillingReady)
        {
            return FSMSystem.ACTION.EXEC;
        }

        // setState switches to BILLING, and ABORT stops this execute step.
        setState(STATE.BILLING);
        return FSMSystem.ACTION.ABORT;
    }

    /// <summary>
    /// 有料ショップ状態の初期化.
    /// </summary>
    private void entryBilling(FSMSystem fsm)
    {
        // Stops the icon started in entryLoading or entryWaitBillingReady.
        if (_loadingIcon.isPlaying)
        {
            _loadingIcon.dispEnd();
        }

        // On error only the dialog is queued, and the paid list stays as it is.
        if (_billingErrDialogParam != null)
        {
            _taskQ.add(
                new GameMainWaitDialogTask(_billingErrDialogParam,
                                           CameraManager.LAYER.SYSTEM));
        }
        else
        {
            createBillingShop();
        }

        // The tutorial tasks are queued once and the field is cleared, so a later state change
        // won't add them again.
        if (_tutorialTasks != null)
        {
            _taskQ.add(_tutorialTasks);
            _tutorialTasks = null;
        }
    }

    /// <summary>
    /// 無料ショップ状態の初期化.
    /// </summary>
    private void entryNonBillingCategory(FSMSystem fsm)
    {
        initUIs(STATE.NON_BILLING_CATEGORY);

        if (_loadingIcon.isPlaying)
        {
            _loadingIcon.dispEnd();
        }

        // Scrolls to the category the user came back from, then clears it so that the next
        // free-shop button press opens the category list.
        createNonBillingShopCategory(_dispCategoryId);
        _dispCategoryId = 0;

        Player player = SingletonBase<DataManager>.getInstance().player.getMine();
        ChargeMoney cm = player.chargeMoney;
        if (cm.isRegisteredBirth)
        {
            refleshRemainingMoney();
        }

        if (_tutorialTasks != null)
        {
            _taskQ.add(_tutorialTasks);
            _tutorialTasks = null;
        }
    }

    /// <summary>
    /// 無料ショップ状態の初期化.
    /// </summary>
    private void entryNonBilling(FSMSystem fsm)
    {
        initUIs(STATE.NON_BILLING);

        if (_loadingIcon.isPlaying)
        {
            _loadingIcon.dispEnd();
        }

        // _dispCategoryId is kept here, so coming back through onClickNonBillingShop reopens this
        // category.
        createNonBillingShop(_dispCategoryId);

        if (_tutorialTasks != null)
        {
            _taskQ.add(_tutorialTasks);
            _tutorialTasks = null;
        }
    }

    /// <summary>
    /// タスク実行.
    /// </summary>
    private FSMSystem.ACTION executeTaskQ(FSMSystem fsm)
    {
        // Once the queue drains, fsm.next moves on to the state's linked state.
        _taskQ.execute();
        if (_taskQ.isEmpty)
        {
            fsm.next();
        }
        return FSMSystem.ACTION.EXEC;
    }

    /// <summary>
    /// 表示状態を設定.
    /// </summary>
    private void setState(STATE dispType)
    {
        _fsm.setState(dispType);
    }
    #endregion // FSM

    #region BILLING_SHOP
    /// <summary>
    /// 有料ショップ初期化.
    /// </summary>
    private void initBillingShop()
    {
        // Each cell purchase goes through the ShopBillingCell overload of addBuyConfirmTasks.
        _billingScrollview.init<ShopBillingCell.Data, ShopBillingCell>(
            _billingCellPrefab.gameObject,
            (uint)_billingCellCount,
			movement: UIScrollView.Movement.Vertical,
            initAction: (cell, i) =>
        {
            cell.init(addBuyConfirmTasks);
        });

        // Both are cleared so isBillingReady is false until this run gives a result.
        _billingErrDialogParam = null;
        _billingProducts = null;

        SystemData systemData = SingletonBase<DataManager>.getInstance().system.getData();
        // The first two checks return with an error param set, so isBillingReady is true at once
        // and no billing callbacks are registered.
        if (!systemData.isEnableBilling)
        {
            MasterLocaleDriver masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;

            _billingErrDialogParam = new CommonDialogSingleButtonParam()
            {
                titleLabel = masterLocale.get(LocaleDef.SHOP.TITLE_BILLING_UNAVAILABLE).msg,
                contentLabel = masterLocale.get(LocaleDef.SHOP.DIALOG_BILLING_UNAVAILABLE_ON_APP_SETTING).msg,
                button = { label = masterLocale.get(LocaleDef.COMMON.CLOSE).msg },
                onStart = () =>
                {
                    SingletonBaseWithGameObject<NewTutorialManager>.getInstance().execTutorial(
                        NewTutorialDef.TIMING.TIMING_DIALOG_GACHA_EMPTY);
                },
            };
            return;
        }

        BillingManager billingMgr = SingletonBaseWithGameObject<BillingManager>.getInstance();
        if (!billingMgr.enabledBuy)
        {
            MasterLocaleDriver masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;

            _billingErrDialogParam = new CommonDialogSingleButtonParam()
            {
                titleLabel = masterLocale.get(LocaleDef.TITLE.TITLE_BILLING_UNAVAILABLE).msg,
                contentLabel = masterLocale.get(LocaleDef.TITLE.DIALOG_BILLING_UNAVAILABLE).msg,
                button = { label = masterLocale.get(LocaleDef.COMMON.CLOSE).msg },
                onStart = () =>
                {
                    SingletonBaseWithGameObject<NewTutorialManager>.getInstance().execTutorial(
                        NewTutorialDef.TIMING.TIMING_DIALOG_GACHA_EMPTY);
                },
            };
            return;
        }

        // 商品購入イベント登録.
        billingMgr.setCallback(BillingReceiver.Response.PURCHASE, () =>
        {
            // Runs when the billing manager reports PURCHASE and turns the master product data
            // into purchasable products.
            List<Product> createdProducts = billingMgr.createProducts();  //!< NOTE. masterDataに通販情報が保存されている前提.
            // An empty product list is shown as billing unavailable rather than as an empty shop.
            if (createdProducts.Count <= 0)
            {
                MasterLocaleDriver masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;

                _billingErrDialogParam = new CommonDialogSingleButtonParam()
                {
                    titleLabel = masterLocale.get(LocaleDef.TITLE.TITLE_BILLING_UNAVAILABLE).msg,
                    contentLabel = masterLocale.get(LocaleDef.TITLE.DIALOG_BILLING_UNAVAILABLE).msg,
                    button = { label = masterLocale.get(LocaleDef.COMMON.CLOSE).msg },
                    onStart = () =>
                    {
                        SingletonBaseWithGameObject<NewTutorialManager>.getInstance().execTutorial(
                            NewTutorialDef.TIMING.TIMING_DIALOG_GACHA_EMPTY);
                    },
                };
            }
            else
            {
                // 値段順に並べる.
                createdProducts.Sort((a, b) => (int)(a.masterProduct.price - b.masterProduct.price));
                // Setting this list makes isBillingReady true, which lets execWaitBillingReady
                // move to BILLING.
                _billingProducts = createdProducts;
            }
        });

        // 商品購入失敗イベント登録.
        billingMgr.setCallback(BillingReceiver.Response.FAIL_RESTORE, () =>
        {
            // A failed restore also ends the wait, with the unavailable dialog.
            MasterLocaleDriver masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;

            _billingErrDialogParam = new CommonDialogSingleButtonParam()
            {
                titleLabel = masterLocale.get(LocaleDef.TITLE.TITLE_BILLING_UNAVAILABLE).msg,
                contentLabel = masterLocale.get(LocaleDef.TITLE.DIALOG_BILLING_UNAVAILABLE).msg,
                button = { label = masterLocale.get(LocaleDef.COMMON.CLOSE).msg },
                onStart = () =>
                {
                    SingletonBaseWithGameObject<NewTutorialManager>.getInstance().execTutorial(
                        NewTutorialDef.TIMING.TIMING_DIALOG_GACHA_EMPTY);
                },
            };
            return;
        });

        // The callbacks are registered before initProducts, so a result reported during the call
        // still reaches them.
        Player player = SingletonBase<DataManager>.getInstance().player.getMine();
        MasterProductDriver masterProd = SingletonBase<DataManager>.getInstance().masterProduct;
        MasterProduct[] products = masterProd.getProductArray();
        billingMgr.initProducts(products, player.publicKey);
        // The key is dropped from the player right after it is handed to initProducts.
        player.destroyPublicKey();  //!< 暗号キー.
    }
    #endregion // BILLING_SHOP

    #region NON_BILLING_SHOP
    /// <summary>
    /// 無料ショップのカテゴリ初期化.
    /// </summary>
    private void initNonBillingShopCategory()
    {
        // Tapping a category cell calls selectNonBillingShopCategory.
        _categoryScrollview.init<ShopNonBillingCategoryCell.Data, ShopNonBillingCategoryCell>(
            _categoryCellPrefab.gameObject,
            (uint)_categoryCellCount,
			movement: UIScrollView.Movement.Vertical,
            initAction: (cell, i) =>
        {
            cell.init(selectNonBillingShopCategory);
        });
    }

    /// <summary>
    /// 無料ショップ初期化.
    /// </summary>
    private void initNonBillingShop()
    {
        // The free item cells share addBuyConfirmTasks by its ShopNonBillingCell.Data overload.
        _nonBillingScrollview.init<ShopNonBillingCell.Data, ShopNonBillingCell>(
            _nonBillingCellPrefab.gameObject,
            (uint)_nonBillingCellCount,
			movement: UIScrollView.Movement.Vertical,
            initAction: (cell, i) =>
        {
            cell.init(addBuyConfirmTasks);
        });
    }
    #endregion // NON_BILLING_SHOP

    /// <summary>
    /// UI初期化.
    /// </summary>
    private void initUIs(STATE state)
    {
        // States missing from SHOP_TITLES (LOADING, BILLING) get an empty title. The table value
        // is cast back to LocaleDef.SHOP to look up the text.
        _title.text = SHOP_TITLES.ContainsKey(state)
                      ? SingletonBase<DataManager>.getInstance().masterLocale.get((LocaleDef.SHOP)SHOP_TITLES[state]).msg
                      : string.Empty;

        // At most one of the three panels is active. In LOADING all are hidden.
        _billingShopGo.SetActive(state == STATE.WAIT_BILLING_READY);
        _categorySelectGo.SetActive(state == STATE.NON_BILLING_CATEGORY);
        _nonBillingShopGo.SetActive(state == STATE.NON_BILLING);

        // The back button replaces close only in NON_BILLING.
        setCloseButtonActive(state != STATE.NON_BILLING);
        // Shows the button for the other shop type.
        setSelectShopButtonActive(state);
    }

    #region BILLING_SHOP_MANAGE
    /// <summary>
    /// 有料ショップ作成.
    /// </summary>
    private void createBillingShop()
    {
        // Clearing first means an error path leaves the list empty.
        _billingScrollview.clear();

        if (_billingProducts == null)
        {
            return;
        }

        // Every paid cell has the same height. Free item cells pick between two offsets.
        Vector2 offset = new Vector2(0, _billingCellOffset);
        foreach (Product prod in _billingProducts)
        {
            _billingScrollview.addData(new ShopBillingCell.Data(prod), offset);
        }

        _billingScrollview.resetPosition();
        _billingScrollview.reposition();
    }
    #endregion // BILLING_SHOP_MANAGE

    #region NON_BILLING_SHOP_MANAGE
    /// <summary>
    /// 無料ショップ作成.
    /// </summary>
    private void createNonBillingShopCategory(uint shopSaleItemPackCategoryId)
    {
        MasterShopDriver masterShop = SingletonBase<DataManager>.getInstance().masterShop;

        List<uint> categoryIds = new List<uint>();

        MasterShop stoneShop = param.stoneShop;
        MasterShop euroShop = param.euroShop;

        // Pack ids come from the stone shop first, then from the euro shop, without duplicates.
        List<uint> saleItemIds = new List<uint>();
        createSaleItems(saleItemIds, stoneShop);
        createSaleItems(saleItemIds, euroShop);

        _categoryScrollview.clear();

        // Collects each category only once, in first-seen order. For example, packs in categories
        // 3, 1, 3 give [3, 1] before sorting.
        foreach (uint id in saleItemIds)
        {
            // A stone sale item wins over a euro one when both exist, so its category decides.
            MasterShopSaleItem saleItem = getSaleItem(stoneShop, euroShop, id);
            if (saleItem == null)
            {
                continue;
            }

            uint category = saleItem.itemPack.categoryId;
            if (categoryIds.Contains(category))
            {
                continue;
            }

            categoryIds.Add(category);
        }

        // All category cells have the same height.
        Vector2 offset = new Vector2(0, _categoryCellOffset);
        foreach (uint id in categoryIds)
        {
            _categoryScrollview.addData(
                new ShopNonBillingCategoryCell.Data(masterShop.getCategory(id)),
                offset);
        }

        var ctrl = _categoryScrollview.getCtrl<ShopNonBillingCategoryCell.Data,
                                               ShopNonBillingCategoryCell>();
        // The display order follows the category dispId, not the order in which categories were
        // found.
        ctrl.sort((a, b) => (int)(a.category.dispId - b.category.dispId));

        _categoryScrollview.resetPosition();
        _categoryScrollview.reposition();
        // Scrolls so that the category matching the given id is at the top. The check skips null
        // entries.
        _categoryScrollview.top(
            ctrl.findIndex(
                (data) =>
                {
                    if (data == null)
                    {
                        return false;
                    }
                    return data.category.categoryId == shopSaleItemPackCategoryId;
                }));
    }

    /// <summary>
    /// 無料ショップ作成.
    /// </summary>
    private void createNonBillingShop(uint categoryId)
    {
        // The category record is looked up once and compared against every pack in isMatched.
        MasterShopItemPackCategory category = SingletonBase<DataManager>.getInstance().masterShop.getCategory(
            categoryId);

        MasterShop stoneShop = param.stoneShop;
        MasterShop euroShop = param.euroShop;
        // Cells with date or buy-count limits use the taller extend offset.
        Vector2 normalOffset = _nonBillingCellPrefab.normalOffset;
        Vector2 extendOffset = _nonBillingCellPrefab.extendOffset;

        // Pack ids come from both shops, so a pack sold for both currencies gets one cell with
        // both sale items.
        List<uint> saleItemPackIds = new List<uint>();
        createSaleItems(saleItemPackIds, stoneShop);
        createSaleItems(saleItemPackIds, euroShop);

        _nonBillingScrollview.clear();

        foreach (uint id in saleItemPackIds)
        {
            // Each shop is searched alone by passing null for the other, so a cell can hold a
            // stone item, a euro item or both.
            MasterShopSaleItem stoneShopItem = getSaleItem(stoneShop, null, id);
            MasterShopSaleItem euroShopItem = getSaleItem(null, euroShop, id);
            // Packs from other categories are skipped.
            if (!isMatched(stoneShopItem, euroShopItem, category))
            {
                continue;
            }

            _nonBillingScrollview.addData(
                new ShopNonBillingCell.Data(stoneShopItem, euroShopItem),
                isDispExtendParam(stoneShopItem, euroShopItem) ? extendOffset : normalOffset);
        }

        var ctrl = _nonBillingScrollview.getCtrl<ShopNonBillingCell.Data,
                                                 ShopNonBillingCell>();
        // Sorted by the euro item's dispId when there is one, otherwise by the stone item's. A
        // pair missing both compares as equal.
        ctrl.sort(
            (a, b) =>
            {
                MasterShopSaleItem ma = a.euroSaleItem != null
                                        ? a.euroSaleItem
                                        : a.stoneSaleItem;
                if (ma == null)
                {
                    return 0;
                }

                MasterShopSaleItem mb = b.euroSaleItem != null
                                        ? b.euroSaleItem
                                        : b.stoneSaleItem;
                if (mb == null)
                {
                    return 0;
                }

                return (int)(ma.dispId - mb.dispId);
            });

        _nonBillingScrollview.resetPosition();
        _nonBillingScrollview.reposition();
    }

    private void createSaleItems(
        List<uint> itemIds,
        MasterShop shop)
    {
        // A null shop adds nothing, so one currency shop may be absent.
        if (shop == null)
        {
            return;
        }

        foreach (MasterShopSaleItem saleItem in shop.saleItems)
        {
            MasterShopItemPack itemPack = saleItem.itemPack;
            uint packId = itemPack.itemPackId;
            // The duplicate check comes before the display check, so a pack hidden in one shop can
            // still be added from the other.
            if (itemIds.Contains(packId))
            {
                continue;
            }

            // 表示可能期間を超えているので表示不可.
            if (!ShopUtils.isDispEnabled(saleItem))
            {
                continue;
            }

            itemIds.Add(packId);
        }
    }

    /// <summary>
    /// カテゴリ一致判定.
    /// </summary>
    private bool isMatched(
        MasterShopSaleItem stoneShopItem,
        MasterShopSaleItem euroShopItem,
        MasterShopItemPackCategory category)
    {
        // When both items exist, only the stone item's category is compared.
        if (stoneShopItem != null)
        {
            return stoneShopItem.itemPack.categoryId == category.categoryId;
        }
        else if (euroShopItem != null)
        {
            return euroShopItem.itemPack.categoryId == category.categoryId;
        }

        // With no item at all the pack never matches any category.
        return false;
    }

    private bool isDispExtendParam(
        MasterShopSaleItem stoneShopItem,
        MasterShopSaleItem euroShopItem)
    {
        // True if either currency's item has a date limit or a nonzero buy-count limit.
        if (stoneShopItem != null)
        {
            if (stoneShopItem.isDateLimited || stoneShopItem.itemPack.buyCountLimit != 0)
            {
                return true;
            }
        }

        if (euroShopItem != null)
        {
            if (euroShopItem.isDateLimited || euroShopItem.itemPack.buyCountLimit != 0)
            {
                return true;
            }
        }

        return false;
    }

    private bool addBuyConfirmTasks(ShopNonBillingCell.Data data)
    {
        // Returning false tells the cell that nothing was queued.
        if (!_taskQ.isEmpty) //!< 待機中のみ.
        {
            return false;
        }

        // The euro item is preferred for the card check and the item name, matching the sort
        // order.
        MasterShopSaleItem saleItem = data.euroSaleItem != null
                                      ? data.euroSaleItem
                                      : data.stoneSaleItem;
        if (saleItem == null)
        {
            return false;
        }

        DataManager dm = SingletonBase<DataManager>.getInstance();
        Player m = dm.player.getMine();

        MasterLocaleDriver masterLocale = dm.masterLocale;

        uint cardPieces = ShopUtils.getItemCountByType(saleItem, Gift.TYPE.CARD);

        // Blocks the purchase when the new cards would pass the holding limit. For example, 98
        // cards held, max 100, and a pack with 3 cards gives 101 > 100, so the error dialog is
        // shown.
        if ((cardPieces > 0) && (m.cards.Count + cardPieces > m.cardPossessionCountMax))
        {
            CommonDialogSingleButtonParam cardPossessionLimitParam = new CommonDialogSingleButtonParam();
            cardPossessionLimitParam.titleLabel = masterLocale.get(LocaleDef.COMMON.ERROR_TITLE).msg;
            cardPossessionLimitParam.contentLabel = masterLocale.get(LocaleDef.SHOP.DIALOG_ADD_TO_MENU_CARD_OVERFLOW).msg;
            cardPossessionLimitParam.button.label = masterLocale.get(LocaleDef.COMMON.CLOSE).msg;
            _taskQ.add(new GameMainWaitDialogTask(cardPossessionLimitParam, null, true));
            return false;
        }

        MasterMessageDriver masterMessage = dm.masterMessage;
        // Builds the confirm message lines from the shop messages, with the pack name put into
        // each.
        Queue<IMessageParam> messageParams =
            MessageUtils.getMessageQueue<MasterShopMessage>(
                masterMessage.getShopMessagess,
                (content) =>
                {
                    return UIFormat.replaceItemName(content, saleItem.itemPack.name);
                });
        // The confirm window needs at least one message line.
        Sys.assert(messageParams.Count > 0, "not found shop buy confirm msg");

        MessageWindowParam msgParam = new MessageWindowParam();
        msgParam.messageParamQueue = messageParams;

        // The dialog gets both shops and both sale items, so the user can pick the currency there.
        addBuyConfirmDialogTask(
            new GameMainWaitDialogTask(
                new ShopBuyNonBillingDialogParam(
                    param.stoneShop,
                    data.stoneSaleItem,
                    param.euroShop,
                    data.euroSaleItem,
                    (type) =>
                    {
                        // The dialog can send the user to the paid shop or back to the category
                        // list.
                        setState(type == TYPE.BILLING
                                 ? STATE.WAIT_BILLING_READY
                                 : STATE.NON_BILLING_CATEGORY);
                    }),
                msgParam),
            () =>
            {
                // Rebuilds the item list after the dialog so the shown counts and limits are
                // current.
                createNonBillingShop(saleItem.itemPack.categoryId);
            });
        return true;
    }

    private void selectNonBillingShopCategory(MasterShopItemPackCategory category)
    {
        // Stored before the state change, because entryNonBilling reads it to build the list.
        _dispCategoryId = category.categoryId;
        setState(STATE.NON_BILLING);
    }
    #endregion // NON_BILLING_SHOP_MANAGE

    private bool addBuyConfirmTasks(ShopBillingCell.Data data)
    {
        // Only one purchase or dialog flow may run at a time.
        if (!_taskQ.isEmpty) //!< 待機中のみ.
        {
            return false;
        }

        Player player = SingletonBase<DataManager>.getInstance().player.getMine();
        ChargeMoney cm = player.chargeMoney;
        // Applies only under a monthly limit. For example, 1000 left this month and a product with
        // paidNum 1200 opens the over-limit dialog.
        if (cm.isLimitUsing && (uint)cm.remainderThisMonth < data.product.masterProduct.paidNum)
        {
            MasterLocaleDriver masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;

            CommonDialogSingleButtonParam errorRemainingMoneyParam = new CommonDialogSingleButtonParam();
            errorRemainingMoneyParam.titleLabel = masterLocale.get(LocaleDef.COMMON.ERROR_TITLE).msg;
            errorRemainingMoneyParam.contentLabel = masterLocale.get(LocaleDef.SHOP.DIALOG_OVER_BILLING_LIMIT).msg;
            errorRemainingMoneyParam.button.label = masterLocale.get(LocaleDef.COMMON.CLOSE).msg;
            _taskQ.add(new GameMainWaitDialogTask(errorRemainingMoneyParam, null, true));
            // This path returns true even though only the error dialog is queued.
            return true;
        }

        DataManager dm = SingletonBase<DataManager>.getInstance();
        MasterMessageDriver masterMessage = dm.masterMessage;
        Queue<IMessageParam> messageParams =
            MessageUtils.getMessageQueue<MasterShopMessage>(
                masterMessage.getShopMessagess,
                (content) =>
                {
                    return UIFormat.replaceItemName(content, data.product.masterProduct.productName);
                });
        Sys.assert(messageParams.Count > 0, "not found shop buy confirm msg");

        MessageWindowParam msgParam = new MessageWindowParam();
        msgParam.messageParamQueue = messageParams;

        // Runs the count-down animation for this product's amount. It goes to the dialog param as
        // a callback, not to addBuyConfirmDialogTask.
        System.Action updateViewCB = () =>
        {
            // 残課金回数の更新アニメーション.
            StartCoroutine(remainMoneyRefleshProc(data.product.masterProduct.paidNum));
        };

        addBuyConfirmDialogTask(
            new GameMainWaitDialogTask(
                new ShopBuyBillingDialogParam(
                    data.product,
                    () =>
                    {
                        // Refreshes the panel straight from the stored charge data.
                        refleshRemainingMoney();
                    },
                    updateViewCB),
                msgParam),
            null);
        return true;
    }

    /// <summary>
    /// 残金表示更新.
    /// </summary>
    private IEnumerator remainMoneyRefleshProc(uint paidNum)
    {
        // A zero amount would give nothing to animate.
        Sys.assert(paidNum != 0, "invalid paid num.");

        Player player = SingletonBase<DataManager>.getInstance().player.getMine();
        ChargeMoney chargeMoney = player.chargeMoney;

        // Players without a monthly limit have no remaining-money label to animate.
        if (chargeMoney == null || !chargeMoney.isLimitUsing)
        {
            yield break;
        }

        // Starts the display from the old used amount and stores the new total on the player's
        // charge data before animating.
        uint viewNum = chargeMoney.usedMonth;
        chargeMoney.usedMonth += paidNum;
        uint targetNum = chargeMoney.usedMonth;
        // For example, paidNum 120 gives speed 4. paidNum 10 gives 0, which is raised to 1, so the
        // count-down lasts 10 frames.
        uint speed = (paidNum / REMAINING_MONEY_COUNT_DOWN_FRAME);
        speed = speed <= 0 ? 1 : speed;
        int limitMonth = chargeMoney.limitMonth;

        // Steps one frame at a time, clamping the last step to the target. For example, a limit of
        // 5000 and used 500 + 120 shows 4496, 4492, ... down to 4380.
        while (targetNum > viewNum)
        {
            yield return null;
            viewNum += speed;
            if (targetNum < viewNum)
            {
                viewNum = targetNum;
            }
            _curRemainingMoney.text = (limitMonth - viewNum).ToString();
        }
    }

    private void addBuyConfirmDialogTask(
        GameMainWaitDialogTask dialogTask,
        System.Action updateViewCB)
    {
        // The currency display is hidden before the dialog and shown again after it, because the
        // queue runs these three tasks in order.
        _taskQ.add(new Task(
        () =>
        {
            _currencyDisp.undisp();
        }));

        _taskQ.add(dialogTask);

        // The optional callback runs before the currency display comes back.
        _taskQ.add(new Task(
        () =>
        {
            if (updateViewCB != null)
            {
                updateViewCB();
            }

            _currencyDisp.disp();
        }));
    }

    private MasterShopSaleItem getSaleItem(
        MasterShop stoneShop,
        MasterShop euroShop,
        uint itemPackId)
    {
        // Searches the stone shop first and returns its first displayable match. The euro shop is
        // searched only if none is found. Returns null when neither has one.
        MasterShopSaleItem saleItem = null;

        if (stoneShop != null && stoneShop.saleItems != null)
        {
            List<MasterShopSaleItem> saleItems =
                stoneShop.saleItems.FindAll((tmp) => itemPackId == tmp.itemPack.itemPackId);

            foreach (MasterShopSaleItem tmpSaleItem in saleItems)
            {
                // 表示可能期間を超えているので表示不可.
                if (!ShopUtils.isDispEnabled(tmpSaleItem))
                {
                    continue;
                }

                saleItem = tmpSaleItem;
                break;
            }
        }

        if (saleItem != null)
        {
            return saleItem;
        }

        if (euroShop != null && euroShop.saleItems != null)
        {
            List<MasterShopSaleItem> saleItems =
                euroShop.saleItems.FindAll((tmp) => itemPackId == tmp.itemPack.itemPackId);

            foreach (MasterShopSaleItem tmpSaleItem in saleItems)
            {
                // 表示可能期間を超えているので表示不可.
                if (!ShopUtils.isDispEnabled(tmpSaleItem))
                {
                    continue;
                }

                saleItem = tmpSaleItem;
                break;
            }
        }

        return saleItem;
    }

    private void setCloseButtonActive(bool enabled)
    {
        // Close and back are always opposite, so exactly one of them is visible.
        _closeButton.gameObject.SetActive(enabled);
        _backButton.gameObject.SetActive(!enabled);
    }

    private void setSelectShopButtonActive(STATE dispType)
    {
        // Despite the names, these flags show the button for the other shop. In LOADING both are
        // false and both buttons are hidden.
        bool disableBilling = dispType == STATE.WAIT_BILLING_READY ||
                              dispType == STATE.BILLING;
        bool disableNonBilling = (dispType == STATE.NON_BILLING ||
                                  dispType == STATE.NON_BILLING_CATEGORY);

        _billingShopButton.gameObject.SetActive(disableNonBilling);
        // The free-shop button appears only if at least one currency shop was passed in.
        _nonBillingShopButton.gameObject.SetActive(
            disableBilling && (param.euroShop != null || param.stoneShop != null));
    }

    private void dispRemainingMoney()
    {
        // Default before the birth-date check: the adult panel without numbers.
        _dispAdult.SetActive(true);
        _dispYoung.SetActive(false);
    }
}
