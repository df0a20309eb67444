/*
 * Decode parses with the JsonFx reader and hands the tree to ToCollections, which walks it
 * recursively so objects and arrays at every depth are rebuilt. Only FormatException is caught;
 * other exceptions propagate to the caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Galmetec.ServerEngine.Client.JsonFx;

namespace Galmetec.Json
{
    /// <summary>
    /// Reads JSON text into plain collections: objects become Hashtable, arrays ArrayList, numbers
    /// double, and true/false/null bool and null. Malformed text gives null.
    /// </summary>
    public static class JsonSerializer
    {
        public static object Decode(string json)
        {
            if (json == null)
                return null;
            try
            {
                return ToCollections(JsonReader.Deserialize(json));
            }
            catch (FormatException)
            {
                return null;
            }
        }

        static object ToCollections(object value)
        {
            var obj = value as Dictionary<string, object>;
            if (obj != null)
            {
                var table = new Hashtable();
                // Keys are kept as they are, and each value is converted before insertion, so an
                // object nested inside an object also becomes a Hashtable.
                foreach (var pair in obj)
                    table[pair.Key] = ToCollections(pair.Value);
                return table;
            }
            var array = value as List<object>;
            if (array != null)
            {
                var list = new ArrayList();
                foreach (var item in array)
                    list.Add(ToCollections(item));
                return list;
            }
            // Ints, longs and doubles all become double, so 3 decodes as 3.0. Strings, bools, null
            // and any other type pass through unchanged.
            if (value is int || value is long || value is double)
                return Convert.ToDouble(value);
            return value;
        }
    }
}
