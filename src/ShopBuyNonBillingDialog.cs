/*
 * A shop dialog that lets the player buy one sale item with either stone or money, through a
 * confirmation, a not-enough-currency notice or a success dialog run by a task queue. Both buy
 * buttons call selectBuy, which refuses while _taskQ still holds work and otherwise queues dialog
 * tasks. The confirm button queues a purchase API call and a follow-up task that deducts currency
 * and adds success dialogs only if the API reported success. Update runs _taskQ each frame and
 * refreshes the buttons. close is refused while tasks remain, and forceClose skips that check.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class ShopBuyNonBillingDialog : AbstractDialog<ShopBuyNonBillingDialogParam> {
  [SerializeField] ShopNonBillingCell _cell;
  [SerializeField] UIButtonCustom _stoneButton;
  [SerializeField] UIButtonCustom _moneyButton;
  [SerializeField] CurrencyDialog _currencyDisp;
  [SerializeField] TreasureImage _moneyIcon;
  [SerializeField] TreasureImage _stoneIcon;
  /// <summary>
  /// Shared queue of pending dialog and network tasks; whether it is empty gates new purchases and
  /// ordinary closing, and it is run in Update and ended in onEnd.
  /// </summary>
  TaskQueue _taskQ = new TaskQueue(null, null);
  MessageWindow _messageWindow;

  // ダイアログが開いていくトランジション中にメッセージウィンドウはフレームインする.
  public MessageWindow messageWindow { get { return _messageWindow; } set { _messageWindow = value; } }
  
  // ==============================================================================
  
  public void onClickCancel() {
    // Goes through close, so a cancel press does nothing while purchase tasks are still queued.
    UIInteractionUtils.clickCancelButtonProc(() => close(closeProc));
  }

  public void onClickBuyWithStone() {
    var player = SingletonBase<DataManager>.getInstance().player.getMine();
    // The stone path passes the player's stone getter and subtractor, so selectBuy serves either
    // currency unchanged.
    UIInteractionUtils.clickDecideButtonProc(() => selectBuy(
      param.stoneShop, param.stoneSaleItem,
      LocaleDef.SHOP._1232_MESSAGE_ShopBuyToStone, LocaleDef.COMMON._4_Stone, SoundDef.SE_COMMON._14_DECIDE_STONE,
      player.getStone, player.subStone,
      (saleItem) => {
        // The stone shortage notice has a second button that switches the parent shop to its
        // billing tab and then force-closes this dialog, even with tasks pending.
        var param = new CommonDialogDoubleButtonParam();
        var masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
        param.titleLabel = saleItem.itemPack.name;
        // The notice shows the current stone balance against the price.
        param.contentLabel = UIFormat.replaceNotEnoughCount(
          masterLocale.get(LocaleDef.SHOP._1238_DIALOG_NotEnoughStoneToShopBuy).msg, player.getStone(), saleItem.price);
        param.leftButton.label = masterLocale.get(LocaleDef.COMMON._62_WORD_BACK).msg;
        param.rightButton.label = masterLocale.get(LocaleDef.COMMON._126_ADD_STONE_OF_GET_STONE_FROM_URL).msg;
        param.rightButton.callback = () => {
          this.param.selectShop(ShopDialog.TYPE.BILLING);
          this.forceClose(this.closeProc);
        };
        param.rightButton.se = SoundDef.SE_COMMON._1_CLICK;
        return new GameMainWaitDialogTask(param);
      }
      ),
      null, null, SoundDef.SE_COMMON._0_NONE, SoundDef.SE_COMMON._4_MISS, SoundDef.SE_COMMON._4_MISS);
  }

  public void onClickBuyWithMoney() {
    var player = SingletonBase<DataManager>.getInstance().player.getMine();
    UIInteractionUtils.clickDecideButtonProc(() => selectBuy(
      param.moneyShop, param.moneySaleItem,
      LocaleDef.SHOP._1231_MESSAGE_ShopBuyToMoney, LocaleDef.COMMON._55_Money, SoundDef.SE_COMMON._15_DECIDE_GOLD,
      player.getMoney, player.subMoney,
      (saleItem) => {
        // Unlike the stone path, the money shortage notice has only a close button, and its text
        // also gets the currency word substituted.
        var param = new CommonDialogSingleButtonParam();
        var masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
        param.titleLabel = saleItem.itemPack.name;
        param.contentLabel = UIFormat.replaceCurrency(
          UIFormat.replaceNotEnoughCount(masterLocale.get(LocaleDef.SHOP._1237_DIALOG_NotEnoughMoneyToShopBuy).msg, player.getMoney(), saleItem.price),
          masterLocale.get(LocaleDef.COMMON._55_Money).msg);
        param.button.label = masterLocale.get(LocaleDef.COMMON._63_WORD_CLOSE).msg;
        return new GameMainWaitDialogTask(param);
      }
      ),
      null, null, SoundDef.SE_COMMON._0_NONE, SoundDef.SE_COMMON._4_MISS, SoundDef.SE_COMMON._4_MISS);
  }

  protected override IEnumerator initDialog() {
    Sys.assert(_cell != null, "cell is null.");
    Sys.assert(_stoneButton != null, "stoneButton is null.");
    Sys.assert(_moneyButton != null, "moneyButton is null.");
    Sys.assert(_moneyIcon != null, "moneyIcon is null.");
    Sys.assert(_stoneIcon != null, "stoneIcon is null.");

    // 初期表示時のボタンの有効無効はディレクターからDialogParamで渡してもらっているデータで行う.
    _stoneButton.isEnabled = param.stoneSaleItem != null;
    _moneyButton.isEnabled = param.moneySaleItem != null;
    _cell.setData(new ShopNonBillingCell.Data(param.stoneSaleItem, param.moneySaleItem));

    // The icons are set from zero-valued Money and Stone treasures at medium size.
    _moneyIcon.set(new Money(0), AbstractTreasureImage.IMAGE_SIZE.MIDDLE);
    _stoneIcon.set(new Stone(0), AbstractTreasureImage.IMAGE_SIZE.MIDDLE);
    yield break;
  }

  void Update() {
    // The queue advances once per frame, so the purchase flow moves on only while this dialog's
    // Update runs.
    _taskQ.execute();
    
    updateButtonEnabled();
  }

  protected override void onEnd() {
    base.onEnd();
    // The queue is ended after the base teardown.
    _taskQ.end();
  }

  void updateButtonEnabled() {
    // アイテムが無いときはディレクターから渡された時点でボタンが非アクティブなので、
    // このUpdateの中では面倒くさいのでチェックしない.
    var isEnableBuy = ShopUtils.isBuyEnabled(param.stoneSaleItem != null ? param.stoneSaleItem : param.moneySaleItem);
    // Buyability is checked on the stone item if present, otherwise on the money item, and that
    // one result gates both buttons; e.g. with both items set, the money button follows the stone
    // item's check.
    var isStoneEnabled = param.stoneSaleItem != null && isEnableBuy;
    var isMoneyEnabled = param.moneySaleItem != null && isEnableBuy;
    // The button is assigned only when its state changes, not every frame.
    if (_stoneButton.isEnabled != isStoneEnabled) {
      _stoneButton.isEnabled = isStoneEnabled;
    }
    if (_moneyButton.isEnabled != isMoneyEnabled) {
      _moneyButton.isEnabled = isMoneyEnabled;
    }
  }

  bool selectBuy(MasterShop shop, MasterShopSaleItem saleItem,
                 LocaleDef.SHOP confirmMsgDef, LocaleDef.COMMON currencyDef, SoundDef.SE_COMMON decideSe,
                 Func<uint> getCurrency, Func<uint, bool> subCurrency, Func<MasterShopSaleItem, GameMainWaitDialogTask> getNotEnoughCurrencyDialogTask) {
    // Rejects a purchase while earlier tasks are running, and a missing item for the chosen
    // currency; returning false leaves the queue untouched.
    if (!_taskQ.isEmpty || saleItem == null) {
      return false;
    }

    var tasks = new TaskSystem.Tasks();
    if (!addDispBuyConfirmDialogTasks(tasks, shop, saleItem, confirmMsgDef, currencyDef, decideSe, getCurrency, subCurrency, getNotEnoughCurrencyDialogTask)) {
      return false;
    }
    // The confirmation or shortage dialog is queued as one batch.
    _taskQ.add(tasks);
    return true;
  }

  bool addDispBuyConfirmDialogTasks(TaskSystem.Tasks tasks, MasterShop shop, MasterShopSaleItem saleItem,
                                    LocaleDef.SHOP confirmMsgDef, LocaleDef.COMMON currencyDef, SoundDef.SE_COMMON decideSe,
                                    Func<uint> getCurrency, Func<uint, bool> subCurrency, Func<MasterShopSaleItem, GameMainWaitDialogTask> getNotEnoughCurrencyDialogTask) {
    if (!_taskQ.isEmpty) {
      return false;
    }
    var masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
    GameMainWaitDialogTask dialogTask = null;
    // Compares the price with the balance at click time; e.g. price 300 with 250 stone shows the
    // shortage dialog, while price 250 with 250 goes to confirmation.
    if (saleItem.price > getCurrency()) {
      dialogTask = getNotEnoughCurrencyDialogTask(saleItem);
    } else {
      dialogTask = new GameMainWaitDialogTask(
        new CommonDialogDoubleButtonParam {
          titleLabel = masterLocale.get(LocaleDef.SHOP._1226_DIALOG_ShopBuyConfirm).msg,
          contentLabel = UIFormat.replaceShopBuyConfirm(masterLocale.get(confirmMsgDef).msg, masterLocale.get(currencyDef).msg, saleItem.price, saleItem.itemPack.name),
          leftButton = {
            label = masterLocale.get(LocaleDef.COMMON._8_WORD_CANCEL).msg,
            se = SoundDef.SE_COMMON._1_CLICK,
          },
          rightButton = {
            label = masterLocale.get(LocaleDef.ITEM._1178_WORD_BuyItem).msg,
            se = decideSe,
            callback = () => {
              // Set by the API success callback and read by the later task in the same queue,
              // which runs after the API task.
              var succeedBuy = false;

              // The API call and its follow-up go into this nested queue, which is added to _taskQ
              // as one entry, so _taskQ is not empty while they are queued.
              var buyItemTaskQ = new TaskQueue(null, null);
              {
                // 購入API.
                var api = new NetworkApiShopBuy();
                api.shop = shop;
                api.saleItem = saleItem;
                api.successConnectCallback = (req, res) => {
                  var player = SingletonBase<DataManager>.getInstance().player.getMine();
                  // Only ITEM-type contents of the pack are added to the local inventory; other
                  // gift types are skipped.
                  foreach (var shopItem in saleItem.itemPack.items) {
                    if (shopItem.contentType != Gift.TYPE.ITEM) {
                      continue;
                    }
                    player.addItem(shopItem.contentId, shopItem.count);
                  }
                  succeedBuy = true;
                };
                buyItemTaskQ.add(new NetworkApiTask(api));
              }
              {
                // 購入の結果を見て購入処理.
                buyItemTaskQ.add(new Task(() => {
                  var tasks2 = new TaskSystem.Tasks();
                  if (succeedBuy) {
                    // Currency is subtracted locally only after server success; the price was
                    // checked against the balance before the confirmation was shown.
                    var ret = subCurrency(saleItem.price); // 通貨の消費.
                    Sys.assert(ret, "Not enough " + currencyDef + ".");
                    // メッセージ出力.
                    addDispBuySucceedMessageDialogTasks(tasks2, saleItem);
                  }
                  // The follow-up tasks are appended to the same nested queue, so the success
                  // dialogs come after this task; after a failed API call the added batch is
                  // empty.
                  buyItemTaskQ.add(tasks2);
                }));
              }
              _taskQ.add(buyItemTaskQ);
            },
            
          },
        });
    }
    tasks.Add(dialogTask);
    return true;
  }
  /// 購入成功時のメッセージ画面遷移や、ホーム画面に戻る処理.
  bool addDispBuySucceedMessageDialogTasks(TaskSystem.Tasks tasks, MasterShopSaleItem saleItem) {
    // キャラガチャチェック.
    var isGachaChara = false;
    var dataMan = SingletonBase<DataManager>.getInstance();
    var masterLocale = dataMan.masterLocale;
    var masterItem = dataMan.masterItem;
    // The first ITEM content whose master entry has the ADD_CHARACTER effect marks the purchase as
    // a character one and ends the scan.
    foreach (var shopItem in saleItem.itemPack.items) {
      if (shopItem.contentType != Gift.TYPE.ITEM) {
        continue;
      }
      var masterDataItem = masterItem.get(shopItem.contentId);
      if (masterDataItem.effectType != MasterItem.EFFECT_TYPE.ADD_CHARACTER) {
        continue;
      }
      isGachaChara = true;
      break;
    }

    // 購入完了ダイアログ.
    var dialogParam = new CommonDialogSingleButtonParam();
    dialogParam.titleLabel = masterLocale.get(LocaleDef.SHOP._1230_DIALOG_ShopBuySucceed).msg;
    dialogParam.contentLabel = UIFormat.replaceItemName(masterLocale.get(LocaleDef.SHOP._1229_DIALOG_ShopBuySucceed).msg, saleItem.itemPack.name);
    dialogParam.button.label = masterLocale.get(LocaleDef.COMMON._63_WORD_CLOSE).msg;
    // For ordinary purchases, closing the success dialog force-closes this dialog; for character
    // purchases this dialog stays open and the next task moves to the CharaMake scene.
    if (!isGachaChara) {
      dialogParam.button.callback = () => {
        forceClose();
      };
    }
    // 交換メッセージ.
    var messageParam = new MessageWindowParam();
    // Success lines come from the master message data, each with the item pack name substituted.
    var messageParamQueue = MessageUtils.getMessageQueue<MasterShopBuySuccessMessage>(
      dataMan.masterMessage.getShopBuySuccessMessagess,
      (str) => {
        return UIFormat.replaceItemName(str, saleItem.itemPack.name);
      }
      );
    messageParam.messageParamQueue = messageParamQueue;
    // 登録.
    tasks.Add(new GameMainWaitDialogTask(dialogParam, messageParam));
    // キャラガチャチェック.
    if (isGachaChara) {
      // Added after the success dialog task, so the scene change follows that dialog in the queue.
      tasks.Add(new Task(() => {
        var param = new SectionManager.SectionParam();
        param.nextSceneName = "CharaMake";
        SingletonBaseWithGameObject<SectionManager>.getInstance().moveSection(param);
      }));
    }
    return true;
  }
  /// 購入失敗時のメッセージ画面遷移.
  bool addDispBuyFailedMessageDialogTasks(TaskSystem.Tasks tasks, MasterShopSaleItem saleItem) {
    var masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;
    // Same layout as the success dialog, but with failure texts and no button callback.
    var dialogParam = new CommonDialogSingleButtonParam();
    dialogParam.titleLabel = masterLocale.get(LocaleDef.SHOP._1228_DIALOG_ShopBuyFailed).msg;
    dialogParam.contentLabel = UIFormat.replaceItemName(masterLocale.get(LocaleDef.SHOP._1227_DIALOG_ShopBuyFailed).msg, saleItem.itemPack.name);
    dialogParam.button.label = masterLocale.get(LocaleDef.COMMON._63_WORD_CLOSE).msg;
    tasks.Add(new GameMainWaitDialogTask(dialogParam));
    return true;
  }
  // 外枠ダイアログが閉じ終わったときのコールバック  
  void closeProc() {
    // Hides the currency display and frames out the message window only if one was assigned.
    _currencyDisp.undisp();
    // メッセージウィンドウをフレームアウトさせる.
    if (_messageWindow != null) {
      _messageWindow.frameOut();
    }
  }

  protected override bool close(Action callback = null) {
    // Because of the short-circuit, base.close is not even tried while tasks remain, and false is
    // returned.
    return _taskQ.isEmpty && base.close(callback);
  }

  bool forceClose(Action callback = null) {
    // Skips the queue check; called from callbacks that run while the queue is still busy, such as
    // the billing switch and the success dialog button.
    return base.close(callback);
  }
}
