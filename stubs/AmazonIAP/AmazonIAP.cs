// Stand-in for the Amazon in-app purchasing plug-in: purchases end in purchaseFailedEvent unless a test sets Paid.
using System;
using System.Collections.Generic;

public class AmazonReceipt
{
	public string sku;
}

public static class AmazonIAP
{
	// Set only by tests: purchases then succeed and are reported again by purchase updates.
	public static bool Paid;
	static readonly List<string> owned = new List<string>();

	public static void initiatePurchaseRequest(string sku)
	{
		bool paid = Paid;
		PluginFrames.Later(() =>
		{
			if (paid)
			{
				owned.Add(sku);
				if (AmazonIAPManager.purchaseSuccessfulEvent != null) AmazonIAPManager.purchaseSuccessfulEvent(new AmazonReceipt { sku = sku });
			}
			else if (AmazonIAPManager.purchaseFailedEvent != null)
			{
				AmazonIAPManager.purchaseFailedEvent(sku);
			}
		});
	}

	// Answers with the receipts of what was bought (nothing unless paid) and no revoked skus.
	public static void initiatePurchaseUpdatesRequest()
	{
		PluginFrames.Later(() =>
		{
			if (AmazonIAPManager.purchaseUpdatesRequestSuccessfulEvent != null)
			{
				AmazonIAPManager.purchaseUpdatesRequestSuccessfulEvent(new List<string>(), owned.ConvertAll(s => new AmazonReceipt { sku = s }));
			}
		});
	}
}

public static class AmazonIAPManager
{
	public static Action<AmazonReceipt> purchaseSuccessfulEvent;
	public static Action<string> purchaseFailedEvent;
	public static Action<List<string>, List<AmazonReceipt>> purchaseUpdatesRequestSuccessfulEvent;
}
