/*
 * Builds the server's price list. Each dictionary in the wire list becomes one product with its
 * game id, product type, reagent price and both store ids, kept in wire order.
 */
using System.Collections.Generic;
using Galmetec.ServerEngine.Client.Communication;

namespace Galmetec.ServerEngine.Client.Model
{
    /// <summary>A product on the server's price list: its game id, reagent price and store ids.</summary>
    public class ItemPriceDTO
    {
        public string GameId { get; set; }

        public ProductType ProductType { get; set; }

        public int ReagentsPrice { get; set; }

        public string GooglePlayStoreProductId { get; set; }

        public string AppStoreProductId { get; set; }

        internal static List<ItemPriceDTO> ListFromWire(object value)
        {
            List<ItemPriceDTO> list = new List<ItemPriceDTO>();
            foreach (Dictionary<string, object> d in Wire.DictList(value))
            {
                ItemPriceDTO dto = new ItemPriceDTO();
                dto.GameId = Wire.GetString(d, "GameId");
                ProductType type;
                // An absent or unknown type name fails TryParse and leaves the default, Hero, the
                // enum's first member. The match is case-sensitive, and numeric text such as "2"
                // also parses.
                if (System.Enum.TryParse(Wire.GetString(d, "ProductType") ?? "", out type))
                    dto.ProductType = type;
                dto.ReagentsPrice = Wire.GetInt(d, "ReagentsPrice");
                dto.GooglePlayStoreProductId = Wire.GetString(d, "GooglePlayStoreProductId");
                dto.AppStoreProductId = Wire.GetString(d, "AppStoreProductId");
                list.Add(dto);
            }
            return list;
        }
    }
}
