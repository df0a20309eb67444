/*
 * Turns an object graph into JSON text in one recursive pass. WriteValue tests the value's runtime
 * type in a fixed order, then writes a scalar, walks a dictionary or sequence, or reflects over
 * public instance fields and properties. It calls itself for every nested value. depth counts open
 * objects and arrays and serves only NewLine's indentation, so every increment is undone before
 * the closing bracket. Output goes to a TextWriter that is flushed after each top-level Write, and
 * the settings choose compact one-line text or indented text.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace Galmetec.ServerEngine.Client.JsonFx
{
    /// <summary>
    /// Writes values as JSON text: null, booleans, numbers, strings, enums (by name), dates (ISO
    /// 8601), dictionaries (as objects), other collections (as arrays) and objects (their public
    /// fields and properties).
    /// </summary>
    public class JsonWriter
    {
        /// <summary>
        /// The StringBuilder constructors wrap their builder in a StringWriter that uses the
        /// invariant culture.
        /// </summary>
        readonly TextWriter writer;
        readonly JsonWriterSettings settings;
        /// <summary>
        /// Nesting level for indentation: one Tab per level after each line break, only while
        /// PrettyPrint is on.
        /// </summary>
        int depth;

        public JsonWriter(StringBuilder output) : this(output, new JsonWriterSettings())
        {
        }

        public JsonWriter(StringBuilder output, JsonWriterSettings settings)
            : this(new StringWriter(output, CultureInfo.InvariantCulture), settings)
        {
        }

        public JsonWriter(TextWriter output, JsonWriterSettings settings)
        {
            writer = output;
            // A null settings falls back to defaults, so Settings is never null and PrettyPrint
            // starts off.
            this.settings = settings ?? new JsonWriterSettings();
        }

        public JsonWriterSettings Settings
        {
            get { return settings; }
        }

        /// <summary>
        /// Compact output with default settings: a Dictionary holding key "a" with value 1 gives
        /// {"a":1}.
        /// </summary>
        public static string Serialize(object value)
        {
            StringBuilder sb = new StringBuilder();
            new JsonWriter(sb).Write(value);
            return sb.ToString();
        }

        public void Write(object value)
        {
            WriteValue(value);
            // Flushing makes the text visible in the target after every top-level value.
            writer.Flush();
        }

        void WriteValue(object value)
        {
            // DBNull is written as null too.
            if (value == null || value is DBNull)
            {
                writer.Write("null");
                return;
            }
            // Order matters: char is matched here before the IsPrimitive test below, which would
            // otherwise write it unquoted; Guid and Uri use their ToString text.
            if (value is string || value is char || value is Guid || value is Uri)
            {
                WriteString(value.ToString());
                return;
            }
            if (value is bool)
            {
                writer.Write((bool)value ? "true" : "false");
                return;
            }
            // Enums are written by name before the primitive check; a combined [Flags] value gives
            // its names joined with commas, such as "A, B".
            if (value is Enum)
            {
                WriteString(value.ToString());
                return;
            }
            if (value is DateTime)
            {
                // The round-trip "o" format keeps the full tick precision and the time-zone kind
                // of the value.
                WriteString(((DateTime)value).ToString("o", CultureInfo.InvariantCulture));
                return;
            }
            if (value is float || value is double || value is decimal)
            {
                double d = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                // NaN and infinities have no JSON form, so they become null; other values keep
                // their own invariant text, e.g. 0.5f gives 0.5 and decimal 1.50m gives 1.50.
                if (double.IsNaN(d) || double.IsInfinity(d))
                    writer.Write("null");
                else
                    writer.Write(Convert.ToString(value, CultureInfo.InvariantCulture));
                return;
            }
            // The remaining primitives, such as int or long, are written in invariant digits.
            if (value.GetType().IsPrimitive)
            {
                writer.Write(Convert.ToString(value, CultureInfo.InvariantCulture));
                return;
            }
            // Dictionaries are tested before IEnumerable because they are enumerable too; keys
            // become member names through invariant ToString, so key 1 becomes "1".
            IDictionary dictionary = value as IDictionary;
            if (dictionary != null)
            {
                WriteObjectStart();
                bool first = true;
                foreach (DictionaryEntry entry in dictionary)
                {
                    WriteMember(Convert.ToString(entry.Key, CultureInfo.InvariantCulture), entry.Value, first);
                    first = false;
                }
                WriteObjectEnd(first);
                return;
            }
            // Any other IEnumerable becomes an array; strings never get here because they were
            // matched above.
            IEnumerable list = value as IEnumerable;
            if (list != null)
            {
                writer.Write('[');
                depth++;
                bool first = true;
                foreach (object item in list)
                {
                    if (!first)
                        writer.Write(',');
                    // Each element goes on its own line. The closing bracket gets a line break
                    // only after at least one element, so an empty list stays [] even when
                    // pretty-printed.
                    NewLine();
                    WriteValue(item);
                    first = false;
                }
                // depth drops before the last NewLine so that ']' is indented like the line that
                // opened the array.
                depth--;
                if (!first)
                    NewLine();
                writer.Write(']');
                return;
            }

            // Any other object is written as an object: public instance fields first, then public
            // properties, each in the order reflection returns them.
            WriteObjectStart();
            bool firstMember = true;
            Type type = value.GetType();
            foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                WriteMember(field.Name, field.GetValue(value), firstMember);
                firstMember = false;
            }
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                // Write-only properties and indexers, which need arguments, are skipped.
                if (!property.CanRead || property.GetIndexParameters().Length > 0)
                    continue;
                WriteMember(property.Name, property.GetValue(value, null), firstMember);
                firstMember = false;
            }
            WriteObjectEnd(firstMember);
        }

        void WriteObjectStart()
        {
            writer.Write('{');
            depth++;
        }

        /// <summary>
        /// empty tells whether any member was written, so an object without members stays {} on one
        /// line.
        /// </summary>
        void WriteObjectEnd(bool empty)
        {
            depth--;
            if (!empty)
                NewLine();
            writer.Write('}');
        }

        void WriteMember(string name, object value, bool first)
        {
            if (!first)
                writer.Write(',');
            NewLine();
            WriteString(name);
            // Pretty output puts spaces around the colon, as in "a" : 1; compact output writes
            // "a":1.
            writer.Write(settings.PrettyPrint ? " : " : ":");
            WriteValue(value);
        }

        void NewLine()
        {
            if (!settings.PrettyPrint)
                return;
            // NewLine and Tab are written as given, so a custom indent string is repeated once per
            // level.
            writer.Write(settings.NewLine);
            for (int i = 0; i < depth; i++)
                writer.Write(settings.Tab);
        }

        void WriteString(string s)
        {
            writer.Write('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': writer.Write("\\\""); break;
                    case '\\': writer.Write("\\\\"); break;
                    case '\b': writer.Write("\\b"); break;
                    case '\f': writer.Write("\\f"); break;
                    case '\n': writer.Write("\\n"); break;
                    case '\r': writer.Write("\\r"); break;
                    case '\t': writer.Write("\\t"); break;
                    default:
                        if (c < ' ')
                            writer.Write("\\u" + ((int)c).ToString("x4", CultureInfo.InvariantCulture));
                        else
                            writer.Write(c);
                        break;
                }
            }
            writer.Write('"');
        }
    }
}
