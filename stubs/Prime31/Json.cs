// Stand-in for Prime31.Json (Prime31's JSON helper): decodes JSON into dictionaries and lists of plain values, done by Newtonsoft.Json.
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Prime31
{
    public class Json
    {
        /// <summary>
        /// Decodes json; with rootElement set, only the value under that key of the top object.
        /// Objects become Dictionary&lt;string, object&gt; and arrays List&lt;object&gt; when T asks for those.
        /// </summary>
        public static T decode<T>(string json, string rootElement) where T : new()
        {
            JToken token = JToken.Parse(json);
            if (!string.IsNullOrEmpty(rootElement))
            {
                token = token[rootElement];
            }
            if (token == null)
            {
                return default(T);
            }
            if (typeof(T).IsAssignableFrom(typeof(Dictionary<string, object>)) || typeof(T).IsAssignableFrom(typeof(List<object>)))
            {
                return (T)Plain(token);
            }
            return token.ToObject<T>();
        }

        private static object Plain(JToken token)
        {
            JObject obj = token as JObject;
            if (obj != null)
            {
                Dictionary<string, object> dictionary = new Dictionary<string, object>();
                foreach (KeyValuePair<string, JToken> pair in obj)
                {
                    dictionary[pair.Key] = Plain(pair.Value);
                }
                return dictionary;
            }
            JArray array = token as JArray;
            if (array != null)
            {
                List<object> list = new List<object>();
                foreach (JToken item in array)
                {
                    list.Add(Plain(item));
                }
                return list;
            }
            JValue value = token as JValue;
            return value != null ? value.Value : null;
        }
    }
}
