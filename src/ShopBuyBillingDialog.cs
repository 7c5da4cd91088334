/*
 * Purchase dialog for one billing product. onClickBuy queues an optional age-input step, then a
 * task that shows the connecting overlay and a screen mask, sets _isPurchasing and checks that the
 * device can buy. The same task creates a deposit transaction on the server, queues a local save
 * and sends the store purchase request. initDialog registers BillingManager callbacks. Success
 * updates the server with the receipt, credits stones and shows the result; the PURCHASED response
 * clears the transaction and reports failure; cancellations and timeouts reset state and raise an
 * error. _isPurchasing blocks new purchases and every close.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShopBuyBillingDialog : AbstractDialog<ShopBuyBillingDialogParam>
{
	private const int BILLING_BUY_NUM = 1;

	//================================================
	//

	[SerializeField]
	private ShopBillingCell _cell = null;

	[SerializeField]
	private CurrencyDialog _currencyDisp = null;


	/// <summary>
	/// When set, closeProc frames this window out as the dialog closes.
	/// </summary>
	private MessageWindow _messageWindow;
	public MessageWindow messageWindow
	{
		get
		{
			return _messageWindow;
		}
		set
		{
			_messageWindow = value;
		}
	}

	/// <summary>
	/// Raised when the purchase task starts and cleared on each failure path and on store success.
	/// While it is true, the buy button is ignored and both close and forceClose return false.
	/// </summary>
	private bool _isPurchasing = false;
	/// <summary>
	/// Kept so the same mask instance can be passed back to endDispScreenMask.
	/// </summary>
	private ScreenMask _screenMask;

	private TaskQueue _taskQ = new TaskQueue();

	//------------------------------------------------
	//
	//------------------------------------------------
	public void onClickBuy()
	{
		// Read before clickButtonProc, so the age flag and the button sound reflect the state at
		// click time.
		var player = SingletonBase<DataManager>.getInstance().player.getMine();
		var chargeMoney = player.chargeMoney;
		var isRegisteredBirth = chargeMoney.isRegisteredBirth;

		UIInteractionUtils.clickButtonProc(() =>
		{
			return !_isPurchasing;
		}, () =>
		{
			// Without a registered birth date, the age dialog and an onAgeAuth task run ahead of
			// the purchase task. Cancelling calls forceEnd on the queue, which drops the purchase
			// task.
			if (!isRegisteredBirth)
			{
				ShopAgeInputDialogParam p = new ShopAgeInputDialogParam();
				p.onCancel = () =>
				{
					// After the purchase dialog has closed, a late cancel leaves the queue alone.
					if (closed) return;
					_taskQ.forceEnd();
				};
				_taskQ.add(new GameMainWaitDialogTask(p));
				_taskQ.add(new Task(() =>
				{
					if (param.onAgeAuth == null) return;
					param.onAgeAuth();
				}));
			}

			var om = SingletonBaseWithGameObject<OverlayManager>.getInstance();

			_taskQ.add(new Task(() =>
			{
				om.dispSystemConnecting();
				_screenMask = om.dispScreenMask();
				// From here until a callback clears it, neither close path can close the dialog.
				_isPurchasing = true;

				// 購入処理
				var billing = SingletonBaseWithGameObject<BillingManager>.getInstance();

				// 端末が購入出来ない場合
				if (!billing.enabledBuy)
				{
					var locale = SingletonBase<DataManager>.getInstance().masterLocale;
					var tasks = new TaskSystem.Tasks();
					if (!addCommonDialogSingleButtonTasks(tasks,
						locale.get(LocaleDef.COMMON.ERROR).msg,
						UIFormat.replaceItemName(locale.get(LocaleDef.SHOP.PURCHASE_NOT_ALLOWED).msg, param.product.masterProduct.productName),
						locale.get(LocaleDef.COMMON.BUTTON_SELECT).msg,
						() =>
						{
							// The flag is cleared before forceClose, because forceClose refuses
							// while a purchase is in progress.
							om.endSystemConnecting();
							om.endDispScreenMask(_screenMask);
							_screenMask = null;
							_isPurchasing = false;
							forceClose();
						}
					)) return;
					_taskQ.add(tasks);
					return;
				}

				var productId = param.product.billingProduct.productId;

				// 進行中のトランザクションを作る
				var srv = new NetworkApiShopDepositCreate();
				srv.productId = productId;
				srv.successConnectCallback = (request, response) =>
				{
					// bridgeTransIdが作れなかった場合(通信エラーなどでリクエストが生成されなかった場合)
					if (player.bridgeTransId == 0)
					{
						var locale = SingletonBase<DataManager>.getInstance().masterLocale;
						var tasks = new TaskSystem.Tasks();
						if (!addCommonDialogSingleButtonTasks(tasks,
							locale.get(LocaleDef.COMMON.ERROR).msg,
							locale.get(LocaleDef.SHOP.PURCHASE_ERROR).msg,
							locale.get(LocaleDef.COMMON.BUTTON_SELECT).msg,
							() =>
							{
								om.endSystemConnecting();
								om.endDispScreenMask(_screenMask);
								_screenMask = null;
								_isPurchasing = false;
								forceClose();
							}
						)) return;
						_taskQ.add(tasks);
						return;
					}

					// Stored on the player so the success callback can send the same product id
					// with the receipt.
					player.productId = productId;

					// ローカルセーブ
					_taskQ.add(new LocalSaveTask());

					// 購入処理
					_taskQ.add(new Task(() =>
					{
						// The server-issued transaction id goes to the store request as text.
						billing.purchaseRequest(productId, player.bridgeTransId.ToString());
					}));
				};
				_taskQ.add(new NetworkApiTask(srv));
			}));
		}, null, isRegisteredBirth ? SoundDef.SE_COMMON.BUY_GEM : SoundDef.SE_COMMON.DECIDE);
	}

	public void onClickCancel()
	{
		// Cancelling goes through close, which fails while a purchase is running or tasks are
		// still queued.
		UIInteractionUtils.clickCancelButtonProc(() => { return close(closeProc); });
	}

	//------------------------------------------------
	//
	//------------------------------------------------
	protected override IEnumerator initDialog()
	{
		Sys.assert(_cell != null, "cell is null.");
		Sys.assert(_currencyDisp != null, "currencyDisp is null.");

		// 購入情報をセット
		_cell.setData(new ShopBillingCell.Data(param.product));

		var billing = SingletonBaseWithGameObject<BillingManager>.getInstance();
		var dataManager = SingletonBase<DataManager>.getInstance();
		var player = dataManager.player.getMine();
		var om = SingletonBaseWithGameObject<OverlayManager>.getInstance();

		// 購入結果のアプリ側処理

		// 購入成功後
		billing.setCallback(BillingReceiver.Response.SUCCESS, () =>
		{
			// きちんと購入できていたら
			if (BillingManager.forbid) return;
			// When BillingManager.forbid is set, the success response is ignored and _isPurchasing
			// stays raised.
			_isPurchasing = false;

			// 成功
			var srv = new NetworkApiShopDepositUpdate();
			srv.bridgeTransId = player.bridgeTransId;
			srv.productId = player.productId;
			srv.purchase = billing.lastReceipt;
			srv.signature = billing.lastSignature;
			srv.successConnectCallback = (request, response) =>
			{
				// The store purchase is finished only after the server accepted the receipt; then
				// the transaction id and product id are cleared.
				billing.finishBuy(player.productId);

				// トランザクションの切断
				player.invalidationBridgeTransId();

				player.productId = string.Empty;

				// ローカルセーブ
				_taskQ.add(new LocalSaveTask());

				MasterProduct masterProduct = param.product.masterProduct;

				// Credits paid and bonus counts together; 100 paid plus 20 bonus adds 120 stones.
				uint acquisition = masterProduct.paidNum + masterProduct.bonusNum;
				player.addStone(acquisition);

				Partytrack.sendPayment(masterProduct.productName, 1, param.product.billingProduct.priceCurrency, masterProduct.price);

				om.endSystemConnecting();
				var locale = SingletonBase<DataManager>.getInstance().masterLocale;
				var tasks = new TaskSystem.Tasks();

				// Builds the shop success messages with the product name filled in, for the result
				// dialog's message window.
				var messageQueue = MessageUtils.getMessageQueue(dataManager.masterMessage.getShopBuySuccessMessagess, (str) => UIFormat.replaceItemName(str, param.product.masterProduct.productName));

				MessageWindowParam messageParam = new MessageWindowParam();
				messageParam.messageParamQueue = messageQueue;

				if (!addCommonDialogSingleButtonTasks(tasks,
					locale.get(LocaleDef.COMMON.ERROR).msg,
					UIFormat.replaceItemName(locale.get(LocaleDef.SHOP.PURCHASE_SUCCESS).msg, param.product.masterProduct.productName),
					locale.get(LocaleDef.COMMON.BUTTON_SELECT).msg,
					() =>
					{
						// _isPurchasing was already cleared on success, so forceClose can close;
						// onBuy runs after closing.
						om.endDispScreenMask(_screenMask);
						_screenMask = null;
						forceClose();
						if (param.onBuy != null) param.onBuy();
					}, messageParam
				)) return;
				_taskQ.add(tasks);

			};
			_taskQ.add(new NetworkApiTask(srv));
		});

		// 購入失敗後
		billing.setCallback(BillingReceiver.Response.PURCHASED, () =>
		{
			// トランザクションの切断
			player.invalidationBridgeTransId();

			player.productId = string.Empty;

			// ローカルセーブ
			_taskQ.add(new LocalSaveTask());

			// 失敗した
			om.endSystemConnecting();
			var locale = SingletonBase<DataManager>.getInstance().masterLocale;
			var tasks = new TaskSystem.Tasks();
			if (!addCommonDialogSingleButtonTasks(tasks,
				locale.get(LocaleDef.COMMON.ERROR).msg,
				UIFormat.replaceItemName(locale.get(LocaleDef.SHOP.PURCHASE_FAILURE).msg, param.product.masterProduct.productName),
				locale.get(LocaleDef.COMMON.BUTTON_SELECT).msg,
				() =>
			{
				om.endDispScreenMask(_screenMask);
				_screenMask = null;
				_isPurchasing = false;
				forceClose();
			}
			)) return;
			_taskQ.add(tasks);
		});

		// 購入失敗キャンセル。アプリの復帰後にキャンセルが発生した場合
		Action action = () =>
		{
			// Shared by four store responses. It removes the overlays and raises a
			// purchase-failure error, but leaves the dialog open.
			om.endSystemConnecting();
			om.endDispScreenMask(_screenMask);
			_screenMask = null;
			_isPurchasing = false;
			SingletonBase<ErrorManager>.getInstance().error(ErrorManager.ERROR.PURCHASE_FAILURE);
		};
		billing.setCallback(BillingReceiver.Response.CANCELED, action);	// ユーザーのキャンセル
		billing.setCallback(BillingReceiver.Response.TIMEOUT, action);	// タイムアウト
		billing.setCallback(BillingReceiver.Response.SIGNATURE_VERIFY_TIMEOUT, action);	// ユーザー側のタイムアウトとアプリ側のタイムアウトが競合した場合
		billing.setCallback(BillingReceiver.Response.TIMEOUT_OTHER, action);	// その他のエラー

		yield break;
	}

	private void Update()
	{
		_taskQ.execute();
	}

	/// <summary>
	/// Adds a one-button dialog to tasks; its close runs callback, and messageWindowParam is
	/// optional. The return value is always true.
	/// </summary>
	private bool addCommonDialogSingleButtonTasks(TaskSystem.Tasks tasks, string titleLabel, string contentLabel, string buttonLabel, System.Action callback, MessageWindowParam messageWindowParam = null)
	{
		var contentParam = new CommonDialogSingleButtonParam();
		contentParam.titleLabel = titleLabel;
		contentParam.contentLabel = contentLabel;
		contentParam.button.label = buttonLabel;
		contentParam.onClose = callback;

		// 管理系の通信をさせたくない為、singletonのapiにさせない
		tasks.Add(new GameMainWaitDialogTask(contentParam, messageWindowParam));

		return true;
	}
		
	protected override bool close(Action callback = null)
	{
		if (_isPurchasing)
		{
			return false;
		}

		// A normal close also waits until every queued task has finished.
		return _taskQ.isEmpty && base.close(callback);
	}
	
	/// <summary>
	/// Skips the empty-queue check, so result dialogs can close this dialog while their own task is
	/// still queued; closeProc runs on close.
	/// </summary>
	protected bool forceClose()
	{
		if (_isPurchasing)
		{
			return false;
		}
		
		return base.close(closeProc);
	}

	private void closeProc()
	{
		// Hides the currency display and, if a message window was assigned, frames it out.
		_currencyDisp.undisp();
		if (_messageWindow != null)
		{
			_messageWindow.frameOut();
		}
	}
}
