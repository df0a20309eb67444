/*
 * Sits in front of a Wallet. Each setter writes the value into the wallet and also records it in
 * modified under its WalletProperty key, while getters read the wallet directly. UpdateProperties
 * applies incoming values, and GetAllSlots builds a full snapshot.
 */
using Assets._Debug;
using Assets._Inventory.New;
using Assets._Network.Codes;
using ExitGames.Client.Photon;

// ReSharper disable once CheckNamespace
namespace Assets._Network.Sender
{
    internal class WalletSender : IWallet
    {
        /// <summary>
        /// Holds at most one pending value per WalletProperty key, because a later write overwrites
        /// the earlier one. It is created only for a non-null wallet, and the setters need it.
        /// </summary>
        internal Hashtable modified;
        public Wallet Wallet;

        public WalletSender(Wallet wallet)
        {
            Wallet = wallet;
            if (wallet != null)
            {
                modified = new Hashtable();
            }
            else
            {
                DebugManager.LogError("Wallet is null!");
            }
        }

        public float Cash
        {
            get { return Wallet.Cash; }
            set
            {
                modified[WalletProperty.Cash] = value;
                Wallet.Cash = value;
            }
        }

        public float TotalCash
        {
            get { return Wallet.TotalCash; }
            set
            {
                modified[WalletProperty.TotalCash] = value;
                Wallet.TotalCash = value;
            }
        }

        public float TotalCashSpend
        {
            get { return Wallet.TotalCashSpend; }
            set
            {
                modified[WalletProperty.TotalCashSpend] = value;
                Wallet.TotalCashSpend = value;
            }
        }

        public float CashIncrease
        {
            get { return Wallet.CashIncrease; }
            set
            {
                modified[WalletProperty.CashIncrease] = value;
                Wallet.CashIncrease = value;
            }
        }

        /// <summary>
        /// Passes received values straight to the wallet without touching modified, so they are not
        /// recorded as local changes.
        /// </summary>
        public void UpdateProperties(Hashtable hashtable)
        {
            Wallet.UpdateProperties(hashtable);
        }

        /// <summary>
        /// Returns a new table filled from the wallet through the getters, whatever modified
        /// currently holds.
        /// </summary>
        public object GetAllSlots()
        {
            var hashtable = new Hashtable();
            hashtable[WalletProperty.CashIncrease] = CashIncrease;
            hashtable[WalletProperty.Cash] = Cash;
            hashtable[WalletProperty.TotalCash] = TotalCash;
            hashtable[WalletProperty.TotalCashSpend] = TotalCashSpend;
            return hashtable;
        }
    }
}
