/*
 * Converts a string to T. A string comes back unchanged. An enum is parsed trimmed and
 * case-insensitively. Any other type goes through Convert.ChangeType with the invariant culture,
 * so "1.5" reads as 1.5 on any device locale.
 */
using System;
using System.Globalization;

public static class ConvertUtils
{
    public static T StringTo<T>(string value)
    {
        Type type = typeof(T);

        if (type == typeof(string))
        {
            return (T)(object)value;
        }

        if (type.IsEnum)
        {
            return (T)Enum.Parse(type, value.Trim(), true);
        }

        return (T)Convert.ChangeType(value.Trim(), type, CultureInfo.InvariantCulture);
    }
}
