/*
 * Keeps a hero's cash figures and overwrites them from a network property table. The constructor
 * starts Cash and TotalCash at the same amount, and UpdateProperties sets whichever of the four
 * values the table carries, leaving the others as they were.
 */
using System;
using System.Collections;
using Assets._Network.Codes;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace Assets._Inventory.New
{
    /// <summary>
    /// A hero's money: what it has, has earned and has spent, and its income per tick.
    /// </summary>
    public class Wallet : IWallet
    {
        public Wallet(float cash, int cashIncrease)
        {
            Cash = cash;
            // The starting cash counts as earned from the start; TotalCashSpend starts at 0.
            TotalCash = cash;
            CashIncrease = cashIncrease;
        }

        public float Cash { get; set; }
        public float TotalCash { get; set; }
        public float TotalCashSpend { get; set; }
        public float CashIncrease { get; set; }

        /// <summary>
        /// Takes the values sent by WalletSender, keyed by WalletProperty (or its byte code).
        /// </summary>
        public void UpdateProperties(Hashtable hashtable)
        {
            // A null table changes nothing.
            if (hashtable == null)
            {
                return;
            }
            // Walks a copy of the key list rather than the table itself.
            foreach (object key in new ArrayList(hashtable.Keys))
            {
                WalletProperty property;
                if (key is WalletProperty)
                {
                    property = (WalletProperty)key;
                }
                else if (key is byte)
                {
                    // A byte with no matching WalletProperty member still converts, matches no
                    // case below and is ignored.
                    property = (WalletProperty)(byte)key;
                }
                else
                {
                    // Keys of any other type are skipped.
                    continue;
                }
                // Converts any numeric value, e.g. an int 150 becomes 150f; a null value becomes
                // 0. A value that cannot convert throws, and the properties already set by earlier
                // keys keep their new values.
                float value = Convert.ToSingle(hashtable[key]);
                switch (property)
                {
                    case WalletProperty.Cash:
                        Cash = value;
                        break;
                    case WalletProperty.TotalCash:
                        TotalCash = value;
                        break;
                    case WalletProperty.TotalCashSpend:
                        TotalCashSpend = value;
                        break;
                    case WalletProperty.CashIncrease:
                        CashIncrease = value;
                        break;
                }
            }
        }

        public override string ToString()
        {
            return "Cash: " + Cash + ", total: " + TotalCash + ", spent: " + TotalCashSpend + ", increase: " + CashIncrease;
        }
    }
}
