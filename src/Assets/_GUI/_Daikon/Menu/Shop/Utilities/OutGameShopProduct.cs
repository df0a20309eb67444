/*
 * Wraps a shop product so the UI can read its store data. The id comes from the wrapped product,
 * and the price, reagent and currency strings are looked up by that id from the purchase manager
 * on every read. After ChangeProduct, all later reads use the new product.
 */
using Assets._GUI._Daikon.Menu.Shop.Interfaces;
using UnityEngine;

namespace Assets._GUI._Daikon.Menu.Shop.Utilities
{
	[System.Serializable]
	public class OutGameShopProduct
	{
		public OutGameShopProduct(IOutGameShopProduct product)
		{
			Product = product;
		}

		public IOutGameShopProduct Product { get; private set; }

		public void ChangeProduct(IOutGameShopProduct product)
		{
			Product = product;
		}

		public string Reagents { get { return PersistentSingleton<InAppPurchaseManager>.instance.GetReagents(GameID); } }
		public string Price { get {return  PersistentSingleton<InAppPurchaseManager>.instance.GetPrice (GameID);} }
		public string CashValue { get {return  PersistentSingleton<InAppPurchaseManager>.instance.GetPrice (GameID);} }
		public string Currency { get {return  PersistentSingleton<InAppPurchaseManager>.instance.GetCurrency(GameID);} }
		public string GameID { get { return Product.GetProductDefID(); } }
		public string Name { get { return Product.GetProductName(); } }
		public Vector2 Size { get { return Product.Size; } }
	}
}
