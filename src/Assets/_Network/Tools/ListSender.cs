/*
 * Wraps a SendableList and mirrors each change into modified as index-to-value entries, with null
 * meaning the index is gone. This is the form that SendableList.UpdateProperties applies on the
 * receiving side.
 */
using System.Collections.Generic;
using Assets._Network.Codes;

// ReSharper disable once CheckNamespace
namespace Assets._Network.Tools
{
    public class ListSender<T> : ISendableList<T> where T : class
    {
        private readonly SendableList<T> list;

        public Dictionary<byte, object> modified;

        public ListSender(SendableList<T> list)
        {
            this.list = list;
            modified = new Dictionary<byte, object>();
        }
        public void Add(T value)
        {
            // The key is the count before adding, which is the same index SendableList.Add
            // assigns.
            modified[list.Count] = value;
            list.Add(value);
        }
        public void Clear()
        {
            // Every pending key and every existing key is sent as null, so the receiver
            // empties its list.
            foreach (var key in new List<byte>(modified.Keys))
                modified[key] = null;
            foreach (var item in list.internalDictionary)
            {
                modified[item.Key] = null;
            }
            list.Clear();
        }
        public byte Count
        {
            get { return list.Count; }
        }
        /// <summary>
        /// SendableList moves its last item into slot i. So slot i is recorded with the moved item
        /// (unless i was the last), and the old last index is recorded as null. For example, with
        /// three items, RemoveAt(0) records 0 as old item 2 and 2 as null.
        /// </summary>
        public void RemoveAt(byte i)
        {
            list.RemoveAt(i);
            if (i != list.Count)
                modified[i] = list[i];
            modified[list.Count] = null;
        }
        public T this[byte index]
        {
            get { return list[index]; }
        }
        /// <summary>
        /// Applies received changes directly, without recording them in modified.
        /// </summary>
        public void UpdateProperties(Dictionary<byte, object> properties)
        {
            list.UpdateProperties(properties);
        }

        public Dictionary<byte, object> InternalDictionary
        {
            get { return list.internalDictionary; }
        }
    }
}
