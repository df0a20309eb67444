/*
 * Stores list items in a dictionary keyed by byte index 0..Count-1, so the contents can be sent
 * and patched index by index. Add appends at index Count, and RemoveAt fills the gap with the last
 * item. UpdateProperties applies a received index-to-value patch in which null deletes the entry.
 */
using System.Collections.Generic;
using Assets._Debug;
using Assets._Network.Codes;
using UnityEngine;

// ReSharper disable once CheckNamespace
namespace Assets._Network.Tools
{
    public class SendableList<T>  : ISendableList<T> where T :class
    {
        public Dictionary<byte, object> internalDictionary;

        public SendableList()
        {
            internalDictionary = new Dictionary<byte, object>();
        }


        public void Add(T value)
        {
            // The next key is the current count. If earlier patches left a gap, that key may
            // already be taken; the warning is logged and the entry is then overwritten.
            if (internalDictionary.ContainsKey((byte)internalDictionary.Count))
                DebugManager.LogWarning("Duplicate key w SendableList !");
            internalDictionary[(byte)internalDictionary.Count] = value;
        }

        public void Clear()
        {
            internalDictionary.Clear();
        }

        public byte Count
        {
            get
            {
                // Cast to byte, so with 256 entries Count reads 0, and Add would then reuse key 0.
                return (byte)internalDictionary.Count;
            }
        }

        /// <summary>
        /// Swap-remove, so order is not kept: removing index 1 of four moves item 3 into slot 1. On
        /// an empty list, last wraps to 255 and the lookup throws.
        /// </summary>
        public void RemoveAt(byte i)
        {
            var last = (byte)(internalDictionary.Count - 1);
            internalDictionary[i] = internalDictionary[last];
            internalDictionary.Remove(last);
        }

        public T this[byte index]
        {
            get
            {
                // Indexes at or past Count return null quietly; only a missing key inside the
                // range is logged as an error.
                if (internalDictionary.Count <= index)
                    return null;
                object obj;
                if (internalDictionary.TryGetValue(index, out obj))
                {
                    return (T)obj;
                }
                DebugManager.LogError("No key in SendableList", this);
                return null;
            }
        }

        public void UpdateProperties(Dictionary<byte, object> properties)
        {
            foreach (var keyValue in properties)
            {
                DebugManager.Log("Update SendableList key: " + keyValue.Key + " value: " + keyValue.Value, null, null, LogType.Log);
                if (keyValue.Value != null)
                {
                    internalDictionary[keyValue.Key] = keyValue.Value;
                }
                else
                {
                    if (internalDictionary.ContainsKey(keyValue.Key))
                    {
                        internalDictionary.Remove(keyValue.Key);
                    }
                }
            }
        }

        public Dictionary<byte, object> InternalDictionary
        {
            get { return internalDictionary; }
        }
    }
}
