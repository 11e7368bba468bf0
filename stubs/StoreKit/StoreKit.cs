// Stand-in for the StoreKit (App Store) purchasing plug-in: plain product data; purchases and restores end unpaid.
using System;
using System.Collections.Generic;

public class StoreKitProduct
{
	public string productIdentifier;
	public string title;
	public string price;
	public string currencyCode;
}

public static class StoreKitBinding
{
	public static void purchaseProduct(string productIdentifier, int quantity)
	{
		PluginFrames.Later(() =>
		{
			if (StoreKitManager.purchaseFailedEvent != null)
			{
				StoreKitManager.purchaseFailedEvent("payment not made");
			}
		});
	}

	public static void restoreCompletedTransactions()
	{
		PluginFrames.Later(() =>
		{
			if (StoreKitManager.restoreTransactionsFailedEvent != null)
			{
				StoreKitManager.restoreTransactionsFailedEvent("no purchases to restore");
			}
		});
	}
}

public static class StoreKitManager
{
	public static Action<string> purchaseFailedEvent;
	public static Action restoreTransactionsFinishedEvent;
	public static Action<string> restoreTransactionsFailedEvent;
}
