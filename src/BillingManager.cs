/*
 * Singleton that connects a native billing backend, reached through static AbstractBillingServer
 * calls, to BillingReceiver. Start builds a table from response code to handler, starts the
 * product server and receipt observation, and registers this object's name. Response codes then
 * arrive as numeric strings in OnCallback and are dispatched through the table. Most handlers
 * forward the code to BillingReceiver.onCallback, while request errors are retried a few times
 * first. initProducts registers product IDs and requests their store details, and createProducts
 * later joins those details with the master data.
 */
using System.Collections.Generic;


public class BillingManager : SingletonBaseWithGameObject<BillingManager>
{
	public const int PRODUCT_REQUEST_REDIRECT_CNT = 3;

	/// <summary>
	/// Counts the retries of the product-detail request. initProducts resets it to zero.
	/// </summary>
	private int _productRequestRedirectCnt = 0;
	private MasterProduct[] _masterProducts = null;
	private string _publicKey = string.Empty;
	private Dictionary<BillingReceiver.Response, System.Action<BillingReceiver.Response>> _responseCallbackTable;
	private static bool _forbid = false;

	public string lastReceipt { get { return AbstractBillingServer.getLastReceiptJson(); } }
	public string lastTransactionId { get { return AbstractBillingServer.getLastTransactionId(); } }
	public string lastSignature { get { return AbstractBillingServer.getLastReceiptSignature(); } }

	// 課金処理に係る処理が可能かどうか
	public bool enabledBuy {
		get {
			return AbstractBillingServer.enabledBuy();
		}
	}

	// 課金処理禁止フラグ
	public static bool forbid { get { return _forbid; } }

	/// <summary>
	/// 課金処理不可設定
	/// </summary>
	public static void forbidBilling()
	{
		_forbid = true;
	}

	/// <summary>
	/// Product IDs are registered before the details request is sent. With an empty key no request
	/// is made and ERROR_REQUEST goes directly to BillingReceiver, skipping the retry path.
	/// _masterProducts then stays unset, so createProducts returns an empty list.
	/// </summary>
	public void initProducts(MasterProduct[] masterProducts, string publicKey)
	{
		// リクエスト回数をゼロにする
		_productRequestRedirectCnt = 0;

		foreach (MasterProduct masterProduct in masterProducts)
		{
			AbstractBillingServer.addPurchaseDetale(masterProduct.productId);
		}

		_publicKey = publicKey;

		if (string.IsNullOrEmpty(_publicKey))
		{
			BillingReceiver.onCallback(BillingReceiver.Response.ERROR_REQUEST);
		}
		else
		{
			AbstractBillingServer.requestPurchaseDetales(publicKey);

			_masterProducts = masterProducts;
		}
	}

	/// <summary>
	/// Builds one Product per master entry that has a non-empty title, description, price and
	/// currency from the store. Entries missing any of these are left out rather than shown
	/// half-filled.
	/// </summary>
	public List<Product> createProducts()
	{
		var products = new List<Product>();
    
		if(_masterProducts == null)
		{
			return products;
		}

		foreach(var masterProduct in _masterProducts)
		{
			var productInfo = new BillingProduct();
      
			productInfo.productId = masterProduct.productId;
			productInfo.name = AbstractBillingServer.getProductInfoTitle(masterProduct.productId);

			if(string.IsNullOrEmpty(productInfo.name))
			{
				continue;
			}
      
			productInfo.desc = AbstractBillingServer.getProductInfoDescription(masterProduct.productId);

			if(string.IsNullOrEmpty(productInfo.desc))
			{
				continue;
			}
      
			productInfo.price = AbstractBillingServer.getProductInfoPrice(masterProduct.productId);

			if(string.IsNullOrEmpty(productInfo.price))
			{
				continue;
			}
      
			productInfo.priceCurrency = AbstractBillingServer.getProductInfoPriceCurrency(masterProduct.productId);

			if(string.IsNullOrEmpty(productInfo.priceCurrency))
			{
				continue;
			}

			products.Add(new Product(masterProduct, productInfo));
		}

		return products;
	}

	/// <summary>
	/// Registers a callback for the given response code that sets a local flag. It returns a
	/// TaskSystem holding a single task that stays RUNNING until that flag is set.
	/// </summary>
	public TaskSystem createResponseTask(BillingReceiver.Response responseCode, Task.TaskInit init = null, Task.TaskEnd end = null)
	{
		bool isEnd = false;

		this.setCallback(responseCode, () =>
		{
			isEnd = true;
		});

		var task = new Task(
			init,
			() =>
			{
				if(isEnd)
				{
					return TaskSystem.RESULT.END;
				}
        
				return TaskSystem.RESULT.RUNNING;
			},
			end
		);

		var tasks = new TaskSystem();

		tasks.add(task);

		return tasks;
	}

	public void setCallback(BillingReceiver.Response responseCode, System.Action callback)
	{
		BillingReceiver.setCallback(responseCode, callback);
	}

	/// <summary>
	/// 購入リクエスト
	/// </summary>
	public void purchaseRequest(string productId, string payload)
	{
		AbstractBillingServer.buy(productId, payload);
	}

	public bool restore(string productId)
	{
		return AbstractBillingServer.restorePurchase(productId);
	}

	public bool finishBuy(string productId)
	{
		return AbstractBillingServer.finishPurchase(productId);
	}

	/// <summary>
	/// Shows a one-button store-error dialog. Sound and the scene are paused before it opens.
	/// Closing it stops all sound, releases the pause and returns to the title section.
	/// </summary>
	public void failedProductRequestProc()
	{
		MasterLocaleDriver masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;

		// ダイアログ情報
		var param = new CommonDialogSingleButtonParam();

		param.titleLabel = masterLocale.get(LocaleDef.TITLE.STORE_ERROR1_TITLE).msg;
		param.contentLabel = masterLocale.get(LocaleDef.TITLE.STORE_ERROR1_CONTENT).msg;
		param.button.label = masterLocale.get(LocaleDef.COMMON.ENSURE_BTN).msg;
		param.onStart = () =>
		{
			// チュートリアル優先
			SingletonBaseWithGameObject<NewTutorialManager>.getInstance().execTutorial(NewTutorialDef.TIMING.NO_TICKET_TRADE_CMP);
		};

		var sndMg = SingletonBaseWithGameObject<SoundManager>.getInstance();
		var scMg = SingletonBaseWithGameObject<SceneManager>.getInstance();

		sndMg.pauseAll();
		scMg.pause();

		param.onEnd = () =>
		{
			sndMg.stopAllSound();
			sndMg.releasePauseAll();
			SingletonBaseWithGameObject<SectionManager>.getInstance().moveToTitle();
		};

		var overMg = SingletonBaseWithGameObject<OverlayManager>.getInstance();

		overMg.dispSystemDialogSingleButton(param);
	}

	/// <summary>
	/// Every code the backend may send must be in this table, because OnCallback silently drops any
	/// code that is missing.
	/// </summary>
	private void Start()
	{
		// 処理を対応するメソッドに委譲する辞書を作る
		_responseCallbackTable = new Dictionary<BillingReceiver.Response, System.Action<BillingReceiver.Response>>();

		_responseCallbackTable.Add(BillingReceiver.Response.NORMAL, normalCallback);
		_responseCallbackTable.Add(BillingReceiver.Response.ERROR, errorCallback);
		_responseCallbackTable.Add(BillingReceiver.Response.CANCEL, cancelCallback);
		_responseCallbackTable.Add(BillingReceiver.Response.DID_FINISH_REQUEST, didFinishRequestCallback);
		_responseCallbackTable.Add(BillingReceiver.Response.FINISH_TRANSACTIONS, finishTransactionsCallback);
		_responseCallbackTable.Add(BillingReceiver.Response.START_PURCHASING, startPurchasingCallback);
		_responseCallbackTable.Add(BillingReceiver.Response.UPDATE_TRANSACTIONS, updateTransactionsCallback);
		_responseCallbackTable.Add(BillingReceiver.Response.ERROR_REQUEST, errorRequestCallback);
		_responseCallbackTable.Add(BillingReceiver.Response.ERROR_TRANSACTIONS, errorTransactionsCallback);
		_responseCallbackTable.Add(BillingReceiver.Response.ERROR_RECEIPT, errorReceiptCallback);
		_responseCallbackTable.Add(BillingReceiver.Response.ERROR_TRANSACTIONS_ADD, errorTransactionsAddCallback);

		AbstractBillingServer.initProductServer();

		// 課金処理可能状態か
		AbstractBillingServer.enabledBuy();

		// OSのレシート参照開始
		AbstractBillingServer.startReceipt();

		AbstractBillingReceiver.setGameObjectName(this.gameObject.name);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		AbstractBillingServer.endProductServer();
	}

	/// <summary>
	/// The message must be a decimal integer, or int.Parse throws. The int-to-enum cast does not
	/// validate, so unknown values are filtered by the table lookup below.
	/// </summary>
	private void OnCallback(string message)
	{
		BillingReceiver.Response responseCode = (BillingReceiver.Response)int.Parse(message);

		// 辞書に登録されているか判定
		if (!_responseCallbackTable.ContainsKey(responseCode))
		{
			return;
		}

		// 辞書の中からレスポンスをキーにメソッドを取得
		System.Action<BillingReceiver.Response> action = _responseCallbackTable[responseCode];

		// 処理が登録されているか判定
		if (action == null)
		{
			return;
		}

		// 処理を呼び出し
		action(responseCode);
	}

	private void normalCallback(BillingReceiver.Response responseCode)
	{
		BillingReceiver.onCallback(responseCode);
	}

	public void errorCallback(BillingReceiver.Response responseCode)
	{
		BillingReceiver.onCallback(responseCode);
	}

	private void cancelCallback(BillingReceiver.Response responseCode)
	{
		BillingReceiver.onCallback(responseCode);
	}

	private void didFinishRequestCallback(BillingReceiver.Response responseCode)
	{
		// パブリック鍵を見えなくしておく
		if (_publicKey != null)
		{
			_publicKey = string.Empty.PadLeft(_publicKey.Length);
		}

		BillingReceiver.onCallback(responseCode);
	}

	private void finishTransactionsCallback(BillingReceiver.Response responseCode)
	{
		BillingReceiver.onCallback(responseCode);
	}

	private void startPurchasingCallback(BillingReceiver.Response responseCode)
	{
		BillingReceiver.onCallback(responseCode);
	}

	private void updateTransactionsCallback(BillingReceiver.Response responseCode)
	{
		BillingReceiver.onCallback(responseCode);
	}

	/// <summary>
	/// Retries while the counter is at most 3. Errors 1–4 (counter 0–3) each resend the request,
	/// and the fifth blanks the key and forwards ERROR_REQUEST.
	/// </summary>
	private void errorRequestCallback(BillingReceiver.Response responseCode)
	{
		// リクエスト回数が最大で無い場合
		if (_productRequestRedirectCnt <= PRODUCT_REQUEST_REDIRECT_CNT)
		{
			// リダイレクトカウントを入れる
			_productRequestRedirectCnt++;

			// リトライ
			AbstractBillingServer.requestPurchaseDetales(_publicKey);
		}
		// それ以外
		else
		{
			// パブリック鍵を見えなくしておく
			if (_publicKey != null)
			{
				_publicKey = string.Empty.PadLeft(_publicKey.Length);
			}

			BillingReceiver.onCallback(responseCode);
		}
	}

	private void errorTransactionsCallback(BillingReceiver.Response responseCode)
	{
		BillingReceiver.onCallback(responseCode);
	}

	private void errorReceiptCallback(BillingReceiver.Response responseCode)
	{
		BillingReceiver.onCallback(responseCode);
	}

	private void errorTransactionsAddCallback(BillingReceiver.Response responseCode)
	{
		BillingReceiver.onCallback(responseCode);
	}
}
