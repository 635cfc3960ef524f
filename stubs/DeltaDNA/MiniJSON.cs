// Stand-in for DeltaDNA's MiniJSON (DeltaDNA.MiniJSON.Json): a small JSON reader and writer on dictionaries, lists and plain values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace DeltaDNA.MiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json)
        {
            if (json == null)
            {
                return null;
            }
            int index = 0;
            try
            {
                object value = Parse(json, ref index);
                SkipSpace(json, ref index);
                // Unlike MiniJSON, which returns what it parsed and ignores the rest, this stub
                // gives null when anything but whitespace follows the value.
                return index == json.Length ? value : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static string Serialize(object obj)
        {
            StringBuilder builder = new StringBuilder();
            Write(obj, builder);
            return builder.ToString();
        }

        private static void SkipSpace(string json, ref int index)
        {
            while (index < json.Length && char.IsWhiteSpace(json[index]))
            {
                index++;
            }
        }

        private static object Parse(string json, ref int index)
        {
            SkipSpace(json, ref index);
            char c = json[index];
            if (c == '{')
            {
                Dictionary<string, object> table = new Dictionary<string, object>();
                index++;
                SkipSpace(json, ref index);
                if (json[index] == '}')
                {
                    index++;
                    return table;
                }
                while (true)
                {
                    SkipSpace(json, ref index);
                    string key = ParseString(json, ref index);
                    SkipSpace(json, ref index);
                    Expect(json, ref index, ':');
                    table[key] = Parse(json, ref index);
                    SkipSpace(json, ref index);
                    if (json[index] == ',')
                    {
                        index++;
                        continue;
                    }
                    Expect(json, ref index, '}');
                    return table;
                }
            }
            if (c == '[')
            {
                List<object> array = new List<object>();
                index++;
                SkipSpace(json, ref index);
                if (json[index] == ']')
                {
                    index++;
                    return array;
                }
                while (true)
                {
                    array.Add(Parse(json, ref index));
                    SkipSpace(json, ref index);
                    if (json[index] == ',')
                    {
                        index++;
                        continue;
                    }
                    Expect(json, ref index, ']');
                    return array;
                }
            }
            if (c == '"')
            {
                return ParseString(json, ref index);
            }
            foreach (string word in new[] { "true", "false", "null" })
            {
                if (string.CompareOrdinal(json, index, word, 0, word.Length) == 0)
                {
                    index += word.Length;
                    return word == "null" ? null : (object)(word == "true");
                }
            }
            int start = index;
            while (index < json.Length && "+-0123456789.eE".IndexOf(json[index]) >= 0)
            {
                index++;
            }
            string number = json.Substring(start, index - start);
            long integer;
            if (long.TryParse(number, NumberStyles.Integer, CultureInfo.InvariantCulture, out integer))
            {
                return integer;
            }
            return double.Parse(number, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        private static void Expect(string json, ref int index, char c)
        {
            if (json[index] != c)
            {
                throw new FormatException();
            }
            index++;
        }

        private static string ParseString(string json, ref int index)
        {
            Expect(json, ref index, '"');
            StringBuilder builder = new StringBuilder();
            while (json[index] != '"')
            {
                char c = json[index++];
                if (c != '\\')
                {
                    builder.Append(c);
                    continue;
                }
                c = json[index++];
                switch (c)
                {
                    case 'b': builder.Append('\b'); break;
                    case 'f': builder.Append('\f'); break;
                    case 'n': builder.Append('\n'); break;
                    case 'r': builder.Append('\r'); break;
                    case 't': builder.Append('\t'); break;
                    case 'u':
                        builder.Append((char)Convert.ToInt32(json.Substring(index, 4), 16));
                        index += 4;
                        break;
                    // Unknown escapes keep their character here; MiniJSON drops them, keeping only
                    // \", \\ and \/ among the plain ones.
                    default: builder.Append(c); break;
                }
            }
            index++;
            return builder.ToString();
        }

        private static void Write(object value, StringBuilder builder)
        {
            if (value == null)
            {
                builder.Append("null");
            }
            else if (value is string || value is char || value is Enum)
            {
                WriteString(value.ToString(), builder);
            }
            else if (value is bool)
            {
                builder.Append((bool)value ? "true" : "false");
            }
            else if (value is IDictionary)
            {
                IDictionary table = (IDictionary)value;
                builder.Append('{');
                bool first = true;
                foreach (DictionaryEntry entry in table)
                {
                    if (!first)
                    {
                        builder.Append(',');
                    }
                    first = false;
                    WriteString(entry.Key.ToString(), builder);
                    builder.Append(':');
                    Write(entry.Value, builder);
                }
                builder.Append('}');
            }
            else if (value is IList)
            {
                builder.Append('[');
                bool first = true;
                foreach (object item in (IList)value)
                {
                    if (!first)
                    {
                        builder.Append(',');
                    }
                    first = false;
                    Write(item, builder);
                }
                builder.Append(']');
            }
            else if (value is IFormattable)
            {
                // Unlike MiniJSON, only float gets "R" here; doubles and decimals use the default
                // format, and any other IFormattable, such as DateTime or Guid, goes out unquoted
                // where MiniJSON quotes its ToString().
                builder.Append(((IFormattable)value).ToString(value is float ? "R" : null, CultureInfo.InvariantCulture));
            }
            else
            {
                WriteString(value.ToString(), builder);
            }
        }

        private static void WriteString(string text, StringBuilder builder)
        {
            builder.Append('"');
            foreach (char c in text)
            {
                switch (c)
                {
                    case '"': builder.Append("\\\""); break;
                    case '\\': builder.Append("\\\\"); break;
                    case '\b': builder.Append("\\b"); break;
                    case '\f': builder.Append("\\f"); break;
                    case '\n': builder.Append("\\n"); break;
                    case '\r': builder.Append("\\r"); break;
                    case '\t': builder.Append("\\t"); break;
                    default:
                        if (c < ' ')
                        {
                            builder.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            builder.Append(c);
                        }
                        break;
                }
            }
            builder.Append('"');
        }
    }
}
