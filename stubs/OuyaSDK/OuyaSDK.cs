// Stand-in for the OUYA store SDK: product lists answered with plain prices; purchases end unpaid (failure).
using System.Collections.Generic;

public static class OuyaSDK
{
	public interface IGetProductsListener
	{
		void OuyaGetProductsOnSuccess(List<Product> products);
		void OuyaGetProductsOnFailure(int errorCode, string errorMessage);
		void OuyaGetProductsOnCancel();
	}

	public interface IPurchaseListener
	{
		void OuyaPurchaseOnSuccess(Product product);
		void OuyaPurchaseOnFailure(int errorCode, string errorMessage);
		void OuyaPurchaseOnCancel();
	}

	public class Purchasable
	{
		public string productId;
		public Purchasable(string productId) { this.productId = productId; }
	}

	public class Product
	{
		public string identifier;
		public string name;
		public int priceInCents;
		public int getPriceInCents() { return priceInCents; }
	}

	public class Receipt
	{
	}

	public class ProductData
	{
	}

	// The live scripts implementing IGetProductsListener get the asked products on a later frame.
	public static void requestProductList(List<Purchasable> purchasables)
	{
		List<Product> products = purchasables.ConvertAll(p => Describe(p.productId));
		PluginFrames.Later(() =>
		{
			foreach (IGetProductsListener l in PluginFrames.Listeners<IGetProductsListener>())
			{
				l.OuyaGetProductsOnSuccess(new List<Product>(products));
			}
		});
	}

	// The live scripts implementing IPurchaseListener get the outcome on a later frame.
	public static void requestPurchase(Purchasable purchasable)
	{
		PluginFrames.Later(() =>
		{
			foreach (IPurchaseListener l in PluginFrames.Listeners<IPurchaseListener>())
			{
				l.OuyaPurchaseOnFailure(1, "payment not made");
			}
		});
	}

	static Product Describe(string id)
	{
		return new Product { identifier = id, name = StoreCatalog.Name(id), priceInCents = StoreCatalog.PriceInCents(id) };
	}
}
