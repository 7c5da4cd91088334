// Stands in for the store plug-in's purchase side (AbstractBillingServer: product details,
// purchases, receipts, restore). There is no store here, and nothing is paid: the details of a
// product asked for are its id as its title and description, a price of 0 and the currency code
// XXX (no currency); a purchase completes only where a caller (a test) has put one in with
// setPurchase, and otherwise the store answers that the purchase was cancelled. Answers go to the
// receiver object as the plug-in's numeric response codes, see AbstractBillingReceiver.
using System.Collections.Generic;

public class AbstractBillingServer
{
	// response codes of the plug-in (BillingReceiver.Response in the game)
	private const int CANCEL = 2;
	private const int DID_FINISH_REQUEST = 3;
	private const int FINISH_TRANSACTIONS = 4;
	private const int START_PURCHASING = 5;
	private const int UPDATE_TRANSACTIONS = 6;

	private class Purchase
	{
		public string receiptJson;
		public string signature;
		public string transactionId;
	}

	private static bool _started = false;
	private static HashSet<string> _asked = new HashSet<string>();
	private static HashSet<string> _requested = new HashSet<string>();
	private static Dictionary<string, Purchase> _unfinished = new Dictionary<string, Purchase>();
	private static string _lastReceiptJson = string.Empty;
	private static string _lastTransactionId = string.Empty;
	private static string _lastReceiptSignature = string.Empty;

	/// <summary>
	/// Puts in a paid purchase of a product that the game has not finished yet: a buy of that
	/// product completes with it, and a restore finds it until finishPurchase.
	/// </summary>
	public static void setPurchase(string productId, string receiptJson, string signature, string transactionId)
	{
		_unfinished[productId] = new Purchase() { receiptJson = receiptJson, signature = signature, transactionId = transactionId };
	}

	public static void initProductServer()
	{
		_started = true;
	}

	public static void endProductServer()
	{
		_started = false;
	}

	public static bool enabledBuy()
	{
		return _started;
	}

	public static void startReceipt()
	{
	}

	public static void addPurchaseDetale(string productId)
	{
		_asked.Add(productId);
	}

	/// <summary>
	/// Answers the details of the products asked for, then goes through the unfinished purchases.
	/// </summary>
	public static void requestPurchaseDetales(string publicKey)
	{
		_requested.UnionWith(_asked);
		AbstractBillingReceiver.send(DID_FINISH_REQUEST);
		AbstractBillingReceiver.send(FINISH_TRANSACTIONS);
	}

	public static string getProductInfoTitle(string productId)
	{
		return _requested.Contains(productId) ? productId : null;
	}

	public static string getProductInfoDescription(string productId)
	{
		return _requested.Contains(productId) ? productId : null;
	}

	public static string getProductInfoPrice(string productId)
	{
		return _requested.Contains(productId) ? "0" : null;
	}

	public static string getProductInfoPriceCurrency(string productId)
	{
		return _requested.Contains(productId) ? "XXX" : null;
	}

	public static void buy(string productId, string payload)
	{
		Purchase purchase;
		if (!_started || !_unfinished.TryGetValue(productId, out purchase))
		{
			AbstractBillingReceiver.send(CANCEL);
			return;
		}

		AbstractBillingReceiver.send(START_PURCHASING);
		setLast(purchase);
		AbstractBillingReceiver.send(UPDATE_TRANSACTIONS);
	}

	/// <summary>
	/// True when the store holds an unfinished purchase of the product, which becomes the last
	/// receipt.
	/// </summary>
	public static bool restorePurchase(string productId)
	{
		Purchase purchase;
		if (!_unfinished.TryGetValue(productId, out purchase))
		{
			return false;
		}

		setLast(purchase);
		return true;
	}

	/// <summary>
	/// Finishes (consumes) the product's unfinished purchase; false when there is none.
	/// </summary>
	public static bool finishPurchase(string productId)
	{
		return _unfinished.Remove(productId);
	}

	public static string getLastReceiptJson()
	{
		return _lastReceiptJson;
	}

	public static string getLastTransactionId()
	{
		return _lastTransactionId;
	}

	public static string getLastReceiptSignature()
	{
		return _lastReceiptSignature;
	}

	private static void setLast(Purchase purchase)
	{
		_lastReceiptJson = purchase.receiptJson;
		_lastReceiptSignature = purchase.signature;
		_lastTransactionId = purchase.transactionId;
	}
}
