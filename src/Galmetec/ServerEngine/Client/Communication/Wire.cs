/*
 * Static helpers that read a key from an answer dictionary and coerce it with invariant-culture
 * conversion. A null dictionary, a missing key or a null value yields the type's default (null, 0,
 * false, MinValue). In the scalar getters, a value Convert cannot handle throws. Args and ToList
 * build plain values for requests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Galmetec.ServerEngine.Client.Communication
{
    /// <summary>
    /// Reads the plain values of an answer (dictionaries, lists, numbers, strings).
    /// </summary>
    public static class Wire
    {
        public static object Get(IDictionary<string, object> d, string key)
        {
            object value;
            if (d == null || !d.TryGetValue(key, out value))
                return null;
            return value;
        }

        public static string GetString(IDictionary<string, object> d, string key)
        {
            object value = Get(d, key);
            return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public static int GetInt(IDictionary<string, object> d, string key)
        {
            object value = Get(d, key);
            // Convert rounds a double to even, so 2.5 gives 2 and 3.5 gives 4. A string such as
            // "12" is parsed.
            return value == null ? 0 : Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }

        public static long GetLong(IDictionary<string, object> d, string key)
        {
            object value = Get(d, key);
            return value == null ? 0L : Convert.ToInt64(value, CultureInfo.InvariantCulture);
        }

        public static bool GetBool(IDictionary<string, object> d, string key)
        {
            object value = Get(d, key);
            // A string must read "true" or "false" in any case, or Convert throws. A number is
            // true when it is nonzero.
            return value != null && Convert.ToBoolean(value, CultureInfo.InvariantCulture);
        }

        public static DateTime GetDate(IDictionary<string, object> d, string key)
        {
            long ticks = GetLong(d, key);
            // The value is read as .NET ticks in UTC; zero, negative or missing gives
            // DateTime.MinValue.
            return ticks <= 0 ? DateTime.MinValue : new DateTime(ticks, DateTimeKind.Utc);
        }

        public static Dictionary<string, object> GetDict(IDictionary<string, object> d, string key)
        {
            // Only an actual Dictionary<string, object> passes; any other value, a Hashtable
            // included, yields null.
            return Get(d, key) as Dictionary<string, object>;
        }

        public static List<Dictionary<string, object>> GetDictList(IDictionary<string, object> d, string key)
        {
            return DictList(Get(d, key));
        }

        public static List<Dictionary<string, object>> DictList(object value)
        {
            List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
            IEnumerable items = value as IEnumerable;
            // A string is enumerable as characters, so it is excluded explicitly. Items that are
            // not dictionaries are dropped, so [{}, 5] gives a one-element list.
            if (items == null || value is string)
                return list;
            foreach (object item in items)
            {
                Dictionary<string, object> d = item as Dictionary<string, object>;
                if (d != null)
                    list.Add(d);
            }
            return list;
        }

        public static List<string> StringList(object value)
        {
            List<string> list = new List<string>();
            IEnumerable items = value as IEnumerable;
            if (items == null || value is string)
                return list;
            foreach (object item in items)
                list.Add(item == null ? null : Convert.ToString(item, CultureInfo.InvariantCulture));
            return list;
        }

        public static List<object> ToList<T>(IEnumerable<T> values)
        {
            List<object> list = new List<object>();
            if (values != null)
                foreach (T v in values)
                    list.Add(v);
            return list;
        }

        /// <summary>Builds an argument dictionary from name, value pairs.</summary>
        public static Dictionary<string, object> Args(params object[] nameValues)
        {
            Dictionary<string, object> d = new Dictionary<string, object>();
            // Pairs are read in order: an odd trailing name is ignored, a repeated name keeps its
            // last value, and a non-string name throws InvalidCastException.
            for (int i = 0; i + 1 < nameValues.Length; i += 2)
                d[(string)nameValues[i]] = nameValues[i + 1];
            return d;
        }
    }
}
