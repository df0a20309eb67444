using System.Globalization;

namespace Galmetec.ServerEngine.Client.Model
{
    /// <summary>
    /// A product's prices as the shop shows them: the reagent price from the server and, once the
    /// store answered, the store's price text and currency.
    /// </summary>
    public class ItemPrice
    {
        public ItemPrice(string gameId, string storeId, int reagentsPrice)
        {
            GameID = gameId;
            StoreID = storeId;
            Reagents = reagentsPrice.ToString(CultureInfo.InvariantCulture);
        }

        public string GameID { get; private set; }

        public string StoreID { get; private set; }

        /// <summary>The reagent price as plain integer text, e.g. "250".</summary>
        public string Reagents { get; private set; }

        /// <summary>The store's price text, e.g. "$0.99"; null until the store answered.</summary>
        public string StorePrice { get; private set; }

        public string Currency { get; private set; }

        public string PriceValue { get; private set; }

        public void SetStorePrice(string price, string currencyCode, string priceValue)
        {
            StorePrice = price;
            Currency = currencyCode;
            PriceValue = priceValue;
        }

        public void SetStorePrice(string price, string currencyCode, double priceValue)
        {
            SetStorePrice(price, currencyCode, priceValue.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>The store price text; the value and currency when the store gave no text.</summary>
        public string GetFullPrice()
        {
            if (!string.IsNullOrEmpty(StorePrice))
                return StorePrice;
            if (!string.IsNullOrEmpty(PriceValue))
                return PriceValue + (string.IsNullOrEmpty(Currency) ? string.Empty : " " + Currency);
            return null;
        }
    }
}
