// Stand-in for the Photon LoadBalancing library's IDictionary extension methods (Merge, MergeStringKeys, StripToStringKeys, ToStringFull).
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace ExitGames.Client.Photon
{
    public static class Extensions
    {
        /// <summary>Copies every entry of addHash into target, replacing values of equal keys.</summary>
        public static void Merge(this IDictionary target, IDictionary addHash)
        {
            if (addHash == null || target.Equals(addHash))
            {
                return;
            }
            foreach (object key in new List<object>(Keys(addHash)))
            {
                target[key] = addHash[key];
            }
        }

        /// <summary>Copies only the string-keyed entries of addHash into target.</summary>
        public static void MergeStringKeys(this IDictionary target, IDictionary addHash)
        {
            if (addHash == null || target.Equals(addHash))
            {
                return;
            }
            foreach (object key in new List<object>(Keys(addHash)))
            {
                if (key is string)
                {
                    target[key] = addHash[key];
                }
            }
        }

        /// <summary>A new Hashtable with only the string-keyed entries of original.</summary>
        public static Hashtable StripToStringKeys(this IDictionary original)
        {
            Hashtable target = new Hashtable();
            if (original != null)
            {
                foreach (DictionaryEntry entry in original)
                {
                    if (entry.Key is string)
                    {
                        target[entry.Key] = entry.Value;
                    }
                }
            }
            return target;
        }

        /// <summary>Removes the entries whose value is null.</summary>
        public static void StripKeysWithNullValues(this IDictionary original)
        {
            List<object> nullKeys = new List<object>();
            foreach (DictionaryEntry entry in original)
            {
                if (entry.Value == null)
                {
                    nullKeys.Add(entry.Key);
                }
            }
            foreach (object key in nullKeys)
            {
                original.Remove(key);
            }
        }

        public static string ToStringFull(this IDictionary origin)
        {
            if (origin == null)
            {
                return "null";
            }
            StringBuilder sb = new StringBuilder("{");
            bool first = true;
            foreach (DictionaryEntry entry in origin)
            {
                if (!first)
                {
                    sb.Append(", ");
                }
                first = false;
                sb.Append("(").Append(entry.Key == null ? "null" : entry.Key.GetType().Name).Append(")").Append(entry.Key);
                sb.Append("=");
                IDictionary inner = entry.Value as IDictionary;
                if (inner != null)
                {
                    sb.Append(inner.ToStringFull());
                }
                else
                {
                    sb.Append("(").Append(entry.Value == null ? "null" : entry.Value.GetType().Name).Append(")").Append(entry.Value);
                }
            }
            sb.Append("}");
            return sb.ToString();
        }

        private static IEnumerable<object> Keys(IDictionary dictionary)
        {
            foreach (object key in dictionary.Keys)
            {
                yield return key;
            }
        }
    }
}
