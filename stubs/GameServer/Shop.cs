// Stand-in for the game's backend server: the free-hero rotation, the price list, purchase checks,
// purchases for reagents, store receipts and the redeem codes it holds, in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace GameServer
{
    public class ProductDefinition
    {
        /// <summary>Hero DefId, item DefId, or the inventory page product id.</summary>
        public string GameId;
        /// <summary>"Hero", "Skin" or "InventoryPage".</summary>
        public string ProductType;
        public int ReagentsPrice;
        public string GooglePlayStoreProductId;
        public string AppStoreProductId;
    }

    public class RedeemCode
    {
        public string Code;
        public DateTime ExpiresAt = DateTime.MaxValue;
        /// <summary>How many accounts may use it; each account once.</summary>
        public int MaxUses = int.MaxValue;
        public int Reagents;
        public List<string> Heroes = new List<string>();
        public List<string> Items = new List<string>();
        public readonly HashSet<int> UsedBy = new HashSet<int>();
    }

    public partial class BackendServer
    {
        /// <summary>Heroes the rotation cycles through, RotationSize at a time, one step a week.</summary>
        public readonly List<string> RotationPool = new List<string>();
        public int RotationSize = 3;

        readonly List<ProductDefinition> products = new List<ProductDefinition>();
        readonly Dictionary<string, RedeemCode> redeemCodes = new Dictionary<string, RedeemCode>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, int> receiptOrders = new Dictionary<string, int>();
        int nextPurchaseId = 1;

        public void AddProduct(ProductDefinition product)
        {
            lock (sync)
            {
                products.RemoveAll(p => p.GameId == product.GameId);
                products.Add(product);
            }
        }

        public void AddRedeemCode(RedeemCode code)
        {
            lock (sync)
                redeemCodes[code.Code] = code;
        }

        /// <summary>The heroes free this week: a window of the pool that moves every 7 days.</summary>
        public List<string> CurrentRotation()
        {
            if (RotationPool.Count == 0)
                return new List<string>();
            int size = Math.Min(Math.Max(1, RotationSize), RotationPool.Count);
            long week = (long)(Clock() - new DateTime(2014, 1, 6)).TotalDays / 7;
            int start = (int)((week * size) % RotationPool.Count);
            var result = new List<string>();
            for (int i = 0; i < size; i++)
                result.Add(RotationPool[(start + i) % RotationPool.Count]);
            return result;
        }

        static Dictionary<string, object> ProductToWire(ProductDefinition p)
        {
            var d = new Dictionary<string, object>();
            d["GameId"] = p.GameId;
            d["ProductType"] = p.ProductType;
            d["ReagentsPrice"] = p.ReagentsPrice;
            d["GooglePlayStoreProductId"] = p.GooglePlayStoreProductId;
            d["AppStoreProductId"] = p.AppStoreProductId;
            return d;
        }

        ProductDefinition NextPageProduct(Profile p)
        {
            var pages = products.Where(x => x.ProductType == "InventoryPage").ToList();
            if (pages.Count == 0)
                return null;
            // Page products are priced in order: the first is the second page, and so on.
            int index = Math.Min(p.PagesCount - 1, pages.Count - 1);
            return pages[Math.Max(0, index)];
        }

        /// <summary>The StartPurchaseMessage name for buying the product now.</summary>
        string PurchaseCheck(Profile p, string gameId, string productType)
        {
            if (productType == "InventoryPage")
            {
                if (p.PagesCount >= MaxPages)
                    return "USER_REACHED_MAX_PAGES_NUMBER";
                return "START_TRANSACTION_SUCCESS";
            }
            var product = products.FirstOrDefault(x => x.GameId == gameId);
            if (product == null || product.ProductType != productType)
                return "INCORRECT_PRODUCT_TYPE";
            if (productType == "Hero")
            {
                var hero = FindHero(p, gameId);
                return hero != null && hero.IsUnlocked ? "USER_ALREADY_OWNS_THAT_PRODUCT" : "START_TRANSACTION_SUCCESS";
            }
            if (p.Items.Any(i => i.Definition.DefId == gameId))
                return "USER_ALREADY_OWNS_THAT_PRODUCT";
            var def = FindItemDefinition(gameId);
            int page, x2, y;
            if (def == null || !FindFreeSpot(p, def.SizeX, def.SizeY, out page, out x2, out y))
                return "INSUFFICIENT_PLACE_IN_USER_INVENTORY";
            return "START_TRANSACTION_SUCCESS";
        }

        void Grant(Profile p, string gameId, string productType)
        {
            if (productType == "InventoryPage")
            {
                p.PagesCount = Math.Min(MaxPages, p.PagesCount + 1);
            }
            else if (productType == "Hero")
            {
                var hero = FindHero(p, gameId);
                if (hero == null)
                    p.Heroes.Add(new HeroRecord { DefId = gameId, IsUnlocked = true });
                else
                    hero.IsUnlocked = true;
            }
            else
            {
                GiveItem(p, FindItemDefinition(gameId));
            }
        }

        void RegisterShopHandlers()
        {
            On("CharacterRotation", "GetCurrentRotation", a => CurrentRotation().Cast<object>().ToList());

            On("Shop", "GetPrices", a => products.Select(p => (object)ProductToWire(p)).ToList());
            On("Shop", "IsPurchasePossible", a =>
            {
                var p = SessionProfile(a);
                return PurchaseCheck(p, Str(a, "GameId"), Str(a, "ProductType"));
            });
            On("Shop", "BuyForReagents", a =>
            {
                var p = SessionProfile(a);
                string gameId = Str(a, "GameId");
                string type = Str(a, "ProductType");
                if (PurchaseCheck(p, gameId, type) != "START_TRANSACTION_SUCCESS")
                    return false;
                var product = type == "InventoryPage" ? NextPageProduct(p) : products.FirstOrDefault(x => x.GameId == gameId);
                if (product == null)
                    return false;
                // The price is taken from every reagent type, as the client's header does.
                if (ReagentTypes.Any(t => !p.Reagents.ContainsKey(t) || p.Reagents[t] < product.ReagentsPrice))
                    return false;
                AddReagents(p, -product.ReagentsPrice);
                Grant(p, gameId, type);
                return true;
            });
            On("Shop", "GetNextPageProductId", a =>
            {
                var p = SessionProfile(a);
                var product = NextPageProduct(p);
                if (product == null || p.PagesCount >= MaxPages)
                    return null;
                return Str(a, "Store") == "GooglePlayStore" ? product.GooglePlayStoreProductId : product.GameId;
            });
            On("Shop", "FinishPurchase", a =>
            {
                var p = SessionProfile(a);
                string productId = Str(a, "ProductId");
                var answer = new Dictionary<string, object>();
                answer["PurchaseId"] = nextPurchaseId++;
                answer["ReceiptProductId"] = productId;
                string status = "FailedPayment";
                try
                {
                    string json = Encoding.UTF8.GetString(Convert.FromBase64String(Str(a, "Receipt") ?? ""));
                    using (var doc = System.Text.Json.JsonDocument.Parse(json))
                    {
                        var root = doc.RootElement;
                        string receiptProduct = root.GetProperty("productId").GetString();
                        string orderId = root.GetProperty("orderId").GetString();
                        var state = root.GetProperty("purchaseState");
                        bool purchased = state.ValueKind == System.Text.Json.JsonValueKind.Number
                            ? state.GetInt32() == 0
                            : state.ToString() == "Purchased";
                        var product = products.FirstOrDefault(x => x.GooglePlayStoreProductId == receiptProduct);
                        if (!purchased || receiptProduct != productId || product == null || string.IsNullOrEmpty(orderId))
                            status = "FailedPayment";
                        else if (receiptOrders.ContainsKey(orderId))
                            status = "Restored";
                        else
                        {
                            receiptOrders[orderId] = p.UserId;
                            Grant(p, product.GameId, product.ProductType);
                            status = "Done";
                        }
                    }
                }
                catch (Exception)
                {
                    status = "FailedPayment";
                }
                answer["Status"] = status;
                return answer;
            });
            On("Shop", "RedeemCode", a =>
            {
                var p = SessionProfile(a);
                RedeemCode code;
                if (!redeemCodes.TryGetValue(Str(a, "Code") ?? "", out code))
                    return "InvalidCode";
                if (Clock() > code.ExpiresAt)
                    return "ExpiredCode";
                if (code.UsedBy.Contains(p.UserId) || code.UsedBy.Count >= code.MaxUses)
                    return "AlreadyUsedCode";
                code.UsedBy.Add(p.UserId);
                bool someOwned = false;
                if (code.Reagents != 0)
                    AddReagents(p, code.Reagents);
                foreach (var hero in code.Heroes)
                {
                    var owned = FindHero(p, hero);
                    if (owned != null && owned.IsUnlocked)
                        someOwned = true;
                    else
                        Grant(p, hero, "Hero");
                }
                foreach (var item in code.Items)
                {
                    var def = FindItemDefinition(item);
                    if (def == null)
                        continue;
                    if (p.Items.Any(i => i.Definition.DefId == item))
                        someOwned = true;
                    else
                        GiveItem(p, def);
                }
                return someOwned ? "SomeItemsAlreadyOwned" : "Success";
            });
        }
    }
}
