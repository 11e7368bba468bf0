// Stand-in for the StoreKit (App Store) purchasing plug-in: plain product data; purchases and restores end unpaid unless a test sets Paid.
using System;
using System.Collections.Generic;

public class StoreKitProduct
{
	public string productIdentifier;
	public string title;
	public string price;
	public string currencyCode;
}

public class StoreKitTransaction
{
	public string productIdentifier;
	public int quantity;
}

public static class StoreKitBinding
{
	// Set only by tests: purchases then succeed and restores finish.
	public static bool Paid;

	public static void requestProductData(string[] productIdentifiers)
	{
		List<StoreKitProduct> products = new List<StoreKitProduct>();
		foreach (string id in productIdentifiers)
		{
			products.Add(new StoreKitProduct { productIdentifier = id, title = StoreCatalog.Name(id), price = (StoreCatalog.PriceInCents(id) / 100f).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture), currencyCode = "USD" });
		}
		PluginFrames.Later(() => { if (StoreKitManager.productListReceivedEvent != null) StoreKitManager.productListReceivedEvent(products); });
	}

	public static void purchaseProduct(string productIdentifier, int quantity)
	{
		bool paid = Paid;
		PluginFrames.Later(() =>
		{
			if (paid)
			{
				if (StoreKitManager.purchaseSuccessfulEvent != null) StoreKitManager.purchaseSuccessfulEvent(new StoreKitTransaction { productIdentifier = productIdentifier, quantity = quantity });
			}
			else if (StoreKitManager.purchaseFailedEvent != null)
			{
				StoreKitManager.purchaseFailedEvent("payment not made");
			}
		});
	}

	public static void restoreCompletedTransactions()
	{
		bool paid = Paid;
		PluginFrames.Later(() =>
		{
			if (paid)
			{
				if (StoreKitManager.restoreTransactionsFinishedEvent != null) StoreKitManager.restoreTransactionsFinishedEvent();
			}
			else if (StoreKitManager.restoreTransactionsFailedEvent != null)
			{
				StoreKitManager.restoreTransactionsFailedEvent("no purchases to restore");
			}
		});
	}
}

public static class StoreKitManager
{
	public static Action<List<StoreKitProduct>> productListReceivedEvent;
	public static Action<StoreKitTransaction> purchaseSuccessfulEvent;
	public static Action<string> purchaseFailedEvent;
	public static Action restoreTransactionsFinishedEvent;
	public static Action<string> restoreTransactionsFailedEvent;
}
