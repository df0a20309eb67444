namespace Galmetec.ServerEngine.Client.Model
{
    /// <summary>A store purchase as the server recorded it from its receipt.</summary>
    public class ShopProduct
    {
        public int PurchaseId { get; set; }

        public string ReceiptProductId { get; set; }

        public StatusType Status { get; set; }
    }
}
