// Stand-in for ExitGames.Client.Photon.SupportClass (Photon client library): string helpers for logging.
using System.Collections;
using System.Text;

namespace ExitGames.Client.Photon
{
    public class SupportClass
    {
        public static string DictionaryToString(IDictionary dictionary)
        {
            if (dictionary == null)
            {
                return "null";
            }
            StringBuilder sb = new StringBuilder("{");
            bool first = true;
            foreach (DictionaryEntry entry in dictionary)
            {
                if (!first)
                {
                    sb.Append(", ");
                }
                first = false;
                sb.Append(entry.Key).Append("=");
                IDictionary inner = entry.Value as IDictionary;
                sb.Append(inner != null ? DictionaryToString(inner) : (entry.Value == null ? "null" : entry.Value.ToString()));
            }
            sb.Append("}");
            return sb.ToString();
        }
    }
}
