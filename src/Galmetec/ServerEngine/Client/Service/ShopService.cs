using System;
using System.Collections.Generic;
using Galmetec.ServerEngine.Client.Communication;
using Galmetec.ServerEngine.Client.Model;

namespace Galmetec.ServerEngine.Client.Service
{
    /// <summary>
    /// Prices, purchases (with reagents or by store receipt) and redeem codes for the logged-in
    /// player. Every call blocks; null means the call failed. Answers that callers cast to an
    /// enum come back as a boxed int.
    /// </summary>
    public class ShopService : ServiceBase
    {
        public ShopService() : base("Shop")
        {
        }

        public List<ItemPriceDTO> GetPrices()
        {
            object result;
            if (!TryCall("GetPrices", null, out result))
                return null;
            return ItemPriceDTO.ListFromWire(result);
        }

        /// <summary>A StartPurchaseMessage as int; null on failure.</summary>
        public int? IsPurchasePossible(string gameId, ProductType productType, Store store)
        {
            string answer = Call("IsPurchasePossible",
                Args("GameId", gameId, "ProductType", productType.ToString(), "Store", store.ToString())) as string;
            StartPurchaseMessage msg;
            if (answer == null || !Enum.TryParse(answer, out msg))
                return null;
            return (int)msg;
        }

        /// <summary>
        /// Buys with reagents: the price is taken from every reagent kind. True when bought, false
        /// when refused; null on failure.
        /// </summary>
        public bool? BuyForReagents(string gameId, ProductType productType)
        {
            object result;
            if (!TryCall("BuyForReagents", Args("GameId", gameId, "ProductType", productType.ToString()), out result))
                return null;
            return result is bool && (bool)result;
        }

        /// <summary>The product id of the next inventory page in that store; null when none.</summary>
        public string GetNextPageProductId(Store store)
        {
            return Call("GetNextPageProductId", Args("Store", store.ToString())) as string;
        }

        /// <summary>Sends a store receipt (Base64 of its JSON) for the server to check and grant.</summary>
        public ShopProduct FinishPurchase(string receiptBase64, string productId, Store store)
        {
            Dictionary<string, object> d = Call("FinishPurchase",
                Args("Receipt", receiptBase64, "ProductId", productId, "Store", store.ToString())) as Dictionary<string, object>;
            if (d == null)
                return null;
            ShopProduct product = new ShopProduct();
            product.PurchaseId = Wire.GetInt(d, "PurchaseId");
            product.ReceiptProductId = Wire.GetString(d, "ReceiptProductId");
            StatusType status;
            product.Status = Enum.TryParse(Wire.GetString(d, "Status") ?? "", out status) ? status : StatusType.FailedInsert;
            return product;
        }

        /// <summary>A RedeemCodeStatus as int; ServerError when the server could not be asked.</summary>
        public int? RedeemCode(string code)
        {
            string answer = Call("RedeemCode", Args("Code", code)) as string;
            RedeemCodeStatus status;
            if (answer == null || !Enum.TryParse(answer, out status))
                return (int)RedeemCodeStatus.ServerError;
            return (int)status;
        }
    }
}
