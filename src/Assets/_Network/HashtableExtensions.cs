using System.Collections;
using Assets._Network.Codes;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace Assets._Network
{
    /// <summary>
    /// Helpers for property tables.
    /// </summary>
    public static class HashtableExtensions
    {
        /// <summary>
        /// Empties the collection stored under the property (a table or a list), so it can be
        /// filled again for the next packet. Other values and missing keys are left alone.
        /// </summary>
        public static void ClearCollection(this Hashtable table, EntityProperty property)
        {
            object value = table[(byte)property];
            IDictionary dictionary = value as IDictionary;
            if (dictionary != null)
            {
                dictionary.Clear();
                return;
            }
            IList list = value as IList;
            if (list != null && !list.IsFixedSize)
                list.Clear();
        }
    }
}
