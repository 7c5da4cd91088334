// Stands in for the Partytrack SDK (install and payment tracking for an ad service).
// There is no tracking service here: each call is accepted and nothing is sent.
public static class Partytrack
{
	public static void start(int appId, string appKey)
	{
	}

	public static void sendPayment(string itemName, int itemNum, string currency, double price)
	{
	}
}
