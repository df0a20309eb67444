/*
 * Cash values: current cash, total cash, total spent and cash increase, which can be refreshed
 * from a Photon Hashtable.
 */
using ExitGames.Client.Photon;

namespace Assets._Inventory.New
{
    public interface IWallet
    {
        float Cash { get; set; }
        float TotalCash { get; set; }
        float TotalCashSpend { get; set; }
        float CashIncrease { get; set; }
        void UpdateProperties(Hashtable hashtable);
    }
}
