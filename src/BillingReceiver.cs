using System;
using System.Collections.Generic;

/// <summary>
/// Hands the store's responses on to the game: each screen sets the callback for the response it
/// waits on (null clears it), and BillingManager passes on what the store sends.
/// </summary>
public class BillingReceiver
{
	/// <summary>
	/// The store plug-in's response codes, which it sends as numbers to BillingManager.OnCallback.
	/// The later names are the screens' names for the same news.
	/// </summary>
	public enum Response
	{
		NORMAL = 0,
		ERROR = 1,
		CANCEL = 2,
		DID_FINISH_REQUEST = 3,
		FINISH_TRANSACTIONS = 4,
		START_PURCHASING = 5,
		UPDATE_TRANSACTIONS = 6,
		ERROR_REQUEST = 7,
		ERROR_TRANSACTIONS = 8,
		ERROR_RECEIPT = 9,
		ERROR_TRANSACTIONS_ADD = 10,

		// product details have arrived
		GOT_PRODUCTS = DID_FINISH_REQUEST,
		PURCHASE = DID_FINISH_REQUEST,
		INIT = DID_FINISH_REQUEST,
		FINISH_RESTORE = DID_FINISH_REQUEST,
		// the store has gone through its unfinished purchases
		RESTORED = FINISH_TRANSACTIONS,
		FAILED_INIT = FINISH_TRANSACTIONS,
		// the product request failed after BillingManager's retries
		FAIL_RESTORE = ERROR_REQUEST,
		SUCCESS_SERVER_CONNECT = ERROR_REQUEST,
		// a purchase has been made and its receipt can be read
		SUCCESS = UPDATE_TRANSACTIONS,
		// a purchase failed
		PURCHASED = ERROR_TRANSACTIONS,
		// a purchase was cancelled or ran out of time
		CANCELED = CANCEL,
		TIMEOUT = ERROR,
		SIGNATURE_VERIFY_TIMEOUT = ERROR_RECEIPT,
		TIMEOUT_OTHER = ERROR_TRANSACTIONS_ADD,
	}

	private static Dictionary<Response, Action> _callbacks = new Dictionary<Response, Action>();

	public static void setCallback(Response responseCode, Action callback)
	{
		if (callback == null)
		{
			_callbacks.Remove(responseCode);
			return;
		}

		_callbacks[responseCode] = callback;
	}

	public static void onCallback(Response responseCode)
	{
		Action callback;
		if (!_callbacks.TryGetValue(responseCode, out callback))
		{
			return;
		}

		callback();
	}
}
