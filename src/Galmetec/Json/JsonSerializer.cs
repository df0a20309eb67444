using System;
using System.Collections;
using System.Globalization;
using System.Text;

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
            int index = 0;
            try
            {
                object value = ParseValue(json, ref index);
                SkipWhitespace(json, ref index);
                return index == json.Length ? value : null;
            }
            catch (FormatException)
            {
                return null;
            }
        }

        static object ParseValue(string json, ref int index)
        {
            SkipWhitespace(json, ref index);
            if (index >= json.Length)
                throw new FormatException();
            char c = json[index];
            if (c == '{')
                return ParseObject(json, ref index);
            if (c == '[')
                return ParseArray(json, ref index);
            if (c == '"')
                return ParseString(json, ref index);
            if (c == '-' || char.IsDigit(c))
                return ParseNumber(json, ref index);
            if (Matches(json, ref index, "true"))
                return true;
            if (Matches(json, ref index, "false"))
                return false;
            if (Matches(json, ref index, "null"))
                return null;
            throw new FormatException();
        }

        static Hashtable ParseObject(string json, ref int index)
        {
            Hashtable table = new Hashtable();
            index++;
            SkipWhitespace(json, ref index);
            if (index < json.Length && json[index] == '}')
            {
                index++;
                return table;
            }
            while (true)
            {
                SkipWhitespace(json, ref index);
                if (index >= json.Length || json[index] != '"')
                    throw new FormatException();
                string key = ParseString(json, ref index);
                SkipWhitespace(json, ref index);
                Expect(json, ref index, ':');
                table[key] = ParseValue(json, ref index);
                SkipWhitespace(json, ref index);
                if (index < json.Length && json[index] == ',')
                {
                    index++;
                    continue;
                }
                Expect(json, ref index, '}');
                return table;
            }
        }

        static ArrayList ParseArray(string json, ref int index)
        {
            ArrayList list = new ArrayList();
            index++;
            SkipWhitespace(json, ref index);
            if (index < json.Length && json[index] == ']')
            {
                index++;
                return list;
            }
            while (true)
            {
                list.Add(ParseValue(json, ref index));
                SkipWhitespace(json, ref index);
                if (index < json.Length && json[index] == ',')
                {
                    index++;
                    continue;
                }
                Expect(json, ref index, ']');
                return list;
            }
        }

        static string ParseString(string json, ref int index)
        {
            StringBuilder sb = new StringBuilder();
            index++;
            while (index < json.Length)
            {
                char c = json[index++];
                if (c == '"')
                    return sb.ToString();
                if (c != '\\')
                {
                    sb.Append(c);
                    continue;
                }
                if (index >= json.Length)
                    break;
                char e = json[index++];
                switch (e)
                {
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'u':
                        if (index + 4 > json.Length)
                            throw new FormatException();
                        sb.Append((char)int.Parse(json.Substring(index, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                        index += 4;
                        break;
                    default: sb.Append(e); break;
                }
            }
            throw new FormatException();
        }

        static double ParseNumber(string json, ref int index)
        {
            int start = index;
            while (index < json.Length && "+-0123456789.eE".IndexOf(json[index]) >= 0)
                index++;
            double value;
            if (!double.TryParse(json.Substring(start, index - start), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                throw new FormatException();
            return value;
        }

        static bool Matches(string json, ref int index, string word)
        {
            if (string.CompareOrdinal(json, index, word, 0, word.Length) != 0)
                return false;
            index += word.Length;
            return true;
        }

        static void Expect(string json, ref int index, char c)
        {
            if (index >= json.Length || json[index] != c)
                throw new FormatException();
            index++;
        }

        static void SkipWhitespace(string json, ref int index)
        {
            while (index < json.Length && char.IsWhiteSpace(json[index]))
                index++;
        }
    }
}
