/*
 * Byte keys matching the names of IWallet's four values, from Cash at 0 to CashIncrease at 3.
 */
namespace Assets._Network.Codes
{
    public enum WalletProperty : byte
    {
        Cash,
        TotalCash,
        TotalCashSpend,
        CashIncrease
    }
}
