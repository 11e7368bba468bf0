// Stand-in for the Amazon in-app purchasing plug-in: purchases end in purchaseFailedEvent.
using System;
using System.Collections.Generic;

public class AmazonReceipt
{
	public string sku;
}

public static class AmazonIAP
{
	public static void initiatePurchaseRequest(string sku)
	{
		PluginFrames.Later(() =>
		{
			if (AmazonIAPManager.purchaseFailedEvent != null)
			{
				AmazonIAPManager.purchaseFailedEvent(sku);
			}
		});
	}

	// Answers with no receipts (nothing was bought) and no revoked skus.
	public static void initiatePurchaseUpdatesRequest()
	{
		PluginFrames.Later(() =>
		{
			if (AmazonIAPManager.purchaseUpdatesRequestSuccessfulEvent != null)
			{
				AmazonIAPManager.purchaseUpdatesRequestSuccessfulEvent(new List<string>(), new List<AmazonReceipt>());
			}
		});
	}
}

public static class AmazonIAPManager
{
	public static Action<string> purchaseFailedEvent;
	public static Action<List<string>, List<AmazonReceipt>> purchaseUpdatesRequestSuccessfulEvent;
}
