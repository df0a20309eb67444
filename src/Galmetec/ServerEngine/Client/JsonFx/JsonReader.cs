/*
 * Parses JSON text with one forward cursor. Deserialize builds a reader over the text, and
 * ReadValue looks at the next non-space character to hand off to the object, array, string, number
 * or literal reader. Those readers call back into ReadValue for nested values. Each reader leaves
 * pos just past what it consumed, so its caller goes on from there. After the top value only
 * whitespace may remain, and malformed input ends in a FormatException that carries the cursor
 * position.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Galmetec.ServerEngine.Client.JsonFx
{
    /// <summary>
    /// Reads JSON text into plain values: null, bool, int (or long, or double for numbers with a
    /// fraction or exponent), string, List&lt;object&gt; and Dictionary&lt;string, object&gt;.
    /// Text that is not JSON throws FormatException.
    /// </summary>
    public class JsonReader
    {
        /// <summary>
        /// A null input becomes an empty string, so Deserialize(null) fails with 'value expected'
        /// at 0 instead of a null reference error.
        /// </summary>
        readonly string text;
        /// <summary>
        /// Index of the next unread character; it only moves forward and equals text.Length once
        /// everything is read.
        /// </summary>
        int pos;

        /// <summary>
        /// Private: a reader exists only inside one Deserialize call, because pos is state of a
        /// single parse.
        /// </summary>
        JsonReader(string text)
        {
            this.text = text ?? string.Empty;
        }

        public static object Deserialize(string json)
        {
            JsonReader reader = new JsonReader(json);
            object value = reader.ReadValue();
            reader.SkipWhitespace();
            // Rejects trailing content: for "1 2", ReadNumber stops at the space, the skip reaches
            // '2' at index 2, and the parse fails there.
            if (reader.pos < reader.text.Length)
                throw reader.Error("end of text expected");
            return value;
        }

        object ReadValue()
        {
            SkipWhitespace();
            // Catches empty input and a missing value after ':' or ','; without this check
            // text[pos] would throw an index error.
            if (pos >= text.Length)
                throw Error("value expected");
            char c = text[pos];
            switch (c)
            {
                case '{':
                    return ReadObject();
                case '[':
                    return ReadArray();
                case '"':
                    return ReadString();
                // Only the first letter picks the literal; ReadWord then checks the whole word, so
                // 'tru' or 'nul' fails.
                case 't':
                    ReadWord("true");
                    return true;
                case 'f':
                    ReadWord("false");
                    return false;
                case 'n':
                    ReadWord("null");
                    return null;
                default:
                    // A leading '+' or '.' does not start a number here and reaches the error
                    // below.
                    if (c == '-' || (c >= '0' && c <= '9'))
                        return ReadNumber();
                    throw Error("unexpected '" + c + "'");
            }
        }

        Dictionary<string, object> ReadObject()
        {
            Dictionary<string, object> d = new Dictionary<string, object>();
            // Steps over the '{' that ReadValue saw.
            pos++;
            SkipWhitespace();
            // At the end of the text Peek gives '\0', so an unclosed '{' falls into the loop and
            // fails with a FormatException, not an index error.
            if (Peek() == '}')
            {
                pos++;
                return d;
            }
            while (true)
            {
                SkipWhitespace();
                if (Peek() != '"')
                    throw Error("member name expected");
                string name = ReadString();
                SkipWhitespace();
                Expect(':');
                // A repeated member name overwrites the earlier value, so the last one wins.
                d[name] = ReadValue();
                SkipWhitespace();
                // After a comma the loop demands another name, so {"a":1,} fails with 'member name
                // expected'.
                if (Peek() == ',')
                {
                    pos++;
                    continue;
                }
                Expect('}');
                return d;
            }
        }

        List<object> ReadArray()
        {
            List<object> list = new List<object>();
            pos++;
            SkipWhitespace();
            if (Peek() == ']')
            {
                pos++;
                return list;
            }
            while (true)
            {
                // ReadValue skips leading whitespace itself; a trailing comma as in [1,] hands it
                // ']' and fails with "unexpected ']'".
                list.Add(ReadValue());
                SkipWhitespace();
                if (Peek() == ',')
                {
                    pos++;
                    continue;
                }
                Expect(']');
                return list;
            }
        }

        string ReadString()
        {
            StringBuilder sb = new StringBuilder();
            // Steps over the opening quote; callers only come here on '"'.
            pos++;
            while (true)
            {
                if (pos >= text.Length)
                    throw Error("unterminated string");
                // Raw control characters and line breaks inside the string are kept as they are;
                // only the backslash is special.
                char c = text[pos++];
                if (c == '"')
                    return sb.ToString();
                if (c != '\\')
                {
                    sb.Append(c);
                    continue;
                }
                if (pos >= text.Length)
                    throw Error("unterminated string");
                char e = text[pos++];
                switch (e)
                {
                    case '"': sb.Append('"'); break;
                    case '\\': sb.Append('\\'); break;
                    case '/': sb.Append('/'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'u':
                        // Needs four characters left, which are read as hex and appended as one
                        // UTF-16 unit; a surrogate pair therefore arrives as two escapes.
                        if (pos + 4 > text.Length)
                            throw Error("bad \\u escape");
                        sb.Append((char)int.Parse(text.Substring(pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                        pos += 4;
                        break;
                    default:
                        throw Error("bad escape '\\" + e + "'");
                }
            }
        }

        object ReadNumber()
        {
            int start = pos;
            // The scan takes any run of digits, signs, dots and exponent letters and leaves
            // validity to the parse below.
            bool integer = true;
            while (pos < text.Length)
            {
                char c = text[pos];
                // A dot or an exponent marks the text as non-integer, so '1e3' goes to the double
                // parse and gives 1000.0.
                if (c == '.' || c == 'e' || c == 'E')
                    integer = false;
                else if (!(c == '-' || c == '+' || (c >= '0' && c <= '9')))
                    break;
                pos++;
            }
            string number = text.Substring(start, pos - start);
            if (integer)
            {
                long l;
                // Integers are tried as long and narrowed to int when they fit: '42' gives int 42
                // and '3000000000' gives a long.
                if (long.TryParse(number, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out l))
                {
                    if (l >= int.MinValue && l <= int.MaxValue)
                        return (int)l;
                    return l;
                }
            }
            // Reached for fractions and exponents, and also for integer text beyond long, so
            // '99999999999999999999' becomes a double.
            double d;
            if (!double.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                throw Error("bad number '" + number + "'");
            return d;
        }

        void ReadWord(string word)
        {
            // Compares the word at pos ordinally; near the end of the text fewer characters
            // remain, so 'tr' does not match 'true' and fails.
            if (string.CompareOrdinal(text, pos, word, 0, word.Length) != 0)
                throw Error(word + " expected");
            pos += word.Length;
        }

        void Expect(char c)
        {
            if (Peek() != c)
                throw Error("'" + c + "' expected");
            pos++;
        }

        char Peek()
        {
            // '\0' stands for the end of the text; no caller expects that character, so callers
            // need no separate bounds check.
            return pos < text.Length ? text[pos] : '\0';
        }

        void SkipWhitespace()
        {
            // char.IsWhiteSpace accepts more than the four JSON whitespace characters, so a
            // non-breaking space between tokens is skipped too.
            while (pos < text.Length && char.IsWhiteSpace(text[pos]))
                pos++;
        }

        FormatException Error(string message)
        {
            // Returns the exception rather than throwing it, so callers write 'throw Error(...)';
            // the position is the index where parsing stopped.
            return new FormatException("JSON: " + message + " at " + pos);
        }
    }
}
