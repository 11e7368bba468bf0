// Stand-in for the AMG Windows Store plug-in: a purchase request ends in its failure callback unless a test sets Paid.
using System;

namespace AMG.MetroStore
{
	public class AMGListingInformation
	{
	}

	public static class Store
	{
		// Set only by tests: purchases then succeed.
		public static bool Paid;

		public static void RequestProductPurchase(string productId, Action<string> onPurchased, Action<string> onFailed)
		{
			bool paid = Paid;
			PluginFrames.Later(() =>
			{
				if (paid) onPurchased(productId); else onFailed("payment not made");
			});
		}
	}
}
